/*
 * Installs a COM message filter on the calling thread, so calls that are rejected as busy are
 * retried instead of failing.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvoRio.PowerPointAddIn {
  public class MessageFilter : IOleMessageFilter
  {
    [DllImport("Ole32.dll")]
    private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);

    public static void Register() {
      MessageFilter filter = new MessageFilter();
      IOleMessageFilter oldFilter = null;
      // The previous filter returned in oldFilter is dropped, so Revoke leaves no filter
      // installed.
      CoRegisterMessageFilter(filter, out oldFilter);
    }

    public static void Revoke() {
      IOleMessageFilter oldFilter = null;
      CoRegisterMessageFilter(null, out oldFilter);
    }

    #region IOleMessageFilter Members

    int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo) {
      return 0;
    }

    int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType) {
      // Reject type 2 means the callee is busy; 99 asks COM to retry at once, and -1 cancels the
      // call.
      if (dwRejectType == 2) {
        return 99;
      }
      return -1;
    }

    int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType) {
      return 2;
    }

    #endregion
  }
}
