/*
 * Wraps a Win32 window whose messages are handled by managed code. Windows come from a shared
 * WindowClass through Create. InitializeFromFirstMessage takes a window handle and a message,
 * records the handle, installs the WndProc delegate as the window procedure, runs OnCreate and
 * then handles that message. Later messages go through WndProc to the virtual OnMessage, which by
 * default passes them to DefWindowProcW.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal class NativeWindow : IDisposable
    {
        private unsafe HWND__* mHwnd;
        /// <summary>
        /// Keeps the WndProc delegate referenced for the object's lifetime, which the function
        /// pointer installed on the window needs.
        /// </summary>
        private NativeWndProc mWndProc;
        /// <summary>
        /// One class registration shared by every NativeWindow; Create calls RegisterClassW on each
        /// call before creating the window.
        /// </summary>
        private static WindowClass mWndClass;

        static NativeWindow()
        {
            mWndClass = new WindowClass();
        }

        public unsafe nint Handle
        {
            get
            {
                nint handle = new System.IntPtr((void*)mHwnd);
                GC.KeepAlive(this);
                return handle;
            }
        }
        public unsafe HWND__* Hwnd
        {
            get { return mHwnd; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsWindow()
        {
            bool isWindow = Module1.IsWindow(mHwnd) != 0;
            GC.KeepAlive(this);
            return isWindow;
        }
        public static RemoteHostWindow Create(string windowName, uint style, uint exStyle, int x, int y, int width, int height, nint parent)
        {
            mWndClass.RegisterClassW();
            return mWndClass.Create(windowName, style, exStyle, x, y, width, height, parent);
        }

        public unsafe long InitializeFromFirstMessage(HWND__* hwnd, uint message, ulong wParam, long lParam)
        {
            mHwnd = hwnd;
            System.IntPtr windowProcPointer = Marshal.GetFunctionPointerForDelegate<NativeWndProc>(mWndProc);
            void* windowProc = windowProcPointer.ToPointer();
            // Index -4 is GWLP_WNDPROC, so from here on the window's messages go to WndProc
            // instead of the procedure that delivered this message.
            Module1.SetWindowLongPtrW(mHwnd, -4, windowProc);
            OnCreate();
            nint lParamHandle = new System.IntPtr(lParam);
            // wParam is cast through a pointer to become a native-sized value for OnMessage.
            nint wParamHandle = new System.IntPtr((void*)wParam);
            System.IntPtr result = OnMessage(message, wParamHandle, lParamHandle);
            GC.KeepAlive(this);
            return (long)result;
        }

        protected unsafe virtual nint OnMessage(uint message, System.IntPtr wParam, System.IntPtr lParam)
        {
            void* lParamPointer = lParam.ToPointer();
            void* wParamPointer = wParam.ToPointer();
            HWND__* hwnd = mHwnd;
            // Default handling through DefWindowProcW for this window; the result is returned as a
            // native-sized value.
            nint result = new System.IntPtr(Module1.DefWindowProcW(hwnd, message, wParamPointer, lParamPointer));
            GC.KeepAlive(this);
            return result;
        }
        protected virtual int OnCreate()
        {
            return 0;
        }
        private unsafe long WndProc(HWND__* hwnd, uint message, ulong wParam, long lParam)
        {
            nint lParamHandle = new System.IntPtr(lParam);
            nint wParamHandle = new System.IntPtr((void*)wParam);
            System.IntPtr result = OnMessage(message, wParamHandle, lParamHandle);
            GC.KeepAlive(this);
            return (long)result;
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public unsafe NativeWindow()
         : base()
        {
            mWndProc = WndProc;
        }
    }
}
