/*
 * Hosts the browser side of a two-way named-pipe link with the plug-in. The constructor opens a
 * client channel to the plug-in's service and then opens this object as the singleton service.
 * Incoming calls either record a ping time, turn three keys into one-way slide-show calls, or act
 * on the FocusableWindow kept for an embed id. SetupPoll must come first for an id, since every
 * other per-id call looks the window up in the dictionary and Destroy removes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Input;
using JalvoRio.WCFContracts;

namespace JalvoRio.Browsers
{
  /// <summary>
  /// Hosts the browser's service for the plug-in, keeps a FocusableWindow for each embed id and
  /// hands slide keys to the plug-in. Created on the UI thread, so the service's calls run there.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class BrowserManager : IBrowserServer
  {
    public const string BrowserAddress = "net.pipe://localhost/JalvoRio/Browser";
    public const string PluginAddress = "net.pipe://localhost/JalvoRio/Plugin";

    private readonly Dictionary<string, FocusableWindow> windows = new Dictionary<string, FocusableWindow>();
    private readonly IPluginServer pluginServer;
    private readonly ServiceHost host;

    public BrowserManager()
    {
      // The plug-in proxy is built before the host opens, so it is already set by the time any
      // incoming call or window can use it.
      pluginServer = new ChannelFactory<IPluginServer>(new NetNamedPipeBinding(), PluginAddress).CreateChannel();
      // Handing WCF an existing instance works only because the class is marked
      // InstanceContextMode.Single; otherwise this constructor throws.
      host = new ServiceHost(this);
      host.AddServiceEndpoint(typeof(IBrowserServer), new NetNamedPipeBinding(), BrowserAddress);
      host.Open();
      Trace.TraceInformation("Browser service open at {0}", BrowserAddress);
    }

    /// <summary>
    /// Left goes to the previous slide, Right to the next, Escape ends the slide show.
    /// </summary>
    public void HandleBrowserEvent(int key)
    {
      // Any key other than these three is ignored.
      switch ((Key)key)
      {
        case Key.Left:
          pluginServer.PrevSlide();
          break;
        case Key.Right:
          pluginServer.NextSlide();
          break;
        case Key.Escape:
          pluginServer.EndSlideShow();
          break;
      }
    }

    public void Ping()
    {
      // Seconds since the Unix epoch in UTC, e.g. one minute past the epoch gives 60, stored in a
      // static field that PingWorker owns.
      PingWorker.lastPingTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public void SetupPoll(string embedId, string url, RECT coords, bool show, int slideShowHwnd)
    {
      FocusableWindow window;
      // Only the first SetupPoll for an id sets the slide-show handle; later calls reuse the
      // window, each with a new RequestHandler.
      if (!windows.TryGetValue(embedId, out window))
      {
        window = new FocusableWindow();
        window.BrowserManager = this;
        window.PluginServer = pluginServer;
        window.SlideshowHwnd = slideShowHwnd;
        windows[embedId] = window;
      }
      window.SetupPoll(url, coords, embedId, show, new RequestHandler());
    }

    public void PositionAndShow(string embedId)
    {
      // Throws KeyNotFoundException for an id never set up or already destroyed, as do the lookups
      // below.
      windows[embedId].PositionAndShow();
    }

    public void OffScreenHide(string embedId)
    {
      windows[embedId].OffScreenHide();
    }

    public void Navigate(string embedId, string url)
    {
      windows[embedId].Navigate(url);
    }

    public void ExecuteJavaScript(string embedId, string rawJavaScript)
    {
      windows[embedId].ExecuteJavaScript(rawJavaScript);
    }

    public void Destroy(string embedId)
    {
      // The window is destroyed before its entry is removed, so if Destroy throws, the entry
      // stays.
      windows[embedId].Destroy();
      windows.Remove(embedId);
    }
  }
}
