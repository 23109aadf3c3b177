using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EnvDTE80;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.CommandBars;
using VSLangProj;

namespace GalsaZa.WebDav.Server.Vsix4_0_2416
{
    // This attribute tells the registration utility (regpkg.exe) that this
    // class needs to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this
    // package in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "4.0.2416", IconResourceID = 400)]
    // This attribute registers the menu resource built from the vsct resources inside this assembly.
    [ProvideMenuResource("Menus.ctmenu", 1)]
    // This package must be loaded as soon as a solution exists.
    [ProvideAutoLoad("{f1536ef8-92ec-443c-9ed7-fdadf150da82}")]
    // GUID of this package.
    [Guid(GuidList.guidVSPackage2012PkgString)]
    public sealed class VSixPackage4_0_2416 : Package
    {
        private const string regVersionKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET\4.0.2416";
        private static string startOfCaption;

        public VSixPackage4_0_2416()
        {
            Debug.WriteLine(string.Format("Entering constructor for: {0}", this.ToString()));
        }

        protected override void Initialize()
        {
            Debug.WriteLine(string.Format("Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // Setup menu using the command service
                CommandID contextMenuMenuCmdID = new CommandID(GuidList.guidWizardPackage2010Project, (int)PkgCmdIDList.AddGalsaZaWebDAVServerImpl);
                OleMenuCommand contextMenu = new OleMenuCommand(MenuItemCallback, contextMenuMenuCmdID);
                contextMenu.BeforeQueryStatus += new EventHandler(queryStatusMenuCommand_BeforeQueryStatus);
                mcs.AddCommand(contextMenu); 
                try
                {
                    DTE2 dte = GetGlobalService(typeof(EnvDTE.DTE)) as DTE2;                
                    if (!IsConfiguredDuringFirstRun(dte.Version))
                    {
                        // If package configuration was finished successfully during the fisrt run - do not move the GalsaZaWebDAVServerImpl command
                        SortCurrentItem(dte, "Project", "Add WebDAV Server Implementation 4.0.2416...");
                        SortCurrentItem(dte, "Web Project Folder", "Add WebDAV Server Implementation 4.0.2416...");
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }
        }

        private static void SortCurrentItem(DTE2 dte, string commandBarName, string commandText)
        {
            CommandBars commandBars = (CommandBars)dte.CommandBars;
            CommandBar projectMenu = commandBars[commandBarName];
            // Keeps the first 15 characters of the caption as the prefix shared by all sibling
            // commands from these packages; IsGalsaZaControl depends on it being set here first.
            startOfCaption = commandText.Remove(15);
            int galsaZaControlsFirstIndex = 0;
            CommandBarControl currentCommand = null;
            foreach (CommandBarControl control in projectMenu.Controls)
            {
                if(control.Caption.Equals(commandText))
                {
                    galsaZaControlsFirstIndex = control.Index;
                    currentCommand = control;
                    // CommandBar controls are indexed from 1, so Index - 1 is the control just
                    // above; a group separator is dropped when that control is also one of ours.
                    if(currentCommand.BeginGroup && IsGalsaZaControl(projectMenu.Controls[galsaZaControlsFirstIndex - 1]))
                        currentCommand.BeginGroup = false;
                    break;
                }
            }
            int galsaZaControlsLastIndex = galsaZaControlsFirstIndex;
            // Walks down past the adjacent sibling commands whose captions sort before this one,
            // so the final index is where this caption belongs in sorted order.
            while (galsaZaControlsLastIndex < projectMenu.Controls.Count && IsGalsaZaControl(projectMenu.Controls[galsaZaControlsLastIndex + 1]) && commandText.CompareTo(projectMenu.Controls[galsaZaControlsLastIndex + 1].Caption) > 0)
            {
                galsaZaControlsLastIndex++;
            }
            // Moves only when at least one sibling sorts before it; if the caption was not found,
            // currentCommand stays null and nothing moves.
            if (galsaZaControlsFirstIndex != galsaZaControlsLastIndex)
                currentCommand?.Move(projectMenu, galsaZaControlsLastIndex);
            // Records the customization before separators are cleaned up, so an exception in the
            // cleanup does not cause another sort on the next load.
            SetMenuWasCustomized(dte.Version);
            RemoveExtraSeparators(projectMenu);
        }

        private static void RemoveExtraSeparators(CommandBar projectMenu)
        {
            // Starts at 1 because CommandBar controls are indexed from 1.
            for (int controlIdx = 1; controlIdx <= projectMenu.Controls.Count; controlIdx++)
            {
                CommandBarControl control = projectMenu.Controls[controlIdx];
                // Only one separator is kept in front of a run of our commands; separators between
                // neighbouring ones are removed.
                if (control.BeginGroup && IsGalsaZaControl(control) && IsGalsaZaControl(projectMenu.Controls[controlIdx - 1]))
                    control.BeginGroup = false;
            }
        }

        // Determine whether the configuration was finished successfully
        private static bool IsConfiguredDuringFirstRun(string dteversion)
        {
            // A missing key also counts as configured, so the sort is skipped.
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(regVersionKey))
            {
                if (regkey == null)
                    return true;
                // The package writes a value named after the DTE version when the menu still has
                // to be sorted, and deletes it here once sorting is done.
                return regkey.GetValue(dteversion) == null;
            }
        }

        // Store in the registry that the project commands were added to the menu
        private static void SetMenuWasCustomized(string dteversion)
        {
            bool allValuesWereConverted = false;
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(regVersionKey))
            {
                if (regkey != null)
                {
                    // Deletes only this IDE version's value, so that other installed IDE versions
                    // can still sort their menus.
                    if (regkey.GetValue(dteversion) != null)
                        regkey.DeleteValue(dteversion);
                    // allValuesWereConverted is true if every entry from key 'HKEY_CURRENT_USER\SOFTWARE\GalsaZa\WebDAV Server Engine .NET\4.0.2416' was deleted
                    allValuesWereConverted = (regkey.GetValueNames().Length == 0);
                }
            }
            // The version key is removed once no IDE version has a pending value, and its parent
            // key is kept.
            if (allValuesWereConverted)
            {
                int sep = regVersionKey.LastIndexOf('\\');
                string regkeyPath = regVersionKey.Remove(sep);
                string regkeyToDelete = regVersionKey.Substring(sep + 1);
                using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(regkeyPath, true))
                {
                    if (regkey != null)
                        regkey.DeleteSubKey(regkeyToDelete);
                }
            }
        }

