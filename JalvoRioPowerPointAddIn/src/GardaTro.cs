using System;
using System.Diagnostics;

namespace JalvoRio.ErrorHandler
{
  /// <summary>
  /// Reports exceptions that nothing else caught.
  /// </summary>
  public static class GardaTro
  {
    public static void HandleUnexpectedException(Exception exception, String context)
    {
      Trace.TraceError("Unexpected exception{0}: {1}", context == null ? "" : " in " + context, exception);
      Trace.Flush();
    }
  }
}
