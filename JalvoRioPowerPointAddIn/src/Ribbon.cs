/*
 * Serves PowerPoint's custom ribbon; the XML comes from the adaptee through
 * Adapter.Instance.Remote and is checked against the customUI schema before use. Control state
 * lives in one concurrent map. Set takes keys like "#update.label", stores them as "update!label"
 * or, for click actions, as "update?onclick", and invalidates the control so Office calls back.
 * The callbacks look up control.Id plus that suffix and fall back to defaults when a key is
 * missing or holds the wrong type. Load seeds the update button and the settings menu entry.
 */
using Microsoft.Office.Core;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Runtime.Remoting.Lifetime;

namespace JalvoRio.PowerPointAddIn
{
  [Serializable]
  [ComVisible(true)]
  public class Ribbon : MarshalByRefObject, IRibbonExtensibility, JalvoRio.Interface.IRibbon
  {
    private static readonly object padlock = new object();
    private static Ribbon instance;

    /// <summary>
    /// The lock ensures that concurrent first access builds one instance; AutoUpdateManager's timer
    /// thread also calls Set through it.
    /// </summary>
    public static Ribbon Instance {
      get { lock (padlock) {
        if (instance == null) { instance = new Ribbon(); }
        return instance; } }
    }

    /// <summary>
    /// Keys are "id!property" for values and "id?onclick" for actions, where id is the control id
    /// that Office passes to the callbacks.
    /// </summary>
    private ConcurrentDictionary<String, Object> binding;
    private IRibbonUI  ribbonUI;

    private      Ribbon() { binding = new ConcurrentDictionary<String, Object>(); }

    public IRibbonUI RibbonUI { get { return ribbonUI; } set { ribbonUI = value; }}
    #region Interface - IRibbonExtensibility
    public string GetCustomUI(string ribbonID)
    {
      // Requires the adaptee to be loaded, since the XML comes from it.
      String ribbon = Adapter.Instance.Remote.RibbonXml();
      Trace.TraceInformation("Loading ribbon " + ribbon);

      if (validRibbonXml(ribbon))
      {
        return ribbon;
      }
      // An empty string gives Office no custom ribbon.
      return "";
    }
    #endregion
    #region Initialization
    public void Load(IRibbonUI ribbonUI)
    {
      try
      {
        RibbonUI = ribbonUI;

        // The defaults below hide the update controls until AutoUpdateManager reports a new
        // version.
        RibbonUI.Invalidate();
        Instance.Set("#actions.visible",    false);
        Instance.Set("#update.visible",     false);
        Instance.Set("#update.enabled",     true);
        Instance.Set("#update.label",       "Update");
        Instance.Set("#update.onclick",     (Action) (() => {
          RegistryKey subKey = Util.AttemptToOpenSubkey(Registry.CurrentUser, Util.JalvoRioRegistrySubkey, true);
          Trace.TraceInformation("Updating BririRia");
          bool autoUpdateNotSet = true;
          if (subKey != null) {
            // -1 means AutoUpdate was never written, so the user is asked first; any written
            // value, 0 or 1, goes straight to the download.
            autoUpdateNotSet = ((int)subKey.GetValue("AutoUpdate", -1)) == -1;
            subKey.Close();
          }

          Instance.Set("#update.enabled", false);
          Instance.Set("#update.label", "Updating");

          if (Adapter.Instance.Remote != null) {
            try {
              // Shutdown runs on a task, so the click handler does not wait for the adaptee.
              Task shutdownTask = new Task((act) => {
                Adapter.Instance.Remote.Shutdown();
              }, this);
              shutdownTask.Start();
            } catch (AggregateException ex) {
              ex.Handle(e => {
                Trace.TraceError(e.Message);
                return true;
              });
            }
          }
          if (autoUpdateNotSet) {
            bool downloadNow = AutoUpdaterDotNET.AutoUpdater.Instance().ShowAutoUpdateDialog();
            if (downloadNow) {
              AutoUpdaterDotNET.AutoUpdater.Instance().ShowDownloadDialog();
            } else {
              // Declining restores the button so the user can try again.
              Ribbon.Instance.Set("#update.enabled", true);
              Ribbon.Instance.Set("#update.label", "Update");
            }
          } else {
            AutoUpdaterDotNET.AutoUpdater.Instance().ShowDownloadDialog();
          }
        }));

        Instance.Set("#menu-settings-network.onclick", (Action) (() => {
          SettingsForm settings = new SettingsForm();
          settings.ShowDialog();
        }));

      } catch (Exception ex) {
        Trace.TraceError("Load ribbon failed: {0}", ex.Message);
      }
    }
    #endregion
    #region Events
    public void OnAction(IRibbonControl control)
    {
      try
      {
        Action action;
        // A missing key comes back from Get as a no-op action, so an unbound button does nothing.
        Instance.Get(control.Id          + "?onclick", out action);
        if (action != null) { action(); }
      }
      catch (Exception ex) {
        Trace.TraceError("OnAction for control {0}: {1}", control.Id, ex.Message);
      }
    }

