/*
 * Wraps the Win32 calls the main window needs: checking desktop composition, making a window a
 * tool window, locating the taskbar and moving the mouse hole. MouseHookInit stores the mask's
 * hole geometry and installs a global low-level mouse hook. Every mouse move then reaches
 * MouseHookCallback, which recenters that geometry under the cursor, until MouseHookUnhook removes
 * the hook. The hook handle and the hole are static state shared by these three methods, so
 * MouseHookInit must run before any mouse event arrives and before unhooking.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Moonlight
{
    /// <summary>
    /// The Win32 calls of MainWindow: desktop composition, tool window, mouse hook and taskbar.
    /// </summary>
    public static class Methods
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const uint ABM_GETTASKBARPOS = 0x00000005;

        private delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        // Kept in a field so that the delegate is not collected while Windows calls it.
        private static readonly LowLevelMouseProc _mouseHookProc = MouseHookCallback;
        /// <summary>
        /// The handle stays zero until MouseHookInit runs and is passed to CallNextHookEx on each
        /// event.
        /// </summary>
        private static IntPtr _mouseHookHandle = IntPtr.Zero;
        private static EllipseGeometry _mouseHole;

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        public static bool IsDwmCompositionEnabled()
        {
            bool enabled;
            // DwmIsCompositionEnabled returns zero on success, so a failing call counts as
            // disabled whatever enabled holds.
            return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
        }

        /// <summary>
        /// ORs the tool-window bit into the current extended styles, so the other extended styles
        /// stay set.
        /// </summary>
        public static void MakeToolWindow(IntPtr handle)
        {
            // A tool window stays out of Alt+Tab and the taskbar.
            SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
        }

        public static void MouseHookInit(EllipseGeometry mouseHole)
        {
            _mouseHole = mouseHole;
            // Thread id zero makes the hook global, and Windows runs the callback on the thread
            // that installed it, which must pump messages.
            _mouseHookHandle = SetWindowsHookEx(WH_MOUSE_LL, _mouseHookProc, Process.GetCurrentProcess().MainModule.BaseAddress, 0);
        }

        public static void MouseHookUnhook()
        {
            UnhookWindowsHookEx(_mouseHookHandle);
        }

        public static Rect GetTaskbarPosition()
        {
            APPBARDATA data = new APPBARDATA();
            // Windows reads cbSize to learn the structure's size, so it is set before the call.
            data.cbSize = Marshal.SizeOf(data);
            SHAppBarMessage(ABM_GETTASKBARPOS, ref data);
            // RECT holds edges while Rect needs a size: edges 0, 1040, 1920, 1080 give a rect at
            // (0, 1040) that is 1920 by 40.
            return new Rect(data.rc.Left, data.rc.Top, data.rc.Right - data.rc.Left, data.rc.Bottom - data.rc.Top);
        }

        public static TaskbarAlignment GetTaskbarAlignment(Rect taskbarRect)
        {
            // A bar wider than tall lies horizontally, and a nonzero top then puts it at the
            // bottom, as with the 1920 by 40 bar at top 1040; a tall bar with left 0 is reported
            // as Left.
            if (taskbarRect.Width > taskbarRect.Height)
            {
                return taskbarRect.Top > 0 ? TaskbarAlignment.Bottom : TaskbarAlignment.Top;
            }
            return taskbarRect.Left > 0 ? TaskbarAlignment.Right : TaskbarAlignment.Left;
        }

        private static IntPtr MouseHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Events with a negative code must be passed on untouched.
            if (nCode >= 0 && wParam == (IntPtr)WM_MOUSEMOVE)
            {
                // The hook's structure starts with the cursor in screen pixels; the window lies at
                // the screen's origin and the mask fills it, so the window's units are the mask's.
                POINT cursor = Marshal.PtrToStructure<POINT>(lParam);
                _mouseHole.Center = Application.Current.MainWindow.PointFromScreen(new Point(cursor.X, cursor.Y));
            }
            // Passing every event on lets other hooks and the window beneath receive it.
            return CallNextHookEx(_mouseHookHandle, nCode, wParam, lParam);
        }
    }
}
