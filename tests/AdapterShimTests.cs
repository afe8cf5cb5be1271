/*
 * Checks that an AdapterShim pointed at a folder reaches an adaptee found there and passes calls
 * on to it. It also checks that an adaptee copied into the folder later is found after
 * RecomposeAdaptee.
 */
using System;
using System.IO;
using JalvoRio.Interface;
using Xunit;

namespace JalvoRio.Tests
{
  public class AdapterShimTests
  {
    [Fact]
    public void HandsCallsToTheAdapteeOfTheFolder()
    {
      AdapterShim shim = new AdapterShim();
      shim.LoadAssembly(RecordingAdaptee.InstallFolder());
      // The record is cleared after LoadAssembly, so it holds only the calls made below.
      RecordingAdaptee.Calls.Clear();

      Assert.True(shim.hasAdaptee);
      shim.Begin(new IntPtr(1));
      shim.End(new IntPtr(1), false);
      shim.SetProxy("proxy", 8080, "user", "secret");
      // SetProxy is recorded with host and port only; the user name and password do not appear.
      Assert.Equal(new[] { "Begin", "End False", "SetProxy proxy:8080" }, RecordingAdaptee.Calls);
    }

    [Fact]
    public void RecomposeFindsAnAdapteeAddedToTheFolder()
    {
      String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Directory.CreateDirectory(folder);
      try {
        AdapterShim shim = new AdapterShim();
        shim.LoadAssembly(folder);
        Assert.False(shim.hasAdaptee);

        // Copying the test assembly puts RecordingAdaptee into the folder, which was empty until
        // now.
        File.Copy(typeof(RecordingAdaptee).Assembly.Location, Path.Combine(folder, "JalvoRio.Tests.dll"));
        shim.RecomposeAdaptee();
        Assert.True(shim.hasAdaptee);
      } finally {
        Directory.Delete(folder, true);
      }
    }
  }
}
