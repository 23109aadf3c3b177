/*
 * Adds generated WebDAV server code to a Visual Studio project open in the IDE, handling web site
 * projects and C# projects through EnvDTE. The constructor fills the inherited Params from the
 * project's paths, Web.config, target framework and Visual Studio version. Generate asks the user
 * once before making Web.config and the project file writable, then runs TemplateProcessor on
 * Params. Only if that succeeds does it add references and generated files, set the debug start
 * action and save the project. Processor messages go both to the caller's log and, through
 * StepForward and RollBackStep, to the StepFinal view stored in v.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnvDTE;
using System.Xml;
using GalsaZa.WebDAV.Server.Wizard361443.Forms;
using System.Windows.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;

namespace GalsaZa.WebDAV.Server.Wizard361443.Generator
{
    public class AddToExistingProjectGenerator : GeneratorBase
    {
        private const string WebSiteProjectKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
        private const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";

        readonly Project project;
        StepFinal v;

        /// <summary>
        /// A web site counts as set up when the server DLL's file is in its bin folder. A C#
        /// project counts when it has a reference named after that file without its extension, for
        /// example GalsaZa.WebDAV.Server. Any other project kind returns false.
        /// </summary>
        public static bool IsWebDavAlreadyAdded(Project project)
        {
            if (project.Kind == WebSiteProjectKind)
            {
                //If we reference dll, we always copy them into bin.
                string binFolder = Path.Combine(project.GetFullPath(), "bin");
                if (File.Exists(Path.Combine(binFolder, Path.GetFileName(Config.PathToGalsaZaWebDavDll))))
                {
                    return true;
                }
            }

            if (project.Kind == CSharpProjectKind)
            {
                VSLangProj.VSProject apProject = ((VSLangProj.VSProject)project.Object);
                foreach (VSLangProj.Reference r in apProject.References)
                {
                    if (r.Name == Path.GetFileNameWithoutExtension(Config.PathToGalsaZaWebDavDll))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public AddToExistingProjectGenerator(EnvDTE.Project project, string license)
        {
            this.project = project;
            Params.WebConfigAuthMode = ReadAuthModeFromWebConfig(Path.GetDirectoryName(project.GetFullPath()));
            Params.DontGenerateProjectFiles = true;
            // For a C# project GetFullPath is the project file, while for a web site it is the
            // site folder, as the bin and App_Code paths also assume. Examples:
            // "C:\Web\Shop.csproj" gives "Shop.WebDAVServerImpl", and "C:\Sites\Shop\" is trimmed
            // to "C:\Sites\Shop", which also gives "Shop.WebDAVServerImpl".
            Params.ProjectName = Path.GetFileNameWithoutExtension(project.GetFullPath().TrimEnd('\\')) + ".WebDAVServerImpl";
            Params.License = license;
            Params.PathToGalsaZaWebDavDll = Config.PathToGalsaZaWebDavDll;
            Params.ProjectRootFolder = Path.GetDirectoryName(project.GetFullPath());
            Params.AuthStorage = AuthenticationStorage.FileAndFolder;
            Params.Hosting = HostingEnvironment.WebServer_IIS_or_ASPdotNetDevelopmentServer;
            Params.SampleModelPath = Config.SampleModelPath;
            Params.GenerateStorage = true;
            Params.DualModeAuthentication = true;          
            Params.ConfigureMembershipProviderIfNeeded = false;
            Params.VisualStudioVersion = ((_DTE)project.DTE).Version;
            // Visual Studio 2010 gets a SQL Express user-instance connection, and later versions
            // get LocalDB. Both attach the database file under the data directory.
            if (Params.IsVisualStudio2010)
                Params.SqlConnectionString = @"data source=.\SQLEXPRESS;Integrated Security=SSPI;AttachDBFilename=|DataDirectory|\WebDav\DB\webdav.mdf;User Instance=true";
            else
                Params.SqlConnectionString = @"Server=(localdb)\v11.0;Integrated Security=SSPI;AttachDbFileName=|DataDirectory|\WebDav\DB\WebDav.mdf";

            string targetFramework = project.Properties.Item("TargetFrameworkMoniker").Value.ToString();
            // The moniker's version. For example ".NETFramework,Version=v4.5" gives "4.5" and
            // "v4.7.2" gives "4.7.2".
            Params.TargetFramework = new System.Runtime.Versioning.FrameworkName(targetFramework).Version.ToString();

            string webConfigPath = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "Web.config");
            if (File.Exists(webConfigPath))
            {
                // Routing configuration is requested when the Web.config text mentions
                // System.Web.Routing.
                Params.AddRoutingConfig = File.ReadAllText(webConfigPath).IndexOf("System.Web.Routing") > 0;
            }

            // Web sites get code under App_Code and logs inside the site folder, while C# projects
            // get both next to the project file. Other kinds leave OutputDir and LogPath as they
            // were.
            if (project.Kind == WebSiteProjectKind)
            {
                Params.OutputDir = Path.Combine(project.GetFullPath(), "App_Code\\WebDAVServerImpl");
                Params.LogPath = Path.Combine(project.GetFullPath(), "App_Data\\WebDav\\Logs");
            }

            if (project.Kind == CSharpProjectKind)
            {
                Params.OutputDir = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "WebDAVServerImpl");
                Params.LogPath = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "App_Data\\WebDav\\Logs");
            }
        }

        /// <summary>
        /// The leading "-" is the only thing that sets rollback messages apart from StepForward's.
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
        /// Clears only the given flags. For example, ReadOnly | Archive with ReadOnly removed
        /// leaves Archive.
        /// </summary>
        private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }

        public override bool Generate(Action<string> logMessage, object view)
        {
            TemplateProcessor pr = new TemplateProcessor();
            // v must be set before ProcessTemplate runs, because the handlers below call v.Invoke
            // for every message.
            v = view as StepFinal;

            pr.OnMessage += logMessage;
            pr.OnMessage += new Action<string>(StepForward);
            pr.OnRollback += new Action<string>(RollBackStep);

            // Read-only state is captured for both files before either one changes, so the single
            // prompt in MakeFileWritable can list them all.
            List<string> wasReadOnly = new List<string>(2);
            FormReadOnlyList(new[] { GetFilePathByName("Web.config"), project.GetFullPath() }, wasReadOnly);

            //Ask user to remove read-only attr (to modify it later)
            bool result = MakeFileWritable(GetFilePathByName("Web.config"), wasReadOnly) && MakeFileWritable(project.GetFullPath(), wasReadOnly);
            // Web.config and the project file must be writable. If the user declines, nothing has
            // been generated yet, so returning is enough.
            if (!result)
            {
                logMessage("Can not proceed, the file is read-only.");
                logMessage("Press \"Close\" to exit.");
                return false;
            }

            try
            {
                // On any failure the processor undoes its work and the exception is rethrown. No
                // references or project items get added in that case.
                pr.ProcessTemplate(Params);
            }
            catch
            {
                pr.RollBack();
                throw;
            }

            // The DirectoryServices assemblies are added only when ACL is on with file-and-folder
            // storage.
            if (project.Object is VsWebSite.VSWebSite)
            {
                VsWebSite.VSWebSite webProject = project.Object as VsWebSite.VSWebSite;
                logMessage("Adding references to GalsaZa.WebDav.Server.dll");
                webProject.References.AddFromFile(Params.PathToGalsaZaWebDavDll);
                if (Params.ACL && Params.Storage == StorageType.FileAndFolder)
                {
                    logMessage("Adding references to System.DirectoryServices.*");
                    webProject.References.AddFromGAC("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
                    webProject.References.AddFromGAC("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
                }
                webProject.Refresh();
            }

            if (project.Kind == CSharpProjectKind)
            {
                logMessage("Adding references to GalsaZa.WebDAV.Server.dll");
                VSLangProj.VSProject apProject = ((VSLangProj.VSProject)project.Object);
                apProject.References.Add(Params.PathToGalsaZaWebDavDll);
                if (Params.ACL && Params.Storage == StorageType.FileAndFolder)
                {
                    logMessage("Adding references to System.DirectoryServices.*");
                    apProject.References.Add("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
                    apProject.References.Add("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
                }

                // The whole output folder is added at once. The loop then adds the other generated
                // files one by one, skipping .csproj files and anything under OutputDir (compared
                // case-insensitively), so nothing is added twice.
                project.ProjectItems.AddFromDirectory(Params.OutputDir);
                foreach (string fn in pr.FilesGenerated.Values)
                {
                    if (Path.GetExtension(fn).ToLower() != ".csproj" && !fn.StartsWith(Params.OutputDir, StringComparison.InvariantCultureIgnoreCase))
                    {
                        project.ProjectItems.AddFromFile(fn);
                    }
                }

            }

            var projectType = project.GetProjectTypeGuids();
            if (Params.OpenWebDAVFolder)
            {
                if (projectType.Contains(EnvDTEProjectType.WebSite))
                {
                    logMessage("Setting Web Site Start Action");
                    // The start page is the DAV prefix without its leading slash, for example
                    // "/DAV/" becomes "DAV/".
                    project.Properties.Item("StartAction").Value = 1;//prjStartActionURL
                    project.Properties.Item("StartPage").Value = Params.DavUrlPrefix.TrimStart('/');
                }
                else if (projectType.Contains(EnvDTEProjectType.WebApplication))
                {
                    logMessage("Setting Web Application Start Action");
                    project.Properties.Item("WebApplication.DebugStartAction").Value = 1;//prjWebApplicationDebugStartActionURL
                    project.Properties.Item("WebApplication.StartPageUrl").Value = Params.DavUrlPrefix.TrimStart('/');
                }
            }
            else if (!string.IsNullOrEmpty(Params.StartProgram))
            {
                if (projectType.Contains(EnvDTEProjectType.WebSite))
                {
                    logMessage("Setting Web Site Start Action");
                    // A positive FixedDevelopmentServerPort also turns off dynamic port
                    // assignment, here and in the web application branch.
                    project.Properties.Item("StartAction").Value = 2;//prjStartActionProgram
                    project.Properties.Item("StartProgram").Value = Params.StartProgram;
                    project.Properties.Item("StartArguments").Value = Params.StartArguments;

                    if (Params.FixedDevelopmentServerPort > 0)
                    {
                        logMessage("Setting fixed development server port");
                        project.Properties.Item("EnableVsWebServerDynamicPort").Value = false;
                        project.Properties.Item("VsWebServerPort").Value = Params.FixedDevelopmentServerPort;
                    }
                }
                else if (projectType.Contains(EnvDTEProjectType.WebApplication))
                {
                    logMessage("Setting Web Application Start Action");
                    project.Properties.Item("WebApplication.DebugStartAction").Value = 2;//prjWebApplicationDebugStartActionProgram
                    project.Properties.Item("WebApplication.StartExternalProgram").Value = Params.StartProgram;
                    project.Properties.Item("WebApplication.StartCmdLineArguments").Value = Params.StartArguments;

                    if (Params.FixedDevelopmentServerPort > 0)
                    {
                        logMessage("Setting fixed development server port");
                        project.Properties.Item("WebApplication.AutoAssignPort").Value = false;
                        project.Properties.Item("WebApplication.DevelopmentServerPort").Value = Params.FixedDevelopmentServerPort;
                    }
                }
            }

            if (!projectType.Contains(EnvDTEProjectType.WebSite))
                project.SaveAs(project.GetFullPath());  //Force to save project into disk (because we add some code files).

            return true;
        }

        /// <summary>
        /// Collects the files whose ReadOnly flag is set. File.GetAttributes throws if a path does
        /// not exist.
        /// </summary>
        private void FormReadOnlyList(string[] fileList, List<string> wasReadOnly)
        {
            //Create readonly files list.
            foreach (string file in fileList)
                if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    wasReadOnly.Add(file);
        }
        
        //User should be allowed to modify all required files.
        bool? overwriteReadonlyFiles = null;
        /// <summary>
        /// Returns true at once for a file that was not read-only. Otherwise the first call asks
        /// about every file in wasReadOnly and caches the answer in overwriteReadonlyFiles for this
        /// generator. A No makes this call and every later one return false, and a Yes clears only
        /// the ReadOnly attribute.
        /// </summary>
        private bool MakeFileWritable(string filePath, List<string> wasReadOnly)
        {
            if (wasReadOnly.Contains(filePath))
            {
                //Ask user to remove read-only flag from Web.config (to add handler).
                //Ask only once (to do not annoy user on each added file).
                if (!overwriteReadonlyFiles.HasValue)
                {
                    StringBuilder b = new StringBuilder();
                    foreach (string file in wasReadOnly)
                        b.AppendFormat("    \"{0}\"{1}", Path.GetFileName(file), Environment.NewLine);

                    DialogResult dr = MessageBox.Show(null, "The following files are marked as read-only, but need to be modified by the wizard:" + Environment.NewLine + b +
                                                            "Remove the read-only flag and modify these files?", WizardForm.FormHeader, MessageBoxButtons.YesNo);
                    overwriteReadonlyFiles = dr == DialogResult.Yes;
                }

                if (overwriteReadonlyFiles.HasValue && !overwriteReadonlyFiles.Value)
                    return false;

                File.SetAttributes(filePath, RemoveAttribute(File.GetAttributes(filePath), FileAttributes.ReadOnly));
            }
            return true;
        }

        /// <summary>
        /// Looks the item up among the project's top-level items. When it has no Document but does
        /// have files, FileNames[0] is used in place of Document.FullName.
        /// </summary>
        private string GetFilePathByName(string fileName)
        {
            if (project.ProjectItems.Item(fileName).Document == null && project.ProjectItems.Item(fileName).FileCount > 0)
            {
                //For websites project.ProjectItems(fileName).Document always returns null, although the file is open in editor.
                //Instead we need to read the property FileNames.
                return project.ProjectItems.Item(fileName).FileNames[0];
            }
            else
            {
                return project.ProjectItems.Item(fileName).Document.FullName;
            }
        }

        /// <summary>
        /// Read auth mode from project's web.config.
        /// </summary>
        /// <param name="projPath">Project folder path.</param>
        /// <returns>Authentication mode if specified, otherwise null.</returns>
        private static string ReadAuthModeFromWebConfig(string projPath)
        {
            //Only regular project contain Web.config in root of the project.
            
            string webConfigPath= Path.Combine(projPath, "web.config");
            if (File.Exists(webConfigPath))
                return GetMode(webConfigPath);
            return null;
        }

        /// <summary>
        /// An attribute mode="Windows" gives "Windows". An unreadable file, a missing
        /// authentication element or a missing mode attribute each throws inside the try, so each
        /// one yields null.
        /// </summary>
        private static string GetMode(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlNode node = doc.DocumentElement.SelectSingleNode("/configuration/system.web/authentication");
                return node.Attributes["mode"].InnerText;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
