// Small working replacement for AutoUpdater.NET (AutoUpdaterDotNET), outside code that can't be had
// here: only the members that Ribbon and AutoUpdateManager call. The appcast is an XML document whose
// <item> elements each hold a <version> and the address of that version's installer in <url>.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace AutoUpdaterDotNET
{
  public class AutoUpdater
  {
    private static readonly AutoUpdater instance = new AutoUpdater();
    public static AutoUpdater Instance() { return instance; }

    /// <summary>"host" or "host:port"; empty for a direct connection.</summary>
    public string Proxy { get; set; }
    public string ProxyUsername { get; set; }
    public string ProxyPassword { get; set; }
    /// <summary>Download the installer as soon as a new version is found, then raise CanUpdateNow.</summary>
    public bool AutoUpdate { get; set; }
    public bool ShowDialogOnNewVersion { get; set; }

    public event EventHandler NewVersionDetected;
    public event EventHandler CanUpdateNow;

    private Uri downloadUrl;
    private string installerPath;

    /// <summary>Checks the appcast in the background; failures are traced.</summary>
    public void Start(string appcastUrl, Assembly assembly)
    {
      Version installed = assembly.GetName().Version;
      Thread worker = new Thread(() => {
        try {
          check(appcastUrl, installed);
        } catch (Exception ex) {
          Trace.TraceError("Update check failed: {0}", ex.Message);
        }
      });
      worker.IsBackground = true;
      worker.SetApartmentState(ApartmentState.STA);
      worker.Start();
    }

    private void check(string appcastUrl, Version installed)
    {
      XDocument appcast;
      using (WebClient client = newClient()) {
        appcast = XDocument.Parse(client.DownloadString(appcastUrl));
      }
      XElement newest = appcast.Descendants("item").OrderByDescending(item => new Version((string)item.Element("version"))).FirstOrDefault();
      if (newest == null || new Version((string)newest.Element("version")) <= installed) {
        Trace.TraceInformation("No newer version than {0}", installed);
        return;
      }
      downloadUrl = new Uri(new Uri(appcastUrl), (string)newest.Element("url"));
      Trace.TraceInformation("New version {0} at {1}", (string)newest.Element("version"), downloadUrl);
      if (NewVersionDetected != null) { NewVersionDetected(this, EventArgs.Empty); }
      if (ShowDialogOnNewVersion && MessageBox.Show("A new version is available. Download it now?", "Update", MessageBoxButtons.YesNo) == DialogResult.Yes) {
        ShowDownloadDialog();
      } else if (AutoUpdate) {
        string path = installerFile();
        using (WebClient client = newClient()) {
          client.DownloadFile(downloadUrl, path);
        }
        installerPath = path;
        if (CanUpdateNow != null) { CanUpdateNow(this, EventArgs.Empty); }
      }
    }

    /// <summary>
    /// Asks whether updates install automatically from now on and records the answer as HKCU
    /// Software\JalvoRio AutoUpdate (1 or 0). Returns whether to go on to the download now.
    /// </summary>
    public bool ShowAutoUpdateDialog()
    {
      DialogResult answer = MessageBox.Show("Install updates automatically from now on?", "Update", MessageBoxButtons.YesNoCancel);
      if (answer == DialogResult.Cancel) {
        return false;
      }
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\JalvoRio")) {
        key.SetValue("AutoUpdate", answer == DialogResult.Yes ? 1 : 0, RegistryValueKind.DWord);
      }
      return true;
    }

    /// <summary>Downloads the installer with a progress window, then starts it.</summary>
    public void ShowDownloadDialog()
    {
      if (downloadUrl == null) {
        Trace.TraceError("No new version to download");
        return;
      }
      string path = installerFile();
      Form progressWindow = new Form { Text = "Downloading update", Width = 400, Height = 100 };
      ProgressBar progress = new ProgressBar { Dock = DockStyle.Fill };
      progressWindow.Controls.Add(progress);
      WebClient client = newClient();
      client.DownloadProgressChanged += (s, e) => progressWindow.BeginInvoke(new Action(() => progress.Value = e.ProgressPercentage));
      client.DownloadFileCompleted += (s, e) => progressWindow.BeginInvoke(new Action(() => {
        progressWindow.Close();
        if (e.Error != null) {
          Trace.TraceError("Download failed: {0}", e.Error.Message);
        } else {
          installerPath = path;
          AutoStartUpdate();
        }
      }));
      progressWindow.Shown += (s, e) => client.DownloadFileAsync(downloadUrl, path);
      progressWindow.ShowDialog();
      client.Dispose();
    }

    /// <summary>Starts the downloaded installer without asking.</summary>
    public void AutoStartUpdate()
    {
      try {
        if (installerPath == null) {
          Trace.TraceError("No installer downloaded");
          return;
        }
        Process.Start(installerPath);
      } catch (Exception ex) {
        Trace.TraceError("Failed to start the installer: {0}", ex.Message);
      }
    }

    private string installerFile()
    {
      return Path.Combine(Path.GetTempPath(), Path.GetFileName(downloadUrl.LocalPath));
    }

    private WebClient newClient()
    {
      WebClient client = new WebClient();
      if (!String.IsNullOrEmpty(Proxy)) {
        WebProxy proxy = new WebProxy(Proxy);
        if (!String.IsNullOrEmpty(ProxyUsername)) {
          proxy.Credentials = new NetworkCredential(ProxyUsername, ProxyPassword);
        }
        client.Proxy = proxy;
      }
      return client;
    }
  }
}
