/*
 * Stops a window from redrawing for the lifetime of this object and repaints it afterwards. The
 * constructor turns redraw off only if the window has WS_VISIBLE. Disposing turns redraw back on
 * and invalidates the window and all its children, and does nothing if redraw was never turned
 * off.
 */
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

    public SuppressRedrawScope(IntPtr hwnd)
    {
      this.mHwnd = hwnd;
      int style = OffscreenRender.GetWindowLong(hwnd, GWL_STYLE);
      // A hidden window is left alone, so disposing leaves it alone too.
      if(0 != (WS_VISIBLE & style))
      {
        this.SuppressRedraw(true);
      }
    }

    private const uint WM_SETREDRAW = 0x000B;

    [DllImport("user32.dll", EntryPoint = "SendMessageW")]
    private static extern IntPtr SendMessage(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Turns the window's redraw off (true) or back on (false) and records which.
    /// </summary>
    private void SuppressRedraw([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool suppress)
    {
      // A wParam of zero turns redraw off and one turns it back on.
      SendMessage(this.mHwnd, WM_SETREDRAW, suppress ? IntPtr.Zero : new IntPtr(1), IntPtr.Zero);
      this.mSuppressedRedraw = suppress;
    }

    private void InternalDispose()
    {
      if(this.mSuppressedRedraw)
      {
        this.SuppressRedraw(false);
        // Turning redraw on does not repaint anything itself, so the window and all children are
        // invalidated to pick up changes made meanwhile.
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
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
