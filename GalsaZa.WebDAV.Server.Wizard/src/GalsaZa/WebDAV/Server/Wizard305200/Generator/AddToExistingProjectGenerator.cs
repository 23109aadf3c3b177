/*
 * Runs WebDAV server code generation into a project that already exists in Visual Studio. It
 * handles two project kinds: the one matched by a literal project-kind GUID, which it treats
 * through folder paths and VSWebSite references, and C# projects, which it treats through
 * VSProject references and project items. The constructor fills the inherited Params from the
 * project's location, target framework and Web.config. Generate then passes those Params to
 * TemplateProcessor, adds assembly references and generated files, and optionally sets debug start
 * properties. IsWebDavAlreadyAdded is a separate static check that needs no generator instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869;
using EnvDTE;
using VSLangProj;
using VsWebSite;


namespace GalsaZa.WebDAV.Server.Wizard305200.Generator
{
    /// <summary>
    /// This class adds generated files to Web Site Project.
    /// </summary>
    public class AddToExistingProjectGenerator : GeneratorBase
    {
        /// <summary>
        /// Project passed to the constructor; Generate reads its Object, Kind, ProjectItems and
        /// Properties, so each generator instance is bound to one project.
        /// </summary>
        readonly EnvDTE.Project project;


        /// <summary>
        /// Checks if WebDAV was already added to the project.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static bool IsWebDavAlreadyAdded(Project project)
        {
            // For this project kind the full path is used as the folder itself, with no
            // GetDirectoryName. The DLL counts as added when a file with its name sits in that
            // folder's bin subfolder.
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {
                string binPath = Path.Combine(EnvDTEProjectExensions.GetFullPath(project), "bin");
                if (File.Exists(Path.Combine(binPath, Path.GetFileName(Config.PathToGalsaZaWebDavDll))))
                {
                    return true;
                }
            }
            if (project.Kind == PrjKind.prjKindCSharpProject)
            {
                VSProject vsProject = (VSProject)(project.Object);
                foreach (VSLangProj.Reference reference in vsProject.References)
                {
                    // Ordinal, case-sensitive match against the DLL name without extension, e.g.
                    // GalsaZa.WebDAV.Server; any other project kind falls through to false.
                    if (reference.Name == Path.GetFileNameWithoutExtension(Config.PathToGalsaZaWebDavDll))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }


        /// <summary>
        /// Sets generator parameters.
        /// </summary>
        /// <param name="project">Project to add WebDAV to.</param >
        /// <param name="license">WebDAV .NET Server License.</param>
        public AddToExistingProjectGenerator(EnvDTE.Project project, string license)
        {
            this.project = project;
            // Null when Web.config is absent or its authentication mode cannot be read; see
            // GetMode.
            Params.WebConfigAuthMode = ReadAuthModeFromWebConfig(Path.GetDirectoryName(EnvDTEProjectExensions.GetFullPath(project)));
            
            Params.DontGenerateProjectFiles = true;
            // Trimming a trailing backslash lets a folder path yield its last folder name, e.g.
            // C:\Sites\MySite\ gives MySite.WebDAVServerImpl, while C:\Src\App\App.csproj gives
            // App.WebDAVServerImpl.
            Params.ProjectName = Path.GetFileNameWithoutExtension(EnvDTEProjectExensions.GetFullPath(project).TrimEnd('\\')) + ".WebDAVServerImpl";
            
            Params.License = license;
            Params.PathToGalsaZaWebDavDll = Config.PathToGalsaZaWebDavDll;

            Params.ProjectRootFolder = Path.GetDirectoryName(EnvDTEProjectExensions.GetFullPath(project));

            Params.SqlConnectionString = "data source=.\\SQLEXPRESS;Integrated Security=SSPI;AttachDBFilename=|DataDirectory|\\WebDav\\DB\\webdav.mdf;User Instance=true";
            Params.AuthStorage = AuthenticationStorage.None;
            Params.Hosting = HostingEnvironment.IIS;

            Params.SampleModelPath = Config.SampleModelPath;
            Params.GenerateStorage = true;
            Params.DualModeAuthentication = true;
            Params.ConfigureMembershipProviderIfNeeded = false;

            string moniker = project.Properties.Item("TargetFrameworkMoniker").Value.ToString();
            // The moniker's version, so ".NETFramework,Version=v4.5" gives "4.5" and "v4.7.2" gives "4.7.2".
            Params.TargetFramework = new System.Runtime.Versioning.FrameworkName(moniker).Version.ToString();

            string webConfigPath = Path.Combine(Path.GetDirectoryName(EnvDTEProjectExensions.GetFullPath(project)), "Web.config");
            if(File.Exists(webConfigPath))
            {
                // Routing config is enabled when the existing Web.config text mentions
                // System.Web.Routing; without a Web.config the flag keeps whatever value Params
                // already holds.
                Params.AddRoutingConfig = File.ReadAllText(webConfigPath).IndexOf("System.Web.Routing") > 0 ;
            }


            // Output and log folders differ by kind: this kind writes under App_Code of the folder
            // path itself, and C# projects write to a WebDAVServerImpl folder beside the project
            // file. For any other kind neither is set here.
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {
                Params.OutputDir = Path.Combine(EnvDTEProjectExensions.GetFullPath(project), "App_Code\\WebDAVServerImpl");
                Params.LogPath = Path.Combine(EnvDTEProjectExensions.GetFullPath(project), "App_Data\\WebDav\\Logs");
            }
            if (project.Kind == PrjKind.prjKindCSharpProject)
            {
                Params.OutputDir = Path.Combine(Path.GetDirectoryName(EnvDTEProjectExensions.GetFullPath(project)), "WebDAVServerImpl");
                Params.LogPath = Path.Combine(Path.GetDirectoryName(EnvDTEProjectExensions.GetFullPath(project)), "App_Data\\WebDav\\Logs");
            }
        }


        /// <summary>
        /// Generates files and adds them to the project.
        /// </summary>
        /// <param name="logMessage">Messages are written to this stream.</param>
        public override void Generate(Action<string> logMessage)
        {
            // Template processing writes the files first, so the later reference and project-item
            // calls work on files that already exist; processor messages are forwarded to
            // logMessage.
            TemplateProcessor processor = new TemplateProcessor();
            processor.OnMessage += logMessage;
            processor.ProcessTemplate(Params);

            VSWebSite vsWebSite;
            // The web site branch is chosen by the runtime type of project.Object, independently
            // of the Kind check below.
            if (project.Object is VSWebSite)
            {
                vsWebSite = project.Object as VSWebSite;

                logMessage("Adding references to Galsaza.WebDav.Server.dll");
                vsWebSite.References.AddFromFile(Params.PathToGalsaZaWebDavDll);

                // DirectoryServices assemblies are added only when ACL support is combined with
                // file-system storage.
                if (Params.ACL && Params.Storage == StorageType.FileSystem)
                {
                    logMessage("Adding references to System.DirectoryServices.*");
                    vsWebSite.References.AddFromGAC("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
                    vsWebSite.References.AddFromGAC("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
                }
                
                vsWebSite.Refresh();
            }

            if (project.Kind == PrjKind.prjKindCSharpProject)
            {
                logMessage("Adding references to GalsaZa.WebDAV.Server.dll");
                VSLangProj.VSProject vsProject = (VSProject)(project.Object);

                vsProject.References.Add(Params.PathToGalsaZaWebDavDll);

                if (Params.ACL && Params.Storage == StorageType.FileSystem)
                {
                    logMessage("Adding references to System.DirectoryServices.*");
                    vsProject.References.Add("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
                    vsProject.References.Add("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
                }

                // AddFromDirectory brings in everything under OutputDir. The loop then adds only
                // generated files outside it and skips .csproj files, so no file is added twice.
                project.ProjectItems.AddFromDirectory(Params.OutputDir);

                foreach (string path in processor.FilesGenerated.Values)
                {
                    if(Path.GetExtension(path).ToLower() != ".csproj" &&
                        !path.StartsWith(Params.OutputDir, StringComparison.InvariantCultureIgnoreCase)
                        )
                    {
                        project.ProjectItems.AddFromFile(path);
                    }
                }
            }

            // OpenWebDAVFolder takes precedence over StartProgram; when neither applies, start
            // properties are left untouched. The project type GUID list, not Kind, selects between
            // the web site and web application property names.
            if (Params.OpenWebDAVFolder)
            {
                List<Guid> ptg = EnvDTEProjectExensions.GetProjectTypeGuids(project);
                if (ptg.Contains(EnvDTEProjectType.WebSite))
                {
                    logMessage("Setting Web Site Start Action");
                    // Start action 1 is paired with a start page; the DAV prefix loses its leading
                    // slashes, e.g. /DAV/ becomes DAV/.
                    project.Properties.Item("StartAction").Value = 1;
                    project.Properties.Item("StartPage").Value = Params.DavUrlPrefix.TrimStart('/');
                }
                else if (ptg.Contains(EnvDTEProjectType.WebApplication))
                {
                    logMessage("Setting Web Application Start Action");
                    project.Properties.Item("WebApplication.DebugStartAction").Value = 1;
                    project.Properties.Item("WebApplication.StartPageUrl").Value = Params.DavUrlPrefix.TrimStart('/');
                }
            }
            else if (!string.IsNullOrEmpty(Params.StartProgram))
            {
                List<Guid> ptg = EnvDTEProjectExensions.GetProjectTypeGuids(project);
                if (ptg.Contains(EnvDTEProjectType.WebSite))
                {
                    logMessage("Setting Web Site Start Action");
                    // Start action 2 is paired with an external program and its arguments.
                    project.Properties.Item("StartAction").Value = 2;
                    
                    project.Properties.Item("StartProgram").Value = Params.StartProgram;
                    project.Properties.Item("StartArguments").Value = Params.StartArguments;
                    // A port of zero or less leaves the dynamic port setting as it was.
                    if (Params.FixedDevelopmentServerPort > 0)
                    {
                        logMessage("Setting fixed development server port");
                        project.Properties.Item("EnableVsWebServerDynamicPort").Value = false;
                        project.Properties.Item("VsWebServerPort").Value = Params.FixedDevelopmentServerPort;
                    }
                }
                else if (ptg.Contains(EnvDTEProjectType.WebApplication))
                {
                    logMessage("Setting Web Application Start Action");
                    project.Properties.Item("WebApplication.DebugStartAction").Value = 2;
                    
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
        }


        /// <summary>
        /// Detects web.config authentication mode enabling WebDAV Default Documents if needed.
        /// </summary>
        /// <param name="projPath">Path to project folder.</param>
        static string ReadAuthModeFromWebConfig(string projPath)
        {
            // Looks only in projPath itself; a missing file returns null without any parsing.
            string webConfigPath = System.IO.Path.Combine(projPath, "web.config");
            if (File.Exists(webConfigPath))
                return GetMode(webConfigPath);

            return null;

        }

        #region Auxiliary Methods

        /// <summary>
        /// Reads authentication mode from authentication.config file.
        /// </summary>
        /// <param name="file">Path to authentication config file.</param>
        /// <returns>Returns authentication mode.</returns>
        private static string GetMode(string file)
        {
            try
            {
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                // With no resolver, DTDs and external resources referenced by the file are not
                // fetched while loading.
                xDoc.XmlResolver = null;
                xDoc.Load(file);
                System.Xml.XmlNode xNode = xDoc.DocumentElement.SelectSingleNode("/configuration/system.web/authentication");
                // A missing authentication element or mode attribute throws here and is caught
                // below. Every failure, including malformed XML, therefore yields null instead of
                // an exception.
                return xNode.Attributes["mode"].InnerText;
            }
            catch (Exception)
            {
                return null;
            }
        }


        #endregion
    }
}
