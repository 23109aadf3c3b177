/*
 * Builds a new WebDAV sample project from the wizard's choices and attaches it to the Visual
 * Studio solution. The constructor fills Params. Generate then runs the template processor,
 * creates a solution when none is open, patches the generated .csproj and adds it. If adding
 * through automation fails, the project entry is written into the .sln text instead. Both rewrite
 * helpers rename their target to a "copy" file, stream it line by line into a new file under the
 * original name, and delete the copy afterwards. Generate reads the Params set here, so it must
 * run after construction.
 */
using System;
using System.Text;
using System.IO;
using EnvDTE;
using GalsaZa.WebDAV.Server.Wizard361443.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;

namespace GalsaZa.WebDAV.Server.Wizard361443.Generator
{
    /// <summary>
    /// Generates a standalone project, creates or reuses a solution, and adds the project to it.
    /// </summary>
    public class NewProjectGenerator : GeneratorBase
    {
        private readonly DTE dte;
        /// <summary>
        /// Empty or null means the solution lives in the project folder under a name derived from
        /// the project name; otherwise it goes one folder higher as solutionName.sln.
        /// </summary>
        private readonly string solutionName;
        StepFinal v;

        public NewProjectGenerator(DTE dte, string projectName, string projectPath, string solutionName, string targetFramework, string license, bool isListener, bool isCalDav)
        {
            this.solutionName = solutionName;
            this.dte = dte;
            // Without isListener, Hosting keeps whatever value Params already holds, unless
            // isCalDav sets it below.
            if (isListener)
                Params.Hosting = HostingEnvironment.Standedalone_started_from_own_exe;
            Params.ProjectName = projectName;
            Params.OutputDir = projectPath;
            Params.License = license;
            Params.PathToGalsaZaWebDavDll = Config.PathToGalsaZaWebDavDll;
            Params.ProjectRootFolder = projectPath;
            Params.AuthStorage = AuthenticationStorage.FileAndFolder;
            Params.SampleModelPath = Config.SampleModelPath;
            Params.LogPath = Path.Combine(projectPath, "App_Data\\WebDav\\Logs");
            Params.GenerateStorage = true;
            Params.TargetFramework = targetFramework;
            Params.VisualStudioVersion = ((_DTE)dte).Version;
            // Visual Studio 2010 gets the SQL Express user-instance string; later versions get
            // LocalDB.
            Params.SqlConnectionString = Params.IsVisualStudio2010 ?
                @"data source=.\SQLEXPRESS;Integrated Security=SSPI;AttachDBFilename=|DataDirectory|\WebDav\DB\webdav.mdf;User Instance=true"
                :
                @"Server=(localdb)\v11.0;Integrated Security=SSPI;AttachDbFileName=|DataDirectory|\WebDav\DB\WebDav.mdf";
            if (isListener)
            {
                // A listener has no ASP.NET DataDirectory, so the database path is made absolute
                // under App_Data in the project root.
                Params.SqlConnectionString = Params.SqlConnectionString.Replace("\\WebDav\\", "\\App_Data\\WebDav\\");
                // This runs after the App_Data insert. For root "C:\P" the database path ends up
                // as "C:\P\App_Data\WebDav\DB\WebDav.mdf".
                Params.SqlConnectionString = Params.SqlConnectionString.Replace("|DataDirectory|", Params.ProjectRootFolder);
            }
            // CalDAV overrides the listener hosting and uses the web server with Windows
            // authentication.
            if (isCalDav)
            {
                Params.CalDav = true;
                Params.CardDav = true;
                Params.ACL = true;
                Params.Class2 = false;
                Params.MicrosoftExtensions = false;
                Params.Hosting = HostingEnvironment.WebServer_IIS_or_ASPdotNetDevelopmentServer;
                Params.Storage = StorageType.FileAndFolder;
                Params.AuthenticationType = AuthenticationType.Windows;
                // OutputDir equals projectPath here, so the repository sits under the project's
                // App_Data.
                Params.RepositoryPath = Path.Combine(Params.OutputDir, "App_Data\\WebDav\\Repository");
                Params.PopulateWithSampleData = false;
                Params.AddCustomGetHandler = true;
            }
        }

        /// <summary>
        /// v is assigned only when Generate receives a view, and only then are these handlers
        /// subscribed.
        /// </summary>
        void RollBackStep(string message)
        {
            v.Invoke(v.ForwardDelegate, "-" + message);
        }

        void StepForward(string message)
        {
            v.Invoke(v.ForwardDelegate, message);
        }

