/*
 * Starts the installer: the local print queues that use the driver named by Constants.DriverName
 * are handed to a VMDriverInstance, which becomes the DataContext of the MainWindow it shows.
 */
using System.Linq;
using System.Printing;
using System.Windows;
using TalleVio.ViewModels;

namespace TalleVio
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var localQueues = new LocalPrintServer()
                .GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local })
                .Where(x => x.QueueDriver.Name == Constants.DriverName)
                .ToList();
            MainWindow = new MainWindow { DataContext = new VMDriverInstance(localQueues) };
            MainWindow.Show();
        }
    }
}
