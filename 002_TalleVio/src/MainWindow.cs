/*
 * Runs the printer setup window: construction logs and applies the shared title, loading
 * preselects the first address entry, and closing removes the application's temp folder. Exit only
 * logs and closes, so cleanup always goes through the Closing handler. Disposal just sets a flag.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace TalleVio
{
    ///<summary>
    /// Interaction logic for MainWindow.xaml
    ///</summary>
    public partial class MainWindow : INotifyPropertyChanged, IDisposable
    {
        public MainWindow()
        {
            Tools.WriteLogEntry("Launching MainWindow");

            InitializeComponent();
            Title = Constants.ApplicationTitle;
        }

        #region IDisposable
        private bool disposed = false;
        #endregion

        #region Events
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Tools.WriteLogEntry("Exiting MainWindow");
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DiscoveredIpAddress.SelectedIndex = 0;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Assembly Asm = Assembly.GetExecutingAssembly();
                string Tmp = System.IO.Path.GetTempPath();
                // The folder is the system temp path plus the executing assembly's short name, and
                // it is deleted recursively with its contents.
                if (System.IO.Directory.Exists(Tmp + Asm.GetName().Name))
                    System.IO.Directory.Delete(Tmp + Asm.GetName().Name, true);
            }
            catch (Exception ex)
            {
                // Failures are only logged and e.Cancel is never set, so the window still closes.
                Tools.WriteLogEntry($"MainWindow Closing: {ex.Message}");
            }
        }
        #endregion

        #region Public Event Handlers
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Both accessors ignore the handler, so subscribers are dropped and never notified.
            add { }
            remove { }
        }
        #endregion

        #region IDispose Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the flag is set once.
            if (disposed)
                return;

            disposed = true;
        }

        ~MainWindow()
        {
            Dispose(false);
        }
        #endregion
    }
}
