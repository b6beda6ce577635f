/*
 * Hosts a PDF viewer control with a custom toolbar, plus snapshot capture, text search, stepped
 * zoom, keyboard shortcuts, and save, mail and print actions. A document loaded through
 * OpenDocument goes into the nested MyPdfViewer, and SetCustomDefaults then resets its mouse, size
 * and view modes. Toolbar clicks and key presses pass through shared handlers into public methods
 * that change the inner viewer's state. Each such change is followed by SetCursorImage,
 * SetPageSizeMode or SetScrollMode, which read that state back and pick the "on" or "off" icon for
 * each button. The zoom step index is recomputed from the actual zoom after every size change. The
 * SearchBox must be shown before it is closed, because showing it creates the search object that
 * closing detaches.
 */
using Magellano.Properties;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net;
using Patagames.Pdf.Net.Controls.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Magellano.Tools.InputBoxDialog;
using static System.Windows.Forms.MouseEventArgs;

namespace Magellano.Tools
{
    public partial class PdfViewer : UserControl
    {
        #region class MyPdfViewer
        /// <summary>
        /// Extends the library viewer so that, in snapshot mouse mode, a drag across one page
        /// selects a rectangle that is drawn over the page and then rendered to an image on mouse
        /// up.
        /// </summary>
        public class MyPdfViewer : Patagames.Pdf.Net.Controls.WinForms.PdfViewer
        {
            /// <summary>
            /// Selection corners are kept in page coordinates rather than client pixels, so the
            /// rectangle stays attached to the page content while the view scrolls or zooms.
            /// </summary>
            private PointF _leftTop = new PointF(0, 0);
            private PointF _rightBottom = new PointF(0, 0);
            /// <summary>
            /// Index of the page where the drag began, or -1 when there is no selection; OnPaint
            /// draws the overlay only while this is 0 or more.
            /// </summary>
            private int _shapshotPage = -1;
            /// <summary>
            /// Set only when a drag starts on a page; it gates the move and mouse-up handlers so
            /// that clicks outside pages do nothing.
            /// </summary>
            private bool _isSelectionStarted;
            /// <summary>
            /// Gets or sets the SnapShot of the current page.
            /// </summary>
            public Image SnapShot { get; internal set; }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // The base handler runs first, so the library still processes the press in every
                // mouse mode; the snapshot logic is added on top of it.
                base.OnMouseDown(e);
                if (MouseMode != MouseModes.SelectTakeShapshot)
                    return;
                // A negative result means the press landed outside every page, so no selection
                // starts and the previous corners are left as they are.
                _shapshotPage = PointInPage(e.Location);
                if (_shapshotPage >= 0)
                {
                    _leftTop = ClientToPage(_shapshotPage, e.Location);
                    // Both corners start at the press point, so a click without a drag yields a
                    // zero-area rectangle, which TakeShapshot later rejects.
                    _rightBottom = _leftTop;

                    _isSelectionStarted = true;
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                // Mouse up only produces a snapshot for a drag that began on a page; TakeShapshot
                // also clears the selection state, so the next press starts fresh.
                if (_isSelectionStarted)
                    SnapShot = TakeShapshot();
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (_isSelectionStarted)
                {
                    // Moves that leave the starting page are ignored, which keeps the last in-page
                    // point as the corner and clamps the rectangle to a single page.
                    if (PointInPage(e.Location) != _shapshotPage)
                        return;
                    _rightBottom = ClientToPage(_shapshotPage, e.Location);
                    // Invalidate triggers OnPaint, which redraws the selection rectangle at its
                    // new size.
                    this.Invalidate();
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // The overlay is drawn after the base paint, so it sits on top of the rendered
                // page; the fill colour uses alpha 30 so the page stays visible beneath it.
                if (_shapshotPage >= 0)
                {
                    Rectangle rect = GetClientRect();
                    Pen pen = new Pen(Color.FromArgb(51, 153, 255));

                    e.Graphics.DrawRectangle(pen, rect);
                    SolidBrush brush = new SolidBrush(Color.FromArgb(30, 51, 153, 255));

                    e.Graphics.FillRectangle(brush, rect);
                }
            }

            /// <summary>
            /// Orders the corners whatever the drag direction: left is the smaller X and top is the
            /// larger Y, as in PDF page space where Y grows upward. A drag from (300,100) to
            /// (100,400) gives leftTop (100,400) and rightBottom (300,100).
            /// </summary>
            private void NormalizeSnapshotPoints(out PointF leftTop, out PointF rightBottom)
            {
                leftTop = new PointF(Math.Min(_leftTop.X, _rightBottom.X),
                    Math.Max(_leftTop.Y, _rightBottom.Y));
                rightBottom = new PointF(Math.Max(_leftTop.X, _rightBottom.X),
                    Math.Min(_leftTop.Y, _rightBottom.Y));
            }

            /// <summary>
            /// Maps the normalized page corners to client pixels; because the larger page Y maps
            /// higher on screen, the resulting width and height are not negative.
            /// </summary>
            private Rectangle GetClientRect()
            {
                PointF leftTop, rightBottom;
                NormalizeSnapshotPoints(out leftTop, out rightBottom);
                Point ltTop = PageToClient(_shapshotPage, leftTop);
                Point rtBottom = PageToClient(_shapshotPage, rightBottom);
                return new Rectangle(ltTop.X, ltTop.Y, rtBottom.X - ltTop.X, rtBottom.Y - ltTop.Y);
            }

            /// <summary>
            /// Renders the selected rectangle of the page where it was drawn to a new bitmap, puts it on the
            /// clipboard, and returns a copy. It returns null when the selection has no area or
            /// when rendering fails. The selection state is cleared before rendering either way.
            /// </summary>
            internal Image TakeShapshot()
            {
                // Everything below runs inside one try, so a rendering or clipboard failure is
                // logged, reported in a message box, and turned into a null result.
                try
                {
                    PointF leftTop, rightBottom;
                    NormalizeSnapshotPoints(out leftTop, out rightBottom);

                    float x = leftTop.X;
                    float y = leftTop.Y;
                    float wInPoints = rightBottom.X - leftTop.X;
                    // Height is top minus bottom because top holds the larger Y; for corners
                    // (100,400) and (300,100) this gives 200 by 300 points.
                    float hInPoints = leftTop.Y - rightBottom.Y;
                    int wInPixels;
                    double scale;
                    int hInPixels;

                    // The page and the client rectangle are read before _shapshotPage is reset
                    // below, because GetClientRect and the page lookup both depend on it.
                    PdfPage page = Document.Pages[_shapshotPage];
                    Rectangle rect = GetClientRect();
                    wInPixels = rect.Width;
                    // Pixels per point come from the on-screen width, so the image matches the
                    // current zoom: a 200-point-wide selection shown 400 pixels wide gives scale
                    // 2, and a 300-point height then becomes 600 pixels.
                    scale = (double)wInPixels / wInPoints;
                    hInPixels = (int)(hInPoints * scale);

                    _shapshotPage = -1;
                    _isSelectionStarted = false;
                    // Clearing the selection and calling Refresh at once removes the blue overlay
                    // before rendering starts, so the capture does not have to wait for a later
                    // paint.
                    Refresh();

                    // A click without a drag, or a selection that collapses on screen, has no
                    // pixels to render, so null is returned instead of a bitmap.
                    if (wInPixels <= 0 || hInPixels <= 0)
                        return null;

                    using (PdfBitmap bitmap = new PdfBitmap(wInPixels, hInPixels, true))
                    {
                        // The bitmap is filled white first, so transparent page areas come out
                        // white in the copied image.
                        bitmap.FillRect(0, 0, wInPixels, hInPixels, Color.White);
                        // Finds where the selection's top-left page point falls when the whole
                        // page is rendered at this scale.
                        Point pt = page.PageToDevice(0, 0, (int)(page.Width * scale), (int)(page.Height * scale), 0, x, y);

                        // Rendering the whole page shifted by minus that point puts the
                        // selection's corner at the bitmap origin; only the part inside the bitmap
                        // is kept.
                        page.Render(bitmap, -pt.X, -pt.Y, (int)(page.Width * scale), (int)(page.Height * scale),
                            page.Rotation, RenderFlags.FPDF_LCD_TEXT);
                        Clipboard.SetImage(bitmap.Image);
                        // A new Bitmap is built from the image before the using block disposes the
                        // PdfBitmap, so the returned image outlives it.
                        return new Bitmap(bitmap.Image);
                    }
                }
                catch (Exception err)
                {
                    Logger.WriteLine("pdfViewer: snapshot error -> " + err.Message, true);
                    MessageBox.Show(valnoLio.LocMain.PdfViewer_SnapShotError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
            }
        };
        #endregion

        #region class SearchBox
        /// <summary>
        /// Floating find panel placed over the viewer: it runs a PdfSearch, collects every match,
        /// highlights all of them, and lets the user step through them with buttons or keys.
        /// </summary>
        public class SearchBox : UserControl
        {
            private Patagames.Pdf.Net.Controls.WinForms.PdfViewer viewer;
            private Patagames.Pdf.Net.PdfSearch search;
            /// <summary>
            /// Matches in the order the search reports them; searchIndex points into this list and
            /// is clamped to it by ScrollToSearchedItem.
            /// </summary>
            private List<PdfSearch.FoundText> foundText = new List<PdfSearch.FoundText>();
            private int searchIndex;

            public SearchBox(Patagames.Pdf.Net.Controls.WinForms.PdfViewer PdfViewer)
            {
                InitializeComponent();
                this.btnClose.MouseEnter += new EventHandler(Close_button_MouseEnter);
                this.btnClose.MouseLeave += new EventHandler(Close_button_MouseLeave);
                this.btnClose.Click += new EventHandler(Close_button_Click);
                this.btnPrev.Click += new EventHandler(BtnPrev_Click);
                this.btnNext.Click += new EventHandler(BtnNext_Click);
                // Default highlight is semi-transparent yellow (alpha 90), so matched text stays
                // readable under the colour.
                this.HighlightColor = Color.FromArgb(90, 255, 255, 0);
                // Both navigation buttons start disabled and are only enabled once results exist,
                // in ScrollToSearchedItem.
                this.btnPrev.Enabled = false;
                this.btnNext.Enabled = false;
                this.btnNext.Text = valnoLio.LocMain.PdfViewer_SearchNext;
                this.btnPrev.Text = valnoLio.LocMain.PdfViewer_SearchPrevious;
                this.formLabel.Text = valnoLio.LocMain.PdfViewer_SearchText;
                this.viewer = PdfViewer;
                // The panel starts hidden; it appears only through Show.
                this.Visible = false;
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // The query is trimmed on every command key, so text made only of spaces counts as
                // empty and starts no search.
                searchText.Text = searchText.Text.Trim();
                // The flag combination equals Control plus Enter, since Back, LButton and MButton
                // OR together to the value of Keys.Return; so Enter moves forward and Ctrl+Enter
                // moves back.
                if (keyData == Keys.Return || keyData == (Keys.Control | Keys.Back | Keys.LButton | Keys.MButton))
                {
                    if (searchText.Text.Length > 0)
                    {
                        // While results exist, Enter steps through them instead of searching
                        // again; a new search only starts when the result list is empty.
                        if (foundText.Count > 0)
                        {
                            if (keyData == (Keys.Control | Keys.Back | Keys.LButton | Keys.MButton))
                                searchIndex--;
                            else
                                searchIndex++;
                            ScrollToSearchedItem();
                        }
                        else
                        {
                            // Any running search is ended and old highlights removed before the
                            // new search starts, so results from two queries never mix.
                            this.StopSearch();
                            search.Start(searchText.Text, FindFlags.None);
                        }
                        // Returning true marks the key as handled, so Enter does not also reach
                        // the text box or other controls.
                        return true;
                    }
                }

                // Ctrl+F closes the panel, while the outer control's Ctrl+F toggles it, so the
                // same shortcut opens and closes it.
                if (keyData == (Keys.F | Keys.Control))
                {
                    this.Close();
                    return true;
                }
                if (keyData == Keys.Escape)
                {
                    this.Close();
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }

            /// <summary>
            /// Hides the base Show; it also builds a fresh PdfSearch for the viewer's current
            /// document, so the panel must be shown again after another document is loaded.
            /// </summary>
            public new void Show()
            {
                this.Location = new Point(
                    viewer.Left + viewer.Width - this.Width - 32,   // subtract 32 because of list scrollbar width
                    viewer.Top + 25);
                this.Visible = true;
                this.BringToFront();
                // Earlier results are dropped on each opening, so navigation never points into a
                // previous document.
                foundText.Clear();
                search = new Patagames.Pdf.Net.PdfSearch(viewer.Document);
                search.FoundTextAdded += this.Search_FoundTextAdded;
                search.SearchCompleted += this.Search_SearchCompleted;
                searchText.Focus();
            }

            /// <summary>
            /// Requires Show to have run first, because it detaches handlers from the search object
            /// that Show created and then clears that reference.
            /// </summary>
            public void Close()
            {
                this.StopSearch();
                search.FoundTextAdded -= this.Search_FoundTextAdded;
                search.SearchCompleted -= this.Search_SearchCompleted;
                search = null;
                searchText.Text = string.Empty;
                this.Visible = false;
                // Focus goes back to the viewer, so the viewer's keyboard shortcuts work again at
                // once after closing.
                viewer.Focus();
            }

            public Color HighlightColor { get; set; }

            /// <summary>
            /// Repeats the placement used in Show; the outer control calls it on form moves and
            /// resizes so the panel keeps its top-right spot.
            /// </summary>
            public void UpdateLocation()
            {
                this.Location = new Point(
                    viewer.Left + viewer.Width - this.Width - 32,   // subtract 32 because of list scrollbar width
                    viewer.Top + 25);
            }

            #region events
            /// <summary>
            /// Hover feedback for the label used as a close button: it turns dim grey under the
            /// pointer and returns to near-white when the pointer leaves.
            /// </summary>
            private void Close_button_MouseLeave(object sender, EventArgs e)
            {
                btnClose.ForeColor = Color.WhiteSmoke;
            }

            private void Close_button_MouseEnter(object sender, EventArgs e)
            {
                btnClose.ForeColor = Color.DimGray;
            }

            private void Close_button_Click(object sender, EventArgs e)
            {
                this.Close();
            }

            /// <summary>
            /// The index may step out of range here; ScrollToSearchedItem clamps it before it is
            /// used.
            /// </summary>
            private void BtnPrev_Click(object sender, EventArgs e)
            {
                searchIndex--;
                this.ScrollToSearchedItem();
            }

            private void BtnNext_Click(object sender, EventArgs e)
            {
                searchIndex++;
                this.ScrollToSearchedItem();
            }

            /// <summary>
            /// Called for each match as the search finds it; matches are only collected here and
            /// not yet highlighted.
            /// </summary>
            private void Search_FoundTextAdded(object sender, Patagames.Pdf.Net.EventArguments.FoundTextAddedEventArgs e)
            {
                foundText.Add(e.FoundText);
            }

            /// <summary>
            /// With no matches, both buttons stay disabled and nothing is highlighted.
            /// </summary>
            private void Search_SearchCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                if (foundText.Count == 0)
                {
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                    return;
                }


                // All matches are highlighted at once, then the view jumps to the first one.
                foreach (var found in foundText)
                    viewer.HighlightText(found.PageIndex, found.CharIndex, found.CharsCount, HighlightColor);

                searchIndex = 0;
                this.ScrollToSearchedItem();
            }

            #endregion

            /// <summary>
            /// Clamps the index, sets the button states, and scrolls so that the chosen match's
            /// first character sits about 300 pixels below the viewer's top.
            /// </summary>
            private void ScrollToSearchedItem()
            {
                // Both buttons are disabled first, then re-enabled only where a move is possible,
                // so an empty list leaves both off.
                btnNext.Enabled = false;
                btnPrev.Enabled = false;

                if (foundText.Count == 0)
                    return;

                if (searchIndex < 0)
                    searchIndex = 0;
                if (searchIndex >= foundText.Count)
                    searchIndex = foundText.Count - 1;

                // With 3 matches and index 2, Prev is enabled and Next stays disabled; with a
                // single match both stay disabled.
                if (searchIndex > 0 && foundText.Count != 1)
                    btnPrev.Enabled = true;
                if (searchIndex < foundText.Count - 1 && foundText.Count != 1)
                    btnNext.Enabled = true;

                PdfSearch.FoundText item = foundText[searchIndex];

                viewer.CurrentIndex = item.PageIndex;
                // Only the first character's text rectangle is used to place the match on screen.
                var info = viewer.Document.Pages[item.PageIndex].Text.GetTextInfo(item.CharIndex, 1);
                var point = viewer.PageToClient(item.PageIndex, new PointF(info.Rects[0].left, info.Rects[0].top));

                var scrollPosition = viewer.AutoScrollPosition;
                // The AutoScrollPosition getter returns negative offsets, so subtracting it turns
                // a client Y into a content Y. Scrolled 1000 down with the match at client Y 200,
                // this gives 1200 minus 300, which is 900.
                var y = point.Y - scrollPosition.Y - 300;
                // Negative targets are clamped to 0 for Y, so a match near the top of the document
                // scrolls to the start.
                viewer.AutoScrollPosition = new Point(point.X - scrollPosition.X, y < 0 ? 0 : y);

            }

            private void StopSearch()
            {
                // After End the search may still be running; pumping messages until IsBusy clears
                // lets it stop and deliver its final events before the list is cleared.
                search.End();
                while (search.IsBusy) // Important to wait when all search threads will be terminated
                    Application.DoEvents();
                // Clearing happens only after the search has stopped, so a late FoundTextAdded
                // cannot refill the list afterwards.
                foundText.Clear();
                searchIndex = 0;
                viewer.RemoveHighlightFromText();
            }

            #region Component Designer generated code
            /// <summary>
            /// Fields and layout for the panel's controls; btnClose is a Label that acts as a
            /// button through its Click and hover handlers.
            /// </summary>
            private System.ComponentModel.IContainer components = null;
            private System.Windows.Forms.Button btnNext;
            private System.Windows.Forms.Button btnPrev;
            private System.Windows.Forms.TextBox searchText;
            private System.Windows.Forms.Label btnClose;
            private System.Windows.Forms.Label formLabel;

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.btnNext = new System.Windows.Forms.Button();
                this.btnPrev = new System.Windows.Forms.Button();
                this.searchText = new System.Windows.Forms.TextBox();
                this.btnClose = new System.Windows.Forms.Label();
                this.formLabel = new System.Windows.Forms.Label();
                this.SuspendLayout();
                // 
                // btnNext
                // 
                this.btnNext.BackColor = System.Drawing.Color.DimGray;
                this.btnNext.FlatAppearance.BorderSize = 0;
                this.btnNext.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gray;
                this.btnNext.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
                this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.btnNext.ForeColor = System.Drawing.Color.WhiteSmoke;
                this.btnNext.Location = new System.Drawing.Point(123, 85);
                this.btnNext.Name = "btnNext";
                this.btnNext.Size = new System.Drawing.Size(95, 23);
                this.btnNext.TabIndex = 9;
                this.btnNext.Text = "successivo";
                this.btnNext.UseVisualStyleBackColor = false;
                // 
                // btnPrev
                // 
                this.btnPrev.BackColor = System.Drawing.Color.DimGray;
                this.btnPrev.FlatAppearance.BorderSize = 0;
                this.btnPrev.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gray;
                this.btnPrev.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gray;
                this.btnPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.btnPrev.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.btnPrev.ForeColor = System.Drawing.Color.WhiteSmoke;
                this.btnPrev.Location = new System.Drawing.Point(18, 85);
                this.btnPrev.Name = "btnPrev";
                this.btnPrev.Size = new System.Drawing.Size(95, 23);
                this.btnPrev.TabIndex = 8;
                this.btnPrev.Text = "precedente";
                this.btnPrev.UseVisualStyleBackColor = false;
                // 
                // searchText
                // 
                this.searchText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this.searchText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.searchText.Location = new System.Drawing.Point(18, 46);
                this.searchText.MaxLength = 255;
                this.searchText.Name = "searchText";
                this.searchText.Size = new System.Drawing.Size(200, 26);
                this.searchText.TabIndex = 7;
                // 
                // btnClose
                // 
                this.btnClose.AutoSize = true;
                this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.btnClose.ForeColor = System.Drawing.Color.WhiteSmoke;
                this.btnClose.Location = new System.Drawing.Point(197, 14);
                this.btnClose.Name = "btnClose";
                this.btnClose.Size = new System.Drawing.Size(21, 20);
                this.btnClose.TabIndex = 6;
                this.btnClose.Text = "X";
                // 
                // formLabel
                // 
                this.formLabel.AutoSize = true;
                this.formLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.formLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
                this.formLabel.Location = new System.Drawing.Point(14, 14);
                this.formLabel.Name = "formLabel";
                this.formLabel.Size = new System.Drawing.Size(53, 20);
                this.formLabel.TabIndex = 5;
                this.formLabel.Text = "Trova";
                // 
                // SearchBox
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.Color.DarkGray;
                this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                this.Controls.Add(this.btnNext);
                this.Controls.Add(this.btnPrev);
                this.Controls.Add(this.searchText);
                this.Controls.Add(this.btnClose);
                this.Controls.Add(this.formLabel);
                this.Name = "SearchBox";
                this.Size = new System.Drawing.Size(231, 120);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            #endregion
        }
        #endregion

        #region class MyToolStripRenderer
        /// <summary>
        /// Renders a hovered toolbar button with the strip's own background colour, so no default
        /// highlight appears; hover feedback comes only from the icon swaps in the mouse handlers.
        /// </summary>
        class MyToolStripRenderer : ToolStripProfessionalRenderer
        {
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                // Selected is true while the pointer is over the item; other states keep the
                // professional renderer's default drawing.
                if (!e.Item.Selected)
                    base.OnRenderButtonBackground(e);
                else
                {
                    // The rectangle is one pixel smaller in each dimension so that its outline
                    // stays inside the item's bounds.
                    Rectangle rc = new Rectangle(0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1);
                    e.Graphics.FillRectangle(new SolidBrush(e.ToolStrip.BackColor), rc);
                    e.Graphics.DrawRectangle(new Pen(e.ToolStrip.BackColor), rc);
                }
            }
        };
        #endregion

        /// <summary>
        /// The inner viewer that renders the document; every toolbar action and shortcut acts on
        /// it.
        /// </summary>
        MyPdfViewer viewer;
        SearchBox searchBox;
        /// <summary>
        /// _filePath is null for documents loaded from bytes or a stream; the save and mail actions
        /// then write a temporary file and store its path here for later use.
        /// </summary>
        string _filePath, _fileTitle;

        /// <summary>
        /// Last page index set through UpdatePageIndex; the double-click handler compares it with
        /// the viewer's current page.
        /// </summary>
        int _current_index;
        /// <summary>
        /// True while Ctrl is held, as tracked by the key handlers; the mouse wheel zooms only
        /// while it is set.
        /// </summary>
        bool controlKey;

        /// <summary>
        /// Index into _zoomLevel for the nearest preset to the actual zoom; ZoomIn and ZoomOut step
        /// from it.
        /// </summary>
        int _currentZoomLevel;
        /// <summary>
        /// Zoom presets in percent, in ascending order; SetZoom divides by 100, so 125.0 becomes a
        /// factor of 1.25.
        /// </summary>
        readonly float[] _zoomLevel = new float[] { 8.33f, 12.5f, 25.0f, 33.33f, 50.0f, 66.67f, 75.0f, 100.0f, 125.0f, 150.0f, 200.0f, 300.0f, 400.0f, 600.0f, 800.0f };

        public PdfViewer()
        {
            InitializeComponent();

            // The viewer is added after InitializeComponent and brought to the front; WinForms
            // docks front controls last, so the Fill dock takes the space left below the toolbar.
            viewer = new MyPdfViewer();
            viewer.Dock = DockStyle.Fill;
            this.Controls.Add(viewer);
            viewer.BringToFront();

            this.HighlightColor = System.Drawing.Color.FromArgb(90, 255, 255, 0);
            searchBox = new SearchBox(viewer);
            // Color is a struct, so the search box gets a copy; a later change to HighlightColor
            // here does not reach it.
            searchBox.HighlightColor = HighlightColor;
            this._filePath = null;
            this.toolStrip1.Renderer = new MyToolStripRenderer();

            // Set events for toolstrip buttons
            this.btnSave.Click += this.ToolStripButtons_Click;
            // One handler serves every toolbar button and tells them apart by comparing the
            // sender.
            this.btnSendMail.Click += this.ToolStripButtons_Click;
            this.btnPrint.Click += this.ToolStripButtons_Click;
            this.btnSearch.Click += this.ToolStripButtons_Click;
            this.btnSnapShot.Click += this.ToolStripButtons_Click;
            this.btnSelect.Click += this.ToolStripButtons_Click;
            this.btnPan.Click += this.ToolStripButtons_Click;
            this.btnPrevPage.Click += this.ToolStripButtons_Click;
            this.btnNextpage.Click += this.ToolStripButtons_Click;
            this.btnZoomIn.Click += this.ToolStripButtons_Click;
            this.btnZoomOut.Click += this.ToolStripButtons_Click;
            this.btnFitPage.Click += this.ToolStripButtons_Click;
            this.btnFitWidth.Click += this.ToolStripButtons_Click;
            this.btnVerticalScroll.Click += this.ToolStripButtons_Click;
            this.btnHorizontalScroll.Click += this.ToolStripButtons_Click;
            this.btnVerticalTiles.Click += this.ToolStripButtons_Click;

            // Set events for toolstrip mouse in/out
            this.btnSave.MouseEnter += this.ToolStripButtons_MouseEnter;
            // Hover handlers swap button icons between "on" and "off" images, since the custom
            // renderer shows no hover background.
            this.btnSave.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnSendMail.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnSendMail.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnPrint.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnPrint.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnSearch.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnSearch.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnSnapShot.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnSnapShot.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnSelect.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnSelect.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnPan.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnPan.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnPrevPage.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnPrevPage.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnNextpage.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnNextpage.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnZoomIn.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnZoomIn.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnZoomOut.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnZoomOut.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnFitPage.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnFitPage.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnFitWidth.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnFitWidth.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnVerticalScroll.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnVerticalScroll.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnHorizontalScroll.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnHorizontalScroll.MouseLeave += this.ToolStripButtons_MouseLeave;
            this.btnVerticalTiles.MouseEnter += this.ToolStripButtons_MouseEnter;
            this.btnVerticalTiles.MouseLeave += this.ToolStripButtons_MouseLeave;

            // Set events for main viewer
            this.viewer.CurrentPageChanged += this.Viewer_CurrentPageChanged;
            // MouseMove sets the cursor for the current mouse mode.
            this.viewer.MouseMove += this.Viewer_MouseMove;
            this.viewer.KeyDown += this.Viewer_KeyDown;
            this.viewer.KeyUp += this.Viewer_KeyUp;
            // The wheel zooms only while Ctrl is held, which depends on the KeyDown and KeyUp
            // handlers keeping controlKey current.
            this.viewer.MouseWheel += Viewer_MouseWheel;
            this.viewer.MouseDoubleClick += Viewer_MouseDoubleClick;

            // Form events
            textPageNumber.KeyDown += this.TextPageNumber_KeyDown;
            // Resizing moves the search panel so it stays at the viewer's top-right corner.
            this.Resize += this.PdfForm_Resize;
        }

        #region Override Methods
        /// <summary>
        /// Form-level hooks are set here rather than in the constructor, because the parent form
        /// and Parent are only known once the control is loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Form frm = this.FindForm();
            if (frm != null)
            {
                frm.LocationChanged += this.PdfForm_LocationChanged;
                frm.FormClosing += this.ParentForm_FormClosing;
                // The search box is added to this control's parent, not to this control, so it
                // floats as a sibling over the viewer area; it is only added when a form is found.
                this.Parent.Controls.Add(searchBox);
            }

            // Tooltips show localized labels plus the shortcut that Viewer_KeyDown handles for
            // each action.
            btnSave.ToolTipText = valnoLio.LocMain.BackPanel_Save + " (CTRL + S)";
            btnSendMail.ToolTipText = valnoLio.LocMain.BackPanel_SendViaMail + " (CTRL + M)";
            btnPrint.ToolTipText = valnoLio.LocMain.PdfViewer_Print + " (CTRL + P)";
            btnSearch.ToolTipText = valnoLio.LocMain.PdfViewer_Search + " (CTRL + F)";
            btnSnapShot.ToolTipText = valnoLio.LocMain.PdfViewer_SnapShot;
            btnSelect.ToolTipText = valnoLio.LocMain.PdfViewer_Select;
            btnPan.ToolTipText = valnoLio.LocMain.PdfViewer_Pan;
            btnPrevPage.ToolTipText = valnoLio.LocMain.PdfViewer_PrevPage + " (PgUp)";
            btnNextpage.ToolTipText = valnoLio.LocMain.PdfViewer_Nextpage + " (PgDn)";
            btnZoomIn.ToolTipText = valnoLio.LocMain.PdfViewer_ZoomIn + " (CTRL + 0 / F8)";
            btnZoomOut.ToolTipText = valnoLio.LocMain.PdfViewer_ZoomOut + " (CTRL + 1 / F7)";
            btnFitWidth.ToolTipText = valnoLio.LocMain.PdfViewer_FitWidth + " (F6)";
            btnFitPage.ToolTipText = valnoLio.LocMain.PdfViewer_FitPage + " (F5)";
            btnVerticalScroll.ToolTipText = valnoLio.LocMain.PdfViewer_VerticalScroll;
            btnHorizontalScroll.ToolTipText = valnoLio.LocMain.PdfViewer_HorizontalScroll;
            btnVerticalTiles.ToolTipText = valnoLio.LocMain.PdfViewer_VerticalTiles;
        }
        /// <summary>
        /// Closing the form runs the same cleanup as handle destruction, so handlers are detached
        /// and the document is closed before the form goes away.
        /// </summary>
        private void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.OnHandleDestroyed(new EventArgs());
        }

