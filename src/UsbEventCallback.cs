/*
 * Holds the managed delegate behind a native USB event callback and the token for its
 * registration. GetFunction turns the delegate into an unmanaged function pointer, and keeping the
 * delegate in a field keeps that pointer usable until Cleanup clears it. set_Token copies a token
 * in and disposes the argument. Disposing clears the delegate, then disposes the token.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
  internal partial class UsbEventCallback : IDisposable
  {
    private HorizonUsbDevice.EventCallbackDelegate delegation;
    private readonly CallbackToken token;

    public UsbEventCallback(HorizonUsbDevice.EventCallbackDelegate callback)
    {
      this.delegation = callback;
      this.token = new CallbackToken();
    }

    private void Cleanup()
    {
      this.delegation = null;
    }

    public void get_Token(ref CallbackToken value)
    {
      // Returns a new token built from the held one; the caller owns and disposes it.
      value = new CallbackToken(this.token);
    }

    public void set_Token(CallbackToken value)
    {
      try
      {
        this.token.op_Assign(value);
      }
      finally
      {
        // The argument is always disposed, even if op_Assign throws, so callers pass a temporary,
        // as HorizonUsbDevice's constructor does.
        if (value != null)
          value.Dispose();
      }
      GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.InternalDispose();
        }
        finally
        {
          // The finally block disposes the token even if clearing the delegate throws.
          this.token.Dispose();
        }
      }
      else
      {
        this.InternalDispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }

    private void InternalDispose()
    {
      this.Cleanup();
    }

    public unsafe void* GetFunction()
    {
      // Valid only before Cleanup: with a null delegate, GetFunctionPointerForDelegate throws
      // ArgumentNullException.
      IntPtr function = Marshal.GetFunctionPointerForDelegate(this.delegation);
      void* pointer = function.ToPointer();
      GC.KeepAlive(this);
      return pointer;
    }

    public unsafe void* op_Implicit()
    {
      return this.GetFunction();
    }
  }
}
