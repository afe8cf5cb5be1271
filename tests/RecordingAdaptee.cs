/*
 * Provides a test double for the installed adaptee and a way to get a loaded Adapter without its
 * own load. RecordingAdaptee is exported as IAdaptee through MEF and records each call into the
 * static Calls list. InstallFolder makes a fresh temp folder that holds a copy of this test
 * assembly. LoadedAdapter points a new AdapterShim at that folder and stores the Adapter in its
 * private static instance field. Calls, Ribbon and that field are shared static state, so the
 * assembly turns test parallelization off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using JalvoRio.Interface;
using JalvoRio.PowerPointAddIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvoRio.Tests
{
  /// <summary>
  /// An adaptee as the installed one would be: exported from an assembly of the install folder. It
  /// records each call it receives.
  /// </summary>
  [Export(typeof(IAdaptee))]
  public class RecordingAdaptee : IAdaptee
  {
    /// <summary>
    /// Static, so every instance and test shares one list; LoadedAdapter clears it.
    /// </summary>
    public static readonly List<String> Calls = new List<String>();
    public static String Ribbon = "";

    /// <summary>
    /// Appends "(null)" only for IntPtr.Zero, so Startup(IntPtr.Zero) records "Startup(null)" and
    /// any other pointer records just "Startup".
    /// </summary>
    private static void record(String call, IntPtr pointer) { Calls.Add(call + (pointer == IntPtr.Zero ? "(null)" : "")); }

    public String RibbonXml() { return Ribbon; }
    public void Setup(IntPtr addIn, IntPtr ribbon) { record("Setup", ribbon); }
    /// <summary>
    /// Records host and port only; username and password are left out.
    /// </summary>
    public void SetProxy(String host, int port, String username, String password) { Calls.Add("SetProxy " + host + ":" + port); }
    public void Startup(IntPtr application) { record("Startup", application); }
    public void Shutdown() { Calls.Add("Shutdown"); }
    public void SlideSelectionChanged(IntPtr slideRange) { record("SlideSelectionChanged", slideRange); }
    public void PresentationNewSlide(IntPtr slide) { record("PresentationNewSlide", slide); }
    public void AfterNewPresentation(IntPtr presentation) { record("AfterNewPresentation", presentation); }
    public void AfterPresentationOpen(IntPtr presentation) { record("AfterPresentationOpen", presentation); }
    public void Open(IntPtr presentation) { record("Open", presentation); }
    public void NewPresentation(IntPtr presentation) { record("NewPresentation", presentation); }
    public void Save(IntPtr presentation) { record("Save", presentation); }
    public void PresentationClose(IntPtr presentation) { record("PresentationClose", presentation); }
    public void PresentationCloseFinal(IntPtr presentation) { record("PresentationCloseFinal", presentation); }
    public void Begin(IntPtr slideShowWindow) { record("Begin", slideShowWindow); }
    public void Next(IntPtr slideShowWindow) { record("Next", slideShowWindow); }
    /// <summary>
    /// The flag goes into the name through bool's ToString, so End(IntPtr.Zero, true) records "End
    /// True(null)".
    /// </summary>
    public void End(IntPtr presentation, bool closing) { record("End " + closing, presentation); }

    /// <summary>
    /// An install folder that holds this assembly, and so this adaptee.
    /// </summary>
    public static String InstallFolder()
    {
      // A new GUID gives each call its own empty folder.
      String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Directory.CreateDirectory(folder);
      File.Copy(typeof(RecordingAdaptee).Assembly.Location, Path.Combine(folder, "JalvoRio.Tests.dll"));
      return folder;
    }

    /// <summary>
    /// Stands in for Adapter's own load, which Mono can't run (NOTES.md): an Adapter whose shim has
    /// loaded an install folder, the way Adapter.loadAdaptee leaves it.
    /// </summary>
    public static Adapter LoadedAdapter()
    {
      FieldInfo instance = typeof(Adapter).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
      // Only the first call builds the Adapter; later calls reuse it and its folder.
      if (instance.GetValue(null) == null) {
        // Skips every constructor, so Adapter's own load never runs.
        Adapter adapter = (Adapter)FormatterServices.GetUninitializedObject(typeof(Adapter));
        String folder = InstallFolder();
        typeof(Adapter).GetProperty("InstallPath").SetValue(adapter, folder);
        adapter.Remote = new AdapterShim();
        adapter.Remote.LoadAssembly(folder);
        instance.SetValue(null, adapter);
      }
      Calls.Clear();
      return Adapter.Instance;
    }
  }
}
