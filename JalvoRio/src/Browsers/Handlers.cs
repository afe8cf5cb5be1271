using CefSharp;

namespace JalvoRio.Browsers
{
  /// <summary>
  /// The page's request handler; it carries the keyboard handler that each view of the page gets.
  /// </summary>
  public class RequestHandler : IRequestHandler
  {
    public IKeyboardHandler keyboardHandler;
  }

  /// <summary>
  /// Hands the page's key-ups to the window, which opens the control bar on slide keys.
  /// </summary>
  public class KeyboardHandler : IKeyboardHandler
  {
    public IBrowserWindow Window { get; set; }

    public bool OnKeyEvent(IWebBrowser browser, KeyType type, int windowsKeyCode)
    {
      if (type == KeyType.KeyUp && Window != null)
      {
        Window.KeyUpOverride(windowsKeyCode);
      }
      return false;
    }
  }

  /// <summary>
  /// Takes the context menu over and shows none.
  /// </summary>
  public class EmptyMenuHandler : IContextMenuHandler
  {
    public bool RunContextMenu(IWebBrowser browser)
    {
      return true;
    }
  }
}
