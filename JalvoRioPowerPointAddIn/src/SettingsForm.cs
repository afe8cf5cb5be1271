/*
 * Shows a fixed-size dialog that loads the four proxy settings from Settings.Default into its
 * fields and writes them back only when OK is clicked. Row order comes from the order of the Add
 * calls, and nothing is saved on Cancel, Escape or when the window is closed.
 */
using System;
using System.Windows.Forms;
using JalvoRio.PowerPointAddIn.Properties;

namespace JalvoRio.PowerPointAddIn
{
  /// <summary>
  /// The network settings dialog: OK saves the four proxy settings, Cancel leaves them as they were.
  /// </summary>
  public class SettingsForm : Form
  {
    private TextBox proxyHost = new TextBox { Name = "proxyHost", Width = 200 };
    /// <summary>
    /// With NumericUpDown's default minimum of 0, ports range from 0 to 65535.
    /// </summary>
    private NumericUpDown proxyPort = new NumericUpDown { Name = "proxyPort", Maximum = 65535 };
    private TextBox proxyUsername = new TextBox { Name = "proxyUsername", Width = 200 };
    private TextBox proxyPassword = new TextBox { Name = "proxyPassword", Width = 200, UseSystemPasswordChar = true };

    public SettingsForm()
    {
      Text = "Network settings";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MaximizeBox = false;
      MinimizeBox = false;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;

      Settings settings = Settings.Default;
      proxyHost.Text = settings.proxy_host;
      // Setting Value outside 0 to 65535 throws ArgumentOutOfRangeException, so a stored port
      // beyond that range makes the constructor fail.
      proxyPort.Value = settings.proxy_port;
      proxyUsername.Text = settings.proxy_username;
      proxyPassword.Text = settings.proxy_password;

      // The DialogResult closes the modal dialog after the Click handlers have run, so save
      // finishes before the form closes.
      Button ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK };
      Button cancel = new Button { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
      ok.Click += save;
      // Enter clicks OK and so saves, while Escape maps to Cancel, which has no handler.
      AcceptButton = ok;
      CancelButton = cancel;

      // Two columns fill row by row, so each label lands to the left of its field and the buttons
      // share the last row.
      TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
      layout.Controls.Add(new Label { Text = "Proxy host", AutoSize = true });
      layout.Controls.Add(proxyHost);
      layout.Controls.Add(new Label { Text = "Proxy port", AutoSize = true });
      layout.Controls.Add(proxyPort);
      layout.Controls.Add(new Label { Text = "Username", AutoSize = true });
      layout.Controls.Add(proxyUsername);
      layout.Controls.Add(new Label { Text = "Password", AutoSize = true });
      layout.Controls.Add(proxyPassword);
      layout.Controls.Add(ok);
      layout.Controls.Add(cancel);
      Controls.Add(layout);
    }

    private void save(object sender, EventArgs e)
    {
      Settings settings = Settings.Default;
      settings.proxy_host = proxyHost.Text;
      // Value is a decimal; with no decimal places and a maximum of 65535 the cast to int cannot
      // lose data.
      settings.proxy_port = (int)proxyPort.Value;
      settings.proxy_username = proxyUsername.Text;
      settings.proxy_password = proxyPassword.Text;
      // Save writes the user-scoped values, so they persist for this user.
      settings.Save();
    }
  }
}
