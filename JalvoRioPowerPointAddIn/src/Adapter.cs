/*
 * Finds the adaptee add-in's folder and loads it into a separate, sandboxed AppDomain, exposing
 * the object created there as Remote. The single Instance is built on first access, and its
 * constructor runs Load at once. findAdaptee resolves the path from the registry and the command
 * line. loadAdaptee then creates the domain, instantiates AdapterShim inside it and asks that shim
 * to load assemblies from the path. Errors in loadAdaptee are caught and traced; if one happens
 * before the shim exists, Remote stays null, which is why the update code checks it. UnLoad tears
 * down the domain.
 */
using System.Diagnostics;
using Microsoft.Win32;
using System;
using System.Security;
using System.Security.Policy;

namespace JalvoRio.PowerPointAddIn
{
  public class Adapter : JalvoRio.Interface.IAdapter
  {
    private static Adapter instance;
    /// <summary>
    /// Created lazily on the first read, which also runs the whole Load sequence through the
    /// private constructor.
    /// </summary>
    public static Adapter Instance { get { if (instance == null) { instance = new Adapter(); } return instance; } }

    public JalvoRio.Interface.AdapterShim Remote { get; set; }

    /// <summary>
    /// The folder the adaptee is loaded from; empty when none was found.
    /// </summary>
    public String InstallPath { get; private set; }

    /// <summary>
    /// Static, so UnLoad unloads the domain created by the latest loadAdaptee call.
    /// </summary>
    private static AppDomain domain;
    /// <summary>
    /// The text after this prefix becomes the adaptee folder, e.g. "/bririria_path=D:\build" gives
    /// "D:\build".
    /// </summary>
    private static readonly String debugPathFlag = "/bririria_path=";
    private static readonly String subKey = "Software\\JalvoRio";
    private static readonly String installDirKey = "InstallDir";
    private static readonly String appDomainName = "Adaptee_AppDomain";
    
    private  Adapter() { Load(); }

    /// <summary>
    /// Resolution order: HKCU InstallDir first, then a non-empty HKLM InstallDir replaces it, then
    /// a /bririria_path= argument replaces both. Both hives are read through the 32-bit view.
    /// </summary>
    private String findAdaptee() {
      RegistryKey registry = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
      RegistryKey regSubKey = registry.OpenSubKey(subKey, false);
      String addOnPath = "";
      if (regSubKey != null) {
        // GetValue gives null when InstallDir is absent, so addOnPath can be null here; the
        // IsNullOrEmpty check below covers that.
        addOnPath = (String) regSubKey.GetValue(installDirKey); regSubKey.Close(); }

      registry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      regSubKey = registry.OpenSubKey(subKey, false);
      if (regSubKey != null) {
        String adapterPath = (String)regSubKey.GetValue(installDirKey);
        addOnPath = !String.IsNullOrEmpty(adapterPath) ? adapterPath : addOnPath;
        regSubKey.Close();
      }

      // To debug our add-in by itself, we can add a command line parameter specifying the path of the adaptee add-in
      String[] args = Environment.GetCommandLineArgs();
      for (int i = 0; i < args.Length; i++) {
        if (args[i].StartsWith(debugPathFlag)) {
          // The first matching argument wins; an empty value after the flag ends in the not-found
          // branch.
          addOnPath = args[i].Substring(debugPathFlag.Length);
          break;
        }
      }

      if (String.IsNullOrEmpty(addOnPath)) {
        Trace.TraceError("Could not find installation path");
        return "";
      }
      Trace.TraceInformation("Install Path:" + addOnPath);
      return addOnPath;
    }

    private void loadAdaptee(String path, String configName)
    {
      try
      {
        AppDomainSetup domainInfo = new AppDomainSetup();
        // Shadow copying makes the domain load copies of the assemblies, so the files in the
        // install folder are not locked while they are in use.
        domainInfo.ShadowCopyFiles = "true";
        domainInfo.ShadowCopyDirectories = path;
        domainInfo.ConfigurationFile = path + "\\" + configName;
        domainInfo.ApplicationBase = path;

        Evidence evidence = new Evidence();
        // The new domain gets the permission set of the standard sandbox for the MyComputer zone.
        evidence.AddHostEvidence(new Zone(SecurityZone.MyComputer));
        Trace.TraceInformation("Creating AppDomain");
        domain = AppDomain.CreateDomain(
            appDomainName,
            null,
            domainInfo,
            SecurityManager.GetStandardSandbox(evidence));

        Trace.TraceInformation("Starting AppDomain {0}\nBase: {1}\n {2}\n",
                                domain.FriendlyName, 
                                domain.BaseDirectory,
                                domain.ToString());
        
        // Remote is assigned before LoadAssembly, so it stays non-null even if that call throws.
        Remote = (JalvoRio.Interface.AdapterShim)domain.CreateInstanceAndUnwrap(
                                  typeof(JalvoRio.Interface.AdapterShim).Assembly.FullName, 
                                  typeof(JalvoRio.Interface.AdapterShim).FullName);

        Remote.LoadAssembly(path);

      } catch (Exception ex) {
        Trace.TraceError("Failed to find any adapters in the installation directory");
        Trace.TraceError(ex.Message);
      }
    }

    public void Load ()
    {
      InstallPath = findAdaptee ();
      loadAdaptee (InstallPath, "JalvoRio.PowerPointAdaptee.dll.config");

      System.Diagnostics.Trace.Close ();
    }
    public void UnLoad()
    {
      AppDomain.Unload(domain);
      Trace.Close();
    }
  }
}
