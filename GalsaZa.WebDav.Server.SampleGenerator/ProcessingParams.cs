/*
 * A plain settings object passed by reference: the wizard steps fill it, and TemplateProcessor
 * turns it into placeholder values, template folders to copy and config entries. The initializers
 * here are what a step shows before the user changes anything. Class2, MicrosoftExtensions,
 * MarkMacOsFilesHidden and PopulateWithSampleData start true, DavUrlPrefix starts as /DAV/ and
 * TargetFramework as 4.0.
 */
namespace GalsaZa.WebDav.Server.SampleGenerator
{
    /// <summary>
    /// Everything the wizard's steps and generators decide, read by TemplateProcessor.
    /// </summary>
    public class ProcessingParams
    {
        // Paths and names.
        public string ProjectName { get; set; }
        public string ProjectRootFolder { get; set; }
        public string OutputDir { get; set; }
        public string SampleModelPath { get; set; }
        public string PathToGalsaZaWebDavDll { get; set; }
        public string LogPath { get; set; }
        public string RepositoryPath { get; set; }
        public bool DontGenerateProjectFiles { get; set; }
        public bool GenerateStorage { get; set; }
        /// <summary>
        /// Sample files are copied only when this flag is true and RepositoryPath is not empty.
        /// Both conditions must hold.
        /// </summary>
        public bool PopulateWithSampleData { get; set; } = true;

        public string License { get; set; }
        public string TargetFramework { get; set; } = "4.0";
        public string VisualStudioVersion { get; set; }

        /// <summary>Visual Studio 2010 is version 10.0.</summary>
        public bool IsVisualStudio2010
        {
            // True for any version string starting with 10., such as 10.0. It is false for 11.0
            // and for null.
            get { return VisualStudioVersion != null && VisualStudioVersion.StartsWith("10."); }
        }

        // Server location and hosting.
        public string DavUrlPrefix { get; set; } = "/DAV/";
        public string DavLocation { get; set; }
        public HostingEnvironment Hosting { get; set; }
        public bool AddRoutingConfig { get; set; }

        // Storage and authentication.
        public StorageType Storage { get; set; }
        public string SqlConnectionString { get; set; }
        public AuthenticationStorage AuthStorage { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public string WebConfigAuthMode { get; set; }
        public bool DualModeAuthentication { get; set; }
        public bool ConfigureMembershipProviderIfNeeded { get; set; }

        // Standard and extended features.
        public bool Class2 { get; set; } = true;
        public bool ACL { get; set; }
        public bool CalDav { get; set; }
        public bool CardDav { get; set; }
        public bool MicrosoftExtensions { get; set; } = true;
        public bool MarkMacOsFilesHidden { get; set; } = true;
        public bool ResumableUpload { get; set; }
        public bool IEUpload { get; set; }
        public bool AddCustomGetHandler { get; set; }

        // DeltaV.
        public bool AutoPutUnderVersionControl { get; set; }
        public AutoVersionMode AutoVersionMode { get; set; }

        // Start action, applied to the project by the generators.
        public bool OpenWebDAVFolder { get; set; }
        public string StartProgram { get; set; }
        public string StartArguments { get; set; }
        public int FixedDevelopmentServerPort { get; set; } = -1;
    }
}
