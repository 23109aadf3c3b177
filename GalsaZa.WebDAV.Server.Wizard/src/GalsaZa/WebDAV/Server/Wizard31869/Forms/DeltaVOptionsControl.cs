/*
 * Wizard step that turns the versioning radio buttons into ProcessingParams settings. The
 * constructor builds the controls before storing the params. Toggling rbAllowAutoVersioning
 * enables or disables the mode panel and its label. SetSettings then writes
 * AutoPutUnderVersionControl and one AutoVersionMode value.
 */
using System;
using System.Windows.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    public partial class DeltaVOptionsControl : Xstep
    {
        public DeltaVOptionsControl(ProcessingParams processingParams, Uri helpUrl) : base(helpUrl)
        {
            InitializeComponent();
            this.pParams = processingParams;
        }

        private void rbAllowAutoVersioning_CheckedChanged(object sender, EventArgs e)
        {
            // While explicit check-out is chosen, the mode buttons are greyed out but keep their
            // checked state.
            lblAutoVerMode.Enabled = panelAutoVerMode.Enabled = rbAllowAutoVersioning.Checked;
        }

        public override bool SetSettings()
        {
            try
            {
                pParams.AutoPutUnderVersionControl = rbAutoPutVerControl.Checked;

                // rbExplicitCheckOut is tested first, so the mode panel's selection is ignored
                // while it is checked. If no button matches, AutoVersionMode keeps its previous
                // value.
                if (rbExplicitCheckOut.Checked)
                {
                    pParams.AutoVersionMode = AutoVersionMode.None;
                }
                else if (rbCheckOutUpdateCheckin.Checked)
                {
                    pParams.AutoVersionMode = AutoVersionMode.UpdateCheckin;
                }
                else if (rbCheckOutUpdateCheckinIfNotLocked.Checked)
                {
                    pParams.AutoVersionMode = AutoVersionMode.UpdateCheckinIfNotLocked;
                }
                else if (rbCheckOutUpdate.Checked)
                {
                    pParams.AutoVersionMode = AutoVersionMode.Update;
                }
                else if (rbCheckOutIfLocked.Checked)
                {
                    pParams.AutoVersionMode = AutoVersionMode.CheckoutIfLocked;
                }
            }
            catch (Exception ex)
            {
                // Errors are only displayed; the method still returns true, so the wizard moves
                // on.
                MessageBox.Show(ex.ToString());
            }



            return true;
        }
    }
}
