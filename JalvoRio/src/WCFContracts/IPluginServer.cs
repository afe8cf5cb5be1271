using System.ServiceModel;
using JalvoRio.Shared.UrlUtilities;

namespace JalvoRio.WCFContracts
{
  /// <summary>
  /// The plug-in's service, which the browser calls to drive the slide show. The calls are one-way:
  /// the browser's UI thread does not wait while the plug-in, moving the show, calls the browser back.
  /// </summary>
  [ServiceContract]
  public interface IPluginServer
  {
    [OperationContract(IsOneWay = true)]
    void NextSlide();

    [OperationContract(IsOneWay = true)]
    void PrevSlide();

    [OperationContract(IsOneWay = true)]
    void EndSlideShow();

    [OperationContract(IsOneWay = true)]
    void OpenExternalBrowser(AppRoute route, string query);
  }
}
