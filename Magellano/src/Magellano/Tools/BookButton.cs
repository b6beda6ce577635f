/*
 * Paints a fixed-size flat button as a coloured book or ring-bound copybook shape, with its
 * caption drawn inside the cover. The constructor fixes the size, font, colours and flat styling,
 * and the Button properties that would disturb that look are shadowed by read-only, hidden
 * versions. On each paint, OnPaint clears to the parent's background and fills the outline from
 * GetGraphicsPath for the chosen BookStyle. For a copybook it then overlays the ring bars, and it
 * draws the text after FixString has inserted breaks at hyphens. Mouse enter and leave switch the
 * form's cursor and request a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
	public class BookButton: Button
	{
		#region Properties to Hide
		/// <summary>
		/// Each shadow below is getter-only and non-browsable, so the designer and IntelliSense do
		/// not offer it, and code typed as BookButton cannot assign it. The constructor sets the
		/// real values through base, and several getters report a fixed value such as null or false
		/// instead of reading base.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new bool AutoSize { get { return false; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Color BackColor { get { return base.BackColor; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Image BackgroundImage { get { return null; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new ImageLayout BackgroundImageLayout { get { return ImageLayout.None; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new FlatButtonAppearance FlatAppearance { get { return base.FlatAppearance; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new FlatStyle FlatStyle { get { return base.FlatStyle; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Font Font { get { return base.Font; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Color ForeColor { get { return base.ForeColor; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new int Height { get { return base.Height; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Image Image { get { return null; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new ContentAlignment ImageAlign { get { return ContentAlignment.MiddleCenter; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new int ImageIndex { get { return -1; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new string ImageKey { get { return null; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Size MaximumSize { get { return base.MaximumSize; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Size MinimumSize { get { return base.MinimumSize; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Padding Padding { get { return new Padding(); } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new Size Size { get { return base.Size; } }
		[
			Browsable(false),
			EditorBrowsable(EditorBrowsableState.Never)
		]
		public new TextImageRelation TextImageRelation { get { return TextImageRelation.Overlay; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new bool UseVisualStyleBackColor { get { return false; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new int Width { get { return base.Width; } }
		#endregion

		#region Additional Properties
		/// <summary>
		/// BookColor and BookStyle only store their value in the field that OnPaint reads on its
		/// next pass.
		/// </summary>
		[Category("Appearance"), RefreshProperties(RefreshProperties.All)]
		public Color BookColor
		{
			get { return _bookColor; }
			set { _bookColor = value; }
		}
		[Category("Appearance"), RefreshProperties(RefreshProperties.All)]
		public BookStyle BookStyle
		{
			get { return _style; }
			set { _style = value; }
		}
		[Category("Data"), RefreshProperties(RefreshProperties.All)]
		public string Link
		{
			get { return _link; }
			set { _link = value; }
		}

		private Color _bookColor = Color.Orange;
		private BookStyle _style = BookStyle.Book;
		private StringAlignment _align = StringAlignment.Center;

		/// <summary>
		/// Shadows Button.TextAlign with a horizontal StringAlignment, which OnPaint passes to its
		/// StringFormat. The setter also keeps base.TextAlign on the matching top-row
		/// ContentAlignment, with Near and any other value mapping to TopLeft.
		/// </summary>
		public new StringAlignment TextAlign
		{
			get { return _align; }
			set
			{
				_align = value;
				if (value == StringAlignment.Center)
				{
					base.TextAlign = ContentAlignment.TopCenter;
				}
				else if (value == StringAlignment.Far)
				{
					base.TextAlign = ContentAlignment.TopRight;
				}
				else
				{
					base.TextAlign = ContentAlignment.TopLeft;
				}
			}
		}

		private string _link = null;
		#endregion

		public BookButton()
			: base()
		{
			this.Margin = new Padding(0, 7, 12, 7);
			base.FlatStyle = FlatStyle.Flat;
			base.FlatAppearance.BorderSize = 0;
			base.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			base.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			base.AutoSize = false;
			// Equal Size, MinimumSize and MaximumSize lock the control to the 148 by 166 area that
			// the fixed coordinates in GetGraphicsPath and GetCopyBookRings span, which is x up to
			// 147 and y up to 165.
			base.Size = new Size(148, 166);
			base.MinimumSize = new Size(148, 166);
			base.MaximumSize = new Size(148, 166);
			base.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Regular);
			base.TextAlign = ContentAlignment.TopCenter;
			base.BackColor = System.Drawing.Color.Transparent;
			base.ForeColor = Color.DimGray;
			base.UseVisualStyleBackColor = false;
		}

		private GraphicsPath GetGraphicsPath(BookStyle style)
		{
			GraphicsPath path = new GraphicsPath();

			// The Book style uses two figures spanning y 0 to 165 with rounded corners: a narrow
			// strip from x 0 to 14 and the cover from x 19 to 147, leaving a 5-pixel unfilled gap
			// between them.
			if (style == BookStyle.Book)
			{
				path.StartFigure();
				path.AddLine(14, 165, 9, 165);
				path.AddArc(0, 147, 18, 18, 90, 90);
				path.AddLine(0, 156, 0, 9);
				path.AddArc(0, 0, 9, 9, 180, 90);
				path.AddLine(9, 0, 14, 0);
				path.CloseFigure();
				path.StartFigure();
				path.AddLine(19, 0, 138, 0);
				path.AddArc(129, 0, 18, 18, 275, 90);
				path.AddLine(147, 9, 147, 156);
				path.AddArc(129, 146, 18, 18, 0, 90);
				path.AddLine(139, 165, 19, 165);
				path.CloseFigure();
			}
			else
			{
				// The CopyBook style is one figure from x 8 to 139 whose left edge is traced
				// bottom to top and broken by nine notches. Each AddLine runs the edge up to a
				// notch's bottom, for example from 156 to 150, and the notch returns the pen 6
				// pixels higher (144), where the next segment resumes.
				path.StartFigure();
				path.AddLine(8, 18, 8, 8);
				path.AddArc(8, 0, 18, 18, 180, 90);
				path.AddLine(17, 0, 130, 0);
				path.AddArc(121, 0, 18, 18, 275, 90);
				path.AddLine(139, 9, 139, 158);
				path.AddArc(121, 147, 18, 18, 0, 90);
				path.AddLine(130, 165, 17, 165);
				path.AddArc(8, 147, 18, 18, 90, 90);
				path.AddLine(8, 156, 8, 150);
				// Passing true connects the notch to the current figure instead of starting a new
				// one, so it is cut out of the single filled shape.
				path.AddPath(GetCopyBookHole(new Point(8, 150)), true);
				path.AddLine(8, 144, 8, 133);
				path.AddPath(GetCopyBookHole(new Point(8, 133)), true);
				path.AddLine(8, 127, 8, 117);
				path.AddPath(GetCopyBookHole(new Point(8, 117)), true);
				path.AddLine(8, 111, 8, 102);
				path.AddPath(GetCopyBookHole(new Point(8, 102)), true);
				path.AddLine(8, 96, 8, 86);
				path.AddPath(GetCopyBookHole(new Point(8, 86)), true);
				path.AddLine(8, 80, 8, 70);
				path.AddPath(GetCopyBookHole(new Point(8, 70)), true);
				path.AddLine(8, 64, 8, 54);
				path.AddPath(GetCopyBookHole(new Point(8, 54)), true);
				path.AddLine(8, 48, 8, 38);
				path.AddPath(GetCopyBookHole(new Point(8, 38)), true);
				path.AddLine(8, 32, 8, 22);
				path.AddPath(GetCopyBookHole(new Point(8, 22)), true);
				path.CloseFigure();
			}

			return path;
		}

		/// <summary>
		/// Builds an open notch whose bottom-left corner is the given point: a 7-pixel line inward,
		/// a 230-degree counter-clockwise arc in an 8 by 8 box, then a line back out 6 pixels
		/// higher. For (8, 150) it runs from (8,150) to (15,150), around the arc, and ends at
		/// (8,144).
		/// </summary>
		private GraphicsPath GetCopyBookHole(Point bottomleft)
		{
			GraphicsPath path = new GraphicsPath();

			path.AddLine(bottomleft.X, bottomleft.Y, bottomleft.X + 7, bottomleft.Y);
			path.AddArc(bottomleft.X + 6, bottomleft.Y - 7, 8, 8, 95, -230);
			path.AddLine(bottomleft.X + 7, bottomleft.Y - 6, bottomleft.X, bottomleft.Y - 6);

			return path;
		}

		/// <summary>
		/// Builds nine 19 by 2 bars starting at x 0, each lying across one notch. For example, the
		/// bar at y 146 to 148 sits inside the notch spanning 144 to 150, and it reaches left of
		/// the cover edge at x 8.
		/// </summary>
		private GraphicsPath GetCopyBookRings()
		{
			GraphicsPath path = new GraphicsPath();

			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 146, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 129, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 113, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 98, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 82, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 66, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 50, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 34, 19, 2));
			path.CloseFigure();
			path.StartFigure();
			path.AddRectangle(new Rectangle(0, 18, 19, 2));
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Inserts line breaks at hyphens so that hyphenated words wrap within width. Null, empty
		/// or hyphen-free text is returned unchanged and left to DrawString's own wrapping.
		/// </summary>
		private String FixString(string text, int width, Graphics g)
		{
			string result = string.Empty;
			string line = string.Empty;

			if (String.IsNullOrEmpty(text))
				return text;
			if (text.Contains("-") == false)
				return text;

			// Splits on spaces, then each word on hyphens, and grows two strings: result holds the
			// output, and line holds only the current output line, which is what gets measured.
			foreach (string word in text.Split(' '))
			{
				var pieces = word.Split('-');
				for( var i = 0; i < pieces.Length; i++)
				{
					// The trial includes a trailing hyphen, so a piece is accepted only if a
					// hyphen would still fit after it should the next piece break.
					if (g.MeasureString(line + pieces[i] + "-", this.Font).Width > width)
					{
						// line is empty only for the very first piece, when result is empty too,
						// so this assignment discards nothing.
						if (String.IsNullOrEmpty(line))
						{
							result = pieces[i];
						}
						else if (line.EndsWith(" "))
						{
							// When the piece starts a new word, the break goes at the space and
							// the trailing space is trimmed first. For example, with line "Old "
							// and "Old Maps-" too wide, result becomes "Old", a newline, then
							// "Maps".
							result = result.TrimEnd() + Environment.NewLine + pieces[i];
						}
						else
						{
							// When the piece is inside a hyphenated word, the break goes after a
							// hyphen that stays on the upper line.
							result = result + "-" + Environment.NewLine + pieces[i];
						}
						// line restarts with the piece that moved down, so later measurements
						// cover only the new line.
						line = pieces[i];
					}
					else
					{
						result = result + pieces[i];
						line = line + pieces[i];
					}
					
				}
				// Every word gets a trailing space, including the last one, which the final Trim
				// removes.
				result = result + " ";
				line = line + " ";
			}

			// Em dashes are not split points above; here they become plain hyphens for display.
			result = result.Replace("—", "-");

			return result.Trim();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// The cursor is set on the whole form, so it stays Hand until OnMouseLeave restores
			// Default.
			this.FindForm().Cursor = Cursors.Hand;
			this.Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			this.FindForm().Cursor = Cursors.Default;
			this.Invalidate();
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Does not call base.OnPaint, so Button draws neither its own face nor its own text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;
			// The text box starts at x 23 and is 120 pixels wide, which lies inside the cover in
			// either style; its width also drives FixString's breaks.
			Rectangle r = new Rectangle(new Point(23, 24), new Size(120, 88));

			// Clearing to the parent's colour shows through outside the outline, including the
			// notches and the gap beside the strip.
			g.Clear(this.Parent.BackColor);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			g.FillPath(new SolidBrush(_bookColor), GetGraphicsPath(_style));
			if (_style == BookStyle.CopyBook)
				g.FillPath(new SolidBrush(Color.DimGray), GetCopyBookRings());

			// A literal backslash-n sequence in Text becomes a space before wrapping, and
			// DrawString still wraps within r any line FixString left too long.
			g.DrawString(FixString(this.Text.Replace("\\n", " "), r.Width, g), this.Font, new SolidBrush(ForeColor), r, new StringFormat() { Alignment = _align });
		}
	}
}
