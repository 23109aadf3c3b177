/*
 * Shows a fixed-size, centred dialog where the user pastes a licence into a multiline box. OK is
 * the Enter button and Cancel is the Escape button. Pressing OK copies the trimmed text into
 * License before the dialog closes, so a caller reads License after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GalsaZa.WebDAV.Server.Wizard.RegistrationWizard
{
    /// <summary>
    /// The registration screen: the user pastes a licence. License is the entered text after OK,
    /// null when the screen was cancelled or closed.
    /// </summary>
    public class RegistrationForm : Form
    {
        public const string AppName = "GalsaZa WebDAV Server Engine Registration";

        private readonly TextBox tbLicense;

        public RegistrationForm()
        {
            Text = AppName;
            ClientSize = new Size(480, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Paste your license:", Location = new Point(12, 12), AutoSize = true });
            tbLicense = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 36), Size = new Size(456, 170) };
            Controls.Add(tbLicense);
            Button btnOk = new Button { Text = "OK", Location = new Point(312, 220), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(393, 220), DialogResult = DialogResult.Cancel };
            // Pressing Enter also runs this handler through AcceptButton. Text that is only
            // whitespace leaves License null even though ShowDialog still returns OK, so a caller
            // has to check License and not only the dialog result.
            btnOk.Click += delegate { License = tbLicense.Text.Trim().Length == 0 ? null : tbLicense.Text.Trim(); };
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string License { get; private set; }
    }
}
