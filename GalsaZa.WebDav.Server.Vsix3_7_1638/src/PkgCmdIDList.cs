/*
 * Numeric ID that, with the command-set GUID, identifies the menu command.
 */
namespace GalsaZa.WebDav.Server.Vsix3_7_1638 
{
  static class PkgCmdIDList 
  {
    public const uint AddGalsaZaWebDAVServerImpl = 0x0100;
  }
}
