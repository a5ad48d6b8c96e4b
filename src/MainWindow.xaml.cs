/*
 * Makes a window that covers the primary screen and keeps its layout in step with the real Windows
 * taskbar. An emulated taskbar element is docked to the same edge and given the taskbar's size,
 * and IgnoreClickCanvas fills the rest of the screen. On load it needs desktop composition and
 * shuts down without it. Otherwise it installs a mouse hook tied to the mask's hole object and
 * subscribes to display and desktop preference changes, which redo the sizing. Closing or process
 * exit unhooks these.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using Moonlight.ClientControl;
using Microsoft.Win32;

namespace Moonlight
{
    public enum TaskbarAlignment
    {
        Bottom,
        Top,
        Right,
        Left
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set once cleanup has run, so the second of the closing and process-exit paths does
        /// nothing.
        /// </summary>
        private bool _appCleanupDone = false;

        public double ClientMaskOpacity
        {
            get
            {
                return ClientMask.MaskOpacity;
            }
            set
            {
                ClientMask.MaskOpacity = value;
            }
        }

        public MainWindow()
        {
            InitializeComponent();
            SetFullscreen();
        }

        public void AppCleanup()
        {
            if (!_appCleanupDone)
            {
                SystemEvents.DisplaySettingsChanged -= DisplaySettingsChanged;
                SystemEvents.UserPreferenceChanged -= UserPreferenceChanged;
                Methods.MouseHookUnhook();
                _appCleanupDone = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns before the mouse hook or system event handlers are set up.
            if (!Methods.IsDwmCompositionEnabled())
            {
                Application.Current.Shutdown();
                return;
            }
            UpdateExplorerWindowSpace();
            Methods.MakeToolWindow(new WindowInteropHelper(this).Handle);
            // The hook gets the mask's hole object so it can act on the hole's area; AppCleanup
            // must unhook it.
            Methods.MouseHookInit(ClientMask.GetVirtualMouseHoleObject());
            SystemEvents.DisplaySettingsChanged += new EventHandler(DisplaySettingsChanged);
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(UserPreferenceChanged);
            ClientDotControl.SetControlable(new DotControlableImp(this));
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
        }

        private void DisplaySettingsChanged(object sender, EventArgs e)
        {
            SetFullscreen();
            UpdateExplorerWindowSpace();
        }

        private void UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only desktop-category preference changes affect layout. Other categories are
            // ignored.
            if (e.Category == UserPreferenceCategory.Desktop)
            {
                SetFullscreen();
                UpdateExplorerWindowSpace();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            AppCleanup();
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            AppCleanup();
        }

        private void SetFullscreen()
        {
            // SystemParameters screen sizes are device-independent units, matching WPF window
            // coordinates.
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
        }

        private void UpdateExplorerWindowSpace()
        {
            Rect taskbarRect = Methods.GetTaskbarPosition();
            TaskbarAlignment taskbarAlignment = Methods.GetTaskbarAlignment(taskbarRect);
            switch (taskbarAlignment)
            {
                case TaskbarAlignment.Bottom:
                    DockPanel.SetDock(EmulatedTaskbar, Dock.Bottom);
                    break;
                case TaskbarAlignment.Top:
                    DockPanel.SetDock(EmulatedTaskbar, Dock.Top);
                    break;
                case TaskbarAlignment.Left:
                    DockPanel.SetDock(EmulatedTaskbar, Dock.Left);
                    break;
                case TaskbarAlignment.Right:
                    DockPanel.SetDock(EmulatedTaskbar, Dock.Right);
                    break;
            }
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            // Dividing by the DPI scale treats taskbarRect as physical pixels and converts them to
            // WPF units. For example, 72 pixels at 150% scaling gives 48.
            EmulatedTaskbar.Width = taskbarRect.Width / dpiScale.DpiScaleX;
            EmulatedTaskbar.Height = taskbarRect.Height / dpiScale.DpiScaleY;
            // A side taskbar takes width away from the canvas. For example, on a 1920-wide screen
            // with a 48-wide taskbar, the canvas is 1872 wide and full height.
            if (taskbarAlignment == TaskbarAlignment.Right || taskbarAlignment == TaskbarAlignment.Left)
            {
                IgnoreClickCanvas.Width = SystemParameters.PrimaryScreenWidth - EmulatedTaskbar.Width;
                IgnoreClickCanvas.Height = SystemParameters.PrimaryScreenHeight;
            }
            else
            {
                // A top or bottom taskbar takes height instead, so the canvas keeps the full
                // width.
                IgnoreClickCanvas.Width = SystemParameters.PrimaryScreenWidth;
                IgnoreClickCanvas.Height = SystemParameters.PrimaryScreenHeight - EmulatedTaskbar.Height;
            }
        }
    }
}
