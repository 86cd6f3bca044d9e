/*
 * Declares a way to show a captioned message box.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalleVio
{
    interface IDialogService
    {
        /// <summary>
        /// Message is the body; Caption is the title.
        /// </summary>
        void ShowMessageBox(string Message, string Caption);
    }
}
