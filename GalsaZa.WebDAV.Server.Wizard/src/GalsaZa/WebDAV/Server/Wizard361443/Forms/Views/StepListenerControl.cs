/*
 * A wizard step for a server hosted in its own program. The user enters a port, and SetSettings
 * checks that it is a number in range and that it can be bound on the loopback address. It then
 * writes the root prefix and a localhost address for that port into the shared ProcessingParams.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;
using GalsaZa.WebDAV.Server.Wizard4_0_2416;

namespace GalsaZa.WebDAV.Server.Wizard361443.Forms.Views
{
    /// <summary>
    /// "General" for a server that runs its own HttpListener: the port it listens on. Sets
    /// DavUrlPrefix to the root and DavLocation to http://localhost:&lt;port&gt;/.
    /// </summary>
    public class StepListenerControl : Xstep
    {
        private readonly TextBox tbPort;

        public StepListenerControl(ProcessingParams processingParams, Uri helpUrl)
            : base(helpUrl)
        {
            pParams = processingParams;
            StepControls.Caption(this, "The WebDAV server listens for requests on this port of the local computer:");
            tbPort = StepControls.Add(this, new TextBox(), "8080");
        }

        public override bool SetSettings()
        {
            int port;
            // IPEndPoint.MinPort is 0 and MaxPort is 65535, so only ports 1 to 65535 pass. Text
            // such as 80a, or the value 0, fails here.
            if (!int.TryParse(tbPort.Text.Trim(), out port) || port < IPEndPoint.MinPort + 1 || port > IPEndPoint.MaxPort)
            {
                MessageBox.Show(this, RS.OutOfPortRange, WizardForm.FormHeader);
                return false;
            }
            if (!PortIsFree(port))
            {
                MessageBox.Show(this, string.Format(RS.PortBusy, port), WizardForm.FormHeader);
                return false;
            }
            pParams.DavUrlPrefix = "/";
            pParams.DavLocation = "http://localhost:" + port + "/";
            return true;
        }

        private static bool PortIsFree(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
