/*
 * Declares the window procedure signature that WindowClass turns into a function pointer.
 */
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    internal unsafe delegate long NativeWndProc(HWND__* hwnd, uint message, ulong wParam, long lParam);
}
