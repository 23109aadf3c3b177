// Stand-in for the .NET Framework's regasm.exe, which Windows has and Mono lacks. It registers the
// COM-visible classes of an assembly as regasm does, in Mono's registry: HKCR\<ProgId>\CLSID, and
// HKCR\CLSID\{clsid} with its ProgId and InprocServer32 (class, assembly and, with /codebase, the
// code base).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Regasm
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Options are /words; an absolute path here starts with "/" too, but goes on past a separator.
            string file = args.LastOrDefault(a => !a.StartsWith("/") || a.IndexOfAny(new[] { '/', '\\' }, 1) > 0);
            if (file == null)
            {
                Console.Error.WriteLine("usage: regasm [/codebase] <assembly>");
                return 1;
            }
            if (!File.Exists(file))
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : Unable to locate input assembly '" + file + "' or one of its dependencies.");
                return 100;
            }
            bool codebase = args.Contains("/codebase", StringComparer.OrdinalIgnoreCase);
            // As on Windows, the assembly's dependencies are found beside it; Mono's loader would take
            // the folder of ".../VSWizard11\x.dll" to end at the last "/".
            string folder = Path.GetDirectoryName(file.Replace('\\', '/'));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string dependency = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(dependency) ? Assembly.LoadFrom(dependency) : null;
            };
            Assembly assembly = Assembly.LoadFrom(file);
            foreach (Type type in assembly.GetExportedTypes().Where(IsComClass))
            {
                string progId = Marshal.GenerateProgIdForType(type);
                string clsid = ClassId(type).ToString("B").ToUpperInvariant();
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + @"\CLSID"))
                    key.SetValue("", clsid);
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\ProgId"))
                    key.SetValue("", progId);
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
                {
                    key.SetValue("", "mscoree.dll");
                    key.SetValue("Class", type.FullName);
                    key.SetValue("Assembly", assembly.FullName);
                    key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                    if (codebase)
                        key.SetValue("CodeBase", assembly.CodeBase);
                }
                Console.WriteLine("Registered " + progId + " " + clsid);
            }
            Console.WriteLine("Types registered successfully");
            return 0;
        }

        /// <summary>The class's Guid attribute, else a GUID made from its assembly's and its own names.</summary>
        private static Guid ClassId(Type type)
        {
            GuidAttribute guid = type.GetCustomAttribute<GuidAttribute>();
            if (guid != null)
                return new Guid(guid.Value);
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(type.Assembly.GetName().Name + "\0" + type.FullName)));
        }

        /// <summary>A public, creatable class that COM can see: ComVisible on neither it nor its assembly says false.</summary>
        private static bool IsComClass(Type type)
        {
            ComVisibleAttribute visible = type.GetCustomAttribute<ComVisibleAttribute>() ?? type.Assembly.GetCustomAttribute<ComVisibleAttribute>();
            return type.IsClass && !type.IsAbstract && !type.IsImport && !type.IsGenericTypeDefinition && type.GetConstructor(Type.EmptyTypes) != null
                && (visible == null || visible.Value);
        }
    }
}
