using System;
using System.Runtime.InteropServices;

namespace JalvoRio.PowerPointAddIn
{
  /// <summary>
  /// P/Invoke declarations for the GDI calls that DPIAwareness uses to read the desktop DPI, and for
  /// the window calls of the browser's FocusableWindow.
  /// </summary>
  class DLLImports
  {
    /// <summary>
    /// Every DC obtained from GetDC must be handed back through ReleaseDC with the same window
    /// handle.
    /// </summary>
    [DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
    public static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
    public static extern IntPtr GetDC(IntPtr hWnd);

    /// <summary>
    /// nIndex takes a DeviceCap value cast to int; the meaning of the returned number depends on
    /// that index.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    [DllImport("user32.dll", EntryPoint="GetWindowLong")]
    public static extern int GetWindowLongPtr32(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint="SetWindowLong")]
    public static extern int SetWindowLongPtr32(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

    [DllImport("user32.dll")]
    public static extern IntPtr SetFocus(IntPtr hWnd);

    //See here: http://www.pinvoke.net/default.aspx/gdi32.GetDeviceCaps
    public enum DeviceCap {
      DRIVERVERSION   = 0,
      TECHNOLOGY      = 2,
      HORZSIZE        = 4,
      VERTSIZE        = 6,
      HORZRES         = 8,
      VERTRES         = 10,
      BITSPIXEL       = 12,
      PLANES          = 14,
      NUMBRUSHES      = 16,
      NUMPENS         = 18,
      NUMMARKERS      = 20,
      NUMFONTS        = 22,
      NUMCOLORS       = 24,
      PDEVICESIZE     = 26,
      CURVECAPS       = 28,
      LINECAPS        = 30,
      POLYGONALCAPS   = 32,
      TEXTCAPS        = 34,
      CLIPCAPS        = 36,
      RASTERCAPS      = 38,
      ASPECTX         = 40,
      ASPECTY         = 42,
      ASPECTXY        = 44,
      SHADEBLENDCAPS  = 45,
      /// <summary>
      /// LOGPIXELSX and LOGPIXELSY give logical pixels per inch, for example 96 at 100% display
      /// scaling.
      /// </summary>
      LOGPIXELSX    = 88,
      LOGPIXELSY    = 90,
      SIZEPALETTE   = 104,
      NUMRESERVED   = 106,
      COLORRES      = 108,
      //Printing related DeviceCaps. These replace the appropriate Escapes
      PHYSICALWIDTH   = 110,
      PHYSICALHEIGHT  = 111,
      PHYSICALOFFSETX = 112,
      PHYSICALOFFSETY = 113,
      SCALINGFACTORX  = 114,
      SCALINGFACTORY  = 115,
      //Display driver specific
      VREFRESH        = 116, /* current vertical refresh rate of the display device (for displays only) in Hz*/
      DESKTOPVERTRES  = 117, /* Vertical height of desktop in pixels*/
      DESKTOPHORZRES  = 118, /* Horizontal width of desktop in pixels*/
      BLTALIGNMENT    = 119  /* Preferred blt alignment*/
    };
  }
}
