// Stand-in for the Windows object picker: the COM class DSObjectPicker (IDsObjectPicker) and the data
// object it returns. Mono creates a COM class through ole32's CoCreateInstance, which libole32.so
// (native.c) answers with the object this class makes. Initialize takes the init info it is given
// (multi-select, scopes, filters); InvokeDialog lists the objects that the scopes and filters allow,
// lets its user pick names, and hands back the DS_SELECTION_LIST in the documented layout. The only
// directory here is the local computer's: its users and groups (/etc/passwd, /etc/group).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObjectPicker
{
    public static class DsObjectPicker
    {
        private const int S_OK = 0, S_FALSE = 1, DV_E_FORMATETC = unchecked((int)0x80040064);
        private const uint TargetComputer = 0x1, MultiSelectFlag = 0x1;
        private const uint DownlevelUsers = 0x80000001, DownlevelLocalGroups = 0x80000002, ExcludeBuiltinGroups = 0x80008000;

        private delegate int ClassFactory(IntPtr clsid, out IntPtr instance);
        private delegate int QueryInterface(IntPtr self, IntPtr iid, out IntPtr instance);
        private delegate int RefCount(IntPtr self);
        private delegate int Initialize(IntPtr self, IntPtr initInfo);
        private delegate int InvokeDialog(IntPtr self, IntPtr parent, out IntPtr dataObject);
        private delegate int GetData(IntPtr self, IntPtr format, IntPtr medium);

        [DllImport("ole32")]
        private static extern void SetClassFactory(ClassFactory factory);

        /// <summary>DSOP_INIT_INFO.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct InitInfo
        {
            public uint cbSize;
            public IntPtr pwzTargetComputer;
            public uint cDsScopeInfos;
            public IntPtr aDsScopeInfos;
            public uint flOptions;
            public uint cAttributesToFetch;
            public IntPtr apwzAttributeNames;
        }

        /// <summary>DS_SELECTION.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Selection
        {
            public IntPtr pwzName, pwzADsPath, pwzClass, pwzUPN, pvarFetchedAttributes;
            public uint flScopeType;
        }

        /// <summary>STGMEDIUM.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Medium
        {
            public uint tymed;
            public IntPtr hGlobal;
            public IntPtr pUnkForRelease;
        }

        /// <summary>One DSOP_SCOPE_INIT_INFO as Initialize was given it.</summary>
        public class Scope
        {
            public uint Type, Flags, UplevelFilter, DownlevelFilter;
        }

        private static readonly List<Delegate> methods = new List<Delegate>();
        private static IntPtr picker, dataObject;

        public static bool MultiSelect { get; private set; }
        public static List<Scope> Scopes { get; } = new List<Scope>();

        /// <summary>Acts as the user once the picker shows; without it, a person picks.</summary>
        public static Action<PickerForm> User { get; set; }

        /// <summary>Makes the picker the class that CoCreateInstance creates.</summary>
        public static void Register()
        {
            if (picker != IntPtr.Zero)
                return;
            picker = ComObject(new Initialize(OnInitialize), new InvokeDialog(OnInvokeDialog));
            dataObject = ComObject(new GetData(OnGetData));
            SetClassFactory(Keep(new ClassFactory((IntPtr clsid, out IntPtr instance) => { instance = picker; return S_OK; })));
        }

        private static T Keep<T>(T method) where T : Delegate
        {
            methods.Add(method);
            return method;
        }

        /// <summary>A COM object: IUnknown's three methods, then these, as its vtable; one pointer of state follows the vtable's.</summary>
        private static IntPtr ComObject(params Delegate[] interfaceMethods)
        {
            var all = new Delegate[] { Keep(new QueryInterface((IntPtr self, IntPtr iid, out IntPtr instance) => { instance = self; return S_OK; })),
                Keep(new RefCount(self => 1)), Keep(new RefCount(self => 1)) }.Concat(interfaceMethods.Select(Keep)).ToArray();
            IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * all.Length);
            for (int i = 0; i < all.Length; i++)
                Marshal.WriteIntPtr(vtable, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(all[i]));
            IntPtr instanceMemory = Marshal.AllocHGlobal(2 * IntPtr.Size);
            Marshal.WriteIntPtr(instanceMemory, vtable);
            return instanceMemory;
        }

        private static int OnInitialize(IntPtr self, IntPtr initInfo)
        {
            InitInfo info = (InitInfo)Marshal.PtrToStructure(initInfo, typeof(InitInfo));
            MultiSelect = (info.flOptions & MultiSelectFlag) != 0;
            Scopes.Clear();
            IntPtr scope = info.aDsScopeInfos;
            for (int i = 0; i < info.cDsScopeInfos; i++)
            {
                // cbSize, flType, flScope, then the filter flags: uplevel both modes, mixed, native, downlevel.
                Scopes.Add(new Scope
                {
                    Type = (uint)Marshal.ReadInt32(scope, 4),
                    Flags = (uint)Marshal.ReadInt32(scope, 8),
                    UplevelFilter = (uint)Marshal.ReadInt32(scope, 12),
                    DownlevelFilter = (uint)Marshal.ReadInt32(scope, 24),
                });
                scope += Marshal.ReadInt32(scope);
            }
            return S_OK;
        }

        /// <summary>The local computer's users and groups that a target-computer scope's downlevel filter allows.</summary>
        public static List<string[]> Offered()
        {
            var offered = new List<string[]>();
            foreach (Scope scope in Scopes.Where(s => (s.Type & TargetComputer) != 0))
            {
                if ((scope.DownlevelFilter & DownlevelUsers) == DownlevelUsers)
                    offered.AddRange(Accounts("/etc/passwd", "user", false));
                if ((scope.DownlevelFilter & DownlevelLocalGroups) == DownlevelLocalGroups)
                    offered.AddRange(Accounts("/etc/group", "group", (scope.DownlevelFilter & ExcludeBuiltinGroups) == ExcludeBuiltinGroups));
            }
            return offered;
        }

        /// <summary>Name, ADsPath, class and UPN of each account; system groups (below 1000) are the built-in ones.</summary>
        private static IEnumerable<string[]> Accounts(string file, string schemaClass, bool excludeBuiltin)
        {
            return File.ReadAllLines(file).Select(line => line.Split(':')).Where(f => f.Length > 2 && !(excludeBuiltin && int.Parse(f[2]) < 1000))
                .Select(f => new[] { f[0], "WinNT://" + Environment.MachineName + "/" + f[0], schemaClass, "" });
        }

        private static int OnInvokeDialog(IntPtr self, IntPtr parent, out IntPtr result)
        {
            result = IntPtr.Zero;
            List<string[]> chosen;
            using (PickerForm form = new PickerForm(Offered(), MultiSelect))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return S_FALSE;
                chosen = form.Chosen;
            }
            IntPtr list = Marshal.AllocHGlobal(8 + chosen.Count * Marshal.SizeOf(typeof(Selection)));
            Marshal.WriteInt32(list, chosen.Count);
            Marshal.WriteInt32(list, 4, 0);
            for (int i = 0; i < chosen.Count; i++)
            {
                Selection selection = new Selection
                {
                    pwzName = Marshal.StringToHGlobalUni(chosen[i][0]),
                    pwzADsPath = Marshal.StringToHGlobalUni(chosen[i][1]),
                    pwzClass = Marshal.StringToHGlobalUni(chosen[i][2]),
                    pwzUPN = Marshal.StringToHGlobalUni(chosen[i][3]),
                    flScopeType = TargetComputer,
                };
                Marshal.StructureToPtr(selection, list + 8 + i * Marshal.SizeOf(typeof(Selection)), false);
            }
            Marshal.WriteIntPtr(dataObject, IntPtr.Size, list);
            result = dataObject;
            return S_OK;
        }

        /// <summary>IDataObject.GetData: the selection list in global memory, in the picker's clipboard format.</summary>
        private static int OnGetData(IntPtr self, IntPtr format, IntPtr medium)
        {
            if (Marshal.ReadInt16(format) != (short)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id)
                return DV_E_FORMATETC;
            Marshal.StructureToPtr(new Medium { tymed = 1, hGlobal = Marshal.ReadIntPtr(self, IntPtr.Size) }, medium, false);
            return S_OK;
        }
    }

    /// <summary>The picker's window: the objects offered, to select one or (multi-select) several.</summary>
    public class PickerForm : Form
    {
        private readonly List<string[]> offered;

        public PickerForm(List<string[]> offered, bool multiSelect)
        {
            this.offered = offered;
            Text = "Select " + (multiSelect ? "Users or Groups" : "a User or Group");
            ClientSize = new System.Drawing.Size(360, 320);
            Objects = new ListBox { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(336, 260),
                SelectionMode = multiSelect ? SelectionMode.MultiExtended : SelectionMode.One };
            Objects.Items.AddRange(offered.Select(o => (object)(o[0] + " (" + o[2] + ")")).ToArray());
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(192, 284) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(273, 284) };
            Controls.AddRange(new Control[] { Objects, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Shown += delegate { DsObjectPicker.User?.Invoke(this); };
        }

        public ListBox Objects { get; }

        public List<string[]> Chosen => Objects.SelectedIndices.Cast<int>().Select(i => offered[i]).ToList();

        /// <summary>Selects the objects with these names, as a user would.</summary>
        public void Pick(IEnumerable<string> names)
        {
            foreach (string name in names)
                Objects.SelectedIndices.Add(offered.FindIndex(o => o[0] == name));
        }
    }
}
