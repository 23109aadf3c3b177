/*
 * Copies five checkbox choices into the shared ProcessingParams when SetSettings is called, and
 * that call always succeeds. The first checkbox controls the hidden-file checkbox: changing it
 * gives the second the same checked and enabled state. Entering does nothing, so every box keeps
 * its last value between visits.
 */
using System;
using System.Windows.Forms;

using GalsaZa.WebDav.Server.SampleGenerator;


namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    /// <summary>
    /// Step 3
    /// </summary>
    public partial class Step3Control : Xstep
    {
        /// <summary>
        /// Creates new instance.
        /// </summary>
        /// <param name="processingParams">Processing parameters.</param>
        /// <param name="helpUrl">URL of context-sensitive help.</param>
        public Step3Control(ProcessingParams processingParams, Uri helpUrl)
            : base(helpUrl)
        {
            InitializeComponent();
            // SetSettings writes into this shared object, so the constructor must store it before
            // that call.
            pParams = processingParams;
        }

        /// <summary>
        /// Sets the current settings
        /// </summary>
        /// <returns>False if validation fails</returns>
        public override bool SetSettings()
        {
            pParams.MicrosoftExtensions = ckBoxMsExtensions.Checked;
            pParams.MarkMacOsFilesHidden = ckBoxMarkHidden.Checked;
            pParams.ResumableUpload = ckBoxResumableUpload.Checked;
            pParams.AddCustomGetHandler = ckBoxCustomGetHandler.Checked;
            pParams.IEUpload = ckBoxUploadInIE.Checked;
            return true;
        }

        /// <summary>
        /// Unchecking the first box also clears and locks the second, so its hidden-file setting
        /// can never be saved as true unless the first is also true.
        /// </summary>
        private void ckBoxMsExtensions_CheckedChanged(object sender, EventArgs e)
        {
            ckBoxMarkHidden.Checked = ckBoxMsExtensions.Checked;
            ckBoxMarkHidden.Enabled = ckBoxMsExtensions.Checked;
        }

        public override void Entering()
        {

        }
    }
}
