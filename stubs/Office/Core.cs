// Stand-in for Office core (Microsoft.Office.Core), part of the host that can't be had here:
// only the ribbon types that the add-in and the host example use.
namespace Microsoft.Office.Core
{
  public interface IRibbonExtensibility
  {
    string GetCustomUI(string RibbonID);
  }

  public interface IRibbonUI
  {
    void Invalidate();
    void InvalidateControl(string ControlID);
  }

  public interface IRibbonControl
  {
    string Id { get; }
  }
}
