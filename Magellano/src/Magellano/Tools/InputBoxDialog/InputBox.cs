using System;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools.InputBoxDialog
{
    /// <summary>
    /// Asks the user for one line of text; a validating handler may refuse it with a message.
    /// </summary>
    public static class InputBox
    {
        public static InputBoxResult Show(string prompt, string title, string defaultText = "", InputBoxValidatingHandler validator = null)
        {
            // ShowDialog does not dispose the form, so the using block does.
            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                                         MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new Size(360, 120) })
            {
                var label = new Label { Text = prompt, Location = new Point(10, 10), Size = new Size(340, 20) };
                var text = new TextBox { Text = defaultText, Location = new Point(10, 32), Width = 340 };
                var error = new Label { ForeColor = Color.Red, Location = new Point(10, 58), Size = new Size(340, 20) };
                var ok = new Button { Text = "OK", Location = new Point(194, 86), DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Location = new Point(275, 86), DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { label, text, error, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.FormClosing += (s, e) =>
                {
                    // Closing by Cancel, Esc or the title bar skips validation; with no validator,
                    // OK always closes.
                    if (form.DialogResult != DialogResult.OK || validator == null) return;
                    var args = new InputBoxValidatingArgs { Text = text.Text };
                    validator(form, args);
                    if (args.Cancel)
                    {
                        error.Text = args.Message;
                        // Cancelling the close keeps the dialog open with the typed text, so the
                        // user can correct it after reading the message.
                        e.Cancel = true;
                    }
                };
                bool confirmed = form.ShowDialog() == DialogResult.OK;
                // Text is null on cancel, never the default text.
                return new InputBoxResult { OK = confirmed, Text = confirmed ? text.Text : null };
            }
        }
    }
}
