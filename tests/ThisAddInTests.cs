/*
 * Starts ThisAddIn against a PowerPoint Application object the way VSTO would, then fires host
 * events at it. Each test checks what reaches the recording adaptee and the add-in's Presenting
 * event. A small service provider hands the Application to the add-in. The start helper loads the
 * adapter, sets a proxy, and then walks the IEntryPoint calls in the host's order. The tests cover
 * startup, slide show begin and end, every other handled event, failing adapter steps, and
 * shutdown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using JalvoRio.PowerPointAddIn;
using JalvoRio.PowerPointAddIn.Properties;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Xunit;

namespace JalvoRio.Tests
{
  public class ThisAddInTests
  {
    /// <summary>
    /// Answers only a request for Application; any other service type gets null.
    /// </summary>
    private class HostServices : IServiceProvider
    {
      private readonly Application application;
      public HostServices(Application application) { this.application = application; }
      public object GetService(Type serviceType) { return serviceType == typeof(Application) ? application : null; }
    }

    /// <summary>Starts the add-in the way VSTO does, as the host example does.</summary>
    private static ThisAddIn start(Application application)
    {
      // These settings reach the adaptee as "SetProxy proxy:3128" in the startup test.
      Settings.Default.proxy_host = "proxy";
      Settings.Default.proxy_port = 3128;
      RecordingAdaptee.LoadedAdapter();
      // The add-in holds an operation open on its thread's context for good, as on PowerPoint's UI
      // thread; xunit's own context would wait for it to end.
      SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
      // The add-in's base class takes the Application from this service provider.
      ThisAddIn addIn = new ThisAddIn(new Factory(), new HostServices(application));
      IEntryPoint entryPoint = addIn;
      // The calls run in IEntryPoint's order: Initialize, InitializeDataBindings, then
      // FinishInitialization.
      entryPoint.Initialize();
      entryPoint.InitializeDataBindings();
      entryPoint.FinishInitialization();
      return addIn;
    }

    [Fact]
    public void SlideShowBeginAndEndRaisePresentingAndReachTheAdaptee()
    {
      Application application = new Application();
      ThisAddIn addIn = start(application);
      List<bool> presenting = new List<bool>();
      addIn.Presenting += (sender, e) => presenting.Add(e.Presenting);
      // Startup's calls are cleared so that only the slide show calls are compared.
      RecordingAdaptee.Calls.Clear();

      application.RaiseSlideShowBegin(new SlideShowWindow());
      // SlideShowEnd carries the presentation, not the window, as its delegate requires.
      application.RaiseSlideShowEnd(new Presentation());

      // Begin gives Presenting true and End gives false, in that order, and the adaptee sees
      // Begin, then End False.
      Assert.Equal(new[] { true, false }, presenting);
      Assert.Equal(new[] { "Begin", "End False" }, RecordingAdaptee.Calls);
    }

    [Fact]
    public void StartupSetsUpTheAdapteeFoundAndShowsTheUpdateButton()
    {
      Ribbon.Instance.Set("#update.visible", false);
      start(new Application());

      // Startup reaches the adaptee as Setup, then SetProxy with the host and port set in start,
      // then Startup. It also makes the update button visible and enabled again after the Set
      // above had hidden it.
      Assert.Equal(new[] { "Setup", "SetProxy proxy:3128", "Startup" }, RecordingAdaptee.Calls);
      Assert.True(Ribbon.Instance.GetVisible(new RibbonTests.Control("update")));
      Assert.True(Ribbon.Instance.GetEnabled(new RibbonTests.Control("update")));
      Assert.Equal("Update", Ribbon.Instance.GetLabel(new RibbonTests.Control("update")));
    }

    [Fact]
    public void EachPowerPointEventIsHandedToTheAdaptee()
    {
      Application application = new Application();
      start(application);
      RecordingAdaptee.Calls.Clear();
      Presentation presentation = new Presentation();
      SlideRange range = new SlideRange();
      Slide slide = new Slide();
      bool cancel = false;

      application.RaisePresentationOpen(presentation);
      application.RaiseAfterPresentationOpen(presentation);
      application.RaiseNewPresentation(presentation);
      application.RaiseAfterNewPresentation(presentation);
      // The protected view window carries the presentation, and the adaptee records it as a second
      // Open.
      application.RaiseProtectedViewWindowOpen(new ProtectedViewWindow { Presentation = presentation });
      application.RaiseSlideSelectionChanged(range);
      application.RaisePresentationNewSlide(slide);
      application.RaiseSlideShowNextSlide(new SlideShowWindow());
      application.RaisePresentationBeforeSave(presentation, ref cancel);
      application.RaisePresentationClose(presentation);
      application.RaisePresentationCloseFinal(presentation);

      Assert.Equal(new[] { "Open", "AfterPresentationOpen", "NewPresentation", "AfterNewPresentation", "Open",
        "SlideSelectionChanged", "PresentationNewSlide", "Next", "Save", "PresentationClose", "PresentationCloseFinal" },
        RecordingAdaptee.Calls);
      // No handler sets cancel, so the save goes ahead.
      Assert.False(cancel);
      // Each handler releases the reference it took for the adaptee: one more release leaves none.
      foreach (object handed in new object[] { presentation, range, slide }) {
        Assert.Equal(0, Marshal.Release(Marshal.GetIUnknownForObject(handed)));
      }
    }

    [Fact]
    public void TheWiringStandsWhenTheAdapterStepsFail()
    {
      Adapter adapter = RecordingAdaptee.LoadedAdapter();
      // InstallPath is set to an empty string by reflection so that the adapter steps fail during
      // start. The finally block restores it for later tests.
      PropertyInfo installPath = typeof(Adapter).GetProperty("InstallPath");
      String folder = adapter.InstallPath;
      installPath.SetValue(adapter, "");
      Application application = new Application();
      ThisAddIn addIn;
      try {
        addIn = start(application);
      } finally {
        installPath.SetValue(adapter, folder);
      }
      List<bool> presenting = new List<bool>();
      addIn.Presenting += (sender, e) => presenting.Add(e.Presenting);

      application.RaiseSlideShowBegin(new SlideShowWindow());

      // Setup never reached the adaptee, yet the slide show handler was still wired and raised
      // Presenting.
      Assert.DoesNotContain("Setup", RecordingAdaptee.Calls);
      Assert.Equal(new[] { true }, presenting);
    }

    [Fact]
    public void ShutdownStopsTheAdaptee()
    {
      IEntryPoint addIn = start(new Application());
      RecordingAdaptee.Calls.Clear();

      // Calling through IEntryPoint reaches the protected OnShutdown the way the host does.
      addIn.OnShutdown();

      Assert.Equal(new[] { "Shutdown" }, RecordingAdaptee.Calls);
    }
  }
}
