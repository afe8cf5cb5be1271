// Stand-in for PowerPoint's interop (Microsoft.Office.Interop.PowerPoint), the host that can't be had
// here: the Application events the add-in handles, the types they carry, and the calls a host makes
// to raise them.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
  /// <summary>
  /// These are empty classes here, while PowerPoint's interop exposes Presentation, Slide,
  /// SlideRange, SlideShowWindow and ProtectedViewWindow as COM interfaces onto objects PowerPoint
  /// creates. ProtectedViewWindow's Presentation can also be set here, though PowerPoint's is
  /// read-only.
  /// </summary>
  [ComVisible(true)] public class Presentation { }
  [ComVisible(true)] public class Slide { }
  [ComVisible(true)] public class SlideRange { }
  [ComVisible(true)] public class SlideShowWindow { }
  [ComVisible(true)] public class ProtectedViewWindow { public Presentation Presentation { get; set; } }

  public delegate void EApplication_PresentationEventHandler(Presentation Pres);
  public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);
  public delegate void EApplication_SlideShowEventHandler(SlideShowWindow Wn);
  public delegate void EApplication_SlideSelectionChangedEventHandler(SlideRange SldRange);
  public delegate void EApplication_PresentationNewSlideEventHandler(Slide Sld);
  public delegate void EApplication_ProtectedViewWindowOpenEventHandler(ProtectedViewWindow ProtViewWindow);

  /// <summary>
  /// Application is a class that can be built with new, whereas PowerPoint's interop gives it as an
  /// interface onto the running application.
  /// </summary>
  [ComVisible(true)]
  public class Application
  {
    public event EApplication_SlideSelectionChangedEventHandler SlideSelectionChanged;
    public event EApplication_PresentationNewSlideEventHandler PresentationNewSlide;
    public event EApplication_PresentationEventHandler AfterNewPresentation;
    public event EApplication_PresentationEventHandler AfterPresentationOpen;
    public event EApplication_PresentationEventHandler PresentationOpen;
    public event EApplication_PresentationEventHandler NewPresentation;
    public event EApplication_ProtectedViewWindowOpenEventHandler ProtectedViewWindowOpen;
    public event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSave;
    public event EApplication_PresentationEventHandler PresentationClose;
    public event EApplication_PresentationEventHandler PresentationCloseFinal;
    public event EApplication_SlideShowEventHandler SlideShowBegin;
    public event EApplication_PresentationEventHandler SlideShowEnd;
    public event EApplication_SlideShowEventHandler SlideShowNextSlide;

    /// <summary>
    /// PowerPoint has no Raise methods and fires these events itself. Here a caller fires them, and
    /// each one does nothing when no handler is attached.
    /// </summary>
    public void RaiseSlideSelectionChanged(SlideRange range) { if (SlideSelectionChanged != null) SlideSelectionChanged(range); }
    public void RaisePresentationNewSlide(Slide slide) { if (PresentationNewSlide != null) PresentationNewSlide(slide); }
    public void RaiseAfterNewPresentation(Presentation pres) { if (AfterNewPresentation != null) AfterNewPresentation(pres); }
    public void RaiseAfterPresentationOpen(Presentation pres) { if (AfterPresentationOpen != null) AfterPresentationOpen(pres); }
    public void RaisePresentationOpen(Presentation pres) { if (PresentationOpen != null) PresentationOpen(pres); }
    public void RaiseNewPresentation(Presentation pres) { if (NewPresentation != null) NewPresentation(pres); }
    public void RaiseProtectedViewWindowOpen(ProtectedViewWindow win) { if (ProtectedViewWindowOpen != null) ProtectedViewWindowOpen(win); }
    public void RaisePresentationBeforeSave(Presentation pres, ref bool cancel) { if (PresentationBeforeSave != null) PresentationBeforeSave(pres, ref cancel); }
    public void RaisePresentationClose(Presentation pres) { if (PresentationClose != null) PresentationClose(pres); }
    public void RaisePresentationCloseFinal(Presentation pres) { if (PresentationCloseFinal != null) PresentationCloseFinal(pres); }
    public void RaiseSlideShowBegin(SlideShowWindow wn) { if (SlideShowBegin != null) SlideShowBegin(wn); }
    public void RaiseSlideShowEnd(Presentation pres) { if (SlideShowEnd != null) SlideShowEnd(pres); }
    public void RaiseSlideShowNextSlide(SlideShowWindow wn) { if (SlideShowNextSlide != null) SlideShowNextSlide(wn); }
  }
}
