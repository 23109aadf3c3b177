/*
 * Holds the package GUID string and the command-set GUID string, parsed once into a Guid for
 * building menu command IDs.
 */
using System;

namespace GalsaZa.WebDav.Server.Vsix3_7_1638
{
  internal static class GuidList
  {
    public const string guidVSPackage2012PkgString = "84fd2f6e-eb97-4d51-bd62-4ba2ca58da58";
    public const string guidVSPackage2012CmdSetString = "445ef5c0-8225-47b6-9c3e-dafb4e234617";

    public static readonly Guid guidWizardPackage2010Project = new Guid(guidVSPackage2012CmdSetString);
  }
}
