// The host's example: does Visual Studio's part and no more. It loads a package from its assembly,
// sites it on the stand-in with a chosen project selected, runs Initialize, the command's status
// query and, when asked, its click. Message boxes are printed and closed, so no one has to click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
        private static Thread watcher;

        public static List<string> Messages { get; } = new List<string>();
        public static Action<Form> OnForm { get; set; }

        public static void Watch()
        {
            lock (pending)
            {
                if (watcher != null)
                    return;
                watcher = new Thread(Poll) { IsBackground = true };
                watcher.Start();
            }
        }

        private static void Poll()
        {
            while (true)
            {
                Thread.Sleep(50);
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
                form.Close();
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

        /// <summary>The IDE with the project open and selected, and the two context menus.</summary>
        public static Ide Start(string projectFolder, string version, IEnumerable<string> menuItems)
        {
            Ide ide = new Ide(version);
            ide.Open(projectFolder);
            foreach (string menu in new[] { "Project", "Web Project Folder" })
            {
                ide.Menus[menu] = new List<Ide.MenuItem> { new Ide.MenuItem("Build"), new Ide.MenuItem("Add New Item...", AddNewItemGuid, 1130, true), new Ide.MenuItem("Add Existing Item...") };
                ide.Menus[menu].AddRange(menuItems.Select(caption => new Ide.MenuItem(caption, null, 0, true)));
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

        // Usage: VisualStudio.exe <package assembly> <project folder> <IDE version> [click] [menu item caption ...]
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: VisualStudio.exe <package assembly> <project folder> <IDE version> [click] [menu item caption ...]");
                return 2;
            }
            Dialogs.Watch();
            bool click = args.Length > 3 && args[3] == "click";
            Ide ide = Start(args[1], args[2], args.Skip(click ? 4 : 3));
            Package package = Site(args[0], ide);
            foreach (var menu in ide.Menus)
                Console.WriteLine(menu.Key + " menu: " + string.Join(" | ", menu.Value));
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
            if (click)
            {
                Console.WriteLine("click");
                command.Invoke();
            }
            return 0;
        }
    }
}
