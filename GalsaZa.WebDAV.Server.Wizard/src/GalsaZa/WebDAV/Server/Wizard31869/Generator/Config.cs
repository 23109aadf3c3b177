/*
 * Works out two install locations on first use and caches them: the server DLL and the sample
 * model folder, both two folders above the directory of the assembly that first reads them.
 */
using System;
using System.IO;
using System.Reflection;

using GalsaZa.WebDav.Server.SampleGenerator;

namespace GalsaZa.WebDAV.Server.Wizard31869.Generator
{
	class Config
	{
		private static string pathToGalsaZaWebDavDll = null;

		public static string PathToGalsaZaWebDavDll
		{
			get
			{
				// The path is computed only on the first read, so later reads from other
				// assemblies get the same cached value.
				if (!string.IsNullOrEmpty(pathToGalsaZaWebDavDll)) 
					return pathToGalsaZaWebDavDll;

				// E.g. an assembly in "<root>\A\B" gives "<root>\Server\bin\.Net
				// 4.0\GalsaZa.WebDAV.Server.dll".
				string path = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
				path = Path.Combine(TwoFoldersHigher(path), @"Server\bin\.Net 4.0\GalsaZa.WebDAV.Server.dll");
				pathToGalsaZaWebDavDll = path;
				return path;
			}
		}


		private static string sampleModelPath = null;

		public static string SampleModelPath
		{
			get
			{
				if (!string.IsNullOrEmpty(sampleModelPath)) 
					return sampleModelPath;

				string path = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
				path = Path.Combine(TwoFoldersHigher(path), @"VSWizardSampleModel");
				sampleModelPath = path;
				return path;
			}
		}

		/// <summary>
		/// "C:\Tools\A\B" gives "C:\Tools".
		/// </summary>
		private static string TwoFoldersHigher(string path)
		{
			return Path.GetDirectoryName(Path.GetDirectoryName(path));
		}
	}
}
