/*
 * Embeds a session's remote window in WPF layout through a native child window. BuildWindowCore
 * creates that child under the WPF parent and asks the session to attach its remote window into
 * it. Later layout and size changes convert WPF units to device pixels with the cached DPI scale
 * and resize the remote window, except while the containing window is minimized. The DPI scale and
 * window state are refreshed each time the element moves to another presentation source, and focus
 * and tab navigation are passed on to the remote window. In offscreen mode OnRender also paints
 * the bitmap last taken from an OffscreenRender and redraws when that bitmap object changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace EvteTo.Horizon.Client.SDK
{
  public partial class HorizonRemoteHost : HwndHost
  {
    private const int WM_SETFOCUS = 0x0007;
    private const int WM_MOUSEACTIVATE = 0x0021;
    private const uint WS_CHILD = 0x40000000;
    private const uint WS_VISIBLE = 0x10000000;
    private const uint WS_CLIPCHILDREN = 0x02000000;
    private const uint SWP_NOZORDER = 0x0004;
    private const uint SWP_NOACTIVATE = 0x0010;

    private IHorizonSession mSession;
    /// <summary>
    /// Child window created by Create; its handle is what BuildWindowCore gives to HwndHost.
    /// </summary>
    private RemoteHostWindow mHostWnd;
    /// <summary>
    /// Handle returned by the session's AttachRemoteWindow; resizing, focus and tabbing all act on
    /// it.
    /// </summary>
    private IntPtr mRemoteWnd;
    /// <summary>
    /// Bitmap last drawn by OnRender; compared by reference in OnOffscreenBitmapChanged.
    /// </summary>
    private BitmapSource mBitmap;
    /// <summary>
    /// Cached in OnPresentationSourceChanged and read by OnResize to turn WPF units into device
    /// pixels.
    /// </summary>
    private DpiScale mDpiScale;
    /// <summary>
    /// Tracks the containing window's state so that resizing can be skipped while it is minimized.
    /// </summary>
    private WindowState mWindowState;
    private bool mIsOffscreenMode;
    private OffscreenRender mOffscreenRender;
    private SuppressRedrawScope mSuppressRedrawScope;

    public HorizonRemoteHost(IHorizonSession session)
    {
      this.mSession = session;
      this.mIsOffscreenMode = false;

      // Stays false if any step throws, so the finally block disposes the base before the
      // exception leaves the constructor.
      bool returnStatus = false;
      try
      {
        this.mHostWnd = null;
        this.mRemoteWnd = IntPtr.Zero;
        this.SizeChanged += this.OnSizeChanged;
        PresentationSource.AddSourceChangedHandler(this, this.OnPresentationSourceChanged);
        returnStatus = true;
      }
      finally
      {
        if(!returnStatus)
        {
          base.Dispose(true);
        }
      }
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetWindowPos(IntPtr hwnd, IntPtr insertAfter, int x, int y, int cx, int cy, uint flags);

    /// <summary>
    /// Makes the child window that hosts the session and has the session put its remote window
    /// into it. False when either step fails.
    /// </summary>
    private bool Create(IntPtr hostWnd)
    {
      this.mHostWnd = NativeWindow.Create("HorizonRemoteHost", WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN, 0, 0, 0, 0, 0, hostWnd);
      // A missing session also fails here. mHostWnd may then already hold a window, and
      // BuildWindowCore returns an empty HandleRef.
      if((null == this.mHostWnd) || (null == this.mSession))
      {
        return false;
      }

      this.mRemoteWnd = this.mSession.AttachRemoteWindow(this.mHostWnd.Handle);
      return IntPtr.Zero != this.mRemoteWnd;
    }

    /// <summary>
    /// Sizes the remote window in device pixels; the host window is sized by HwndHost.
    /// </summary>
    private void ResizeRemoteControl(int width, int height)
    {
      // Only a live remote window is moved. Its origin stays at 0,0 inside the host window.
      if(OffscreenRender.IsWindow(this.mRemoteWnd))
      {
        SetWindowPos(this.mRemoteWnd, IntPtr.Zero, 0, 0, width, height, SWP_NOZORDER | SWP_NOACTIVATE);
      }
    }

    /// <summary>
    /// Takes the DPI scale of the new source and follows the state of its window.
    /// </summary>
    private void OnPresentationSourceChanged(object sender, SourceChangedEventArgs e)
    {
      // Moves the StateChanged subscription from the old window to the new one, so that only the
      // current window's state is tracked.
      Window oldWindow = (null != e.OldSource) ? e.OldSource.RootVisual as Window : null;
      if(null != oldWindow)
      {
        oldWindow.StateChanged -= this.OnWindowStateChanged;
      }

      Window window = (null != e.NewSource) ? e.NewSource.RootVisual as Window : null;
      if(null != window)
      {
        window.StateChanged += this.OnWindowStateChanged;
        // Takes the current state at once, because StateChanged only reports later changes. If the
        // new root is not a Window, the previous value is kept.
        this.mWindowState = window.WindowState;
      }

      // Read again because the new source can have a different DPI.
      this.mDpiScale = VisualTreeHelper.GetDpi(this);
    }

    private void OnWindowStateChanged(object sender, EventArgs e)
    {
      this.mWindowState = ((Window) sender).WindowState;
    }

    private void InternalDispose()
    {
      this.SizeChanged -= this.OnSizeChanged;
      PresentationSource.RemoveSourceChangedHandler(this, this.OnPresentationSourceChanged);
    }

    public void Destory()
    {
      // Each field is read into a local and then cleared, so a second call finds nulls and does
      // nothing. Dispose does not call this method.
      IHorizonSession session = this.mSession;
      if(null != session)
      {
        session.Disconnect();
        this.mSession = null;
      }

      OffscreenRender offscreenRender = this.mOffscreenRender;
      if(null != offscreenRender)
      {
        offscreenRender.Dispose();
        this.mOffscreenRender = null;
      }
    }

    public bool IsOffscreenMode
    {
      [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get { return this.mIsOffscreenMode;}
    }

    protected override HandleRef BuildWindowCore(HandleRef hwndParent)
    {
      if(this.Create(hwndParent.Handle))
      {
        return new HandleRef(this, this.mHostWnd.Handle);
      }

      return new HandleRef();
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    {
      // Checks that the handle is still a window before destroying it.
      if(OffscreenRender.IsWindow(hwnd.Handle))
      {
        OffscreenRender.DestroyWindow(hwnd.Handle);
      }
    }

    protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      switch(msg)
      {
        // Focus given to the host window, or a mouse click that activates it, is moved to the
        // remote window. The message is reported as handled and returns zero.
        case WM_SETFOCUS:
        case WM_MOUSEACTIVATE:
          OffscreenRender.SetFocus(this.mRemoteWnd);
          handled = true;
          return IntPtr.Zero;
      }

      return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
    }

    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    protected override bool TabIntoCore(TraversalRequest request)
    {
      // Tabbing into the element focuses the remote window and reports success. Without a live
      // remote window, the default HwndHost behaviour runs.
      if(OffscreenRender.IsWindow(this.mRemoteWnd))
      {
        OffscreenRender.SetFocus(this.mRemoteWnd);
        return true;
      }

      return base.TabIntoCore(request);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      // While minimized, the remote window keeps its last size rather than taking the minimized
      // layout size.
      if (this.mWindowState != WindowState.Minimized)
      {
        this.OnResize(finalSize.Width, finalSize.Height);
      }

      return finalSize;
    }    

    protected override void OnRender(DrawingContext drawingContext)
    {
      if(this.IsOffscreenMode)
      {
        Size renderSize = this.RenderSize;
        Rect rect = new Rect(new Point(0.0, 0.0), renderSize);
        // Clips drawing to the element's bounds. The transparent rectangle paints the whole area
        // even before a bitmap exists, and the image is stretched over it.
        drawingContext.PushClip(new RectangleGeometry(rect));
        drawingContext.DrawRectangle(Brushes.Transparent, null, rect);
        BitmapSource bitmap = this.mBitmap;
        if(null != bitmap)
        {
          drawingContext.DrawImage(bitmap, rect);
        }
        drawingContext.Pop();
      }
      return;
    }    

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if(this.mWindowState != WindowState.Minimized)
      {
        this.OnResize(e.NewSize.Width, e.NewSize.Height);
      }

      if(this.IsOffscreenMode)
      {
        OffscreenRender offscreenRender = this.mOffscreenRender;
        if(null != offscreenRender)
        {
          // Asks for five more captures. Each later OnPeriodRendering call on the renderer uses up
          // one of them.
          offscreenRender.Invalidate(5);
        }
      }
    }

    private void OnResize(double width, double height)
    {
      // Scales and rounds half away from zero. For example, DpiScaleY 1.5 and height 101 give
      // 151.5, then 152.0, which is cut to 152; -151.5 gives -152.
      double scaleHeight = (this.mDpiScale.DpiScaleY * height);
      int remoteCx;
      int remoteCy;
      if(0 < scaleHeight)
        remoteCy = (int) (scaleHeight + 0.5f);
      else
        remoteCy = (int) (scaleHeight - 0.5f);

      double scaleWidth = (this.mDpiScale.DpiScaleX * width);
      if(0 < scaleWidth)
        remoteCx = (int) (scaleWidth + 0.5);
      else
        remoteCx = (int) (scaleWidth - 0.5);

      this.ResizeRemoteControl(remoteCx, remoteCy);
    }

    private void OnOffscreenBitmapChanged(object sender, EventArgs e)
    {
      RemoteHostWindow remoteHostWindow = this.mHostWnd;
      // Ignores notifications once the host window is gone.
      if((null != remoteHostWindow) && remoteHostWindow.IsWindow())
      {
        OffscreenRender offscreenRender = this.mOffscreenRender;

        if(null != offscreenRender)
        {
          var bitmap = offscreenRender.Bitmap;
          // Redraws only when the renderer hands out a different bitmap object. A same-size
          // capture updates the shared pixels of the existing object instead.
          if(bitmap != this.mBitmap)
          {
            this.mBitmap = bitmap;
            this.InvalidateVisual();
          }
        }
      }
    }

    protected override void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          // Unhooks the size and source handlers, and the finally block makes sure the base is
          // disposed even if that throws. Without disposing, only the base runs.
          this.InternalDispose();
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
      else
        base.Dispose(false);
    }    
  }
}
