namespace JalvoRio.Properties
{
  /// <summary>
  /// Strongly typed access to Resources.resx: the control bar's security images (blank placeholders).
  /// </summary>
  internal class Resources
  {
    private static global::System.Resources.ResourceManager resourceMan;

    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (resourceMan == null)
        {
          resourceMan = new global::System.Resources.ResourceManager("JalvoRio.Properties.Resources", typeof(Resources).Assembly);
        }
        return resourceMan;
      }
    }

    internal static global::System.Drawing.Bitmap secureConnection
    {
      get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("secureConnection"); }
    }

    internal static global::System.Drawing.Bitmap insecureConnection
    {
      get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("insecureConnection"); }
    }
  }
}
