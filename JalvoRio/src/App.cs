using System;
using System.Windows;
using JalvoRio.Browsers;

namespace JalvoRio
{
  /// <summary>
  /// The browser process, started by the plug-in: it opens the browser's service and ends when the
  /// plug-in stops pinging it.
  /// </summary>
  public class App : Application
  {
    private BrowserManager browserManager;
    private PingWorker pingWorker;

    [STAThread]
    public static void Main()
    {
      App app = new App();
      app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
      app.Run();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);
      browserManager = new BrowserManager();
      pingWorker = new PingWorker();
      pingWorker.Start();
    }
  }
}
