using GalsaZa.WebDAV.Server.Wizard.RegistrationWizard;

namespace GalsaZa.WebDAV.Server.Wizard3_7_1780
{
	/// <summary>
	/// Entry points of the wizard for programs outside Visual Studio.
	/// </summary>
	public static class WebDavWizard
	{
		/// <summary>
		/// The standalone registration, as SetGalsaZaWebDAVServerLicense.exe runs it: the registration
		/// screen in the taskbar; a licence that passes the check is saved.
		/// </summary>
		public static void RegistrationRun()
		{
			LicenseManager.GetLicense(true);
		}
	}
}
