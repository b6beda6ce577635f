using System.Windows.Forms;

namespace Magellano
{
    /// <summary>
    /// A message box that closes by itself after some seconds, as if its default button was pressed.
    /// </summary>
    public static class AutoClosingMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, int seconds, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (var timer = new Timer { Interval = seconds * 1000 })
            {
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    foreach (Form form in Application.OpenForms)
                        if (form.Text == caption && form.Modal) { form.Close(); break; }
                };
                timer.Start();
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
