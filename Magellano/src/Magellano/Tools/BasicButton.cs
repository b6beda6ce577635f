using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Controls;

namespace Magellano.Tools
{
    /// <summary>
    /// A row of the input boxes: a caption over one button, which raises ButtonClick.
    /// </summary>
    public class BasicButton : UserControl
    {
        /// <summary>
        /// Fixed positions put the caption above the button.
        /// </summary>
        readonly MetroLabel tCaption = new MetroLabel { AutoSize = true, ForeColor = Color.SteelBlue, UseCustomForeColor = true, Location = new Point(7, 4) };
        readonly Button button = new Button { Location = new Point(10, 26), AutoSize = true, FlatStyle = FlatStyle.Flat, BackColor = Color.Gainsboro };

        public event EventHandler ButtonClick;

        public BasicButton()
        {
            Controls.Add(tCaption);
            Controls.Add(button);
            // Re-raised with this control as the sender, so handlers see the BasicButton rather
            // than the inner Button.
            button.Click += (s, e) => ButtonClick?.Invoke(this, e);
        }

        public string Caption { get => tCaption.Text; set => tCaption.Text = value; }

        public void Setup(string caption, string buttonText)
        {
            Caption = caption;
            button.Text = buttonText;
        }
    }
}
