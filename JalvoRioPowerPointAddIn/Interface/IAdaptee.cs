using System;

namespace JalvoRio.Interface
{
  /// <summary>
  /// The contract the installed adaptee implements and exports. PowerPoint's objects arrive as
  /// IUnknown pointers, since they cross from the add-in's AppDomain.
  /// </summary>
  public interface IAdaptee
  {
    String RibbonXml();
    void Setup(IntPtr addIn, IntPtr ribbon);
    void SetProxy(String host, int port, String username, String password);
    void Startup(IntPtr application);
    void Shutdown();

    void SlideSelectionChanged(IntPtr slideRange);
    void PresentationNewSlide(IntPtr slide);
    void AfterNewPresentation(IntPtr presentation);
    void AfterPresentationOpen(IntPtr presentation);
    void Open(IntPtr presentation);
    void NewPresentation(IntPtr presentation);
    void Save(IntPtr presentation);
    void PresentationClose(IntPtr presentation);
    void PresentationCloseFinal(IntPtr presentation);
    void Begin(IntPtr slideShowWindow);
    void Next(IntPtr slideShowWindow);
    void End(IntPtr presentation, bool closing);
  }
}
