// Stand-in for a Visual Studio project over a real project on disk: a folder with a .csproj is a
// C# project, a plain folder is a web site. References, properties and items are read from the
// project file; SaveAs writes what the code added or set back into it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using VSLangProj;
using VsWebSite;

namespace VisualStudio.StandIn
{
    public interface IHierarchyStandIn : IVsHierarchy, IVsAggregatableProject
    {
    }

    public class DiskProject
    {
        public const string CSharpKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        public const string WebSiteKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";

        private readonly Ide ide;
        private readonly string folder;
        private readonly string projectFile;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly HashSet<string> changedProperties = new HashSet<string>();
        private readonly List<string> addedItems = new List<string>();
        private readonly object projectObject;

        public DiskProject(Ide ide, string path)
        {
            this.ide = ide;
            folder = Path.GetFullPath(path).TrimEnd('/');
            projectFile = Directory.GetFiles(folder, "*.csproj").FirstOrDefault();
            Project = StandIn.For<Project>(this);
            Hierarchy = StandIn.For<IHierarchyStandIn>(this);
            References = new ReferenceList(this);
            // As Visual Studio gives it, with a trailing backslash (read as a separator under MONO_IOMAP=all).
            properties["FullPath"] = folder + "\\";
            if (projectFile != null)
            {
                XDocument document = XDocument.Load(projectFile);
                foreach (XElement property in document.Root.Elements().Where(e => e.Name.LocalName == "PropertyGroup").Elements().Reverse())
                    properties[property.Name.LocalName] = Parse(property.Value);
                foreach (XElement property in document.Descendants().Where(e => e.Name.LocalName == "WebProjectProperties").Elements())
                    properties["WebApplication." + property.Name.LocalName] = Parse(property.Value);
                foreach (XElement reference in Items(document, "Reference"))
                    References.Names.Add(reference.Attribute("Include").Value.Split(',')[0]);
                Default("WebApplication.UseIIS", false);
                Default("WebApplication.AutoAssignPort", true);
                Default("WebApplication.DevelopmentServerPort", 0);
                Default("WebApplication.DevelopmentServerCommandLine", (bool)properties["WebApplication.UseIIS"] ? ""
                    : "WebDev.WebServer40.exe /port:" + properties["WebApplication.DevelopmentServerPort"] + " /path:\"" + folder + "\" /vpath:\"/\"");
                Default("TargetFrameworkVersion", "v4.0");
                properties["TargetFrameworkMoniker"] = ".NETFramework,Version=" + properties["TargetFrameworkVersion"];
                projectObject = StandIn.For<VSProject>(new ObjectOf<VSLangProj.References>(References));
            }
            else
            {
                string bin = Path.Combine(folder, "bin");
                if (Directory.Exists(bin))
                    References.Names.AddRange(Directory.GetFiles(bin, "*.dll").Select(Path.GetFileNameWithoutExtension));
                properties["TargetFrameworkMoniker"] = ".NETFramework,Version=v4.0";
                properties["WebSiteType"] = (int)webSiteType.webSiteTypeFileSystem;
                properties["EnableVsWebServer"] = true;
                properties["EnableVsWebServerDynamicPort"] = true;
                properties["VsWebServerPort"] = 0;
                projectObject = StandIn.For<VSWebSite>(new ObjectOf<AssemblyReferences>(References));
            }
        }

        public Project Project { get; }
        public IHierarchyStandIn Hierarchy { get; }
        public ReferenceList References { get; }

        /// <summary>The value the code last set for a property, or the one read from the project.</summary>
        public object Property(string name)
        {
            return properties.TryGetValue(name, out object value) ? value : null;
        }

