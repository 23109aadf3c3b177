/*
 * A wizard step with four check boxes for the server's standard features. Each box is preset from
 * the matching flag in the shared ProcessingParams and saved back to that flag. SetSettings has
 * nothing to validate and always returns true.
 */
using System;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;

namespace GalsaZa.WebDAV.Server.Wizard31869.StepControl
{
    /// <summary>
    /// "Standard Features": WebDAV Class 2 (locking), access control (ACL), CalDAV and CardDAV.
    /// </summary>
    public class Step2Control : Xstep
    {
        private readonly System.Windows.Forms.CheckBox ckBoxClass2;
        private readonly System.Windows.Forms.CheckBox ckBoxAcl;
        private readonly System.Windows.Forms.CheckBox ckBoxCalDav;
        private readonly System.Windows.Forms.CheckBox ckBoxCardDav;

        public Step2Control(ProcessingParams processingParams, Uri helpUrl)
            : base(helpUrl)
        {
            pParams = processingParams;
            StepControls.Caption(this, "Select the features the WebDAV server supports:");
            ckBoxClass2 = StepControls.Add(this, new System.Windows.Forms.CheckBox { Checked = pParams.Class2 }, "Class 2: locking, required by Microsoft Office and Mac OS X Finder");
            ckBoxAcl = StepControls.Add(this, new System.Windows.Forms.CheckBox { Checked = pParams.ACL }, "Access control (ACL): users, groups and permissions; needs authentication");
            ckBoxCalDav = StepControls.Add(this, new System.Windows.Forms.CheckBox { Checked = pParams.CalDav }, "CalDAV: calendars");
            ckBoxCardDav = StepControls.Add(this, new System.Windows.Forms.CheckBox { Checked = pParams.CardDav }, "CardDAV: address books");
        }

        public override bool SetSettings()
        {
            // TemplateProcessor copies the calendar and address-book templates only when CalDav
            // and CardDav are set. All four flags are also written as WebDAVServer.* keys in the
            // generated config's appSettings.
            pParams.Class2 = ckBoxClass2.Checked;
            pParams.ACL = ckBoxAcl.Checked;
            pParams.CalDav = ckBoxCalDav.Checked;
            pParams.CardDav = ckBoxCardDav.Checked;
            return true;
        }
    }
}
