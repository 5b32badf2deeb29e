/*
 * Wraps a native USB device for managed callers. UsbDeviceHandle keeps a copy of the native block,
 * and HorizonUsbDevice dereferences it on each call, passing State, Connect and Disconnect to
 * Module1 functions. Native Connected and Disconnected notifications arrive at OnEventCallback,
 * which raises the matching HorizonEventT event. The constructor registers that callback through a
 * UsbEventCallback, which keeps the delegate and the registration token. Disposing ends the
 * registration first and releases the block last, even if the first step throws.
 */
using System;
using System.Runtime.InteropServices;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
  public sealed partial class UsbDeviceHandle : IDisposable
  {
    private unsafe UsbDeviceBlock* mPtr;

    /// <summary>
    /// Keeps a copy of the block, so the native object stays alive until Reset(0L).
    /// </summary>
    internal unsafe UsbDeviceHandle(UsbDeviceBlock* block)
    {
      this.mPtr = (UsbDeviceBlock*) Module1.CopyBlock16(block);
    }

    /// <summary>
    /// Releases the block held, then stores the block at the given address.
    /// </summary>
    public unsafe void Reset(long block)
    {
      // Releases the old block before overwriting the pointer, so a replaced block is never left
      // unreleased.
      if (this.mPtr != null)
        Module1.ReleaseBlock16(this.mPtr);
      this.mPtr = (UsbDeviceBlock*) block;
      GC.KeepAlive(this);
    }

    private unsafe void m_Destructor()
    {
      this.Reset(0L);
    }

    private unsafe void m_Finalizer()
    {
      this.Reset(0L);
    }

    protected unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
        this.Reset(0L);
      else
        this.Reset(0L);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }

    public unsafe UsbDevice* op_MemberSelection()
    {
      // Needs a held block: the first eight bytes of the block are read as the pointer to the
      // native device.
      long pointer = *(long*) this.mPtr;
      GC.KeepAlive(this);
      return (UsbDevice*) pointer;
    }

    public unsafe UsbDeviceBlock* Get()
    {
      return this.mPtr;
    }
  }
}

namespace EvteTo.Horizon.Client.SDK
{
  public partial class HorizonUsbDevice : IHorizonUsbDevice, IDisposable
  {
    private readonly UsbDeviceHandle mUsbDevice;
    /// <summary>
    /// Keeps the UsbEventCallback alive, and with it the delegate whose function pointer native
    /// code calls, until Cleanup.
    /// </summary>
    private UsbEventCallback mEventCallback;
    private HorizonEventT<IHorizonUsbDevice> mConnected;
    private HorizonEventT<IHorizonUsbDevice> mDisconnected;

    /// <summary>
    /// Wraps a copy of the native block and registers for the device's Connected and
    /// Disconnected.
    /// </summary>
    internal unsafe HorizonUsbDevice(UsbDeviceBlock* usbDevice)
    {
      this.mUsbDevice = new UsbDeviceHandle(usbDevice);
      this.mEventCallback = new UsbEventCallback(this.OnEventCallback);
      // GetFunction turns the delegate into a native pointer. The token from
      // Module1.AddEventCallback is copied in by set_Token, which disposes this temporary token.
      this.mEventCallback.set_Token(new CallbackToken(Module1.AddEventCallback(this.mUsbDevice.op_MemberSelection(), this.mEventCallback.GetFunction(), null)));
      GC.KeepAlive(this);
    }

    private unsafe int OnEventCallback(UsbDeviceBlock* usbDevice, HzEvent @event, void* arg, ulong argSize, void* clientData)
    {
      // Any other event kind is ignored, and the callback always returns 0.
      if (@event == HzEvent.Connected)
        this.Connected.Raise(this);
      else if (@event == HzEvent.Disconnected)
        this.Disconnected.Raise(this);
      return 0;
    }

    /// <summary>
    /// Ends the registration; safe to repeat.
    /// </summary>
    private void Cleanup()
    {
      UsbEventCallback eventCallback = this.mEventCallback;
      // Clearing the field before disposing lets a repeated call see null and do nothing.
      // Disposing the callback drops its delegate and token.
      this.mEventCallback = null;
      if (eventCallback != null)
        eventCallback.Dispose();
    }

    private void InternalDispose()
    {
      this.Cleanup();
    }

    public virtual unsafe HorizonUsbDeviceState State
    {
      get
      {
        // The native state is cast straight to the managed enum, so the two enums must share
        // numeric values.
        HzUsbDeviceState state = Module1.blb(this.mUsbDevice.op_MemberSelection());
        GC.KeepAlive(this);
        return (HorizonUsbDeviceState) state;
      }
    }

    public virtual HorizonEventT<IHorizonUsbDevice> Connected
    {
      get
      {
        HorizonEventT<IHorizonUsbDevice> horizonEventT = HorizonEventT<IHorizonUsbDevice>.GetEvent(ref this.mConnected);
        GC.KeepAlive(this);
        return horizonEventT;
      }
    }

    public virtual HorizonEventT<IHorizonUsbDevice> Disconnected
    {
      get
      {
        HorizonEventT<IHorizonUsbDevice> horizonEventT = HorizonEventT<IHorizonUsbDevice>.GetEvent(ref this.mDisconnected);
        GC.KeepAlive(this);
        return horizonEventT;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Connect()
    {
      // Returns Module1.blc's result unchanged.
      bool flag = Module1.blc(this.mUsbDevice.op_MemberSelection());
      GC.KeepAlive(this);
      return flag;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Disconnect()
    {
      // Returns Module1.bld's result unchanged.
      bool flag = Module1.bld(this.mUsbDevice.op_MemberSelection());
      GC.KeepAlive(this);
      return flag;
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
          this.mUsbDevice.Dispose();
        }
      }
      else
      {
        // Without disposing, only the registration is ended, and the block handle is not touched.
        this.InternalDispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Signature of the cdecl callback that native code calls; OnEventCallback matches it, and
    /// UsbEventCallback holds one.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int EventCallbackDelegate(UsbDeviceBlock* usbDevice, HzEvent @event, void* arg, ulong argSize, void* clientData);
  }
}