        // Project
        public string Kind => projectFile != null ? CSharpKind : WebSiteKind;
        public string FullName => projectFile ?? folder + "/";
        public string UniqueName => FullName;
        public string Name => Path.GetFileNameWithoutExtension(projectFile ?? folder);
        public DTE DTE => ide.Dte;
        public object Object => projectObject;
        /// <summary>
        /// A C# project gets null here, whereas Visual Studio returns a CodeModel for C# projects.
        /// </summary>
        public CodeModel CodeModel => projectFile != null ? null : StandIn.For<CodeModel>(new CodeLanguage());
        public Properties Properties => StandIn.For<Properties>(new PropertyTable(this));
        public ProjectItems ProjectItems => StandIn.For<ProjectItems>(new ItemList(this));

        public void SaveAs(string newFileName)
        {
            // A web site is never written here. For a project, only the added references, the new
            // items and the properties set through PropertyValue are merged into a fresh load of
            // the file on disk. Visual Studio instead saves the whole project as it holds it.
            if (projectFile == null)
                return;
            XDocument document = XDocument.Load(projectFile);
            XNamespace ns = document.Root.Name.Namespace;
            XElement group = new XElement(ns + "ItemGroup");
            foreach (string[] reference in References.Added)
                group.Add(new XElement(ns + "Reference", new XAttribute("Include", reference[0]),
                    reference[1] == null ? null : new XElement(ns + "HintPath", reference[1])));
            foreach (string item in addedItems.Except(Items(document, null).Select(e => e.Attribute("Include").Value)))
                group.Add(new XElement(ns + (item.EndsWith(".cs") ? "Compile" : "Content"), new XAttribute("Include", item)));
            if (group.HasElements)
                document.Root.Add(group);
            foreach (string name in changedProperties)
            {
                XElement parent = document.Root.Element(ns + "PropertyGroup");
                string element = name;
                if (name.StartsWith("WebApplication."))
                {
                    element = name.Substring("WebApplication.".Length);
                    parent = document.Descendants(ns + "WebProjectProperties").FirstOrDefault();
                    if (parent == null)
                    {
                        parent = new XElement(ns + "WebProjectProperties");
                        document.Root.Add(new XElement(ns + "ProjectExtensions", new XElement(ns + "VisualStudio",
                            new XElement(ns + "FlavorProperties", new XAttribute("GUID", "{349c5851-65df-11da-9384-00065b846f21}"), parent))));
                    }
                }
                parent.SetElementValue(ns + element, properties[name]);
            }
            document.Save(newFileName.Replace('\\', '/'));
        }

        // IVsHierarchy and IVsAggregatableProject
        public int GetAggregateProjectTypeGuids(out string projTypeGuids)
        {
            projTypeGuids = projectFile == null ? WebSiteKind : (Property("ProjectTypeGuids") as string ?? CSharpKind);
            return 0;
        }

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            // Ignores itemid and propid and always returns the project name with 0. Visual
            // Studio's IVsHierarchy.GetProperty returns the property that propid asks for.
            pvar = Name;
            return 0;
        }

        private void Default(string name, object value)
        {
            if (!properties.ContainsKey(name))
                properties[name] = value;
        }

        private static object Parse(string value)
        {
            if (bool.TryParse(value, out bool flag))
                return flag;
            if (int.TryParse(value, out int number))
                return number;
            return value;
        }

        private static IEnumerable<XElement> Items(XDocument document, string type)
        {
            return document.Root.Elements().Where(e => e.Name.LocalName == "ItemGroup").Elements()
                .Where(e => (type == null || e.Name.LocalName == type) && e.Attribute("Include") != null);
        }

        private string Relative(string path)
        {
            return Path.GetFullPath(path.Replace('\\', '/')).Substring(folder.Length + 1).Replace('/', '\\');
        }

        public class CodeLanguage
        {
            public string Language => "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
        }

        /// <summary>The project's references, for VSProject and VSWebSite alike.</summary>
        public class ReferenceList
        {
            private readonly DiskProject project;

            public ReferenceList(DiskProject project)
            {
                this.project = project;
            }

            public List<string> Names { get; } = new List<string>();
            public List<string[]> Added { get; } = new List<string[]>();

            public System.Collections.IEnumerator GetEnumerator()
            {
                return Names.Select(name => StandIn.For<Reference>(new Named(name))).ToList().GetEnumerator();
            }