        /// <summary>
        /// Can run twice, first from FormClosing and then when the handle is really destroyed;
        /// removing a handler that is already removed does nothing.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Unset events for toolstrip buttons
            this.btnSave.Click -= this.ToolStripButtons_Click;
            this.btnSendMail.Click -= this.ToolStripButtons_Click;
            this.btnPrint.Click -= this.ToolStripButtons_Click;
            this.btnSearch.Click -= this.ToolStripButtons_Click;
            this.btnSnapShot.Click -= this.ToolStripButtons_Click;
            this.btnSelect.Click -= this.ToolStripButtons_Click;
            this.btnPan.Click -= this.ToolStripButtons_Click;
            this.btnPrevPage.Click -= this.ToolStripButtons_Click;
            this.btnNextpage.Click -= this.ToolStripButtons_Click;
            this.btnZoomIn.Click -= this.ToolStripButtons_Click;
            this.btnZoomOut.Click -= this.ToolStripButtons_Click;
            this.btnFitPage.Click -= this.ToolStripButtons_Click;
            this.btnFitWidth.Click -= this.ToolStripButtons_Click;
            this.btnVerticalScroll.Click -= this.ToolStripButtons_Click;
            this.btnHorizontalScroll.Click -= this.ToolStripButtons_Click;
            this.btnVerticalTiles.Click -= this.ToolStripButtons_Click;

