// Stand-in for Pdfium.Net SDK's WinForms viewer (Patagames.Pdf.Net.Controls.WinForms.PdfViewer): lays out the
// document's pages at their size (vertical, tiled or horizontal; fit width, fit page or zoom) and draws the page
// images PDFium renders, scrolls and pans them, and maps points between the window and the pages. No text layer.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Patagames.Pdf.Enums;

namespace Patagames.Pdf.Net.Controls.WinForms
{
    public enum MouseModes { SelectText, PanWindow, SelectTakeShapshot }

    public enum SizeModes { FitWidth, FitPage, Zoom }

    public enum ViewModes { Vertical, Horizontal, VerticalTiled }

    public class PdfViewer : UserControl
    {
        private const int Gap = 10;
        private PdfDocument document;
        private SizeModes sizeMode = SizeModes.FitWidth;
        private ViewModes viewMode = ViewModes.Vertical;
        private float zoom = 1;
        private int currentIndex;
        private Point panStart;
        private Rectangle[] rects = new Rectangle[0];
        private readonly System.Collections.Generic.Dictionary<int, PdfBitmap> images = new System.Collections.Generic.Dictionary<int, PdfBitmap>();

        public PdfViewer()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            BackColor = SystemColors.ControlDark;
        }

        public event EventHandler CurrentPageChanged;

        public PdfDocument Document => document;
        public MouseModes MouseMode { get; set; }
        public SizeModes SizeMode { get => sizeMode; set { sizeMode = value; UpdateLayout(); } }
        public ViewModes ViewMode { get => viewMode; set { viewMode = value; UpdateLayout(); } }
        public float Zoom { get => zoom; set { zoom = value; UpdateLayout(); } }
        public string SelectedText => "";
        public PdfPage CurrentPage => document?.Pages.CurrentPage;

        public int CurrentIndex
        {
            get => currentIndex;
            set
            {
                if (document == null || value == currentIndex || value < 0 || value >= document.Pages.Count)
                    return;
                currentIndex = document.Pages.CurrentIndex = value;
                Invalidate();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void LoadDocument(string path) => Open(PdfDocument.Load(path));
        public void LoadDocument(byte[] pdf) => Open(PdfDocument.Load(pdf));
        public void LoadDocument(Stream stream) => Open(PdfDocument.Load(stream));

        private void Open(PdfDocument doc)
        {
            CloseDocument();
            document = doc;
            UpdateLayout();
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }

        public void CloseDocument()
        {
            document?.Close();
            document = null;
            currentIndex = 0;
            UpdateLayout();
        }

        /// <summary>Page rectangles in scrolled-area coordinates for the current modes and window size.</summary>
        private void UpdateLayout()
        {
            int n = document?.Pages.Count ?? 0;
            rects = new Rectangle[n];
            int width = Math.Max(ClientSize.Width - 2 * Gap - SystemInformation.VerticalScrollBarWidth, 50);
            int height = Math.Max(ClientSize.Height - 2 * Gap, 50);
            int x = Gap, y = Gap, right = 0, bottom = 0;
            for (int i = 0; i < n; i++)
            {
                PdfPage p = document.Pages[i];
                float scale = sizeMode == SizeModes.Zoom ? zoom
                    : sizeMode == SizeModes.FitWidth ? width / (viewMode == ViewModes.VerticalTiled ? 2 : 1) / p.Width
                    : Math.Min(width / p.Width, height / p.Height);
                var r = new Rectangle(x, y, (int)(p.Width * scale), (int)(p.Height * scale));
                if (viewMode == ViewModes.VerticalTiled && i % 2 == 1)
                {
                    r.X = rects[i - 1].Right + Gap;
                    y = Math.Max(rects[i - 1].Bottom, r.Bottom) + Gap;
                }
                else if (viewMode == ViewModes.Vertical)
                    y = r.Bottom + Gap;
                else if (viewMode == ViewModes.Horizontal)
                    x = r.Right + Gap;
                rects[i] = r;
                right = Math.Max(right, r.Right);
                bottom = Math.Max(bottom, r.Bottom);
            }
            AutoScrollMinSize = n == 0 ? Size.Empty : new Size(right + Gap, bottom + Gap);
            foreach (PdfBitmap image in images.Values)
                image.Dispose();
            images.Clear();
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        public Rectangle CalcActualRect(int index)
        {
            Rectangle r = rects[index];
            r.Offset(AutoScrollPosition);
            return r;
        }

        public void ScrollToPage(int index)
        {
            if (index >= 0 && index < rects.Length)
                AutoScrollPosition = new Point(rects[index].X - Gap, rects[index].Y - Gap);
        }

        public int PointInPage(Point pt)
        {
            for (int i = 0; i < rects.Length; i++)
                if (CalcActualRect(i).Contains(pt))
                    return i;
            return -1;
        }

        public PointF ClientToPage(int index, Point pt)
        {
            Rectangle r = CalcActualRect(index);
            PdfPage p = document.Pages[index];
            return new PointF((pt.X - r.X) * p.Width / r.Width, p.Height - (pt.Y - r.Y) * p.Height / r.Height);
        }

        public Point PageToClient(int index, PointF pt)
        {
            Rectangle r = CalcActualRect(index);
            return document.Pages[index].PageToDevice(r.X, r.Y, r.Width, r.Height, 0, pt.X, pt.Y);
        }

        // There is no text layer: nothing can be highlighted or selected.
        public void HighlightText(int pageIndex, int charIndex, int charsCount, Color color) { }
        public void RemoveHighlightFromText() { }
        public void SelectText(int startPage, int startIndex, int endPage, int endIndex) { }

        /// <summary>The page in the middle of the window becomes the current one.</summary>
        private void UpdateCurrentIndex()
        {
            int i = PointInPage(new Point(ClientSize.Width / 2, ClientSize.Height / 2));
            if (i >= 0)
                CurrentIndex = i;
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            UpdateCurrentIndex();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            UpdateCurrentIndex();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            panStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (MouseMode != MouseModes.PanWindow || e.Button != MouseButtons.Left)
                return;
            AutoScrollPosition = new Point(-AutoScrollPosition.X - (e.X - panStart.X), -AutoScrollPosition.Y - (e.Y - panStart.Y));
            panStart = e.Location;
            UpdateCurrentIndex();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < rects.Length; i++)
            {
                Rectangle r = CalcActualRect(i);
                if (!r.IntersectsWith(e.ClipRectangle) || r.Width <= 0 || r.Height <= 0)
                    continue;
                // each page is rendered once at its laid-out size, on white
                if (!images.TryGetValue(i, out PdfBitmap image))
                {
                    images[i] = image = new PdfBitmap(r.Width, r.Height, true);
                    image.FillRect(0, 0, r.Width, r.Height, Color.White);
                    document.Pages[i].Render(image, 0, 0, r.Width, r.Height, PageRotate.Normal, RenderFlags.FPDF_ANNOT | RenderFlags.FPDF_LCD_TEXT);
                }
                e.Graphics.DrawImageUnscaled(image.Image, r.Location);
                e.Graphics.DrawRectangle(i == currentIndex ? Pens.SteelBlue : Pens.Gray, r);
            }
        }
    }
}
