using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace EvteTo.Horizon.Client.SDK
{
  internal partial class SuppressRedrawScope : IDisposable
  {
    private const int GWL_STYLE = -16;
    private const int WS_VISIBLE = 0x10000000;
    private const uint RDW_INVALIDATE = 0x0001;
    private const uint RDW_ALLCHILDREN = 0x0080;

    private IntPtr mHwnd;
    private bool mSuppressedRedraw;

    /// <summary>
    /// Redraw is suppressed only for a visible window. For a hidden one mSuppressedRedraw stays
    /// false and disposing does nothing.
    /// </summary>
    public SuppressRedrawScope(IntPtr hwnd)
    {
      this.mHwnd = hwnd;
      int localWindowLongPtr = OffscreenRender.GetWindowLong(hwnd, GWL_STYLE);
      if(0 != (WS_VISIBLE & localWindowLongPtr))
      {
        this.SuppressRedraw(true);
      }
    }

    /// <summary>
    /// Redraw is turned back on before the window and all its children are invalidated, so the
    /// painting skipped during the scope is done once.
    /// </summary>
    private void InternalDispose()
    {
      if(this.mSuppressedRedraw)
      {
        this.SuppressRedraw(false);
        OffscreenRender.RedrawWindow(this.mHwnd, IntPtr.Zero, IntPtr.Zero, RDW_ALLCHILDREN | RDW_INVALIDATE);
      }
    }

    protected virtual void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
        this.InternalDispose();
      return;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize((object) this);
      GC.KeepAlive((object) (SuppressRedrawScope) this);
    }
  }
}
