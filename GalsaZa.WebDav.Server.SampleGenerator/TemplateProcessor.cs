/*
 * Generates a server project from a folder of text templates. ProcessTemplate fills a placeholder
 * table from ProcessingParams, then copies the Common folder and the feature folders the settings
 * ask for into OutputDir. It may also write the project and config files, and it always finishes
 * by editing the project's config XML. Every file written, every folder created and the config's
 * original text are recorded. RollBack uses these records to undo the run, so it must be called on
 * the same instance, after ProcessTemplate has finished or failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace GalsaZa.WebDav.Server.SampleGenerator
{
    /// <summary>
    /// Writes a WebDAV server implementation from the sample model into OutputDir and configures
    /// the project's Web.config for it; a server started from its own exe is a console program
    /// with an App.config. Every file written is recorded, so RollBack can undo a run.
    /// </summary>
    public class TemplateProcessor
    {
        /// <summary>
        /// Written into the templates unchanged as the [PROJECT-TYPE-GUIDS] value.
        /// </summary>
        private const string WebApplicationTypeGuids = "{349c5851-65df-11da-9384-00065b846f21};{fae04ec0-301f-11d3-bf4b-00c04f79efbc}";

        /// <summary>
        /// Holds only folders this instance created, parents before children. RollBack walks the
        /// list backwards so each child is removed before its parent.
        /// </summary>
        private readonly List<string> createdFolders = new List<string>();
        /// <summary>
        /// Set by ConfigureWebConfig before it edits the file. A non-null webConfigOriginal is what
        /// tells RollBack there is a config to restore.
        /// </summary>
        private string webConfigPath;
        private string webConfigOriginal;

        /// <summary>Files written by this run, by their sample model path (key) and output path (value).</summary>
        public Dictionary<string, string> FilesGenerated { get; } = new Dictionary<string, string>();

        /// <summary>Raised for each step of the generation.</summary>
        public event Action<string> OnMessage;

        /// <summary>Raised for each file removed or put back by RollBack.</summary>
        public event Action<string> OnRollback;

        public void ProcessTemplate(ProcessingParams p)
        {
            string model = p.SampleModelPath;
            // Fails before anything is written, so a missing model leaves nothing to roll back.
            if (!Directory.Exists(model))
                throw new DirectoryNotFoundException("Sample model not found: " + model);
            Dictionary<string, string> values = Placeholders(p);
            // The hosting choice decides whether the Listener templates are copied, and also which
            // project and config templates are used below.
            bool listener = p.Hosting == HostingEnvironment.Standedalone_started_from_own_exe;

            Message("Generating WebDAV server implementation in " + p.OutputDir);
            // Folders are copied in this fixed order. CopyFile skips files that already exist, so
            // a file from Common wins over a file at the same relative path in a later feature
            // folder.
            CopyFolder(Path.Combine(model, "Common"), p.OutputDir, values);
            if (p.GenerateStorage)
            {
                Message("Adding " + p.Storage + " storage");
                // The folder is named after the enum value, so StorageType.FileSystem reads from
                // Storage\FileSystem. Every folder chosen here must exist in the model, because
                // CopyFolder throws on a missing one.
                CopyFolder(Path.Combine(model, "Storage", p.Storage.ToString()), p.OutputDir, values);
            }
            if (p.CalDav)
                CopyFolder(Path.Combine(model, "CalDav"), p.OutputDir, values);
            if (p.CardDav)
                CopyFolder(Path.Combine(model, "CardDav"), p.OutputDir, values);
            if (p.AddCustomGetHandler)
                CopyFolder(Path.Combine(model, "GetHandler"), p.OutputDir, values);
            if (listener)
                CopyFolder(Path.Combine(model, "Listener"), p.OutputDir, values);
            // Sample files go into the storage folder, not OutputDir. They are recorded like every
            // other file, so RollBack deletes them as well.
            if (p.PopulateWithSampleData && !string.IsNullOrEmpty(p.RepositoryPath))
            {
                Message("Populating " + p.RepositoryPath + " with sample data");
                CopyFolder(Path.Combine(model, "SampleData"), p.RepositoryPath, values);
            }
            // Only the folder is created. A log folder that already exists is not recorded and
            // therefore survives RollBack.
            if (!string.IsNullOrEmpty(p.LogPath))
                CreateFolder(p.LogPath);

            if (!p.DontGenerateProjectFiles)
            {
                // Must be set before the project file is copied, because CopyFile fills the
                // placeholders at that moment. The list comes from files this run wrote, so files
                // skipped because they already existed are not included. With root C:\Proj, the
                // file C:\Proj\Storage\Folder.cs gives <Compile Include="Storage\Folder.cs" />.
                values["[COMPILE-ITEMS]"] = string.Concat(FilesGenerated.Values
                    .Where(f => f.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) && f.StartsWith(p.ProjectRootFolder))
                    .Select(f => "    <Compile Include=\"" + f.Substring(p.ProjectRootFolder.Length).TrimStart('\\', '/') + "\" />" + Environment.NewLine));
                // The project file takes the project's name. As with every template, an existing
                // file of that name is left untouched.
                CopyFile(Path.Combine(model, "Project", listener ? "Listener.csproj" : "Project.csproj"), Path.Combine(p.ProjectRootFolder, p.ProjectName + ".csproj"), values);
                string config = listener ? "App.config" : "web.config";
                CopyFile(Path.Combine(model, "Project", config), Path.Combine(p.ProjectRootFolder, config), values);
            }
            // Runs whether or not project files were generated, so the project folder must already
            // hold a config file when generation is skipped.
            ConfigureWebConfig(p, values["[NAMESPACE]"], listener);
        }

        /// <summary>Removes what this run wrote and puts a changed Web.config back.</summary>
        public void RollBack()
        {
            // Works from the records of this run, so it can undo a run that stopped partway. Files
            // that are already gone are skipped without a message.
            foreach (string file in FilesGenerated.Values.Reverse())
            {
                if (!File.Exists(file))
                    continue;
                File.Delete(file);
                OnRollback?.Invoke("Deleted " + file);
            }
            FilesGenerated.Clear();
            foreach (string folder in Enumerable.Reverse(createdFolders))
            {
                // Only empty folders are removed. A folder that has since received other files is
                // kept, and so are all of its parents.
                if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
                    Directory.Delete(folder);
            }
            createdFolders.Clear();
            if (webConfigOriginal != null)
            {
                // Writes back the exact text that was read before the edit.
                File.WriteAllText(webConfigPath, webConfigOriginal);
                OnRollback?.Invoke("Restored " + webConfigPath);
                webConfigOriginal = null;
            }
        }

        private Dictionary<string, string> Placeholders(ProcessingParams p)
        {
            // Every character other than a letter, digit or dot becomes an underscore. For
            // example, 2 My-Dav becomes 2_My_Dav, and the leading digit then gets a further
            // underscore, giving _2_My_Dav. ProjectName must be set and non-empty, because ns[0]
            // is read.
            string ns = new string(p.ProjectName.Select(c => char.IsLetterOrDigit(c) || c == '.' ? c : '_').ToArray());
            // Each template gets these keys replaced as plain text. [DAV-PATH] is the prefix
            // without slashes, so /DAV/ gives DAV. Null optional settings become empty strings,
            // and [PROJECT-GUID] is a new uppercase GUID on every run.
            return new Dictionary<string, string>
            {
                { "[NAMESPACE]", char.IsDigit(ns[0]) ? "_" + ns : ns },
                { "[PROJ-NAME]", p.ProjectName },
                { "[PROJECT-GUID]", Guid.NewGuid().ToString().ToUpper() },
                { "[PROJECT-TYPE-GUIDS]", WebApplicationTypeGuids },
                { "[TARGET-FRAMEWORK]", p.TargetFramework },
                { "[VS-VERSION]", p.VisualStudioVersion ?? "" },
                { "[ENGINE-PATH]", p.PathToGalsaZaWebDavDll ?? "" },
                { "[LICENSE]", p.License ?? "" },
                { "[DAV-URL-PREFIX]", p.DavUrlPrefix },
                { "[DAV-PATH]", p.DavUrlPrefix.Trim('/') },
                { "[REPOSITORY-PATH]", p.RepositoryPath ?? "" },
                { "[LOG-PATH]", p.LogPath ?? "" },
            };
        }

        private void Message(string message)
        {
            OnMessage?.Invoke(message);
        }

        /// <summary>
        /// Creates missing parents first by recursion and records each folder it makes. Folders
        /// that already existed are never recorded, so RollBack leaves them alone. For C:\Out\A\B
        /// when only C:\Out exists, it records C:\Out\A and then C:\Out\A\B.
        /// </summary>
        private void CreateFolder(string folder)
        {
            if (Directory.Exists(folder))
                return;
            string parent = Path.GetDirectoryName(folder);
            if (!string.IsNullOrEmpty(parent))
                CreateFolder(parent);
            Directory.CreateDirectory(folder);
            createdFolders.Add(folder);
        }

        private void CopyFolder(string source, string target, Dictionary<string, string> values)
        {
            // The ordinal sort gives the same copy order on every run. Each file keeps its path
            // below source, so Common\Web\X.cs lands in OutputDir\Web\X.cs.
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                CopyFile(file, Path.Combine(target, file.Substring(source.Length + 1)), values);
        }

        /// <summary>Writes a template with its placeholders filled; an existing file is left alone.</summary>
        private void CopyFile(string source, string target, Dictionary<string, string> values)
        {
            // An existing file is neither filled nor recorded. A second run over the same output
            // therefore only adds missing files, and RollBack never deletes a file that was there
            // before.
            if (File.Exists(target))
            {
                Message("Skipped " + target + ": the file exists");
                return;
            }
            CreateFolder(Path.GetDirectoryName(target));
            string text = File.ReadAllText(source);
            foreach (KeyValuePair<string, string> value in values)
                text = text.Replace(value.Key, value.Value);
            // Recorded before the write, so a file left behind by a failed write is still deleted
            // by RollBack.
            FilesGenerated[source] = target;
            // Encoding.UTF8 puts a byte order mark at the start of each written file.
            File.WriteAllText(target, text, Encoding.UTF8);
            Message("Created " + target);
        }

        /// <summary>
        /// Adds to the project's Web.config what the server needs: its handler at DavUrlPrefix, the
        /// authentication, account storage, routing, log path and options. A listener's App.config
        /// gets what a program reads: the account storage's connection string and the options.
        /// </summary>
        private void ConfigureWebConfig(ProcessingParams p, string ns, bool listener)
        {
            string name = listener ? "App.config" : "web.config";
            // Looks for the config, ignoring case, among the files directly in ProjectRootFolder.
            // When none is found it falls back to the default name, and ReadAllText below then
            // throws.
            string path = Directory.GetFiles(p.ProjectRootFolder)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase))
                ?? Path.Combine(p.ProjectRootFolder, listener ? name : "Web.config");
            Message("Configuring " + path);
            webConfigPath = path;
            // Kept before any change is made. From here on, RollBack writes this text back even if
            // the edit below fails.
            webConfigOriginal = File.ReadAllText(path);

            XmlDocument config = new XmlDocument();
            // Keeps the file's own indentation and line breaks. New elements are appended with no
            // whitespace around them.
            config.PreserveWhitespace = true;
            config.LoadXml(webConfigOriginal);
            XmlElement root = config.DocumentElement;
            if (!listener)
            {
                string prefix = p.DavUrlPrefix.Trim('/');
                string handlerType = ns + ".DavHandler";

                // The handler is registered twice: once under system.webServer for IIS integrated
                // mode, and once under system.web httpHandlers for the classic pipeline. Add
                // replaces an entry with the same name or path, so running again does not
                // duplicate either one.
                XmlElement handlers = Element(root, "system.webServer", "handlers");
                Add(handlers, "add", "name", "WebDAVHandler", "path", prefix + "/*", "verb", "*", "type", handlerType, "preCondition", "integratedMode");
                Add(Element(root, "system.web", "httpHandlers"), "add", "path", prefix + "/*", "verb", "*", "type", handlerType);

                XmlElement authentication = Element(root, "system.web", "authentication");
                // When dual-mode authentication is on and a mode was given, the existing mode
                // attribute is left as it is. Otherwise Windows authentication sets the mode to
                // Windows, and every other type sets it to None.
                bool keepMode = p.DualModeAuthentication && !string.IsNullOrEmpty(p.WebConfigAuthMode);
                if (!keepMode)
                    authentication.SetAttribute("mode", p.AuthenticationType == AuthenticationType.Windows ? "Windows" : "None");
                // Anonymous access allows all users (*). Any other type denies anonymous users
                // (?).
                if (p.AuthenticationType == AuthenticationType.Anonymous)
                    Add(Element(root, "system.web", "authorization"), "allow", "users", "*");
                else
                    Add(Element(root, "system.web", "authorization"), "deny", "users", "?");
            }

            if (p.AuthStorage == AuthenticationStorage.SQLServer)
            {
                // Both hosting kinds get the connection string named WebDAVServer. A null
                // SqlConnectionString is written as an empty value.
                Add(Element(root, "connectionStrings"), "add", "name", "WebDAVServer", "connectionString", p.SqlConnectionString ?? "", "providerName", "System.Data.SqlClient");
                // A provider is added only when providers has no add element yet, so an existing
                // provider is kept. Element creates system.web/membership/providers during this
                // check even when nothing is then added.
                if (!listener && p.ConfigureMembershipProviderIfNeeded && Element(root, "system.web", "membership", "providers").SelectSingleNode("add") == null)
                    Add(Element(root, "system.web", "membership", "providers"), "add", "name", "WebDAVServerMembership",
                        "type", "System.Web.Security.SqlMembershipProvider", "connectionStringName", "WebDAVServer");
            }

            if (p.AddRoutingConfig && !listener)
                Add(Element(root, "system.webServer", "modules"), "add", "name", "UrlRoutingModule-4.0", "type", "System.Web.Routing.UrlRoutingModule", "preCondition", "");

            XmlElement settings = Element(root, "appSettings");
            // Null values are skipped, so an unset License or DavLocation leaves no key. Booleans
            // and enums are written with ToString, for example True or FileSystem. Each key gets
            // the WebDAVServer. prefix and replaces an earlier entry with the same key.
            var options = new (string Key, object Value)[]
            {
                ("License", p.License), ("LogPath", p.LogPath), ("RepositoryPath", p.RepositoryPath), ("DavLocation", p.DavLocation),
                ("Storage", p.Storage), ("Hosting", p.Hosting), ("AuthenticationType", p.AuthenticationType), ("AuthenticationStorage", p.AuthStorage),
                ("Class2", p.Class2), ("ACL", p.ACL), ("CalDav", p.CalDav), ("CardDav", p.CardDav),
                ("MicrosoftExtensions", p.MicrosoftExtensions), ("MarkMacOsFilesHidden", p.MarkMacOsFilesHidden),
                ("ResumableUpload", p.ResumableUpload), ("IEUpload", p.IEUpload),
                ("AutoPutUnderVersionControl", p.AutoPutUnderVersionControl), ("AutoVersionMode", p.AutoVersionMode),
            };
            foreach (var option in options.Where(o => o.Value != null))
                Add(settings, "add", "key", "WebDAVServer." + option.Key, "value", option.Value.ToString());

            // Saves to the path found above; for a listener, that is the App.config in
            // ProjectRootFolder.
            config.Save(path);
        }

        /// <summary>The element at the path below parent, made where missing.</summary>
        private static XmlElement Element(XmlElement parent, params string[] path)
        {
            // Goes down one level per name and uses the first child element of that name,
            // appending a new one at the end when there is none. For root with system.web and
            // authentication, both levels are created if they are absent.
            foreach (string name in path)
            {
                XmlElement child = parent[name];
                if (child == null)
                {
                    child = parent.OwnerDocument.CreateElement(name);
                    parent.AppendChild(child);
                }
                parent = child;
            }
            return parent;
        }

        /// <summary>Adds an element with attributes (name, value pairs), replacing one with the same first attribute.</summary>
        private static void Add(XmlElement parent, string element, params string[] attributes)
        {
            // Removes existing elements whose first attribute has the given value, for example
            // add[@key='WebDAVServer.License'], so repeated runs keep a single entry. Attributes
            // come in name and value pairs, so an odd count throws at the last pair.
            foreach (XmlElement old in parent.SelectNodes(element + "[@" + attributes[0] + "='" + attributes[1] + "']").Cast<XmlElement>().ToList())
                parent.RemoveChild(old);
            XmlElement added = parent.OwnerDocument.CreateElement(element);
            for (int i = 0; i < attributes.Length; i += 2)
                added.SetAttribute(attributes[i], attributes[i + 1]);
            parent.AppendChild(added);
        }
    }
}
