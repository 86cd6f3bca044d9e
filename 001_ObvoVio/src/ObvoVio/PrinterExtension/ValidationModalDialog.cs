/*
 * Covers the main window while the print ticket is validated, so nothing can be changed until the
 * print system answers. StartAsyncOperation shows the cover and starts the operation; its result
 * is passed on through Completed (on the thread that delivered it) and the cover is taken away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ObvoVio.PrinterExtension.Lib.Types;

namespace ObvoVio.PrinterExtension
{
    public class ValidationModalDialog : Border
    {
        public event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;

        public ValidationModalDialog()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x60, 0, 0, 0));
            Visibility = Visibility.Collapsed;
            Child = new Milatec.Controls.ProgressRing { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }

        public void StartAsyncOperation(IPrintSchemaAsyncOperation operation)
        {
            Visibility = Visibility.Visible;
            ((Milatec.Controls.ProgressRing)Child).Run = true;
            operation.Completed += OnOperationCompleted;
            operation.Start();
        }

        private void OnOperationCompleted(object sender, PrintSchemaAsyncOperationEventArgs e)
        {
            ((IPrintSchemaAsyncOperation)sender).Completed -= OnOperationCompleted;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ((Milatec.Controls.ProgressRing)Child).Run = false;
                Visibility = Visibility.Collapsed;
            }));
            Completed?.Invoke(this, e);
        }
    }
}
