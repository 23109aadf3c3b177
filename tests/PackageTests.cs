/*
 * Checks the menu command that several versions of the Visual Studio package add. It covers
 * whether the status query enables the command for a given project, which projects the 3.6.1443
 * and 3.6.1472 packages treat as already having the engine, what a click does when the engine's
 * registry record or install folder is missing, and how 4.0.2416 orders its menu item among
 * sibling items. Each check builds an Ide over a project folder made by Projects, sites the
 * package assembly in it through Example, and then reads the command or menu that results. The
 * click test overwrites HKLM values and only restores them in its finally block.
 */
using System;
using System.Linq;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using VisualStudio.StandIn;
using Xunit;

namespace Backend.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// These package versions share one status rule and are all checked in a single loop. The
        /// 3.6.1443 and 3.6.1472 packages are checked through IsWebDavAlreadyAdded instead.
        /// </summary>
        private static readonly Type[] StatusPackages =
        {
            typeof(GalsaZa.WebDav.Server.Vsix3_7_1638.VSixPackage3_7_1638),
            typeof(GalsaZa.WebDav.Server.Vsix4_0_2416.VSixPackage4_0_2416),
            typeof(GalsaZa.WebDav.Server.Vsix3_6_1525.VSixPackage3_6_1525),
        };

        /// <summary>
        /// Starts an IDE of the given version over the project folder, with any extra menu
        /// captions. It then sites the package assembly into that IDE and returns the command the
        /// package registered. Every call builds a new IDE.
        /// </summary>
        private static OleMenuCommand SitedCommand(Type package, string project, string version = "11.0", params string[] menuItems)
        {
            Ide ide = Example.Start(project, version, menuItems);
            return Example.Command(Example.Site(package.Assembly.Location, ide));
        }

        /// <summary>
        /// Returns true when the package's command comes out enabled for the project.
        /// </summary>
        private static bool Enabled(Type package, string project)
        {
            OleMenuCommand command = SitedCommand(package, project);
            int status = command.OleStatus;
            return command.Enabled;
        }

        [Fact]
        public void StatusQueryEnablesOnlyCSharpWebApplicationsAndWebSitesWithoutTheEngine()
        {
            // The command must be enabled for a web application referencing System.Web or
            // System.Web.Mvc and for a web site without the engine. It must be disabled for a web
            // application already referencing the engine, one with no references, a plain C#
            // project and a web site that has the engine. Passing package.Name as the message
            // names the failing version.
            foreach (Type package in StatusPackages)
            {
                Assert.True(Enabled(package, Projects.WebApplication("System.Web")), package.Name);
                Assert.True(Enabled(package, Projects.WebApplication("System.Web.Mvc")), package.Name);
                Assert.True(Enabled(package, Projects.WebSite(false)), package.Name);
                Assert.False(Enabled(package, Projects.WebApplication("System.Web", "GalsaZa.WebDAV.Server")), package.Name);
                Assert.False(Enabled(package, Projects.WebApplication()), package.Name);
                Assert.False(Enabled(package, Projects.CSharp(null, "System.Web")), package.Name);
                Assert.False(Enabled(package, Projects.WebSite(true)), package.Name);
            }
        }

        [Fact]
        public void OlderPackagesTakeAProjectWithoutWebReferencesForOneThatHasTheEngine()
        {
            // Calls the static IsWebDavAlreadyAdded of each of the two packages on a project
            // opened from disk, with null as the second argument.
            Func<string, bool>[] rules =
            {
                folder => GalsaZa.WebDav.Server.Vsix3_6_1443.VSixPackage3_6_1443.IsWebDavAlreadyAdded(Open(folder), null),
                folder => GalsaZa.WebDav.Server.Vsix3_6_1472.VSixPackage3_6_1472.IsWebDavAlreadyAdded(Open(folder), null),
            };
            // Unlike the status rule above, these count a C# project with no web references as
            // already set up, so it is refused just like one holding the engine.
            foreach (Func<string, bool> alreadyAdded in rules)
            {
                Assert.False(alreadyAdded(Projects.WebApplication("System.Web")));
                Assert.False(alreadyAdded(Projects.WebSite(false)));
                Assert.True(alreadyAdded(Projects.WebApplication("System.Web", "GalsaZa.WebDAV.Server")));
                Assert.True(alreadyAdded(Projects.CSharp(null)));
                Assert.True(alreadyAdded(Projects.WebSite(true)));
            }
        }

        /// <summary>
        /// Opens the folder in a new 11.0 IDE and returns its DTE project.
        /// </summary>
        private static EnvDTE.Project Open(string folder)
        {
            return new Ide("11.0").Open(folder).Project;
        }

        [Fact]
        public void ClickRefusesWithoutRegistryRecordOrInstalledWizard()
        {
            // Pairs each package type with the engine version under which its registry record is
            // looked up. The same version text appears in the expected dialog messages.
            var packages = new[]
            {
                Tuple.Create(typeof(GalsaZa.WebDav.Server.Vsix3_7_1638.VSixPackage3_7_1638), "3.7.1638"),
                Tuple.Create(typeof(GalsaZa.WebDav.Server.Vsix3_6_1443.VSixPackage3_6_1443), "3.6.1443"),
                Tuple.Create(typeof(GalsaZa.WebDav.Server.Vsix4_0_2416.VSixPackage4_0_2416), "4.0.2416"),
                Tuple.Create(typeof(GalsaZa.WebDav.Server.Vsix3_6_1472.VSixPackage3_6_1472), "3.6.1472"),
                Tuple.Create(typeof(GalsaZa.WebDav.Server.Vsix3_6_1525.VSixPackage3_6_1525), "3.6.1525"),
            };
            string webApplication = Projects.WebApplication("System.Web");
            string console = Projects.CSharp(null);
            object[] installed;
            // Reads each version's current value under the engine key before the test overwrites
            // them, so the finally block can write them back. CreateSubKey also creates the key
            // when it is absent.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Projects.EngineKey))
                installed = packages.Select(p => key.GetValue(p.Item2)).ToArray();
            Projects.SetInstallFolder("placeholder", "/nowhere");
            try
            {
                foreach (var package in packages)
                {
                    // For each package three clicks must each leave exactly one message: first
                    // with no install folder recorded, then with a new empty folder, then on a
                    // console project.
                    Dialogs.Messages.Clear();
                    // Clearing this version's record makes the first click hit the
                    // missing-registry path that the first message assertion checks.
                    Projects.SetInstallFolder(package.Item2, null);
                    Projects.OnUiThread(() => SitedCommand(package.Item1, webApplication).Invoke());
                    Projects.SetInstallFolder(package.Item2, Projects.NewFolder());
                    Projects.OnUiThread(() => SitedCommand(package.Item1, webApplication).Invoke());
                    Projects.OnUiThread(() => SitedCommand(package.Item1, console).Invoke());
                    // The record is cleared again right away, so the next package starts from the
                    // same registry state.
                    Projects.SetInstallFolder(package.Item2, null);

                    Assert.Equal(3, Dialogs.Messages.Count);
                    Assert.Contains("Registry record cannot be found: HKLM\\" + Projects.EngineKey + " key: " + package.Item2, Dialogs.Messages[0]);
                    Assert.Contains("Probably GalsaZa WebDAV Server Engine v" + package.Item2 + " was uninstalled", Dialogs.Messages[1]);
                    Assert.Contains("WebDAV", Dialogs.Messages[2]);
                    // The refusal for the console project must be a readable text and not an
                    // exception's text.
                    Assert.DoesNotContain("Exception", Dialogs.Messages[2]);
                }

                // With no project selected, 3.6.1472 refuses as it does for a project it cannot take.
                Ide none = Example.Start(webApplication, "11.0", new string[0]);
                none.Selected = null;
                Dialogs.Messages.Clear();
                Projects.OnUiThread(() => Example.Command(Example.Site(typeof(GalsaZa.WebDav.Server.Vsix3_6_1472.VSixPackage3_6_1472).Assembly.Location, none)).Invoke());
                // Single also proves that no other dialog was shown for the unselected project.
                Assert.StartsWith("GalsaZa WebDAV Server Engine v3.6.1472: WebDAV cannot be added", Dialogs.Messages.Single());
            }
            finally
            {
                // The extra record written before the loop is removed first. Then each version's
                // value read at the start is written back; a null value clears the record, as in
                // the loop.
                Projects.SetInstallFolder("placeholder", null);
                for (int i = 0; i < packages.Length; i++)
                    Projects.SetInstallFolder(packages[i].Item2, (string)installed[i]);
            }
        }

        [Fact]
        public void Package4_0_2416SortsItsMenuItemOncePerIdeVersion()
        {
            // Key under HKCU for 4.0.2416 whose value names are IDE versions. The assertions below
            // show a version's value is removed once that IDE has sorted its menus.
            const string versionKey = Projects.EngineKey + @"\4.0.2416";
            string[] siblings = { "Add WebDAV Server Implementation 4.0.2416...", "Add WebDAV Server Implementation 3.6.1443...", "Add WebDAV Server Implementation 3.7.1638..." };
            Type package = typeof(GalsaZa.WebDav.Server.Vsix4_0_2416.VSixPackage4_0_2416);
            // Deleting the key, with no error if it is absent, means the first siting finds no
            // pending version and must leave the menu as given.
            Registry.CurrentUser.DeleteSubKeyTree(versionKey, false);

            Ide unsorted = Example.Start(Projects.WebSite(false), "12.0", siblings);
            Example.Site(package.Assembly.Location, unsorted);
            // Items 2 to 4 of the Project menu are the three sibling captions, still in the order
            // they were passed.
            Assert.Equal(siblings, unsorted.Menus["Project"].Skip(2).Take(3).Select(i => i.Caption));

            // Marking 12.0 and 14.0 as pending makes the next siting in a 12.0 IDE sort both
            // menus.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(versionKey))
            {
                key.SetValue("12.0", 1);
                key.SetValue("14.0", 1);
            }
            Ide sorted = Example.Start(Projects.WebSite(false), "12.0", siblings);
            Example.Site(package.Assembly.Location, sorted);
            foreach (string menu in new[] { "Project", "Web Project Folder" })
            {
                var items = sorted.Menus[menu].Skip(2).Take(3).ToList();
                // Ordinal order puts the 3.6.1443 caption first, then 3.7.1638, then 4.0.2416.
                // Only the first of the three begins a menu group.
                Assert.Equal(siblings.OrderBy(s => s, StringComparer.Ordinal), items.Select(i => i.Caption));
                Assert.Equal(new[] { true, false, false }, items.Select(i => i.BeginGroup));
            }
            // Sorting in 12.0 removes only the 12.0 value and leaves 14.0 pending.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(versionKey))
                Assert.Equal(new[] { "14.0" }, key.GetValueNames());

            // Siting in 14.0 removes the last value, and the now empty version key is deleted
            // while the parent engine key stays.
            Example.Site(package.Assembly.Location, Example.Start(Projects.WebSite(false), "14.0", siblings));
            Assert.Null(Registry.CurrentUser.OpenSubKey(versionKey));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(Projects.EngineKey));
        }
    }
}
