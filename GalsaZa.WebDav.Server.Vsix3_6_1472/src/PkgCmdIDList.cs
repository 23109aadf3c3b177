/*
 * Holds the numeric command ID that Initialize pairs with the command-set GUID to register the
 * menu command.
 */
namespace GalsaZa.WebDav.Server.Vsix3_6_1472
{
	static class PkgCmdIDList
	{
		public const uint AddGalsaZaWebDAVServerImpl = 0x100;
	};
}
