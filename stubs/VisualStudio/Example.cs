// The host's example: does Visual Studio's part and no more. It loads a package or the add-in from
// its assembly and runs it on the stand-in with a chosen project selected: a package's Initialize,
// its command's status query and click; the add-in's OnConnection (UI setup), QueryStatus and Exec.
// Message boxes and forms are printed and answered, so no one has to click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.VisualStudio.Shell;

namespace VisualStudio.StandIn
{
    /// <summary>
    /// Prints and closes the message boxes the code shows; other forms go to OnForm. A background
    /// thread looks at the open forms and posts to each, so a nested modal loop runs it too.
    /// </summary>
    public static class Dialogs
    {
        private static readonly HashSet<Form> pending = new HashSet<Form>();
        private static System.Threading.Thread watcher;

        public static List<string> Messages { get; } = new List<string>();
        public static Action<Form> OnForm { get; set; }
        /// <summary>The button a message box is answered with; None closes it, which answers Cancel.</summary>
        public static DialogResult MessageAnswer { get; set; }

        public static void Watch()
        {
            lock (pending)
            {
                if (watcher != null)
                    return;
                watcher = new System.Threading.Thread(Poll) { IsBackground = true };
                watcher.Start();
            }
        }

        private static void Poll()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(50);
                Form[] forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Form form in forms.Where(f => f.IsHandleCreated))
                {
                    lock (pending)
                    {
                        if (!pending.Add(form))
                            continue;
                    }
                    try
                    {
                        form.BeginInvoke((Action)(() =>
                        {
                            try { Handle(form); }
                            finally { lock (pending) pending.Remove(form); }
                        }));
                    }
                    catch (Exception)
                    {
                        lock (pending) pending.Remove(form);
                    }
                }
            }
        }

        private static void Handle(Form form)
        {
            if (form.IsDisposed)
                return;
            if (form.GetType().Name == "MessageBoxForm")
            {
                string text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Messages.Add(form.Text + ": " + text);
                Console.WriteLine("[message box] " + form.Text + ": " + text);
                if (MessageAnswer == DialogResult.None)
                    form.Close();
                else
                    form.DialogResult = MessageAnswer;
            }
            else
            {
                OnForm?.Invoke(form);
            }
        }
    }

    public static class Example
    {
        public const string AddNewItemGuid = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";

        /// <summary>The IDE with the project open and selected, and the two context menus; menuItems follow "Add New Item...".</summary>
        public static Ide Start(string projectFolder, string version, IEnumerable<string> menuItems)
        {
            Ide ide = new Ide(version);
            ide.Open(projectFolder);
            foreach (string menu in new[] { "Project", "Web Project Folder" })
            {
                ide.Menus[menu] = new List<Ide.MenuItem> { new Ide.MenuItem("Build"), new Ide.MenuItem("Add New Item...", AddNewItemGuid, 1130, true) };
                ide.Menus[menu].AddRange(menuItems.Select(caption => new Ide.MenuItem(caption, null, 0, true)));
                ide.Menus[menu].Add(new Ide.MenuItem("Add Existing Item..."));
                ide.Menus[menu].Add(new Ide.MenuItem("Properties", null, 0, true));
            }
            return ide;
        }

        /// <summary>Creates the assembly's package and sites it: the package runs Initialize.</summary>
        public static Package Site(string assemblyFile, Ide ide)
        {
            Type type = Assembly.LoadFrom(assemblyFile).GetTypes().First(t => typeof(Package).IsAssignableFrom(t));
            Package package = (Package)Activator.CreateInstance(type);
            package.SetSite(ide);
            return package;
        }

        /// <summary>The package's command, as Visual Studio finds it in the package's menu service.</summary>
        public static OleMenuCommand Command(Package package)
        {
            return (OleMenuCommand)((OleMenuCommandService)((IServiceProvider)package).GetService(typeof(OleMenuCommandService))).Commands.Single();
        }

        /// <summary>Loads the add-in from its assembly and connects it as Visual Studio does, with its ProgId.</summary>
        public static IDTExtensibility2 Connect(string assemblyFile, Ide ide, ext_ConnectMode mode, out string progId)
        {
            Type type = Assembly.LoadFrom(assemblyFile).GetTypes().First(t => typeof(IDTExtensibility2).IsAssignableFrom(t));
            progId = type.GetCustomAttribute<ProgIdAttribute>().Value;
            IDTExtensibility2 addIn = (IDTExtensibility2)Activator.CreateInstance(type);
            Array custom = new object[0];
            addIn.OnConnection(ide.Dte, mode, StandIn.For<AddIn>(new Ide.AddInEntry(progId)), ref custom);
            return addIn;
        }

        /// <summary>Prints each other form once: a registration screen gets the licence, if one is given, and OK; else Cancel.</summary>
        public static void AnswerForms(string license)
        {
            var seen = new HashSet<Form>();
            Dialogs.OnForm = form =>
            {
                if (!form.Visible || !seen.Add(form))
                    return;
                string shown = form.Text + ": " + string.Join(" | ", form.Controls.OfType<Label>().Select(l => l.Text));
                Dialogs.Messages.Add(shown);
                Console.WriteLine("[form] " + shown);
                TextBox box = form.Controls.OfType<TextBox>().FirstOrDefault();
                if (box != null && license != null)
                    box.Text = license;
                ((Button)(box != null && license == null ? form.CancelButton : form.AcceptButton)).PerformClick();
            };
        }

        // Usage: VisualStudio.exe package|addin <assembly> <project folder> <IDE version> [click|exec] [--license TEXT] [menu item caption ...]
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 4 || (args[0] != "package" && args[0] != "addin"))
            {
                Console.Error.WriteLine("usage: VisualStudio.exe package|addin <assembly> <project folder> <IDE version> [click|exec] [--license TEXT] [menu item caption ...]");
                return 2;
            }
            List<string> rest = args.Skip(4).ToList();
            bool run = rest.Count > 0 && (rest[0] == "click" || rest[0] == "exec");
            if (run)
                rest.RemoveAt(0);
            string license = null;
            if (rest.Count > 1 && rest[0] == "--license")
            {
                license = rest[1];
                rest.RemoveRange(0, 2);
            }
            Dialogs.Watch();
            AnswerForms(license);
            Ide ide = Start(args[2], args[3], rest);
            if (args[0] == "addin")
                return RunAddIn(args[1], ide, run);

            Package package = Site(args[1], ide);
            PrintMenus(ide);
            OleMenuCommand command = Command(package);
            try
            {
                int status = command.OleStatus;
                Console.WriteLine("Enabled: " + command.Enabled);
            }
            catch (Exception e)
            {
                Console.WriteLine("status query failed: " + e.GetType().Name + ": " + e.Message);
            }
            if (run)
            {
                Console.WriteLine("click");
                command.Invoke();
            }
            return 0;
        }

        private static int RunAddIn(string assemblyFile, Ide ide, bool exec)
        {
            string progId;
            Connect(assemblyFile, ide, ext_ConnectMode.ext_cm_UISetup, out progId);
            Console.WriteLine("UI setup:");
            PrintMenus(ide);
            IDTCommandTarget addIn = (IDTCommandTarget)Connect(assemblyFile, ide, ext_ConnectMode.ext_cm_UISetup, out progId);
            Console.WriteLine("UI setup again: " + ide.NamedCommands.Count + " command(s) named " + string.Join(", ", ide.NamedCommands.Select(c => c.Name)));
            PrintMenus(ide);
            string name = progId + ".AddGalsaZaWebDAVServerImpl";
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            addIn.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Console.WriteLine("QueryStatus: " + ((status & vsCommandStatus.vsCommandStatusSupported) != 0 ? "supported" : "unsupported")
                + ((status & vsCommandStatus.vsCommandStatusEnabled) != 0 ? ", enabled" : ""));
            if (exec)
            {
                object input = null, output = null;
                bool handled = false;
                Console.WriteLine("exec");
                addIn.Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
                Console.WriteLine("handled: " + handled);
            }
            return 0;
        }

        private static void PrintMenus(Ide ide)
        {
            foreach (var menu in ide.Menus)
                Console.WriteLine(menu.Key + " menu: " + string.Join(" | ", menu.Value));
        }
    }
}
