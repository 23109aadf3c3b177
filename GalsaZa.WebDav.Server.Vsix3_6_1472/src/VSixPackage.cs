using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Linq;

namespace GalsaZa.WebDav.Server.Vsix3_6_1472
{
    static class GuidList
    {
        public const string guidVSPackage2012PkgString = "9a542fee-d587-4eb8-bc24-7d87c5bc09c4";
        public const string guidVSPackage2012CmdSetString = "dd0eba23-347d-4b2d-ac28-b57d10c93588";

        /// <summary>
        /// Same value as guidVSPackage2012CmdSetString, so the command registered in Initialize
        /// belongs to the command set declared in the .vsct file.
        /// </summary>
        public static readonly Guid guidWizardPackage2010Project = new Guid("dd0eba23-347d-4b2d-ac28-b57d10c93588");
    };

    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// </summary>
    /// <remarks>
    ///To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </remarks>
    [InstalledProductRegistration("#110", "#112", "3.6.1472", IconResourceID = 400)]
    [Guid(GuidList.guidVSPackage2012PkgString)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    public sealed class VSixPackage3_6_1472 : Microsoft.VisualStudio.Shell.Package
    {
        public VSixPackage3_6_1472()
        {
            Debug.WriteLine(string.Format("Entering constructor for: {0}", this.ToString()));
        }

        /// <summary>
        /// Runs after the shell has sited the package, so GetService can return shell services here
        /// but not in the constructor.
        /// </summary>
        protected override void Initialize()
        {
            Debug.WriteLine(string.Format("Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service the command is never registered and the menu item
            // does nothing.
            if (null != mcs)
            {
                // Create the command for the tool window
                CommandID toolwndCommandID = new CommandID(GuidList.guidWizardPackage2010Project, (int)PkgCmdIDList.AddGalsaZaWebDAVServerImpl);
                OleMenuCommand menuToolWin = new OleMenuCommand(MenuItemCallback, toolwndCommandID);
                // The enabled state is computed each time the shell asks, so it follows the
                // current selection and the project's references.
                menuToolWin.BeforeQueryStatus += new EventHandler(queryStatusMenuCommand_BeforeQueryStatus);
                mcs.AddCommand(menuToolWin);
            }

            
            
        }



        /// <summary>
        /// Runs the installed wizard for the selected project after checking again whether WebDAV
        /// can be added, since the state may have changed after the menu was shown.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            try
            {
                if (!WebDavCanBeAdded())
                {
                    System.Windows.Forms.MessageBox.Show("WebDAV cannot be added for this project because it was already added.", "GalsaZa WebDAV Server Engine v3.6.1472");
                    return;
                }
                string sRegKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET";

                string installDir;
                // The install folder is stored as a value named after the product version, so each
                // installed version has its own entry under the same key.
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sRegKey))
                    installDir = regKey == null ? null : (string)regKey.GetValue("3.6.1472");
                if (installDir == null)
                {
                    System.Windows.Forms.MessageBox.Show("Registry record cannot be found: HKLM\\" + sRegKey + " key: " +
                        "3.6.1472"+ Environment.NewLine + "Please reinstall.", "GalsaZa WebDAV Wizard");
                    return;
                }
                var vixExtensionDll = Path.Combine(installDir, @"bin\GalsaZa.WebDAV.Server.Wizard.dll");
                // The registry entry can outlive the files it points to, so the wizard assembly is
                // checked on disk before loading.
                if (!File.Exists(vixExtensionDll))
                {
                    System.Windows.Forms.MessageBox.Show("Probably GalsaZa WebDAV Server Engine v3.6.1472 was uninstalled. Please, uninstall this package from your Visual Studio TOOLS -> Extensions and Updates menu.", "GalsaZa WebDAV Server Engine v3.6.1472");
                    return;
                }

                var assembly = Assembly.LoadFrom(vixExtensionDll);
                var types = assembly.GetTypes();
                // Every type whose full name starts with the wizard namespace and ends with
                // "Connect" is run, so more than one match runs the wizard more than once.
                foreach (var t in types)
                {
                    if (t.FullName.StartsWith("GalsaZa.WebDAV.Server.Wizard") && t.FullName.EndsWith("Connect"))
                        RunMethod(t, "RunVsix");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including load or reflection errors from the wizard, is reported to
                // the user instead of reaching the shell.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Creates the type with its parameterless constructor and calls the public method with the
        /// DTE2 automation object as its only argument.
        /// </summary>
        private void RunMethod(Type t, string methodName)
        {
            var t_runExt = t.GetMethod(methodName);
            var runExtObject = Activator.CreateInstance(t);
            t_runExt.Invoke(runExtObject, new object[] 
            {
                Package.GetGlobalService(typeof(DTE)) as DTE2
            }
            );
        }


        void queryStatusMenuCommand_BeforeQueryStatus(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                uint itemid;
                IVsMultiItemSelect p;
                IntPtr hierarchyPtr;
                IntPtr selectionContainerPtr;
                IVsMonitorSelection ms = (IVsMonitorSelection)Package.GetGlobalService(typeof(SVsShellMonitorSelection));
                ms.GetCurrentSelection(out hierarchyPtr, out itemid, out p, out selectionContainerPtr);

                var v2Hierarchy = System.Runtime.InteropServices.Marshal.GetTypedObjectForIUnknown(hierarchyPtr, typeof(IVsHierarchy)) as IVsHierarchy;
                // The object holds its own reference, so the ones the selection handed out are released.
                System.Runtime.InteropServices.Marshal.Release(hierarchyPtr);
                if (selectionContainerPtr != IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.Release(selectionContainerPtr);

                if (v2Hierarchy != null)
                {
                    object value = null;
                    v2Hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Name, out value);

                    // Stays disabled when the selection has no hierarchy, because Enabled is only
                    // set here.
                    menuCommand.Enabled = WebDavCanBeAdded();
                }
            }
        }

        /// <summary>
        /// Returns true if WebDAV can be added to selected in the Solution Explorer project.
        /// </summary>
        private bool WebDavCanBeAdded()
        {
            // Only the first of the active solution projects is checked; a null or empty array
            // means nothing usable is selected.
            DTE2 dte = (DTE2)GetService(typeof(DTE));
            Array projects = dte.ActiveSolutionProjects as Array;

            if (projects == null || projects.Length == 0) return false;

            var project = projects.GetValue(0) as Project;

            if (project != null && !IsWebDavAlreadyAdded(project, dte))
            {
                    return true;
            }
            return false; ;
        }

        /// <summary>
        /// Checks if the GalsaZa.WebDAV.Server.dll reference is already added to this project.
        /// </summary>
        /// <param name="project">Project to check.</param>
        /// <param name="dte">Visual Studio DTE2.</param>
        /// <returns><strong>True</strong> if project is already enabled for WebDAV.</returns>
        /// <remarks>Supports web site and C# projects.</remarks>
        public static bool IsWebDavAlreadyAdded(Project project, DTE2 dte)
        {
            // Web site
            if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
            {
                // FullName of a file-system web site is a folder; the bin folder is looked up next
                // to that path.
                if (Directory.Exists(project.FullName))
                {
                    string binDir = Path.Combine(Path.GetDirectoryName(project.FullName), "bin");
                    if (File.Exists(Path.Combine(binDir, "GalsaZa.WebDAV.Server.dll")))
                    {
                        return true;
                    }
                }
                else //Folder or project URL.
                {
                    // For a folder or URL web site, the solution file is read for its
                    // SlnRelativePath entries to find the site's folder.
                    string[] allLines = File.ReadAllLines(dte.Solution.FullName);
                    for (int i = 0; i < allLines.Length; i++)
                    {
                        string line = allLines[i];
                        if (line.Contains("SlnRelativePath"))
                        {
                            // Takes the text between the first pair of double quotes on the line
                            // as a path relative to the solution folder.
                            string relativePath = line.Split(new char[] { '"' })[1];
                            string absolutePath = Path.Combine(Path.GetDirectoryName(dte.Solution.FullName), relativePath);
                            // Searches all subfolders, so a copy of the library anywhere under the
                            // site counts as added.
                            bool found = Directory.EnumerateFiles(absolutePath, "GalsaZa.WebDAV.Server.dll", SearchOption.AllDirectories).Any();
                            if (found) return true;
                        }
                    }
                }

            }
            
            // C# project
            if (project.Kind == VSLangProj.PrjKind.prjKindCSharpProject)
            {
                // Starts true and is cleared by a System.Web or System.Web.Mvc reference, so a C#
                // project without either is reported as already added and the command is disabled
                // for it.
                bool webMvcRefFound = true;
                VSLangProj.VSProject proj = (VSLangProj.VSProject)project.Object;
                foreach (VSLangProj.Reference reference in proj.References)
                {
                    if (reference.Name == "GalsaZa.WebDAV.Server")
                    {
                        return true;
                    }

                    if (reference.Name == "System.Web" || reference.Name == "System.Web.Mvc")
                    {
                        webMvcRefFound = false;
                    }
                }
                if (webMvcRefFound) return true;

            }

            // Project kinds other than web site and C# report false here.
            return false;
        }
    }
}
