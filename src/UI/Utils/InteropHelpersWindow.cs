using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using JetBrains.Annotations;

namespace Quaretix.Installer.UI.Utils
{
    /// <summary>
    ///     Helper class for <see cref="Window"/> WPF window.
    /// </summary>
    [PublicAPI]
    public static class InteropHelpersWindow
    {
        /// <summary>
        ///     In this enum, flags are exactly the options of SWP.
        ///     For more details see https://msdn.microsoft.com/library/windows/desktop/ms633545(v=vs.85).aspx.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            /// <summary>
            ///     If the calling thread and the thread that owns the window are attached to different input queues,
            ///     the system posts the request to the thread that owns the window. This prevents the calling thread
            ///     from blocking its execution while other threads process the request.
            /// </summary>
            AsynchronousWindowPosition = 0x4000,

            /// <summary>
            ///     Prevents generation of the WM_SYNCPAINT message.
            /// </summary>
            DeferErase = 0x2000,

            /// <summary>
            ///     Draws a frame (defined in the window's class description) around the window.
            /// </summary>
            DrawFrame = 0x0020,

            /// <summary>
            ///     Draws a frame (defined in the window's class description) around the window.
            ///     Same as the <see cref="DrawFrame"/> flag.
            /// </summary>
            FrameChanged = 0x0020,

            /// <summary>
            ///     Hides the window.
            /// </summary>
            HideWindow = 0x0080,

            /// <summary>
            ///     Does not activate the window. If this flag is not set, the window is activated and moved
            ///     to the top of either the topmost or non-topmost group (depending on the setting of the
            ///     hWndInsertAfter parameter).
            /// </summary>
            DoNotActivate = 0x0010,

            /// <summary>
            ///     Discards the entire contents of the client area. If this flag is not specified, the valid
            ///     contents of the client area are saved and copied back into the client area after the window
            ///     is sized or repositioned.
            /// </summary>
            DoNotCopyBits = 0x0100,

            /// <summary>
            ///     Retains the current position (ignores X and Y parameters).
            /// </summary>
            IgnoreMove = 0x0002,

            /// <summary>
            ///     Does not change the owner window's position in the Z order.
            /// </summary>
            DoNotChangeOwnerZOrder = 0x0200,

            /// <summary>
            ///     Does not redraw changes. If this flag is set, no repainting of any kind occurs. This applies
            ///     to the client area, the nonclient area (including the title bar and scroll bars), and any part
            ///     of the parent window uncovered as a result of the window being moved. When this flag is set,
            ///     the application must explicitly invalidate or redraw any parts of the window and parent window
            ///     that need redrawing.
            /// </summary>
            DoNotRedraw = 0x0008,

            /// <summary>
            ///     Same as the <see cref="DoNotChangeOwnerZOrder"/> flag.
            /// </summary>
            DoNotReposition = 0x0200,

            /// <summary>
            ///     Prevents the window from receiving the WM_WINDOWPOSCHANGING message.
            /// </summary>
            DoNotSendChangingEvent = 0x0400,

            /// <summary>
            ///     Retains the current size (ignores the cx and cy parameters).
            /// </summary>
            IgnoreResize = 0x0001,

            /// <summary>
            ///     Retains the current Z order (ignores the hWndInsertAfter parameter).
            /// </summary>
            IgnoreZOrder = 0x0004,

            /// <summary>
            ///     Displays the window.
            /// </summary>
            ShowWindow = 0x0040,
        }

        /// <summary>
        ///     Changes the size, position, and Z order of a child, pop-up, or top-level window.
        ///     These windows are ordered according to their appearance on the screen. The topmost
        ///     window receives the highest rank and is the first window in the Z order.
        /// </summary>
        /// <param name="hWnd">
        ///     A handle to the window.
        /// </param>
        /// <param name="hWndInsertAfter">
        ///     A handle to the window to precede the positioned window in the Z order.
        /// </param>
        /// <param name="X">
        ///     The new position of the left side of the window, in client coordinates.
        /// </param>
        /// <param name="Y">
        ///     The new position of the top of the window, in client coordinates.
        /// </param>
        /// <param name="cx">
        ///     The new width of the window, in pixels.
        /// </param>
        /// <param name="cy">
        ///     The new height of the window, in pixels.
        /// </param>
        /// <param name="uFlags">
        ///     The window sizing and positioning flags.
        /// </param>
        /// <returns>
        ///     True if the function succeeds. To get extended error information, call GetLastError.
        /// </returns>
        [DllImport(InteropHelpers.Libraries.USER32, SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);
    }
}
