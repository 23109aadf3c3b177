/*
 * Lets the user pick the authentication type for the WebDAV server from four radio buttons and
 * stores the choice in the shared ProcessingParams. The constructor captures each button's label
 * in rbTexts, blanks the Text, and hooks Paint handlers that redraw the label through
 * DrawFirstBold with a bold lead-in. Entering enables or disables options from
 * pParams.WebConfigAuthMode, pParams.ACL and whether web.config lists a membership provider, moves
 * the labels and panel to match, and then makes sure an enabled option is checked. SetSettings
 * turns the checked button into pParams.AuthenticationType, and for Digest it may rewrite
 * web.config's provider entries after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;

namespace GalsaZa.WebDAV.Server.Wizard361443.Forms
{
    public class Step4Control : Xstep
    {
        /// <summary>
        /// Label text keyed by radio button Name, filled in the constructor. Paint reads from here
        /// because the buttons' own Text is blank after construction.
        /// </summary>
        Dictionary<string, string> rbTexts = new Dictionary<string, string>(4);

        #region Designer methods

        private System.Windows.Forms.Label lblAspNetForms;
        private System.Windows.Forms.Label lblNoteAspNetForms;
        private System.Windows.Forms.Panel panelWithRbs;
        private System.Windows.Forms.RadioButton rbWindows;
        private System.Windows.Forms.RadioButton rbDigest;
        private System.Windows.Forms.RadioButton rbBasic;
        private System.Windows.Forms.RadioButton rbAnonymous;
        private System.Windows.Forms.Label lblAspNetWindows;
        private System.Windows.Forms.Label lblNoteAspNetWindows;
        private LinkLabel linkBasicSsl;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the layout. All four radio buttons sit in panelWithRbs, so they form one group
        /// and checking one unchecks the others. The two Windows labels start hidden, and Entering
        /// decides what is shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Step4Control));
            this.lblAspNetForms = new System.Windows.Forms.Label();
            this.lblNoteAspNetForms = new System.Windows.Forms.Label();
            this.panelWithRbs = new System.Windows.Forms.Panel();
            this.linkBasicSsl = new System.Windows.Forms.LinkLabel();
            this.rbWindows = new System.Windows.Forms.RadioButton();
            this.rbDigest = new System.Windows.Forms.RadioButton();
            this.rbBasic = new System.Windows.Forms.RadioButton();
            this.rbAnonymous = new System.Windows.Forms.RadioButton();
            this.lblAspNetWindows = new System.Windows.Forms.Label();
            this.lblNoteAspNetWindows = new System.Windows.Forms.Label();
            this.panelWithRbs.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAspNetForms
            // 
            this.lblAspNetForms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAspNetForms.Location = new System.Drawing.Point(18, 20);
            this.lblAspNetForms.Name = "lblAspNetForms";
            this.lblAspNetForms.Size = new System.Drawing.Size(494, 80);
            this.lblAspNetForms.TabIndex = 5;
            this.lblAspNetForms.Text = resources.GetString("lblAspNetForms.Text");
            // 
            // lblNoteAspNetForms
            // 
            this.lblNoteAspNetForms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoteAspNetForms.Location = new System.Drawing.Point(18, 314);
            this.lblNoteAspNetForms.Name = "lblNoteAspNetForms";
            this.lblNoteAspNetForms.Size = new System.Drawing.Size(494, 76);
            this.lblNoteAspNetForms.TabIndex = 10;
            this.lblNoteAspNetForms.Text = resources.GetString("lblNoteAspNetForms.Text");
            // 
            // panelWithRbs
            // 
            this.panelWithRbs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWithRbs.Controls.Add(this.linkBasicSsl);
            this.panelWithRbs.Controls.Add(this.rbWindows);
            this.panelWithRbs.Controls.Add(this.rbDigest);
            this.panelWithRbs.Controls.Add(this.rbBasic);
            this.panelWithRbs.Controls.Add(this.rbAnonymous);
            this.panelWithRbs.Location = new System.Drawing.Point(0, 102);
            this.panelWithRbs.Name = "panelWithRbs";
            this.panelWithRbs.Size = new System.Drawing.Size(529, 203);
            this.panelWithRbs.TabIndex = 11;
            // 
            // linkBasicSsl
            // 
            this.linkBasicSsl.AutoSize = true;
            this.linkBasicSsl.Location = new System.Drawing.Point(34, 83);
            this.linkBasicSsl.Name = "linkBasicSsl";
            this.linkBasicSsl.Size = new System.Drawing.Size(205, 13);
            this.linkBasicSsl.TabIndex = 14;
            this.linkBasicSsl.TabStop = true;
            this.linkBasicSsl.Text = "http://support.microsoft.com/kb/2123563";
            this.linkBasicSsl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBasicSsl_LinkClicked);
            // 
            // rbWindows
            // 
            this.rbWindows.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbWindows.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbWindows.Location = new System.Drawing.Point(18, 153);
            this.rbWindows.Name = "rbWindows";
            this.rbWindows.Size = new System.Drawing.Size(497, 59);
            this.rbWindows.TabIndex = 13;
            this.rbWindows.TabStop = true;
            this.rbWindows.Text = resources.GetString("rbWindows.Text");
            this.rbWindows.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbWindows.UseVisualStyleBackColor = true;
            // 
            // rbDigest
            // 
            this.rbDigest.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbDigest.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbDigest.Location = new System.Drawing.Point(18, 103);
            this.rbDigest.Name = "rbDigest";
            this.rbDigest.Size = new System.Drawing.Size(497, 66);
            this.rbDigest.TabIndex = 12;
            this.rbDigest.TabStop = true;
            this.rbDigest.Text = "Digest. Can be used both via HTTP and HTTPS. It is more secure comparing to Basic " +
    "authentication and can be used with non-SSL connections without additional clie" +
    "nt configuration.";
            this.rbDigest.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbDigest.UseVisualStyleBackColor = true;
            // 
            // rbBasic
            // 
            this.rbBasic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbBasic.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbBasic.Location = new System.Drawing.Point(18, 41);
            this.rbBasic.Name = "rbBasic";
            this.rbBasic.Size = new System.Drawing.Size(497, 61);
            this.rbBasic.TabIndex = 11;
            this.rbBasic.TabStop = true;
            this.rbBasic.Text = resources.GetString("rbBasic.Text");
            this.rbBasic.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbBasic.UseVisualStyleBackColor = true;
            // 
            // rbAnonymous
            // 
            this.rbAnonymous.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbAnonymous.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbAnonymous.Location = new System.Drawing.Point(18, 3);
            this.rbAnonymous.Name = "rbAnonymous";
            this.rbAnonymous.Size = new System.Drawing.Size(497, 34);
            this.rbAnonymous.TabIndex = 0;
            this.rbAnonymous.TabStop = true;
            this.rbAnonymous.Text = "Anonymous. Anyone will be able to browse and edit files on your WebDAV server. In" +
    " most cases you will use this option for testing and demonstration purposes only" +
    ".";
            this.rbAnonymous.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbAnonymous.UseVisualStyleBackColor = true;
            // 
            // lblAspNetWindows
            // 
            this.lblAspNetWindows.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAspNetWindows.Location = new System.Drawing.Point(18, 20);
            this.lblAspNetWindows.Name = "lblAspNetWindows";
            this.lblAspNetWindows.Size = new System.Drawing.Size(494, 43);
            this.lblAspNetWindows.TabIndex = 12;
            this.lblAspNetWindows.Text = "The Wizard has detected that your website is using Integrated Windows Authenticat" +
    "ion. Your WebDAV Server can only use Windows authentication in this case.";
            this.lblAspNetWindows.Visible = false;
            // 
            // lblNoteAspNetWindows
            // 
            this.lblNoteAspNetWindows.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoteAspNetWindows.Location = new System.Drawing.Point(18, 316);
            this.lblNoteAspNetWindows.Name = "lblNoteAspNetWindows";
            this.lblNoteAspNetWindows.Size = new System.Drawing.Size(494, 72);
            this.lblNoteAspNetWindows.TabIndex = 13;
            this.lblNoteAspNetWindows.Text = resources.GetString("lblNoteAspNetWindows.Text");
            this.lblNoteAspNetWindows.Visible = false;
            this.lblNoteAspNetWindows.Click += new System.EventHandler(this.lblNoteAspNetWindows_Click);
            // 
            // Step4Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblNoteAspNetWindows);
            this.Controls.Add(this.lblAspNetWindows);
            this.Controls.Add(this.panelWithRbs);
            this.Controls.Add(this.lblNoteAspNetForms);
            this.Controls.Add(this.lblAspNetForms);
            this.Name = "Step4Control";
            this.Size = new System.Drawing.Size(529, 475);
            this.panelWithRbs.ResumeLayout(false);
            this.panelWithRbs.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructor

        public Step4Control(ProcessingParams processingParams, Uri helpUrl) : base( helpUrl)
        {
            InitializeComponent();

            pParams = processingParams;

            // Each label is captured here, before the Text properties are blanked below.
            // DrawFirstBold looks the label up by control Name, so every radio button it paints
            // needs an entry under its Name.
            this.rbTexts.Add(this.rbAnonymous.Name, this.rbAnonymous.Text);
            string textBasic = this.rbBasic.Text;
            string textDigest = this.rbDigest.Text;
            // The Forms wording applies only when project files are not generated and hosting is
            // ASP_NET. Otherwise the labels are kept as loaded.
            if (processingParams.DontGenerateProjectFiles &&
                processingParams.Hosting == HostingEnvironment.ASP_NET)
            {
                // The "Forms + " prefix is added before the period, so the bold lead-in becomes
                // "Forms + Basic." or "Forms + Digest.".
                textBasic = textBasic.Replace("Basic.", "Forms + Basic.");
                textDigest = textDigest.Replace("Digest.", "Forms + Digest.");
            }
            this.rbTexts.Add(this.rbBasic.Name, textBasic);
            this.rbTexts.Add(this.rbDigest.Name, textDigest);
            this.rbTexts.Add(this.rbWindows.Name, this.rbWindows.Text);

            // Blanking Text leaves only the radio glyph to the base painting. The Paint handlers
            // below draw the label with a bold first word.
            this.rbAnonymous.Text = String.Empty;
            this.rbWindows.Text   = String.Empty;
            this.rbBasic.Text     = String.Empty;
            this.rbDigest.Text    = String.Empty;

            this.rbAnonymous.Paint += new PaintEventHandler(this.rbAnonymous_Paint);
            this.rbBasic.Paint     += new PaintEventHandler(this.rbBasic_Paint);
            this.rbDigest.Paint    += new PaintEventHandler(this.rbDigest_Paint);
            this.rbWindows.Paint   += new PaintEventHandler(this.rbWindows_Paint);

            // Anonymous is the starting choice. Entering may replace it when that option is
            // disabled.
            this.rbAnonymous.Checked = true;
        }
        #endregion

        /// <summary>
        /// This returns false only when no option is checked. A Digest choice may also rewrite
        /// web.config, after the user confirms.
        /// </summary>
        public override bool SetSettings()
        {
            // The buttons are checked in a fixed order, but since they share one group at most one
            // is checked, so the order does not change the result.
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
                // The type is already set before the web.config check runs. A declined or failed
                // fix does not change the return value.
                this.fixMembershipProviderParameters();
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

        /// <summary>
        /// Recomputes which options are available each time it runs, so a change in pParams or
        /// web.config since the last visit is picked up.
        /// </summary>
        public override void Entering()
        {
            // In Forms mode, ACL disables Anonymous and Digest. Basic depends only on a membership
            // provider entry, and Windows is never offered.
            if (String.Equals(pParams.WebConfigAuthMode, "Forms", StringComparison.InvariantCultureIgnoreCase))
            {
                // Read once and reused, because each call loads and parses web.config again.
                bool hasCorrectMembershipProvider = this.hasCorrectMembershipProvider();
                this.rbAnonymous.Enabled = !this.pParams.ACL;
                this.rbBasic.Enabled = hasCorrectMembershipProvider;
                this.rbDigest.Enabled = hasCorrectMembershipProvider && !this.pParams.ACL;
                this.rbWindows.Enabled = false;
                this.lblAspNetForms.Visible = this.lblNoteAspNetForms.Visible = true;
                this.lblAspNetWindows.Visible = false;
                this.lblNoteAspNetWindows.Visible = !hasCorrectMembershipProvider;
                if (this.lblNoteAspNetWindows.Visible)
                {
                    // With both notes visible they are stacked under the panel, Forms note first,
                    // so they do not overlap.
                    this.lblNoteAspNetForms.Top = this.panelWithRbs.Bottom;
                    this.lblNoteAspNetWindows.Top = this.lblNoteAspNetForms.Bottom;
                }
                // The panel moves to sit directly under the Forms explanation label.
                this.panelWithRbs.Location = new Point(10, this.lblAspNetForms.Bottom);
            }
            else if (String.Equals(pParams.WebConfigAuthMode, "Windows", StringComparison.InvariantCultureIgnoreCase))
            {
                // In Windows mode, Windows is the only option, and it is checked.
                this.rbAnonymous.Enabled = this.rbDigest.Enabled = this.rbBasic.Enabled = false;
                this.rbWindows.Enabled = true;
                this.rbWindows.Checked = true;
                this.lblAspNetForms.Visible = this.lblNoteAspNetForms.Visible = false;
                this.lblAspNetWindows.Visible = this.lblNoteAspNetWindows.Visible = true;
                // The fixed Y position puts the panel below the Windows explanation label.
                this.panelWithRbs.Location = new Point(10, 106);
            }
            else
            {
                // This branch does not set rbWindows.Enabled, so that option keeps its current
                // enabled state.
                bool hasCorrectMembershipProvider = this.hasCorrectMembershipProvider();
                this.rbAnonymous.Enabled = !this.pParams.ACL;
                this.rbBasic.Enabled = rbDigest.Enabled = hasCorrectMembershipProvider && !this.pParams.ACL;
                this.lblAspNetForms.Visible = this.lblNoteAspNetForms.Visible = this.lblAspNetWindows.Visible = false;
                // No explanation label is shown in this mode, so the panel moves up near the top.
                this.panelWithRbs.Location = new Point(10, 22);
                this.lblNoteAspNetWindows.Visible = !hasCorrectMembershipProvider;
                if (this.lblNoteAspNetWindows.Visible)
                {
                    this.lblNoteAspNetWindows.Top = this.panelWithRbs.Bottom;
                }
            }

            // The order of this array sets the fallback priority. If the checked option is
            // disabled, the first enabled one is checked instead. If none is enabled, nothing
            // stays checked, and SetSettings then asks the user to choose.
            RadioButton[] rbs = new RadioButton[] 
                {this.rbAnonymous, this.rbBasic, this.rbDigest, this.rbWindows};
            // The first checked button, or null. Because the buttons share a group this is at most
            // one.
            RadioButton rbChecked = rbs.Where(rb => rb.Checked).FirstOrDefault();
            if (rbChecked == null)
            {
                // With nothing checked, Anonymous is tried first. If it is disabled, the block
                // below moves the check to the first enabled button.
                rbChecked = this.rbAnonymous;
                this.rbAnonymous.Checked = true;
            }
            if (rbChecked != null && !rbChecked.Enabled)
            {
                rbChecked.Checked = false;
                RadioButton rbEnabled = rbs.Where(rb => rb.Enabled).FirstOrDefault();
                if (rbEnabled != null)
                {
                    rbEnabled.Checked = true;
                }
            }
        }

        private void DrawFirstBold(Graphics g, Control control)
        {
            // Uses the control's own font for the body and a bold copy for the lead-in.
            Font regularFont = control.Font;
            Font boldFont = new Font(regularFont, FontStyle.Bold);
            // Disabled options are drawn in gray text, because this custom painting replaces the
            // control's own disabled rendering.
            Brush brush = control.Enabled ? SystemBrushes.FromSystemColor(control.ForeColor) : SystemBrushes.GrayText;
            // Vertical start of the first row, in pixels from the top of the button.
            float currentRow = 2;

            string s = this.rbTexts[control.Name];
            // The bold part runs through the first period, so the wording before it must not
            // contain one. The remainder keeps that period at index 0, which the first row's
            // "startPosition + 1" skips. For "Basic. Can be used", firstWord is "Basic." and s
            // becomes ". Can be used ".
            string firstWord = s.Substring(0, s.IndexOf('.') + 1);
            // The remaining text still starts with the period that ends the bold part.
            s = s.Substring(s.IndexOf('.'));
            // The trailing space makes the last word end at a recorded space position, so the loop
            // can reach and draw it.
            s += " ";
            g.DrawString(firstWord, boldFont, brush, 18, currentRow);
            // The plain text of the first row starts 3 pixels past the end of the bold word.
            float currentRowLeft = g.MeasureString(firstWord, boldFont).Width + 3;
            // The bold font is created on every paint, so it is released here once it has been
            // drawn and measured.
            boldFont.Dispose();

            // Each space is a possible line break. For ". Can be used " the positions are 1, 5, 8
            // and 13.
            List<int> spacesPositions = new List<int>();
            for (int i = 0; i < s.Length; i++)
                if (s[i] == ' ') spacesPositions.Add(i);
            int j = 0;
            int startPosition = 0;
            do
            {
                // This scan leaves j on the last space whose preceding text still fits within the
                // control width. The row is drawn up to that space, and the next row starts just
                // after it.
                for (int i = j; i < spacesPositions.Count; i++)
                {
                    // Measures the text from the row start to this space. On later rows the scan
                    // starts at the space already at startPosition, which gives a zero width and
                    // so always fits.
                    float width = g.MeasureString(s.Substring(startPosition, spacesPositions[i] - startPosition), 
                        regularFont).Width;
                    // The 18 is the left offset of the text past the radio glyph. It matches the x
                    // position used when drawing.
                    if (currentRowLeft + 18 + width > control.Width)
                    {
                        j = i - 1;
                        break;
                    }
                    else
                    {
                        j = i;
                    }
                }
                g.TextRenderingHint = TextRenderingHint.SystemDefault;
                // Draws the characters after startPosition up to and including space j. In the
                // example, with every word fitting, Substring(1, 13) gives " Can be used ", j ends
                // at 3, and the loop stops.
                g.DrawString(s.Substring(startPosition + 1, spacesPositions[j] - startPosition), regularFont, brush,
                    currentRowLeft + 18, currentRow);
                // Rows after the first start at the left text margin instead of after the bold
                // word.
                currentRowLeft = 0;
                // The next row starts at the space where this one ended. Its +1 in the Substring
                // call skips that space.
                startPosition = spacesPositions[j];
                // Each row moves down by one line height of the regular font.
                currentRow += regularFont.GetHeight();
            } while (j < spacesPositions.Count - 1);
        }

        /// <summary>
        /// Each Paint handler draws the label of its own button over the blank-text rendering.
        /// </summary>
        private void rbAnonymous_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, this.rbAnonymous);            
        }

        private void rbWindows_Paint(object sender, PaintEventArgs e)
        {
            this.DrawFirstBold(e.Graphics, this.rbWindows);             
        }

        private void rbDigest_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, this.rbDigest);            
        }

        private void rbBasic_Paint(object sender, PaintEventArgs e)
        {
            DrawFirstBold(e.Graphics, this.rbBasic);            
        }

        #region Fixing membership provider parameters methods
        /// <summary>
        /// This returns false only when web.config exists, loads, and has no membership provider
        /// "add" entry. A missing or unreadable file counts as compatible, so the Basic and Digest
        /// options stay available.
        /// </summary>
        private bool hasCorrectMembershipProvider()
        {
            string webConfig = Path.Combine(pParams.ProjectRootFolder, "web.config");
            if (File.Exists(webConfig))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, Load does not fetch external DTDs or entities referenced
                    // by the file.
                    doc.XmlResolver = null;
                    doc.Load(webConfig);
                    string path = "//membership/providers/add";
                    // The // path finds a provider "add" element anywhere in the document. Only
                    // its presence is checked, not its attributes.
                    XmlElement entryNode = (XmlElement)doc.SelectSingleNode(path);

                    if (entryNode == null)
                    {
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not check if compatible membership provider is " +
                        "configured: " + ex.Message);
                    // After a load or parse error the user is told, and true keeps Basic and
                    // Digest available.
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// A single provider entry that fails the check is enough to trigger the prompt. Confirming
        /// then sets all three attributes on every entry, and passwordFormat to Clear on entries
        /// not marked Encrypted. Cancel leaves the file untouched. Errors are only reported, and
        /// Digest stays selected in both cases.
        /// </summary>
        private void fixMembershipProviderParameters()
        {
            // Works only on the project folder's web.config. If the file is absent nothing happens
            // and no prompt is shown.
            string webConfig = Path.Combine(pParams.ProjectRootFolder, "web.config");
            if (File.Exists(webConfig))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(webConfig);
                    string path = "//membership/providers/add";
                    bool needFixing = false;
                    // Stops at the first entry that fails, because a single failing entry is
                    // enough to ask.
                    foreach (XmlElement node in doc.SelectNodes(path))
                    {
                        string pwdRetrieval = node.GetAttribute("enablePasswordRetrieval");
                        string qAndA = node.GetAttribute("requiresQuestionAndAnswer");
                        string pwdFormat = node.GetAttribute("passwordFormat");
                        // An attribute that is absent reads as an empty string, so it also counts
                        // as needing a fix.
                        if (pwdRetrieval != "true" || qAndA != "false" ||
                            (pwdFormat != "Clear" && pwdFormat != "Encrypted"))
                        {
                            needFixing = true;
                            break;
                        }
                    }

                    // The literal "\\n" placeholders are turned into real line breaks by the
                    // Replace call at the end.
                    string msg = ("Digest authentication requires ASP.NET membership provider to be " +
                        "able to retrieve password. You can store password as clear text or as " +
                        "encrypted, but not as hash. In your web.config file " +
                        "enablePasswordRetrieval=\"true\", passwordFormat=\"Clear\" and " +
                        "requiresQuestionAndAnswer=\"false\" will be set. " +
                        "Make sure your ASP.NET membership provider supports password retrieval.\\n\\n" +
                        "Select 'OK' to modify membership provider options in web.config. Select 'Cancel' " +
                        "if you wish to do this manually.").Replace("\\n", Environment.NewLine);
                    // When no entry needs fixing, the short-circuit skips the dialog entirely.
                    if (needFixing && MessageBox.Show(msg, "Confirm", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        foreach (XmlElement node in doc.SelectNodes(path))
                        {
                            node.SetAttribute("enablePasswordRetrieval", "true");
                            node.SetAttribute("requiresQuestionAndAnswer", "false");
                            // An Encrypted format is kept, since it still allows retrieval. Any
                            // other value, including a missing one, becomes Clear.
                            if (node.GetAttribute("passwordFormat") != "Encrypted")
                                node.SetAttribute("passwordFormat", "Clear");
                        }
                        // Writes the changed document back over the original web.config.
                        doc.Save(webConfig);
                    }
                }
                catch (Exception ex)
                {
                    // The message reads the same as the one in hasCorrectMembershipProvider,
                    // though here the failure may also come from Save.
                    MessageBox.Show("Could not check if compatible membership provider is " +
                        "configured: " + ex.Message);
                }
            }
        }
        #endregion

        private void labelNoteBasicDigest_Click(object sender, EventArgs e)
        {

        }

        private void lblNoteAspNetWindows_Click(object sender, EventArgs e)
        {

        }

        private void linkBasicSsl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's displayed text is the address passed to Process.Start, so changing that
            // Text changes what opens.
            Process.Start(((LinkLabel)sender).Text);
        }

        #region Clean up methods
        /// <summary>
        /// Disposes the designer container when present, then lets the base control release its
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
