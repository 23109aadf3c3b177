/*
 * Resolves the paths of the server DLL and the sample model two folders above the folder that
 * holds the assembly calling a getter. Each path is computed once and then cached in its field, so
 * the first caller decides it. For example, a caller at C:\Kit\Wizard\bin\W.dll gives
 * C:\Kit\Server\bin\.Net 4.0\GalsaZa.WebDAV.Server.dll and C:\Kit\VSWizardSampleModel.
 */
using System;
using System.IO;
using System.Reflection;

namespace GalsaZa.WebDAV.Server.Wizard361443.Generator
{
    internal class Config
    {
        private static string pathToGalsaZaWebDavDll = null;
        public static string PathToGalsaZaWebDavDll
        {
            get
            {
                if (!string.IsNullOrEmpty(pathToGalsaZaWebDavDll))
                    return pathToGalsaZaWebDavDll;

                // CodeBase is a URI, so Uri.LocalPath turns it into a file path before its folder
                // is taken.
                string curPath = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
                curPath = Path.Combine(TwoFoldersHigher(curPath), "Server\\bin\\.Net 4.0\\GalsaZa.WebDAV.Server.dll");
                pathToGalsaZaWebDavDll = curPath;
                return curPath;
            }
        }

        private static string sampleModelPath = null;
        public static string SampleModelPath
        {
            get
            {
                if (!string.IsNullOrEmpty(sampleModelPath))
                    return sampleModelPath;

                string curPath = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
                curPath = Path.Combine(TwoFoldersHigher(curPath), "VSWizardSampleModel");
                sampleModelPath = curPath;
                return curPath;
            }
        }

        private static string TwoFoldersHigher(string path)
        {
            return Path.GetDirectoryName(Path.GetDirectoryName(path));
        }
    }
}
