using System;
using System.IO;
using System.Windows.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard4_0_2416;

namespace GalsaZa.WebDAV.Server.Wizard31869.StepControl
{
    /// <summary>
    /// "WebDAV Server Folder": the folder of the web project at which the WebDAV server answers.
    /// Sets DavUrlPrefix ("/DAV/") and DavLocation, the absolute URL of that folder when the
    /// project's server address is known.
    /// </summary>
    public class StepAspNetControl : Xstep
    {
        private readonly EnvDTE.Project project;
        private readonly TextBox tbFolder;
        private readonly Label lblUrl;

        public StepAspNetControl(ProcessingParams processingParams, EnvDTE.Project project, Uri helpUrl)
            : base(helpUrl)
        {
            pParams = processingParams;
            this.project = project;
            StepControls.Caption(this, "WebDAV server will process requests to the following folder of your web project:");
            tbFolder = StepControls.Add(this, new TextBox(), pParams.DavUrlPrefix.Trim('/'));
            lblUrl = StepControls.Add(this, new Label { AutoSize = false, Height = 36 }, "");
            tbFolder.TextChanged += delegate { lblUrl.Text = FolderUrl(tbFolder.Text.Trim('/')); };
        }

        public override void Entering()
        {
            lblUrl.Text = FolderUrl(tbFolder.Text.Trim('/'));
        }

        public override bool SetSettings()
        {
            string folder = tbFolder.Text.Trim().Trim('/');
            if (folder.Length == 0)
            {
                MessageBox.Show(this, RS.SpecifyFolder, WizardForm.FormHeader);
                return false;
            }
            if (folder.Split('/').Length > 1 || folder.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(this, RS.ErrorPathInvalidChars, WizardForm.FormHeader);
                return false;
            }
            string location = FolderUrl(folder);
            if (location != null && !Uri.IsWellFormedUriString(location, UriKind.Absolute))
            {
                MessageBox.Show(this, string.Format(RS.InvalidServerUrl, location), WizardForm.FormHeader);
                return false;
            }
            pParams.DavUrlPrefix = "/" + folder + "/";
            pParams.DavLocation = location;
            return true;
        }

        /// <summary>
        /// The folder's URL on the project's server: IIS's URL, or the development server's port
        /// on localhost. Null while the port is not known yet (0, a dynamic port before the first run).
        /// </summary>
        private string FolderUrl(string folder)
        {
            if (project == null)
                return null;
            string root;
            if (project.GetProjectTypeGuids().Contains(EnvDTEProjectType.WebSite))
                root = "http://localhost:" + project.Properties.Item("VsWebServerPort").Value + "/";
            else if ((bool)project.Properties.Item("WebApplication.UseIIS").Value)
                root = project.Properties.Item("WebApplication.IISUrl").Value + "/";
            else
                root = "http://localhost:" + project.Properties.Item("WebApplication.DevelopmentServerPort").Value + "/";
            return root.Contains("localhost:0/") ? null : root.TrimEnd('/') + "/" + folder + "/";
        }
    }
}
