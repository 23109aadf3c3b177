/*
 * Runs the sample generator's TemplateProcessor on folders made by Projects and checks the files
 * it writes. The tests cover a new project with its project file and web.config, an existing
 * web.config merged with server entries, output that follows the chosen options, and rollback
 * after a failure. ForExistingProject gives the shared settings, and each test changes some of
 * them before calling ProcessTemplate. Progress and rollback notes arrive through the OnMessage
 * and OnRollback events and are collected into lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaZa.WebDav.Server.SampleGenerator;
using Xunit;

namespace Backend.Tests
{
    public class TemplateProcessorTests
    {
        /// <summary>
        /// Settings for generating into an existing project. Code goes to a WebDAVServerImpl
        /// subfolder, logs go under App_Data, no project files are written and storage code is
        /// generated.
        /// </summary>
        private static ProcessingParams ForExistingProject(string folder)
        {
            return new ProcessingParams
            {
                ProjectName = "WebApp.WebDAVServerImpl",
                ProjectRootFolder = folder,
                OutputDir = Path.Combine(folder, "WebDAVServerImpl"),
                LogPath = Path.Combine(folder, "App_Data", "WebDav", "Logs"),
                SampleModelPath = Projects.SampleModel,
                PathToGalsaZaWebDavDll = "/opt/engine/GalsaZa.WebDAV.Server.dll",
                License = "licence-text",
                DontGenerateProjectFiles = true,
                GenerateStorage = true,
                DualModeAuthentication = true,
                WebConfigAuthMode = "Forms",
                AuthenticationType = AuthenticationType.Basic,
            };
        }

        /// <summary>
        /// Lists every file and folder below the folder, appending each file's text after a colon,
        /// then sorts the list. Two snapshots are equal only when names and contents both match.
        /// </summary>
        private static string[] Snapshot(string folder)
        {
            return Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories)
                .Select(f => f + (File.Exists(f) ? ":" + File.ReadAllText(f) : "")).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void NewProjectGetsProjectFileAndWebConfigWithPlaceholdersFilled()
        {
            // The Shop folder is not created here; the processor must create it and write into it.
            string folder = Path.Combine(Projects.NewFolder(), "Shop");
            ProcessingParams p = ForExistingProject(folder);
            p.ProjectName = "Shop";
            p.OutputDir = folder;
            // Turning project generation back on, with an IDE version set, makes the processor
            // write Shop.csproj beside the code.
            p.DontGenerateProjectFiles = false;
            p.VisualStudioVersion = "11.0";
            var messages = new List<string>();
            TemplateProcessor processor = new TemplateProcessor();
            // Collects every progress message so the test can find the one that reports
            // StorageRoot.cs.
            processor.OnMessage += messages.Add;

            processor.ProcessTemplate(p);

            string[] project = File.ReadAllLines(Path.Combine(folder, "Shop.csproj"));
            Assert.Contains(project, l => l.Contains("<Project ToolsVersion=\"4.0\""));
            Assert.Contains(project, l => l.Trim().EndsWith("}</ProjectTypeGuids>"));
            Assert.Contains(project, l => l.Contains(@"<Import Project=""$(MSBuildToolsPath)\Microsoft.CSharp.targets"" />"));
            Assert.Contains(project, l => l.Contains(@"v10.0\WebApplications\Microsoft.WebApplication.targets"" />"));
            Assert.Contains(project, l => l.Contains("<Compile Include=\"DavHandler.cs\" />"));
            Assert.Contains(project, l => l.Contains("<HintPath>/opt/engine/GalsaZa.WebDAV.Server.dll</HintPath>"));
            string webConfig = File.ReadAllText(Path.Combine(folder, "web.config"));
            Assert.Contains("targetFramework=\"4.0\"", webConfig);
            Assert.Contains("path=\"DAV/*\" verb=\"*\" type=\"Shop.DavHandler\"", webConfig);
            Assert.Contains("key=\"WebDAVServer.License\" value=\"licence-text\"", webConfig);
            Assert.True(Directory.Exists(p.LogPath));
            // No generated file may still hold a token of capitals and hyphens in square brackets,
            // which would mean a template value was left unfilled.
            foreach (string file in processor.FilesGenerated.Values)
                Assert.DoesNotMatch(@"\[[A-Z-]+\]", File.ReadAllText(file));
            Assert.Contains(Path.Combine(folder, "Shop.csproj"), processor.FilesGenerated.Values);
            Assert.Contains(messages, m => m.StartsWith("Created ") && m.EndsWith("StorageRoot.cs"));
        }

        [Fact]
        public void ExistingWebConfigKeepsItsContentAndGetsTheServerEntries()
        {
            string folder = Projects.WebApplication("System.Web");
            // This existing Web.config has an app setting and Forms authentication, and both must
            // survive the merge.
            File.WriteAllText(Path.Combine(folder, "Web.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"Theme\" value=\"Blue\" /></appSettings>" +
                "<system.web><authentication mode=\"Forms\" /></system.web></configuration>");
            ProcessingParams p = ForExistingProject(folder);
            // Routing config and SQL Server storage add the routing module and the connection
            // string to the merged file.
            p.AddRoutingConfig = true;
            p.AuthStorage = AuthenticationStorage.SQLServer;
            p.SqlConnectionString = "data source=.;Integrated Security=SSPI";
            TemplateProcessor processor = new TemplateProcessor();

            processor.ProcessTemplate(p);

            string webConfig = File.ReadAllText(Path.Combine(folder, "Web.config"));
            Assert.Contains("<add key=\"Theme\" value=\"Blue\" />", webConfig);
            Assert.Contains("<authentication mode=\"Forms\" />", webConfig);
            Assert.Contains("name=\"WebDAVHandler\" path=\"DAV/*\"", webConfig);
            Assert.Contains("<deny users=\"?\" />", webConfig);
            Assert.Contains("connectionString=\"data source=.;Integrated Security=SSPI\"", webConfig);
            Assert.Contains("UrlRoutingModule-4.0", webConfig);
            Assert.Contains("key=\"WebDAVServer.LogPath\"", webConfig);
            // DontGenerateProjectFiles is still true from ForExistingProject, so no project file
            // appears, while the code still goes to OutputDir.
            Assert.False(File.Exists(Path.Combine(folder, p.ProjectName + ".csproj")));
            Assert.True(File.Exists(Path.Combine(p.OutputDir, "StorageRoot.cs")));
        }

        [Fact]
        public void OptionsChangeTheOutput()
        {
            string folder = Projects.WebApplication("System.Web");
            ProcessingParams p = ForExistingProject(folder);
            // Each option changes one visible output: Windows mode in Web.config, Class2 and
            // AutoVersionMode as app settings, Active Directory storage code, and a calendar class
            // without an address book class. A readme is also written in the repository folder.
            p.DualModeAuthentication = false;
            p.AuthenticationType = AuthenticationType.Windows;
            p.Storage = StorageType.ActiveDirectory;
            p.CalDav = true;
            p.Class2 = false;
            p.AutoVersionMode = AutoVersionMode.UpdateCheckin;
            p.RepositoryPath = Path.Combine(folder, "Repository");

            new TemplateProcessor().ProcessTemplate(p);

            string webConfig = File.ReadAllText(Path.Combine(folder, "Web.config"));
            Assert.Contains("<authentication mode=\"Windows\" />", webConfig);
            Assert.Contains("key=\"WebDAVServer.Class2\" value=\"False\"", webConfig);
            Assert.Contains("key=\"WebDAVServer.AutoVersionMode\" value=\"UpdateCheckin\"", webConfig);
            Assert.Contains("ActiveDirectory storage", File.ReadAllText(Path.Combine(p.OutputDir, "StorageRoot.cs")));
            Assert.True(File.Exists(Path.Combine(p.OutputDir, "CalendarFolder.cs")));
            Assert.False(File.Exists(Path.Combine(p.OutputDir, "AddressbookFolder.cs")));
            Assert.True(File.Exists(Path.Combine(p.RepositoryPath, "Readme.txt")));
        }

        [Fact]
        public void RollBackAfterAFailedGenerationLeavesTheFolderAsItWas()
        {
            string folder = Projects.WebApplication("System.Web");
            // A Web.config cut off inside system.web makes processing throw an XmlException after
            // DavHandler.cs has already been written.
            File.WriteAllText(Path.Combine(folder, "Web.config"), "<configuration><system.web>");
            // The snapshot holds the broken Web.config text, which must come back unchanged after
            // the rollback.
            string[] before = Snapshot(folder);
            TemplateProcessor processor = new TemplateProcessor();
            var rolledBack = new List<string>();
            processor.OnRollback += rolledBack.Add;

            Assert.ThrowsAny<System.Xml.XmlException>(() => processor.ProcessTemplate(ForExistingProject(folder)));
            // RollBack is a separate call after the exception. It deletes created files and
            // restores changed ones, reporting each through OnRollback.
            processor.RollBack();

            Assert.Equal(before, Snapshot(folder));
            Assert.Contains(rolledBack, m => m.StartsWith("Deleted ") && m.EndsWith("DavHandler.cs"));
            Assert.Contains(rolledBack, m => m.StartsWith("Restored "));
        }
    }
}
