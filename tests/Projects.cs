using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using VisualStudio.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>Projects on disk for the Visual Studio stand-in, and the host's part around them.</summary>
    public static class Projects
    {
        public const string EngineKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET";
        public const string WebApplicationGuids = "{349c5851-65df-11da-9384-00065b846f21};{fae04ec0-301f-11d3-bf4b-00c04f79efbc}";

        public static readonly string Engine = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Projects).Assembly.Location),
            "..", "..", "..", "stubs", "GalsaZa.WebDAV.Server", "bin", "Debug", "GalsaZa.WebDAV.Server.dll"));

        public static readonly string SampleModel =
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Projects).Assembly.Location), "..", "..", "..", "VSWizardSampleModel"));

        /// <summary>
        /// Points each wizard version's Config at the engine stand-in and the sample model of this
        /// checkout, where an install has them two folders above the wizard assembly.
        /// </summary>
        public static void Install()
        {
            foreach (Type config in typeof(GalsaZa.WebDAV.Server.Wizard31869.Connect).Assembly.GetTypes().Where(t => t.Name == "Config"))
            {
                config.GetField("pathToGalsaZaWebDavDll", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Engine);
                config.GetField("sampleModelPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, SampleModel);
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A C# project: typeGuids null for a plain one; references as csproj lines.</summary>
        public static string CSharp(string typeGuids, params string[] references)
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "Web.config"),
                "<?xml version=\"1.0\"?><configuration><system.web><compilation targetFramework=\"4.0\" /><authentication mode=\"Forms\" /></system.web></configuration>");
            File.WriteAllText(Path.Combine(folder, "WebApp.csproj"),
                "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n<PropertyGroup>\n" +
                (typeGuids == null ? "" : "<ProjectTypeGuids>" + typeGuids + "</ProjectTypeGuids>\n") +
                "<TargetFrameworkVersion>v4.0</TargetFrameworkVersion>\n</PropertyGroup>\n<ItemGroup>\n<Reference Include=\"System\" />\n" +
                string.Concat(Array.ConvertAll(references, r => "<Reference Include=\"" + r + "\" />\n")) +
                "</ItemGroup>\n<ItemGroup>\n<Content Include=\"Web.config\" />\n</ItemGroup>\n" +
                "<ProjectExtensions><VisualStudio><FlavorProperties><WebProjectProperties><DevelopmentServerPort>8080</DevelopmentServerPort>" +
                "</WebProjectProperties></FlavorProperties></VisualStudio></ProjectExtensions>\n</Project>\n");
            return folder;
        }

        public static string WebApplication(params string[] references)
        {
            return CSharp(WebApplicationGuids, references);
        }

        /// <summary>A file-system web site named Garden; with the engine, its bin holds GalsaZa.WebDAV.Server.dll.</summary>
        public static string WebSite(bool withEngine)
        {
            string folder = Path.Combine(NewFolder(), "Garden");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), "<?xml version=\"1.0\"?><configuration><system.web /></configuration>");
            if (withEngine)
            {
                Directory.CreateDirectory(Path.Combine(folder, "bin"));
                File.WriteAllText(Path.Combine(folder, "bin", "GalsaZa.WebDAV.Server.dll"), "");
            }
            return folder;
        }

        /// <summary>Runs the action on a thread of its own, with its message boxes captured.</summary>
        public static void OnUiThread(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                Dialogs.Watch();
                try { action(); } catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("On the UI thread", error);
        }

        /// <summary>Sets (or, with null, deletes) the install folder value of a version in HKLM.</summary>
        public static void SetInstallFolder(string version, string folder)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EngineKey))
            {
                if (folder == null)
                    key.DeleteValue(version, false);
                else
                    key.SetValue(version, folder);
            }
        }
    }
}