            // Unset events for toolstrip buttons in/out
            this.btnSave.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnSave.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnSendMail.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnSendMail.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnPrint.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnPrint.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnSearch.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnSearch.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnSnapShot.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnSnapShot.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnSelect.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnSelect.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnPan.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnPan.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnPrevPage.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnPrevPage.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnNextpage.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnNextpage.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnZoomIn.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnZoomIn.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnZoomOut.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnZoomOut.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnFitPage.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnFitPage.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnFitWidth.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnFitWidth.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnVerticalScroll.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnVerticalScroll.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnHorizontalScroll.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnHorizontalScroll.MouseLeave -= this.ToolStripButtons_MouseLeave;
            this.btnVerticalTiles.MouseEnter -= this.ToolStripButtons_MouseEnter;
            this.btnVerticalTiles.MouseLeave -= this.ToolStripButtons_MouseLeave;

            // Unset events for main viewer
            this.viewer.CurrentPageChanged -= this.Viewer_CurrentPageChanged;
            this.viewer.MouseMove -= this.Viewer_MouseMove;
            this.viewer.KeyDown -= this.Viewer_KeyDown;
            this.viewer.KeyUp -= this.Viewer_KeyUp;
            this.viewer.MouseWheel -= Viewer_MouseWheel;

            // The document is closed only when one is loaded.
            if (this.viewer.Document != null)
                this.viewer.CloseDocument();

