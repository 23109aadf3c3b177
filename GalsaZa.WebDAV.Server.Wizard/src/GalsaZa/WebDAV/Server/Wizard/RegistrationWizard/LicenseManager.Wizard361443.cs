/*
 * Finds a valid license for the WebDAV server and keeps it in the current user's registry, under a
 * key named after the server DLL's version. GetLicense tries the stored value first, which falls
 * back to keys of older versions, and then shows the registration form.
 * LicenseValidator.CheckLicense reports an invalid license by throwing, so each candidate is
 * checked inside try/catch. A license that passes after coming from an older key or from the form
 * is written to the current key. RegAppKey's initializer reads ServerVersion, so the server DLL is
 * loaded when the type is initialized.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using GalsaZa.WebDAV.Server.Wizard361443.Generator;
using System.Reflection;

namespace GalsaZa.WebDAV.Server.Wizard.RegistrationWizard
{
    internal static class LicenseManager
    {
        private static string serverVersion = null;

        public static string ServerVersion
        {
            get
            {
                if (serverVersion == null)
                {
                    serverVersion = Assembly.LoadFrom(Config.PathToGalsaZaWebDavDll).GetName().Version.ToString().TrimEnd('0').TrimEnd('.');
                }
                return serverVersion;
            }
        }

        private static string GetLicenseFromReg()
        {
            try
            {
                string reg;
                // CreateSubKey opens the key or creates it, so the block always gets a key, and a
                // missing value reads as null. Creating it here also makes sure the parent key
                // exists for GetOldLicense.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegAppKey))
                {
                    reg = (string)key.GetValue("License");
                }

                //Во v5.1 и выше лицензия хранится в др. месте.
                if (reg == null)
                    reg = GetOldLicense();

                return reg;
            }
            catch (Exception ex)
            {
                // Any registry or cast error is shown and null is returned, which GetLicense
                // treats as no stored license.
                MessageBox.Show(ex.ToString());
            }
            return null;
        }

        private static string GetOldLicense()
        {
            string license = null;

            //Read license from older versions, if any.
            string path = RegAppKey.Remove(RegAppKey.LastIndexOf("\\", StringComparison.Ordinal));
            // path is RegAppKey without its last segment, for example SOFTWARE\GalsaZa.
            string[] versions = Registry.CurrentUser.OpenSubKey(path).GetSubKeyNames();
            if (versions.Length > 0)
            {
                string vHigh = RegAppKey.Substring(RegAppKey.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                // "WebDAV Server Engine .NET (5.1.0)" gives "WebDAV Server Engine .NET", so every
                // versioned sibling key matches StartsWith, including the current one.
                vHigh = vHigh.Remove(vHigh.IndexOf(" ("));
                List<string> allVers = new List<string>();
                foreach (string s in versions)
                    if (s.StartsWith(vHigh))
                        allVers.Add(s);

                // The loop walks the matches from the end of the list. The first license that
                // passes is copied to the current key and ends the loop. If none passes, license
                // keeps the value read last, from allVers[0], and GetLicense's own check reports
                // it.
                for (int i = allVers.Count - 1; i >= 0; i--)
                {
                    RegistryKey k = Registry.CurrentUser.OpenSubKey(Path.Combine(path, allVers[i]));
                    license = (string)k.GetValue("License");
                    try
                    {
                        GalsaZa.WebDAV.Server.Impl.License.LicenseValidator.CheckLicense(license);
                        SaveLicenseToReg(license);
                    }
                    catch
                    {
                        continue;
                    }
                    break;
                }
            }
            return license;
        }

        private static readonly string RegAppKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (" + ServerVersion + ")";

        /// <summary>
        /// With standAlone set, the stored license is skipped and the form shows in the taskbar. A
        /// stored license that fails validation is reported and the form is shown anyway. A license
        /// from the form is validated before it is saved, and null is returned on cancel or
        /// failure.
        /// </summary>
        public static string GetLicense(bool standAlone)
        {
            string license;

            if (!standAlone)
            {
                license = GetLicenseFromReg();
                if (license != null)
                    try
                    {
                        GalsaZa.WebDAV.Server.Impl.License.LicenseValidator.CheckLicense(license);
                        return license;
                    }
                    catch (Exception ex)
                    {
                        UrlMessageBox.Show(null, ex.Message, RegistrationForm.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }

            //User abort registration
            license = RunRegistrationWizard(standAlone);
            if (license == null)
                return null;

            try
            {
                GalsaZa.WebDAV.Server.Impl.License.LicenseValidator.CheckLicense(license);
            }
            catch (Exception ex)
            {
                UrlMessageBox.Show(null, ex.Message, RegistrationForm.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            SaveLicenseToReg(license);
            return license;
        }

        private static string RunRegistrationWizard(bool standAlone)
        {
            RegistrationForm form = new RegistrationForm();
            form.ShowInTaskbar = standAlone;
            // ShowDialog blocks until the form closes, and License is read afterwards.
            form.ShowDialog();
            return form.License;
        }

        private static void SaveLicenseToReg(string license)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegAppKey))
                {
                    key.SetValue("License", license);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
