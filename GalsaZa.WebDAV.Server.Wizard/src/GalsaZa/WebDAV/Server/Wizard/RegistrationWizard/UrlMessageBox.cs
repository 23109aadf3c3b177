/*
 * Builds a modal dialog that stands in for MessageBox.Show but puts the text in a LinkLabel, so
 * any http or https address in it can be clicked. Show turns the icon into a system picture and
 * marks each address found by a regular expression as a link. It asks Results which buttons to
 * show and lays them out from the right. The form is disposed as soon as ShowDialog returns its
 * result.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GalsaZa.WebDAV.Server.Wizard.RegistrationWizard
{
    /// <summary>
    /// A message box whose web addresses can be clicked.
    /// </summary>
    public static class UrlMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (Form form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(420, 150);
                // Only Error, Warning, Information and Question get a picture, along with enum
                // names that share their values. Any other icon leaves image null, so no
                // PictureBox is added, but the text keeps its place at x 56.
                Icon image = icon == MessageBoxIcon.Error ? SystemIcons.Error : icon == MessageBoxIcon.Warning ? SystemIcons.Warning
                    : icon == MessageBoxIcon.Information ? SystemIcons.Information : icon == MessageBoxIcon.Question ? SystemIcons.Question : null;
                if (image != null)
                    form.Controls.Add(new PictureBox { Image = image.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
                LinkLabel label = new LinkLabel { Text = text, Location = new Point(56, 12), Size = new Size(352, 90) };
                // A LinkLabel starts with one link over its whole text. Clearing that link leaves
                // only the matched addresses clickable.
                label.Links.Clear();
                // Each match becomes a link at its index and length in text, carrying the address
                // as LinkData. The click handler passes that address to Process.Start.
                foreach (Match url in Regex.Matches(text, @"https?://[^\s""<>]+"))
                    label.Links.Add(url.Index, url.Length, url.Value);
                label.LinkClicked += (sender, e) => System.Diagnostics.Process.Start((string)e.Link.LinkData);
                form.Controls.Add(label);
                DialogResult[] results = Results(buttons);
                for (int i = 0; i < results.Length; i++)
                {
                    // The caption is the enum name, such as OK or Yes. The last button sits at x
                    // 333 and each earlier one sits 81 pixels further left, so for YesNoCancel the
                    // buttons land at 171, 252 and 333. The first button in the list becomes the
                    // AcceptButton.
                    Button button = new Button { Text = results[i].ToString(), DialogResult = results[i], Location = new Point(333 - 81 * (results.Length - 1 - i), 115) };
                    form.Controls.Add(button);
                    if (i == 0)
                        form.AcceptButton = button;
                }
                // Returns the DialogResult of the button that was pressed, or Cancel when the
                // window is closed from its title bar.
                return form.ShowDialog(owner);
            }
        }

        private static DialogResult[] Results(MessageBoxButtons buttons)
        {
            // Gives the results in the order the buttons are shown. OK, and any value not listed,
            // gives a single OK button.
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                default: return new[] { DialogResult.OK };
            }
        }
    }
}
