/*
 * Computes and caches two paths relative to the folder of the assembly that calls each getter: the
 * WebDAV server DLL and the sample model folder, both reached two directory levels up.
 */
using System;
using System.Reflection;
using System.IO;

namespace GalsaZa.WebDAV.Server.Wizard305200.Generator
{
    /// <summary>
    /// Configuration options of the application.
    /// </summary>
    class Config
    {

        static string pathToGalsaZaWebDavDll = null;

        /// <summary>
        /// GalsaZa.WebDAV.Server.dll file path.
        /// </summary>
        public static string PathToGalsaZaWebDavDll
        {
            get
            {
                // A null or empty cache triggers the computation, so the first call fixes the
                // value for later callers.
                if (!string.IsNullOrEmpty(pathToGalsaZaWebDavDll))
                    return pathToGalsaZaWebDavDll;

                string headerDllPath = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
                // Path.Combine keeps the .. segments, e.g. C:\A\B\bin gives
                // C:\A\B\bin\..\..\Server\bin\.Net 4.0\GalsaZa.WebDAV.Server.dll, which resolves
                // to C:\A\Server\bin\.Net 4.0\GalsaZa.WebDAV.Server.dll.
                headerDllPath = Path.Combine(headerDllPath, "..\\..\\Server\\bin\\.Net 4.0\\GalsaZa.WebDAV.Server.dll");
                pathToGalsaZaWebDavDll = headerDllPath;
                return headerDllPath;
            }
        }


        static string sampleModelPath = null;

        /// <summary>
        /// Path to sample model.
        /// </summary>
        public static string SampleModelPath
        {
            get
            {
                if (!string.IsNullOrEmpty(sampleModelPath))
                    return sampleModelPath;


                // Same lookup as the DLL path, ending at the VSWizardSampleModel folder.
                string sampleModel = Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
                sampleModel = Path.Combine(sampleModel, "..\\..\\VSWizardSampleModel");
                sampleModelPath = sampleModel;
                return sampleModel;
            }
        }
    
    }
}
