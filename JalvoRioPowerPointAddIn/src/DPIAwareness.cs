/*
 * Reads the desktop DPI and picks the image resource drawn for it, falling back to the image with
 * no DPI suffix.
 */
using System;
using System.Diagnostics;

namespace JalvoRio.PowerPointAddIn
{
  class DPIAwareness
  {
    public static float SystemDpiForDesktop()
    {
      IntPtr desktopWnd          = IntPtr.Zero;
      IntPtr desktopDC           = DLLImports.GetDC(desktopWnd);
      double DesktopDpiX         = DLLImports.GetDeviceCaps(desktopDC,(int)DLLImports.DeviceCap.LOGPIXELSX);
      double DesktopDpiY         = DLLImports.GetDeviceCaps(desktopDC,(int)DLLImports.DeviceCap.LOGPIXELSY);
      DLLImports.ReleaseDC(desktopWnd, desktopDC);
      // The mean of horizontal and vertical DPI, e.g. 144 and 144 give 144.
      return (float)((DesktopDpiX + DesktopDpiY) * 0.5);
    }

    public static System.Drawing.Bitmap GetDPIAwareImageResource(String name)
    {
      System.Drawing.Bitmap bmp = null;
      try {
        // Looks up names such as "settings_144_dpi"; the DPI is truncated to an int for the name.
        bmp = (System.Drawing.Bitmap)Properties.Resources.ResourceManager.GetObject(String.Format("{0}_{1}_dpi", name, (int)SystemDpiForDesktop()), Properties.Resources.Culture);
      } catch (System.Exception ex) {
        Trace.TraceError("Failed to load dpi aware image {0}", ex.Message);
      } finally {
        // A missing resource or a failed lookup falls back to the plain name; the result is null
        // when neither exists.
        if (bmp == null) {
          bmp = (System.Drawing.Bitmap)Properties.Resources.ResourceManager.GetObject(String.Format("{0}", name, (int)SystemDpiForDesktop()), Properties.Resources.Culture);
        }
      }
      return bmp;
    }
  }
}
