// Guids.cs
// MUST match guids.h
using System;

namespace GalsaZa.WebDav.Server.Vsix4_0_2416
{
    static class GuidList
    {
        /// <summary>
        /// A const so the package class can use it in its Guid attribute.
        /// </summary>
        public const string guidVSPackage2012PkgString = "b86834db-34a7-461e-8740-847977c7f0d7";
        public const string guidVSPackage2012CmdSetString = "5638e673-0eb5-4431-947c-8c417da3d6cb";
        /// <summary>
        /// Parsed from the command-set string and paired with command 0x100 to identify the menu
        /// command.
        /// </summary>
        public static readonly Guid guidWizardPackage2010Project = new Guid(guidVSPackage2012CmdSetString);
    };
}
