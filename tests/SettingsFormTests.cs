/*
 * Drives SettingsForm through its named controls. OK must write the proxy fields into the saved
 * settings, Cancel must leave them alone, and a new form must open showing the saved values.
 */
using System.Windows.Forms;
using JalvoRio.PowerPointAddIn;
using JalvoRio.PowerPointAddIn.Properties;
using Xunit;

namespace JalvoRio.Tests
{
  public class SettingsFormTests
  {
    /// <summary>
    /// Find with true also searches nested controls, and the first match is taken. A name that is
    /// not found throws at the index.
    /// </summary>
    private static T find<T>(Form form, string name) where T : Control
    {
      return (T)form.Controls.Find(name, true)[0];
    }

    private static void enter(Form form, string host, int port, string username, string password)
    {
      find<TextBox>(form, "proxyHost").Text = host;
      find<NumericUpDown>(form, "proxyPort").Value = port;
      find<TextBox>(form, "proxyUsername").Text = username;
      find<TextBox>(form, "proxyPassword").Text = password;
    }

    [Fact]
    public void OkSavesTheProxySettingsAndCancelLeavesThem()
    {
      using (SettingsForm form = new SettingsForm()) {
        // The form is shown first because PerformClick does nothing on a button that cannot be
        // selected, as on a hidden form.
        form.Show();
        enter(form, "proxy.test", 3128, "user", "secret");
        find<Button>(form, "ok").PerformClick();
      }
      // Reload reads the stored settings again, so the checks see what OK saved rather than values
      // still held in memory.
      Settings.Default.Reload();
      Assert.Equal("proxy.test", Settings.Default.proxy_host);
      Assert.Equal(3128, Settings.Default.proxy_port);
      Assert.Equal("user", Settings.Default.proxy_username);
      Assert.Equal("secret", Settings.Default.proxy_password);

      using (SettingsForm form = new SettingsForm()) {
        form.Show();
        Assert.Equal("proxy.test", find<TextBox>(form, "proxyHost").Text);
        enter(form, "other.test", 8080, "", "");
        // Every field has been changed before Cancel, yet the saved host and port must stay as OK
        // left them.
        find<Button>(form, "cancel").PerformClick();
      }
      Settings.Default.Reload();
      Assert.Equal("proxy.test", Settings.Default.proxy_host);
      Assert.Equal(3128, Settings.Default.proxy_port);
    }
  }
}
