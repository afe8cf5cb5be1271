// Stand-in for CefSharp (namespaces CefSharp and CefSharp.Wpf), a browser engine that can't be had
// here: a plain control with only the members and handler interfaces that the browser code uses. It
// renders nothing and runs no script.
using System;
using System.Windows.Controls;

namespace CefSharp
{
  public interface IWebBrowser
  {
    string Address { get; set; }
  }

  /// <summary>Decides about the page's requests; the browser code carries its own state on it.</summary>
  public interface IRequestHandler
  {
  }

  public enum KeyType
  {
    RawKeyDown,
    KeyDown,
    KeyUp,
    Char
  }

  public interface IKeyboardHandler
  {
    /// <summary>A key event of the page; true when handled, so the page does not see it.</summary>
    bool OnKeyEvent(IWebBrowser browser, KeyType type, int windowsKeyCode);
  }

  public interface IContextMenuHandler
  {
    /// <summary>True when the handler takes the context menu over; the engine then shows none.</summary>
    bool RunContextMenu(IWebBrowser browser);
  }

  public class FrameLoadEndEventArgs : EventArgs
  {
    public FrameLoadEndEventArgs(string url) { Url = url; }
    public string Url { get; private set; }
  }
}

namespace CefSharp.Wpf
{
  public class ChromiumWebBrowser : ContentControl, IWebBrowser, IDisposable
  {
    public string Address { get; set; }
    public bool IsLoading { get; private set; }
    public IRequestHandler RequestHandler { get; set; }
    public IKeyboardHandler KeyboardHandler { get; set; }
    public IContextMenuHandler MenuHandler { get; set; }

    public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

    public void Load(string url)
    {
      Address = url;
      if (FrameLoadEnd != null) { FrameLoadEnd(this, new FrameLoadEndEventArgs(url)); }
    }

    public void ExecuteScriptAsync(string script) { }
    public void ShowDevTools() { }
    public void Reload() { Load(Address); }
    public void Dispose() { }
  }
}
