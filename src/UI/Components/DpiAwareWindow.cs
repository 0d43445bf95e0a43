/*
 * Window base that rescales its first visual child to the monitor's DPI, lets the user drag the
 * window with the left mouse button, and asks DWM to draw a shadow once the native handle exists.
 * On Windows 8.1 and later, OnLoaded hooks WndProc into the window's messages, reads the baseline
 * and current DPI, and applies the first scaling. Each later WM_DPICHANGED message updates the old
 * and current DPI pair and calls UpdateScaling again. UpdateScaling can also shift the window
 * while a press position is recorded, and raises DpiChanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI.Utils;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;

namespace Quaretix.Installer.UI.Components
{
    /// <summary>
    ///     DpiAware window class.
    ///     Based on: https://stackoverflow.com/questions/45957133/wpf-high-dpi-screens
    /// </summary>
    public class DpiAwareWindow : Window, IDisposable
    {
        public delegate void DpiChangedEventHandler(object sender, DpiChangedEventArgs e);

        /// <summary>
        /// Direct routing raises DpiChanged on this window only; it does not travel through the
        /// element tree.
        /// </summary>
        public static readonly RoutedEvent DpiChangedEvent = EventManager.RegisterRoutedEvent("DpiChanged", RoutingStrategy.Direct, typeof(DpiChangedEventHandler), typeof(DpiAwareWindow));

        /// <summary>
        /// DPI values before and after the latest change. UpdateScaling divides _currentDpi by
        /// _defaultDpi for the scale and by _oldDpi for the drag offset.
        /// </summary>
        private double _oldDpi;
        private double _currentDpi;

        private readonly HwndSource _source;

        public event DpiChangedEventHandler DpiChanged
        {
            add { AddHandler(DpiChangedEvent, value); }
            remove { RemoveHandler(DpiChangedEvent, value); }
        }

        /// <summary>
        /// Set when a left-button press starts a drag and cleared when the mouse leaves the window.
        /// UpdateScaling only moves the window while this holds a value.
        /// </summary>
        private Point? _initialMousePosition = null;
        /// <summary>
        /// Baseline DPI that maps to a scale of 1. OnLoaded replaces it with the DPI that WPF
        /// already applies.
        /// </summary>
        private double _defaultDpi = 96;

        /// <summary>
        /// Derived windows can set this to false to stop left-button presses from dragging the
        /// window.
        /// </summary>
        protected bool WindowDragEnabled = true;

        public DpiAwareWindow()
        {
            // Before Windows 8.1, OnLoaded is never attached, so no message hook is added, no
            // scaling is applied and DpiChanged is never raised.
            if (Environment.OSVersion.Version >= WindowsVersion.Windows8_1.Version) Loaded += OnLoaded;

            MouseDown += (sender, args) =>
                         {
                             if (args.ChangedButton == MouseButton.Left && WindowDragEnabled)
                             {
                                 Cursor = Cursors.SizeAll;
                                 _initialMousePosition = Mouse.GetPosition(this);
                                 // DragMove returns only when the button is released. The position
                                 // recorded above therefore stays set while DPI messages arrive
                                 // during the drag.
                                 DragMove();
                             }
                         };

            // Leaving the window resets the cursor and forgets the press position, which turns off
            // the drag offset in UpdateScaling.
            MouseLeave += (sender, args) =>
                          {
                              Cursor = null;
                              _initialMousePosition = null;
                          };

            MouseUp += (sender, args) =>
                       {
                           Cursor = null;
                       };

            // The DWM calls need the native handle, which exists only from SourceInitialized on.
            SourceInitialized += (sender, args) =>
                                 {
                                     DropShadow((Window) sender);
                                 };
        }

        /// <summary>
        /// Hook added in OnLoaded. It handles only WM_DPICHANGED and marks it handled; every other
        /// message passes on untouched.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_DPICHANGED = 0x02E0;
            // See https://msdn.microsoft.com/en-us/library/windows/desktop/dn312083(v=vs.85).aspx#WM_DPICHANGED
            if (msg == WM_DPICHANGED)
            {
                // The low word of wParam is the new X-axis DPI. lParam points at the window
                // rectangle the system suggests for that DPI.
                var dpi = InteropHelpers.LOWORD(wParam);
                var newPosition = (Rectangle) Marshal.PtrToStructure(lParam, typeof(Rectangle));
                // The previous value is saved first so UpdateScaling can compute the ratio between
                // the old and new DPI.
                _oldDpi = _currentDpi;
                _currentDpi = dpi;
                UpdateScaling(hwnd, newPosition);
                handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// OnLoaded calls this with both arguments null, which applies the scale without moving the
        /// window.
        /// </summary>
        private void UpdateScaling(IntPtr? hwnd, Rectangle? newPosition)
        {
            // Example: a current DPI of 144 over a baseline of 96 gives 1.5. The first visual
            // child is then scaled 1.5 times and the border becomes 1/1.5, about 0.67 units.
            var scaleFactor = _currentDpi / _defaultDpi;
            UiLogger.Log($"DPI change: {_oldDpi} -> {_currentDpi} (Scale factor {scaleFactor}x)");
            FrameworkElement mainContent = null;
            if (VisualChildrenCount > 0)
            {
                mainContent = VisualTreeHelper.GetChild(this, 0) as FrameworkElement;
            }

            BorderThickness = new Thickness(1.0 / scaleFactor);

            // With no visual child, only the border is adjusted; no transform is set and
            // DpiChanged is not raised.
            if (mainContent == null) return;

            mainContent.LayoutTransform = new ScaleTransform(scaleFactor, scaleFactor);

            if (_initialMousePosition.HasValue)
            {
                var mousePosition = (Point) _initialMousePosition;
                var dpiMultiplier = _currentDpi / _oldDpi;

                // Example: a press at Y = 20 with the DPI going from 96 to 144 gives a multiplier
                // of 1.5 and an offset of 20 − 30 = −10, so the suggested top moves up 10 pixels.
                var cursorOffsetY = mousePosition.Y - mousePosition.Y * dpiMultiplier;

                if (newPosition != null)
                {
                    if (hwnd != null)
                    {
                        // Position and size come from the suggested rectangle, with only the top
                        // shifted. The flags leave z-order and activation unchanged and suppress
                        // the changing notification.
                        InteropHelpersWindow.SetWindowPos(
                                                          hwnd.Value,
                                                          new IntPtr(0),
                                                          newPosition.Value.Left,
                                                          newPosition.Value.Top + (int) cursorOffsetY,
                                                          newPosition.Value.Right - newPosition.Value.Left,
                                                          newPosition.Value.Bottom - newPosition.Value.Top,
                                                          InteropHelpersWindow.SetWindowPosFlags.IgnoreZOrder | InteropHelpersWindow.SetWindowPosFlags.DoNotActivate |
                                                          InteropHelpersWindow.SetWindowPosFlags.DoNotSendChangingEvent | InteropHelpersWindow.SetWindowPosFlags.DoNotChangeOwnerZOrder
                                                         );
                    }
                }
            }

            RaiseEvent(new DpiChangedEventArgs(_oldDpi, _currentDpi, scaleFactor, _defaultDpi));
        }

        /// <summary>
        /// The field order matches the native RECT layout that Marshal.PtrToStructure reads from
        /// lParam.
        /// </summary>
        private struct Rectangle
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Attribute id passed to DwmSetWindowAttribute in DropShadow.
        /// </summary>
        private const int dwmwaNcrenderingPolicy = 2;

        // Reference: http://stackoverflow.com/questions/20196869/glass-effect-wpf-with-borders/
        // Store both the width and height as int (not as double, as done in the example)
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        /// <summary>
        /// Returns true only when both DWM calls return zero. The one-pixel bottom margin extends
        /// the frame into the client area. Any exception is logged and reported as false, and the
        /// SourceInitialized handler ignores the result.
        /// </summary>
        private static bool DropShadow(Window window)
        {
            try
            {
                var helper = new WindowInteropHelper(window);
                var policy = 2;
                if (DwmSetWindowAttribute(helper.Handle, dwmwaNcrenderingPolicy, ref policy, 4) == 0)
                {
                    var margins = new MARGINS
                                  {
                                      bottomHeight = 1,
                                      leftWidth = 0,
                                      rightWidth = 0,
                                      topHeight = 0
                                  };
                    return DwmExtendFrameIntoClientArea(helper.Handle, ref margins) == 0;
                }

                return false;
            }
            catch (Exception ex)
            {
                UiLogger.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Detaches WndProc from _source when one is held. Both Dispose and the finalizer run this.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            _source?.RemoveHook(WndProc);
        }

        /// <summary>
        /// Only explicit disposal also disposes _source; the finalizer path only removes the hook.
        /// </summary>
        private void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (disposing) _source?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps Dispose(false) from running again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        ~DpiAwareWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// Snapshot of the DPI values at the time of a change. It is tied to DpiChangedEvent, so
        /// RaiseEvent delivers it to DpiChanged handlers.
        /// </summary>
        public class DpiChangedEventArgs : RoutedEventArgs
        {
            public DpiChangedEventArgs(double oldDpi, double currentDpi, double scaleFactor, double defaultDpi) : base(DpiChangedEvent)
            {
                OldDpi = oldDpi;
                CurrentDpi = currentDpi;
                ScaleFactor = scaleFactor;
                DefaultDpi = defaultDpi;
            }

            public double OldDpi { get; }
            public double CurrentDpi { get; }
            public double DefaultDpi { get; }
            public double ScaleFactor { get; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(hwnd);

            source?.AddHook(WndProc);
            try
            {
                // TransformToDevice.M11 is the horizontal scale WPF already applies; a value of
                // 1.25, for example, gives a baseline of 120. If the source or its composition
                // target is missing, the baseline stays at 96.
                _defaultDpi = source?.CompositionTarget?.TransformToDevice.M11 * 96 ?? _defaultDpi;
                // Reads the effective DPI of the screen holding the window. On any failure the
                // baseline is used instead, which gives a scale of 1.
                _currentDpi = InteropHelpersDpi.GetDpi(Screen.FromHandle(hwnd), InteropHelpersDpi.DpiType.Effective);
            }
            catch (Exception ex)
            {
                UiLogger.Log(ex);
                _currentDpi = _defaultDpi;
            }

            UiLogger.Log($"Default DPI: {_defaultDpi}");
            UiLogger.Log($"Current DPI: {_currentDpi}");

            // Using the baseline as the old value makes the first log line and event report a
            // change from baseline to current.
            _oldDpi = _defaultDpi;
            UpdateScaling(null, null);
        }
    }
}
