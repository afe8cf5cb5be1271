/*
 * Tests AutoUpdateManager against settings, registry values and the shared ribbon. The configured
 * proxy must reach the AutoUpdater singleton, and a machine policy value must stop any setup. An
 * update the user allows must wait out a slide show and then install. The update tests call the
 * manager's private timer method by reflection instead of waiting on a real timer.
 */
using System;
using System.Reflection;
using AutoUpdaterDotNET;
using JalvoRio.PowerPointAddIn;
using JalvoRio.PowerPointAddIn.Properties;
using Microsoft.Win32;
using Xunit;

namespace JalvoRio.Tests
{
  public class AutoUpdateManagerTests
  {
    [Theory]
    [InlineData(8080, "proxy.test:8080")]
    [InlineData(0, "proxy.test")]
    public void HandsTheProxyToTheUpdaterWithThePortOnlyWhenPositive(int port, string expected)
    {
      // With port 8080 the updater gets proxy.test:8080; with port 0 the port is dropped and only
      // proxy.test remains.
      Settings.Default.proxy_host = "proxy.test";
      Settings.Default.proxy_port = port;

      new AutoUpdateManager();

      Assert.Equal(expected, AutoUpdater.Instance().Proxy);
    }

    [Fact]
    public void PolicyDisableUpdateLeavesTheUpdaterAlone()
    {
      // This marker shows whether the constructor touched the updater at all.
      AutoUpdater.Instance().Proxy = "untouched";
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\JalvoRio")) {
        key.SetValue("DisableUpdate", 1, RegistryValueKind.DWord);
      }
      try {
        new AutoUpdateManager();
      } finally {
        // The policy value is removed even if the constructor throws, so later tests run without
        // it.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\JalvoRio")) {
          key.DeleteValue("DisableUpdate");
        }
      }

      Assert.Equal("untouched", AutoUpdater.Instance().Proxy);
    }

    /// <summary>
    /// A ready update allowed by the user, after the given ticks of presenting and then as many
    /// ticks again (one a minute, as the timer gives them) with the presentation over.
    /// </summary>
    private static void readyUpdateTicks(int presentingTicks)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\JalvoRio")) {
        key.SetValue("AutoUpdate", 1, RegistryValueKind.DWord);
      }
      // The label is reset so that the final check sees this run's change from Update to Updating.
      Ribbon.Instance.Set("#update.label", "Update");
      try {
        AutoUpdateManager manager = new AutoUpdateManager();
        // checkUpdateStatus is private. Each Invoke below stands for one timer tick and passes a
        // null state.
        MethodInfo tick = typeof(AutoUpdateManager).GetMethod("checkUpdateStatus", BindingFlags.NonPublic | BindingFlags.Instance);
        manager.UpdateReady(null, EventArgs.Empty);
        manager.Presenting(null, new PresentingEventArgs { Presenting = true });
        for (int i = 0; i < presentingTicks; i++) { tick.Invoke(manager, new object[] { null }); }
        // No tick may shut the adaptee down while the presentation is running.
        Assert.DoesNotContain("Shutdown", RecordingAdaptee.Calls);
        manager.Presenting(null, new PresentingEventArgs { Presenting = false });
        for (int i = 0; i < presentingTicks; i++) { tick.Invoke(manager, new object[] { null }); }
      } finally {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\JalvoRio")) {
          key.DeleteValue("AutoUpdate");
        }
      }
      Assert.Equal("Updating", Ribbon.Instance.GetLabel(new RibbonTests.Control("update")));
    }

    [Fact]
    public void AnUpdateDeferredPastTheLongestIntervalInstallsWhenThePresentationEnds()
    {
      RecordingAdaptee.LoadedAdapter();
      // 300 ticks at one a minute come to five hours of presenting, then 300 more after it ends.
      readyUpdateTicks(300);
      Assert.Equal(new[] { "Shutdown" }, RecordingAdaptee.Calls);
    }

    [Fact]
    public void WithNoAdapteeLoadedTheUpdateStillInstalls()
    {
      Adapter adapter = RecordingAdaptee.LoadedAdapter();
      Interface.AdapterShim remote = adapter.Remote;
      // With Remote null there is no adaptee to shut down. The test passes if no tick throws and
      // the label still reaches Updating.
      adapter.Remote = null;
      try {
        readyUpdateTicks(1);
      } finally {
        adapter.Remote = remote;
      }
    }
  }
}
