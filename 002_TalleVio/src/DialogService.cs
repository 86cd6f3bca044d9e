/*
 * Shows a modal OK message box with an information icon for IDialogService callers.
 */
using System.Windows;

namespace TalleVio
{
    internal class DialogService : IDialogService
    {
        public void ShowMessageBox(string Message, string Caption)
        {
            MessageBox.Show(Message, Caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
