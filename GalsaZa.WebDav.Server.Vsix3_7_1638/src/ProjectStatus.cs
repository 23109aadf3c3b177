/*
 * Results of the project check; only WebDavCanBeAdded enables the menu command.
 */
namespace GalsaZa.WebDav.Server.Vsix3_7_1638
{
  public enum ProjectStatus
  {
    WebDavAlreadyAdded = 0,
    WebDavCanBeAdded = 1,
    WrongProjectType = 2,
    WrongLanguage = 3,
  }
}
