using System;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>
    /// The dialog shown while a background calculation runs: a message, a bar (with "value / maximum"
    /// when ShowIndexes) and a Cancel button that raises Canceled.
    /// </summary>
    public class ProgressBarForm : Form
    {
        readonly Label message = new Label { Location = new Point(12, 12), Size = new Size(376, 20) };
        readonly ProgressBar bar = new ProgressBar { Location = new Point(12, 36), Size = new Size(376, 22), Step = 1 };
        readonly Label indexes = new Label { Location = new Point(12, 64), Size = new Size(200, 20) };
        readonly Button cancel = new Button { Text = "Cancel", Location = new Point(313, 64) };

        public event EventHandler Canceled;

        public ProgressBarForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // With no close box, Cancel is the only way the user can stop the calculation, and it
            // closes nothing by itself.
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 96);
            Controls.AddRange(new Control[] { message, bar, indexes, cancel });
            // Raises Canceled and leaves the form open, so the handler decides how to stop the
            // work and when to close.
            cancel.Click += (s, e) => Canceled?.Invoke(this, e);
        }

        public string Message { get => message.Text; set => message.Text = value; }

        public bool ShowIndexes { get => indexes.Visible; set { indexes.Visible = value; ShowValue(); } }

        public bool IsMarquee
        {
            get => bar.Style == ProgressBarStyle.Marquee;
            set => bar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
        }

        /// <summary>
        /// Keeps Maximum at or above Minimum, so the bar's Minimum is never moved. With Minimum 0,
        /// setting -5 gives 0.
        /// </summary>
        public int Maximum { get => bar.Maximum; set { bar.Maximum = Math.Max(value, bar.Minimum); ShowValue(); } }

        /// <summary>
        /// Clamped because ProgressBar.Value throws outside Minimum..Maximum. With Maximum 10,
        /// setting 12 gives 10.
        /// </summary>
        public int Value { get => bar.Value; set { bar.Value = Math.Max(bar.Minimum, Math.Min(value, bar.Maximum)); ShowValue(); } }

        public void PerformStep()
        {
            bar.PerformStep();
            ShowValue();
        }

        /// <summary>
        /// Refreshed even while hidden, so the text is current when ShowIndexes turns on.
        /// </summary>
        void ShowValue() => indexes.Text = bar.Value + " / " + bar.Maximum;
    }
}
