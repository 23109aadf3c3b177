using System;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class AppHelperTests
    {
        private static string LogPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "wizard_install_log.txt");

        private static string NewLogLines(Action action)
        {
            long before = File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;
            action();
            using (var stream = File.OpenRead(LogPath))
            {
                stream.Seek(before, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void RegisterWizardLogsTheMissingGacFolderAndReturns()
        {
            string lines = NewLogLines(() => AppHelper.Program.RegisterWizard("/tmp/x", @"/tmp/VSWizard\"));

            Assert.Contains("DirectoryNotFoundException", lines);
            Assert.Contains("GAC_MSIL", lines);
        }
    }
}
