/*
 * A tab control that keeps its tabs on the left at a fixed size and paints itself in one of two
 * looks. Its property setters clamp or override the base settings. Size mode and alignment are
 * forced, ItemSize is exposed with width and height swapped and held to minimums, and the
 * VisualStudio style locks text alignment and borders. Mouse movement repaints the control so that
 * hover highlighting follows the pointer. OnPaint picks DefaultStyle or NewStyle, and each draws
 * the whole control into an off-screen bitmap that is then copied to the screen in one step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;

namespace Magellano.Tools
{
    [ToolboxBitmap(typeof(TabControl))]
    internal class VerticalTabControl : TabControl
    {
        public enum AppearanceStyle
        {
            Default = 0,
            VisualStudio = 1
        }

        /// <summary>
        /// _drawBorders is set through BorderStyle, _style picks the painter and limits other
        /// setters, and _textAlign feeds the StringFormat in both painters.
        /// </summary>
        private bool _drawBorders;
        private AppearanceStyle _style;
        private StringAlignment _textAlign;

        public VerticalTabControl()
        {
            // UserPaint with Opaque and AllPaintingInWmPaint leaves all drawing to OnPaint with no
            // background erase, and ResizeRedraw repaints on every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);

            DoubleBuffered = true;

            //Default style control
            SizeMode = TabSizeMode.Fixed;
            // base.ItemSize is set directly because the public ItemSize swaps its dimensions. Here
            // base width 43 is the tab's height and 170 is its width, as the getter shows.
            base.ItemSize = new Size(43, 170);
            Size = new Size(500, 300);
            // Replaces the font with a regular-style copy of the same family and size.
            Font = new Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Regular);
        }

        /// <summary>
        /// Alignment is set once the handle exists, and its setter stores Left whatever value it is
        /// given.
        /// </summary>
        protected override void CreateHandle()
        {
            base.CreateHandle();
            Alignment = TabAlignment.Left;
        }

        #region Properties
        /// <summary>
        /// Hidden from the designer and the editor, and any assignment, the constructor's included,
        /// stores Fixed.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new TabSizeMode SizeMode
        {
            get { return base.SizeMode; }
            set { base.SizeMode = TabSizeMode.Fixed; }
        }

        /// <summary>
        /// Hidden the same way, and any assignment stores Left.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new TabAlignment Alignment
        {
            get { return base.Alignment; }
            set { base.Alignment = TabAlignment.Left; }
        }

        /// <summary>
        /// Ignored while the VisualStudio style is active. Far becomes Near, so only Near and
        /// Center reach the painters.
        /// </summary>
        [Category("Appearance")]
        public StringAlignment TabTextAlignment
        {
            get { return _textAlign; }
            set
            {
                //if font style visualstudio disable alignment
                if (_style == AppearanceStyle.VisualStudio)
                    return;

                if (value == StringAlignment.Far)
                    value = StringAlignment.Near;

                _textAlign = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Only a flag is stored. None and Fixed3D both turn borders off, the VisualStudio style
        /// forces None, and the getter reports FixedSingle whenever the flag is on. Only
        /// DefaultStyle reads the flag.
        /// </summary>
        [Category("Appearance")]
        public new BorderStyle BorderStyle
        {
            get
            {
                if (!_drawBorders)
                    return BorderStyle.None;
                else
                    return BorderStyle.FixedSingle;
            }

            set
            {
                //if font style visualstudio disable borderstyle
                if (_style == AppearanceStyle.VisualStudio)
                    value = BorderStyle.None;

                //not support fixed3D
                if (value == BorderStyle.Fixed3D)
                    value = BorderStyle.None;

                _drawBorders = (value != BorderStyle.None);

                Invalidate();
            }
        }

        /// <summary>
        /// Switching style sets the base width, which is the tab height, to 43 or 25 and resets
        /// Padding. It keeps the tab width but raises it to at least 170. VisualStudio also resets
        /// the text alignment to Near. Because the other setters check _style, set this before
        /// TabTextAlignment and BorderStyle.
        /// </summary>
        [Category("Appearance")]
        public AppearanceStyle DisplayStyle
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;

                if (value == AppearanceStyle.Default)
                {
                    base.ItemSize = new Size(43, base.ItemSize.Height < 170 ? 170 : base.ItemSize.Height);
                    Padding = new Point(6, 3);
                }
                else
                {
                    base.ItemSize = new Size(25, base.ItemSize.Height < 170 ? 170 : base.ItemSize.Height);
                    Padding = new Point(6, 0);
                    _textAlign = StringAlignment.Near;
                }
            }
        }

        /// <summary>
        /// Width and Height are swapped against the base, so Width is the tab's visible width.
        /// Setting clamps the height to at least 43 in Default or 25 in VisualStudio, and the width
        /// to at least 170. For example, setting 120x20 in Default stores base 43x170 and reads
        /// back as 170x43.
        /// </summary>
        [Category("Appearance")]
        public new Size ItemSize
        {
            get
            {
                return new Size(base.ItemSize.Height, base.ItemSize.Width);
            }
            set
            {
                if (_style == AppearanceStyle.Default)
                    value.Height = (value.Height < 43) ? 43 : value.Height;
                else
                    value.Height = (value.Height < 25) ? 25 : value.Height;

                base.ItemSize = new Size(value.Height, (value.Width < 170) ? 170 : value.Width);
            }
        }
        #endregion
        
        #region Events

        /// <summary>
        /// Each move repaints so the painters can check again which tab the pointer is over; in the
        /// designer this is skipped.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.DesignMode)
                Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (!this.DesignMode)
                Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.DesignMode)
                Invalidate();
        }
        
        /// <summary>
        /// Base painting is not called, so the chosen painter draws everything.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_style == AppearanceStyle.Default)
                DefaultStyle(e);
            else
                NewStyle(e);
        }

        #endregion
        
        #region Fuctions

        /// <summary>
        /// The light look draws a pale strip, optional page borders, a separator, then the tabs.
        /// The selected tab is boxed, shown in bold, and marked by a white left-pointing triangle
        /// over the separator.
        /// </summary>
        private void DefaultStyle(PaintEventArgs e)
        {

            // Everything is drawn into this bitmap and copied once at the end, then the bitmap and
            // its graphics are disposed.
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            Graphics gfx = Graphics.FromImage(bmp);

            // Text alignment 
            StringFormat format = new StringFormat
            {
                Alignment = _textAlign,
                LineAlignment = StringAlignment.Center
            };

            // Paints the selected page white to match the look. The empty catch covers SelectedTab
            // being null when there are no tabs.
            try { SelectedTab.BackColor = Color.White; } catch { }

            // ItemSize.Width is the public, swapped value, which is the tab width. At the default
            // 170 the strip covers x from 0 to 173.
            gfx.Clear(Color.White);

            //Background menu
            gfx.FillRectangle(new SolidBrush(Color.FromArgb(246, 248, 252)),
                new Rectangle(0, 0, ItemSize.Width + 4, this.Height));

            //Border drawing
            if (_drawBorders)
            {
                // Right, top and bottom borders of the page area; the left side is the separator
                // drawn next, whatever the flag.
                gfx.DrawLine(new Pen(Color.FromArgb(170, 187, 204)),
                    new Point(this.Width - 1, 0),
                    new Point(this.Width - 1, this.Height - 1));

                gfx.DrawLine(new Pen(Color.FromArgb(170, 187, 204)),
                    new Point(ItemSize.Width + 1, 0),
                    new Point(this.Width - 1, 0));

                gfx.DrawLine(new Pen(Color.FromArgb(170, 187, 204)),
                    new Point(ItemSize.Width + 3, this.Height - 1),
                    new Point(this.Width - 1, this.Height - 1));
            }

            //Delimiter from tab area and area with no tab area
            gfx.DrawLine(new Pen(Color.FromArgb(170, 187, 204)),
                new Point(ItemSize.Width + 3, 0),
                new Point(ItemSize.Width + 3, 999));

            //Drawing tabs
            for (int i = 0; i < TabCount; i++)
            {
                if (i == SelectedIndex)
                {
                    //Pressed state
                    Rectangle selectedRECT = new Rectangle(
                        new Point(GetTabRect(i).Location.X - 2, GetTabRect(i).Location.Y - 2),
                        new Size(GetTabRect(i).Width + 3, GetTabRect(i).Height - 1));

                    // The box is the tab rectangle moved 2 pixels up and left, made 3 wider and 1
                    // shorter. The text area is inset by Padding, (6,3) in this style, on the left
                    // and top only.
                    Rectangle selectedRECTText = new Rectangle(
                        new Point(selectedRECT.X + Padding.X, selectedRECT.Y + Padding.Y),
                        new Size(selectedRECT.Width - Padding.X, selectedRECT.Height - Padding.Y));

                    //Gradient rectangle
                    gfx.FillRectangle(new SolidBrush(Color.FromArgb(232, 232, 240)), selectedRECT);

                    //Border vertical tab                          
                    gfx.DrawRectangle(new Pen(Color.FromArgb(170, 187, 204)), selectedRECT);

                    //Cross
                    gfx.SmoothingMode = SmoothingMode.HighQuality;
                    // Centres a 13-pixel-tall triangle on the box. A 42-pixel box gives
                    // (42-13)/2-1 = 13, so the triangle runs from 13 to 26 below the tab top, with
                    // its tip at 19.
                    int y = ((selectedRECT.Height - 13) / 2) - 1;


                    Point[] points =
                    {
                            new Point(ItemSize.Width - 3, GetTabRect(i).Location.Y + y + 6),
                            new Point(ItemSize.Width + 4,GetTabRect(i).Location.Y + y),
                            new Point(ItemSize.Width + 4,GetTabRect(i).Location.Y + y  + 12+1)
                    };

                    gfx.SmoothingMode = SmoothingMode.AntiAlias;
                    gfx.FillPolygon(new SolidBrush(Color.White), points);
                    gfx.DrawPolygon(new Pen(Color.FromArgb(170, 187, 204)), points);


                    //Draw images if exist
                    if (ImageList != null)
                    {
                        // An ImageIndex outside the list throws and the empty catch skips the
                        // image. A drawn image sits 8 pixels in, and the text area moves 24 pixels
                        // right to make room.
                        try
                        {
                            if (ImageList.Images[TabPages[i].ImageIndex] != null)
                            {
                                gfx.DrawImage(ImageList.Images[TabPages[i].ImageIndex],
                                    new Point(selectedRECT.Location.X + 8, selectedRECT.Location.Y + 6));
                                selectedRECTText.X += 24;
                                selectedRECTText.Width -= 24;
                            }
                        }
                        catch { }

                    }

                    // Text drawing
                    gfx.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    // A literal backslash-n in the tab text becomes a line break, so captions can
                    // span two lines.
                    gfx.DrawString(TabPages[i].Text.Replace("\\n", Environment.NewLine),
                        new Font(Font.FontFamily, Font.Size, System.Drawing.FontStyle.Bold),
                        Brushes.DimGray,
                        selectedRECTText,
                        format);

                    // Two short lines in a lighter colour touch the box's top-left and bottom-left
                    // corners.
                    gfx.DrawLine(new Pen(Color.FromArgb(200, 200, 250)),
                        new Point(selectedRECT.Location.X - 1, selectedRECT.Location.Y - 1),
                        new Point(selectedRECT.Location.X, selectedRECT.Location.Y));

                    gfx.DrawLine(new Pen(Color.FromArgb(200, 200, 250)),
                        new Point(selectedRECT.Location.X - 1, selectedRECT.Bottom - 1),
                        new Point(selectedRECT.Location.X, selectedRECT.Bottom));
                }
                else
                {
                    Rectangle normalRECT = new Rectangle(
                        new Point(GetTabRect(i).Location.X - 2, GetTabRect(i).Location.Y - 2),
                        new Size(GetTabRect(i).Width + 3, GetTabRect(i).Height - 1));

                    Rectangle normalRECTText = new Rectangle(
                        new Point(normalRECT.X + Padding.X, normalRECT.Y + Padding.Y),
                        new Size(normalRECT.Width - Padding.X, normalRECT.Height - Padding.Y));

                    // Hover is tested against the pointer's current position on each paint.
                    if (normalRECT.Contains(PointToClient(MousePosition)) && !this.DesignMode)
                        //Mouse hover
                        gfx.FillRectangle(new SolidBrush(Color.FromArgb(230, 235, 247)), normalRECT);
                    else
                        //Normal state
                        gfx.FillRectangle(new SolidBrush(Color.FromArgb(246, 248, 252)), normalRECT);

                    // A line on each unselected tab's right edge, next to the separator.
                    gfx.DrawLine(new Pen(Color.FromArgb(170, 187, 204)),
                        new Point(normalRECT.Right, normalRECT.Top),
                        new Point(normalRECT.Right, normalRECT.Bottom));

                    //Draw images if exist
                    if (ImageList != null)
                    {
                        try
                        {
                            if (ImageList.Images[TabPages[i].ImageIndex] != null)
                            {
                                gfx.DrawImage(ImageList.Images[TabPages[i].ImageIndex],
                                    new Point(normalRECT.Location.X + 8, normalRECT.Location.Y + 6));
                                normalRECTText.X += 24;
                                normalRECTText.Width -= 24;
                            }
                        }
                        catch { }
                    }

                    // Text drawing
                    gfx.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    gfx.DrawString(TabPages[i].Text.Replace("\\n", Environment.NewLine),
                        Font,
                        Brushes.DimGray,
                        normalRECTText,
                        format);

                }
            }

            // The finished bitmap covers the whole control in one draw.
            e.Graphics.DrawImage(bmp, 0, 0);
            gfx.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// A flat look on the system control colour with no borders, separator or images. The
        /// selected tab is filled blue with white text and has a blue triangle on its right
        /// pointing out of the strip. A hovered tab turns white.
        /// </summary>
        private void NewStyle(PaintEventArgs e)
        {

            Bitmap bmp = new Bitmap(this.Width, this.Height);
            Graphics gfx = Graphics.FromImage(bmp);

            // Text alignment 
            StringFormat format = new StringFormat
            {
                Alignment = _textAlign,
                LineAlignment = StringAlignment.Center
            };

            // Matches the page to the background; the empty catch covers having no tabs.
            try { SelectedTab.BackColor = SystemColors.Control; } catch { }

            gfx.Clear(SystemColors.Control);

            //Background menu
            gfx.FillRectangle(new SolidBrush(SystemColors.Control),
                new Rectangle(0, 0, ItemSize.Width + 4, this.Height));

            //Drawing tabs
            for (int i = 0; i < TabCount; i++)
            {
                if (i == SelectedIndex)
                {
                    //Pressed state
                    Rectangle selectedRECT = new Rectangle(
                        new Point(GetTabRect(i).Location.X + 7, GetTabRect(i).Location.Y + 4),
                        new Size(GetTabRect(i).Width - 11, GetTabRect(i).Height - 1));

                    // Boxes sit 7 pixels in from the tab's left and 4 pixels down, and are 11
                    // narrower and 1 shorter than the tab rectangle.
                    Rectangle selectedRECTText = new Rectangle(
                        new Point(selectedRECT.X + Padding.X, selectedRECT.Y + Padding.Y),
                        new Size(selectedRECT.Width - Padding.X, selectedRECT.Height - Padding.Y));

                    gfx.FillRectangle(new SolidBrush(Color.FromArgb(0x33, 0x99, 0xFF)), selectedRECT);

                    //Cross
                    int y = ((selectedRECT.Height - 13) / 2) + 3 + 1;



                    // y equals (box height - 13)/2 + 4, which centres the triangle on a box that
                    // starts 4 pixels below the tab top. A 42-pixel box gives 18, so the tip is 24
                    // pixels down.
                    Point[] points =
                    {
                            new Point(ItemSize.Width + 4, GetTabRect(i).Location.Y + y + 6),
                            new Point(ItemSize.Width - 3,GetTabRect(i).Location.Y + y),
                            new Point(ItemSize.Width - 3,GetTabRect(i).Location.Y + y  + 12 + 1)
                    };

                    gfx.SmoothingMode = SmoothingMode.AntiAlias;
                    gfx.FillPolygon(new SolidBrush(Color.FromArgb(0x33, 0x99, 0xFF)), points);

                    // Text drawing
                    gfx.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    gfx.DrawString(TabPages[i].Text.Replace("\\n", Environment.NewLine),
                        Font,
                        Brushes.White,
                        selectedRECTText,
                        format);
                }
                else
                {
                    Rectangle normalRECT = new Rectangle(
                        new Point(GetTabRect(i).Location.X + 7, GetTabRect(i).Location.Y + 4),
                        new Size(GetTabRect(i).Width - 11, GetTabRect(i).Height - 1));

                    Rectangle normalRECTText = new Rectangle(
                        new Point(normalRECT.X + Padding.X, normalRECT.Y + Padding.Y),
                        new Size(normalRECT.Width - Padding.X, normalRECT.Height - Padding.Y));

                    // Hovered tabs turn white against the control-coloured background.
                    if (normalRECT.Contains(PointToClient(MousePosition)) && !this.DesignMode)
                    {
                        //Mouse hover
                        gfx.FillRectangle(new SolidBrush(Color.White), normalRECT);
                    }
                    else
                        //Normal state
                        gfx.FillRectangle(new SolidBrush(SystemColors.Control), normalRECT);

                    // Text drawing
                    gfx.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    gfx.DrawString(TabPages[i].Text.Replace("\\n", Environment.NewLine),
                        Font,
                        Brushes.Black,
                        normalRECTText,
                        format);

                }
            }

            // Copies the finished bitmap over the whole control, as in DefaultStyle.
            e.Graphics.DrawImage(bmp, 0, 0);
            gfx.Dispose();
            bmp.Dispose();
        }
        
        #endregion
    }
}
