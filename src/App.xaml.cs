/*
 * Refuses to start a second copy: if another process shares this one's name, the user is told and
 * the application shuts down.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Moonlight
{
    /// <summary>
    /// Interaction logic for App.xaml.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            // The list includes this process, so a count above one means another copy is running.
            if (Process.GetProcesses().Where(x => x.ProcessName == processName).Count() > 1)
            {
                MessageBox.Show("Already an " + processName + " instance is running...");
                Application.Current.Shutdown();
            }
        }
    }
}
