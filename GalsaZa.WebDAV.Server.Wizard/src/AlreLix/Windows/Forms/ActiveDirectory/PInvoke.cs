using System;
using System.Runtime.InteropServices;

namespace AlreLix.Windows.Forms.ActiveDirectory
{
	/// <summary>
	/// Contains the declarations for Platform Invoke methods for ObjectPickerDialog.
	/// </summary>
	class PInvoke
	{
		/// <summary>
		/// Locks a global memory block and retrieves a pointer to the first byte of 
		/// the block's memory. 
		/// </summary>
		/// <param name="hMem">Handle to the global memory object. This handle is returned by either 
		/// the GlobalAlloc or GlobalReAlloc function.</param>
		/// <returns>If the function succeeds, the return value is a pointer to the block's memory.
		/// </returns>
		[DllImport("Kernel32.dll", SetLastError = false)]
		public static extern IntPtr GlobalLock(IntPtr hMem);
		/// <summary>
		/// Unlocks a global memory object.
		/// </summary>
		/// <param name="hMem">Handle to the global memory object. </param>
		/// <returns>To indicate success, the function returns a nonzero value.</returns>
		[DllImport("Kernel32.dll", SetLastError = false)]
		public static extern bool GlobalUnlock(IntPtr hMem);
	}

	/// <summary>
	/// Specifies the type of the scope.
	/// </summary>
	class DsopScopeTypeFlags
	{
		/// <summary>
		/// The scope contains the security principals that reside on the current computer.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x00000001;
		/// <summary>
		/// The scope contains the principals that reside in the domain that the current computer is a member of.
		///  A computer running Microsoft Windows 2000, or later operating systems.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x00000002;
		/// <summary>
		/// The scope contains the principals that reside in the domain that the current computer is a member of. 
		/// A computer running Windows NT 4.0, or earlier operating systems.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN = 0x00000004;
		/// <summary>
		/// The scope contains the principals that reside in the enterprise. 
		/// This flag can only be specified on a computer running Windows 2000 or later that is joined to a Windows 2000 or later native mode domain.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x00000008;
		/// <summary>
		/// The scope contains the principals that reside in the global catalog of a domain tree where the current computer is a member. 
		/// This flag can only be specified on a computer running Windows 2000 or later that is joined to a Windows 2000 or later native mode domain.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_GLOBAL_CATALOG = 0x00000010;
		/// <summary>
		/// The scope contains principals that reside inside a domain or forest that the joined domain does not trust directly.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN = 0x00000020;
		/// <summary>
		/// The scope contains principals that reside inside of a domain that the joined domain does not trust directly.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040;
		/// <summary>
		/// The scope contains principals that reside on the current computer. The current computer is not a member of a domain.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_WORKGROUP = 0x00000080;
		/// <summary>
		/// The user is allowed to type a path to an uplevel scope. 
		/// If the current computer is not a member of a domain, this scope will appear on the UI as a workgroup. 
		/// If the current computer is a member of a domain, this scope will appear as a domain type.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100;
		/// <summary>
		/// The user can type a path to a downlevel scope. 
		/// If the current computer is not a member of a domain, this scope will appear on the UI as a workgroup. 
		/// If the current computer is a member of a domain, this scope will appear as a domain type.
		/// </summary>
		public const uint DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200;
	}

	/// <summary>
	/// Specifies flags that are possibly set on a DSOP_INIT_INFO structure.
	/// </summary>
	class DsopInitInfoFlags
	{
		/// <summary>
		/// The dialog manager is to allow selection of multiple objects when the dialog is invoked.
		/// </summary>
		public const uint DSOP_FLAG_MULTISELECT = 0x00000001;
		/// <summary>
		/// The dialog manger is not to check whether the target computer is a domain controller before 
		/// using the target computer for the account store when the global catalog is enabled.
		/// </summary>
		public const uint DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002;
	}

	/// <summary>
	/// Specifies flags that a possibly set on a DSOP_SCOPE_INIT_INFO structure.
	/// </summary>
	class DsopScopeInitInfoFlags
	{
		/// <summary>
		/// The specified scope is the preselected scope for the dialog.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x00000001;
		/// <summary>
		/// If this value is specified, the user interface will include the WinNT provider for the named scope.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT = 0x00000002;
		/// <summary>
		/// If this value is specified, the user interface will include the LDAP provider for the named scope.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 0x00000004;
		/// <summary>
		/// If this value is specified, the user interface will include the global catalog provider
		/// for the named scope.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_GC = 0x00000008;
		/// <summary>
		/// If this value is specified, the user interface will fetch the object SID for each selected
		/// object and return it in the DSOP_FILTER_FLAGS structure.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_WANT_SID_PATH = 0x00000010;
		/// <summary>
		/// If this value is specified, the user interface will fetch the builtin path for each selected object
		/// and return it in the DSOP_FILTER_FLAGS structure.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020;
		/// <summary>
		/// If this value is specified, the Users filter option will be selected by default when the 
		/// user interface is invoked.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 0x00000040;
		/// <summary>
		/// If this value is specified, the Groups filter option will be selected by default when the 
		/// user interface is invoked.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 0x00000080;
		/// <summary>
		/// If this value is specified, the Computers filter option will be selected by default when the user
		/// interface is invoked.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS = 0x00000100;
		/// <summary>
		/// If this value is specified, the Contacts filter option will be selected by default when the user
		/// interface is invoked.
		/// </summary>
		public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS = 0x00000200;
	}