    public stdole.IPictureDisp GetImage(IRibbonControl control)
    {
      try
      {
        Bitmap image;
        Instance.Get(control.Id          + "!image", out image);
        if (image != null) { return OleConverter.ImageToPictureDisp(image); }
      }
      catch (Exception ex) {
        Trace.TraceError("GetImage for control {0}: {1}", control.Id, ex.Message);
      }

      // Any failure falls back to the settings icon.
      return OleConverter.ImageToPictureDisp(Properties.Resources.settings);
    }

    public System.Boolean GetEnabled(IRibbonControl control)
    {
      try
      {
        Boolean enabled;
        Instance.Get(control.Id          + "!enabled", out enabled);
        // A missing key yields true from Get; a stored value of another type throws, which also
        // ends in true.
        return enabled;
      }
      catch (Exception ex) {
        Trace.TraceError("GetEnabled for control {0}: {1}", control.Id, ex.Message);
      }

      return true;
    }

    public System.Boolean GetVisible(IRibbonControl control)
    {
      try
      {
        Boolean visible;
        Instance.Get(control.Id          + "!visible", out visible);
        return visible;
      }
      catch (Exception ex) {
        Trace.TraceError("GetVisible for control {0}: {1}", control.Id, ex.Message);
      }

      return true;
    }

    public string GetLabel(IRibbonControl control)
    {
      try
      {
        String label;
        Instance.Get(control.Id + "!label", out label);
        if (label != null) { return label; }
      }
      catch (Exception ex) {
        Trace.TraceError("GetLabel: " + ex.Message);
      }

      return "";
    }
    #endregion
    #region Helpers
    private bool validKey(String key) {
      // Allows '#' followed only by letters, dots and hyphens: "#menu-settings-network.onclick"
      // passes, "#btn1.label" does not.
      var regex = new Regex("^#[a-zA-Z\\.-]+$");
      var match = regex.Match(key);
      if (!match.Success) {
        Trace.TraceInformation("Incorrect ribbon id format: {0}", key);
      }
      return match.Success;
    }

    /// <summary>
    /// index counts dot-separated parts from the end: for "#update.label", 0 gives "label" and 1 gives
    /// "#update". A key with no dot has no part at index 1.
    /// </summary>
    private String getKeyAtReverseIndex(String key, int index) {
      if (validKey(key)) {
        String[] sKeys = key.Split('.');
        return sKeys[sKeys.Length - 1 - index];
      }
      return "";
    }

    private String getIdFromKey(String key) {
      // Drops the leading '#': "#update.label" gives "update". For a key that validKey rejects, ""
      // comes back and Substring(1) throws, so Set fails for such keys.
      return getKeyAtReverseIndex(key,1).Substring(1);
    }

    private String getFunctionFromKey(String key) {
      return getKeyAtReverseIndex(key, 0);
    }

    private String getTypeFromKey(String key) {
      return getFunctionFromKey(key);
    }

    private Boolean validRibbonXml(String ribbonXml)
    {
      try
      {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(ribbonXml);

        System.Xml.Schema.XmlSchemaSet xmlSchemaSet = new System.Xml.Schema.XmlSchemaSet();

        // The customui12 resource is the schema for the 2006/01 customUI namespace, and the XML is
        // checked against it.
        xmlSchemaSet.Add("http://schemas.microsoft.com/office/2006/01/customui", XmlReader.Create(new StringReader(JalvoRio.PowerPointAddIn.Properties.Resources.customui12)));
        xmlDocument.Schemas = xmlSchemaSet;

        xmlDocument.Validate(new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler));
      }
      catch (XmlException xmlEx)
      {
        Trace.TraceError("XmlDocumentValidationExample.XmlException: {0}", xmlEx.Message);
        return false;
      }
      catch (System.Xml.Schema.XmlSchemaValidationException schemaEx)
      {
        Trace.TraceError("XmlDocumentValidationExample.XmlSchemaValidationException: {0}", schemaEx.Message);
        return false;
      }
      catch (Exception ex)
      {
        Trace.TraceError("XmlDocumentValidationExample.Exception: {0}", ex.Message);
        return false;
      }

