namespace GalsaZa.WebDav.Server.Vsix3_6_1443
{
    using System;

    /// <summary>
    /// Helper class that exposes all GUIDs used across VS Package.
    /// </summary>
    internal static class GuidList
    {
        /// <summary>
        /// Must match the Guid attribute on the package class and the package GUID in the command
        /// table.
        /// </summary>
        public const string guidVSPackage2012PkgString = "2046676a-2e8e-4151-a5ad-7be4f81e8027";

        public const string guidVSPackage2012CmdSetString = "77c247e9-a095-458f-aa7c-1583c0308a18";
        /// <summary>
        /// Same value as the command set string above; the menu command is built with this GUID, so
        /// the two must stay equal.
        /// </summary>
        public static readonly Guid guidWizardPackage2010Project = new Guid("77c247e9-a095-458f-aa7c-1583c0308a18");
        
    };



}
