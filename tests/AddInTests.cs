using System;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using EnvDTE;
using Extensibility;
using GalsaZa.WebDAV.Server.Wizard31869;
using GalsaZa.WebDAV.Server.Wizard3_7_1780;
using Microsoft.Win32;
using VisualStudio.StandIn;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The add-in (006's Connect) on the Visual Studio stand-in, its licence flow, and the licence program (001).</summary>
    public class AddInTests
    {
        /// <summary>
        /// Caption of an earlier version's command that is already in the menus; the expected menus
        /// keep it and put the new command right after it.
        /// </summary>
        private const string Sibling = "Add WebDAV Server Implementation (v3.6.1443)...";
        /// <summary>
        /// Passed to Example.Connect, and also the starting point for the relative path to the
        /// licence program's build folder.
        /// </summary>
        private static readonly string Wizard = typeof(Connect).Assembly.Location;
        /// <summary>
        /// The licence tests write and read values under this key in the current user's hive; the
        /// version in its name is the one in the command's caption.
        /// </summary>
        private static readonly string LicenseKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (4.0.2416)";

        static AddInTests()
        {
            Projects.Install();
        }

        /// <summary>
        /// Setting selected to false clears Selected, so ActiveSolutionProjects comes back empty.
        /// Status starts as Unsupported, so a QueryStatus that never sets it reads as unsupported.
        /// </summary>
        private static vsCommandStatus Status(string project, bool selected = true)
        {
            Ide ide = Example.Start(project, "11.0", new string[0]);
            if (!selected)
                ide.Selected = null;
            string progId;
            var addIn = (IDTCommandTarget)Example.Connect(Wizard, ide, ext_ConnectMode.ext_cm_Startup, out progId);
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            addIn.QueryStatus(progId + ".AddGalsaZaWebDAVServerImpl", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return status;
        }

        [Fact]
        public void UiSetupAddsTheCommandAfterAddNewItemAndItsSiblingsOnce()
        {
            Ide ide = Example.Start(Projects.WebApplication("System.Web"), "11.0", new[] { Sibling });
            string progId;
            Example.Connect(Wizard, ide, ext_ConnectMode.ext_cm_UISetup, out progId);
            Example.Connect(Wizard, ide, ext_ConnectMode.ext_cm_UISetup, out progId);

            // Single throws if the second connection registered the command again, so this line
            // also checks for duplicates.
            Assert.Equal("GalsaZa.WebDAV.Server.Wizard31869.AddGalsaZaWebDAVServerImpl", ide.NamedCommands.Single().Name);
            foreach (string menu in new[] { "Project", "Web Project Folder" })
                Assert.Equal(new[] { "Build", "Add New Item...", Sibling, "Add WebDAV Server Implementation (v4.0.2416)...", "Add Existing Item...", "Properties" },
                    ide.Menus[menu].Select(i => i.Caption));
        }

        /// <summary>
        /// A web application that references System.Web, and WebSite(false), are supported and
        /// enabled. Once the server assembly is referenced, or with WebSite(true), only Supported
        /// remains. A C# project with System.Web is unsupported, and so is any project when nothing
        /// is selected.
        /// </summary>
        [Fact]
        public void QueryStatusSupportsWebProjectsAndEnablesThemUntilWebDavIsAdded()
        {
            var enabled = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
            Assert.Equal(enabled, Status(Projects.WebApplication("System.Web")));
            Assert.Equal(enabled, Status(Projects.WebSite(false)));
            Assert.Equal(vsCommandStatus.vsCommandStatusSupported, Status(Projects.WebApplication("System.Web", "GalsaZa.WebDAV.Server")));
            Assert.Equal(vsCommandStatus.vsCommandStatusSupported, Status(Projects.WebSite(true)));
            Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, Status(Projects.CSharp(null, "System.Web")));
            Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, Status(Projects.WebApplication("System.Web"), selected: false));
        }

        /// <summary>Runs the wizard from a package's click (RunVsix) and returns the forms and boxes shown.</summary>
        private static string[] RunVsix(string license)
        {
            Ide ide = Example.Start(Projects.WebApplication("System.Web"), "11.0", new string[0]);
            // Messages is static, so it is cleared first to keep only this run's texts.
            Dialogs.Messages.Clear();
            Projects.OnUiThread(() =>
            {
                Example.AnswerForms(license);
                new Connect().RunVsix(ide.Dte);
                // OnForm is reset after the run so a later test does not get this run's form
                // answers.
                Dialogs.OnForm = null;
            });
            return Dialogs.Messages.ToArray();
        }

        [Fact]
        public void LicenceFlowRefusesStoredOlderAndEnteredLicencesAndSavesNothing()
        {
            string refused = "The license cannot be validated";
            string registration = "GalsaZa WebDAV Server Engine Registration: Paste your license:";
            // Passing false makes a missing tree no error, so the test also runs on a clean
            // registry.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\GalsaZa", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenseKey))
                key.SetValue("License", "stored");

            // "entered" is the licence typed into the registration form. The refusal of the stored
            // licence, the prompt and the refusal of the entered one are expected, in that order.
            string[] shown = RunVsix("entered");
            Assert.Equal(3, shown.Length);
            Assert.Contains(refused, shown[0]);
            Assert.Equal(registration, shown[1]);
            Assert.Contains(refused, shown[2]);
            // Only the value written above may be present, so the refused entered licence must not
            // have been saved.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseKey))
                Assert.Equal(new[] { "License" }, key.GetValueNames());

            // Without a stored licence, the older version keys are tried from the newest: the last one
            // tried is the one refused. Here the oldest has no licence, so nothing is refused.
            Registry.CurrentUser.DeleteSubKeyTree(LicenseKey);
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (3.6.1443)").Close();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (3.7.1638)"))
                key.SetValue("License", "old");
            Assert.Equal(new[] { registration }, RunVsix(null));
            // This even older key with a licence becomes the last one tried, so one refusal now
            // comes before the prompt.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (3.5.1000)"))
                key.SetValue("License", "older");
            shown = RunVsix(null);
            Assert.Equal(2, shown.Length);
            Assert.Contains(refused, shown[0]);
            Assert.Equal(registration, shown[1]);
            // OpenSubKey gives null if the key is absent, which would fail here; the key must
            // exist but hold no values.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseKey))
                Assert.Empty(key.GetValueNames());
        }

        [Fact]
        public void StandaloneRegistrationShowsTheScreenInTheTaskbarAndEndsOnCancel()
        {
            bool? inTaskbar = null;
            Registry.CurrentUser.DeleteSubKeyTree(LicenseKey, false);
            Dialogs.Messages.Clear();
            Projects.OnUiThread(() =>
            {
                Example.AnswerForms(null);
                Action<System.Windows.Forms.Form> answer = Dialogs.OnForm;
                // The wrapper records ShowInTaskbar of the first form only, because ?? keeps the
                // first value, then passes the form on to the handler that answers it.
                Dialogs.OnForm = form => { inTaskbar = inTaskbar ?? form.ShowInTaskbar; answer(form); };
                WebDavWizard.RegistrationRun();
                Dialogs.OnForm = null;
            });

            // A null inTaskbar also fails this check, so at least one form must have been shown.
            Assert.True(inTaskbar);
            Assert.Equal(new[] { "GalsaZa WebDAV Server Engine Registration: Paste your license:" }, Dialogs.Messages);
        }

        [Fact]
        public void LicenceProgramExitCodes()
        {
            // Climbs three folders from the wizard assembly's folder to reach the licence
            // program's Debug build.
            string program = Path.Combine(Path.GetDirectoryName(Wizard), "..", "..", "..", "SetGalsaZaWebDAVServerLicense", "bin", "Debug", "SetGalsaZaWebDAVServerLicense.exe");
            Func<string, int> run = arguments =>
            {
                using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + program + "\" " + arguments) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            };
            // The program is expected to exit with 1 when given no arguments and with 0 when given
            // the argument "other".
            Assert.Equal(1, run(""));
            Assert.Equal(0, run("other"));
        }
    }
}
