/*
 * Checks that MessageFilter answers a rejection of type 2 with 99, asking COM to retry, and a
 * rejection of type 1 with -1, which cancels the call.
 */
using System;
using JalvoRio.PowerPointAddIn;
using Xunit;

namespace JalvoRio.Tests
{
  public class MessageFilterTests
  {
    [Fact]
    public void RetriesOnlyCallsRejectedAsBusy()
    {
      IOleMessageFilter filter = new MessageFilter();
      Assert.Equal(99, filter.RetryRejectedCall(IntPtr.Zero, 0, 2));
      Assert.Equal(-1, filter.RetryRejectedCall(IntPtr.Zero, 0, 1));
    }
  }
}
