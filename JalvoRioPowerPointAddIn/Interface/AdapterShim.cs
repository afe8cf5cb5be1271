using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;

namespace JalvoRio.Interface
{
  /// <summary>
  /// Created inside the adaptee's AppDomain; finds the adaptee exported by an assembly of the install
  /// folder and hands the add-in's calls on to it. It lives as long as the add-in holds it.
  /// </summary>
  public class AdapterShim : MarshalByRefObject
  {
    private DirectoryCatalog catalog;

    [Import(AllowDefault = true, AllowRecomposition = true)]
    private IAdaptee adaptee = null;

    public bool hasAdaptee { get { return adaptee != null; } }

    public override Object InitializeLifetimeService() { return null; }

    public void LoadAssembly(String path)
    {
      catalog = new DirectoryCatalog(path);
      new CompositionContainer(catalog).ComposeParts(this);
      Trace.TraceInformation("Adaptee found in {0}: {1}", path, hasAdaptee);
    }

    /// <summary>
    /// Looks at the folder again; an adaptee added or removed since is recomposed into this shim.
    /// </summary>
    public void RecomposeAdaptee()
    {
      catalog.Refresh();
      Trace.TraceInformation("Adaptee recomposed: {0}", hasAdaptee);
    }

    public String RibbonXml() { return adaptee.RibbonXml(); }
    public void Setup(IntPtr addIn, IntPtr ribbon) { adaptee.Setup(addIn, ribbon); }
    public void SetProxy(String host, int port, String username, String password) { adaptee.SetProxy(host, port, username, password); }
    public void Startup(IntPtr application) { adaptee.Startup(application); }
    public void Shutdown() { adaptee.Shutdown(); }

    public void SlideSelectionChanged(IntPtr slideRange) { adaptee.SlideSelectionChanged(slideRange); }
    public void PresentationNewSlide(IntPtr slide) { adaptee.PresentationNewSlide(slide); }
    public void AfterNewPresentation(IntPtr presentation) { adaptee.AfterNewPresentation(presentation); }
    public void AfterPresentationOpen(IntPtr presentation) { adaptee.AfterPresentationOpen(presentation); }
    public void Open(IntPtr presentation) { adaptee.Open(presentation); }
    public void NewPresentation(IntPtr presentation) { adaptee.NewPresentation(presentation); }
    public void Save(IntPtr presentation) { adaptee.Save(presentation); }
    public void PresentationClose(IntPtr presentation) { adaptee.PresentationClose(presentation); }
    public void PresentationCloseFinal(IntPtr presentation) { adaptee.PresentationCloseFinal(presentation); }
    public void Begin(IntPtr slideShowWindow) { adaptee.Begin(slideShowWindow); }
    public void Next(IntPtr slideShowWindow) { adaptee.Next(slideShowWindow); }
    public void End(IntPtr presentation, bool closing) { adaptee.End(presentation, closing); }
  }
}
