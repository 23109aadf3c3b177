/*
 * Lists the results of checking whether a project can take the WebDAV server implementation.
 */
namespace GalsaZa.WebDav.Server.Vsix4_0_2416
{
    public enum ProjectStatus
    {
        WebDavAlreadyAdded = 0,
        WebDavCanBeAdded = 1,
        WrongProjectType = 2,
        WrongLanguage = 3,
    }
}
