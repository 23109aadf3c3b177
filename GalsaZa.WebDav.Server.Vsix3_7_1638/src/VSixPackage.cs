using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using EnvDTE;
using EnvDTE80;
using System.Collections.Generic;
using VSLangProj;
using System.Linq;

namespace GalsaZa.WebDav.Server.Vsix3_7_1638
{
  /// <summary>
  /// This is the class that implements the package exposed by this assembly.
  /// </summary>
  /// <remarks>
  /// The minimum requirement for a class to be considered a valid package for Visual Studio
  /// is to implement the IVsPackage interface and register itself with the shell.
  /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
  /// to do it: it derives from the Package class that provides the implementation of the
  /// IVsPackage interface and uses the registration attributes defined in the framework to
  /// register itself and its components with the shell. These attributes tell the pkgdef creation
  /// utility what data to put into .pkgdef file.
  /// </remarks>
  /// <remarks>
  /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
  /// </remarks>
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [ProvideMenuResource("Menus.ctmenu", 1)]
  [Guid(GuidList.guidVSPackage2012PkgString)]
  [InstalledProductRegistration("#110", "#112", "3.7.1638", IconResourceID = 400)]
  public sealed class VSixPackage3_7_1638 : Package
  {
    /// <summary>
    /// Default constructor of the package.
    /// Inside this method you can place any initialization code that does not require 
    /// any Visual Studio service because at this point the package object is created but 
    /// not sited yet inside Visual Studio environment. The place to do all the other 
    /// initialization is the Initialize method.
    /// </summary>
    public VSixPackage3_7_1638()
    {
      Debug.WriteLine("Entering constructor for: {0}", this.ToString());
    }

    /// <summary>
    /// Initialization of the package; this method is called right after the package is sited, so this is the place
    /// where you can put all the initialization code that rely on services provided by VisualStudio.
    /// </summary>
    protected override void Initialize()
    {
      Debug.WriteLine("Entering Initialize() of: {0}", this);
      base.Initialize();

      // Add our command handlers for menu (commands must exist in the .vsct file)
      OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
      if (null != mcs)
      {
        // Create the command for the menu item.
        CommandID menuCommandID = new CommandID(GuidList.guidWizardPackage2010Project, (int)PkgCmdIDList.AddGalsaZaWebDAVServerImpl);
        OleMenuCommand menuItem = new OleMenuCommand(MenuItemCallback, menuCommandID);
        // Enabled state is recomputed each time the shell queries the command, so it follows the
        // currently selected project.
        menuItem.BeforeQueryStatus += queryStatusMenuCommand_BeforeQueryStatus;
        mcs.AddCommand(menuItem);
      }
    }



    /// <summary>
    /// This function is the callback used to execute a command when the a menu item is clicked.
    /// See the Initialize method to see how the menu item is associated to this function using
    /// the OleMenuCommandService service and the MenuCommand class.
    /// </summary>
    private void MenuItemCallback(object sender, EventArgs e)
    {
      try
      {
        // The status is checked again on click because the selection may have changed after the
        // menu was shown.
        ProjectStatus status = WebDavCanBeAdded();
        switch(status)
        {
          case ProjectStatus.WebDavCanBeAdded:
            break;
          case ProjectStatus.WebDavAlreadyAdded:
            MessageBox.Show("WebDAV server implementation cannot be added to this project because it was already added.", "GalsaZa WebDAV Server Engine v3.7.1638");
            return;
          case ProjectStatus.WrongLanguage:
            MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v3.7.1638");
            return;
          case ProjectStatus.WrongProjectType:
            MessageBox.Show("WebDAV server implementation can be added to C# Web applications and Web sites only.", "GalsaZa WebDAV Server Engine v3.7.1638");
            return;
        }


        string regKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET";
        string regBinPath;
        // A missing key and a missing value both end up as null here and produce the same message.
        using(RegistryKey engineKey = Registry.LocalMachine.OpenSubKey(regKey))
          regBinPath = null == engineKey ? null : (string)engineKey.GetValue("3.7.1638");

        if(null == regBinPath)
        {
          MessageBox.Show("Registry record cannot be found: HKLM\\" + regKey + " key: 3.7.1638" + Environment.NewLine + "Please reinstall.", "GalsaZa WebDAV Wizard");
          return;
        }

        // The value read from the registry is treated as the install folder; the wizard sits in
        // its bin subfolder.
        string WizardDLL = Path.Combine(regBinPath, @"bin\GalsaZa.WebDAV.Server.Wizard.dll");

        if(!File.Exists(WizardDLL))
        {
          MessageBox.Show("Probably GalsaZa WebDAV Server Engine v3.7.1638 was uninstalled. Please, uninstall this package from your Visual Studio TOOLS -> Extensions and Updates menu.", "GalsaZa WebDAV Server Engine v3.7.1638");
          return;
        }

        Assembly assWizard = Assembly.LoadFrom(WizardDLL);

        Type[] asmTypes = assWizard.GetTypes();

        foreach(Type t in asmTypes)
        {
          // Every type whose full name matches both the prefix and the suffix is started, so
          // several matches run the wizard several times.
          if(t.FullName.StartsWith("GalsaZa.WebDAV.Server.Wizard") && t.FullName.EndsWith("Connect"))
            RunMethod(t, "RunVsix");
        }
      }
      catch(Exception ex)
      {
        // Any failure, including registry, loading or wizard errors, is shown to the user rather
        // than reaching the shell.
        System.Windows.Forms.MessageBox.Show(ex.ToString());
      }
    }

