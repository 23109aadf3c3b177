using System;
using System.Windows.Forms;
using GalsaZa.WebDAV.Server.Wizard3_7_1780;
using System.Reflection;
using System.IO;

namespace SetGalsaZaWebDAVServerLicense
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Only a missing argument gives exit code 1; unknown arguments return 0.
			if (args.Length < 1)
			{
                return 1;
            }

			if (string.CompareOrdinal(args[0], "license") == 0)
			{
				try
					{
						// Must be subscribed before RunRegWizard is called, or the wizard assembly
						// fails to load.
						AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);				
						Application.EnableVisualStyles();
						Application.SetCompatibleTextRenderingDefault(false);
						RunRegWizard();
						return 0;
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.ToString());
						return 0;
					}
			}
			
			return 0;
			
		}

		/// <summary>
		/// This method is called, when .NET cannot find the assembly, which contains the setup wizard.
		/// The .NET framework does not handle the external references of an application ( configuration settings ) 
		/// especially the assembly probing path elements( references to additional assemblies, which are not in 
		/// the same directory as the application assembly ), hence if an application uses dependent assemblies, 
		/// which are not in the same directory as the application, these assemblies have to be loaded manually
		/// via the AssemblyResolve method, because the Wizard assembly resides in the virtual directory of the install
		/// folder and NOT in the same directory as the setup assembly / application.
		/// </summary>
		private static Assembly currentDomain_AssemblyResolve(object sender,ResolveEventArgs args)
		{
			// A prefix match, so any name starting this way resolves to the same single file.
			if (args.Name.StartsWith("GalsaZa.WebDAV.Server.Wizard", StringComparison.InvariantCultureIgnoreCase))
			{
				// CodeBase is a URI, so it is turned into a local path before taking the folder.
				string path = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
				path = Path.Combine(path, "GalsaZa.WebDAV.Server.Wizard.dll");
				return Assembly.LoadFrom(path);
			}
			                      			
			// Returning null leaves all other assemblies to normal resolution.
			return null;
		}


		/// <summary>
		/// Run the Registration wizard
		/// </summary>
		static private void RunRegWizard()
		{
			// Kept in its own method so the wizard type is only loaded when this runs, after the
			// AssemblyResolve handler in Main is already subscribed.
			WebDavWizard.RegistrationRun();
		}

	}
}
