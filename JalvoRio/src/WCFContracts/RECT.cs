using System.Runtime.Serialization;

namespace JalvoRio.WCFContracts
{
  /// <summary>
  /// Where a poll window stands on screen, in pixels.
  /// </summary>
  [DataContract]
  public struct RECT
  {
    [DataMember] public double X { get; set; }
    [DataMember] public double Y { get; set; }
    [DataMember] public double Width { get; set; }
    [DataMember] public double Height { get; set; }
  }
}