	/// <summary>
	/// Specifies a set of flags that are defined for the flBothModes member of the DSOP_FILTER_FLAGS structure.
	/// </summary>
	class DsopFilterFlagsFlags
	{
		/// <summary>
		/// If this value is specified, the advanced view of the select users,
		/// computers, or groups dialog box will be the default view.
		/// </summary>
		public const uint DSOP_FILTER_INCLUDE_ADVANCED_VIEW = 0x00000001;
		/// <summary>
		/// If this value is specified, the user object type will be available for user selection.
		/// </summary>
		public const uint DSOP_FILTER_USERS = 0x00000002;
		/// <summary>
		/// If this value is specified, Windows builtin groups are eligible to be selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_BUILTIN_GROUPS = 0x00000004;
		/// <summary>
		/// If this filter is specified, well-known security principals (e.g. "everyone", "network", 
		/// "interactive") are eligible to be selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x00000008;
		/// <summary>
		/// If this value is specified, the uplevel groups with distribution universal scope are eligible 
		/// to be selected by the user. 
		/// </summary>
		public const uint DSOP_FILTER_UNIVERSAL_GROUPS_DL = 0x00000010;
		/// <summary>
		/// If this value is specified, the uplevel groups with security universal scope are eligible to 
		/// be selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x00000020;
		/// <summary>
		/// If this value is specified, the uplevel groups with distribution global scope are eligible to 
		/// be selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_GLOBAL_GROUPS_DL = 0x00000040;
		/// <summary>
		/// If this value is specified, the uplevel groups with security global scope are eligible to be 
		/// selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_GLOBAL_GROUPS_SE = 0x00000080;
		/// <summary>
		/// If this value is specified, the uplevel groups with distribution local scope are eligible to 
		/// be selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL = 0x00000100;
		/// <summary>
		/// If this value is specified, the uplevel groups with security local scope are eligible to be 
		/// selected by the user.
		/// </summary>
		public const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x00000200;
		/// <summary>
		/// If this value is specified, the contact object type is available for user selection.
		/// </summary>
		public const uint DSOP_FILTER_CONTACTS = 0x00000400;
		/// <summary>
		/// If this value is specified, the computer object type is available for user selection.
		/// </summary>
		public const uint DSOP_FILTER_COMPUTERS = 0x00000800;
	}

	/// <summary>
	/// Specifies a set of flags that are defined for the flDownlevel member of the 
	/// DSOP_FILTER_FLAGS structure.
	/// </summary>
	class DsopDownlevelFlags
	{
		/// <summary>
		/// If this value is specified, the user object type is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the user object. 
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001;
		/// <summary>
		/// If this value is specified, Local Group type is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002;
		/// <summary>
		/// If this value is specified, Global Group type is available for user selection. 
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004;
		/// <summary>
		/// If this value is specified, the computer object type is available for user selection. 
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_COMPUTERS = 0x80000008;
		/// <summary>
		/// If this value is specified, the 'Everyone' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_WORLD = 0x80000010;
		/// <summary>
		/// If this value is specified, the 'Authenticated User'principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER = 0x80000020;
		/// <summary>
		/// If this value is specified, the 'Anonymous Logon' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_ANONYMOUS = 0x80000040;
		/// <summary>
		/// If this value is specified, the 'BATCH' principal is available for user selection.
		/// ] The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_BATCH = 0x80000080;
		/// <summary>
		/// If this value is specified, the 'Creator Owner' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER = 0x80000100;
		/// <summary>
		/// If this value is specified, the 'Creator Group' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP = 0x80000200;
		/// <summary>
		/// If this value is specified, the 'DialUp' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_DIALUP = 0x80000400;
		/// <summary>
		/// If this value is specified, the 'Interactive' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_INTERACTIVE = 0x80000800;
		/// <summary>
		/// If this value is specified, the network principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_NETWORK = 0x80001000;
		/// <summary>
		/// If this value is specified, the 'Service' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_SERVICE = 0x80002000;
		/// <summary>
		/// If this value is specified, the 'System' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_SYSTEM = 0x80004000;
		/// <summary>
		/// If this value is specified, accounts that begin with the text 'Builtin\' are not displayed.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS = 0x80008000;
		/// <summary>
		/// If this value is specified, the 'Terminal Server' principal is available for user selection.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER = 0x80010000;
		/// <summary>
		/// If this value is specified, all possible well-known security principals are available for 
		/// user selection.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS = 0x80020000;
		/// <summary>
		/// If this value is specified, the 'Local Service' principal is available for user selection. The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE = 0x80040000;
		/// <summary>
		/// If this value is specified, the 'Network Service' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE = 0x80080000;
		/// <summary>
		/// If this value is specified, the 'Remote Logon' principal is available for user selection.
		/// The [Account Type Column] entry in the UI Definition File will be used to draw the object.
		/// </summary>
		public const uint DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON = 0x80100000;
	}

	/// <summary>
	/// Return values used by the ObjectPickerDialog helper API.
	/// </summary>
	class Hresult
	{
		/// <summary>
		/// The operation was successful.
		/// </summary>
		public const int S_OK = 0x0;
		/// <summary>
		/// The operation was successfull. A return value of S_OK shows that
		/// there are more objects; a return value of S_FALSE shows that
		/// there are no more objects.
		/// </summary>
		public const int S_FALSE = 0x1;
		/// <summary>
		/// Not implemented.
		/// </summary>
		public const int E_NOTIMPL = unchecked((int)0x80004001);
	}

	/// <summary>
	/// The ObjectPickerDialog helper API defines the following Clipboard formats:.
	/// </summary>
	class ClipboardFormat
	{
		/// <summary>
		/// GetData must provide this standard clipboard format, CFSTR_DSOP_DS_SELECTION_LIST, 
		/// in its implementation and must be specified in the DSOP_INIT_INFO structure.
		/// </summary>
		public const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";
	}
}
