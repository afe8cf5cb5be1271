/*
 * Drives the add-in's self-update through the AutoUpdater library's singleton. The constructor
 * configures the proxy, the appcast and the events, then starts a periodic timer.
 * NewVersionDetected reveals the ribbon's update button through the captured UI dispatcher,
 * CanUpdateNow sets updateReady, and each timer tick decides whether to install now. A
 * presentation in progress, reported through Presenting, postpones the install with growing gaps.
 * A registry value in HKLM or HKCU, or a per-machine MSI install, can turn updating off.
 */
using Microsoft.Win32;
using JalvoRio.PowerPointAddIn.Properties;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace JalvoRio.PowerPointAddIn
{
  public class AutoUpdateManager
  {

    private static string autoUpdateValueName = "AutoUpdate";
    private static string disableAutoUpdateValueName = "DisableUpdate";

    private Timer autoUpdateTimer;
    private Dispatcher mainThreadDispatcher { get; set; }
    private int nextCheck = 1;
    private int currentUpdateInterval = 1;
    private bool updateReady = false;

    private bool presenting = false;

    public AutoUpdateManager()
    {
      initAutoUpdater();
    }

    private void initAutoUpdater()
    {
      // When HKLM forces updates off, nothing is configured and no timer is created.
      if (forceDisableUpdates())
      {
        return;
      }

      Settings settings = Settings.Default;
      AutoUpdaterDotNET.AutoUpdater.Instance().Proxy = settings.proxy_host;
      if (settings.proxy_port > 0)
      {
        // Host and port are joined as "host:port", e.g. "proxy" and 8080 give "proxy:8080"; a port
        // of 0 or less leaves the host alone.
        AutoUpdaterDotNET.AutoUpdater.Instance().Proxy += ":" + settings.proxy_port.ToString();
      }
      AutoUpdaterDotNET.AutoUpdater.Instance().ProxyUsername = settings.proxy_username;
      AutoUpdaterDotNET.AutoUpdater.Instance().ProxyPassword = settings.proxy_password;
      AutoUpdaterDotNET.AutoUpdater.Instance().AutoUpdate = allowAutoUpdates();
      AutoUpdaterDotNET.AutoUpdater.Instance().ShowDialogOnNewVersion = false;
      AutoUpdaterDotNET.AutoUpdater.Instance().NewVersionDetected += ShowUpdateButton;

      AutoUpdaterDotNET.AutoUpdater.Instance().CanUpdateNow += UpdateReady;

      AutoUpdaterDotNET.AutoUpdater.Instance().Start(settings.appcast_url, Assembly.GetExecutingAssembly());
      // Captured on the constructing thread so ShowUpdateButton can touch the ribbon there rather
      // than on the event's thread.
      mainThreadDispatcher = Dispatcher.CurrentDispatcher;
      int interval = (int)(settings.update_interval * 1000);//seconds
      // update_interval is in seconds: 30 becomes 30000 ms, used as both the first delay and the
      // period.
      autoUpdateTimer = new Timer(checkUpdateStatus, null, interval, interval);
    }

    /// <summary>
    /// Runs on a timer thread. nextCheck cycles through 0 to max-1, and an install is attempted
    /// only when it equals currentUpdateInterval modulo max. While presenting, currentUpdateInterval
    /// doubles (1, 2, 4, 8...) until it is no longer below max_update_interval.
    /// </summary>
    private void checkUpdateStatus(object o)
    {
      int maxUpdateInterval = (int)Settings.Default.max_update_interval;
      // With max 8 while presenting: the tick where nextCheck is 1 matches and the interval
      // becomes 2; the next tick matches 2 and gives 4; the match at 4 gives 8, and from then on 8
      // % 8 = 0 matches once every 8 ticks.
      if (updateReady && allowAutoUpdates() && !forceDisableUpdates() && currentUpdateInterval % maxUpdateInterval == nextCheck)
      {
        if (presenting)
        {
          if (currentUpdateInterval < maxUpdateInterval)
          {
            currentUpdateInterval += currentUpdateInterval;
          }
          Trace.TraceInformation("Trying to update in " + currentUpdateInterval + "mins");
        }
        else
        {
          try {
            Ribbon.Instance.Set("#update.visible", true);
            Ribbon.Instance.Set("#update.enabled", false);
            Ribbon.Instance.Set("#update.label", "Updating");
          } catch (Exception ex) {
            Trace.TraceError("Failed to config update button: {0}", ex.Message);
            // Returning here skips the nextCheck step and leaves updateReady set, so the next tick
            // matches again and retries.
            return;
          }
          Trace.TraceInformation("Starting autoupdate");
          if (Adapter.Instance.Remote != null) { Adapter.Instance.Remote.Shutdown(); }
          AutoUpdaterDotNET.AutoUpdater.Instance().AutoStartUpdate();
          // Cleared so no further install starts until CanUpdateNow fires again.
          updateReady = false;
        }
      }
      nextCheck = (nextCheck + 1) % maxUpdateInterval;
    }

    public void ShowUpdateButton(System.Object o, System.EventArgs a)
    {
      // Marshalled to the captured dispatcher, since the event may arrive on another thread.
      mainThreadDispatcher.BeginInvoke(new Action(() => {
        Trace.TraceInformation("Show update button");
        Ribbon.Instance.Set("#actions.visible",    true);
        Ribbon.Instance.Set("#update.visible",     true);
      }));
    }

    public void UpdateReady(System.Object o, System.EventArgs e) 
    {
      Trace.TraceInformation("Ready to update");
      updateReady = true;
    }

    private bool forceDisableUpdates() {
      using (RegistryKey subKey = Util.AttemptToOpenSubkey(Registry.LocalMachine, Util.JalvoRioRegistrySubkey, false)) {
        if (subKey != null) {
          // DisableUpdate = 1 forces updates off; a missing value reads as 0.
          return ((int)subKey.GetValue(disableAutoUpdateValueName, 0)) == 1;
        }
      }
      //For now we'll push through an update if we can't find the key.
      return false;
    }

    private bool allowAutoUpdates()
    {
      // A per-machine MSI install never auto-updates, whatever HKCU says.
      if (Util.InstalledAsEveryone())
      {
        return false;
      }

      using (RegistryKey subKey = Util.AttemptToOpenSubkey(Registry.CurrentUser, Util.JalvoRioRegistrySubkey, true)) {
        if (subKey != null)
        {
          // Only AutoUpdate = 1 allows it; a missing value reads as -1, which gives the same
          // result as a missing key.
          return ((int)subKey.GetValue(autoUpdateValueName, -1)) == 1;
        }
      }
      return false;
    }

    public void Presenting(object sender, PresentingEventArgs e)
    {
      this.presenting = e.Presenting;
    }
  }
}
