/*
 * Drives the wizard forms and their generators on projects opened in an Ide. It checks both the
 * steps the user sees and the files, references and project properties that result. Walk shows a
 * form and clicks through it from the Dialogs.OnForm hook, recording each step as it appears.
 * Generate runs a generator directly with a new final step. Dialogs holds the collected messages
 * and the preset dialog answer across tests, so tests clear or reset them around their use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.Generator;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;
using VisualStudio.StandIn;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The wizard's forms, steps and generators on stand-in projects, behind the licence check: with a licence string.</summary>
    public class WizardTests
    {
        /// <summary>
        /// Runs Projects.Install once, before any test in this class runs.
        /// </summary>
        static WizardTests()
        {
            Projects.Install();
        }

        /// <summary>
        /// Searches the whole control tree for the name. Single throws when the name is missing or
        /// repeated, which fails the test.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Shows a wizard form and clicks through it: Next while it is there, else Close. onStep sees
        /// each step as it is shown and returns false when it moved the form itself.
        /// </summary>
        public static List<Xstep> Walk(Form wizard, Func<Xstep, bool> onStep = null)
        {
            var steps = new List<Xstep>();
            // Steps are children of the right panel of the vertical split. Each child added there
            // is watched for becoming visible.
            Panel views = Find<SplitContainer>(wizard, "splitContainerVertical").Panel2;
            views.ControlAdded += (sender, e) => e.Control.VisibleChanged += delegate
            {
                // A step is recorded each time it becomes visible but never twice in a row. After
                // one Back press, Step1 and Step2 are recorded again as new entries.
                if (e.Control.Visible && e.Control != steps.LastOrDefault())
                    steps.Add((Xstep)e.Control);
            };
            Projects.OnUiThread(() =>
            {
                Xstep last = null;
                // OnForm is handed forms while dialogs run. Only calls for this wizard while it is
                // visible take any action.
                Dialogs.OnForm = form =>
                {
                    if (form != wizard || !form.Visible)
                        return;
                    Xstep step = views.Controls.OfType<Xstep>().FirstOrDefault(s => s.Visible);
                    // onStep runs once for each newly shown step. When it returns false, the
                    // handler stops here and the step's own clicks decide what happens next.
                    if (step != last)
                    {
                        last = step;
                        if (onStep != null && !onStep(step))
                            return;
                    }
                    // Next is clicked while it is enabled and visible, otherwise the cancel
                    // button, which closes the wizard once Next is gone.
                    Button next = Find<Button>(form, "btnNext"), cancel = Find<Button>(form, "btnCancel");
                    (next.Enabled && next.Visible ? next : cancel).PerformClick();
                };
                wizard.ShowDialog();
                // Clearing the hook after the dialog returns keeps later dialogs from being
                // clicked by it.
                Dialogs.OnForm = null;
            });
            return steps;
        }

        /// <summary>Runs a generator on the UI thread with the final step it reports to, as the wizard hands it over.</summary>
        private static bool Generate(Func<StepFinal, bool> generate)
        {
            bool generated = false;
            Projects.OnUiThread(() =>
            {
                // A new final step with a help link receives the generator's output, as the wizard
                // would pass it.
                StepFinal final = new StepFinal(new Uri("http://help.example/"));
                // Reading Handle makes WinForms create the step's window before the generator
                // writes to it.
                IntPtr handle = final.Handle;
                generated = generate(final);
            });
            return generated;
        }

        /// <summary>
        /// Text of the only rich text box on the final step, where the generator's log is shown.
        /// </summary>
        private static string FinalText(List<Xstep> steps)
        {
            return steps.OfType<StepFinal>().Single().Controls.OfType<RichTextBox>().Single().Text;
        }

        [Fact]
        public void WizardWalksItsStepsAndGeneratesIntoAWebApplicationWithTheChosenStartAction()
        {
            DiskProject project = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
            WizardForm wizard = new WizardForm { ProjectFile = project.Project.GetFullPath(), Project = project.Project };
            wizard.Generator = new AddToExistingProjectGenerator(project.Project, "licence-text");
            // wentBack makes the first visit to Step2 press Back once. emptyPortKept records
            // whether an empty port kept the user on StartAction with the port message.
            bool wentBack = false, emptyPortKept = false;

            List<Xstep> steps = Walk(wizard, step =>
            {
                // Returning false after pressing Back keeps Walk from also clicking Next on this
                // step.
                if (step is Step2Control && !wentBack)
                {
                    wentBack = true;
                    Find<Button>(wizard, "btnBack").PerformClick();
                    return false;
                }
                if (step is StartAction)
                {
                    step.Entering();
                    Find<RadioButton>(step, "rbNetworkPlace").Checked = true;
                    // An empty port must be refused, keeping the step visible and asking for a
                    // port from 1 to 65535. Port 8081 is then entered for Walk's own Next click.
                    Find<TextBox>(step, "tbPort").Text = "";
                    Dialogs.Messages.Clear();
                    Find<Button>(wizard, "btnNext").PerformClick();
                    emptyPortKept = step.Visible && Dialogs.Messages.Any(m => m.EndsWith("Please specify a port number from 1 to 65535."));
                    Find<TextBox>(step, "tbPort").Text = "8081";
                }
                return true;
            });

            // Step1 and Step2 appear twice because of the single Back press.
            Assert.Equal(new[] { "StepAspNetControl", "Step1Control", "Step2Control", "Step1Control", "Step2Control", "DeltaVOptionsControl",
                "Step3Control", "Step4Control", "StartAction", "StepFinal" }, steps.Select(s => s.GetType().Name));
            Assert.True(emptyPortKept);
            Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, wizard.Result);
            Assert.Contains("GalsaZa.WebDAV.Server", project.References.Names);
            // The chosen start action is stored as 2, with arguments that run OpenWebDAVFolder.wsf
            // on a localhost@8080 path, while the development server port is the 8081 entered.
            Assert.Equal(2, project.Property("WebApplication.DebugStartAction"));
            Assert.Contains("OpenWebDAVFolder.wsf\" \"\\\\localhost@8080\\DavWWWRoot\\DAV\\\"", (string)project.Property("WebApplication.StartCmdLineArguments"));
            Assert.Equal(8081, project.Property("WebApplication.DevelopmentServerPort"));
            string projectFile = File.ReadAllText(project.FullName);
            // The project file gets the engine as a HintPath and compiles DavHandler.cs under
            // WebDAVServerImpl. The file's namespace is WebApp followed by that folder name.
            Assert.Contains("<HintPath>" + Projects.Engine + "</HintPath>", projectFile);
            Assert.Contains(@"<Compile Include=""WebDAVServerImpl\DavHandler.cs"" />", projectFile);
            Assert.Contains("namespace WebApp.WebDAVServerImpl", File.ReadAllText(Path.Combine(Path.GetDirectoryName(project.FullName), "WebDAVServerImpl", "DavHandler.cs")));
            Assert.Contains("<AutoAssignPort>false</AutoAssignPort>", projectFile);
            Assert.Contains("Created ", FinalText(steps));
        }

        [Fact]
        public void GeneratorsOfEachVersionTakeTheProjectsWholeFrameworkVersion()
        {
            string folder = Projects.WebApplication("System.Web");
            string projectFile = Path.Combine(folder, "WebApp.csproj");
            // Rewriting v4.0 to v4.7.2 in the project file means every generator version must
            // report all three parts of the framework version.
            File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace("v4.0", "v4.7.2"));
            EnvDTE.Project project = new Ide("11.0").Open(folder).Project;

            Assert.Equal("4.7.2", new AddToExistingProjectGenerator(project, "licence-text").Params.TargetFramework);
            Assert.Equal("4.7.2", new GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator(project, "licence-text").Params.TargetFramework);
            Assert.Equal("4.7.2", new GalsaZa.WebDAV.Server.Wizard361443.Generator.AddToExistingProjectGenerator(project, "licence-text").Params.TargetFramework);
        }

        [Fact]
        public void GenerationIntoAWebSiteCopiesTheEngineIntoBinAndSetsTheStartPage()
        {
            Ide ide = new Ide("11.0");
            DiskProject site = ide.Open(Projects.WebSite(false));
            var generator = new AddToExistingProjectGenerator(site.Project, "licence-text");
            // ActiveDirectory storage must add the System.DirectoryServices.AccountManagement
            // reference. OpenWebDAVFolder and ACL are also turned on for this run.
            generator.Params.OpenWebDAVFolder = true;
            generator.Params.ACL = true;
            generator.Params.Storage = StorageType.ActiveDirectory;
            var log = new List<string>();
            Assert.True(Generate(final => generator.Generate(log.Add, final)));

            // A web site's FullName is its folder, so code goes under App_Code, the engine dll is
            // copied into bin, and the start action is 1 with DAV/ as the start page.
            string folder = site.FullName;
            Assert.Contains("namespace Garden.WebDAVServerImpl", File.ReadAllText(Path.Combine(folder, "App_Code", "WebDAVServerImpl", "DavHandler.cs")));
            Assert.Contains("type=\"Garden.WebDAVServerImpl.DavHandler\"", File.ReadAllText(Path.Combine(folder, "web.config")));
            Assert.True(File.Exists(Path.Combine(folder, "bin", "GalsaZa.WebDAV.Server.dll")));
            Assert.Contains("System.DirectoryServices.AccountManagement", site.References.Names);
            Assert.Equal(1, site.Property("StartAction"));
            Assert.Equal("DAV/", site.Property("StartPage"));
            Assert.Contains("Setting Web Site Start Action", log);
            // After generation, the same generator's static check reports the engine as present.
            Assert.True(AddToExistingProjectGenerator.IsWebDavAlreadyAdded(site.Project));
        }

        [Fact]
        public void FailedGenerationShowsItsErrorInTheFinalStepAndRollsBack()
        {
            DiskProject project = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
            string webConfig = Path.Combine(Path.GetDirectoryName(project.FullName), "Web.config");
            // A Web.config cut off inside system.web makes generation fail after it has begun
            // writing.
            File.WriteAllText(webConfig, "<configuration><system.web>");
            // Entry list taken before the run; after the rollback the folder must list the same
            // entries.
            string[] before = Directory.GetFileSystemEntries(Path.GetDirectoryName(project.FullName), "*", SearchOption.AllDirectories);
            WizardForm wizard = new WizardForm { ProjectFile = project.Project.GetFullPath(), Project = project.Project };
            wizard.Generator = new AddToExistingProjectGenerator(project.Project, "licence-text");
            Dialogs.Messages.Clear();

            // Walk gets no onStep here, so it only clicks Next until the final step ends the
            // wizard.
            List<Xstep> steps = Walk(wizard);

            Assert.Equal(EnvDTE.wizardResult.wizardResultFailure, wizard.Result);
            string final = FinalText(steps);
            Assert.Contains("Deleted ", final);
            // The final step shows the rollback's Deleted lines and the error banner, and exactly
            // one dialog carries the form's header.
            Assert.Contains("=============== ERROR ===============", final);
            Assert.Single(Dialogs.Messages, m => m.StartsWith(WizardForm.FormHeader));
            Assert.Equal(before, Directory.GetFileSystemEntries(Path.GetDirectoryName(project.FullName), "*", SearchOption.AllDirectories));
            // No engine reference is left on the project after the failure.
            Assert.DoesNotContain("GalsaZa.WebDAV.Server", project.References.Names);

            // A read-only project file whose flag the user keeps stops both versions before anything is written.
            Func<Func<EnvDTE.Project, StepFinal, bool>, bool> declined = generate =>
            {
                // Each run opens a new web application whose project file is marked read-only.
                DiskProject readOnly = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
                File.SetAttributes(readOnly.FullName, FileAttributes.ReadOnly);
                // The generator must return false and leave no WebDAVServerImpl folder behind.
                bool generated = Generate(view => generate(readOnly.Project, view));
                Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(readOnly.FullName), "WebDAVServerImpl")));
                return generated;
            };
            Assert.False(declined((p, view) => new AddToExistingProjectGenerator(p, "licence-text").Generate(s => { }, view)));
            Assert.False(declined((p, view) => new GalsaZa.WebDAV.Server.Wizard361443.Generator.AddToExistingProjectGenerator(p, "licence-text").Generate(s => { }, view)));
        }
    
        [Fact]
        public void NewProjectGeneratorsCreateTheSolutionOrWriteTheProjectIntoIt()
        {
            Ide ide = new Ide("11.0");
            string folder = Path.Combine(Projects.NewFolder(), "DavShop");
            // Passes the IDE, project name, project folder, solution name, framework version and
            // licence. With no solution open, Shop.sln is created in the parent of the project
            // folder.
            var generator = new NewProjectGenerator(ide.Dte, "DavShop", folder, "Shop", "4.0", "licence-text");
            Assert.True(Generate(final => generator.Generate(s => { }, final)));

            Assert.Equal(Path.Combine(Path.GetDirectoryName(folder), "Shop.sln"), ide.SolutionFullName);
            Assert.Equal(Path.Combine(folder, "DavShop.csproj"), ide.Projects.Single().FullName);
            string[] project = File.ReadAllLines(Path.Combine(folder, "DavShop.csproj"));
            // Positions are checked against the Microsoft.CSharp.targets import. VSToolsPath comes
            // two lines before it, the web application targets import comes right after it, and
            // Microsoft.Common.props follows the Project element.
            int csharpTargets = Array.FindIndex(project, l => l.Contains("Microsoft.CSharp.targets"));
            Assert.Contains("Microsoft.Common.props", project[Array.FindIndex(project, l => l.Contains("<Project ToolsVersion=\"4.0\"")) + 1]);
            Assert.Contains("<VSToolsPath", project[csharpTargets - 2]);
            Assert.Contains("$(VSToolsPath)\\WebApplications\\Microsoft.WebApplication.targets", project[csharpTargets + 1]);
            // The fixed v10.0 import stays in the file but carries a false condition, and the file
            // ends with the closing Project tag.
            Assert.Contains(project, l => l.Contains("v10.0\\WebApplications\\Microsoft.WebApplication.targets\" Condition=\"false\" />"));
            Assert.Equal("</Project>", project.Last());

            // An IDE with an attached solution and a web application already open. The 3.6.1443
            // generator, given its two extra flags, still writes Cal.sln beside the new folder.
            Ide attached = new Ide("12.0") { SolutionIsAttached = true };
            attached.Dte.Solution.Create(Projects.NewFolder(), "Open.sln");
            attached.Open(Projects.WebApplication("System.Web"));
            string listener = Path.Combine(Projects.NewFolder(), "DavCal");
            var calendar = new GalsaZa.WebDAV.Server.Wizard361443.Generator.NewProjectGenerator(attached.Dte, "DavCal", listener, "Cal", "4.5", "licence-text", false, true);
            Assert.True(calendar.Generate(s => { }, null));

            string solution = File.ReadAllText(attached.SolutionFullName);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(listener), "Cal.sln"), attached.SolutionFullName);
            // The solution must list DavCal under a fixed project type GUID with a relative path,
            // with either slash and an optional leading one.
            Assert.Matches("Project\\(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\"\\) = \"DavCal\", \"[/\\\\]?DavCal[/\\\\]DavCal.csproj\"", solution);
            Assert.Contains("GlobalSection(ProjectConfigurationPlatforms) = postSolution", solution);
            Assert.True(File.Exists(Path.Combine(listener, "CalendarFolder.cs")));
            // The IDE lists a single project, and that project has no debug start action set.
            Assert.Null(attached.Projects.Single().Property("WebApplication.DebugStartAction"));

            // Into an open solution whose first project has no web.config: the project added is the one set up.
            Ide open = new Ide("11.0");
            open.Dte.Solution.Create(Projects.NewFolder(), "Open.sln");
            string library = Projects.CSharp(null);
            // Deleting Web.config leaves the first project of the open solution without one.
            File.Delete(Path.Combine(library, "Web.config"));
            open.Open(library);
            var added = new NewProjectGenerator(open.Dte, "DavAdded", Path.Combine(Projects.NewFolder(), "DavAdded"), "Added", "4.0", "licence-text");
            Assert.True(Generate(final => added.Generate(s => { }, final)));
            var calendarAdded = new GalsaZa.WebDAV.Server.Wizard361443.Generator.NewProjectGenerator(open.Dte, "DavCal", Path.Combine(Projects.NewFolder(), "DavCal"), "Cal", "4.5", "licence-text", false, true);
            Assert.True(calendarAdded.Generate(s => { }, null));
            // Only the last project in the list, the one added, gets start action 1; the first
            // project keeps none.
            Assert.Equal(1, open.Projects.Last().Property("WebApplication.DebugStartAction"));
            Assert.Null(open.Projects.First().Property("WebApplication.DebugStartAction"));
        }

        [Fact]
        public void StepsKeepTheUserOnInvalidInput()
        {
            DiskProject project = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
            ProcessingParams p = new ProcessingParams();
            string used = Projects.NewFolder();
            File.WriteAllText(Path.Combine(used, "kept.txt"), "");
            var results = new List<bool>();
            Dialogs.Messages.Clear();
            Projects.OnUiThread(() =>
            {
                // Types into the step's first text box and returns whether SetSettings accepted
                // the value. Each of the six refusals below leaves one message.
                Func<Xstep, string, bool> enter = (step, text) =>
                {
                    step.Controls.OfType<TextBox>().First().Text = text;
                    return step.SetSettings();
                };
                var folder = new StepAspNetControl(p, project.Project, new Uri("http://help.example/"));
                results.Add(enter(folder, ""));
                results.Add(enter(folder, "a/b"));
                results.Add(enter(folder, "files"));
                // The storage step refuses a relative path and a folder that already holds a file.
                // With file-and-folder storage chosen, a new subfolder is accepted and stored as
                // RepositoryPath.
                var storage = new Step1Control(p, Path.GetDirectoryName(project.FullName), new Uri("http://help.example/"));
                results.Add(enter(storage, "relative\\folder"));
                results.Add(enter(storage, used));
                storage.Controls.OfType<RadioButton>().Single(rb => (StorageType)rb.Tag == StorageType.FileAndFolder).Checked = true;
                results.Add(enter(storage, Path.Combine(used, "new")));
                var listener = new GalsaZa.WebDAV.Server.Wizard361443.Forms.Views.StepListenerControl(p, new Uri("http://help.example/"));
                // The listener step refuses 70000, which is above 65535. It also refuses the port
                // of a listener started on port 0, which the system binds to a free port that
                // stays busy until Stop.
                results.Add(enter(listener, "70000"));
                var busy = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                busy.Start();
                results.Add(enter(listener, ((System.Net.IPEndPoint)busy.LocalEndpoint).Port.ToString()));
                busy.Stop();
            });

            Assert.Equal(new[] { false, false, true, false, false, true, false, false }, results);
            Assert.Equal(6, Dialogs.Messages.Count);
            Assert.Equal("/files/", p.DavUrlPrefix);
            Assert.Equal("http://localhost:8080/files/", p.DavLocation);
            Assert.Equal(StorageType.FileAndFolder, p.Storage);
            Assert.Equal(Path.Combine(used, "new"), p.RepositoryPath);
        }

        [Fact]
        public void DigestConfirmedLetsEveryMembershipProviderRetrievePasswordsAndKeepsEncryptedOnes()
        {
            var help = new Uri("http://help.example/");
            var versions = new Func<ProcessingParams, Xstep>[] { p => new Step4Control(p, help), p => new GalsaZa.WebDAV.Server.Wizard361443.Forms.Step4Control(p, help) };
            foreach (Func<ProcessingParams, Xstep> version in versions)
            {
                string folder = Projects.NewFolder(), webConfig = Path.Combine(folder, "web.config");
                File.WriteAllText(webConfig, "<configuration><system.web><membership><providers><add name=\"hashed\" passwordFormat=\"Hashed\" />" +
                    "<add name=\"encrypted\" passwordFormat=\"Encrypted\" enablePasswordRetrieval=\"true\" requiresQuestionAndAnswer=\"false\" />" +
                    "</providers></membership></system.web></configuration>");
                // OK answers the confirmation that choosing Digest brings up. It is reset in
                // finally so other tests get no preset answer.
                Dialogs.MessageAnswer = DialogResult.OK;
                try
                {
                    Projects.OnUiThread(() =>
                    {
                        Xstep step = version(new ProcessingParams { ProjectRootFolder = folder });
                        Find<RadioButton>(step, "rbDigest").Checked = true;
                        Assert.True(step.SetSettings());
                    });
                }
                finally
                {
                    Dialogs.MessageAnswer = DialogResult.None;
                }

                // After confirmation the hashed provider becomes Clear and the encrypted one keeps
                // its format. Both now allow password retrieval.
                XElement[] providers = XDocument.Load(webConfig).Descendants("add").ToArray();
                Assert.Equal(new[] { "Clear", "Encrypted" }, providers.Select(a => (string)a.Attribute("passwordFormat")));
                Assert.All(providers, a => Assert.Equal("true", (string)a.Attribute("enablePasswordRetrieval")));
            }
        }

        [Fact]
        public void NewerWizardMakesAListenerProgramThatServesOnThePortOfItsStepAndOffersFormsAuthenticationInAWebApplication()
        {
            // A listener on port 0 gets a free port from the system. Stopping it at once leaves
            // that port for the generated server.
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            string port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            string folder = Path.Combine(Projects.NewFolder(), "DavLis");
            var listener = new GalsaZa.WebDAV.Server.Wizard361443.Forms.WizardForm { ProjectFile = Path.Combine(folder, "DavLis.csproj") };
            listener.Generator = new GalsaZa.WebDAV.Server.Wizard361443.Generator.NewProjectGenerator(new Ide("11.0").Dte, "DavLis", folder, "DavLis", "4.5", "licence-text", true, false);

            List<Xstep> steps = Walk(listener, step =>
            {
                // The listener step's only text box takes the free port.
                if (step is GalsaZa.WebDAV.Server.Wizard361443.Forms.Views.StepListenerControl)
                    step.Controls.OfType<TextBox>().Single().Text = port;
                return true;
            });

            // The listener step comes first, and the first step's label reads General.
            Assert.IsType<GalsaZa.WebDAV.Server.Wizard361443.Forms.Views.StepListenerControl>(steps[0]);
            Assert.Equal("General", Find<Label>(listener, "lblStepAspNet").Text);
            Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, listener.Result);
            Assert.Contains("key=\"WebDAVServer.DavLocation\" value=\"http://localhost:" + port + "/\"", File.ReadAllText(Path.Combine(folder, "App.config")));

            // Built as its project file says, with Mono's compiler, then started and asked as a WebDAV client would.
            XDocument project = XDocument.Load(Path.Combine(folder, "DavLis.csproj"));
            // Returns the project file's elements with this local name, whatever XML namespace
            // they are in.
            Func<string, IEnumerable<XElement>> items = type => project.Descendants().Where(e => e.Name.LocalName == type);
            string exe = Path.Combine(folder, "bin", "DavLis.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            // Builds the mcs arguments from the project. The output type, lowercased, becomes the
            // target. Each reference uses its single child's value, or its Include name when it
            // has no child. Each compiled file is joined to the folder.
            string arguments = "-target:" + items("OutputType").Single().Value.ToLower() + " -out:\"" + exe + "\"" +
                string.Concat(items("Reference").Select(r => " -r:\"" + (r.Elements().SingleOrDefault()?.Value ?? r.Attribute("Include").Value) + "\"")) +
                string.Concat(items("Compile").Select(c => " \"" + Path.Combine(folder, c.Attribute("Include").Value) + "\""));
            using (System.Diagnostics.Process compiler = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mcs", arguments) { UseShellExecute = false }))
            {
                compiler.WaitForExit();
                Assert.Equal(0, compiler.ExitCode);
            }
            // The program reads its settings from App.config copied beside the exe under the exe's
            // name.
            File.Copy(Path.Combine(folder, "App.config"), exe + ".config");
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (System.Diagnostics.Process server = System.Diagnostics.Process.Start(start))
            using (var client = new System.Net.WebClient())
            {
                try
                {
                    // The first output line announces the server, which must be listening before
                    // the PUT and GET. The process is killed in finally if it is still running.
                    Assert.StartsWith("Serving WebDAV at", server.StandardOutput.ReadLine());
                    client.UploadString("http://localhost:" + port + "/note.txt", "PUT", "stored by the listener");
                    Assert.Equal("stored by the listener", client.DownloadString("http://localhost:" + port + "/note.txt"));
                }
                finally
                {
                    if (!server.HasExited)
                        server.Kill();
                }
            }
            // The file put over HTTP must land in the repository folder the wizard chose.
            Assert.Equal("stored by the listener", File.ReadAllText(Path.Combine(listener.ProcessingParams.RepositoryPath, "note.txt")));

            DiskProject application = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
            var existing = new GalsaZa.WebDAV.Server.Wizard361443.Generator.AddToExistingProjectGenerator(application.Project, "licence-text");
            var texts = new Dictionary<string, string>();
            // Reads the private rbTexts field of a 3.6.1443 Step4Control built for an existing web
            // application, to check that Basic and Digest are both offered with Forms.
            Projects.OnUiThread(() => texts = (Dictionary<string, string>)typeof(GalsaZa.WebDAV.Server.Wizard361443.Forms.Step4Control)
                .GetField("rbTexts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(new GalsaZa.WebDAV.Server.Wizard361443.Forms.Step4Control(existing.Params, new Uri("http://help.example/"))));
            Assert.StartsWith("Forms + Basic.", texts["rbBasic"]);
            Assert.StartsWith("Forms + Digest.", texts["rbDigest"]);
        }

        [Fact]
        public void OlderWizardFormsWalkTheirStepsAndGenerate()
        {
            DiskProject site = new Ide("11.0").Open(Projects.WebSite(false));
            var older = new GalsaZa.WebDAV.Server.Wizard305200.Forms.WizardForm { ProjectFile = site.Project.GetFullPath(), Project = site.Project };
            older.Generator = new GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator(site.Project, "licence-text");

            // The older wizard's steps end at StartAction, with no final step.
            Assert.Equal(new[] { "StepAspNetControl", "Step1Control", "Step2Control", "DeltaVOptionsControl", "Step3Control", "Step4Control", "StartAction" },
                Walk(older).Select(s => s.GetType().Name));
            Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, older.Result);
            Assert.True(File.Exists(Path.Combine(site.FullName, "bin", "GalsaZa.WebDAV.Server.dll")));
            Assert.Contains("namespace Garden.WebDAVServerImpl", File.ReadAllText(Path.Combine(site.FullName, "App_Code", "WebDAVServerImpl", "DavHandler.cs")));

            DiskProject application = new Ide("11.0").Open(Projects.WebApplication("System.Web"));
            var newer = new GalsaZa.WebDAV.Server.Wizard361443.Forms.WizardForm { ProjectFile = application.Project.GetFullPath(), Project = application.Project };
            newer.Generator = new GalsaZa.WebDAV.Server.Wizard361443.Generator.AddToExistingProjectGenerator(application.Project, "licence-text");

            // The newer wizard ends with StepFinal followed by TweetControl.
            List<Xstep> steps = Walk(newer);
            Assert.Equal(new[] { "StepFinal", "TweetControl" }, steps.Skip(steps.Count - 2).Select(s => s.GetType().Name));
            Assert.Equal(EnvDTE.wizardResult.wizardResultSuccess, newer.Result);
            Assert.Contains("GalsaZa.WebDAV.Server", application.References.Names);
        }
    }
}
