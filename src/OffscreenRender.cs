/*
 * Copies a native window's client area into a shared-memory bitmap that WPF can display. The
 * constructor makes the window layered at full opacity. UpdateBitmap prints the window into a DIB
 * section backed by a page-file mapping, and an InteropBitmap created over the same mapping
 * exposes those pixels. The bitmap objects are rebuilt only when the client size changes, and each
 * capture raises BitmapChanged. Invalidate either captures at once or sets a count of pending
 * captures, which OnPeriodRendering uses up one per call. Disposing frees the GDI objects, the
 * section and the DC.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;

namespace EvteTo.Horizon.Client.SDK
{
  internal partial class OffscreenRender : IDisposable
  {
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_LAYERED = 0x00080000;
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const uint LWA_ALPHA = 0x00000002;

    /// <summary>
    /// Bgr32 matches the 32-bit DIB and the 4-byte-per-pixel stride.
    /// </summary>
    private readonly static PixelFormat mPixelFormat = PixelFormats.Bgr32;
    public event EventHandler BitmapChanged;
    private IntPtr mHwnd;
    /// <summary>
    /// Bytes per row: for example, 800 pixels give 3200.
    /// </summary>
    private int mStride;
    private IntPtr mSection;
    private IntPtr mBitmap;
    private IntPtr mMemDC;
    /// <summary>
    /// Pixel pointer from CreateDIBSection; it addresses the same memory as mSection.
    /// </summary>
    private IntPtr mBits;
    private int mBitmapWidth;
    private int mBitmapHeight;
    private InteropBitmap mInteropBitmap;
    private bool mIsEnabled;

    private TimeSpan mRenderingPeriod;
    private DispatcherTimer mRenderingTimer;
    /// <summary>
    /// Captures still owed to OnPeriodRendering; set by Invalidate.
    /// </summary>
    private int mPeriodTimes;
    
    private bool mIsCloaked;
    private byte mAlpha;

    public OffscreenRender(IntPtr hwnd)
    {
      this.mHwnd = hwnd;
      this.mPeriodTimes = 0;
      this.mAlpha = 255;

      mRenderingPeriod = TimeSpan.FromMilliseconds(1000);

      // Adds WS_EX_LAYERED to the existing extended style. LWA_ALPHA with alpha 255 keeps the
      // layered window fully opaque.
      int exStyle = OffscreenRender.GetWindowLong(this.mHwnd, GWL_EXSTYLE);
      int newExStyle = exStyle | WS_EX_LAYERED;
      OffscreenRender.SetWindowLong(this.mHwnd, GWL_EXSTYLE, newExStyle);
      OffscreenRender.SetLayeredWindowAttributes(this.mHwnd, 0, mAlpha, LWA_ALPHA);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    internal static extern int GetWindowLong(IntPtr hwnd, int index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    internal static extern int SetWindowLong(IntPtr hwnd, int index, int newLong);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint colorKey, byte alpha, uint flags);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool IsWindow(IntPtr hwnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool DestroyWindow(IntPtr hwnd);

    [DllImport("user32.dll")]
    internal static extern IntPtr SetFocus(IntPtr hwnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool RedrawWindow(IntPtr hwnd, IntPtr updateRect, IntPtr updateRegion, uint flags);

    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool DeleteObject(IntPtr handle);

    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool DeleteDC(IntPtr hdc);

    [DllImport("kernel32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool CloseHandle(IntPtr handle);

    private const uint PAGE_READWRITE = 0x04;
    private const uint PW_RENDERFULLCONTENT = 0x00000002;

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFOHEADER
    {
      public int biSize;
      public int biWidth;
      public int biHeight;
      public short biPlanes;
      public short biBitCount;
      public int biCompression;
      public int biSizeImage;
      public int biXPelsPerMeter;
      public int biYPelsPerMeter;
      public int biClrUsed;
      public int biClrImportant;
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetClientRect(IntPtr hwnd, out RECT rect);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdc, uint flags);

    [DllImport("kernel32.dll", EntryPoint = "CreateFileMappingW")]
    private static extern IntPtr CreateFileMapping(IntPtr file, IntPtr attributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, IntPtr name);

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFOHEADER info, uint usage, out IntPtr bits, IntPtr section, uint offset);

    [DllImport("gdi32.dll")]
    private static extern IntPtr SelectObject(IntPtr hdc, IntPtr handle);

    /// <summary>
    /// Captures the window into the section bitmap, made anew when the window's size changed. The
    /// InteropBitmap shares the section's memory, so invalidating it shows the new pixels.
    /// </summary>
    private void UpdateBitmap()
    {
      RECT rect;
      // Does nothing if the window is gone or its client rectangle can't be read.
      if(!OffscreenRender.IsWindow(this.mHwnd) || !OffscreenRender.GetClientRect(this.mHwnd, out rect))
      {
        return;
      }

      int width = rect.Right - rect.Left;
      int height = rect.Bottom - rect.Top;
      // A zero-size client area keeps the previous bitmap and raises no event.
      if(0 >= width || 0 >= height)
      {
        return;
      }

      // mBitmapWidth starts at 0 and width is positive here, so the first capture always builds
      // the bitmap objects.
      if(width != this.mBitmapWidth || height != this.mBitmapHeight)
      {
        this.DestroyBitmap();
        this.mStride = width * 4;
        // A file handle of -1 backs the mapping with the page file. Its size is stride times
        // height, for example 3200 × 600 = 1,920,000 bytes.
        this.mSection = OffscreenRender.CreateFileMapping(new IntPtr(-1), IntPtr.Zero, PAGE_READWRITE, 0, (uint) (this.mStride * height), IntPtr.Zero);
        this.mMemDC = OffscreenRender.CreateCompatibleDC(IntPtr.Zero);
        BITMAPINFOHEADER info = new BITMAPINFOHEADER();
        info.biSize = Marshal.SizeOf<BITMAPINFOHEADER>();
        info.biWidth = width;
        // A negative height makes the DIB top-down, so the first row in memory is the top row, as
        // WPF reads the section.
        info.biHeight = -height;
        info.biPlanes = 1;
        info.biBitCount = 32;
        // The DIB uses mSection at offset 0, so PrintWindow's output lands in the memory the
        // InteropBitmap reads.
        this.mBitmap = OffscreenRender.CreateDIBSection(this.mMemDC, ref info, 0, out this.mBits, this.mSection, 0);
        this.mBitmapWidth = width;
        this.mBitmapHeight = height;
        // Uses the same section, size and stride as the DIB, so both views agree on the layout.
        this.mInteropBitmap = (InteropBitmap) Imaging.CreateBitmapSourceFromMemorySection(this.mSection, width, height, mPixelFormat, this.mStride, 0);
      }

      // Selected only while printing: DeleteObject fails on a bitmap still selected into a DC.
      IntPtr previous = OffscreenRender.SelectObject(this.mMemDC, this.mBitmap);
      OffscreenRender.PrintWindow(this.mHwnd, this.mMemDC, PW_RENDERFULLCONTENT);
      OffscreenRender.SelectObject(this.mMemDC, previous);
      // Makes WPF re-read the shared memory. The InteropBitmap object stays the same unless the
      // size changed, which is what listeners compare on.
      this.mInteropBitmap.Invalidate();
      this.OnBitmapChanged(this, EventArgs.Empty);
    }

    private void InternalDispose()
    {
      this.mIsEnabled = false;
      this.DestroyBitmap();
    }

    public BitmapSource Bitmap
    {
      // Null until the first successful capture and after DestroyBitmap.
      get {return this.mInteropBitmap;}
    }

    public bool IsEnabled
    {
      [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get {return this.mIsEnabled;}
    }

    public TimeSpan RenderingPeriod
    {
      get {return this.mRenderingPeriod;}
      set 
      {
        this.mRenderingPeriod = value;
        
        // Applied at once to an existing timer; otherwise the value is only stored.
        DispatcherTimer renderingTimer = this.mRenderingTimer;
        if(null != renderingTimer)
        {
          renderingTimer.Interval = this.mRenderingPeriod;
        }
      }
    }

    public void Invalidate(int times)
    {
      // For example, Invalidate(5) makes the next five OnPeriodRendering calls capture. Zero or
      // less captures now and leaves a count that OnPeriodRendering ignores.
      this.mPeriodTimes = times;
      if(0 >= times)
      {
        this.UpdateBitmap();
      }
    }
    private void DestroyBitmap()
    {
      System.Diagnostics.Debug.WriteLine("OffscreenRender: DestroyBitmap.");

      InteropBitmap interopBitmap = this.mInteropBitmap;
      // Frozen where possible before the reference is dropped; HorizonRemoteHost may still hold it
      // as its last drawn bitmap.
      if((null != interopBitmap) && (interopBitmap.CanFreeze))
      {
        interopBitmap.Freeze();
      }
      
      this.mInteropBitmap = null;

      IntPtr bitmap = this.mBitmap;
      if(IntPtr.Zero != bitmap)
      {
        OffscreenRender.DeleteObject(bitmap);
        this.mBitmap = IntPtr.Zero;
      }
      
      // mBits pointed into the DIB just deleted, so it is cleared with it.
      this.mBits = IntPtr.Zero;

      IntPtr section = this.mSection;
      if(IntPtr.Zero != section)
      {
        OffscreenRender.CloseHandle(section);
        this.mSection = IntPtr.Zero;
      }

      IntPtr memDC = this.mMemDC;
      if(IntPtr.Zero != memDC)
      {
        OffscreenRender.DeleteDC(memDC);
        this.mMemDC = IntPtr.Zero;
      }

      // Zeroed sizes make the next UpdateBitmap see a mismatch and rebuild.
      this.mStride = 0;
      this.mBitmapWidth = 0;
      this.mBitmapHeight = 0;

      return;
    }

    private void SetHitTestable([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool hitTestable)
    {
      if(false == OffscreenRender.IsWindow(this.mHwnd))
      {
        return;
      }
      int exStyle = OffscreenRender.GetWindowLong(this.mHwnd, GWL_EXSTYLE);
      // True removes WS_EX_TRANSPARENT and WS_EX_NOACTIVATE. False adds both, so mouse input
      // passes through the layered window and clicks don't activate it.
      if(hitTestable)
      {
        exStyle = exStyle &(~(WS_EX_TRANSPARENT | WS_EX_NOACTIVATE));
      }
      else
      {
        exStyle = exStyle |WS_EX_TRANSPARENT | WS_EX_NOACTIVATE;
      }

      OffscreenRender.SetWindowLong(this.mHwnd, GWL_EXSTYLE, exStyle);
    }

    private void OnPeriodRendering(Object sender, EventArgs e)
    {
      int remainTimes = this.mPeriodTimes;

      // Uses up one pending capture per call; at zero or less it does nothing.
      if(0 < remainTimes)
      {
        this.mPeriodTimes = remainTimes -1;
        this.UpdateBitmap();
      }
    }

    protected void OnBitmapChanged(object sender, EventArgs e)
    {
      EventHandler eventHandler;
      // Copies the handler to a local first, so an unsubscribe between the check and the call
      // cannot leave a null to invoke.
      if (null != (eventHandler = this.BitmapChanged))
        eventHandler(sender, e);
    }
    
    protected virtual void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // Without disposing nothing is released.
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
