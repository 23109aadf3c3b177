/*
 * Creates a new WebDAV server web project from templates and puts it into a Visual Studio
 * solution. The constructor fills Params from the requested name, folder, framework and license.
 * Generate runs TemplateProcessor, creates a solution if none is loaded, patches the generated
 * .csproj with ConvertProjectTo2012, and adds the project through EnvDTE. If the solution refuses
 * the project, the solution is saved under a new name and AddNewProject writes the project entry
 * directly into its text. The string constants are the text pieces those two rewriters insert.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using EnvDTE80;
using EnvDTE;

using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;

namespace GalsaZa.WebDAV.Server.Wizard31869.Generator
{
	public class NewProjectGenerator : GeneratorBase
	{
		#region Project and solution content
		/// <summary>
		/// Inserted after the solution's "Global" line. Each placeholder gets the same GUID as the
		/// project entry built from projPart, so these configurations apply to that project.
		/// </summary>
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
		private const string importProject = "  <Import Project=\"$(MSBuildExtensionsPath)\\$(MSBuildToolsVersion)\\Microsoft.Common.props\" Condition=\"Exists('$(MSBuildExtensionsPath)\\$(MSBuildToolsVersion)\\Microsoft.Common.props')\" />";
		private const string propertyGroup = @"  <PropertyGroup>
    <VisualStudioVersion Condition=""'$(VisualStudioVersion)' == ''"">10.0</VisualStudioVersion>
    <VSToolsPath Condition=""'$(VSToolsPath)' == ''"">$(MSBuildExtensionsPath32)\Microsoft\VisualStudio\v$(VisualStudioVersion)</VSToolsPath>
  </PropertyGroup>";
		private const string imports = "  <Import Project=\"$(VSToolsPath)\\WebApplications\\Microsoft.WebApplication.targets\" Condition=\"'$(VSToolsPath)' != ''\" />";

		/// <summary>
		/// AddNewProject fills the placeholders: the type GUID read from the project file, the
		/// project name, the path relative to the solution, and a fresh project GUID.
		/// </summary>
		private static string projPart =
@"Project(""{[PROJECT-GUID]}"") = ""[PROJ-NAME]"", ""[PROJ-PATH]"", ""{[PUT-GUID-HERE]}""
EndProject";
		#endregion

		readonly EnvDTE.DTE dte;
		readonly string solutionName;

		public NewProjectGenerator(EnvDTE.DTE dte, string projectName, string projectPath, string solutionName, string targetFramework, string license)
		{
			this.solutionName = solutionName;
			this.dte = dte;

			Params.ProjectName = projectName;
			Params.OutputDir = projectPath;

			Params.License = license;
			Params.PathToGalsaZaWebDavDll = Config.PathToGalsaZaWebDavDll;
			Params.ProjectRootFolder = projectPath;
			Params.SqlConnectionString = "data source=.\\SQLEXPRESS;Integrated Security=SSPI;AttachDBFilename=|DataDirectory|\\WebDav\\DB\\webdav.mdf;User Instance=true";
			Params.AuthStorage = AuthenticationStorage.SQLServer;
			Params.SampleModelPath = Config.SampleModelPath;
			Params.LogPath = Path.Combine(projectPath, "App_Data\\WebDav\\Logs");
			Params.GenerateStorage = true;
			Params.TargetFramework = targetFramework;

			Params.VisualStudioVersion = dte.Version;
		}

		StepFinal v;

		void RollBackStep(string message)
		{
			v.Invoke(v.ForwardDelegate, "-" + message);
		}

		void StepForward(string message)
		{
			v.Invoke(v.ForwardDelegate, message);
		}

		public override bool Generate(Action<string> logMessage, object view)
		{
			TemplateProcessor tp = new TemplateProcessor();
			v = view as StepFinal;
			tp.OnMessage += logMessage;
			tp.OnMessage += StepForward;
			tp.OnRollback += RollBackStep;

			try
			{
				tp.ProcessTemplate(Params);
			}
			catch
			{
				tp.RollBack();
				throw;
			}

			// With a solution name, the solution goes one folder above the project as
			// "<name>.sln"; without one, it sits in the project folder as WebDavSolution.sln.
			string solutFileName = solutionFileName(solutionName);
			if (dte != null)
				// If no project is loaded in VS create the solution file.
				if (dte.Solution.Projects.Count < 1)
				{
					dte.Solution.Create(oneFolderHigher(Params.OutputDir, solutionName), solutFileName);
				}

			string projectFile = Path.Combine(Params.ProjectRootFolder, Params.ProjectName + ".csproj");
			ConvertProjectTo2012(projectFile);

			if (dte != null)
			{
				Project project = null;
				try
				{
					// Passing false adds the project to the open solution instead of closing that
					// solution first.
					project = dte.Solution.AddFromFile(projectFile, false);
				}
				catch (COMException)
				{
					// In the "Attach" mode we can not change the Solution file name.
					// So we'll generate a new Solution file and add our project to it.
					string newSolutionFile = Path.Combine(oneFolderHigher(Params.OutputDir, solutionName), solutFileName);
					dte.Solution.SaveAs(newSolutionFile);
					AddNewProject(newSolutionFile, projectFile, Params.ProjectName);
				}

				// The project just added opens its web.config; one written into the solution file
				// by hand is not loaded, so there is none to open.
				if (project != null)
					project.ProjectItems.Item("web.config").Open("{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
			}

			return true;
		}

		private static void ConvertProjectTo2012(string projectFile)
		{
			string oldProject = projectFile + "copy";
			File.Move(projectFile, oldProject);

			using (StreamReader sr = new StreamReader(oldProject))
			{
				using (StreamWriter sw = new StreamWriter(projectFile, false, Encoding.UTF8))
				{
					while (sr.Peek() >= 0)
					{
						string s = sr.ReadLine();
						if (s.Contains("<Project ToolsVersion=\"4.0\""))
						{
							s = s + Environment.NewLine + importProject;
						}
						if (s.Contains(@"<Import Project=""$(MSBuildToolsPath)\Microsoft.CSharp.targets"" />"))
						{
							sw.WriteLine(propertyGroup);
							s = s + Environment.NewLine + imports;
						}
						if (s.Contains(@"v10.0\WebApplications\Microsoft.WebApplication.targets"))
						{
							s = s.Replace(".targets\" />", ".targets\" Condition=\"false\" />");
						}

						// Writing stops at "</Project>" without a trailing newline, and any lines
						// after it are not copied.
						if (s.Contains("</Project>")) { sw.Write(s); break; }
						sw.WriteLine(s);
					}
				}
			}

			File.Delete(oldProject);
		}

		/// <summary>
		/// Adds a project to an existing solution file.
		/// </summary>
		/// <param name="solutionFile">The path to the solution file.</param>
		/// <param name="projectFile">The path to the project file.</param>
		/// <param name="projName">Project name.</param>
		private static void AddNewProject(string solutionFile, string projectFile, string projName)
		{
			// The solution file is renamed and rewritten under its original name, and the copy is
			// deleted once the new file is closed.
			string oldSolution = solutionFile + "copy";
			File.Move(solutionFile, oldSolution);
			string guid = Guid.NewGuid().ToString().ToUpper();

			using (StreamReader sr = new StreamReader(oldSolution))
			using (StreamWriter sw = new StreamWriter(solutionFile, false, Encoding.UTF8))
			{
				while (sr.Peek() >= 0)
				{
					string s = sr.ReadLine();
					// The project entry has to come just before the "Global" line and its
					// configuration section right after it; only a line exactly equal to "Global"
					// triggers this.
					if (s.Equals("Global"))
					{
						string projectEntry = projPart.Replace("[PROJECT-GUID]", DetectProjGuid(projectFile));
						projectEntry = projectEntry.Replace("[PROJ-NAME]", projName);
						projectEntry = projectEntry.Replace("[PROJ-PATH]", GetShortPath(solutionFile, projectFile));

						sw.WriteLine(projectEntry.Replace("[PUT-GUID-HERE]", guid));

						s = s + Environment.NewLine + globalSectionPart.Replace("[PUT-GUID-HERE]", guid);
					}
					sw.WriteLine(s);
				}
			}
			File.Delete(oldSolution);
		}

		/// <summary>
		/// "C:\Work\Sol\Sol.sln" with "C:\Work\Sol\Web\Web.csproj" gives "Web\Web.csproj". The
		/// solution folder is removed wherever it occurs in the project path.
		/// </summary>
		private static string GetShortPath(string solutionFile, string projectFile)
		{
			string slnPath = Path.GetDirectoryName(solutionFile);
			projectFile = projectFile.Replace(slnPath, "");
			return projectFile.TrimStart('\\');
		}

		/// <summary>
		/// Returns the last GUID on the first line that closes a ProjectTypeGuids element,
		/// uppercased, so "{A1};{B2}&lt;/ProjectTypeGuids&gt;" gives "B2". Returns null when no
		/// such line exists.
		/// </summary>
		private static string DetectProjGuid(string projectFile)
		{
			using (StreamReader sr = new StreamReader(projectFile))
			{
				while (sr.Peek() >= 0)
				{
					string s = sr.ReadLine();
					if (s.Contains("}</ProjectTypeGuids>"))
					{
						int first = s.LastIndexOf("{");
						int last = s.LastIndexOf("}");
						return s.Substring(first + 1, last - first - 1).ToUpper();
					}
				}
			}
			
			return null;
		}

		private string oneFolderHigher(string folder, string solutName)
		{
			if (!string.IsNullOrEmpty(solutName))
			{
				return Path.GetDirectoryName(folder);
			}
			return folder;
		}

		private string solutionFileName(string solutName)
		{
			if (!string.IsNullOrEmpty(solutName))
			{
				return solutName + ".sln";
			}
			return "WebDavSolution.sln";
		}
	}
}