        /// <summary>
        /// Returns true on success. A template failure is rethrown after rollback, while a
        /// COMException from AddFromFile is handled by the .sln text fallback.
        /// </summary>
        public override bool Generate(Action<string> logMessage, object view)
        {
            TemplateProcessor pr = new TemplateProcessor();

            // With no view, generation runs without progress messages.
            if (view != null)
            {
                // The subscriptions below send each processor message to both the log callback and
                // the view.
                v = view as StepFinal;

                pr.OnMessage += logMessage;
                pr.OnMessage += new Action<string>(StepForward);
                pr.OnRollback += new Action<string>(RollBackStep);
            }

            try
            {
                pr.ProcessTemplate(Params);
            }
            catch
            {
                pr.RollBack();
                throw;
            }

            // The name is computed once, so creating the solution and the fallback save use the
            // same file name.
            string solutionFileName = GetSolutionFileName(solutionName, Params.ProjectName);
            // A solution is created only when no project is open; otherwise the project joins the
            // current solution.
            if (dte != null)
                if (dte.Solution.Projects.Count < 1)
                {
                    // For OutputDir "C:\Work\Demo" and solution name "Sol", this creates "Sol.sln"
                    // in "C:\Work". With no name, the solution goes in "C:\Work\Demo".
                    dte.Solution.Create(oneFolderHigher(Params.OutputDir, solutionName),
                                                                            solutionFileName);
                }

            // ProjectRootFolder equals OutputDir from the constructor, so this is the .csproj the
            // templates just wrote.
            string projectFile = Path.Combine(Params.ProjectRootFolder, Params.ProjectName + ".csproj");
            // Rewrites the .csproj before it is loaded, so Visual Studio reads the patched file.
            ConvertProjectTo2012(projectFile, Params);
            if (dte != null)
            {
                Project proj = null;
                try
                {
                    // Passing false adds the project to the open solution instead of replacing it.
                    proj = dte.Solution.AddFromFile(projectFile, false);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // If AddFromFile fails, the solution is saved and the project entry is written
                    // into the .sln text by hand.
                    string path = Path.Combine(oneFolderHigher(Params.OutputDir, solutionName),
                                               solutionFileName);
                    dte.Solution.SaveAs(path);
                    AddNewProject(path, projectFile, Params.ProjectName);
                }
                // A project written into the .sln text by hand is not loaded, so it is left as it is.
                if (proj != null && Params.Hosting == HostingEnvironment.WebServer_IIS_or_ASPdotNetDevelopmentServer)
                {
                    // 1 makes debugging start at a URL; Web.config is then opened in the editor.
                    proj.Properties.Item("WebApplication.DebugStartAction").Value = 1;//prjWebApplicationDebugStartActionURL
                    ProjectItem webConfig = proj.ProjectItems.Item("Web.config");
                    webConfig.Open(Constants.vsViewKindPrimary);
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts the VSToolsPath property group before the C# targets import. Disables the v10.0
        /// web application targets import. Stops after the closing Project tag.
        /// </summary>
        private static void ConvertProjectTo2012(string projectFile, ProcessingParams param)
        {
            // The name is appended directly, so "Demo.csproj" becomes "Demo.csprojcopy".
            string tempFile = projectFile + "copy";
            // The original is moved aside first and deleted only after the rewrite, so a failure
            // leaves it as the "copy" file.
            File.Move(projectFile, tempFile);
            using (StreamReader reader = new StreamReader(tempFile))
            using (StreamWriter writer = new StreamWriter(projectFile, false, Encoding.UTF8))
            {
                // Peek returns -1 at the end of the stream, which ends the loop.
                while (reader.Peek() >= 0)
                {
                    string f = reader.ReadLine();
                    // The property group is written before the import line itself, so VSToolsPath
                    // is already defined when MSBuild reaches the import.
                    if (f.Contains("<Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />"))
                    {
                        writer.WriteLine(propertyGroup);
                    }
                    if (f.Contains("v10.0\\WebApplications\\Microsoft.WebApplication.targets"))
                    {
                        // Condition="false" keeps the import element in place, but MSBuild skips
                        // it.
                        f = f.Replace(".targets\" />", ".targets\" Condition=\"false\" />");
                    }
                    if (f.Contains("</Project>"))
                    {
                        // Write instead of WriteLine leaves no trailing newline, and any lines
                        // after the closing tag are dropped.
                        writer.Write(f);
                        break;
                    }
                    writer.WriteLine(f);
                }
            }
            File.Delete(tempFile);
        }

        /// <summary>
        /// Inserts the Project block and the configuration sections right before the "Global" line.
        /// That line must match exactly, with no indentation.
        /// </summary>
        private static void AddNewProject(string solutionFile, string projectFile, string projName)
        {
            // Same move-aside pattern as the project rewrite: the .sln becomes "Sol.slncopy" until
            // the rewrite finishes.
            string tempFile = solutionFile + "copy";
            File.Move(solutionFile, tempFile);
            // The new project instance GUID is uppercase, matching .sln style.
            string id = Guid.NewGuid().ToString().ToUpper();
            using (StreamReader reader = new StreamReader(tempFile))
            using (StreamWriter writer = new StreamWriter(solutionFile, false, Encoding.UTF8))
            {
                while (reader.Peek() >= 0)
                {
                    string f = reader.ReadLine();
                    // With an exact match, the project block lands before "Global" and the
                    // configuration sections come right after it, inside the Global block.
                    if (f.Equals("Global"))
                    {
                        // PROJECT-GUID is the type GUID read from the .csproj, while PUT-GUID-HERE
                        // is the new instance id. Using that id in both templates makes the
                        // configuration lines refer to this project.
                        string part = projPart.Replace("[PROJECT-GUID]", DetectProjGuid(projectFile));
                        part = part.Replace("[PROJ-NAME]", projName);
                        // The .sln stores the project path relative to the solution folder.
                        part = part.Replace("[PROJ-PATH]", GetShortPath(solutionFile, projectFile));
                        writer.WriteLine(part.Replace("[PUT-GUID-HERE]", id));
                        f = f + Environment.NewLine + globalSectionPart.Replace("[PUT-GUID-HERE]", id);
                    }
                    writer.WriteLine(f);
                }
            }
            File.Delete(tempFile);
        }

        /// <summary>
        /// For solution "C:\Work\Sol.sln" and project "C:\Work\Demo\Demo.csproj", the folder text
        /// is removed and the leading backslash trimmed, giving "Demo\Demo.csproj".
        /// </summary>
        private static string GetShortPath(string solutionFile, string projectFile)
        {
            string tmp = Path.GetDirectoryName(solutionFile);
            projectFile = projectFile.Replace(tmp, "");
            return projectFile.TrimStart('\\');
        }

        /// <summary>
        /// Takes the last GUID in ProjectTypeGuids, which is the language type. For example
        /// "{A};{FAE04EC0-...}" gives "FAE04EC0-...". Returns null if there is none.
        /// </summary>
        private static string DetectProjGuid(string projectFile)
        {
            using (StreamReader reader = new StreamReader(projectFile))
            {
                while (reader.Peek() >= 0)
                {
                    string f = reader.ReadLine();
                    if (f.Contains("}</ProjectTypeGuids>"))
                    {
                        // The last pair of braces on the line encloses the last GUID; Substring
                        // takes the text between them.
                        int left = f.LastIndexOf("{");
                        int right = f.LastIndexOf("}");
                        return f.Substring(left + 1, right - left - 1).ToUpper();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With a solution name, the solution folder is the parent of the project folder; for
        /// example, "C:\Work\Demo" gives "C:\Work".
        /// </summary>
        private string oneFolderHigher(string folder, string solutName)
        {
            if (!string.IsNullOrEmpty(solutName))
            {
                return Path.GetDirectoryName(folder);
            }
            else
            {
                return folder;
            }
        }

        /// <summary>
        /// Trailing digits of the project name are reused. For example, "Demo12" gives
        /// "WebDavSolution12.sln" and "Demo" gives "WebDavSolution.sln". For an all-digit name like
        /// "123", the loop ends at -1 and the whole name is used.
        /// </summary>
        private string GetSolutionFileName(string solutName, string projectName)
        {
            if (!string.IsNullOrEmpty(solutName))
            {
                return solutName + ".sln";
            }
            else if (Char.IsDigit(projectName[projectName.Length - 1]))
            {
                int i = projectName.Length - 1;
                for (; i >= 0; i--)
                {
                    if (!Char.IsDigit(projectName[i]))
                    {
                        break;
                    }
                }
                return "WebDavSolution" + projectName.Substring(i + 1) + ".sln";
            }
            else
            {
                return "WebDavSolution" + ".sln";
            }
        }

        //Solution templates.
        private const string globalSectionPart = @"    GlobalSection(SolutionConfigurationPlatforms) = preSolution
		Debug|Any CPU = Debug|Any CPU
		Release|Any CPU = Release|Any CPU
	EndGlobalSection
	GlobalSection(ProjectConfigurationPlatforms) = postSolution
		{[PUT-GUID-HERE]}.Debug|Any CPU.ActiveCfg = Debug|Any CPU
		{[PUT-GUID-HERE]}.Debug|Any CPU.Build.0 = Debug|Any CPU
		{[PUT-GUID-HERE]}.Release|Any CPU.ActiveCfg = Release|Any CPU
		{[PUT-GUID-HERE]}.Release|Any CPU.Build.0 = Release|Any CPU
	EndGlobalSection";

        /// <summary>
        /// The template supplies the outer braces, so the GUIDs substituted into it are bare.
        /// </summary>
        private static string projPart =
            @"Project(""{[PROJECT-GUID]}"") = ""[PROJ-NAME]"", ""[PROJ-PATH]"", ""{[PUT-GUID-HERE]}""
EndProject";

        /// <summary>
        /// VisualStudioVersion falls back to 10.0 only when it is not already set, and VSToolsPath
        /// is built from that version.
        /// </summary>
        private const string propertyGroup = @"  <PropertyGroup>
    <VisualStudioVersion Condition=""'$(VisualStudioVersion)' == ''"">10.0</VisualStudioVersion>
    <VSToolsPath Condition=""'$(VSToolsPath)' == ''"">$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)</VSToolsPath>
  </PropertyGroup>";
    }
}
