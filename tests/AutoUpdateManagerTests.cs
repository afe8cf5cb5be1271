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
      Settings.Default.proxy_host = "proxy.test";
      Settings.Default.proxy_port = port;

      new AutoUpdateManager();

      Assert.Equal(expected, AutoUpdater.Instance().Proxy);
    }

    [Fact]
    public void PolicyDisableUpdateLeavesTheUpdaterAlone()
    {
      AutoUpdater.Instance().Proxy = "untouched";
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\JalvoRio")) {
        key.SetValue("DisableUpdate", 1, RegistryValueKind.DWord);
      }
      try {
        new AutoUpdateManager();
      } finally {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\JalvoRio")) {
          key.DeleteValue("DisableUpdate");
        }
      }

      Assert.Equal("untouched", AutoUpdater.Instance().Proxy);
    }
  }
}