        private static bool IsGalsaZaControl(CommandBarControl control)
        {
            return control.Caption.StartsWith(startOfCaption);
        }

        private void MenuItemCallback(object sender, EventArgs e)
        {
            try
            {
                ProjectStatus status = WebDavCanBeAdded();
                if (status != ProjectStatus.WebDavCanBeAdded)
                {
                    switch (status)
                    {
                        case ProjectStatus.WebDavAlreadyAdded:
                            MessageBox.Show("WebDAV server implementation cannot be added to this project because it was already added.", "GalsaZa WebDAV Server Engine v4.0.2416");
                            break;
                        case ProjectStatus.WrongLanguage:
                            MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v4.0.2416");
                            break;
                        case ProjectStatus.WrongProjectType:
                            MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v4.0.2416");
                            break;
                    }
                    return;
                }
                string installPath;
                using (RegistryKey regkeyHklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET"))
                {
                    // Registry roots for version 14.0 of the IDE use a wizard folder under
                    // InstallPath; other versions read a path stored under the product version
                    // name.
                    if (regkeyHklm == null)
                        installPath = null;
                    else if (ApplicationRegistryRoot.Name.IndexOf("14.0") != -1)
                        installPath = (string)regkeyHklm.GetValue("InstallPath") + @"v4.0.2416\VSWizard14";
                    else
                        installPath = (string) regkeyHklm.GetValue("4.0.2416");
                }
                // A missing key or value gives a null path here.
                if (installPath == null)
                {
                    MessageBox.Show("Registry record cannot be found: HKLM\\SOFTWARE\\GalsaZa\\WebDAV Server Engine .NET key: 4.0.2416" + Environment.NewLine +
                         "Please reinstall.", "GalsaZa WebDAV Wizard");
                    return;
                }
                string wizardPath = Path.Combine(installPath, @"bin\GalsaZa.WebDAV.Server.Wizard.dll");
                if (!File.Exists(wizardPath))
                {
                    MessageBox.Show("Probably GalsaZa WebDAV Server Engine v4.0.2416 was uninstalled. Please, uninstall this package from your Visual Studio TOOLS -> Extensions and Updates menu.", "GalsaZa WebDAV Server Engine v4.0.2416");
                    return;
                }
                // We could use Reflection to run the whole process as we obtain installation path from registry
                Assembly wizardAssembly = Assembly.LoadFrom(wizardPath);
                Type[] types = wizardAssembly.GetTypes();

                foreach (Type t in types)
                {
                    // Every type whose name matches is run, so more than one matching type runs
                    // the wizard more than once.
                    if (t.FullName.StartsWith("GalsaZa.WebDAV.Server.Wizard") && t.FullName.EndsWith("Connect"))
                        RunMethod(t, "RunVsix");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
        }

        private void RunMethod(Type t, string methodName)
        {
            MethodInfo mi = t.GetMethod(methodName);
            Object obj = Activator.CreateInstance(t);
            // The wizard's RunVsix method receives the IDE automation object as its only argument.
            mi.Invoke(obj, new object[] { GetGlobalService(typeof(EnvDTE.DTE)) as DTE2 });
        }

        private void queryStatusMenuCommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            var command = sender as OleMenuCommand;
            if (command != null)
                command.Enabled = WebDavCanBeAdded() == ProjectStatus.WebDavCanBeAdded;
        }

        private ProjectStatus WebDavCanBeAdded()
        {
            DTE2 dte = (DTE2)GetService(typeof(EnvDTE.DTE));
            Project project = getActiveProject(dte);
            if (project != null)
                return GetProjectStatus(project, dte);
            return ProjectStatus.WrongProjectType;
        }

        private EnvDTE.Project getActiveProject(DTE2 dte)
        {
            // The selection comes first, then the startup projects, then the first project in the
            // solution; Projects.Item uses indexes starting at 1.
            Array activeProjects = dte.ActiveSolutionProjects as Array;
            if (activeProjects == null || activeProjects.Length == 0)
            {
                activeProjects = dte.Solution.SolutionBuild.StartupProjects as Array;
                if (activeProjects == null || activeProjects.Length == 0)
                {
                    Projects projects = dte.Solution.Projects;
                    if (projects == null || projects.Count == 0)
                        return null;
                    return projects.Item(1);
                }
            }
            return activeProjects.GetValue(0) as Project;
        }

        public static ProjectStatus GetProjectStatus(Project project, DTE2 dte)
        {
            List<Guid> projectTypeGuids = GetProjectTypeGuids(project);
            if (!projectTypeGuids.Contains(EnvDTEProjectType.WebSite) && !projectTypeGuids.Contains(EnvDTEProjectType.WebApplication))
            {
                return ProjectStatus.WrongProjectType;
            }
            // Kind matches the web site project type GUID, but written in a different letter case.
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {
                // A null CodeModel does not rule out the project; only a known language other than
                // C# does.
                if (project.CodeModel != null && project.CodeModel.Language != CodeModelLanguageConstants.vsCMLanguageCSharp)    // C# 
                    return ProjectStatus.WrongLanguage;
                // Website project
                // Project is not loaded into memory - there is no way to determine if the website was already added. We will look
                // for executable file and main solution file.
                if (Directory.Exists(project.FullName))
                {
                    string projectBinDir = Path.Combine(Path.GetDirectoryName(project.FullName), "bin");
                    if (File.Exists(Path.Combine(projectBinDir, "GalsaZa.WebDAV.Server.dll")))
                    {
                        return ProjectStatus.WebDavAlreadyAdded;
                    }
                }
                else
                {
                    // Network share 
                    string[] fileLines = File.ReadAllLines(dte.Solution.FullName);
                    for (int i = 0; i < fileLines.Length; i++)
                    {
                        string line = fileLines[i];
                        if (line.Contains("SlnRelativePath"))
                        {
                            // The relative path is taken to be the first text inside double quotes
                            // on the line.
                            string path = line.Split('\"')[1];
                            string newPath = Path.Combine(Path.GetDirectoryName(dte.Solution.FullName), path);
                            if (Directory.EnumerateFiles(newPath, "GalsaZa.WebDAV.Server.dll", SearchOption.AllDirectories).Any())
                                return ProjectStatus.WebDavAlreadyAdded;
                        }
                    }
                }
                return ProjectStatus.WebDavCanBeAdded;
            }
            else if (project.Kind == VSLangProj.PrjKind.prjKindCSharpProject)
            {
                // Web application project - look for assembly reference
                bool canBeAdded = true;
                VSProject vsproject = (VSProject)project.Object;
                foreach (VSLangProj.Reference reference in vsproject.References)
                {
                    if (reference.Name == "GalsaZa.WebDAV.Server")
                    {
                        return ProjectStatus.WebDavAlreadyAdded;
                    }
                    // A reference to System.Web or System.Web.Mvc marks a web application; a C#
                    // project without either one is rejected.
                    if (reference.Name == "System.Web" || reference.Name == "System.Web.Mvc")
                    {
                        canBeAdded = false;
                    }
                }
                if (!canBeAdded)
                    return ProjectStatus.WebDavCanBeAdded;
            }
            return ProjectStatus.WrongProjectType;
        }

        public static List<Guid> GetProjectTypeGuids(Project proj)
        {
            if (proj == null)
            {
                return null;
            }

            string projectTypeGuidsString = "";
            object service = null;
            IVsSolution sol = null;
            IVsHierarchy hier = null;
            IVsAggregatableProject aggrProj = null;
            int hr = 0;

            service = GetService(proj.DTE, typeof(IVsSolution));
            sol = (IVsSolution)service;
            // If the project lookup fails, the type string stays empty.
            hr = sol.GetProjectOfUniqueName(proj.UniqueName, out hier);

            if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
            {
                aggrProj = (IVsAggregatableProject)hier;
                hr = aggrProj.GetAggregateProjectTypeGuids(out projectTypeGuidsString);
            }
            // An empty type string gives an empty list.
            var projectTypeGuids = new List<Guid>(projectTypeGuidsString.Split(';').Length);
            foreach (string g in projectTypeGuidsString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                projectTypeGuids.Add(new Guid(g));
            return projectTypeGuids;
        }

        /// <summary>
        /// Gets the service object of the specified type
        /// </summary>
        /// <remarks>
        /// 
        /// Uses the Guid of the type to call the main GetService()
        /// 
        /// </remarks>
        /// <param name="serviceProvider">The service provider instance</param>
        /// <param name="type">The type of the service to request</param>
        /// <returns>Instance of the service, or null</returns>
        private static object GetService(object serviceProvider, System.Type type)
        {
            return GetService(serviceProvider, type.GUID);
        }

        /// <summary>
        /// Gets the service object of the specified type
        /// </summary>
        /// <remarks>
        /// Uses either the serviceProvider , via IOleServiceProvider,
        /// or the SVsServiceProvider to get the requested service.
        /// </remarks>
        /// <param name="serviceProviderObject">serviceProvider The service provider instance</param>
        /// <param name="guid">type The type of the service to request</param>
        /// <returns>Instance of the service, or null</returns>
        private static object GetService(object serviceProviderObject, System.Guid guid)
        {
            object service = null;
            OleInterop.IServiceProvider serviceProvider = null;
            IntPtr serviceIntPtr;
            int hr = 0;
            Guid g = guid;
            // The same GUID is used as both the service ID and the interface ID passed to
            // QueryService.
            Guid SIDSVsShell = g;

            serviceProvider = (OleInterop.IServiceProvider)serviceProviderObject;
            hr = serviceProvider.QueryService(ref g, ref SIDSVsShell, out serviceIntPtr);

            // If it failed, raise the matching exception.
            if (hr != Microsoft.VisualStudio.VSConstants.S_OK)
            {
                // A failed HRESULT becomes a managed exception, so callers get either an object or
                // null, never an error code.
                Marshal.ThrowExceptionForHR(hr);
            }
            else
            {
                if (!serviceIntPtr.Equals(IntPtr.Zero))
                {
                    // An instance of the proffered service was returned, so get its Object
                    // to return to the caller.
                    service = Marshal.GetObjectForIUnknown(serviceIntPtr);
                    // GetObjectForIUnknown keeps its own reference, so the raw pointer from
                    // QueryService is released here.
                    Marshal.Release(serviceIntPtr);
                }
            }
            return service;
        }


        /// <summary>
        /// Determines the full path of the project structure symbol table entry pointed to by the specified project.
        /// </summary>
        /// <param name="project">The unique name of the project being queried.</param>
        /// <returns>Full path of the project structure symbol table entry pointed to by the specified project.</returns>
        public static string GetFullPath(Project project)
        {
            string fullPath = project.Properties.Item("FullPath").Value.ToString();
            // For .csproj projects the project file name is added to the folder path; other
            // projects get a trailing backslash.
            if (project.FullName.EndsWith(".csproj", StringComparison.InvariantCultureIgnoreCase))
                fullPath = Path.Combine(fullPath, Path.GetFileName(project.FullName));
            else
            {
                fullPath = fullPath.TrimEnd('\\') + @"\";
            }
            return fullPath;
        }
    }

    static class EnvDTEProjectType
    {
        // https://www.simple-talk.com/dotnet/visual-studio/dte-in-visual-studio-automation-the-project-(page-1-of-2)/
        internal static Guid WebSite = new Guid("{E24C65DC-7377-472b-9ABA-BC803B73C61A}");
        /// <summary>
        /// Project type GUIDs used to accept web sites and web application projects.
        /// </summary>
        internal static Guid WebApplication = new Guid("{349C5851-65DF-11DA-9384-00065B846F21}");
    }
}
