/*
 * Calls RegisterWizard in this process with the working directory switched to a prepared folder.
 * It checks the lines RegisterWizard appends to a log in the personal folder and, in one case, the
 * COM registration it leaves under the classes root. The folders come from Projects.NewFolder and
 * are filled by layout.sh with the options each test passes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>002's RegisterWizard, run in a stand-in Windows folder (stubs/Windows/layout.sh): under Mono the program's Windows folder is the working directory.</summary>
    public class AppHelperTests
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AppHelperTests).Assembly.Location), "..", "..", ".."));

        private static string LogPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "wizard_install_log.txt");

        /// <summary>Runs RegisterWizard in the folder and returns the lines it added to the log.</summary>
        private static string RegisterIn(string windowsFolder, string binaryPath)
        {
            // The log's length before the run, or 0 when there is none, so that only the text this
            // run adds is read back.
            long before = File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;
            string working = Environment.CurrentDirectory;
            // The working directory is restored in finally so that a throwing run does not leave
            // later tests in this folder.
            Environment.CurrentDirectory = windowsFolder;
            try
            {
                AppHelper.Program.RegisterWizard("/tmp/x", binaryPath);
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }
            using (var stream = File.OpenRead(LogPath))
            {
                stream.Seek(before, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        private static string WindowsFolder(params string[] options)
        {
            string folder = Projects.NewFolder();
            // The options are joined without quotes, so each option must be a single word.
            using (Process layout = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "stubs", "Windows", "layout.sh") + "\" \"" + folder + "\" " + string.Join(" ", options)) { UseShellExecute = false }))
                layout.WaitForExit();
            return folder;
        }

        [Fact]
        public void RegisterWizardLogsTheMissingGacFolderAndReturns()
        {
            // An empty folder, with no layout run, so the GAC folder cannot be found.
            string lines = RegisterIn(Projects.NewFolder(), @"/tmp/VSWizard\");

            Assert.Contains("DirectoryNotFoundException", lines);
            Assert.Contains("GAC_MSIL", lines);
        }

        [Fact]
        public void WithTextTemplating11TheWizardIsRegisteredFromVSWizard11()
        {
            string install = Projects.NewFolder();
            Directory.CreateDirectory(Path.Combine(install, "VSWizard"));
            File.Copy(typeof(GalsaZa.WebDAV.Server.Wizard31869.Connect).Assembly.Location, Path.Combine(install, "VSWizard", "GalsaZa.WebDAV.Server.Wizard.dll"));
            // VSWizard11 is a symbolic link to the test assembly's folder. The expected code base
            // below points into it, not into the VSWizard copy.
            using (Process link = Process.Start("ln", "-s \"" + Path.GetDirectoryName(typeof(AppHelperTests).Assembly.Location) + "\" \"" + Path.Combine(install, "VSWizard11") + "\""))
                link.WaitForExit();
            Registry.ClassesRoot.DeleteSubKeyTree("GalsaZa.WebDAV.Server.Wizard31869", false);

            string lines = RegisterIn(WindowsFolder("--texttemplating11"), install + @"/VSWizard\");

            Assert.Equal("textTemplating11 = True\nMicrosoft.NET\\Framework\\v4.0.30319\\regasm.exe\n", lines.Replace("\r", ""));
            string codeBase = null;
            // Polls for the CodeBase value up to 300 times, once every 100 ms, about 30 seconds in
            // all, and stops as soon as the value is read.
            for (int i = 0; i < 300 && codeBase == null; i++)
            {
                System.Threading.Thread.Sleep(100);
                // The ProgID's CLSID default value names the class key, whose InprocServer32
                // subkey holds CodeBase.
                using (RegistryKey progId = Registry.ClassesRoot.OpenSubKey(@"GalsaZa.WebDAV.Server.Wizard31869\CLSID"))
                using (RegistryKey server = progId == null ? null : Registry.ClassesRoot.OpenSubKey(@"CLSID\" + progId.GetValue("") + @"\InprocServer32"))
                    codeBase = (string)server?.GetValue("CodeBase");
            }
            Assert.Equal("file://" + install + @"/VSWizard11\GalsaZa.WebDAV.Server.Wizard.dll", codeBase);
        }

        [Fact]
        public void WithoutFramework4RegasmTheFramework2PathIsTaken()
        {
            // The "--v2-only" layout is expected to make RegisterWizard log the Framework
            // v2.0.50727 regasm path instead of the v4.0.30319 one.
            string lines = RegisterIn(WindowsFolder("--v2-only"), @"/tmp/VSWizard\");

            Assert.Equal("textTemplating11 = False\nMicrosoft.NET\\Framework\\v2.0.50727\\regasm.exe\n", lines.Replace("\r", ""));
        }
    }
}