      return true;
    }

    private static void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
    {
      if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning)
      {
        Trace.TraceError("Warning");
      }
      else if (args.Severity == System.Xml.Schema.XmlSeverityType.Error) {
        Trace.TraceError("Error");
      }
      Trace.TraceError(args.Message);
      // An error rejects the ribbon: Validate hands it on to validRibbonXml's catch.
      if (args.Severity == System.Xml.Schema.XmlSeverityType.Error) { throw args.Exception; }
    }

    private Bitmap setImageLifetimeServiceSponsor(Bitmap image)
    {
      // GetLifetimeService gives null when the bitmap has no lease, and then nothing is
      // registered; otherwise the sponsor renews the lease a year at a time so the stored image
      // does not expire.
      ILease lease = (ILease)image.GetLifetimeService();
      if (lease != null) {
        lease.Register(new ResourceSponsor());
      }
      return image;
    }
    #endregion
    #region State
    public void Set (String key, String val) {
      // AddOrUpdate stores the same value whether or not the key exists; controls are redrawn only
      // after Office has called Load and set RibbonUI.
      binding.AddOrUpdate(getIdFromKey(key) + "!" + getTypeFromKey(key), val, (k, v) => val);
      if (RibbonUI != null) { RibbonUI.InvalidateControl(getIdFromKey(key)); }
    }
    public void Set(String key, Boolean val) { Set(key, val, true);}
    /// <summary>
    /// Passing invalidate as false lets callers change several values and then call Update once.
    /// </summary>
    public void Set(String key, Boolean val, Boolean invalidate) {
      binding.AddOrUpdate(getIdFromKey(key)+ "!" + getTypeFromKey(key), val, (k, v) => val);
      if(invalidate && RibbonUI != null) { RibbonUI.InvalidateControl(getIdFromKey(key)); }
    }
    public void Set (String key, Bitmap val) {
      if (val == null) {
        Trace.TraceError("Ribbon:Set:Bitmap {0} invalid", key);
        return;
      }
      setImageLifetimeServiceSponsor(val);
      // "#settings.image" is stored as "settings!image", which is the key GetImage looks up.
      binding.AddOrUpdate(getIdFromKey(key)+ "!" + getFunctionFromKey(key), val, (k, v) => val);
      if (RibbonUI != null) {
        RibbonUI.InvalidateControl(getIdFromKey(key)); }
    }
    public void Set(String key, Action action)
    {
      if (action == null)
      {
        Trace.TraceError("Ribbon:Set:Action {0} invalid", key);
        return;
      }
      // Actions use '?', so "#update.onclick" becomes "update?onclick" for OnAction; there is no
      // redraw, since nothing visible changes.
      binding.AddOrUpdate(getIdFromKey(key)+ "?" + getFunctionFromKey(key), action, (k, v) => action);
    }

    public void Get (String key, out String val) {
      Object result;
      // Lookup is by the stored key as is, e.g. "update!label"; a value of another type makes the
      // cast throw.
      if (Instance.binding.TryGetValue(key, out result)) {
        val = (String) result;
      } else {
        val = "";
        Trace.TraceError("string:{0} is not in map", key);
      }
    }
    public void Get(String key, out Boolean val) {
      Object result;
      if (Instance.binding.TryGetValue(key, out result)) {
        val = (Boolean) result;
      } else {
        // Missing booleans default to true, so unknown controls stay visible and enabled.
        val = true;
        Trace.TraceError("bool:{0} is not in map", key);
      }
    }
    public void Get (String key, out Bitmap image) {
      Object result;
      if (Instance.binding.TryGetValue(key, out result)) {
        image = (Bitmap) result;
      } else {
        image = new Bitmap("");
        Trace.TraceError("Bitmap:{0} is not in map", key);
      }
    }
    public void Get (String key, out Action action) {
      Object result;
      if (Instance.binding.TryGetValue(key, out result)) {
        action = (Action)result;
      } else {
        action = () => { };
        Trace.TraceError("Action:{0} is not in map", key);
      }
    }
    public void Update()
    {
      // Invalidate makes Office query every control's callbacks again.
      if (RibbonUI != null) { RibbonUI.Invalidate(); }
    }
    #endregion
  }
}
