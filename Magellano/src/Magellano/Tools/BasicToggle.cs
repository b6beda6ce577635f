/*
 * Draws a CheckBox as a pill-shaped switch with a round knob and an optional on/off label. OnPaint
 * paints the background, then OnPaintForeground strokes and fills a rounded outline built by
 * Create. It places the knob left or right by Checked and draws the label unless HideText is set.
 * The focus, mouse and keyboard overrides only set the isHovered, isPressed and isFocused flags
 * and invalidate, so each state change shows up through the colour choice on the next paint. Text
 * and GetPreferredSize both use translate(Checked), so the label and the control width follow the
 * checked state.
 */
using valnoLio;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Magellano.Tools
{
    [ToolboxBitmap(typeof(CheckBox))]
    class BasicToggle : CheckBox
    {

        /// <summary>
        /// While the control has focus this stays true, because OnMouseLeave clears it only when
        /// isFocused is false.
        /// </summary>
        private bool isHovered;
        private bool isPressed;
        private bool isFocused;
        private bool hideText;
        /// <summary>
        /// Set by HideText when the value actually changes; it tells OnPaint to resize the control
        /// to PreferredSize.
        /// </summary>
        private bool resetSize;

        #region Control Properties
        /// <summary>
        /// The getter ignores any stored text and always returns the label for the current Checked
        /// value.
        /// </summary>
        [Browsable(false)]
        public override string Text { get { return translate(this.Checked); } }

        public bool HideText
        {
            get { return hideText; }
            set
            {
                // This is recomputed on every set, so assigning the unchanged value before a paint
                // clears a pending resize.
                resetSize = (hideText != value);
                hideText = value;
                this.Invalidate();
            }
        }
        #endregion

        public BasicToggle()
        {
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.SupportsTransparentBackColor |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer,
                          true);

            this.Name = "BasicToggle";

            hideText = false;
            resetSize = false;
        }

        #region Custom Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (this.GetStyle(ControlStyles.AllPaintingInWmPaint))
                    this.OnPaintBackground(e);

                OnPaintForeground(e);

                // With HideText on, PreferredSize gives a width of 45; otherwise it gives the
                // measured label width plus 55.
                if (resetSize)
                    this.Size = this.PreferredSize;
            }
            catch
            {
                // Any exception during painting just schedules another paint.
                this.Invalidate();
            }
        }

        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
            Color borderColor, indicatorColor, textColor;
            // Outline from (1,1) to (42,18) with 8-pixel corner radius.
            GraphicsPath Path = Create(1, 1, 41, 17, 8);       // TOGGLE PADDED SIZE

            // Branch order decides the look. Enabled, unchecked and not pressed is always white,
            // even when hovered. Hovered and checked is light blue, disabled is grey, and pressed
            // is dim grey. Whatever is left (enabled, checked, not pressed, not hovered) is
            // DodgerBlue.
            if (!isPressed && !Checked && this.Enabled)
            { borderColor = Color.Black; indicatorColor = Color.White; textColor = Color.Black; }
            else if (!isPressed && isHovered && Checked && this.Enabled)
            { borderColor = Color.LightSkyBlue; indicatorColor = Color.LightSkyBlue; textColor = Color.White; }
            else if (!this.Enabled)
            { borderColor = Color.DimGray; indicatorColor = Color.White; textColor = Color.DimGray; }
            else if (isPressed)
            { borderColor = Color.DimGray; indicatorColor = Color.DimGray; textColor = Color.White; }
            else
            { borderColor = Color.DodgerBlue; indicatorColor = Color.DodgerBlue; textColor = Color.White; }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen BorderPen = new Pen(borderColor, 3f))
            {
                e.Graphics.DrawPath(BorderPen, Path);
            }


            // The fill comes after the border, so it covers the inner half of the 3-pixel stroke.
            using (SolidBrush F = new SolidBrush(indicatorColor))
            {
                e.Graphics.FillPath(F, Path);
            }

            using (SolidBrush X = new SolidBrush(textColor))
            {
                // The 11x11 knob sits at y 4 and x 6 or 27. In the checked position its right edge
                // is at 38, inside the outline's right edge at 42.
                e.Graphics.FillEllipse(X, Checked ? 27 : 6, 4, 11, 11);
            }

            if (!hideText)
            {
                // The label starts at x 55, right of the outline, and its width comes from
                // MeasureString.
                Rectangle textRect = new Rectangle(55, -1, (int)e.Graphics.MeasureString(Text, this.Font).Width, this.ClientRectangle.Height);
                TextRenderer.DrawText(e.Graphics, Text, this.Font, textRect, this.ForeColor);
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle clockwise from the top-left, with 90-degree arcs in
        /// diameter-sized squares joined by straight edges inset by radius. Example: with
        /// (1,1,41,17,8), right is 42 and bottom is 18. The top edge runs from 9 to 34, and the
        /// top-right arc square starts at x 26.
        /// </summary>
        public static GraphicsPath Create(int x, int y, int width, int height, int radius)
        {
            var diameter = radius * 2;
            var size = new Size(diameter, diameter);

            var right = x + width;
            var bottom = y + height;

            var horizontalLineEnd = right - radius;
            var verticalLineEnd = bottom - radius;

            var horizontalLineStart = x + radius;
            var verticalLineStart = y + radius;
            #region
            var arc = new Rectangle(x, y, diameter, diameter);

            var path = new GraphicsPath();
            path.StartFigure();

            // Top-Left
            path.AddArc(arc, 180, 90);

            // Top-Line
            path.AddLine(horizontalLineStart, y, horizontalLineEnd, y);

            // Top-Right
            arc.X = right - diameter;
            // The arc square is moved one coordinate per corner, so it steps through top-right,
            // bottom-right and bottom-left in turn.
            path.AddArc(arc, 270, 90);

            // Right-Line
            path.AddLine(right, verticalLineStart, right, verticalLineEnd);

            // Bottom-Right
            arc.Y = bottom - diameter;
            path.AddArc(arc, 0, 90);

            // Bottom-Line
            path.AddLine(horizontalLineEnd, bottom, horizontalLineStart, bottom);

            // Bottom-Left
            arc.X = x;
            path.AddArc(arc, 90, 90);

            // Left-Line
            path.AddLine(x, verticalLineEnd, x, verticalLineStart);

            path.CloseFigure();
            #endregion
            return path;
        }
        #endregion

        #region Custom Events
        /// <summary>
        /// Focus gives the control its hovered colours.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            isFocused = true;
            isHovered = true;
            this.Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            isFocused = false;
            isHovered = false;
            isPressed = false;
            this.Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            isFocused = true;
            isHovered = true;
            this.Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            isFocused = false;
            isHovered = false;
            isPressed = false;
            this.Invalidate();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Holding Space shows the pressed colours.
            if (e.KeyCode == Keys.Space)
            {
                isHovered = true;
                isPressed = true;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            this.Invalidate();
            base.OnKeyUp(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            isHovered = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isPressed = true;
                this.Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            isPressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // While focused, the hover look stays after the mouse leaves.
            if (!isFocused)
            {
                isHovered = false;
            }
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Invalidate();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            // If the parent takes focus, this control gets OnLeave and OnLostFocus, which clear
            // its hover and pressed flags.
            if (this.Parent != null)
                this.Parent.Focus();
            this.Invalidate();
        }
        #endregion

        public override Size GetPreferredSize(Size proposedSize)
        {
            // The base result is discarded; the size comes only from the label.
            base.GetPreferredSize(proposedSize);

            Size size;
            using (Graphics g = this.CreateGraphics())
            {
                // The unbounded proposal measures the label on a single line.
                proposedSize = new Size(int.MaxValue, int.MaxValue);
                size = TextRenderer.MeasureText(g, translate(this.Checked), this.Font, proposedSize, TextFormatFlags.Default);
                size.Width += 55;
            }
            // Height is fixed at 20, and a hidden label gives width 45 whatever the text.
            size.Height = 20;
            if (hideText) size.Width = 45;

            return size;
        }

        /// <summary>
        /// Text and GetPreferredSize both call this, so painting and sizing share one label.
        /// </summary>
        private string translate(bool state)    // Translate the toggle to human
        {
            return state ? LocMain.ToggleOn : LocMain.ToggleOff;
        }
    }
}
