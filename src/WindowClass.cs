/*
 * Registers one Win32 window class and creates its windows, each paired with a new
 * RemoteHostWindow object. Create parks that object in a thread-static slot for the length of the
 * CreateWindowExW call. The class procedure takes the object from the slot on the first message of
 * the creation.
 */
using System;
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The window class behind NativeWindow. Its procedure sees only the first message of each new
    /// window and hands it to that window's InitializeFromFirstMessage, which then routes the
    /// window's messages to its own WndProc.
    /// </summary>
    internal class WindowClass
    {
        private const string ClassName = "EvteToHorizonRemoteHostWindow";
        /// <summary>
        /// RegisterClassW fails with this code when the class name is already registered in the
        /// process; that case still counts as registered.
        /// </summary>
        private const int ERROR_CLASS_ALREADY_EXISTS = 1410;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASSW
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        /// <summary>
        /// The window that CreateWindowExW is making on this thread; its first message takes it.
        /// </summary>
        [ThreadStatic]
        private static RemoteHostWindow mCreating;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as the registered function
        /// pointer may be called.
        /// </summary>
        private readonly NativeWndProc mWndProc;
        private bool mRegistered;

        public unsafe WindowClass()
        {
            mWndProc = FirstMessage;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterClassW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClass(ref WNDCLASSW wndClass);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowExW(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandleW(string moduleName);

        public void RegisterClassW()
        {
            if (!mRegistered)
            {
                WNDCLASSW wndClass = new WNDCLASSW();
                wndClass.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(mWndProc);
                wndClass.hInstance = GetModuleHandleW(null);
                wndClass.lpszClassName = ClassName;
                // A failed registration leaves mRegistered false, so the next call tries again.
                mRegistered = RegisterClass(ref wndClass) != 0 || Marshal.GetLastWin32Error() == ERROR_CLASS_ALREADY_EXISTS;
            }
        }

        /// <summary>
        /// Null when the window could not be made.
        /// </summary>
        public RemoteHostWindow Create(string windowName, uint style, uint exStyle, int x, int y, int width, int height, nint parent)
        {
            RemoteHostWindow window = new RemoteHostWindow();
            // The slot is set before the call because CreateWindowExW sends its first messages
            // synchronously on this thread, before it returns.
            mCreating = window;
            try
            {
                IntPtr hwnd = CreateWindowExW(exStyle, ClassName, windowName, style, x, y, width, height, parent, IntPtr.Zero, GetModuleHandleW(null), IntPtr.Zero);
                // If creation fails, the new RemoteHostWindow is dropped and null is returned.
                return hwnd != IntPtr.Zero ? window : null;
            }
            finally
            {
                // The slot is cleared even after a failure or an exception, so a later first
                // message on this thread cannot claim a stale window.
                mCreating = null;
            }
        }

        private unsafe long FirstMessage(HWND__* hwnd, uint message, ulong wParam, long lParam)
        {
            RemoteHostWindow window = mCreating;
            // The slot is emptied at once, so only one message per creation reaches
            // InitializeFromFirstMessage. Any message that finds the slot empty gets
            // DefWindowProcW.
            mCreating = null;
            if (window == null)
            {
                return Module1.DefWindowProcW(hwnd, message, (void*)wParam, (void*)lParam);
            }
            return window.InitializeFromFirstMessage(hwnd, message, wParam, lParam);
        }
    }
}
