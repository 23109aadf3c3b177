/*
 * Stacks controls down a step. Each new caption or control is placed 6 pixels below the lowest
 * control already on the step, or at y 10 on an empty step, so controls appear top to bottom in
 * the order they are added.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GalsaZa.WebDAV.Server.Wizard31869.StepControl
{
    /// <summary>
    /// Builds the controls of the steps that have no designer file, one row under another.
    /// </summary>
    static class StepControls
    {
        public static Label Caption(Control step, string text)
        {
            Label label = new Label { Text = text, AutoSize = false, Width = 460, Height = 36, Location = new Point(15, Bottom(step)) };
            step.Controls.Add(label);
            return label;
        }

        public static T Add<T>(Control step, T control, string text, int indent = 15) where T : Control
        {
            control.Text = text;
            control.Location = new Point(indent, Bottom(step));
            // The width shrinks by the indent so every row ends at x 460. The default indent of 15
            // gives a width of 445.
            control.Width = 460 - indent;
            step.Controls.Add(control);
            return control;
        }

        private static int Bottom(Control step)
        {
            int bottom = 10;
            foreach (Control control in step.Controls)
                bottom = System.Math.Max(bottom, control.Bottom + 6);
            return bottom;
        }
    }
}
