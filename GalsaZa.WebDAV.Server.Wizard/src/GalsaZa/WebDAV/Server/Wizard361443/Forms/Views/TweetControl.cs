/*
 * Builds the wizard's closing share step. It shows a caption and a button that opens a prefilled
 * tweet in the default browser. SetButtons then hides Back and Next and leaves the cancel button,
 * relabelled Close and enabled, as the only way out.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;
using GalsaZa.WebDAV.Server.Wizard4_0_2416;

namespace GalsaZa.WebDAV.Server.Wizard361443.Forms.Views
{
    /// <summary>
    /// The share step, shown after a successful generation: the wizard is done, so only Close
    /// stays; a button shares the news.
    /// </summary>
    public class TweetControl : Xstep
    {
        public TweetControl(Uri helpUrl)
            : base(helpUrl)
        {
            StepControls.Caption(this, "The WebDAV server implementation was added to your project. Tell others about it:");
            Button btnTweet = StepControls.Add(this, new Button { Image = RS.twitter_bird32, Height = 40 }, "Tweet");
            btnTweet.Click += delegate
            {
                // EscapeDataString percent-encodes the message's spaces, colon and slashes so the
                // whole text stays one query value.
                Process.Start("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString("Added a WebDAV server to my project: http://www.product-vendor.example/server/"));
            };
        }

        public override void SetButtons(Button back, Button next, Button cancel)
        {
            back.Hide();
            next.Hide();
            cancel.Text = "&Close";
            cancel.Enabled = true;
        }
    }
}
