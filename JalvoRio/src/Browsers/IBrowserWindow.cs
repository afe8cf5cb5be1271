namespace JalvoRio.Browsers
{
  /// <summary>
  /// What the browser's handlers call back on the window that shows the page.
  /// </summary>
  public interface IBrowserWindow
  {
    void unsetFocusableWindow();
    void KeyUpOverride(int type);
  }
}