            // Unset events for form
            textPageNumber.KeyDown -= this.TextPageNumber_KeyDown;
            Form frm = this.FindForm();
            if (frm != null)
                frm.LocationChanged -= this.PdfForm_LocationChanged;
            base.OnHandleDestroyed(e);
        }
        #endregion

        #region Form Events
        private void PdfForm_LocationChanged(object sender, EventArgs e)
        {
            searchBox.UpdateLocation();
        }

        private void PdfForm_Resize(object sender, EventArgs e)
        {
            searchBox.UpdateLocation();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Last image captured by the snapshot drag; null until a snapshot succeeds, and null again
        /// after a failed or empty one.
        /// </summary>
        public Image SnapShot
        {
            get
            {
                if (viewer != null)
                    return viewer.SnapShot;
                else
                    return null;
            }
        }
        /// <summary>
        /// Hiding the print icon also turns off Ctrl+P, because the key handler checks
        /// ShowPrinterIcon.
        /// </summary>
        public bool ShowSaveIcon { get => btnSave.Visible; set => btnSave.Visible = value; }
        public bool ShowSendMailIcon { get => btnSendMail.Visible; set => btnSendMail.Visible = value; }
        public bool ShowPrinterIcon { get => btnPrint.Visible; set => btnPrint.Visible = value; }
        public Color HighlightColor { get; set; }
        #endregion

        #region Public Methods
        public void CloseDocument()
        {
            this.viewer.CloseDocument();
        }

        // Load document from file
        public bool OpenDocument(string filePath, string fileTitle)
        {
            try
            {
                // If loading throws, the defaults and the stored path stay as they were for the
                // previous document.
                this.viewer.LoadDocument(filePath);
                this.SetCustomDefaults();
                _filePath = filePath;
                _fileTitle = fileTitle;
            }
            catch (Exception err)
            {
                // Load errors whose message contains "corrupted" record the path in
                // MainForm.corruptedPDFs, once per path.
                if (err.Message.Contains("corrupted"))
                {
                    if (!MainForm.corruptedPDFs.Contains(filePath))
                        MainForm.corruptedPDFs.Add(filePath);
                }
                Logger.WriteLine("PdfViewer -> " + err.Message, true);
                // Only the file overload reports failure to the caller; the byte and stream
                // overloads just log it.
                return false;
            }
            return true;
        }
        // Load document from byte array
        public void OpenDocument(byte[] pdf, string fileTitle)
        {
            try
            {
                this.viewer.LoadDocument(pdf);
                this.SetCustomDefaults();
                // With no file on disk, _filePath is cleared so that save and mail write a
                // temporary copy first.
                _filePath = null;
                _fileTitle = fileTitle;
            }
            catch (Exception err)
            {
                Logger.WriteLine("PdfViewer -> " + err.Message, true);
            }
        }
        // Load document from stream
        public void OpenDocument(Stream stream, string fileTitle = null)
        {
            try
            {
                this.viewer.LoadDocument(stream);
                this.SetCustomDefaults();
                _filePath = null;
                _fileTitle = fileTitle;
            }
            catch (Exception err)
            {
                Logger.WriteLine("PdfViewer -> " + err.Message, true);
            }
        }
        #endregion

        #region Print
        public void Print()
        {
            PrintThis();
        }
        #endregion

        #region Move
        public void GoToPreviousPage()
        {
            // Page moves go through UpdatePageIndex, which clamps them, so Prev on the first page
            // stays on the first page.
            this.UpdatePageIndex(this.viewer.CurrentIndex - 1);
        }
        public void GoToNextPage()
        {
            this.UpdatePageIndex(this.viewer.CurrentIndex + 1);
        }
        public void GoToPage(int index)
        {
            // GoToPage takes a 1-based number and converts it to the viewer's 0-based index.
            index = index - 1;
            this.UpdatePageIndex(index);
        }
        #endregion

        #region Zoom
        public void ZoomIn()
        {
            // Zoom stops at the last preset; from index 7 (100%) one step gives index 8, so
            // SetZoom(1.25).
            if (_currentZoomLevel < _zoomLevel.Length - 1)
            {
                _currentZoomLevel += 1;
                this.SetZoom(_zoomLevel[_currentZoomLevel] / 100.0f);
                // SetZoom switched the size mode to Zoom, so this turns off both fit icons.
                SetPageSizeMode();
            }
        }

        public void ZoomOut()
        {
            if (_currentZoomLevel > 0)
            {
                _currentZoomLevel -= 1;
                this.SetZoom(_zoomLevel[_currentZoomLevel] / 100.0f);
                SetPageSizeMode();
            }
        }

        public void FitPage()
        {
            // The current page is saved before the size mode changes and restored afterwards, so
            // fitting keeps the user on the same page.
            int index = viewer.CurrentIndex;
            viewer.SizeMode = SizeModes.FitPage;
            SetPageSizeMode();
            this.UpdatePageIndex(index);
        }

        public void FitWidth()
        {
            int index = viewer.CurrentIndex;
            viewer.SizeMode = SizeModes.FitWidth;
            SetPageSizeMode();
            this.UpdatePageIndex(index);
        }
        #endregion

        #region ScrollMode
        // Vertical scrolling
        public void VerticalScrollMode()
        {
            viewer.ViewMode = ViewModes.Vertical;
            this.SetScrollMode();
        }

        // Horizontal scrolling
        public void HorizontalScrollMode()
        {
            // Horizontal and tiled modes first switch to fit-page sizing, so each page is fully
            // visible in those layouts.
            this.FitPage();
            viewer.ViewMode = ViewModes.Horizontal;
            this.SetScrollMode();
        }

        // Vertical tiles
        public void VerticalTilesMode()
        {
            this.FitPage();
            viewer.ViewMode = ViewModes.VerticalTiled;
            this.SetScrollMode();
        }
        #endregion

        #region Set InitialOpen Defaults
        /// <summary>
        /// Resets a freshly loaded document to pan mode, fit-width sizing and vertical scrolling.
        /// The modes are set before the icon helpers run, because those helpers read the viewer's
        /// state.
        /// </summary>
        private void SetCustomDefaults()
        {
            if (viewer == null) return;
            if (viewer.Document == null)
                return;

            this.textPageNumber.Text = (viewer.CurrentIndex + 1).ToString();
            // Page count is shown as "/ N" beside the editable page number.
            this.textPageCount.Text = "/ " + viewer.Document.Pages.Count.ToString();
            viewer.MouseMode = MouseModes.PanWindow;
            viewer.SizeMode = SizeModes.FitWidth;
            viewer.ViewMode = ViewModes.Vertical;
            this.SetCursorImage();
            this.SetPageSizeMode();
            this.SetScrollMode();
        }
        #endregion

        #region ToolStripButtons Events
        /// <summary>
        /// Shared handler for all toolbar buttons. It compares the sender with each button. With no
        /// document loaded it does nothing. Errors are logged; a failed save is also shown.
        /// </summary>
        private void ToolStripButtons_Click(object sender, EventArgs e)
        {
            // The cast assumes the sender is a ToolStripButton; the key handler passes btnSave and
            // btnSendMail directly for Ctrl+S and Ctrl+M.
            var button = (ToolStripButton)sender;
            // With no document every button does nothing.
            if (viewer.Document == null) return;
            try
            {
                #region Save Button
                if (button == btnSave)
                {
                    // The dialog suggests the loaded file's name when there is one.
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    if (_filePath != null)
                        saveDialog.FileName = Path.GetFileName(_filePath);
                    saveDialog.DefaultExt = "pdf";
                    saveDialog.Filter = "Acrobat PDF files (*.pdf)|*.pdf";
                    if (saveDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        try
                        {
                            if (_filePath == null)
                            {
                                // A document with no file on disk is first saved to the temp
                                // folder under its title, or a new GUID when it has no title, and
                                // then copied to the chosen path.
                                _filePath = Path.Combine(Path.GetTempPath(), (_fileTitle == null ? Guid.NewGuid().ToString() : _fileTitle) + ".pdf");
                                viewer.Document.Save(_filePath, SaveFlags.Incremental, 0);
                            }
                            // The copy overwrites an existing file at the target. Because
                            // _filePath now holds the temp file, later saves copy that file
                            // without writing it again.
                            File.Copy(_filePath, saveDialog.FileName, true);
                        }
                        catch (Exception err)
                        {
                            Logger.WriteLine("PdfViewer -> Error saving file: " + err.Message, true);
                            MessageBox.Show(err.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                } 
                #endregion

                #region Mail Button
                if (button == btnSendMail)
                {
                    try
                    {
                        // Focus moves to the grandparent control before the mail step starts.
                        this.Parent.Parent.Focus();
                        
                        if (_filePath == null)
                        {
                            // Without a file on disk the document is written to "document.pdf" in
                            // the temp folder, and that path is kept in _filePath for later use.
                            _filePath = Path.Combine(Path.GetTempPath(), "document.pdf");
                            viewer.Document.Save(_filePath, SaveFlags.Incremental, 0);
                        }

                        // The stored title and the file path are handed to Common.SendViaMail.
                        Common.SendViaMail(_fileTitle, _filePath,null);

                    }
                    catch (Exception err)
                    {
                        Logger.WriteLine("PdfViewer -> Error attaching file to mail: " + err.Message, true);
                    }
                } 
                #endregion

                #region Print Button
                if (button == btnPrint)
                {
                    PrintThis();
                } 
                #endregion

                #region Search Button
                if (button == btnSearch)
                {
                    ViewSearchBox();
                } 
                #endregion

                #region SnapShot Button
                if (button == btnSnapShot)
                {
                    // Switching the mouse mode turns on MyPdfViewer's drag-to-capture logic;
                    // SetCursorImage then lights the snapshot icon and clears any text selection.
                    viewer.MouseMode = MouseModes.SelectTakeShapshot;
                    this.SetCursorImage();
                } 
                #endregion

                #region Select Button
                if (button == btnSelect)
                {
                    viewer.MouseMode = MouseModes.SelectText;
                    this.SetCursorImage();
                } 
                #endregion

                #region Pan Button
                if (button == btnPan)
                {
                    viewer.MouseMode = MouseModes.PanWindow;
                    this.SetCursorImage();
                } 
                #endregion

                #region PrevPage Button
                if (button == btnPrevPage)
                {
                    this.GoToPreviousPage();
                } 
                #endregion

                #region NextPage Button
                if (button == btnNextpage)
                {
                    this.GoToNextPage();
                } 
                #endregion

                #region ZoomIn Button
                if (button == btnZoomIn)
                {
                    this.ZoomIn();
                } 
                #endregion

                #region ZoomOut Button
                if (button == btnZoomOut)
                {
                    this.ZoomOut();
                } 
                #endregion

                #region FitPage Button
                if (button == btnFitPage)
                {
                    this.FitPage();
                } 
                #endregion

                #region FitWidth Button
                if (button == btnFitWidth)
                {
                    this.FitWidth();
                } 
                #endregion

                #region VerticalScroll Button
                if (button == btnVerticalScroll)
                {
                    this.VerticalScrollMode();
                } 
                #endregion

                #region HorizontalScroll Button
                if (button == btnHorizontalScroll)
                {
                    this.HorizontalScrollMode();
                } 
                #endregion

                #region VerticalTitles Button
                if (button == btnVerticalTiles)
                {
                    this.VerticalTilesMode();
                } 
                #endregion
            }
            catch (Exception err)
            {
                // Failures in any button action other than save and mail are only logged.
                Logger.WriteLine("PdfViewer -> " + err.Message, true);
            }
        }
        /// <summary>
        /// Restores idle icons when the pointer leaves; the snapshot and view-mode buttons have no
        /// case here, so their icons are not changed by hovering.
        /// </summary>
        private void ToolStripButtons_MouseLeave(object sender, EventArgs e)
        {
            var button = (ToolStripButton)sender;
            if (viewer.Document == null) return;

            #region Save Button
            if (button == btnSave)
            {
                button.Image = Resources.PdfViewer_save_off;
            } 
            #endregion

            #region Mail Button
            if (button == btnSendMail)
            {
                button.Image = Resources.PdfViewer_send_mail_off;
            } 
            #endregion

            #region Print Button
            if (button == btnPrint)
            {
                button.Image = Resources.PdfViewer_print_off;
            } 
            #endregion

            #region Search Button
            if (button == btnSearch)
            {
                button.Image = Resources.PdfViewer_search_off;
            } 
            #endregion

            #region Select and Pan Buttons
            // Select and pan are not simply turned off: SetCursorImage lights whichever matches
            // the current mouse mode, so the active tool stays highlighted.
            if ((button == btnSelect) || (button == btnPan))
            {
                this.SetCursorImage();
            } 
            #endregion

            #region PrevPage Button
            if (button == btnPrevPage)
            {
                button.Image = Resources.PdfViewer_move_prev_off;
            } 
            #endregion

            #region NextPage Button
            if (button == btnNextpage)
            {
                button.Image = Resources.PdfViewer_move_next_off;
            } 
            #endregion

            #region Zoom Buttons
            if (button == btnZoomIn)
            {
                button.Image = Resources.PdfViewer_zoom_in_off;
            }
            if (button == btnZoomOut)
            {
                button.Image = Resources.PdfViewer_zoom_out_off;
            } 
            #endregion

            #region FitPage and Width Buttons
            // Fit buttons are likewise restored from the current size mode, so the active fit
            // stays lit after hovering.
            if ((button == btnFitPage) || (button == btnFitWidth))
            {
                this.SetPageSizeMode();
            } 
            #endregion
        }
        /// <summary>
        /// Lights a button's icon while hovered; like the leave handler, it does nothing when no
        /// document is loaded.
        /// </summary>
        private void ToolStripButtons_MouseEnter(object sender, EventArgs e)
        {
            var button = (ToolStripButton)sender;
            if (viewer.Document == null) return;

            #region Save Button
            if (button == btnSave)
            {
                button.Image = Resources.PdfViewer_save_on;
            } 
            #endregion

            #region Mail Button
            if (button == btnSendMail)
            {
                button.Image = Resources.PdfViewer_send_mail_on;
            } 
            #endregion

            #region Print Button
            if (button == btnPrint)
            {
                button.Image = Resources.PdfViewer_print_on;
            } 
            #endregion

            #region Search Button
            if (button == btnSearch)
            {
                button.Image = Resources.PdfViewer_search_on;
            } 
            #endregion

            #region Select Button
            if (button == btnSelect)
            {
                button.Image = Resources.PdfViewer_cursor_select_on;
            } 
            #endregion

            #region Pan Button
            if (button == btnPan)
            {
                button.Image = Resources.PdfViewer_cursor_hand_on;
            } 
            #endregion

            #region PrevPage Button
            if (button == btnPrevPage)
            {
                button.Image = Resources.PdfViewer_move_prev_on;
            } 
            #endregion

            #region NextPage Button
            if (button == btnNextpage)
            {
                button.Image = Resources.PdfViewer_move_next_on;
            } 
            #endregion

            #region ZoomIn Button
            if (button == btnZoomIn)
            {
                button.Image = Resources.PdfViewer_zoom_in_on;
            } 
            #endregion

            #region ZoomOut Button
            if (button == btnZoomOut)
            {
                button.Image = Resources.PdfViewer_zoom_out_on;
            } 
            #endregion

            #region FitPage Button
            if (button == btnFitPage)
            {
                button.Image = Resources.PdfViewer_fit_page_on;
            } 
            #endregion

            #region FitWidth Button
            if (button == btnFitWidth)
            {
                button.Image = Resources.PdfViewer_fit_width_on;
            } 
            #endregion
        }
        #endregion

        /// <summary>
        /// Chooses the icons for the three mouse tools from the viewer's mode; with no document all
        /// three are off.
        /// </summary>
        private void SetCursorImage()
        {
            if (viewer.Document == null)
            {
                btnSnapShot.Image = Resources.PdfViewer_snapshot_off;
                btnSelect.Image = Resources.PdfViewer_cursor_select_off;
                btnPan.Image = Resources.PdfViewer_cursor_hand_off;
            }
            else if (viewer.MouseMode == MouseModes.PanWindow)
            {
                btnSnapShot.Image = Resources.PdfViewer_snapshot_off;
                btnSelect.Image = Resources.PdfViewer_cursor_select_off;
                btnPan.Image = Resources.PdfViewer_cursor_hand_on;
                // Pan and snapshot modes clear any text selection by selecting an empty range.
                viewer.SelectText(0, 0, 0, 0);
            }
            else if (viewer.MouseMode == MouseModes.SelectTakeShapshot)
            {
                btnSnapShot.Image = Resources.PdfViewer_snapshot_on;
                btnSelect.Image = Resources.PdfViewer_cursor_select_off;
                btnPan.Image = Resources.PdfViewer_cursor_hand_off;
                viewer.SelectText(0, 0, 0, 0);
            }
            else
            {
                btnSnapShot.Image = Resources.PdfViewer_snapshot_off;
                btnPan.Image = Resources.PdfViewer_cursor_hand_off;
                btnSelect.Image = Resources.PdfViewer_cursor_select_on;
            }
        }

        /// <summary>
        /// Lights the fit icon for the active size mode and refreshes the zoom index; in Zoom mode
        /// both fit icons are off, because SetZoom already recomputed the index.
        /// </summary>
        private void SetPageSizeMode()
        {
            if (viewer.SizeMode == SizeModes.FitPage)
            {
                btnFitWidth.Image = Resources.PdfViewer_fit_width_off;
                btnFitPage.Image = Resources.PdfViewer_fit_page_on;
                // Fit modes compute their zoom from the page size, so the preset index is
                // recalculated; ZoomIn and ZoomOut then step from the nearest preset to the actual
                // size.
                CalcCurrentZoomLevel();
            }
            else if (viewer.SizeMode == SizeModes.FitWidth)
            {
                btnFitPage.Image = Resources.PdfViewer_fit_page_off;
                btnFitWidth.Image = Resources.PdfViewer_fit_width_on;
                CalcCurrentZoomLevel();
            }
            else
            {
                btnFitPage.Image = Resources.PdfViewer_fit_page_off;
                btnFitWidth.Image = Resources.PdfViewer_fit_width_off;
            }
        }

        /// <summary>
        /// Lights the icon for the active view mode; any mode other than tiled or horizontal shows
        /// vertical scrolling as on.
        /// </summary>
        private void SetScrollMode()
        {
            if (viewer.ViewMode == ViewModes.VerticalTiled)
            {
                btnVerticalTiles.Image = Resources.PdfViewer_viewmode_vtiles_on;
                btnVerticalScroll.Image = Resources.PdfViewer_viewmode_vscroll_off;
                btnHorizontalScroll.Image = Resources.PdfViewer_viewmode_hscroll_off;
            }
            else if (viewer.ViewMode == ViewModes.Horizontal)
            {
                btnHorizontalScroll.Image = Resources.PdfViewer_viewmode_hscroll_on;
                btnVerticalScroll.Image = Resources.PdfViewer_viewmode_vscroll_off;
                btnVerticalTiles.Image = Resources.PdfViewer_viewmode_vtiles_off;
            }
            else
            {
                btnVerticalScroll.Image = Resources.PdfViewer_viewmode_vscroll_on;
                btnHorizontalScroll.Image = Resources.PdfViewer_viewmode_hscroll_off;
                btnVerticalTiles.Image = Resources.PdfViewer_viewmode_vtiles_off;
            }
        }

        #region viewer Events
        private void Viewer_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor is set again on every move, so it matches the mouse mode chosen last: a
            // cross for snapshot and a hand for panning.
            if (viewer.MouseMode == MouseModes.SelectTakeShapshot && (viewer.Document != null))
                viewer.Cursor = System.Windows.Forms.Cursors.Cross;
            if (viewer.MouseMode == MouseModes.PanWindow && (viewer.Document != null))
                viewer.Cursor = System.Windows.Forms.Cursors.Hand;
        }

        /// <summary>
        /// Validator for the Ctrl+G dialog: it cancels unless the text is a whole number from 1 to
        /// the page count. With 12 pages, "15" and "abc" both give the message "1 - 12".
        /// </summary>
        private void inputBoxValidator(object sender, InputBoxValidatingArgs e)
        {
            int val = 0;
            if (!(int.TryParse(e.Text, out val)))
            {
                e.Cancel = true;
                e.Message = "1 - " + viewer.Document.Pages.Count.ToString();
            }
            // A failed parse leaves val at 0, which also fails this range check, so both
            // conditions set the same message.
            if (val < 1 || val > viewer.Document.Pages.Count)
            {
                e.Cancel = true;
                e.Message = "1 - " + viewer.Document.Pages.Count.ToString();
            }
        }
       
        private void Viewer_MouseWheel(object sender, MouseEventArgs e)
        {
            if (controlKey)
            {
                // Positive delta (wheel forward) zooms in one preset, and any other delta zooms
                // out one preset.
                if (e.Delta > 0)
                    this.ZoomIn();
                else
                    this.ZoomOut();
            }
        }

        /// <summary>
        /// Scroll steps derive from the average page height in the scroll area. For example, a
        /// 10000 px scroll height over 10 pages gives 1000 px per page: arrows Up/Down move 33 px
        /// and Left/Right move 250 px. Keys pressed with no document, or a document with no
        /// pages, are ignored.
        /// </summary>
        private void Viewer_KeyDown(object sender, KeyEventArgs e)
        {
            int ceilHeight;
            int smallSize;
            Size size;
            Point point;

            // Pages.Count is checked before the division below, which would fail on zero.
            if (viewer.Document == null || viewer.Document.Pages.Count == 0)
                return;
            size = viewer.AutoScrollMinSize;
            ceilHeight = size.Height / viewer.Document.Pages.Count;
            smallSize = ceilHeight / 30;
            point = viewer.AutoScrollPosition;

            // Records whether Ctrl is down so the wheel handler can zoom. Pressing Ctrl alone
            // leaves it true, because no case matches ControlKey.
            controlKey = e.Control;
            if (e.Control == true)
            {

                switch (e.KeyCode)
                {
                    case Keys.NumPad0:
                    case Keys.D0:                                    // ctrl + 0
                        this.ZoomIn();
                        // Each Ctrl shortcut clears the flag, so a wheel turn right after the
                        // shortcut scrolls instead of zooming.
                        controlKey = false;
                        break;

                    case Keys.NumPad1:
                    case Keys.D1:                                   // ctrl + 1
                        this.ZoomOut();
                        controlKey = false;
                        break;

                    case Keys.F:
                        this.ViewSearchBox();
                        controlKey = false;
                        break;

                    case Keys.G:                                    // ctrl + G
                        if (viewer.Document != null)
                        {
                            InputBoxResult ret = InputBox.Show(
                                string.Format(valnoLio.LocMain.PdfViewer_GoToPageChoose, viewer.Document.Pages.Count)
                                , valnoLio.LocMain.PdfViewer_GotToPage, "1", inputBoxValidator);
                            // The validator has already rejected bad input, so int.Parse only sees
                            // a number within range; the 1-based page is converted to 0-based.
                            if (ret.OK)
                            {
                                int page = int.Parse(ret.Text);
                                page -= 1;
                                this.UpdatePageIndex(page);
                            }
                        }
                        controlKey = false;
                        break;

                    case Keys.C:
                        // Only text selected in the viewer is copied; with nothing selected the
                        // clipboard is left unchanged.
                        if (viewer.SelectedText.Length > 0)
                            System.Windows.Forms.Clipboard.SetText(viewer.SelectedText);
                        controlKey = false;
                        break;

                    case Keys.P:
                        if (ShowPrinterIcon)
                            this.Print();
                        controlKey = false;
                        break;

                    case Keys.S:
                        controlKey = false;
                        // Reuses the toolbar handler, so the no-document check and save error
                        // handling apply to the shortcut too.
                        this.ToolStripButtons_Click(btnSave, EventArgs.Empty);
                        break;

                    case Keys.M:
                        controlKey = false;
                        this.ToolStripButtons_Click(btnSendMail, EventArgs.Empty);
                        break;
                }
            }
            else
            {
                switch (e.KeyCode)
                {
                    case Keys.F8:
                        this.ZoomIn();
                        break;

                    case Keys.F7:
                        this.ZoomOut();
                        break;

                    case Keys.F6:
                        this.FitWidth();
                        break;

                    case Keys.F5:
                        this.FitPage();
                        break;

                    case Keys.Down:
                        // The getter returns negative offsets, so minus point.Y is the current
                        // downward scroll; one small step is about a thirtieth of the average page
                        // height.
                        viewer.AutoScrollPosition = new Point(point.X, -point.Y + smallSize);
                        // The mouse_event call runs only while the pointer is inside the viewer's
                        // screen rectangle.
                        if (IsPointerOverViewer())
                            MainForm.mouse_event(6, 100, 100, 0, 0);
                        break;

                    case Keys.Up:
                        viewer.AutoScrollPosition = new Point(point.X, -point.Y - smallSize);
                        if (IsPointerOverViewer())
                            MainForm.mouse_event(6, 100, 100, 0, 0);
                        break;

                    case Keys.Right:
                        // Left and Right also scroll vertically, by a quarter of the average page
                        // height instead of a thirtieth.
                        viewer.AutoScrollPosition = new Point(point.X, -point.Y + (ceilHeight / 4));
                        if (IsPointerOverViewer())
                            MainForm.mouse_event(6, 100, 100, 0, 0);
                        break;

                    case Keys.Left:
                        viewer.AutoScrollPosition = new Point(point.X, -point.Y - (ceilHeight / 4));
                        if (IsPointerOverViewer())
                            MainForm.mouse_event(6, 100, 100, 0, 0);
                        break;

                    case Keys.Next:
                        this.GoToNextPage();
                        break;

                    case Keys.Prior:
                        this.GoToPreviousPage();
                        break;

                    case Keys.Home:
                        this.GoToPage(1);
                        break;

                    case Keys.End:
                        // 999 goes through GoToPage and UpdatePageIndex, which clamp it to the
                        // last page; with 10 pages it becomes index 9.
                        this.GoToPage(999);
                        break;
                }
            }
        }

        /// <summary>
        /// Any key release clears the Ctrl flag.
        /// </summary>
        private void Viewer_KeyUp(object sender, KeyEventArgs e)
        {
            controlKey = false;
        }

        private bool IsPointerOverViewer()
        {
            return viewer.RectangleToScreen(viewer.ClientRectangle).Contains(Control.MousePosition);
        }

        /// <summary>
        /// In tiled mode, a double-click switches to vertical scrolling with fit-page sizing when
        /// the viewer's current page differs from the one last set through UpdatePageIndex.
        /// </summary>
        private void Viewer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (viewer.ViewMode == ViewModes.VerticalTiled)
            {
                if (_current_index != viewer.CurrentIndex)
                {
                    viewer.ViewMode = ViewModes.Vertical;
                    // FitPage restores the viewer's current index, so the view opens on the page
                    // that became current.
                    this.FitPage();
                }
            }
        }
        private void TextPageNumber_KeyDown(object sender, KeyEventArgs e)
        {
            var text = (ToolStripTextBox)sender;
            if (text == null)
                return;
            // Only Enter navigates; text that is not a number is ignored. "0" becomes index -1 and
            // is clamped to the first page.
            if (e.KeyCode == Keys.Enter)
            {
                int value = 0;
                if (!int.TryParse(text.TextBox.Text, out value))
                    return;
                value -= 1;
                this.UpdatePageIndex(value);
            }
        }

        private void Viewer_CurrentPageChanged(object sender, EventArgs e)
        {
            // Keeps the page box in step with scrolling, showing the 0-based index as a 1-based
            // number.
            this.textPageNumber.Text = (viewer.CurrentIndex + 1).ToString();
        }
        #endregion

        #region Utility
        /// <summary>
        /// Clamps a 0-based index to the document's range before scrolling; with 10 pages, -1
        /// becomes 0 and 998 becomes 9. With no document it does nothing.
        /// </summary>
        private void UpdatePageIndex(int index)
        {
            if (this.viewer.Document == null)
                return;
            if (index < 0)
                index = 0;
            else if (index > viewer.Document.Pages.Count - 1)
                index = viewer.Document.Pages.Count - 1;
            // Stored so the double-click handler can tell whether the current page changed since
            // this call.
            _current_index = index;
            this.viewer.ScrollToPage(index);
            this.viewer.CurrentIndex = index;
        }

        /// <summary>
        /// Toggles the search panel by its visibility, so Close only runs after Show has created
        /// the search.
        /// </summary>
        private void ViewSearchBox()
        {
            if (searchBox.Visible)
                searchBox.Close();
            else
                searchBox.Show();
        }

        private void SetZoom(float zoom)
        {
            // The size mode is switched to Zoom before the factor is set, so a fixed zoom replaces
            // any fit mode.
            viewer.SizeMode = SizeModes.Zoom;
            viewer.Zoom = zoom;
            this.CalcCurrentZoomLevel();
        }

        /// <summary>
        /// Actual zoom in percent; 0 with no document or no pages.
        /// </summary>
        private float CurrentZoom
        {
            get
            {
                if (viewer == null || viewer.Document == null || viewer.Document.Pages.Count == 0)
                    return 0;

                PdfPage page = viewer.Document.Pages.CurrentPage;
                if (viewer.SizeMode == SizeModes.Zoom)
                    return viewer.Zoom * 100;
                else
                    return viewer.CalcActualRect(viewer.CurrentIndex).Width * 100 / page.Width;
            }
        }

        /// <summary>
        /// Snaps _currentZoomLevel to the nearest preset. At 140%, 150 is 10 away and 125 is 15
        /// away, so index 10 is picked. Ties keep the lower preset, because only a strictly smaller
        /// difference replaces it.
        /// </summary>
        private void CalcCurrentZoomLevel()
        {
            float aktCurrentZoom = CurrentZoom;
            float currentDifference = float.MaxValue;
            // Starting at index 0 with a maximal difference means a zoom of 0 (no document)
            // resolves to the smallest preset.
            _currentZoomLevel = 0;

            for (int i = 0; (i < _zoomLevel.Length); i++)
            {
                float difference = _zoomLevel[i] - aktCurrentZoom;
                if (difference < 0)
                    difference = -difference;
                if (currentDifference > difference)
                {
                    currentDifference = difference;
                    _currentZoomLevel = i;
                }
            }
        }

        // Quick Print
        private void PrintThis()
        {
            // Printer page numbers are 1-based, while fromPage is a 0-based cursor that the event
            // handlers share through the closure.
            var pd = new PrintDocument();
            pd.PrinterSettings.MinimumPage = 1;
            pd.PrinterSettings.MaximumPage = viewer.Document.Pages.Count;
            pd.PrinterSettings.FromPage = pd.PrinterSettings.MinimumPage;
            pd.PrinterSettings.ToPage = pd.PrinterSettings.MaximumPage;

            int fromPage = 0;
            pd.BeginPrint += (s, e) =>
            {
                // Sets the starting page for the chosen range; the Selection and CurrentPage
                // choices both print only the page the viewer is on.
                switch (pd.PrinterSettings.PrintRange)
                {
                    case PrintRange.SomePages:
                        fromPage = pd.PrinterSettings.FromPage - 1;
                        break;
                    case PrintRange.Selection:
                        pd.PrinterSettings.FromPage = viewer.Document.Pages.CurrentIndex + 1;
                        pd.PrinterSettings.ToPage = viewer.Document.Pages.CurrentIndex + 1;
                        fromPage = pd.PrinterSettings.FromPage - 1;
                        break;
                    case PrintRange.CurrentPage:
                        pd.PrinterSettings.FromPage = viewer.Document.Pages.CurrentIndex + 1;
                        pd.PrinterSettings.ToPage = viewer.Document.Pages.CurrentIndex + 1;
                        fromPage = pd.PrinterSettings.FromPage - 1;
                        break;
                    default: // PrintRange.AllPages:
                        pd.PrinterSettings.FromPage = pd.PrinterSettings.MinimumPage;
                        pd.PrinterSettings.ToPage = pd.PrinterSettings.MaximumPage;
                        fromPage = pd.PrinterSettings.FromPage - 1;
                        break;
                }
            };

            pd.QueryPageSettings += (s, e) =>
            {
                // Each page uses the printer's default orientation.
                e.PageSettings.Landscape = pd.PrinterSettings.DefaultPageSettings.Landscape;
            };

            pd.PrintPage += (s, e) =>
            {
                var dpiX = e.Graphics.DpiX;
                var dpiY = e.Graphics.DpiY;

                // Print borders
                var pw = (int)(dpiX * e.PageSettings.PrintableArea.Width / 100);
                var ph = (int)(dpiY * e.PageSettings.PrintableArea.Height / 100);
                Size SelectedPaperSize = new Size(pw, ph);
                // Page size is in points, 72 per inch, so 612 points at 600 dpi become 5100
                // pixels.
                Size pageSize = new Size((int)(viewer.Document.Pages[fromPage].Width / 72 * e.Graphics.DpiX),
                    (int)(viewer.Document.Pages[fromPage].Height / 72 * e.Graphics.DpiY));
                SizeF renderSize = GetRenderSize(pageSize, SelectedPaperSize);

                using (var bmp = new PdfBitmap((int)renderSize.Width, (int)renderSize.Height, true))
                {
                    viewer.Document.Pages[fromPage].Render(bmp, 0, 0, (int)renderSize.Width, (int)renderSize.Height, 0, RenderFlags.FPDF_PRINTING | RenderFlags.FPDF_ANNOT);
                    var bitmap = bmp.Image as Bitmap;
                    // The bitmap gets the printer resolution, so drawing it unscaled keeps the
                    // computed size at the page's top-left corner.
                    bitmap.SetResolution(e.Graphics.DpiX, e.Graphics.DpiY);
                    e.Graphics.DrawImageUnscaled(bmp.Image, 0, 0);
                }
                // Printing continues while the cursor is before the last requested page; for pages
                // 2 to 4 it prints indexes 1, 2 and 3, and stops after index 3.
                if (fromPage < pd.PrinterSettings.ToPage - 1)
                {
                    fromPage++;
                    e.HasMorePages = true;
                }
            };

            PrintDialog printDialog = new PrintDialog();
            printDialog.AllowCurrentPage = true;
            printDialog.AllowSomePages = true;
            printDialog.UseEXDialog = true;
            printDialog.Document = pd;


            // Nothing prints unless the dialog is confirmed; the dialog writes the chosen range
            // into the document's printer settings.
            if (printDialog.ShowDialog() == DialogResult.OK)
                pd.Print();
        }

        /// <summary>
        /// Scales the page to fit inside the target box while keeping its aspect ratio. For a 5100
        /// by 6600 page in a 4800 by 6400 box, full height would need width 4945, which is too
        /// wide, so width is set to 4800 and height becomes about 6212.
        /// </summary>
        private SizeF GetRenderSize(Size pageSize, Size fitSize)
        {
            double aspect = (double)pageSize.Width / (double)pageSize.Height;

            double fitHeight = (double)fitSize.Height;
            double fitWidth = aspect * fitHeight;

            if (fitWidth > (double)fitSize.Width)
            {
                fitWidth = (double)fitSize.Width;
                fitHeight = fitWidth / aspect;
            }

            return new SizeF((float)fitWidth, (float)fitHeight);
        }
        #endregion        
    }
}
