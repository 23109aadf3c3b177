using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    partial class Step4Control
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            this.lblNoteAspNetWindows1 = new System.Windows.Forms.Label();
            this.panelWithRbs.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAspNetForms
            // 
            this.lblAspNetForms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAspNetForms.Location = new System.Drawing.Point(3 + 15, 3 + 17);
            this.lblAspNetForms.Name = "lblAspNetForms";
            this.lblAspNetForms.Size = new System.Drawing.Size(468, 85);
            this.lblAspNetForms.TabIndex = 5;
            this.lblAspNetForms.Text = resources.GetString("lblAspNetForms.Text");
            // 
            // lblNoteAspNetForms
            // 
            this.lblNoteAspNetForms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoteAspNetForms.Location = new System.Drawing.Point(3 + 15, 311 + 3);
            this.lblNoteAspNetForms.Name = "lblNoteAspNetForms";
            this.lblNoteAspNetForms.Size = new System.Drawing.Size(468, 76);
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
            this.panelWithRbs.Location = new System.Drawing.Point(0, 107);
            this.panelWithRbs.Name = "panelWithRbs";
            this.panelWithRbs.Size = new System.Drawing.Size(503, 203);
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
            this.rbWindows.Location = new System.Drawing.Point(3 + 15, 153);
            this.rbWindows.Name = "rbWindows";
            this.rbWindows.Size = new System.Drawing.Size(471, 59);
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
            this.rbDigest.Location = new System.Drawing.Point(3 + 15, 103);
            this.rbDigest.Name = "rbDigest";
            this.rbDigest.Size = new System.Drawing.Size(471, 66);
            this.rbDigest.TabIndex = 12;
            this.rbDigest.TabStop = true;
            this.rbDigest.Text = "Digest. Can be used both via HTTP and HTTPS. It is more secure comparing to Basic" +
                " authentication and can be used with non-SSL connections without additional clie" +
                "nt configuration.";
            this.rbDigest.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbDigest.UseVisualStyleBackColor = true;
            // 
            // rbBasic
            // 
            this.rbBasic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbBasic.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbBasic.Location = new System.Drawing.Point(3 + 15, 41);
            this.rbBasic.Name = "rbBasic";
            this.rbBasic.Size = new System.Drawing.Size(471, 61);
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
            this.rbAnonymous.Location = new System.Drawing.Point(3 + 15, 3);
            this.rbAnonymous.Name = "rbAnonymous";
            this.rbAnonymous.Size = new System.Drawing.Size(471, 34);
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
            this.lblAspNetWindows.Location = new System.Drawing.Point(3 + 15, 20);
            this.lblAspNetWindows.Name = "lblAspNetWindows";
            this.lblAspNetWindows.Size = new System.Drawing.Size(468, 43);
            this.lblAspNetWindows.TabIndex = 12;
            this.lblAspNetWindows.Text = "The Wizard has detected that your website is using Integrated Windows Authentica" +
                "tion. Your WebDAV Server can only use Windows authentication in this case.";
            this.lblAspNetWindows.Visible = false;
            // 
            // lblNoteAspNetWindows1
            // 
            this.lblNoteAspNetWindows1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNoteAspNetWindows1.Location = new System.Drawing.Point(3 + 15, 3 + 312);
            this.lblNoteAspNetWindows1.Name = "lblNoteAspNetWindows1";
            this.lblNoteAspNetWindows1.Size = new System.Drawing.Size(468, 72);
            this.lblNoteAspNetWindows1.TabIndex = 13;
            this.lblNoteAspNetWindows1.Text = resources.GetString("lblNoteAspNetWindows1.Text");
            this.lblNoteAspNetWindows1.Visible = false;
            this.lblNoteAspNetWindows1.Click += new System.EventHandler(this.lblNoteAspNetWindows1_Click);
            // 
            // Step4Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblNoteAspNetWindows1);
            this.Controls.Add(this.lblAspNetWindows);
            this.Controls.Add(this.panelWithRbs);
            this.Controls.Add(this.lblNoteAspNetForms);
            this.Controls.Add(this.lblAspNetForms);
            this.Name = "Step4Control";
            this.Size = new System.Drawing.Size(503, 475);
            this.panelWithRbs.ResumeLayout(false);
            this.panelWithRbs.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblAspNetForms;
        private System.Windows.Forms.Label lblNoteAspNetForms;
        private System.Windows.Forms.Panel panelWithRbs;
        private System.Windows.Forms.RadioButton rbWindows;
        private System.Windows.Forms.RadioButton rbDigest;
        private System.Windows.Forms.RadioButton rbBasic;
        private System.Windows.Forms.RadioButton rbAnonymous;
        private System.Windows.Forms.Label lblAspNetWindows;
        private System.Windows.Forms.Label lblNoteAspNetWindows1;
        private System.Windows.Forms.LinkLabel linkBasicSsl;

    }//class
}//namespace