    private void RunMethod(Type t, string methodName)
    {
      MethodInfo method = t.GetMethod(methodName);
      object connect = Activator.CreateInstance(t);
      // The wizard receives the automation object; RunVsix is looked up as a public instance
      // method taking one argument.
      method.Invoke(connect, new object[] {GetGlobalService(typeof(DTE)) as DTE2});
    }

    private void queryStatusMenuCommand_BeforeQueryStatus(object sender, EventArgs e)
    {
      OleMenuCommand menuCommand = sender as OleMenuCommand;
      if(null != menuCommand)
      {
        // Only the CanBeAdded status enables the command; the other statuses disable it.
        menuCommand.Enabled = WebDavCanBeAdded() == ProjectStatus.WebDavCanBeAdded;
      }
    }

    private ProjectStatus WebDavCanBeAdded()
    {
      DTE2 dte = (DTE2)GetService(typeof(DTE));
      Array activeSolutionProjects = dte.ActiveSolutionProjects as Array;
      // With nothing selected in Solution Explorer the command is treated as not applicable.
      if(null == activeSolutionProjects || 0 == activeSolutionProjects.Length)
        return ProjectStatus.WrongProjectType;

      // Only the first selected project is examined when several are selected.
      Project project = activeSolutionProjects.GetValue(0) as Project;

      if(null != project)
        return GetProjectStatus(project, dte);

      return ProjectStatus.WrongProjectType;
    }

