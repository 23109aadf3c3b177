/*
 * Wizard step that chooses what Visual Studio does when debugging starts. Each time it is shown,
 * it reads the EnvDTE project's web server properties to decide whether to offer a fixed-port box.
 * It also turns pParams.DavLocation into a Windows network place path, which is handed to
 * WScript.exe. SetSettings clears the start-related fields and fills only those that belong to the
 * chosen radio button. startProgram and startArguments are set only after VisibleChanged has run
 * with a DavLocation that parses as an absolute URI.
 */
using System;
using GalsaZa.WebDav.Server.SampleGenerator;
using System.IO;
using System.Collections.Generic;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{

    public partial class StartAction : Xstep
    {
        public StartAction(ProcessingParams processingParams, EnvDTE.Project project, Uri helpUrl)
            : base(helpUrl)
        {
            this.pParams = processingParams;
            this.project = project;

            InitializeComponent();
            // Enabled only while rbNetworkPlace is checked, through rbNetworkPlace_CheckedChanged.
            panelSetStartAction.Enabled = false;
        }

        private void StartAction_VisibleChanged(object sender, EventArgs e)
        {
            // Runs on every show, so the project properties and pParams are read again each time.
            if (!this.Visible)
                return;

            if (project == null)
                return;

            // Hidden by default. It is shown, prefilled with the current port, only when the
            // development server assigns ports dynamically.
            panelPort.Visible = false;
            List<Guid> guids = project.GetProjectTypeGuids();
            if (guids.Contains(EnvDTEProjectType.WebSite))
            {
                
                // Only file-system web sites using the built-in server reach the port check; other
                // site types leave the panel hidden.
                if (((int)project.Properties.Item("WebSiteType").Value) != (int)VsWebSite.webSiteType.webSiteTypeFileSystem)
                {
                    //Can't be configured from .WSF.
                }
                else if ((bool)project.Properties.Item("EnableVsWebServer").Value)
                {
                    if ((bool)project.Properties.Item("EnableVsWebServerDynamicPort").Value)
                    {
                        panelPort.Visible = true;
                        tbPort.Text = (project.Properties.Item("VsWebServerPort").Value).ToString();
                    }
                }
                else
                {
                    //Can't be configured from .WSF.
                }
            }
            else if (guids.Contains(EnvDTEProjectType.WebApplication))
            {
                if ((bool)project.Properties.Item("WebApplication.UseIIS").Value == true)
                {
                    //Can't be configured from .WSF.
                }
                else if(!string.IsNullOrEmpty((string)project.Properties.Item("WebApplication.DevelopmentServerCommandLine").Value))
                {
                    if ((bool)project.Properties.Item("WebApplication.AutoAssignPort").Value)
                    {
                        panelPort.Visible = true;
                        tbPort.Text = (project.Properties.Item("WebApplication.DevelopmentServerPort").Value).ToString();
                    }
                }
                else
                {
                    //Can't be configured from .WSF. 
                }
            }

            Uri url = null;
            // For example, a DavUrlPrefix of "/dav/" is displayed as "dav/".
            this.lbStartActionUrl.Text = pParams.DavUrlPrefix.TrimStart('/');

            //Try to parse url
            if (!Uri.TryCreate(pParams.DavLocation, UriKind.Absolute, out url))
            {
                // Without an absolute URL no network place can be built, so the option is disabled
                // and the start fields stay unset.
                this.rbNetworkPlace.Checked = false;
                this.rbNetworkPlace.Enabled = false;
                this.panelSetStartAction.Visible = false;
                return;
            }

            this.rbNetworkPlace.Enabled = true;
            this.panelSetStartAction.Visible = true;

            //Transform url to Network Place.
            this.startArguments = @"""\\" + url.Host;

            if (url.Scheme.ToLower() == "https") //Must be set as tag not as port number.
                this.startArguments += "@SSL";
            this.startArguments += "@" + url.Port;

            this.startArguments += (@"\DavWWWRoot\" + url.PathAndQuery.TrimStart('/').Replace('/', '\\')).TrimEnd('\\') + "\\\"";

            this.lbStartActionNetworkPlace.Text = startArguments;

            // The script host comes from the system directory; SetSettings puts the .wsf path in
            // front of the arguments.
            this.startProgram = Environment.SystemDirectory + @"\WScript.exe";

        }

        private void rbNetworkPlace_CheckedChanged(object sender, EventArgs e)
        {
            panelSetStartAction.Enabled = ((System.Windows.Forms.RadioButton)sender).Checked;
        }


        public override bool SetSettings()
        {
            // These are reset first so that only the chosen option's fields survive; with
            // rbCurrent checked, all of them stay reset.
            pParams.OpenWebDAVFolder = false;
            pParams.StartProgram = null;
            pParams.StartArguments = null;
            pParams.FixedDevelopmentServerPort = -1;

            if (rbUrl.Checked)
            {
                pParams.OpenWebDAVFolder = true;
            }
            else if (rbNetworkPlace.Checked)
            {
                pParams.StartProgram = this.startProgram;
                // Example: an OutputDir of C:\out gives "C:\out\OpenWebDAVFolder.wsf" in quotes,
                // followed by the quoted network place path.
                pParams.StartArguments = "\"" + System.IO.Path.Combine(pParams.OutputDir, "OpenWebDAVFolder.wsf") + "\" " + this.startArguments;
                int port = -1;
                // A port box that is shown but holds no number keeps the user on this step.
                if (panelPort.Visible && !int.TryParse(tbPort.Text, out port))
                {
                    System.Windows.Forms.MessageBox.Show(this, GalsaZa.WebDAV.Server.Wizard4_0_2416.RS.OutOfPortRange, WizardForm.FormHeader);
                    return false;
                }
                // FixedDevelopmentServerPort is -1 when the port box is hidden, because port is
                // never parsed in that case.
                pParams.FixedDevelopmentServerPort = port;
            }

            return true;
        }

    }
}
