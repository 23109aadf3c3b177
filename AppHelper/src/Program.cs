/*
 * Registers a wizard assembly by running regasm. Main shows a tiny borderless form that closes
 * itself, then splits its first argument at '@' into two paths for RegisterWizard. RegisterWizard
 * chooses the binary folder by probing the GAC, falls back to an older regasm, and starts it. Each
 * step and any exception is appended to a log file.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace AppHelper
{
    static class Program
    {
        static readonly string windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        static Form mainForm;

        [STAThread]
        static int Main(string[] args)
        {

            mainForm = new Form();
            mainForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // Load is raised during Show, so the handler's two-second sleep blocks here until the
            // form is closed.
            mainForm.Load += new System.EventHandler(mainForm_Load);
            mainForm.Show();

            mainForm.Size = new System.Drawing.Size(3, 3);
           
            // Exit code 1 means no argument was given. Exceptions inside RegisterWizard are logged
            // rather than thrown, so it still returns 0.
            if (args.Length < 1)
            {
                return 1;
            }

            // For example, "C:\App@C:\App\VSWizard\" gives installPath "C:\App" and binaryPath
            // "C:\App\VSWizard\".
            string[] paths = args[0].Split('@');

            RegisterWizard(paths[0], paths[1]);

            return 0;
        }

        static void mainForm_Load(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(2000);
            System.Windows.Forms.Form f = Application.OpenForms[0];
            f.Close();
        }

        public static void RegisterWizard(string installPath, string binaryPath)
        {
            try
            {


                bool textTemplating11 = DoesAssemblyExistsInGac("Microsoft.VisualStudio.TextTemplating.11.0");
                WriteFile("textTemplating11 = " + textTemplating11);
             
                // Replaces every "VSWizard\" segment, so "C:\App\VSWizard\" becomes
                // "C:\App\VSWizard11\".
                if(textTemplating11)
                    binaryPath = binaryPath.Replace("VSWizard\\", "VSWizard11\\");

                // Path to VS wizard.
                string wizardBinaryPath = Path.Combine(binaryPath, "GalsaZa.WebDAV.Server.Wizard.dll");

                string pathToRegasm = Path.Combine(windir, @"Microsoft.NET\Framework\v4.0.30319\regasm.exe" );

                if(!File.Exists(pathToRegasm))
                {
                    pathToRegasm = pathToRegasm.Replace("v4.0.30319", "v2.0.50727");
                }

                WriteFile(pathToRegasm);
                // Register wizard.

                ProcessStartInfo i = new ProcessStartInfo(pathToRegasm,
                    " /codebase \"" + wizardBinaryPath + "\"");
                i.CreateNoWindow = true;
                // The process is not awaited, so a failed registration is never logged. Only
                // exceptions from starting it are caught.
                Process.Start(i);

            }
            catch (Exception ex)
            {
                WriteFile(ex.ToString());
            }
        }

        static bool DoesAssemblyExistsInGac(string name)
        {
            var gacDirectory = Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                   @"Microsoft.NET\assembly\GAC_MSIL");
            // The name is a search pattern, so a match means a folder with exactly that name
            // exists under GAC_MSIL.
            return Directory.GetDirectories(gacDirectory, name).Any();
        }

        static void WriteFile(string s)
        {
            FileInfo info = new FileInfo(
                      Path.Combine(
                      Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                      "wizard_install_log.txt"));

            // AppendText creates the file if needed and writes at its end, so successive runs
            // accumulate.
            using (StreamWriter writer = info.AppendText())
            {
                writer.WriteLine(s);

            }
        }
    }
}
