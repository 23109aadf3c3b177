using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;

namespace AlreLix.Windows.Forms.ActiveDirectory
{
	/// <summary>
	/// Represents a dialog box that allows a user to select a set of Active Directory objects.
	/// </summary>
	public class DirectoryObjectPickerDialog : CommonDialog
	{
		private Locations allowedLocations;
		private ObjectTypes allowedTypes;
		private Locations defaultLocations;
		private ObjectTypes defaultTypes;
		private bool multiSelect;

		// selected objects
		private DirectoryObject[] selectedObjects;

		// This private field stores the value of the Show Advanced View check box
		// which is shown below the list of object types.
		private bool showAdvancedView;

		// This private field stores the computer name for which the selected user, group or computer is to be queried.
		private string targetComputer;

		public DirectoryObjectPickerDialog() : base()
		{
			// Reset sets every option, so a new dialog starts from the same defaults that Reset
			// restores.
			Reset();
		}

		/// <summary>
		/// Gets or sets <see cref="Locations"/> that branches of Active Directory are either available, or not available, for selecting objects.
		/// </summary>
		public Locations AllowedLocations
		{
			get
			{
				return this.allowedLocations;
			}

			set
			{
				this.allowedLocations = value;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="ObjectTypes"/> that can be selected in the dialog box.
		/// </summary>
		public ObjectTypes AllowedObjectTypes
		{
			get
			{
				return this.allowedTypes;
			}

			set
			{
				this.allowedTypes = value;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="Locations"/> branches of Active Directory are searched when the dialog box opens (overrides
		/// the <see cref="AllowedLocations"/> property).
		/// </summary>
		public Locations DefaultLocations
		{
			get
			{
				return this.defaultLocations;
			}

			set
			{
				this.defaultLocations = value;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="ObjectTypes"/> branches of Active Directory are searched when the dialog box opens (overrides
		/// the <see cref="AllowedObjectTypes"/> property).
		/// </summary>
		public ObjectTypes DefaultObjectTypes
		{
			get
			{
				return this.defaultTypes;
			}

			set
			{
				this.defaultTypes = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether multiple objects can be selected.
		/// </summary>
		public bool MultiSelect
		{
			get
			{
				return this.multiSelect;
			}

			set
			{
				this.multiSelect = value;
			}
		}

		/// <summary>
		/// Gets the selected object.
		/// </summary>
		public DirectoryObject SelectedObject
		{
			get
			{
				// Null both before any run and after a cancelled or failed run; with several
				// selections only the first is returned.
				if (this.selectedObjects == null || this.selectedObjects.Length == 0)
				{
					return null;
				}
				else
					return this.selectedObjects[0];
			}
		}

		/// <summary>
		/// Gets the selected objects.
		/// </summary>
		public DirectoryObject[] SelectedObjects
		{
			get
			{
				// Never returns null. A copy is returned, so callers cannot change the stored
				// selection.
				if (this.selectedObjects == null)
				{
					return new DirectoryObject[0];
				}
				else
					return (DirectoryObject[])this.selectedObjects.Clone();
			}
		}

		/// <summary>
		/// Gets or sets a Boolean value indicating whether the advanced view of the Select Users, Computers, or Groups dialog box is the default view.
		/// </summary>
		public bool ShowAdvancedView
		{
			get
			{
				return this.showAdvancedView;
			}

			set
			{
				this.showAdvancedView = value;
			}
		}

		/// <summary>
		/// Gets or sets the computer name to target for the selected user, group or computer.
		/// </summary>
		public string TargetComputer
		{
			get
			{
				return this.targetComputer;
			}

			set
			{
				this.targetComputer = value;
			}
		}

		/// <summary>
		/// Resets properties to their default values.
		/// </summary>
		public override void Reset()
		{
			this.allowedLocations = Locations.All;
			this.allowedTypes = ObjectTypes.All;
			// With no default locations there is no starting scope, and every allowed location
			// goes into the other scope entry.
			this.defaultLocations = Locations.None;
			this.defaultTypes = ObjectTypes.All;
			this.multiSelect = false;
			this.selectedObjects = null;
			this.showAdvancedView = false;
			this.targetComputer = null;
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			IDataObject dataObj = null;

			// Initialize returns null when the picker rejects the init info. In that case the
			// dialog is never shown and any earlier selection is dropped.
			IDsObjectPicker dsop = this.Initialize();
			if (dsop == null)
			{
				// hmm... something bad happened
				this.selectedObjects = null;
				// Below, selections are read before the result is checked. A cancelled dialog
				// hands back no data object, so the selection becomes null. Any code other than
				// S_OK, including S_FALSE, makes this return false.
				return false;
			}

			// invoke dialog
			int hr = dsop.InvokeDialog(hwndOwner, out dataObj);

			// process results
			this.selectedObjects = this.ProcessSelections(dataObj);

			// result
			return (hr == Hresult.S_OK);
		}

		// Get Default Filter flags
		private uint GetDefaultFilter()
		{
			// There are no default-filter flags for well-known principals or built-in groups, so
			// they switch on the Users and Groups filters instead. Example: Users|Contacts gives
			// 0x40|0x200 = 0x240.
			uint defaultFilterFlags = 0;

			// Set filters that are initially enabled when the dialog box is displayed.
			if ((this.defaultTypes & ObjectTypes.Users) == ObjectTypes.Users ||
				(this.defaultTypes & ObjectTypes.WellKnownPrincipals) == ObjectTypes.WellKnownPrincipals)
			{
				defaultFilterFlags |= (uint)DsopScopeInitInfoFlags.DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS;
			}

			if ((this.defaultTypes & ObjectTypes.Groups) == ObjectTypes.Groups ||
				(this.defaultTypes & ObjectTypes.BuiltInGroups) == ObjectTypes.BuiltInGroups)
			{
				defaultFilterFlags |= DsopScopeInitInfoFlags.DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS;
			}

			if ((this.defaultTypes & ObjectTypes.Computers) == ObjectTypes.Computers)
			{
				defaultFilterFlags |= DsopScopeInitInfoFlags.DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS;
			}

			if ((this.defaultTypes & ObjectTypes.Contacts) == ObjectTypes.Contacts)
			{
				defaultFilterFlags |= DsopScopeInitInfoFlags.DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS;
			}

			return defaultFilterFlags;
		}

		// Get Downlevel Filter flags
		private uint GetDownLevelFilter()
		{
			// Every downlevel flag carries the 0x80000000 bit, and OR keeps it. Example:
			// Users|Groups gives 0x80000001|0x80000004|0x80000002 = 0x80000007. Contacts has no
			// downlevel flag here and is ignored.
			uint downlevelFilterFlags = 0;

			// Set filters that are available for user selection on computers running Microsoft Windows NT.
			if ((this.allowedTypes & ObjectTypes.Users) == ObjectTypes.Users)
			{
				downlevelFilterFlags |= DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_USERS;
			}

			if ((this.allowedTypes & ObjectTypes.Groups) == ObjectTypes.Groups)
			{
				downlevelFilterFlags |= DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS |
										DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS;
			}

			if ((this.allowedTypes & ObjectTypes.Computers) == ObjectTypes.Computers)
			{
				downlevelFilterFlags |= DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_COMPUTERS;
			}

			// Set filters that are available for user selection.
			if ((this.allowedTypes & ObjectTypes.BuiltInGroups) == 0)
			{
				// This is an exclusion flag, so it is set when built-in groups are not allowed.
				downlevelFilterFlags |= DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS;
			}

			if ((this.allowedTypes & ObjectTypes.WellKnownPrincipals) == ObjectTypes.WellKnownPrincipals)
			{
				downlevelFilterFlags |= DsopDownlevelFlags.DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS;
			}

			return downlevelFilterFlags;
		}


		// Get Scope Flags
		private static uint GetScope(Locations locations)
		{
			// Each location maps to one or two scope types. Example: JoinedDomain gives 0x2|0x4 =
			// 0x6. Locations.None gives 0, and Initialize then skips the scope entry.
			uint scopeFlags = 0;

			if ((locations & Locations.LocalComputer) == Locations.LocalComputer)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_TARGET_COMPUTER;
			}

			if ((locations & Locations.JoinedDomain) == Locations.JoinedDomain)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN |
											 DsopScopeTypeFlags.DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN;
			}

			if ((locations & Locations.EnterpriseDomain) == Locations.EnterpriseDomain)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN;
			}

			if ((locations & Locations.GlobalCatalog) == Locations.GlobalCatalog)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_GLOBAL_CATALOG;
			}

			if ((locations & Locations.ExternalDomain) == Locations.ExternalDomain)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN |
											 DsopScopeTypeFlags.DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN;
			}

			if ((locations & Locations.Workgroup) == Locations.Workgroup)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_WORKGROUP;
			}

			if ((locations & Locations.UserEntered) == Locations.UserEntered)
			{
				scopeFlags |= DsopScopeTypeFlags.DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE |
											 DsopScopeTypeFlags.DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE;
			}

			return scopeFlags;
		}

		// Get Other Scope flags
		private uint GetOtherScope()
		{
			// Allowed minus default, so the starting and other entries never share a scope type.
			// Example: allowed All with default LocalComputer leaves every type except the target
			// computer here. Default locations are not checked against allowed ones, so a default
			// location is offered even when it is not allowed.
			Locations locations = this.allowedLocations & ~this.defaultLocations;
			return DirectoryObjectPickerDialog.GetScope(locations);
		}

		// Get Starting Scope flags
		private uint GetStartingScope()
		{
			return DirectoryObjectPickerDialog.GetScope(this.defaultLocations);
		}

		// Get Uplevel Filter flags
		private uint GetUpLevelFilter()
		{
			// Groups expands to all six uplevel group kinds. Advanced view also travels in these
			// filter flags.
			uint uplevelFilterFlags = 0;

			// Set filters that are available for user selection on computers running Windows 2000 or  operating systems.
			if ((this.allowedTypes & ObjectTypes.Users) == ObjectTypes.Users)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_USERS;
			}

			if ((this.allowedTypes & ObjectTypes.Groups) == ObjectTypes.Groups)
			{
				uplevelFilterFlags |= (DsopFilterFlagsFlags.DSOP_FILTER_GLOBAL_GROUPS_DL |
									   DsopFilterFlagsFlags.DSOP_FILTER_GLOBAL_GROUPS_SE |
									   DsopFilterFlagsFlags.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL |
									   DsopFilterFlagsFlags.DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE |
									   DsopFilterFlagsFlags.DSOP_FILTER_UNIVERSAL_GROUPS_DL |
									   DsopFilterFlagsFlags.DSOP_FILTER_UNIVERSAL_GROUPS_SE);
			}

			if ((this.allowedTypes & ObjectTypes.Computers) == ObjectTypes.Computers)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_COMPUTERS;
			}

			if ((this.allowedTypes & ObjectTypes.Contacts) == ObjectTypes.Contacts)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_CONTACTS;
			}

			if ((this.allowedTypes & ObjectTypes.BuiltInGroups) == ObjectTypes.BuiltInGroups)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_BUILTIN_GROUPS;
			}

			if ((this.allowedTypes & ObjectTypes.WellKnownPrincipals) == ObjectTypes.WellKnownPrincipals)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_WELL_KNOWN_PRINCIPALS;
			}

