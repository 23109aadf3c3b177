using System;
using System.Runtime.InteropServices;

namespace AlreLix.Windows.Forms.ActiveDirectory
{
	/// <summary>
	/// Branches of Active Directory that the dialog searches.
	/// </summary>
	[Flags]
	public enum Locations
	{
		None = 0x0,
		LocalComputer = 0x1,
		JoinedDomain = 0x2,
		EnterpriseDomain = 0x4,
		GlobalCatalog = 0x8,
		ExternalDomain = 0x10,
		Workgroup = 0x20,
		UserEntered = 0x40,
		All = 0x7F,
	}

	/// <summary>
	/// Kinds of objects that the dialog lets the user select.
	/// </summary>
	[Flags]
	public enum ObjectTypes
	{
		None = 0x0,
		Users = 0x1,
		Groups = 0x2,
		Computers = 0x4,
		Contacts = 0x8,
		BuiltInGroups = 0x10,
		WellKnownPrincipals = 0x20,
		All = 0x3F,
	}

	/// <summary>
	/// The object picker dialog (IDsObjectPicker).
	/// </summary>
	[ComImport, Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDsObjectPicker
	{
		[PreserveSig]
		int Initialize(ref DsopInitInfo pInitInfo);

		[PreserveSig]
		int InvokeDialog(IntPtr hwndParent, out IDataObject lpDataObject);
	}

	/// <summary>
	/// The object picker's COM class.
	/// </summary>
	[ComImport, Guid("17d6ccd8-3b7b-11d2-b9e0-00c04fd8dbf7")]
	public class DSObjectPicker
	{
	}

	/// <summary>
	/// The COM data object the picker returns its selection in.
	/// </summary>
	[ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDataObject
	{
		[PreserveSig]
		int GetData(ref Formatetc pformatetcIn, ref Stgmedium pmedium);
	}

	/// <summary>
	/// DSOP_INIT_INFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DsopInitInfo
	{
		public uint cbSize;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzTargetComputer;
		public uint cDsScopeInfos;
		public IntPtr aDsScopeInfos;
		public uint flOptions;
		public uint cAttributesToFetch;
		public IntPtr apwzAttributeNames;
	}

	/// <summary>
	/// DSOP_SCOPE_INIT_INFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DsopScopeInitInfo
	{
		public uint cbSize;
		public uint flType;
		public uint flScope;
		public DsopFilterFlags FilterFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzDcName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath;
		public int hr;
	}

	/// <summary>
	/// DSOP_FILTER_FLAGS.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DsopFilterFlags
	{
		public DsopUpLevelFilterFlags Uplevel;
		public uint flDownlevel;
	}

	/// <summary>
	/// DSOP_UPLEVEL_FILTER_FLAGS.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DsopUpLevelFilterFlags
	{
		public uint flBothModes;
		public uint flMixedModeOnly;
		public uint flNativeModeOnly;
	}

	/// <summary>
	/// DS_SELECTION: one selected object, after the DS_SELECTION_LIST header (cItems, cFetchedAttributes).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DsSelection
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzClass;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzUPN;
		public IntPtr pvarFetchedAttributes;
		public uint flScopeType;
	}

	/// <summary>
	/// FORMATETC. The clipboard format is a WORD; as an int it keeps the same offsets.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Formatetc
	{
		public int cfFormat;
		public IntPtr ptd;
		public uint dwAspect;
		public int lindex;
		public uint tymed;
	}

	/// <summary>
	/// STGMEDIUM.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Stgmedium
	{
		public uint tymed;
		public IntPtr hGlobal;
		[MarshalAs(UnmanagedType.IUnknown)]
		public object pUnkForRelease;
	}

	/// <summary>
	/// TYMED.
	/// </summary>
	public enum Tymed
	{
		TYMED_HGLOBAL = 1,
		TYMED_FILE = 2,
		TYMED_ISTREAM = 4,
		TYMED_ISTORAGE = 8,
		TYMED_GDI = 16,
		TYMED_MFPICT = 32,
		TYMED_ENHMF = 64,
		TYMED_NULL = 0,
	}

	/// <summary>
	/// DVASPECT.
	/// </summary>
	public enum DVASPECT
	{
		DVASPECT_CONTENT = 1,
		DVASPECT_THUMBNAIL = 2,
		DVASPECT_ICON = 4,
		DVASPECT_DOCPRINTSTUB = 8,
	}
}
