using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    partial class Step3Control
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
            this.ckBoxMsExtensions = new System.Windows.Forms.CheckBox();
            this.ckBoxMarkHidden = new System.Windows.Forms.CheckBox();
            this.ckBoxResumableUpload = new System.Windows.Forms.CheckBox();
            this.ckBoxCustomGetHandler = new System.Windows.Forms.CheckBox();
            this.ckBoxUploadInIE = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // ckBoxMsExtensions
            // 
            this.ckBoxMsExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.ckBoxMsExtensions.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxMsExtensions.Checked = true;
            this.ckBoxMsExtensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckBoxMsExtensions.Location = new System.Drawing.Point(3 + 15, 3 + 17);
            this.ckBoxMsExtensions.Name = "ckBoxMsExtensions";
            this.ckBoxMsExtensions.Size = new System.Drawing.Size(456, 35);
            this.ckBoxMsExtensions.TabIndex = 0;
            this.ckBoxMsExtensions.Text = "Microsoft Extensions for WebDAV support (MS-WDVME). Windows Explorer will be ab" +
                "le to parse server properties and display files as hidden, read-only, etc if req" +
                "uired.";
            this.ckBoxMsExtensions.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxMsExtensions.UseVisualStyleBackColor = true;
            this.ckBoxMsExtensions.CheckedChanged += new System.EventHandler(this.ckBoxMsExtensions_CheckedChanged);
            // 
            // ckBoxMarkHidden
            // 
            this.ckBoxMarkHidden.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.ckBoxMarkHidden.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxMarkHidden.Checked = true;
            this.ckBoxMarkHidden.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckBoxMarkHidden.Location = new System.Drawing.Point(3 + 47, 3 + 53);
            this.ckBoxMarkHidden.Name = "ckBoxMarkHidden";
            this.ckBoxMarkHidden.Size = new System.Drawing.Size(424, 35);
            this.ckBoxMarkHidden.TabIndex = 1;
            this.ckBoxMarkHidden.Text = "Mark files that start with \".\" as hidden. This will hide Mac OS X system files in" +
                " Windows Explorer.";
            this.ckBoxMarkHidden.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxMarkHidden.UseVisualStyleBackColor = true;
            // 
            // ckBoxResumableUpload
            // 
            this.ckBoxResumableUpload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.ckBoxResumableUpload.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxResumableUpload.Checked = true;
            this.ckBoxResumableUpload.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckBoxResumableUpload.Location = new System.Drawing.Point(3 + 15, 3 + 100);
            this.ckBoxResumableUpload.Name = "ckBoxResumableUpload";
            this.ckBoxResumableUpload.Size = new System.Drawing.Size(456, 35);
            this.ckBoxResumableUpload.TabIndex = 2;
            this.ckBoxResumableUpload.Text = "Resumable upload support. You will be able to pause/resume uploads, restore broke" +
                "n uploads and display progress. Note that your client application must support t" +
                "his feature.";
            this.ckBoxResumableUpload.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxResumableUpload.UseVisualStyleBackColor = true;
            // 
            // ckBoxCustomGetHandler
            // 
            this.ckBoxCustomGetHandler.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.ckBoxCustomGetHandler.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxCustomGetHandler.Checked = true;
            this.ckBoxCustomGetHandler.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckBoxCustomGetHandler.Location = new System.Drawing.Point(3 + 15, 3 + 176);
            this.ckBoxCustomGetHandler.Name = "ckBoxCustomGetHandler";
            this.ckBoxCustomGetHandler.Size = new System.Drawing.Size(456, 54);
            this.ckBoxCustomGetHandler.TabIndex = 3;
            this.ckBoxCustomGetHandler.Text = "Create custom handler for GET verb. The handler will display a HTML page for requ" +
                "ests to folders.";
            this.ckBoxCustomGetHandler.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ckBoxCustomGetHandler.UseVisualStyleBackColor = true;
            // 
            // ckBoxUploadInIE
            // 
            this.ckBoxUploadInIE.AutoSize = true;
            this.ckBoxUploadInIE.Checked = true;
            this.ckBoxUploadInIE.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckBoxUploadInIE.Location = new System.Drawing.Point(3 + 15, 3 + 141);
            this.ckBoxUploadInIE.Name = "ckBoxUploadInIE";
            this.ckBoxUploadInIE.Size = new System.Drawing.Size(314, 17);
            this.ckBoxUploadInIE.TabIndex = 4;
            this.ckBoxUploadInIE.Text = "Enable Ajax File Browser upload progress in Internet Explorer.";
            this.ckBoxUploadInIE.UseVisualStyleBackColor = true;
            // 
            // Step3Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ckBoxUploadInIE);
            this.Controls.Add(this.ckBoxCustomGetHandler);
            this.Controls.Add(this.ckBoxResumableUpload);
            this.Controls.Add(this.ckBoxMarkHidden);
            this.Controls.Add(this.ckBoxMsExtensions);
            this.Name = "Step3Control";
            this.Size = new System.Drawing.Size(495, 277);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.CheckBox ckBoxMsExtensions;
        private System.Windows.Forms.CheckBox ckBoxMarkHidden;
        private System.Windows.Forms.CheckBox ckBoxResumableUpload;
        private System.Windows.Forms.CheckBox ckBoxCustomGetHandler;
        private System.Windows.Forms.CheckBox ckBoxUploadInIE;

    }//class
}//namespace
