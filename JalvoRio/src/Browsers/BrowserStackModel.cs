using System.Collections.Generic;
using System.ComponentModel;
using CefSharp;
using CefSharp.Wpf;

namespace JalvoRio.Browsers
{
  /// <summary>
  /// The views of a BrowserStack; Current is the one on screen.
  /// </summary>
  public class BrowserStackModel : INotifyPropertyChanged
  {
    private readonly List<ChromiumWebBrowser> views = new List<ChromiumWebBrowser>();
    private ChromiumWebBrowser current;

    public event PropertyChangedEventHandler PropertyChanged;

    public IRequestHandler Handler { get; set; }

    public ChromiumWebBrowser Current
    {
      get
      {
        return current;
      }
      set
      {
        current = value;
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Current"));
        }
      }
    }

    /// <summary>
    /// The view at index, or null when there is none.
    /// </summary>
    public IWebBrowser AtIndex(int index)
    {
      return index >= 0 && index < views.Count ? views[index] : null;
    }

    /// <summary>
    /// Adds a view of url with the model's Handler and its keyboard handler, shows it and returns its
    /// index.
    /// </summary>
    public int AddTab(string url)
    {
      ChromiumWebBrowser view = new ChromiumWebBrowser();
      view.Address = url;
      view.RequestHandler = Handler;
      view.KeyboardHandler = ((RequestHandler)Handler).keyboardHandler;
      views.Add(view);
      Current = view;
      return views.Count - 1;
    }

    public void CleanUpAll()
    {
      Current = null;
      foreach (ChromiumWebBrowser view in views)
      {
        view.Dispose();
      }
      views.Clear();
    }
  }
}
