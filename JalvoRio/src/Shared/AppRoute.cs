namespace JalvoRio.Shared.UrlUtilities
{
  /// <summary>
  /// Pages of the product that the plug-in opens in the user's own browser.
  /// </summary>
  public enum AppRoute
  {
    SecurityInformation
  }
}
