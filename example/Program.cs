/*
 * Drives the add-in through a full PowerPoint session from the console. It builds ThisAddIn
 * against a fake service provider, fetches the ribbon object and calls its callbacks by name
 * through reflection, as Office would. It then raises the presentation and slide-show events in
 * the order PowerPoint fires them and finally shuts the add-in down. Each step runs inside host,
 * so a failure is printed and later steps still run.
 */
using System;
using JalvoRio.PowerPointAddIn;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace JalvoRio.HostExample
{
  /// <summary>
  /// Plays PowerPoint's and VSTO's part for the add-in, with the stand-ins of stubs/Office: starts it,
  /// loads its ribbon, clicks the control ids given on the command line, raises PowerPoint's events
  /// and shuts it down. Whatever the add-in throws into the host is printed, and the host goes on.
  /// </summary>
  class Program
  {
    /// <summary>
    /// Answers only for the Application type and returns null for any other service.
    /// </summary>
    class HostServices : IServiceProvider
    {
      private readonly Application application;
      public HostServices(Application application) { this.application = application; }
      public object GetService(Type serviceType) { return serviceType == typeof(Application) ? application : null; }
    }

    /// <summary>
    /// Prints each invalidation, so the add-in's ribbon refreshes show up in the output.
    /// </summary>
    class RibbonUI : IRibbonUI
    {
      public void Invalidate() { Console.WriteLine("Ribbon invalidated"); }
      public void InvalidateControl(string ControlID) { Console.WriteLine("Ribbon control invalidated: " + ControlID); }
    }

    class RibbonControl : IRibbonControl
    {
      public RibbonControl(string id) { Id = id; }
      public string Id { get; private set; }
    }

    static void host(string step, Action action)
    {
      Console.WriteLine("== " + step);
      try {
        action();
      } catch (Exception ex) {
        // GetBaseException unwraps the TargetInvocationException that reflection wraps around
        // whatever the callback threw.
        Console.WriteLine("The add-in threw into the host: " + ex.GetBaseException());
      }
    }

    /// <summary>Office calls the ribbon's callbacks by the names that its XML gives.</summary>
    static object callback(object ribbon, string name, params object[] args)
    {
      // GetMethod returns null for a missing name, which gives a NullReferenceException, and
      // throws AmbiguousMatchException for overloads; host catches both.
      return ribbon.GetType().GetMethod(name).Invoke(ribbon, args);
    }

    [STAThread]
    static void Main(string[] args)
    {
      Application application = new Application();
      // It stays null if construction fails, so every later step throws NullReferenceException,
      // which host reports.
      IEntryPoint addIn = null;
      host("PowerPoint starts the add-in", () => {
        addIn = new ThisAddIn(new Factory(), new HostServices(application));
        addIn.Initialize();
        addIn.InitializeDataBindings();
        addIn.FinishInitialization();
      });

      object ribbon = null;
      host("PowerPoint asks for the custom ribbon", () => {
        ribbon = addIn.RequestService(typeof(IRibbonExtensibility).GUID);
        // The string is the ribbon id that PowerPoint passes for a presentation window.
        Console.WriteLine("Ribbon XML: " + ((IRibbonExtensibility)ribbon).GetCustomUI("Microsoft.PowerPoint.Presentation"));
      });
      host("The ribbon loads", () => callback(ribbon, "Load", new RibbonUI()));
      // Each control is asked for its label, enabled state and visibility before any click.
      foreach (string id in new[] { "update", "actions", "menu-settings-network" }) {
        host("Control " + id, () => {
          RibbonControl control = new RibbonControl(id);
          Console.WriteLine("{0}: label \"{1}\", enabled {2}, visible {3}", id, callback(ribbon, "GetLabel", control),
            callback(ribbon, "GetEnabled", control), callback(ribbon, "GetVisible", control));
        });
      }
      foreach (string id in args) {
        // Arguments starting with a slash are skipped, so "update /v" clicks only update.
        if (!id.StartsWith("/")) {
          host("The user clicks " + id, () => callback(ribbon, "OnAction", new RibbonControl(id)));
        }
      }

      // PowerPoint stays open while the user works, so the add-in's update check can finish.
      host("PowerPoint stays open for three seconds", () => System.Threading.Thread.Sleep(3000));

      // The same presentation and window objects are used for every event, so the add-in sees one
      // show.
      Presentation presentation = new Presentation();
      SlideShowWindow window = new SlideShowWindow();
      host("A presentation opens", () => {
        // PresentationOpen is raised before AfterPresentationOpen, in the order PowerPoint fires
        // them.
        application.RaisePresentationOpen(presentation);
        application.RaiseAfterPresentationOpen(presentation);
      });
      host("The slide show begins", () => application.RaiseSlideShowBegin(window));
      host("The slide show goes to the next slide", () => application.RaiseSlideShowNextSlide(window));
      host("The slide show ends", () => application.RaiseSlideShowEnd(presentation));
      host("The presentation is saved", () => {
        // The cancel flag starts false and is not read afterwards.
        bool cancel = false;
        application.RaisePresentationBeforeSave(presentation, ref cancel);
      });
      host("The presentation closes", () => {
        application.RaisePresentationClose(presentation);
        application.RaisePresentationCloseFinal(presentation);
      });
      // Shutdown comes last, after all events, as PowerPoint unloads an add-in.
      host("PowerPoint shuts the add-in down", () => addIn.OnShutdown());
    }
  }
}
