using System.ServiceModel;

namespace JalvoRio.WCFContracts
{
  /// <summary>
  /// The browser's service, which the plug-in calls: Ping keeps the browser alive, the others act on
  /// the poll window of an embed id.
  /// </summary>
  [ServiceContract]
  public interface IBrowserServer
  {
    [OperationContract]
    void Ping();

    [OperationContract]
    void SetupPoll(string embedId, string url, RECT coords, bool show, int slideShowHwnd);

    [OperationContract]
    void PositionAndShow(string embedId);

    [OperationContract]
    void OffScreenHide(string embedId);

    [OperationContract]
    void Navigate(string embedId, string url);

    [OperationContract]
    void ExecuteJavaScript(string embedId, string rawJavaScript);

    [OperationContract]
    void Destroy(string embedId);
  }
}
