/*
 * Draws a white tooltip with a one-pixel border itself: at Popup it measures the text against
 * MaximumSize to size the tooltip, then at Draw it paints that text in the same fixed font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public class BasicToolTip : ToolTip
    {
        private Font font = new Font("Microsoft Sans Serif", 9);
        /// <summary>
        /// Width and height bound the text measurement in Popup, so longer text wraps within 600
        /// pixels.
        /// </summary>
        private Size proposedSize = new Size(600, 600);

        public BasicToolTip()
        {
            BackColor = Color.White;
            ForeColor = Color.Black;

            this.Draw += new DrawToolTipEventHandler(BasicToolTip_Draw);
            this.Popup += new PopupEventHandler(BasicToolTip_Popup);
            // Without OwnerDraw the Draw handler is not raised and the default rendering is used.
            this.OwnerDraw = true;
        }

        public Font Font
        {
            get { return font; }
            // Assigned values are ignored, so Popup and Draw keep measuring and painting with the
            // same font.
            set { /* can not do this ... */}
        }

        public Size MaximumSize
        {
            get { return proposedSize; }
            set { proposedSize = value; }
        }

        private void BasicToolTip_Popup(object sender, PopupEventArgs e)
        {
            Size sz = TextRenderer.MeasureText(this.GetToolTip(e.AssociatedControl),
                                            font, proposedSize, TextFormatFlags.NoPadding);
            // Extra space holds the text offset and border, so a measured 200x15 becomes 210x26.
            sz.Width += 10;
            sz.Height += 11;

            e.ToolTipSize = sz;
        }

        private void BasicToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            // Border and text are both drawn in ForeColor.
            SolidBrush backBrush = new SolidBrush(ForeColor);
            Pen borderPen = new Pen(ForeColor);
            Rectangle r = new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1));
            RectangleF txtRect = new RectangleF(new PointF(6,4), new SizeF(e.Bounds.Width, e.Bounds.Height));

            e.DrawBackground();
            e.Graphics.DrawRectangle(borderPen, r);
            
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            e.Graphics.DrawString(e.ToolTipText, font, backBrush, txtRect);
        }
    }
}