    public static ProjectStatus GetProjectStatus(Project project, DTE2 dte)
    {
      List<Guid> obTypeGuids = GetProjectTypeGuids(project);
      bool webSite = obTypeGuids.Contains(EnvDTEProjectType.WebSite);
      bool webApplication = obTypeGuids.Contains(EnvDTEProjectType.WebApplication);

      if(!(webSite || webApplication))
      {
        return ProjectStatus.WrongProjectType;
      }
      else
      {
        // This kind is the same GUID as EnvDTEProjectType.WebSite, so this branch handles web
        // sites.
        if(project.Kind ==  "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
        {
          // A null code model is let through, so a web site with no code model is not rejected for
          // language.
          if (null != project.CodeModel && CodeModelLanguageConstants.vsCMLanguageCSharp != project.CodeModel.Language)
          {
            return ProjectStatus.WrongLanguage;
          }

          // For a file-system web site the full name is its folder; this looks in the bin folder
          // beside that folder's path.
          if(Directory.Exists(project.FullName))
          {
            string rootFolder = Path.Combine(Path.GetDirectoryName(project.FullName), "bin");

            if(File.Exists(Path.Combine(rootFolder, "GalsaZa.WebDAV.Server.dll")))
            {
              return ProjectStatus.WebDavAlreadyAdded;
            }
          }
          else
          {
            // Otherwise the web site location is taken from the SlnRelativePath entry in the
            // solution file, and the whole tree below it is searched for the library.
            string[] lines = File.ReadAllLines(dte.Solution.FullName);
            foreach(string line in lines)
            {
              if(line.Contains("SlnRelativePath"))
              {
                // The relative path is the first quoted part of the line; a line without quotes
                // throws here.
                string relpath = line.Split('"')[1];
                string rootFolder = Path.Combine(Path.GetDirectoryName(dte.Solution.FullName), relpath);

                if(Directory.EnumerateFiles(rootFolder, "GalsaZa.WebDAV.Server.dll", SearchOption.AllDirectories).Any())
                  return ProjectStatus.WebDavAlreadyAdded;
              }
            }
          }
          return ProjectStatus.WebDavCanBeAdded;
        }
        else if(project.Kind == PrjKind.prjKindCSharpProject)
        {
          bool seemsWebApp = true;

          foreach(Reference reference in ((VSProject)project.Object).References)
          {
            if(reference.Name == "GalsaZa.WebDAV.Server")
            {
              return ProjectStatus.WebDavAlreadyAdded;
            }

            // The flag is cleared on a System.Web or System.Web.Mvc reference, and a cleared flag
            // makes the project eligible.
            if(reference.Name == "System.Web" || reference.Name == "System.Web.Mvc")
            {
              seemsWebApp = false;
            }
          }

          if(!seemsWebApp)
            return ProjectStatus.WebDavCanBeAdded;

          return ProjectStatus.WrongProjectType;
        }
        else
        {
          return ProjectStatus.WrongProjectType;
        }
      }
    }

    /// <summary>
    /// Gets the Guids armed these value we can determine the 
    /// project type, ex: Is the selected project a C# Project or a Visual Basic project
    /// </summary>
    public static List<Guid> GetProjectTypeGuids(Project proj)
    {
      // Returns null for a null project; the caller then fails on Contains.
      if(null == proj)
        return null;

      string result = "";
      object service = null;
      IVsSolution solution = null;
      IVsHierarchy hierarchy = null;
      IVsAggregatableProject aggregatableProject = null;
      int hr = 0;

      service = GetService(proj.DTE, typeof(IVsSolution));
      solution = (IVsSolution)service;
      hr = solution.GetProjectOfUniqueName(proj.UniqueName, out hierarchy);

      // On failure the result stays empty, and splitting it yields no token.
      if(VSConstants.S_OK == hr)
      {
        aggregatableProject = (IVsAggregatableProject)hierarchy;
        hr = aggregatableProject.GetAggregateProjectTypeGuids(out result);
      }

      var guids = result.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      List<Guid> lstFound = new List<Guid>(guids.Length);
      foreach(string guidtoken in guids)
      {
        lstFound.Add(new Guid(guidtoken));
      }
      return lstFound;
    }

    private static object GetService(object serviceProvider, Type type)
    {
      // The interface type's GUID is used both as service ID and as interface ID.
      return GetService(serviceProvider, type.GUID);
    }

    private static object GetService(object serviceProviderObject, Guid guid)
    {
      object service = null;
      Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = null;

      IntPtr serviceIntPtr;
      int result = 0;

      Guid SIDGuid;
      Guid IIDGuid = Guid.Empty;
      SIDGuid = guid;
      IIDGuid = SIDGuid;

      serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProviderObject;
      result = serviceProvider.QueryService(ref SIDGuid, ref IIDGuid, out serviceIntPtr);

      if(VSConstants.S_OK != result)
      {
        // A failing HRESULT is raised as an exception; the shell service is never returned null in
        // that case.
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(result);
      }
      else if(!IntPtr.Zero.Equals(serviceIntPtr))
      {
        service = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(serviceIntPtr);
        // GetObjectForIUnknown holds its own reference, so the one from QueryService is released
        // here.
        System.Runtime.InteropServices.Marshal.Release(serviceIntPtr);
      }

      return service;
    }
    public static string GetFullPath(Project project)
    {
      string fullPath = project.Properties.Item("FullPath").Value.ToString();

      // For a .csproj the file name is appended to the folder; otherwise the folder is returned
      // with exactly one trailing backslash.
      if(project.FullName.EndsWith(".csproj", StringComparison.InvariantCultureIgnoreCase))
      {
        fullPath = Path.Combine(fullPath, Path.GetFileName(project.FullName));
      }
      else
      {
        fullPath = fullPath.TrimEnd('\\') + '\\';
      }

      return fullPath;
    }
  }

  internal static class EnvDTEProjectType
  {
    internal static Guid WebSite = new Guid("{E24C65DC-7377-472b-9ABA-BC803B73C61A}");
    internal static Guid WebApplication = new Guid("{349C5851-65DF-11DA-9384-00065B846F21}");
  }
}
