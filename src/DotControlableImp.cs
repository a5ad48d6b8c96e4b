using System.Windows;
using Moonlight.ClientControl;

namespace Moonlight
{
    /// <summary>
    /// Lets the dot change the mask of the MainWindow and exit the app.
    /// </summary>
    public class DotControlableImp : IDotControlable
    {
        private readonly MainWindow _mainWindow;

        public DotControlableImp(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public double MaskOpacity
        {
            get
            {
                return _mainWindow.ClientMaskOpacity;
            }
            set
            {
                _mainWindow.ClientMaskOpacity = value;
            }
        }

        public void Exit()
        {
            _mainWindow.AppCleanup();
            Application.Current.Shutdown();
        }
    }
}
