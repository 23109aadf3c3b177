using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;

using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VSLangProj;
using Microsoft.VisualStudio.OLE.Interop;
using System.Collections.Generic;


namespace GalsaZa.WebDav.Server.Vsix3_6_1525
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "3.6.1525", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid(GuidList.guidVSPackage2012PkgString)]
    public sealed class VSixPackage3_6_1525 : Microsoft.VisualStudio.Shell.Package
    {
        public VSixPackage3_6_1525()
        {
            Debug.WriteLine("Entering constructor for: {0}", this.ToString());
        }

        /// <summary>
        /// This function is called when the package is initialized. 
        /// </summary>
        protected override void Initialize()
        {
            Debug.WriteLine("Entering Initialize() of: {0}", this.ToString());
            base.Initialize();

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null == mcs)
            {
                return;
            }

            // The command ID pairs this GUID with 0x0100, and the pair has to match the command
            // declared in Menus.ctmenu or the handler never receives the click.
            CommandID menuCommandID = new CommandID(GuidList.guidWizardPackage2010Project, (int)PkgCmdIDList.AddGalsaZaWebDAVServerImpl);
            OleMenuCommand menuItem = new OleMenuCommand(MenuItemCallback, menuCommandID);
            // Enabled state is recomputed each time the shell queries the command, so switching
            // projects updates the menu without re-registering.
            menuItem.BeforeQueryStatus += queryStatusMenuCommand_BeforeQueryStatus;
            mcs.AddCommand(menuItem);
        }

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            try
            {
                // Prevent calling the wizard if this is not a Web site.
                ProjectStatus projectStatus = WebDavCanBeAdded();
                // Status is checked again on click because the command can still be invoked while
                // the project state has changed since the last query.
                if (projectStatus != ProjectStatus.WebDavCanBeAdded)
                {
                    switch (projectStatus)
                    {
                        case ProjectStatus.WebDavAlreadyAdded:
                            System.Windows.Forms.MessageBox.Show("WebDAV server implementation cannot be added to this project because it was already added.", "GalsaZa WebDAV Server Engine v3.6.1525");
                            break;
                        case ProjectStatus.WrongLanguage:
                            System.Windows.Forms.MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v3.6.1525");
                            break;
                        case ProjectStatus.WrongProjectType:
                            System.Windows.Forms.MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v3.6.1525");
                            break;
                    }

                    return;
                }

                // Read AddWebDAVServerImpl for this version from hklm.
                string regKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET";
                // OpenSubKey returns null when the key is absent, so a missing key, like a missing
                // value, reaches the null check.
                string webDAVServerInstallDir;
                using (RegistryKey installKey = Registry.LocalMachine.OpenSubKey(regKey))
                    webDAVServerInstallDir = installKey == null ? null : (string)installKey.GetValue("3.6.1525");

                if (webDAVServerInstallDir == null)
                {
                    System.Windows.Forms.MessageBox.Show(@"Registry record cannot be found: HKLM\" + regKey + " key: 3.6.1525" + Environment.NewLine + "Please reinstall.", "GalsaZa WebDAV Wizard");
                    return;
                }

                string wizzardDll = Path.Combine(webDAVServerInstallDir, @"bin\GalsaZa.WebDAV.Server.Wizard.dll");
                
                if(!File.Exists(wizzardDll))
                {
                    System.Windows.Forms.MessageBox.Show("Probably GalsaZa WebDAV Server Engine v3.6.1525 was uninstalled. Please, uninstall this package from your Visual Studio TOOLS -> Extensions and Updates menu.", "GalsaZa WebDAV Server Engine v3.6.1525");
                    return;
                }

                Assembly webDAVWizzard;
                Type[] types; 
                                        
                // LoadFrom loads the wizard from its install folder, so the wizard's own
                // dependencies in that bin folder can be resolved.
                webDAVWizzard = Assembly.LoadFrom(wizzardDll);

                types = webDAVWizzard.GetTypes();

                foreach (Type t in types)
                {
                    // Every type whose full name starts with the wizard namespace and ends with
                    // "Connect" is run, so more than one match starts the wizard more than once.
                    if (t.FullName.StartsWith("GalsaZa.WebDAV.Server.Wizard") && t.FullName.EndsWith("Connect"))
                    {
                        RunMethod(t, "RunVsix");

                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including registry, load and wizard errors, is shown with its full
                // exception text instead of escaping into the shell.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        ///<summary>This function is used to call methods within object of type t</summary>
        /// <param name="t">Type of object for which method will be executed.</param>
        /// <param name="methodName">method name.</param>
        private void RunMethod(Type t, string methodName)
        {
            MethodInfo method = t.GetMethod(methodName);
            object instance = Activator.CreateInstance(t);

            // The wizard receives the automation DTE2 object; a public RunVsix method and a public
            // parameterless constructor are required, otherwise the call throws.
            method.Invoke(instance, new object[] { GetGlobalService(typeof(DTE)) as DTE2 });
        }

        #region Functions that initialize & check project status


        /// <summary>
        /// This function is called when this menu item is being displayed and called. 
        /// </summary>
        void queryStatusMenuCommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                menuCommand.Enabled = WebDavCanBeAdded() == ProjectStatus.WebDavCanBeAdded ? true : false;
            }
        }

        /// <summary>
        /// This functions checks whether WebDAV server implementation can be added to the active project.
        /// </summary>
        private ProjectStatus WebDavCanBeAdded()
        {
            DTE2 dte2 = (DTE2)GetService(typeof(DTE));
            ProjectStatus status = ProjectStatus.WrongProjectType;

            // Set to Array because ActiveSolutionProjects may be an array with 0 elements, while Nullor EmptyCheck report it as not Null.
            System.Array activeSolutionProjects = dte2.ActiveSolutionProjects as System.Array;

            // With no selected project the command is disabled, matching the WrongProjectType
            // result.
            if (activeSolutionProjects == null || activeSolutionProjects.Length == 0)
                return ProjectStatus.WrongProjectType;

            // Active project set in Solution Explorer.
            Project prj = activeSolutionProjects.GetValue(0) as Project;

            if (prj != null)
            {
                status = GalsaZa.WebDav.Server.Vsix3_6_1525.VSixPackage3_6_1525.GetProjectStatus(prj, dte2);
            }

            return status;
        }

        /// <summary>
        /// This functions checks whether WebDAV server can be added to this project.
        /// </summary>
        /// <param name="project">Project to be checked for a webdav engine, canbe added, or wrong type.</param>
        public static ProjectStatus GetProjectStatus(EnvDTE.Project project, DTE2 dte)
        {
            // A null project would return null here, but the only caller passes a non-null
            // project.
            List<Guid> guids = GetProjectTypeGuids(project);

            // It is never Null.
            if (!(guids.Contains(EnvDTEProjectType.WebSite) || guids.Contains(EnvDTEProjectType.WebApplication)) )
            {
                return ProjectStatus.WrongProjectType;
            }

            // Web site projects are checked by files on disk, while web application projects are
            // checked by references below.
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}") // "This project is a Website."
            {
                // It is Null for 3.5.
                if ( project.CodeModel != null && project.CodeModel.Language != CodeModelLanguageConstants.vsCMLanguageCSharp) // Not a C# project
                    return ProjectStatus.WrongLanguage;

                // Project is web site.
                if (Directory.Exists(project.FullName))
                {
                    // Unloaded project is skipped, as it has no files to check.
                    string binPath = Path.Combine(Path.GetDirectoryName(project.FullName), "bin");
                    if (File.Exists(Path.Combine(binPath, "GalsaZa.WebDAV.Server.dll")))
                    {
                        return ProjectStatus.WebDavAlreadyAdded;
                    }
                }
                else
                {
                    // Web Site is stored on remote FTP server.
                    string[] slnLines = System.IO.File.ReadAllLines(dte.Solution.FullName);
                    foreach (string slnLine in slnLines)
                    {
                        if (slnLine.Contains("SlnRelativePath"))
                        {
                            string projRelPath = slnLine.Split('"')[1];
                            string projPath = Path.Combine(Path.GetDirectoryName(dte.Solution.FullName), projRelPath);

                            // Use linq for folders scan.
                            if (Directory.EnumerateFiles(projPath, "GalsaZa.WebDAV.Server.dll", SearchOption.AllDirectories).Any())
                                return ProjectStatus.WebDavAlreadyAdded;
                        }
                    }
                }

                // A web site in C# without the server DLL can always take the server.
                return ProjectStatus.WebDavCanBeAdded;
            }

            // Web application project. // Unloaded project does not have Kind.
            if (project.Kind == PrjKind.prjKindCSharpProject)
            {
                // Stays true unless a System.Web or System.Web.Mvc reference is found; a reference
                // to the server wins even if found earlier.
                bool isWrongWebSite = true;

                VSProject vsProject = (VSProject)project.Object;
                foreach (Reference r in vsProject.References)
                {
                    // Web site already has reference to WebDAV server project.
                    if (r.Name == "GalsaZa.WebDAV.Server")
                    {
                        return ProjectStatus.WebDavAlreadyAdded;
                    }

                    // Web site has System.Web.Mvc or System.Web namespace reference.
                    if (r.Name == "System.Web" || r.Name == "System.Web.Mvc")
                    {
                        isWrongWebSite = false;
                    }
                }

                // Web application references System.Web or System.Web.Mvc.
                if (!isWrongWebSite)
                    return ProjectStatus.WebDavCanBeAdded;
            }
                 
            // Reached by web-type projects of any other kind and by web applications lacking
            // System.Web references.
            return ProjectStatus.WrongProjectType;
        }

        /// <summary>
        /// Gets the type guids.
        /// </summary>
        /// <param name="proj">The proj.</param>
        /// <returns></returns>
        public static List<System.Guid> GetProjectTypeGuids(EnvDTE.Project proj)
        {
            if (proj == null)
            {
                return null;
            }

            string guidsList = "";
            object service = null;
            IVsSolution solution = null;
            IVsHierarchy hierarchy = null;
            IVsAggregatableProject aggregatableProject = null;
            int result = 0;
            service = GetService(proj.DTE, typeof(IVsSolution));
            solution = (IVsSolution)service;
            // A zero HRESULT means the hierarchy was found; on failure guidsList stays empty.
            result = solution.GetProjectOfUniqueName(proj.UniqueName, out hierarchy);

            if (result == Microsoft.VisualStudio.VSConstants.S_OK)
            {
                aggregatableProject = (IVsAggregatableProject)hierarchy;
                result = aggregatableProject.GetAggregateProjectTypeGuids(out guidsList);
            }

            // A failed lookup leaves the string empty, which gives an empty list.
            String[] guids = guidsList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<Guid> guidList = new List<Guid>(guids.Length);

            foreach (String s in guids)
            {
                guidList.Add(new Guid(s));
            }

            return guidList;
        }

        private static object GetService(object serviceProvider, System.Type type)
        {
            // The interface type's GUID serves as both the service ID and the requested interface
            // ID.
            return GetService(serviceProvider, type.GUID);
        }

        private static object GetService(object serviceProviderObject, System.Guid guid)
        {
            object service = null;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = null;
            IntPtr servicePtr;
            int hr = 0;
            System.Guid g = guid;
            System.Guid riid = g;
            serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProviderObject;
            hr = serviceProvider.QueryService(ref g, ref riid, out servicePtr);
            if (hr != Microsoft.VisualStudio.VSConstants.S_OK)
            {
                // Any nonzero HRESULT is thrown; a success with a null pointer returns null.
                Marshal.ThrowExceptionForHR(hr);
            }
            else if (!servicePtr.Equals(System.IntPtr.Zero))
            {
                service = Marshal.GetObjectForIUnknown(servicePtr);
                // GetObjectForIUnknown takes its own reference, so the raw pointer from
                // QueryService is released here to avoid leaking one count.
                Marshal.Release(servicePtr);
            }
            return service;
        }


        /// <summary>
        /// Gets full path for web site.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static string GetFullPath(Project project)
        {
            string fullpath = project.Properties.Item("FullPath").Value.ToString();

            // For a .csproj the result is the project file path; otherwise it is the folder with
            // exactly one trailing backslash, e.g. "C:\site\\" becomes "C:\site\".
            if (project.FullName.EndsWith(".csproj", StringComparison.InvariantCultureIgnoreCase))
            {
                fullpath = Path.Combine(fullpath, Path.GetFileName(project.FullName));
            }
            else
            {
                fullpath = fullpath.TrimEnd(@"\".ToCharArray()) + @"\";
            }

            return fullpath;
        }

        #endregion

    }

    internal static class EnvDTEProjectType
    {
        internal static Guid WebSite = new Guid("{E24C65DC-7377-472b-9ABA-BC803B73C61A}");
        internal static Guid WebApplication = new Guid("{349C5851-65DF-11DA-9384-00065B846F21}");
    }

    internal static class PkgCmdIDList
    {
        public const uint AddGalsaZaWebDAVServerImpl = 0x0100;        
    }

    public enum ProjectStatus
    {
        WebDavAlreadyAdded,
        WebDavCanBeAdded,
        WrongProjectType,
        WrongLanguage
    }
} 
