/*
 * Wraps a native storage drive for managed callers. StorageDriveHandle keeps a copy of the native
 * block, and HorizonStorageDrive dereferences it on each call, passing State, Connect and
 * Disconnect to Module1 functions. Native Connected and Disconnected notifications arrive at
 * OnEventCallback, which raises the matching HorizonEventT event. The constructor registers that
 * callback through a StorageEventCallback. Disposing ends the registration first and releases the
 * block last, even if the first step throws.
 */
using System;
using System.Runtime.InteropServices;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
  public sealed partial class StorageDriveHandle : IDisposable
  {
    private unsafe StorageDriveBlock* mPtr;

    /// <summary>
    /// Keeps a copy of the block, so the native object stays alive until Reset(0L).
    /// </summary>
    internal unsafe StorageDriveHandle(StorageDriveBlock* block)
    {
      this.mPtr = (StorageDriveBlock*) Module1.CopyBlock16(block);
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
      this.mPtr = (StorageDriveBlock*) block;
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

    public unsafe StorageDrive* op_MemberSelection()
    {
      // Needs a held block: the first eight bytes of the block are read as the pointer to the
      // native drive.
      long pointer = *(long*) this.mPtr;
      GC.KeepAlive(this);
      return (StorageDrive*) pointer;
    }

    public unsafe StorageDriveBlock* Get()
    {
      return this.mPtr;
    }
  }
}

namespace EvteTo.Horizon.Client.SDK
{
  public partial class HorizonStorageDrive : IHorizonStorageDrive, IDisposable
  {
    private readonly StorageDriveHandle mStorageDrive;
    /// <summary>
    /// Holds the registration made in the constructor; Cleanup sets it to null.
    /// </summary>
    private StorageEventCallback mEventCallback;
    private HorizonEventT<IHorizonStorageDrive> mConnected;
    private HorizonEventT<IHorizonStorageDrive> mDisconnected;

    /// <summary>
    /// Wraps a copy of the native block and registers for the device's Connected and
    /// Disconnected.
    /// </summary>
    internal unsafe HorizonStorageDrive(StorageDriveBlock* storageDrive)
    {
      this.mStorageDrive = new StorageDriveHandle(storageDrive);
      this.mEventCallback = new StorageEventCallback(this.OnEventCallback);
      // The token from Module1.AddEventCallback is handed to the callback object through
      // set_Token. No client data is passed.
      this.mEventCallback.set_Token(new CallbackToken(Module1.AddEventCallback(this.mStorageDrive.op_MemberSelection(), this.mEventCallback.GetFunction(), null)));
      GC.KeepAlive(this);
    }

    private unsafe int OnEventCallback(StorageDriveBlock* storageDrive, HzEvent @event, void* arg, ulong argSize, void* clientData)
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
      StorageEventCallback eventCallback = this.mEventCallback;
      // Clearing the field before disposing lets a repeated call see null and do nothing.
      this.mEventCallback = null;
      if (eventCallback != null)
        eventCallback.Dispose();
    }

    private void InternalDispose()
    {
      this.Cleanup();
    }

    public virtual unsafe HorizonStorageDriveState State
    {
      get
      {
        // The native state is cast straight to the managed enum, so the two enums must share
        // numeric values.
        HzStorageDriveState state = Module1.bky(this.mStorageDrive.op_MemberSelection());
        GC.KeepAlive(this);
        return (HorizonStorageDriveState) state;
      }
    }

    public virtual HorizonEventT<IHorizonStorageDrive> Connected
    {
      get
      {
        HorizonEventT<IHorizonStorageDrive> horizonEventT = HorizonEventT<IHorizonStorageDrive>.GetEvent(ref this.mConnected);
        GC.KeepAlive(this);
        return horizonEventT;
      }
    }

    public virtual HorizonEventT<IHorizonStorageDrive> Disconnected
    {
      get
      {
        HorizonEventT<IHorizonStorageDrive> horizonEventT = HorizonEventT<IHorizonStorageDrive>.GetEvent(ref this.mDisconnected);
        GC.KeepAlive(this);
        return horizonEventT;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Connect()
    {
      // Returns Module1.bkz's result unchanged.
      bool flag = Module1.bkz(this.mStorageDrive.op_MemberSelection());
      GC.KeepAlive(this);
      return flag;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Disconnect()
    {
      // Returns Module1.bla's result unchanged.
      bool flag = Module1.bla(this.mStorageDrive.op_MemberSelection());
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
          this.mStorageDrive.Dispose();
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
    /// Signature of the cdecl callback that native code calls; OnEventCallback matches it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate int EventCallbackDelegate(StorageDriveBlock* storageDrive, HzEvent @event, void* arg, ulong argSize, void* clientData);
  }
}
