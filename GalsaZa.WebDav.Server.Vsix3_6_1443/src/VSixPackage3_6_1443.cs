namespace GalsaZa.WebDav.Server.Vsix3_6_1443
{
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ComponentModel.Design;
    using EnvDTE;
    using EnvDTE80;
    using System.IO;
    using System.Reflection;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    // This attribute tells the PkgDef creation utility (CreatePkgDef.exe) that this class is
    // a package.
    [PackageRegistration(UseManagedResourcesOnly = true)]

    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration("#110", "#112", "3.6.1443", IconResourceID = 400)]

    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource("Menus.ctmenu", 1)]

    [System.Runtime.InteropServices.Guid(GuidList.guidVSPackage2012PkgString)]
    public sealed class VSixPackage3_6_1443 : Package
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VSixPackage3_6_1443"/> class.
        /// </summary>
        public VSixPackage3_6_1443()
        {
            Debug.WriteLine(string.Format("Entering constructor for: {0}", this.ToString()));
        }



        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation
        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Debug.WriteLine("Entering Initialize() of: {0}", this);
            // The base call must run first; GetService only returns shell services once the
            // package is sited and initialized.
            base.Initialize();

            // When the menu service is unavailable no command is registered, so the menu item
            // never runs or updates.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // Create the command for the menu item.
                CommandID menuCommandID = new CommandID(GuidList.guidWizardPackage2010Project, (int) PkgCmdIDList.AddGalsaZaWebDAVServerImpl);
                OleMenuCommand queryStatusMenuCommand = new OleMenuCommand(MenuItemCallback, menuCommandID);
                // BeforeQueryStatus runs each time the context menu opens, so the enabled state
                // follows the current selection and project references.
                queryStatusMenuCommand.BeforeQueryStatus += new EventHandler(queryStatusMenuCommand_BeforeQueryStatus);
                mcs.AddCommand(queryStatusMenuCommand);
            }
        }
        #endregion

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            try
            {
                // The check is repeated here because the command can still be invoked without the
                // menu being refreshed first.
                if (!WebDavCanBeAdded())
			    {
				    MessageBox.Show("WebDAV cannot be added for this project because it was already added.", "GalsaZa WebDAV Server Engine v3.6.1443");
				    return;
			    }

                String installFolder;
                // The value named after the package version holds the engine install folder; a
                // missing key or value both end up as null.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET"))
                    installFolder = key == null ? null : (String)key.GetValue("3.6.1443");

                if (installFolder == null) 
                {
                    MessageBox.Show("Registry record cannot be found: HKLM\\" + @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET" + " key: 3.6.1443" + System.Environment.NewLine + "Please reinstall."
                        ,"GalsaZa WebDAV Wizard");
                    return;
                }

                string connectAssemblyFile = Path.Combine(installFolder, @"bin\GalsaZa.WebDAV.Server.Wizard.dll");
                if (!File.Exists(connectAssemblyFile))
                {
                    MessageBox.Show("Probably GalsaZa WebDAV Server Engine v3.6.1443 was uninstalled. Please, uninstall this package from your Visual Studio TOOLS -> Extensions and Updates menu."
                        , "GalsaZa WebDAV Server Engine v3.6.1443");
                    return;
                }

                // Load the wizard assembly into the appdomain
                Assembly connectAssembly = Assembly.LoadFrom(connectAssemblyFile);
                // GetTypes throws if any type in the wizard assembly fails to load; the outer
                // catch then shows the exception text.
                Type[] types = connectAssembly.GetTypes();
                foreach (Type t in types)
                {
                    // Every matching type is run, so two Connect types in the wizard would start
                    // the wizard twice.
                    if (t.FullName.StartsWith("GalsaZa.WebDAV.Server.Wizard") && t.FullName.EndsWith("Connect"))
                        RunMethod(t, "RunVsix");
                }
            }
            catch(Exception ex)
            {
                // Exceptions are shown rather than rethrown so a failing wizard does not reach the
                // shell.
                MessageBox.Show(ex.ToString());
            }
        }

        private void RunMethod(Type t, string methodName)
        {
            MethodInfo mi = t.GetMethod(methodName);
            // dynamically create a connect object and pass it the current
            // DTE (via GetGlobalService)
            object obj = Activator.CreateInstance(t);
            // RunVsix must be public, take a single DTE2 argument and live on a type with a public
            // parameterless constructor; otherwise GetMethod returns null or CreateInstance
            // throws.
            mi.Invoke(obj, new object[] { Package.GetGlobalService(typeof(DTE)) as DTE2 });
        }

        private void queryStatusMenuCommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;

            if (menuCommand != null)
            {
                //get selected items in project context menu
                IVsMonitorSelection monitorSelection = (IVsMonitorSelection)Package.GetGlobalService(typeof(SVsShellMonitorSelection));
                uint itemCookie;
                IVsMultiItemSelect multiItemSelect;
                IntPtr hierarchyPtr, selectionContainerPtr;
                monitorSelection.GetCurrentSelection(out hierarchyPtr, out itemCookie, out multiItemSelect, out selectionContainerPtr);

                IVsHierarchy selectedHierarchy = Marshal.GetTypedObjectForIUnknown(hierarchyPtr, typeof(IVsHierarchy)) as IVsHierarchy;
                // The object holds its own reference, so the ones the selection handed out are released.
                Marshal.Release(hierarchyPtr);
                if (selectionContainerPtr != IntPtr.Zero)
                    Marshal.Release(selectionContainerPtr);
                if (selectedHierarchy != null)
                {
                    object selectedObject;
                    // The item name read here is not used; only the presence of a selected
                    // hierarchy decides whether the state is updated.
                    selectedHierarchy.GetProperty(itemCookie, (int)__VSHPROPID.VSHPROPID_Name, out selectedObject);
                    
                    // Disabling, rather than hiding, is the only effect here, because Visible is
                    // never set.
                    menuCommand.Enabled = WebDavCanBeAdded();
                }
            }
        }

        private bool WebDavCanBeAdded()
        {
            DTE2 dte = (DTE2)this.GetService(typeof(DTE));
            Array activeSolutionProjects = dte.ActiveSolutionProjects as Array;
            // With no active project the command is disabled.
            if (activeSolutionProjects == null || activeSolutionProjects.Length == 0) return false;

            // Only the first active project is checked when several are selected.
            var project = activeSolutionProjects.GetValue(0) as Project;

            return (project != null && !IsWebDavAlreadyAdded(project, dte));
        }

        public static bool IsWebDavAlreadyAdded(Project project, DTE2 dte)
        {
            //check for folder project (Website project), must be subfolder like Bin
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {
                // For a loaded website project FullName is its folder, so its parent directory is
                // combined with "bin".
                if (Directory.Exists(project.FullName))
                {
                    var binPath = Path.Combine(Path.GetDirectoryName(project.FullName), "bin");
                    if (File.Exists(Path.Combine(binPath, "GalsaZa.WebDAV.Server.dll")))
                    {
                        return true;
                    }
                }
                else 
                {
                    //if folder project is inside not yet loaded solution project
                    var nestedProjectLines = System.IO.File.ReadAllLines(dte.Solution.FullName);
                    foreach (var line in nestedProjectLines)
                    { 
                        if (line.Contains("SlnRelativePath"))
                        {
                            var relativePath = line.Split('"')[1];
                            var folder = Path.Combine(Path.GetDirectoryName(dte.Solution.FullName), relativePath);
                            // The whole folder tree is searched, so a copy of the engine DLL in
                            // any subfolder counts as already added.
                            if (Directory.EnumerateFiles(folder, "GalsaZa.WebDAV.Server.dll", SearchOption.AllDirectories).Any()) return true;
                        }
                    }
                }
            }

            // This kind GUID identifies C# projects.
            if (project.Kind == VSLangProj.PrjKind.prjKindCSharpProject)
            {
                //check .Net 4 Web application project references
                bool isWebApp = true;
                // A C# project with neither System.Web nor System.Web.Mvc referenced is treated as
                // not a web app and reported as already added, which disables the command.
                VSLangProj.VSProject vsProject = (VSLangProj.VSProject)project.Object;
                foreach (VSLangProj.Reference reference in vsProject.References)
                {
                    if (reference.Name == "GalsaZa.WebDAV.Server")
                    {
                        return true;
                    }
                    if (reference.Name == "System.Web" || reference.Name == "System.Web.Mvc")
                        isWebApp = false;
                }
                if (isWebApp) return true;
            }

            return false;
        }
    }
}
