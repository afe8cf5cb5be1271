using System;

namespace JalvoRio.PowerPointAddIn
{
  /// <summary>
  /// Raised by ThisAddIn when a slide show begins (true) or ends (false).
  /// </summary>
  public class PresentingEventArgs : EventArgs
  {
    public bool Presenting { get; set; }
  }
}