            /// <summary>A file path or an assembly name, as VSProject.References.Add takes it.</summary>
            public Reference Add(string bstrPath)
            {
                bool file = File.Exists(bstrPath.Replace('\\', '/'));
                string name = file ? Path.GetFileNameWithoutExtension(bstrPath.Replace('\\', '/')) : bstrPath.Split(',')[0];
                Names.Add(name);
                Added.Add(new[] { file ? name : bstrPath, file ? bstrPath : null });
                return StandIn.For<Reference>(new Named(name));
            }

            /// <summary>A web site's reference to a file: copied into its bin folder.</summary>
            public AssemblyReference AddFromFile(string bstrPath)
            {
                string bin = Path.Combine(project.folder, "bin");
                Directory.CreateDirectory(bin);
                File.Copy(bstrPath.Replace('\\', '/'), Path.Combine(bin, Path.GetFileName(bstrPath.Replace('\\', '/'))), true);
                Names.Add(Path.GetFileNameWithoutExtension(bstrPath.Replace('\\', '/')));
                return StandIn.For<AssemblyReference>(new Named(Names.Last()));
            }

            public AssemblyReference AddFromGAC(string bstrAssemblyName)
            {
                Names.Add(bstrAssemblyName.Split(',')[0]);
                return StandIn.For<AssemblyReference>(new Named(Names.Last()));
            }
        }

        /// <summary>VSProject or VSWebSite: their references, as T.</summary>
        public class ObjectOf<T>
        {
            private readonly ReferenceList list;

            public ObjectOf(ReferenceList list)
            {
                this.list = list;
            }

            public T References => StandIn.For<T>(list);

            public void Refresh()
            {
            }
        }

        public class Named
        {
            public Named(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public class PropertyTable
        {
            private readonly DiskProject project;

            public PropertyTable(DiskProject project)
            {
                this.project = project;
            }

            public Property Item(object index)
            {
                // An unknown name gives a property whose Value is null here, whereas Visual
                // Studio's Properties.Item throws for a name the project does not have.
                return StandIn.For<Property>(new PropertyValue(project, (string)index));
            }
        }

        public class PropertyValue
        {
            private readonly DiskProject project;
            private readonly string name;

            public PropertyValue(DiskProject project, string name)
            {
                this.project = project;
                this.name = name;
            }

            public object Value
            {
                get => project.Property(name);
                set
                {
                    project.properties[name] = value;
                    project.changedProperties.Add(name);
                }
            }
        }

        public class ItemList
        {
            private readonly DiskProject project;

            public ItemList(DiskProject project)
            {
                this.project = project;
            }

            public ProjectItem AddFromDirectory(string directory)
            {
                foreach (string file in Directory.GetFiles(directory.Replace('\\', '/'), "*", SearchOption.AllDirectories))
                    AddFromFile(file);
                // Always returns null here, whereas Visual Studio's ProjectItems.AddFromDirectory
                // returns the ProjectItem of the added folder.
                return null;
            }

            public ProjectItem AddFromFile(string fileName)
            {
                project.addedItems.Add(project.Relative(fileName));
                return Item(project.Relative(fileName));
            }

            /// <summary>An item of the project by its path in the project folder, as VS finds it.</summary>
            public ProjectItem Item(object index)
            {
                string name = ((string)index).Replace('\\', '/');
                string path = Directory.GetFiles(project.folder, "*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => string.Equals(f.Substring(project.folder.Length + 1), name, StringComparison.OrdinalIgnoreCase));
                if (path == null)
                    throw new ArgumentException("No project item " + index);
                return StandIn.For<ProjectItem>(new FileItem(path));
            }
        }

        public class FileItem
        {
            private readonly string path;

            public FileItem(string path)
            {
                this.path = path;
            }

            public Document Document => null;
            public short FileCount => 1;

            public string get_FileNames(short index)
            {
                return path;
            }

            /// <summary>Visual Studio opens the item in an editor; there is none here.</summary>
            public Window Open(string ViewKind)
            {
                return null;
            }
        }
    }
}
