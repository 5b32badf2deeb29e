/*
 * Holds a native running-application block for managed code. RunningApplicationHandle keeps its
 * own copy of the block, made by Module1.CopyBlock16, and gives it back through
 * Module1.ReleaseBlock16 when Reset replaces it or when it is disposed. op_MemberSelection reads
 * the first eight bytes of the held block as the pointer to the native object.
 * HorizonRunningApplication disposes its handle when it is itself disposed.
 */
using System;
using System.Runtime.InteropServices;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
  public sealed partial class RunningApplicationHandle : IDisposable
  {
    private unsafe RunningApplicationBlock* mPtr;

    /// <summary>
    /// Keeps a copy of the block, so the native object stays alive until Reset(0L).
    /// </summary>
    internal unsafe RunningApplicationHandle(RunningApplicationBlock* block)
    {
      this.mPtr = (RunningApplicationBlock*) Module1.CopyBlock16(block);
    }

    /// <summary>
    /// Releases the block held, then stores the block at the given address.
    /// </summary>
    public unsafe void Reset(long block)
    {
      if (this.mPtr != null)
        Module1.ReleaseBlock16(this.mPtr);
      // Any address is accepted. Reset(0L) leaves the handle empty, and Get then returns null.
      this.mPtr = (RunningApplicationBlock*) block;
      // Keeps this object reachable until the old block is released and the new one stored.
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

    public unsafe RunningApplication* op_MemberSelection()
    {
      // Needs a held block: mPtr is dereferenced without a check.
      long pointer = *(long*) this.mPtr;
      GC.KeepAlive(this);
      return (RunningApplication*) pointer;
    }

    public unsafe RunningApplicationBlock* Get()
    {
      return this.mPtr;
    }

    protected unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Both branches release the block, so disposing and finalizing behave the same.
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
  }
}

namespace EvteTo.Horizon.Client.SDK
{
  internal class HorizonRunningApplication : IHorizonRunningApplication, IDisposable
  {
    private readonly RunningApplicationHandle mRunningApp;

    public void Placeholder()
    {
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.Placeholder();
        }
        finally
        {
          // The finally block disposes the handle even if Placeholder throws.
          this.mRunningApp.Dispose();
        }
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
