/*
 * Calls real Unix binaries, so these tests expect a Linux host with /bin/echo and /bin/cat.
 */
using MELVOLIN.Common;
using Xunit;

namespace MELVOLIN.Tests
{
    public class CommandLineAndPlatformTests
    {
        [Fact]
        public void ExecuteReturnsTheOutputAndFeedsTheInput()
        {
            Assert.Equal("hello\n", CommandLineHelper.Execute("/bin/echo", "hello"));
            Assert.Equal("piped", CommandLineHelper.Execute("/bin/cat", string.Empty, "piped"));
            // Runs on a task with a 5-second wait, so a cat left waiting on standard input fails
            // the test instead of hanging it; cat must see end of input and give empty output.
            var withoutInput = System.Threading.Tasks.Task.Run(() => CommandLineHelper.Execute("/bin/cat", string.Empty));
            Assert.True(withoutInput.Wait(5000));
            Assert.Equal(string.Empty, withoutInput.Result);
        }

        [Fact]
        public void ThisMachineIsReportedAsLinuxWithItsVersionString()
        {
            Assert.Equal(PlatformType.Linux, Platform.RunningPlatform);
            Assert.Equal(System.Environment.OSVersion.VersionString, Platform.GetOSName());
        }
    }
}
