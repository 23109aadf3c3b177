namespace GalsaZa.WebDav.Server.Vsix3_6_1443
{
    /// <summary>
    /// Helper class that encapsulates all CommandIDs uses across VS Package.
    /// </summary>
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// Must match the command ID for this button in the command table, or the handler never
        /// fires.
        /// </summary>
        public const uint AddGalsaZaWebDAVServerImpl = 0x0100;
    };
}
