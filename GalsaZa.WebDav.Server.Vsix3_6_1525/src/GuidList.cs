/*
 * Holds the GUIDs that register the package and identify its menu command.
 */
using System;

namespace GalsaZa.WebDav.Server.Vsix3_6_1525
{
    internal static class GuidList
    {
        public const string guidVSPackage2012PkgString = "b6f8487c-a59e-4f1a-a94b-510c79295767";
        public const string guidVSPackage2012CmdSetString = "f8009267-1b82-4c66-bbfe-ff4e439265b0";

        /// <summary>
        /// Parsed form of the command-set GUID, used for the menu CommandID.
        /// </summary>
        public static readonly Guid guidWizardPackage2010Project = new Guid("f8009267-1b82-4c66-bbfe-ff4e439265b0");
    };
}
