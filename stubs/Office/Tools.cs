// Stand-in for the VSTO runtime (Microsoft.Office.Tools and
// Microsoft.VisualStudio.Tools.Applications.Runtime), part of the host that can't be had here: the
// members that ThisAddIn and its Designer file call, and the entry points a host calls the way VSTO
// does (IEntryPoint).
using System;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
  [AttributeUsage(AttributeTargets.Class)]
  public class StartupObjectAttribute : Attribute
  {
    public StartupObjectAttribute(int index) { }
  }

  /// <summary>What the host calls on an add-in, in this order, then OnShutdown when it closes.</summary>
  public interface IEntryPoint
  {
    void Initialize();
    void InitializeDataBindings();
    void FinishInitialization();
    object RequestService(Guid serviceGuid);
    void OnShutdown();
  }

  public interface ICachedDataHost
  {
    bool IsCacheInitialized { get; }
    void FillCachedData(object hostItem);
    void StartCaching(object hostItem, string memberName);
    void StopCaching(object hostItem, string memberName);
    bool IsCached(object hostItem, string memberName);
    bool NeedsFill(object hostItem, string memberName);
  }
}

namespace Microsoft.Office.Tools
{
  public class CustomTaskPaneCollection : IDisposable
  {
    public void BeginInit() { }
    public void EndInit() { }
    public void Dispose() { }
  }

  public class Factory
  {
    public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
    {
      return new CustomTaskPaneCollection();
    }
  }

  public abstract class AddInBase : IEntryPoint
  {
    private readonly IServiceProvider serviceProvider;

    protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
    {
      this.serviceProvider = serviceProvider;
    }

    public event EventHandler Startup;
    public event EventHandler Shutdown;

    /// <summary>The host's cached data; none in this stand-in.</summary>
    protected ICachedDataHost DataHost { get { return null; } }

    /// <summary>The host hands its objects in through the service provider.</summary>
    protected T GetHostItem<T>(Type type, string primaryCookie)
    {
      return (T)serviceProvider.GetService(type);
    }

    protected virtual void Initialize() { }
    protected virtual void InitializeDataBindings() { }
    protected virtual void FinishInitialization() { }
    protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }
    protected void BeginInit() { }
    protected void EndInit() { }

    protected virtual void OnStartup()
    {
      if (Startup != null) Startup(this, EventArgs.Empty);
    }

    protected virtual void OnShutdown()
    {
      if (Shutdown != null) Shutdown(this, EventArgs.Empty);
    }

    void IEntryPoint.Initialize() { Initialize(); }
    void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
    void IEntryPoint.FinishInitialization() { FinishInitialization(); }
    void IEntryPoint.OnShutdown() { OnShutdown(); }

    object IEntryPoint.RequestService(Guid serviceGuid)
    {
      return serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;
    }
  }
}
