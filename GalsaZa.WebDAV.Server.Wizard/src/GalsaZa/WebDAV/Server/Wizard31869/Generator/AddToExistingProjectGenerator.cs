/*
 * Adds a generated WebDAV server implementation to a project already open in Visual Studio,
 * working through the EnvDTE automation model. The constructor fills the inherited Params from the
 * project: its name, folders, Web.config authentication mode and routing, and target framework.
 * Generate asks once about clearing read-only flags on Web.config and the project file, then runs
 * TemplateProcessor, rolling it back and rethrowing if it fails. Afterwards it adds the server DLL
 * reference, the generated files and the start settings to the project. Progress and rollback
 * messages go both to the caller's log and to the StepFinal view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;

using EnvDTE;
using VSLangProj;

using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;


namespace GalsaZa.WebDAV.Server.Wizard31869.Generator
{
	public class AddToExistingProjectGenerator : GeneratorBase
	{
		private readonly Project project;
		StepFinal v;

		/// <summary>
		/// For projects of the kind matched by this GUID, the server counts as added when a file
		/// with the DLL's name exists in bin under the project's full path. For C# projects, it
		/// counts as added when a reference carries the DLL's file name without extension. Other
		/// kinds give false.
		/// </summary>
		public static bool IsWebDavAlreadyAdded(Project project)
		{
			if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
			{
				string binDir = Path.Combine(project.GetFullPath(), "bin");
				if (File.Exists(Path.Combine(binDir, Path.GetFileName(Config.PathToGalsaZaWebDavDll))))
				{
					return true;
				}
			}

			if (project.Kind == PrjKind.prjKindCSharpProject)
			{
				VSProject vsProj = (VSProject)project.Object;
				foreach (Reference refItem in vsProj.References)
				{
					if (refItem.Name == Path.GetFileNameWithoutExtension(Config.PathToGalsaZaWebDavDll))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Stays null until the user answers the read-only prompt, and that answer then holds for
		/// every later file handled by this generator.
		/// </summary>
		private bool? overwriteReadonlyFiles = null;

		public AddToExistingProjectGenerator(Project project, string license)
		{
			this.project = project;
			Params.WebConfigAuthMode = ReadAuthModeFromWebConfig(Path.GetDirectoryName(project.GetFullPath()));
			Params.DontGenerateProjectFiles = true;

			// "C:\Src\Shop\Shop.csproj" gives "Shop.WebDAVServerImpl". The trim lets a folder path
			// such as "C:\Sites\Shop\" give "Shop" instead of an empty name.
			Params.ProjectName = Path.GetFileNameWithoutExtension(project.GetFullPath().TrimEnd('\\')) + ".WebDAVServerImpl";

			Params.License = license;
			Params.PathToGalsaZaWebDavDll = Config.PathToGalsaZaWebDavDll;
			Params.ProjectRootFolder = Path.GetDirectoryName(project.GetFullPath());
			Params.SqlConnectionString = "data source=.\\SQLEXPRESS;Integrated Security=SSPI;AttachDBFilename=|DataDirectory|\\WebDav\\DB\\webdav.mdf;User Instance=true";
			Params.AuthStorage = AuthenticationStorage.SQLServer;
			Params.Hosting = HostingEnvironment.None;
			Params.SampleModelPath = Config.SampleModelPath;
			Params.GenerateStorage = true;
			Params.DualModeAuthentication = true;
			Params.ConfigureMembershipProviderIfNeeded = false;

			string targetFW = project.Properties.Item("TargetFrameworkMoniker").Value.ToString();
			// The moniker's version, e.g. ".NETFramework,Version=v4.5" gives "4.5" and "v4.7.2" gives "4.7.2".
			Params.TargetFramework = new System.Runtime.Versioning.FrameworkName(targetFW).Version.ToString();

			// AddRoutingConfig is set only when Web.config exists beside the project; otherwise
			// Params keeps the value it already had.
			string webConfigPath = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "Web.config");
			if (File.Exists(webConfigPath))
			{
				Params.AddRoutingConfig = File.ReadAllText(webConfigPath).IndexOf("System.Web.Routing") > 0;
			}

			// OutputDir and LogPath are set only for these two project kinds; any other kind keeps
			// whatever Params already holds.
			if (project.Kind == "{E24C65DC-7377-472b-9ABA-BC803B73C61A}")
			{
				Params.OutputDir = Path.Combine(project.GetFullPath(), "App_Code\\WebDAVServerImpl");
				Params.LogPath = Path.Combine(project.GetFullPath(), "App_Data\\WebDav\\Logs");
			}

			if (project.Kind == PrjKind.prjKindCSharpProject)
			{
				Params.OutputDir = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "WebDAVServerImpl");
				Params.LogPath = Path.Combine(Path.GetDirectoryName(project.GetFullPath()), "App_Data\\WebDav\\Logs");
			}
		}

		/// <summary>
		/// Rollback messages reach the view through the same delegate as progress messages, told
		/// apart by a leading '-'.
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
		/// Clears only the given bits, so ReadOnly|Archive with ReadOnly removed leaves Archive.
		/// </summary>
		private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
		{
			return attributes & ~attributesToRemove;
		}

		public override bool Generate(Action<string> logMessage, object view)
		{
			TemplateProcessor tp = new TemplateProcessor();
			v = view as StepFinal;
			tp.OnMessage += logMessage;
			tp.OnMessage += StepForward;
			tp.OnRollback += RollBackStep;

			// Both files are checked before either is changed, so the single prompt in
			// MakeFileWritable can list every read-only file at once.
			List<string> wasReadOnly = new List<string>(2);
			FormReadOnlyList(new string[] { GetFilePathByName("Web.config"), project.GetFullPath() }, wasReadOnly);
			bool webConfigWasWritable = MakeFileWritable(GetFilePathByName("Web.config"), wasReadOnly);
			// Refusing for Web.config or the project file stops here, before any file is generated.
			if (!webConfigWasWritable) return false;
			
			if (!MakeFileWritable(project.GetFullPath(), wasReadOnly)) return false;

			try
			{
				tp.ProcessTemplate(Params);
			}
			catch
			{
				// Undoes what the template processor has written so far before the exception
				// reaches the caller, and nothing after this point runs.
				tp.RollBack();
				throw;
			}

			// Web sites get their references through the VsWebSite model followed by a Refresh.
			// The DirectoryServices assemblies are added from the GAC only when ACL is on with
			// Active Directory storage.
			if (project.Object is VsWebSite.VSWebSite)
			{
				VsWebSite.VSWebSite webSite = project.Object as VsWebSite.VSWebSite;

				logMessage("Adding references to GalsaZa.WebDav.Server.dll");
				webSite.References.AddFromFile(Params.PathToGalsaZaWebDavDll);

				if (Params.ACL && Params.Storage == StorageType.ActiveDirectory)
				{
					logMessage("Adding references to System.DirectoryServices.*");
					webSite.References.AddFromGAC("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
					webSite.References.AddFromGAC("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
				}

				webSite.Refresh();
			}

			if (project.Kind == PrjKind.prjKindCSharpProject)
			{
				logMessage("Adding references to GalsaZa.WebDAV.Server.dll");
				VSProject proj = (VSProject)project.Object;
				proj.References.Add(Params.PathToGalsaZaWebDavDll);

				if (Params.ACL && Params.Storage == StorageType.ActiveDirectory)
				{
					logMessage("Adding references to System.DirectoryServices.*");
					proj.References.Add("System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B03F5F7F11D50A3A");
					proj.References.Add("System.DirectoryServices.AccountManagement, Version=4.0.0.0, Culture=neutral, PublicKeyToken=B77A5C561934E089");
				}

				// AddFromDirectory brings in everything under OutputDir. The loop then adds the
				// generated files outside that folder one by one, skipping the .csproj.
				project.ProjectItems.AddFromDirectory(Params.OutputDir);

				foreach (string filePath in tp.FilesGenerated.Values)
				{
					if (Path.GetExtension(filePath).ToLower() != ".csproj" &&
						!filePath.StartsWith(Params.OutputDir, StringComparison.InvariantCultureIgnoreCase))
					{
						project.ProjectItems.AddFromFile(filePath);
					}
				}
			}

			// Start settings depend on the project type GUIDs: web sites use StartAction and
			// related properties, web applications use the WebApplication.* properties. Opening
			// the WebDAV folder takes precedence over an external start program, and "/DAV/"
			// becomes the start page "DAV/". The fixed port is applied only together with a start
			// program and only when the port is above zero.
			List<Guid> projTypes = project.GetProjectTypeGuids();
			if (Params.OpenWebDAVFolder)
			{
				if (projTypes.Contains(EnvDTEProjectType.WebSite))
				{
					logMessage("Setting Web Site Start Action");
					project.Properties.Item("StartAction").Value = 1;
					project.Properties.Item("StartPage").Value = Params.DavUrlPrefix.TrimStart('/');
				}
				else if (projTypes.Contains(EnvDTEProjectType.WebApplication))
				{
					logMessage("Setting Web Application Start Action");
					project.Properties.Item("WebApplication.DebugStartAction").Value = 1;
					project.Properties.Item("WebApplication.StartPageUrl").Value = Params.DavUrlPrefix.TrimStart('/');
				}
			}
			else if (!string.IsNullOrEmpty(Params.StartProgram))
			{
				if (projTypes.Contains(EnvDTEProjectType.WebSite))
				{
					logMessage("Setting Web Site Start Action");
					project.Properties.Item("StartAction").Value = 2;
					project.Properties.Item("StartProgram").Value = Params.StartProgram;
					project.Properties.Item("StartArguments").Value = Params.StartArguments;
					if (Params.FixedDevelopmentServerPort > 0)
					{
						logMessage("Setting fixed development server port");
						project.Properties.Item("EnableVsWebServerDynamicPort").Value = false;
						project.Properties.Item("VsWebServerPort").Value = Params.FixedDevelopmentServerPort;
					}
				}
				else if (projTypes.Contains(EnvDTEProjectType.WebApplication))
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

			// Projects other than web sites are saved back to their own path so the added
			// references and items are written to the project file.
			if (!projTypes.Contains(EnvDTEProjectType.WebSite))
				project.SaveAs(project.GetFullPath());

			return true;
		}

		/// <summary>
		/// Adds to wasReadOnly each listed file that has the ReadOnly attribute set;
		/// File.GetAttributes throws for a path that does not exist.
		/// </summary>
		private void FormReadOnlyList(string[] fileList, List<string> wasReadOnly)
		{
			foreach (string file in fileList)
			{
				if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					wasReadOnly.Add(file);
			}
		}

		/// <summary>
		/// Asks the user whether to remove the read-only attribute for a file.
		/// Removes the read-only attribute if the user agreed.
		/// Returns 'false' if the file is read-only and the user didn't agree, otherwise 'true'.
		/// </summary>
		private bool MakeFileWritable(string filePath, List<string> wasReadOnly)
		{
			// Files not in wasReadOnly pass unchanged. The prompt is shown at most once per
			// generator, and answering No makes this call and every later one return false.
			if (wasReadOnly.Contains(filePath))
			{
				if (!overwriteReadonlyFiles.HasValue)
				{
					StringBuilder fileNames = new StringBuilder();
					foreach (string fileName in wasReadOnly)
						fileNames.AppendFormat("    \"{0}\"{1}", Path.GetFileName(fileName), Environment.NewLine);

					DialogResult res = MessageBox.Show(null, "The following files are marked as read-only, but need to be modified by the wizard:" +
						Environment.NewLine + fileNames + "Remove the read-only flag and modify these files?",
						WizardForm.FormHeader,
						MessageBoxButtons.YesNo);

					overwriteReadonlyFiles = res == DialogResult.Yes;
				}

				if (!(bool)overwriteReadonlyFiles)
					return false;

				File.SetAttributes(filePath, RemoveAttribute(File.GetAttributes(filePath), FileAttributes.ReadOnly));
			}

			return true;
		}

		/// <summary>
		/// Uses the item's first file name when the item has no open document but has files;
		/// otherwise it uses the open document's full path.
		/// </summary>
		private string GetFilePathByName(string fileName)
		{
			if (project.ProjectItems.Item(fileName).Document == null && project.ProjectItems.Item(fileName).FileCount > 0)
			{
				return project.ProjectItems.Item(fileName).FileNames[0];
			}
			else return project.ProjectItems.Item(fileName).Document.FullName;
		}

		/// <summary>
		/// Reads Web.config in &lt;path&gt; and returns the value of authentication/mode element.
		/// Silently returns null in case of error.
		/// </summary>
		private static string ReadAuthModeFromWebConfig(string projPath)
		{
			string webConfig = Path.Combine(projPath, "web.config");
			if (File.Exists(webConfig)) return GetMode(webConfig);
			return null;
		}

		/// <summary>
		/// Any failure, such as invalid XML, a missing authentication element or no mode attribute,
		/// ends in the catch and yields null.
		/// </summary>
		private static string GetMode(string file)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(file);
				XmlNode authNode = xmlDoc.DocumentElement.SelectSingleNode("/configuration/system.web/authentication");
				return authNode.Attributes["mode"].InnerText;
			}
			catch (Exception)
			{ }
			return null;
		}
	}
}
