/*
 * A collapsible search box: a 70-pixel tile that, when clicked, slides a gray panel holding a text
 * box out to its right with an eased 700 ms transition, and slides it back on the next click.
 * Open, Close, Toggle, Enter, Escape and losing focus all go through tile.PerformClick, so
 * Tile_Click is the one path that starts a slide, and TransitionCompleteted flips the open state
 * when the slide ends. While open and empty, the box shows a watermark in an italic font.
 * BoxClosed is raised after each closing slide finishes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Transitions;

namespace Magellano.Tools
{
    public partial class MetroSearchTile : UserControl
    {
        private String wmText;
        private Font wmFont;
        private Font sbFont;
        /// <summary>
        /// Flipped only when a slide completes, not when it starts.
        /// </summary>
        private Boolean _opened;
        /// <summary>
        /// True from transition.run until completion; tile clicks arriving meanwhile are ignored.
        /// </summary>
        private Boolean _sliding;

        public EventHandler<EventArgs> BoxClosed;


        #region Properties

        public String Text
        {
            get
            {
                // The watermark is reported as an empty string, so callers never see it as search
                // text.
                if (searchTextBox.Text == wmText)
                    return String.Empty;
                else return searchTextBox.Text;
            }
            set
            {
                searchTextBox.Text = value;
            }
        }

        public String WaterMark
        {
            get { return wmText; }
            set { wmText = value; }
        }

        public String TextBoxHint
        {
            // The hint is attached to the tile, not to the text box.
            get { return basicToolTip1.GetToolTip(tile); }
            set { basicToolTip1.SetToolTip(tile, value); }
        }



        #endregion

        public MetroSearchTile()
        {
            InitializeComponent();

            _opened = false;

            wmText = "enter the text to search";
            wmFont = new Font("Calibri Light", 14, FontStyle.Italic);
            sbFont = new Font("Calibri", 16, FontStyle.Regular);

            Leave += new EventHandler(SearchTile_Leave);
            tile.Click += new EventHandler(Tile_Click);
            clear.Click += new EventHandler(Clear_Click);
            searchTextBox.KeyDown += new KeyEventHandler(SearchTextBox_KeyDown);
            searchTextBox.Click += new EventHandler(SearchTextBox_Click);

            // Clears the designer's placeholder text.
            searchTextBox.Text = String.Empty;

            Width = 70;
            // Starts collapsed: the panel's right edge lines up with x = 70, e.g. with width 502
            // it sits at -432, hidden behind the tile and clipped by the 70-wide control.
            grayPanel.Location = new Point(70 - grayPanel.Width, 0);
        }

        void SearchTextBox_Click(object sender, EventArgs e)
        {
            searchTextBox.SelectionStart = 0;
        }

        public void Open()
        {
            if (!_opened)
                tile.PerformClick();
        }

        public void Close()
        {
            if (_opened)
                tile.PerformClick();
        }

        public void Toggle()
        {
            tile.PerformClick();
        }

        public void SetFocus()
        {
            searchTextBox.Focus();
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                tile.PerformClick();

            // Escape on an empty or watermarked box closes it; otherwise it first clears, so a
            // second Escape closes.
            if (e.KeyCode == Keys.Escape)
                if (String.IsNullOrEmpty(searchTextBox.Text) || searchTextBox.Text == wmText)
                    tile.PerformClick();
                else
                    clear.PerformClick();

            // Any key pressed while the watermark is shown wipes it and restores the normal font.
            if (searchTextBox.Text.Contains(wmText))
            {
                searchTextBox.Text = String.Empty;
                searchTextBox.Font = sbFont;
            }
        }

        private void Clear_Click(object sender, EventArgs e)
        {
            searchTextBox.Text = wmText;
            searchTextBox.Font = wmFont;
            searchTextBox.SelectionLength = 0;
            searchTextBox.SelectionStart = 0;
            searchTextBox.Focus();
        }

        private void SearchTile_Leave(object sender, EventArgs e)
        {

            if (!searchTextBox.Focused && _opened)
                tile.PerformClick();
        }

        private void Tile_Click(object sender, EventArgs e)
        {
            if (_sliding)
                return;

            // Target Left for the panel: back behind the tile when closing, right beside it (x =
            // 70) when opening.
            Int32 final = _opened ? 70 - grayPanel.Width : 70;

            // Widened before sliding so the panel stays visible for the whole movement in either
            // direction.
            Width = 70 + grayPanel.Width;

            if (!_opened)
            {
                Control parent = Parent;
                // Copies the parent's pixels under the widened control into its background, so the
                // newly uncovered area shows what lies behind it.
                Bitmap tempImage = new Bitmap(parent.Width, parent.Height);
                Bitmap resultImage = new Bitmap(Width, Height);
                Parent.DrawToBitmap(tempImage, new Rectangle(0, 0, tempImage.Width, tempImage.Height));
                CopyRegionIntoImage(tempImage, new Rectangle(new Point(Left, Top), new Size(Width, Height)), ref resultImage, new Rectangle(new Point(0, 0), new Size(Width, Height)));

                BackgroundImageLayout = ImageLayout.None;
                BackgroundImage = resultImage;
            }

            Transition transition = new Transition(new TransitionType_EaseInEaseOut(700));
            transition.add(grayPanel, "Left", final);
            transition.TransitionCompletedEvent += new EventHandler<Transition.Args>(TransitionCompleteted);
            // Set before run so a click during the slide is rejected.
            _sliding = true;
            transition.run();
        }

        private void TransitionCompleteted(object sender, Transition.Args e)
        {
            _opened = !_opened;
            _sliding = false;

            if (_opened)
            {
                // Opening with no text shows the watermark instead.
                if (String.IsNullOrEmpty(searchTextBox.Text))
                {
                    searchTextBox.Text = wmText;
                    searchTextBox.Font = wmFont;
                }
            }
            else
            {
                // Shrinks back to the tile only after the closing slide has finished.
                Width = 70;
                if (BoxClosed != null)
                    BoxClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Draws srcRegion of the source into destRegion of the destination; here both are the
        /// control's size, so pixels copy 1:1.
        /// </summary>
        private static void CopyRegionIntoImage(Bitmap srcBitmap, Rectangle srcRegion, ref Bitmap destBitmap, Rectangle destRegion)
        {
            using (Graphics grD = Graphics.FromImage(destBitmap))
            {
                grD.DrawImage(srcBitmap, destRegion, srcRegion, GraphicsUnit.Pixel);
            }
        }
    }
}
