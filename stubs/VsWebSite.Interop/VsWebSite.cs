// Stand-in for VsWebSite.Interop (no registry serves it): the web site members the wizard calls.
namespace VsWebSite
{
    public interface VSWebSite
    {
        AssemblyReferences References { get; }

        void Refresh();
    }

    public interface AssemblyReferences
    {
        AssemblyReference AddFromFile(string bstrPath);
        AssemblyReference AddFromGAC(string bstrAssemblyName);
    }

    public interface AssemblyReference
    {
        string Name { get; }
    }

    public enum webSiteType
    {
        webSiteTypeFileSystem = 0,
        webSiteTypeLocalIIS = 1,
        webSiteTypeRemoteIIS = 2,
        webSiteTypeFTP = 3,
    }
}
