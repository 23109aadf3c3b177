/*
 * Lets the user pick one of four authentication types and writes the choice to the shared
 * ProcessingParams in SetSettings. Entering reads the web.config authentication mode and the ACL
 * flag from those parameters. It also checks whether the project's web.config lists a membership
 * provider. From these it enables or disables the radio buttons, shows or hides the explanatory
 * labels, moves the panel, and then makes sure an enabled button is checked. The radio button
 * captions are taken out of the controls at construction and redrawn by a Paint handler, with the
 * first word in bold and the rest word-wrapped. Choosing Digest can rewrite membership provider
 * attributes in web.config after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using GalsaZa.WebDav.Server.SampleGenerator;
using System.Linq;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    /// <summary>
    /// Step 4
    /// </summary>
    public partial class Step4Control : Xstep
    {
        /// <summary>
        /// Designer captions keyed by control Name; DrawFirstBold reads them back, so every button
        /// wired to a Paint handler needs an entry here.
        /// </summary>
        private Dictionary<string, string> rbTexts = new Dictionary<string, string>(4);

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="processingParams">Processing parameters.</param>
        /// <param name="helpUrl">URL of context-sensitive help.</param>
        public Step4Control(ProcessingParams processingParams, Uri helpUrl) : base(helpUrl)
        {
            InitializeComponent();
            pParams = processingParams;

            // Captions must be captured before they are blanked below; Add throws if two buttons
            // ever share a Name.
            rbTexts.Add(rbAnonymous.Name, rbAnonymous.Text);
            rbTexts.Add(rbBasic.Name, rbBasic.Text);
            rbTexts.Add(rbDigest.Name, rbDigest.Text);
            rbTexts.Add(rbWindows.Name, rbWindows.Text);

            // With empty Text the standard rendering draws only the radio glyph, and the Paint
            // handlers draw the caption.
            rbAnonymous.Text = string.Empty;
            rbWindows.Text = string.Empty;
            rbBasic.Text = string.Empty;
            rbDigest.Text = string.Empty;

            rbAnonymous.Paint += new PaintEventHandler(rbAnonymous_Paint);
            rbBasic.Paint += new PaintEventHandler(rbBasic_Paint);
            rbDigest.Paint += new PaintEventHandler(rbDigest_Paint);
            rbWindows.Paint += new PaintEventHandler(rbWindows_Paint);

            // Default selection; Entering may move it to another button when Anonymous is
            // disabled.
            rbAnonymous.Checked = true;
        }

        /// <summary>
        /// Sets the current settings
        /// </summary>
        /// <returns>False if validation fails</returns>
        public override bool SetSettings()
        {

            // The buttons share one panel, so at most one is checked; the else branch is reached
            // only when Entering left none enabled and checked.
            if (rbBasic.Checked)
            {
                pParams.AuthenticationType = AuthenticationType.Basic;
            }
            else if (rbAnonymous.Checked)
            {
                pParams.AuthenticationType = AuthenticationType.Anonymous;
            }
            else if (rbDigest.Checked)
            {
                pParams.AuthenticationType = AuthenticationType.Digest;
                // Runs only for Digest. It may show a dialog and save web.config, but SetSettings
                // returns true whatever the user chooses there.
                fixMembershipProviderParameters();
            }
            else if (rbWindows.Checked)
            {
                pParams.AuthenticationType = AuthenticationType.Windows;
            }
            else
            {
                MessageBox.Show("Please choose an authentication type.");
                return false;
            }

            return true;
        }

        public override void Entering()
        {
            // Case-insensitive match, so "forms" also selects this branch.
            if (string.Equals(pParams.WebConfigAuthMode, "Forms", StringComparison.InvariantCultureIgnoreCase))
            {
                // web.config is read from disk again on every Entering, so edits made outside the
                // wizard are picked up.
                bool hasCorrectMp = hasCorrectMembershipProvider();

                // Enable only those RadioButtons that can be accessed by ASP.NET forms.
                rbAnonymous.Enabled = !pParams.ACL;
                // Basic needs a provider; Digest needs a provider and no ACL; Windows is never
                // offered in this mode.
                rbBasic.Enabled = hasCorrectMp;
                rbDigest.Enabled = hasCorrectMp && !pParams.ACL;
                rbWindows.Enabled = false;

                lblAspNetForms.Visible = lblNoteAspNetForms.Visible = true;
                lblAspNetWindows.Visible = false;
                // The missing-provider note is moved directly under the forms note so the two do
                // not overlap.
                lblNoteAspNetWindows1.Visible = !hasCorrectMp;
                if (lblNoteAspNetWindows1.Visible)
                {
                    lblNoteAspNetWindows1.Top = lblNoteAspNetForms.Bottom;
                }
                panelWithRbs.Location = new System.Drawing.Point(10, 106);
            }
            else if (string.Equals(pParams.WebConfigAuthMode, "Windows", StringComparison.InvariantCultureIgnoreCase))
            {
                // Enable only those RadioButtons that can be accessed by Windows authentication.
                rbAnonymous.Enabled = rbDigest.Enabled =
                    rbBasic.Enabled = false;
                // Windows is the only usable option here, so it is forced on.
                rbWindows.Enabled = true;
                rbWindows.Checked = true;

                lblAspNetForms.Visible = lblNoteAspNetForms.Visible = false;
                lblAspNetWindows.Visible = lblNoteAspNetWindows1.Visible = true;
                panelWithRbs.Location = new System.Drawing.Point(10, 106);
            }
            else
            {
                // Also reached when WebConfigAuthMode is null or any other value;
                // rbWindows.Enabled is not touched here and keeps its current state.
                bool hasCorrectMp = hasCorrectMembershipProvider();
                // Enable RadioButtons depending on the membership provider and ACL settings.
                rbAnonymous.Enabled = !pParams.ACL;
                rbBasic.Enabled = rbDigest.Enabled = hasCorrectMp && !pParams.ACL;
                lblAspNetForms.Visible = lblNoteAspNetForms.Visible = lblAspNetWindows.Visible = false;
                // The forms labels are hidden, so the panel moves up to y 22 instead of 106.
                panelWithRbs.Location = new System.Drawing.Point(10, 22);

                lblNoteAspNetWindows1.Visible = !hasCorrectMp;
                if (lblNoteAspNetWindows1.Visible)
                {
                    // Placed after the panel moves, so Bottom reflects the new location.
                    lblNoteAspNetWindows1.Top = panelWithRbs.Bottom;
                }
            }

            // Array order sets the fallback preference used below.
            var rbs = new RadioButton[] { rbAnonymous, rbBasic, rbDigest, rbWindows };

            // Select an RadioButton that is enabled.
            var checkedRb = rbs.Where(rb => rb.Checked).FirstOrDefault();

            // When nothing is checked, Anonymous is checked even if disabled; the next block
            // corrects that case.
            if (checkedRb == null)
            {
                checkedRb = rbAnonymous;
                rbAnonymous.Checked = true;
            }

            // A disabled selection is replaced by the first enabled button in array order.
            // Example: Forms mode with ACL on and no provider leaves every button disabled, so
            // nothing stays checked and SetSettings will ask the user to choose.
            if (checkedRb != null && !checkedRb.Enabled)
            {
                checkedRb.Checked = false;
                var rb = rbs.Where(x => x.Enabled).FirstOrDefault();
                if (rb != null)
                {
                    rb.Checked = true;
                }
            }
        }


        /// <summary>
        /// Draws the stored caption over the control: the first word in bold at x 18, then the rest
        /// wrapped to the control width using GDI+ measurements.
        /// </summary>
        private void DrawFirstBold(Graphics g, Control control)
        {
            Font font = control.Font;
            Font fontBold = new Font(font, FontStyle.Bold);
            // Disabled buttons get the gray system text brush, so their caption looks disabled.
            Brush brush = control.Enabled ? SystemBrushes.FromSystemColor(control.ForeColor) : SystemBrushes.GrayText;
            float height = 2;  // Initial Y offset.
            

            // Draw first word in bold.
            string text = rbTexts[control.Name];
            // The caption must contain a space; IndexOf returns -1 otherwise and Substring throws.
            string firstWord = text.Substring(0, text.IndexOf(' '));
            // The remaining text keeps its leading space, so the first entry in spaces is 0.
            text = text.Substring(text.IndexOf(' '));   // Remove first word from text.
            // The trailing space ensures the last word also ends at a recorded space.
            text += " ";    // Add to end, so that loop below could draw last word.
            g.DrawString(firstWord, fontBold, brush, 18, height);
            float width = g.MeasureString(firstWord, fontBold).Width + 3;  // 18 is X, 3 - free space between words.
            fontBold.Dispose();

            // Find white spaces in string.
            List<int> spaces = new List<int>();
            // Word boundaries, as indexes into text, used as the possible line-break points.
            for (int i = 0; i < text.Length; i++)
                if (text[i] == ' ') spaces.Add( i);

            

            // Start position is index of the start substring to draw.
            int iSubstrStart = 0;
            // iSubstrEnd indexes spaces, not text; a line ends at text position
            // spaces[iSubstrEnd].
            int iSubstrEnd = 0;
            do
            {
                float s;
                // Extends the line one word at a time until the measured width plus the x offset
                // would pass the control width, then backs off one word.
                for (int i = iSubstrEnd; i < spaces.Count; i++)
                {
                    // s is a width of substring.
                    s = g.MeasureString(text.Substring(iSubstrStart, spaces[i] - iSubstrStart), font).Width;
                    if (width + 18 + s > control.Width)
                    {
                        // Substring is longer than control width, draw previous substring and move to new line.
                        iSubstrEnd = i - 1;
                        break;
                    }
                    iSubstrEnd = i;
                }

                // Draw substring and move to new line.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                // The text after the space at iSubstrStart, up to and including the chosen end
                // space. Example: text " Foo bar " has spaces [0,4,8]; if all of it fits,
                // iSubstrEnd is 2 and Substring(1, 8) gives "Foo bar ".
                g.DrawString(text.Substring(iSubstrStart + 1, spaces[iSubstrEnd] - iSubstrStart), font, brush, width + 18, height);
                // Only the first line is shifted right past the bold word; later lines start at x
                // 18.
                width = 0;
                iSubstrStart = spaces[iSubstrEnd];
                // The loop ends once the line that ends at the last space has been drawn.
                height += font.GetHeight();

            } while (iSubstrEnd < spaces.Count - 1);
        }


        /// <summary>
        /// Each button's handler draws its own stored caption over the base rendering.
        /// </summary>
        private void rbAnonymous_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, rbAnonymous);
        }
        private void rbWindows_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, rbWindows);
        }
        private void rbDigest_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, rbDigest);
        }
        private void rbBasic_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, rbBasic);
        }

        /// <summary>
        /// Check for membership provider that could be used with forms authentication mode.
        /// </summary>
        private bool hasCorrectMembershipProvider()
        {
            // Returns false only when web.config exists, loads, and has no
            // membership/providers/add element; a missing file or a load failure counts as true.
            string webConfigPath = Path.Combine(this.pParams.ProjectRootFolder, "web.config");
            if (File.Exists(webConfigPath))
            {
                try
                {
                    // Load the XML file.
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the document does not fetch external DTDs or entities
                    // while loading.
                    doc.XmlResolver = null;
                    doc.Load(webConfigPath);

                    // Determine the existence of add child element of providers element of membership element.
                    string xpath = "//membership/providers/add";
                    // The // prefix matches such an element at any depth, and one is enough.
                    XmlElement membershipNode = (XmlElement)doc.SelectSingleNode(xpath);
                    if (membershipNode != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // After the message, control falls through to return true.
                    MessageBox.Show("Could not check if compatible membership provider is configured: " + ex.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Digest authentication requires MembershipProvider to be able to retrieve password, i.e. ActiveDirectoryMembershipProvider can not be used with Digest.
        /// </summary>
        private void fixMembershipProviderParameters()
        {
            // Loads web.config and, if any provider would block Digest, asks the user whether to
            // rewrite the provider attributes.
            string webConfigPath = Path.Combine(this.pParams.ProjectRootFolder, "web.config");
            if (File.Exists(webConfigPath))
            {
                try
                {
                    // Load the XML file.
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(webConfigPath);

                    // Get all the membership providers.
                    string xpath = "//membership/providers/add";
                    bool hasPossibleErrors = false;
                    foreach (XmlElement membershipNode in doc.SelectNodes(xpath))
                    {
                        // Comparisons are exact and case-sensitive, and a missing attribute reads
                        // as empty; so passwordFormat="Hashed" or an absent
                        // enablePasswordRetrieval flags the file.
                        if (membershipNode.GetAttribute("enablePasswordRetrieval") != "true"
                            || membershipNode.GetAttribute("requiresQuestionAndAnswer") != "false"
                            || (membershipNode.GetAttribute("passwordFormat") != "Clear" && membershipNode.GetAttribute("passwordFormat") != "Encrypted"))
                        {
                            hasPossibleErrors = true;
                            break;
                        }
                    }

                    string message = "Digest authentication requires ASP.NET membership provider to be " +
                        "able to retrieve password. You can store password as clear text or as encrypted, but not as hash. In your web.config " +
                        "file enablePasswordRetrieval=\"true\", passwordFormat=\"Clear\" and requiresQuestionAndAnswer=\"false\" " +
                        "will be set. " +
                        "Make sure your ASP.NET membership provider supports password retrieval (Only SqlMembershipProvider currently supports " +
                        "password retrieval)." +
                        "\n\nSelect 'OK' to modify membership provider options in web.config. Select 'Cancel' if you wish to do this manually.";

                    // Fix the provider values.
                    if (hasPossibleErrors && MessageBox.Show(message, "Confirm", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // Every provider is rewritten, not only the failing ones. An Encrypted
                        // format that passed the check stays.
                        foreach (XmlElement membershipNode in doc.SelectNodes(xpath))
                        {
                            membershipNode.SetAttribute("enablePasswordRetrieval", "true");
                            membershipNode.SetAttribute("requiresQuestionAndAnswer", "false");
                            if (membershipNode.GetAttribute("passwordFormat") != "Encrypted")
                                membershipNode.SetAttribute("passwordFormat", "Clear");
                        }
                        // The file is saved only after the user confirms, and the whole loaded
                        // document overwrites web.config.
                        doc.Save(webConfigPath);
                    }
                }
                catch (Exception ex)
                {
                    // The same text covers failures while loading, selecting or saving.
                    MessageBox.Show("Could not check if compatible membership provider is configured: " + ex.Message);
                }

            }
        }

        private void labelNoteBasicDigest_Click(object sender, EventArgs e)
        {

        }

        private void lblNoteAspNetWindows1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The label's own text is the target passed to Process.Start.
        /// </summary>
        private void linkBasicSsl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Open browser.
            System.Diagnostics.Process.Start(((LinkLabel)sender).Text);
        }

    }
}
