/*
 * Checks that DelegateCommand runs its handler and, with no check given, reports that it can
 * execute. Also checks that the typed form passes its parameter to both the handler and the check.
 */
using System.Collections.Generic;
using JalvoRio.Browsers;
using Xunit;

namespace JalvoRio.Tests
{
  public class DelegateCommandTests
  {
    [Fact]
    public void ExecutesTheHandlerAndCanExecuteWithoutACheck()
    {
      int runs = 0;
      DelegateCommand command = new DelegateCommand(() => runs++);

      Assert.True(command.CanExecute(null));
      command.Execute(null);
      Assert.Equal(1, runs);
    }

    [Fact]
    public void TheTypedCommandHandsItsParameterToHandlerAndCheck()
    {
      List<string> opened = new List<string>();
      // The check accepts only strings starting with https, so the http address below is refused.
      DelegateCommand<string> command = new DelegateCommand<string>(opened.Add, url => url.StartsWith("https"));

      Assert.True(command.CanExecute("https://poll.example"));
      Assert.False(command.CanExecute("http://poll.example"));
      command.Execute("https://poll.example");
      Assert.Equal(new[] { "https://poll.example" }, opened);
    }
  }
}
