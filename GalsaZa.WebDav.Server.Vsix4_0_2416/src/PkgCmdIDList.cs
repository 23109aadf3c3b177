// PkgCmdID.cs
// MUST match PkgCmdID.h

namespace GalsaZa.WebDav.Server.Vsix4_0_2416
{
    static class PkgCmdIDList
    {
        /// <summary>
        /// Command ID for the context-menu item; the value must equal the one declared for this
        /// command in the .vsct file.
        /// </summary>
        public const uint AddGalsaZaWebDAVServerImpl = 0x100;
    };
}
