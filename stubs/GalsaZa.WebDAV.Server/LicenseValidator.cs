// Stand-in for the WebDAV server engine, GalsaZa.WebDAV.Server.dll, another product that cannot be
// had here. The wizard reads its version and adds it to projects as a reference; its licence
// validator refuses every licence, so the licence check stays in force.
using System;

namespace GalsaZa.WebDAV.Server.Impl.License
{
    public static class LicenseValidator
    {
        /// <summary>Throws for every licence: this stand-in validates none.</summary>
        public static void CheckLicense(string license)
        {
            throw new InvalidOperationException("The license cannot be validated: this engine is a stand-in that accepts no license.");
        }
    }
}
