using System.ServiceModel;
using JalvoRio.Shared.UrlUtilities;

namespace JalvoRio.WCFContracts
{
  /// <summary>
  /// The plug-in's service, which the browser calls to drive the slide show.
  /// </summary>
  [ServiceContract]
  public interface IPluginServer
  {
    [OperationContract]
    void NextSlide();

    [OperationContract]
    void PrevSlide();

    [OperationContract]
    void EndSlideShow();

    [OperationContract]
    void OpenExternalBrowser(AppRoute route, string query);
  }
}
