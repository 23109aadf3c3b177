using System;
using System.Drawing;
using System.Windows.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;

namespace GalsaZa.WebDAV.Server.Wizard31869.StepControl
{
    /// <summary>
    /// The last step: shows the generator's messages as it runs. A message with a leading "-" is a
    /// rolled-back or error line and is shown in red, without the "-".
    /// </summary>
    public class StepFinal : Xstep
    {
        private readonly RichTextBox log = new RichTextBox { ReadOnly = true, Dock = DockStyle.Fill, BackColor = SystemColors.Window };

        public StepFinal(Uri helpUrl)
            : base(helpUrl)
        {
            Controls.Add(log);
            ForwardDelegate = new Action<string>(ShowMessage);
        }

        /// <summary>Shows one message; called through Invoke, from the generator's thread too.</summary>
        public Delegate ForwardDelegate { get; }

        private void ShowMessage(string message)
        {
            bool error = message.StartsWith("-");
            log.SelectionStart = log.TextLength;
            log.SelectionColor = error ? Color.Red : log.ForeColor;
            log.AppendText((error ? message.Substring(1) : message) + Environment.NewLine);
            log.ScrollToCaret();
        }
    }
}
