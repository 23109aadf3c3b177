// Stand-in for Visual Studio itself: the DTE with its solution, selection, menus and commands, and
// the services a package asks its site for (IVsSolution, IVsMonitorSelection). Plain, in memory,
// over projects on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    /// <summary>
    /// Only the DTE, the selection monitor and IVsSolution are served here, and every other service
    /// type gives null; a Visual Studio site serves many more services.
    /// </summary>
    public interface IDteStandIn : DTE2, DTE, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
    }

    public class Ide : IServiceProvider
    {
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Like Visual Studio on Windows, finds an assembly that a LoadFrom-loaded one asks for in that
        /// one's folder: Mono's loader takes the folder of "...\bin\x.dll" to end at the last "/".
        /// </summary>
        static Ide()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string location = args.RequestingAssembly?.Location.Replace('\\', '/');
                if (string.IsNullOrEmpty(location))
                    return null;
                string file = Path.Combine(Path.GetDirectoryName(location), new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }

        public Ide(string version)
        {
            Version = version;
            Dte = StandIn.For<IDteStandIn>(this);
            Solution = StandIn.For<Solution>(new SolutionFile(this));
        }

        public IDteStandIn Dte { get; }
        public List<DiskProject> Projects { get; } = new List<DiskProject>();
        public DiskProject Selected { get; set; }
        public string SolutionFullName { get; set; } = "";
        public bool SolutionIsAttached { get; set; }
        public Dictionary<string, List<MenuItem>> Menus { get; } = new Dictionary<string, List<MenuItem>>();
        public List<NamedCommand> NamedCommands { get; } = new List<NamedCommand>();

        /// <summary>Opens a project folder in the solution and selects it.</summary>
        public DiskProject Open(string folder)
        {
            Selected = new DiskProject(this, folder);
            Projects.Add(Selected);
            return Selected;
        }

        // System.IServiceProvider: what a package's site hands out.
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(DTE) || serviceType == typeof(DTE2))
                return Dte;
            if (serviceType == typeof(SVsShellMonitorSelection) || serviceType == typeof(IVsMonitorSelection))
                return StandIn.For<IVsMonitorSelection>(this);
            if (serviceType == typeof(SVsSolution) || serviceType == typeof(IVsSolution))
                return StandIn.For<IVsSolution>(this);
            return null;
        }

        // DTE and DTE2
        public string Version { get; }
        public Solution Solution { get; }
        public object ActiveSolutionProjects => Selected == null ? new object[0] : new object[] { Selected.Project };
        public object CommandBars => StandIn.For<CommandBars>(this);
        public Commands Commands => StandIn.For<Commands2>(new CommandTable(this));

        // OLE IServiceProvider, which the code reaches through the DTE object.
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            // Only the IVsSolution service is served and riid is ignored, so every service gives
            // back its IUnknown; Visual Studio serves many services and returns the interface that
            // riid asks for.
            ppvObject = IntPtr.Zero;
            if (guidService != typeof(IVsSolution).GUID)
                return E_NOINTERFACE;
            ppvObject = Marshal.GetIUnknownForObject(StandIn.For<IVsSolution>(this));
            return 0;
        }

        // IVsSolution
        public int GetProjectOfUniqueName(string pszUniqueName, out IVsHierarchy ppHierarchy)
        {
            ppHierarchy = Projects.FirstOrDefault(p => p.UniqueName == pszUniqueName)?.Hierarchy;
            return ppHierarchy == null ? E_FAIL : 0;
        }

        // IVsMonitorSelection. The hierarchy is handed as a null pointer: Mono overflows its stack in
        // Marshal.GetTypedObjectForIUnknown for any other (a managed object's or a native vtable's).
        public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC)
        {
            // The selection is always reported as the root of no hierarchy, whatever Selected
            // holds; Visual Studio reports the hierarchy and item actually selected.
            ppHier = IntPtr.Zero;
            pitemid = 0xFFFFFFFE; // VSITEMID_ROOT
            ppMIS = null;
            ppSC = IntPtr.Zero;
            return 0;
        }

        // CommandBars: a context menu by name.
        public CommandBar this[object index]
        {
            get
            {
                if (!Menus.TryGetValue((string)index, out List<MenuItem> items))
                    throw new ArgumentException("No command bar named " + index);
                return StandIn.For<CommandBar>(new Menu(items));
            }
        }

        public class SolutionFile
        {
            private readonly Ide ide;

            public SolutionFile(Ide ide)
            {
                this.ide = ide;
            }

            public string FullName => ide.SolutionFullName;
            public Projects Projects => StandIn.For<Projects>(new ProjectList(ide.Projects));
            public SolutionBuild SolutionBuild => StandIn.For<SolutionBuild>(new ProjectList(new List<DiskProject>()));

            /// <summary>Creates an empty solution file in Destination.</summary>
            public void Create(string Destination, string Name)
            {
                ide.SolutionFullName = Path.Combine(Destination, Name.EndsWith(".sln") ? Name : Name + ".sln");
                Write(ide.SolutionFullName);
            }

            /// <summary>Opens the project in the solution; fails as Visual Studio does while the solution is attached.</summary>
            public Project AddFromFile(string FileName, bool Exclusive)
            {
                // Exclusive is ignored, so the project is always added to the open solution; in
                // Visual Studio, true closes the current solution and adds the project to a new
                // one.
                if (ide.SolutionIsAttached)
                    throw new COMException("The solution is attached: its projects cannot change.", E_FAIL);
                DiskProject project = new DiskProject(ide, Path.GetDirectoryName(FileName));
                ide.Projects.Add(project);
                if (ide.SolutionFullName.Length > 0)
                    Write(ide.SolutionFullName);
                return project.Project;
            }

            public void SaveAs(string FileName)
            {
                ide.SolutionFullName = FileName;
                Write(FileName);
            }

            private void Write(string file)
            {
                StringBuilder text = new StringBuilder("Microsoft Visual Studio Solution File, Format Version 12.00" + Environment.NewLine);
                // Every write gives each project a new GUID and an empty Global section; Visual
                // Studio keeps a project's GUID from one save to the next.
                foreach (DiskProject project in ide.Projects)
                    text.AppendLine("Project(\"" + project.Kind + "\") = \"" + project.Name + "\", \"" + project.FullName + "\", \"{" + Guid.NewGuid().ToString().ToUpper() + "}\"")
                        .AppendLine("EndProject");
                File.WriteAllText(file, text.AppendLine("Global").AppendLine("EndGlobal").ToString());
            }
        }

        public class ProjectList
        {
            private readonly List<DiskProject> projects;

            public ProjectList(List<DiskProject> projects)
            {
                this.projects = projects;
            }

            public int Count => projects.Count;
            public object StartupProjects => null;

            public Project Item(object index)
            {
                return projects[(int)index - 1].Project;
            }
        }

        /// <summary>A context menu: its controls, numbered from 1.</summary>
        public class Menu
        {
            private readonly List<MenuItem> items;

            public Menu(List<MenuItem> items)
            {
                this.items = items;
            }

            public List<MenuItem> Items => items;
            public CommandBarControls Controls => StandIn.For<CommandBarControls>(this);
            public int Count => items.Count;

            public CommandBarControl this[object index] => StandIn.For<CommandBarControl>(new MenuControl(this, items[(int)index - 1]));

            public System.Collections.IEnumerator GetEnumerator()
            {
                return items.Select(i => StandIn.For<CommandBarControl>(new MenuControl(this, i))).ToList().GetEnumerator();
            }
        }

        public class MenuItem
        {
            public MenuItem(string caption, string guid = null, int id = 0, bool beginGroup = false)
            {
                Caption = caption;
                Guid = guid ?? System.Guid.Empty.ToString("B");
                Id = id;
                BeginGroup = beginGroup;
            }

            public string Caption { get; }
            public string Guid { get; }
            public int Id { get; }
            public bool BeginGroup { get; set; }

            public override string ToString()
            {
                return (BeginGroup ? "---- " : "") + Caption;
            }
        }

        public class MenuControl
        {
            private readonly Menu menu;

            public MenuControl(Menu menu, MenuItem item)
            {
                this.menu = menu;
                Item = item;
            }

            public MenuItem Item { get; }
            public string Caption => Item.Caption;
            public int Index => menu.Items.IndexOf(Item) + 1;

            public bool BeginGroup
            {
                get => Item.BeginGroup;
                set => Item.BeginGroup = value;
            }

            /// <summary>Takes the control out and puts it in at position Before (1-based) of Bar.</summary>
            public CommandBarControl Move(object Bar, object Before)
            {
                List<MenuItem> target = ((Menu)StandIn.TargetOf(Bar)).Items;
                menu.Items.Remove(Item);
                target.Insert(Math.Min((int)Before, target.Count + 1) - 1, Item);
                return StandIn.For<CommandBarControl>(new MenuControl((Menu)StandIn.TargetOf(Bar), Item));
            }
        }

        /// <summary>The add-in as Visual Studio hands it to OnConnection.</summary>
        public class AddInEntry
        {
            public AddInEntry(string progId)
            {
                ProgID = progId;
            }

            public string ProgID { get; }
        }

        public class NamedCommand
        {
            public NamedCommand(string name, string buttonText)
            {
                Name = name;
                ButtonText = buttonText;
            }

            public string Name { get; }
            public string ButtonText { get; }
            public string Guid { get; } = System.Guid.NewGuid().ToString("B");

            /// <summary>Puts a control for the command at position (1-based) of the menu.</summary>
            public object AddControl(object Owner, int Position)
            {
                List<MenuItem> items = ((Menu)StandIn.TargetOf(Owner)).Items;
                // AddControl always returns null here; Visual Studio returns the CommandBarControl
                // it created.
                items.Insert(Math.Min(Position, items.Count + 1) - 1, new MenuItem(ButtonText, Guid, 1));
                return null;
            }
        }

        /// <summary>The IDE's named commands (Commands2).</summary>
        public class CommandTable
        {
            private readonly Ide ide;

            public CommandTable(Ide ide)
            {
                this.ide = ide;
            }

            public Command Item(object index, int ID)
            {
                // ID is ignored and commands are looked up only by their full name; Visual Studio
                // also finds a command by GUID and ID.
                NamedCommand command = ide.NamedCommands.FirstOrDefault(c => c.Name == (string)index);
                if (command == null)
                    throw new ArgumentException("No command named " + index);
                return StandIn.For<Command>(command);
            }

            public Command AddNamedCommand2(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton,
                object Bitmap, ref object[] ContextUIGUIDs, int vsCommandStatusValue, int CommandStyleFlags, vsCommandControlType ControlType)
            {
                // Tooltip, bitmap, status and style are ignored, and a name that is already
                // registered is added again as a duplicate; Visual Studio refuses to add a command
                // whose name already exists.
                NamedCommand command = new NamedCommand(AddInInstance.ProgID + "." + Name, ButtonText);
                ide.NamedCommands.Add(command);
                return StandIn.For<Command>(command);
            }

            public void CommandInfo(object CommandBarControl, out string Guid, out int ID)
            {
                MenuItem item = ((MenuControl)StandIn.TargetOf(CommandBarControl)).Item;
                Guid = item.Guid;
                ID = item.Id;
            }
        }
    }
}
