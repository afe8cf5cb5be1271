namespace JalvoRio.PowerPointAddIn.Properties
{
  /// <summary>
  /// The add-in's settings: the proxy the updater and the adaptee use (user-scoped, saved by
  /// SettingsForm), and where and how often updates are checked (application-scoped, read only;
  /// update_interval in seconds).
  /// </summary>
  internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
  {
    private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

    public static Settings Default { get { return defaultInstance; } }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string proxy_host { get { return ((string)(this["proxy_host"])); } set { this["proxy_host"] = value; } }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("0")]
    public int proxy_port { get { return ((int)(this["proxy_port"])); } set { this["proxy_port"] = value; } }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string proxy_username { get { return ((string)(this["proxy_username"])); } set { this["proxy_username"] = value; } }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("")]
    public string proxy_password { get { return ((string)(this["proxy_password"])); } set { this["proxy_password"] = value; } }

    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("https://updates.jalvorio.example/appcast.xml")]
    public string appcast_url { get { return ((string)(this["appcast_url"])); } }

    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("60")]
    public double update_interval { get { return ((double)(this["update_interval"])); } }

    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("60")]
    public double max_update_interval { get { return ((double)(this["max_update_interval"])); } }
  }
}
