using System.Drawing;
using System.Windows.Forms;

namespace JalvoRio.PowerPointAddIn
{
  /// <summary>
  /// Turns images into the OLE pictures that the ribbon's getImage callbacks return.
  /// </summary>
  public class OleConverter : AxHost
  {
    private OleConverter() : base(null) { }

    public static stdole.IPictureDisp ImageToPictureDisp(Image image)
    {
      return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
    }
  }
}