			if (this.showAdvancedView)
			{
				uplevelFilterFlags |= DsopFilterFlagsFlags.DSOP_FILTER_INCLUDE_ADVANCED_VIEW;
			}

			return uplevelFilterFlags;
		}

		// Initialize dialog
		private IDsObjectPicker Initialize()
		{
			// create object picker object
			DSObjectPicker objectPicker = new DSObjectPicker();
			IDsObjectPicker dsop = (IDsObjectPicker)objectPicker;

			// scopes
			List<DsopScopeInitInfo> scopes = new List<DsopScopeInitInfo>();

			// default filters
			uint defaultFilter = this.GetDefaultFilter();

			// uplevel filters
			uint uplevelFilter = this.GetUpLevelFilter();

			// downlevel filters
			uint downlevelFilter = this.GetDownLevelFilter();
	
			// starting scope
			uint startingScope = this.GetStartingScope();
			// Only the starting entry carries DSOP_SCOPE_FLAG_STARTING_SCOPE. Both entries share
			// the same default, uplevel and downlevel filters.
			if (startingScope != 0)
			{
				DsopScopeInitInfo scope = new DsopScopeInitInfo();
				// The picker needs cbSize set to the structure size for each entry.
				scope.cbSize = (uint)Marshal.SizeOf(typeof(DsopScopeInitInfo));
				scope.flType = startingScope;
				scope.flScope = (uint)DsopScopeInitInfoFlags.DSOP_SCOPE_FLAG_STARTING_SCOPE | defaultFilter;

				scope.FilterFlags.Uplevel.flBothModes = uplevelFilter;
				scope.FilterFlags.flDownlevel = downlevelFilter;

				scope.pwzADsPath = null;
				scope.pwzDcName = null;
				scope.hr = Hresult.S_OK;
				scopes.Add(scope);
			}

			// other scope
			uint scopeOther = this.GetOtherScope();
			// Skipped when every allowed location is already a default one. If both entries are
			// skipped, the picker gets a count of zero.
			if (scopeOther != 0)
			{
				DsopScopeInitInfo scope = new DsopScopeInitInfo();
				scope.cbSize = (uint)Marshal.SizeOf(typeof(DsopScopeInitInfo));
				scope.flType = scopeOther;
				scope.flScope = defaultFilter;

				scope.FilterFlags.Uplevel.flBothModes = uplevelFilter;
				scope.FilterFlags.flDownlevel = downlevelFilter;

				scope.pwzADsPath = null;
				scope.pwzDcName = null;
				scope.hr = Hresult.S_OK;
				scopes.Add(scope);
			}

			// marshall scopes
			DsopScopeInitInfo[] scopesArray = scopes.ToArray();
			// The picker reads aDsScopeInfos as a contiguous array of cDsScopeInfos entries. Each
			// entry is therefore written at a multiple of the structure size in one unmanaged
			// block.
			IntPtr pScopesMemory = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DsopScopeInitInfo)) * scopesArray.Length);
			for (int i = 0; i < scopesArray.Length; i++)
			{
				Marshal.StructureToPtr(scopesArray[i],
					pScopesMemory + i * Marshal.SizeOf(typeof(DsopScopeInitInfo)), false);
			}

			// the DSOP_INIT_INFO struct defines the initialization 
			// options for the dialog manager.
			DsopInitInfo info = new DsopInitInfo();
			info.cbSize = (uint)Marshal.SizeOf(info);
			// Null targets the local computer.
			info.pwzTargetComputer = this.targetComputer;
			info.cDsScopeInfos = (uint)scopesArray.Length;
			info.aDsScopeInfos = pScopesMemory;
			uint flOptions = 0;
			if (this.multiSelect)
			{
				flOptions |= DsopInitInfoFlags.DSOP_FLAG_MULTISELECT;
			}
			info.flOptions = flOptions;

			// information about additional attributes that the dialog manager
			// is to fetch and return as part of the DS_SELECTION structure. 
			info.cAttributesToFetch = 0;
			// No extra attributes are requested, so each returned selection carries no fetched
			// attribute values.
			info.apwzAttributeNames = IntPtr.Zero;

			// initialize; the picker copies the scopes here, so their block is freed after it
			int hr = dsop.Initialize(ref info);
			Marshal.FreeHGlobal(pScopesMemory);
			// Any code other than S_OK is treated as failure.
			if (hr != Hresult.S_OK)
				return null;
			else
				return dsop;
		}

		// process selections
		private DirectoryObject[] ProcessSelections(IDataObject dataObj)
		{
			// The picker returns no data object when the user cancels.
			if (dataObj == null)
				return null;

			DirectoryObject[] objects = null;

			// from data object
			Stgmedium stgmedium = new Stgmedium();
			stgmedium.tymed = (uint)Tymed.TYMED_HGLOBAL;
			stgmedium.hGlobal = IntPtr.Zero;
			stgmedium.pUnkForRelease = null;

			Formatetc fmt = new Formatetc();
			// The selection list is requested under a clipboard format registered by name.
			fmt.cfFormat = DataFormats.GetFormat(ClipboardFormat.CFSTR_DSOP_DS_SELECTION_LIST).Id;
			fmt.ptd = IntPtr.Zero;
			fmt.dwAspect = (uint)DVASPECT.DVASPECT_CONTENT;
			// -1 asks for all of the data rather than one piece of it.
			fmt.lindex = -1;
			fmt.tymed = (uint)Tymed.TYMED_HGLOBAL;

			dataObj.GetData(ref fmt, ref stgmedium);
			IntPtr data = PInvoke.GlobalLock(stgmedium.hGlobal);
			try
			{
				IntPtr dsslist = data;

				// The block starts with the item count and a second uint, so entry i sits at data
				// + 8 + i * sizeof(DsSelection). A count of zero returns null, and SelectedObjects
				// turns that into an empty array.
				int count = Marshal.ReadInt32(dsslist);
				if (count > 0)
				{
					objects = new DirectoryObject[count];

					dsslist = dsslist + Marshal.SizeOf(typeof(uint)) + Marshal.SizeOf(typeof(uint));
					for (int i = 0; i < count; i++)
					{
						DsSelection sel = (DsSelection)Marshal.PtrToStructure(dsslist, typeof(DsSelection));
						dsslist = dsslist + Marshal.SizeOf(typeof(DsSelection));
						string nm = sel.pwzName;
						string ad = sel.pwzADsPath;
						string cl = sel.pwzClass;
						string up = sel.pwzUPN;
						objects[i] = new DirectoryObject(nm, ad, cl, up);
					}
				}
			}
			finally
			{
				// Unlocking in finally keeps the block balanced even if reading an entry throws.
				PInvoke.GlobalUnlock(data);
			}
			return objects;
		}
	}
}
