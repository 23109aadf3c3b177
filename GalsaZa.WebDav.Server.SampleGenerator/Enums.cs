namespace GalsaZa.WebDav.Server.SampleGenerator
{
    /// <summary>
    /// Where the generated server keeps its data. Each member has its own storage set in the sample
    /// model (Storage\&lt;member&gt;).
    /// </summary>
    public enum StorageType
    {
        FileSystem,
        FileAndFolder,
        ActiveDirectory,
    }

    /// <summary>
    /// Where user accounts for authentication are kept.
    /// </summary>
    public enum AuthenticationStorage
    {
        None,
        SQLServer,
        FileAndFolder,
    }

    public enum AuthenticationType
    {
        Anonymous,
        Basic,
        Digest,
        Windows,
    }

    /// <summary>
    /// What hosts the generated server. ASP_NET and ListenerOnly are newer names of the two
    /// hostings before them.
    /// </summary>
    public enum HostingEnvironment
    {
        None,
        IIS,
        WebServer_IIS_or_ASPdotNetDevelopmentServer,
        ASP_NET = WebServer_IIS_or_ASPdotNetDevelopmentServer,
        Standedalone_started_from_own_exe,
        ListenerOnly = Standedalone_started_from_own_exe,
    }

    /// <summary>
    /// DeltaV auto-versioning: how a write to a checked-in item is versioned.
    /// </summary>
    public enum AutoVersionMode
    {
        None,
        CheckoutIfLocked,
        Update,
        UpdateCheckin,
        UpdateCheckinIfNotLocked,
    }
}
