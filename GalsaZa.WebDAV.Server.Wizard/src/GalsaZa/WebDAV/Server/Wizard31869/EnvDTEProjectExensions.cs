using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using System.IO;

namespace GalsaZa.WebDAV.Server.Wizard31869
{
	/// <summary>
	/// Contains extension methods for EnvDTE project.
	/// </summary>
	static class EnvDTEProjectExensions
	{
		/// <summary>
		/// Gets types of project: e. g .NET project or WebSite project or DAV network drive.
		/// </summary>
		/// <param name="proj">EnvDTE project.</param>
		/// <returns>List of GUIDs.</returns>
		public static List<Guid> GetProjectTypeGuids(this Project proj)
		{
			// If the hierarchy lookup fails, this stays empty and the list of types is empty.
			string projectTypeGuids = "";
			object service = null;
			IVsSolution solution = null;
			IVsHierarchy hierarchy = null;
			IVsAggregatableProject aggregatableProject = null;
			int result = 0;

			// The DTE object is used as an OLE service provider.
			service = GetService(proj.DTE, typeof(IVsSolution));
			solution = (IVsSolution)service;
			result = solution.GetProjectOfUniqueName(proj.UniqueName, out hierarchy);

			if (result == VSConstants.S_OK)
			{
				//Get the List of Project Type Guids.
				aggregatableProject = (IVsAggregatableProject)hierarchy;
				result = aggregatableProject.GetAggregateProjectTypeGuids(out projectTypeGuids);
			}
			// The aggregate string is semicolon-separated. Example: "{349C5851-…};{FAE04EC0-…}"
			// yields two GUIDs, outermost flavor first.
			string[] projTypes = projectTypeGuids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			List<Guid> Guids = new List<Guid>(projTypes.Length);
			foreach (string projTypeGuid in projTypes)
				Guids.Add(new Guid(projTypeGuid));
            return Guids;
		}

		/// <summary>
		/// Get service specified by type.
		/// </summary>
		private static object GetService(object serviceProvider, Type type)
		{
			return GetService(serviceProvider, type.GUID);
		}

		/// <summary>
		/// Get service specified by guid.
		/// </summary>
		/// <param name="serviceProviderObject">serviceProvider object, as returned from DTE2.DTE object.</param>
		/// <param name="guid">Service guid.</param>
		/// <returns>ServiceProvider object for the specified service</returns>
		private static object GetService(object serviceProviderObject, Guid guid)
		{
			object service = null;
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = null;
			IntPtr pointer;

			//FROM: http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.iservicepro.aspx
			// 
			//  pguidService [in]
			//  Type: Reference to GUID. Unique identifier of the service being requested. 
			//  If this GUID is the same as riid, the queried service should return the managed 
			//  interface implementation normally associated with the GUID. Otherwise, the GUID 
			//  is called an alias, and the service should return the service interface associated 
			//  with that GUID in its corresponding implementation.
			//riid [in]
			//  Type: Reference to GUID. Identifier of the interface to be returned.
			//ppvObject [ out ]
			//  Type: Generic Variant. Pointer to where the requested interface is to be returned. 
			//  Must be set to null if an error occurs. 

			int result;
			// The type's GUID serves as both service id and interface id, so the service's primary
			// interface is requested. QueryService takes both by ref, hence the copies.
			Guid tempGuid = guid;

			Guid serviceGuid = tempGuid;
			Guid riid = tempGuid;

			serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProviderObject;
			result = serviceProvider.QueryService(ref serviceGuid, ref riid, out pointer);
			if (result != VSConstants.S_OK)
			{
				// A failing HRESULT becomes an exception. S_OK with a null pointer returns null.
				Marshal.ThrowExceptionForHR(result);
			}
			else if (!pointer.Equals(System.IntPtr.Zero))
			{
				//converts the pointer to an object.
				service = Marshal.GetObjectForIUnknown(pointer);
				//Frees the pointer and leaves the object pointed to un-referenced.
				Marshal.Release(pointer);
			}

			return service;
		}

		/// <summary>
		/// Gets path to WebSite or Web Application project folder.
		/// </summary>
		public static string GetFullPath(this Project project)
		{
			string fullPath = project.Properties.Item("FullPath").Value.ToString();
			// Example: FullPath "C:\Site\" with project "Web.csproj" gives "C:\Site\Web.csproj". A
			// web site path "C:\Site" becomes "C:\Site\".
			if (project.FullName.EndsWith(".csproj", StringComparison.InvariantCultureIgnoreCase))
			{
				//For C# web application projects FullPath points to bin folder instead of full path.
				//However, for C# web application projects project.FullName is defined as: full path + project file name. 
				fullPath = Path.Combine(fullPath, Path.GetFileName(project.FullName));
			}
			else
			{
				//For C# web site projects  FullPath points to the project directory.
				//For C# web site projectsproject.FullName is defined as: full path. 

				//Unify the ending.
				fullPath = fullPath.TrimEnd('\\') + @"\";
			}
			return fullPath;
		}
	}

	/// <summary>
	/// Contains EnvDTE project types to look for in project type guids.
	/// </summary>
	static class EnvDTEProjectType
	{
		static internal Guid CSharp = new Guid("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");

		static internal Guid WebSite = new Guid("{E24C65DC-7377-472b-9ABA-BC803B73C61A}");
		static internal Guid WebApplication = new Guid("{349C5851-65DF-11DA-9384-00065B846F21}");
		static internal Guid Mvc2 = new Guid("{F85E285D-A4E0-4152-9332-AB1D724D3325}");

		/// <summary>
		/// Guid.Empty marks these types as having no project type GUID of their own.
		/// </summary>
		static internal Guid WebDAVStandAloneWebApplication = Guid.Empty; //not applicable
		static internal Guid WebDAVStandAloneListener = Guid.Empty; //not applicable
	}
}
