/*
 * Finds a valid WebDAV server license for the wizard, first in the current user's registry and
 * otherwise through the registration form. GetLicense drives the flow. Unless running stand-alone,
 * it reads the License value under RegAppKey, falls back to sibling keys of other server versions,
 * and checks the result with LicenseValidator. When the license is missing or rejected, it shows
 * the form, checks the form's result and stores it with SaveLicenseToReg. The registry key name
 * depends on ServerVersion, which loads the server DLL once and caches its version.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;

using GalsaZa.WebDAV.Server.Impl.License;
using GalsaZa.WebDAV.Server.Wizard31869.Generator;

namespace GalsaZa.WebDAV.Server.Wizard.RegistrationWizard
{
    static class LicenseManager
    {
        /// <summary>
        /// This field must stay declared above RegAppKey. Static initializers run in text order, so
        /// this null is assigned before RegAppKey's initializer calls ServerVersion and fills the
        /// cache.
        /// </summary>
        private static string serverVersion = null;
        // 'RegAppKey' contains the server version, for ex: '23.4'
        static readonly string RegAppKey = @"SOFTWARE\GalsaZa\WebDAV Server Engine .NET (" + ServerVersion + ")";

        /// <summary>
        /// CreateSubKey opens the key or creates it empty, so on a first run the value is null and
        /// the search goes on to GetOldLicense. Any registry error is shown in a message box and
        /// becomes null, which GetLicense treats the same as having no license.
        /// </summary>
        private static string GetLicenseFromReg()
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegAppKey))
                {
                    string license = (string)regKey.GetValue("License");

                    if (license == null)
                        license = GetOldLicense();

                    return license;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Looks for a license stored by another server version. With RegAppKey
        /// "SOFTWARE\GalsaZa\WebDAV Server Engine .NET (23.4.1)", the parent key is
        /// "SOFTWARE\GalsaZa" and the prefix is "WebDAV Server Engine .NET". Every child of the
        /// parent with that prefix is tried from the end of the sorted list, and the first license
        /// that passes CheckLicense is copied under the current key.
        /// </summary>
        private static string GetOldLicense()
        {
            string oldLicense = null;
            string subKeyName = RegAppKey.Remove(RegAppKey.LastIndexOf(@"\", StringComparison.Ordinal));
            string[] subKeyNames = Registry.CurrentUser.OpenSubKey(subKeyName).GetSubKeyNames();

            if (subKeyNames.Length > 0)
            {
                string webDavAppName = RegAppKey.Substring(RegAppKey.LastIndexOf(@"\", StringComparison.Ordinal) + 1);
                webDavAppName = webDavAppName.Remove(webDavAppName.IndexOf(" ("));

                List<string> webDavKeys = new List<string>();
                foreach (string keyName in subKeyNames)
                    if (keyName.StartsWith(webDavAppName, StringComparison.OrdinalIgnoreCase))
                        webDavKeys.Add(keyName);
                // Key names are case-insensitive, and Windows lists them sorted; a registry that keeps
                // neither (Mono's) is read the same way.
                webDavKeys.Sort(StringComparer.OrdinalIgnoreCase);

                for (int i = webDavKeys.Count - 1; i >= 0; i--)
                {
                    var oldKey = Registry.CurrentUser.OpenSubKey(Path.Combine(subKeyName, webDavKeys[i]));
                    oldLicense = (string)oldKey.GetValue("License");
                    // A rejected license throws, and the catch moves on to the next key in the
                    // list.
                    try
                    {
                        LicenseValidator.CheckLicense(oldLicense);
                        SaveLicenseToReg(oldLicense);
                        break; // Break: Found old license
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

            return oldLicense;
        }

        /// <summary>
        /// standAlone skips the registry, always shows the form and puts the form in the taskbar. A
        /// stored license that fails the check is reported to the user and then replaced through
        /// the form. The method returns null when the form yields no license or its license fails
        /// the check, after showing the error text.
        /// </summary>
        public static string GetLicense(bool standAlone)
        {
            if (!standAlone)
            {
				string license = GetLicenseFromReg();
                if (license != null)
                {
                    try
                    {
                        LicenseValidator.CheckLicense(license);

                        return license;
                    }
                    catch (Exception ex)
                    {
                        UrlMessageBox.Show(null, ex.Message, RegistrationForm.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            string registeredLicense = RunRegistrationWizard(standAlone);
            if (registeredLicense == null)
                return null;

            try
            {
                LicenseValidator.CheckLicense(registeredLicense);
            }
            catch (Exception ex)
            {
                UrlMessageBox.Show(null, ex.Message, RegistrationForm.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            SaveLicenseToReg(registeredLicense);
            return registeredLicense;
        }

        private static string RunRegistrationWizard(bool standAlone)
        {
            RegistrationForm regForm = new RegistrationForm();
            regForm.ShowInTaskbar = standAlone;
            // ShowDialog blocks until the form closes, so License is read only after the user has
            // finished with it.
            regForm.ShowDialog();
            return regForm.License;
        }

        private static void SaveLicenseToReg(string license)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegAppKey))
                {
                    regKey.SetValue("License", license);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the version of GalsaZa.WebDAV.Server.dll without the trailing '.0'.
        /// </summary>
        public static string ServerVersion
        {
            get
            {
                if (serverVersion == null)
                {
                    serverVersion = System.Reflection.Assembly.LoadFrom(Config.PathToGalsaZaWebDavDll).GetName().Version.ToString().TrimEnd('0').TrimEnd('.');
                }

                return serverVersion;
            }
        }
    }
}
