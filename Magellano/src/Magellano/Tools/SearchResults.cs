/*
 * A search panel that queries with the text in its box and shows the matching rows one page at a
 * time as cards, with numbered page buttons below. The constructor loads two code-to-description
 * lookups once and hands them to every card. Enter, the search button and the page buttons all
 * lead to doSearch, which clears the old cards and buttons, fetches the rows again, works out the
 * page count and builds cards for the current page only. pIndex holds the zero-based current page
 * and is -1 before any search returns rows. Clicking a card opens a documentation tab or a
 * selection view in the host form.
 */
using zentaVio;
using valnoLio;
using Magellano.Properties;
using MetroFramework.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TradeWright.UI.Forms;

namespace Magellano.Tools
{
    public class SearchResults : UserControl
    {
        /// <summary>
        /// Rows of the latest search, or null when none came back, which Search reports as false;
        /// the constructor also uses it briefly to read the catalogs.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Zero-based current page, or -1 until a search returns rows.
        /// </summary>
        private int pIndex;
        /// <summary>
        /// Highest zero-based page for the current rows, or -1 when there are none.
        /// </summary>
        private int pageMax;
        private int resultsPerPage;
        /// <summary>
        /// Code-to-description lookups passed to every card.
        /// </summary>
        private Dictionary<string, string> measureLabel;
        private Dictionary<string, string> symbolLabel;
        /// <summary>
        /// Host form, taken from FindForm on each non-empty search and reused by the click
        /// handlers.
        /// </summary>
        private MainForm main;

        private IContainer components;
        private Panel topPanel;
        private MetroPanel mainPanel;
        private Button searchButton;
        private FlowLayoutPanel buttonPanel;
        private TableLayoutPanel bottomPanel;
        private TextBox searchBox;

        public SearchResults()
        {
            InitializeComponent();

            //Required to show Measurement Symbol's Descriptions
            measureLabel = new Dictionary<string, string>();
            symbolLabel = new Dictionary<string, string>();

            // Each catalog row becomes one entry; Dictionary.Add throws if a code appears twice,
            // and a null table leaves the lookup empty.
            dt = Generic.GetCatalogData("LABEL", "");
            if (dt != null)
                foreach (DataRow dr in dt.Rows)
                    measureLabel.Add(dr["Code"].ToString(), dr["Description"].ToString());

            dt = Generic.GetCatalogData("SYMBOL", "");
            if (dt != null)
                foreach (DataRow dr in dt.Rows)
                    symbolLabel.Add(dr["Code"].ToString(), dr["Description"].ToString());

            // Search reports false until a real search has run; -1 marks the state before any
            // search, and a page holds 12 cards.
            dt = null;
            pIndex = -1;
            pageMax = -1;
            resultsPerPage = 12;

            searchBox.KeyDown += searchBox_KeyDown;
            searchButton.Click += searchButton_Click;
        }

        /// <summary>
        /// Hides the control's own Text and reads or writes the search box, without starting a
        /// search.
        /// </summary>
        public string Text { get => searchBox.Text; set => searchBox.Text = value; }

        public int PageIndex
        {
            get { return pIndex; }
            set
            {
                // The value is one-based, as on the page buttons. Setting 3 selects zero-based
                // page 2 when pageMax is at least 2. Changes before the first successful search
                // and out-of-range pages are ignored. The getter returns the zero-based index, and
                // the page is only shown by the next search.
                value--;
                if (pIndex != -1 & value >= 0 & value <= pageMax)
                    pIndex = value;
            }
        }

        public int MaxResultsPerPage
        {
            get { return resultsPerPage; }
            set
            {
                // Only 1 to 99 is accepted. The new size applies from the next search.
                if (value > 0 && value < 100)
                    resultsPerPage = value;
            }
        }

        /// <summary>
        /// With an empty box nothing is fetched, so the result of the previous search decides the
        /// return value.
        /// </summary>
        public bool Search()
        {
            doSearch();
            return dt != null;
        }

        public bool Search(string text)
        {
            searchBox.Text = text;
            doSearch();
            return dt != null;
        }

        #region Events

        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // A new search starts from the first page.
                if (pIndex > 0 && !string.IsNullOrEmpty(searchBox.Text))
                    pIndex = 0;
                doSearch();
            }
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            if (pIndex > 0 && !string.IsNullOrEmpty(searchBox.Text))
                pIndex = 0;
            doSearch();
        }

        /// <summary>
        /// Page clicks also come here, so every page change fetches the rows again and rebuilds all
        /// buttons and cards.
        /// </summary>
        private void doSearch()
        {
            // Forces the box and button to repaint before the wait cursor is set and the query
            // runs.
            searchBox.Refresh();
            searchButton.Refresh();

            if (string.IsNullOrEmpty(searchBox.Text))
                return;

            main = (MainForm)FindForm();
            main.Cursor = Cursors.WaitCursor;

            if (mainPanel.Controls.Count > 0)
            {
                //Find and remove already loaded unit boxes
                mainPanel.SuspendLayout();
                // Walking backwards keeps the indices still to visit valid while controls are
                // removed. The card handler is detached before disposal.
                for (int i = mainPanel.Controls.Count - 1; i >= 0; i--)
                {
                    Control c = mainPanel.Controls[i];
                    if (c is UnitBox)
                    {
                        ((UnitBox)c).ClickedButton -= unit_MouseClick;
                        mainPanel.Controls.Remove(c);
                        c.Dispose();
                    }
                    if (c is Panel)
                    {
                        mainPanel.Controls.Remove(c);
                        c.Dispose();
                    }
                }
                mainPanel.ResumeLayout();

                //Find and remove already loaded page buttons
                buttonPanel.SuspendLayout();
                // Handlers are detached first. Clear removes the buttons without disposing them.
                foreach (Button b in buttonPanel.Controls)
                    b.Click -= page_Click;
                buttonPanel.Controls.Clear();
                buttonPanel.ResumeLayout();
            }


            dt = Generic.GetSearchDB(searchBox.Text);

            // No table means no results: paging goes back to its pre-search state and nothing is
            // shown.
            if (dt == null)
            {
                pIndex = -1;
                pageMax = -1;
                main.Cursor = Cursors.Default;
                return;
            }

            // Integer division gives the last zero-based page. For example, 25 rows at 12 per page
            // give (25-1)/12 = 2, so there are three buttons. An empty table gives (0-1)/12 = 0,
            // so one button and no cards.
            pageMax = ((dt.Rows.Count - 1) / resultsPerPage);
            // A page past the new last page falls back to the first one.
            if (pIndex == -1 || pIndex > pageMax) pIndex = 0;

            buttonPanel.SuspendLayout();
            for (int i = 0; i <= pageMax; i++)
                buttonPanel.Controls.Add(addPageButton(i + 1));
            buttonPanel.ResumeLayout();

            // Marks the current page's button; the others keep the blue set by addPageButton.
            buttonPanel.Controls[pIndex].ForeColor = Color.Black;


            UnitBox unit;

            mainPanel.SuspendLayout();
            // Page 2 at 12 per page covers rows 24 to 35, and the break ends a short last page
            // early.
            for (int i = pIndex * resultsPerPage; i < (pIndex * resultsPerPage) + resultsPerPage; i++)
            {
                if (i >= dt.Rows.Count)
                    break;

                unit = new UnitBox();
                unit.ClickedButton += unit_MouseClick;
                unit.Dock = DockStyle.Top;
                // SubType is kept for the selectability check made when the card is clicked.
                unit.Tag = dt.Rows[i]["SubType"].ToString();

                unit.Setup(dt.Rows[i], measureLabel, symbolLabel, AppFeatures.ShowDocumentation ? UnitBox.CheckType.Documentation : UnitBox.CheckType.Selection, true);

                if (unit.IsLoaded)
                {
                    //Filler panel to create padding between cards
                    mainPanel.Controls.Add(new Panel() { Dock = DockStyle.Top, Height = 25 });
                    // With top docking, bringing each new control to the front docks it below the
                    // earlier ones, so the cards appear in row order with a 25-pixel spacer above
                    // each.
                    mainPanel.Controls[mainPanel.Controls.Count - 1].BringToFront();

                    mainPanel.Controls.Add(unit);
                    unit.BringToFront();
                }
            }
            mainPanel.ResumeLayout();

            main.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The card is disabled while the handler runs, so a click that arrives in that time
        /// returns at once.
        /// </summary>
        private void unit_MouseClick(object sender, EventArgs e)
        {
            UnitBox box = (UnitBox)sender;
            if (!box.Enabled)
                return;

            box.Enabled = false;

            //Open unit documentation
            if (AppFeatures.ShowDocumentation)
            {
                BackPanel back = new BackPanel();
                back.Title = box.UnitName;
                back.AddRange(main.FillUnitDocumentation(box.UnitCode, null));

                back.ShowButtons = BackPanel.BottomButtons.ChangeDocumentationLanguage;
                // The open-check handler is wired only for a selectable unit, and its button is
                // shown only when selection is also enabled.
                if (Generic.IsSelectable(box.Tag.ToString(), box.UnitCode))
                {
                    if (AppFeatures.ShowSelection == true)
                        back.ShowButtons |= BackPanel.BottomButtons.OpenCheck;
                    back.ClickedButton += docFamilyUnitBottomButtons_Click;
                }

                back.ShowBackButton(false);

                // Stored so that selFamilyUnit_MouseClick can open the selection for this unit.
                back.Tag = box.UnitCode;

                TabPage tPage = new TabPage
                {
                    Text = LocMain.Documentation + " (" + box.UnitName + ")",
                    Tag = "documentation",
                    BackColor = Color.White,
                    AutoScroll = true,
                    AutoScrollMargin = new Size(20, 20),
                    Padding = new Padding(20)
                };

                // The tab is added to the TabControlExtra found from this control and selected
                // before the panel is shown in it.
                TabControlExtra tabs = Common.FindControl<TabControlExtra>(this);
                tabs.TabPages.Add(tPage);
                tabs.SelectedTab = tPage;

                back.Show(tPage);
            }
            else
            {
                //Open selection unit
                main.openSelection(sender, box.UnitCode);
            }

            box.Enabled = true;
        }

        private void docFamilyUnitBottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            // Only the open-check button is handled and marked as handled; other buttons return
            // without setting the flag.
            if (e.FiredButton != BackPanel.BottomButtons.OpenCheck)
                return;
            else
                e.handled = true;

            selFamilyUnit_MouseClick(sender, new EventArgs());
        }

        private void selFamilyUnit_MouseClick(object sender, EventArgs e)
        {
            main.openSelection(sender, (string)((BackPanel)sender).Tag);
        }

        /// <summary>
        /// Recolours the buttons so that only the clicked one is black. A click on the current page
        /// stops there. Otherwise the button's position becomes pIndex, for example button "3" at
        /// position 2 gives page 2, and the search runs again.
        /// </summary>
        private void page_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;

            foreach (Button c in buttonPanel.Controls)
                c.ForeColor = Color.DodgerBlue;
            b.ForeColor = Color.Black;

            if (buttonPanel.Controls.GetChildIndex(b) == pIndex)
                return;

            pIndex = buttonPanel.Controls.IndexOf(b);

            doSearch();
        }

        #endregion

        #region Functions

        /// <summary>
        /// index is the one-based number shown on the button. Callers pass at least 1, so every
        /// button, the first included, gets a 10-pixel left margin.
        /// </summary>
        private Button addPageButton(int index)
        {

            Button button = new Button
            {
                Size = new Size(23, 23),
                Text = index.ToString(),
                FlatStyle = FlatStyle.Flat,
            };

            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.MouseDownBackColor = Color.Empty;
            button.FlatAppearance.MouseOverBackColor = Color.Gainsboro;
            button.ForeColor = Color.DodgerBlue;

            button.Click += page_Click;

            if (index > 0)
                button.Margin = new Padding(10, 0, 0, 0);

            return button;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The fill panel is added first, which puts it at the front of the z-order, so it docks
        /// last and takes the space between the top bar and the bottom bar that holds the
        /// page-button flow panel.
        /// </summary>
        private void InitializeComponent()
        {
            topPanel = new Panel();
            searchBox = new TextBox();
            searchButton = new Button();
            mainPanel = new MetroPanel();
            buttonPanel = new FlowLayoutPanel();
            bottomPanel = new TableLayoutPanel();
            topPanel.SuspendLayout();
            bottomPanel.SuspendLayout();
            SuspendLayout();
            // 
            // topPanel
            // 
            topPanel.BackColor = Color.White;
            topPanel.Controls.Add(searchBox);
            topPanel.Controls.Add(searchButton);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(0, 0);
            topPanel.Name = "topPanel";
            topPanel.Size = new Size(800, 72);
            topPanel.TabIndex = 0;
            // 
            // searchBox
            // 
            searchBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            searchBox.BackColor = Color.White;
            searchBox.Font = new Font("Calibri", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            searchBox.Location = new Point(19, 19);
            searchBox.MaxLength = 255;
            searchBox.Name = "searchBox";
            searchBox.Size = new Size(722, 34);
            searchBox.TabIndex = 3;
            // 
            // searchButton
            // 
            searchButton.Anchor = AnchorStyles.Right;
            searchButton.BackColor = Color.White;
            searchButton.FlatAppearance.BorderColor = Color.DarkGray;
            searchButton.FlatStyle = FlatStyle.Flat;
            searchButton.Image = Resources.PdfViewer_search_on;
            searchButton.Location = new Point(747, 19);
            searchButton.Name = "searchButton";
            searchButton.Size = new Size(34, 34);
            searchButton.TabIndex = 1;
            searchButton.UseVisualStyleBackColor = false;
            // 
            // mainPanel
            // 
            mainPanel.AutoScroll = true;
            mainPanel.BackColor = Color.White;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.HorizontalScrollbar = true;
            mainPanel.HorizontalScrollbarBarColor = true;
            mainPanel.HorizontalScrollbarHighlightOnWheel = false;
            mainPanel.HorizontalScrollbarSize = 10;
            mainPanel.Location = new Point(0, 72);
            mainPanel.Name = "mainPanel";
            mainPanel.Padding = new Padding(16, 0, 16, 0);
            mainPanel.Size = new Size(800, 276);
            mainPanel.TabIndex = 1;
            mainPanel.UseCustomBackColor = true;
            mainPanel.VerticalScrollbar = true;
            mainPanel.VerticalScrollbarBarColor = false;
            mainPanel.VerticalScrollbarHighlightOnWheel = false;
            mainPanel.VerticalScrollbarSize = 16;
            // 
            // buttonPanel
            // 
            buttonPanel.Anchor = AnchorStyles.None;
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonPanel.Location = new Point(365, 9);
            buttonPanel.MinimumSize = new Size(70, 34);
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(70, 34);
            buttonPanel.TabIndex = 2;
            // 
            // bottomPanel
            // 
            bottomPanel.BackColor = Color.White;
            bottomPanel.ColumnCount = 1;
            bottomPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            bottomPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            bottomPanel.Controls.Add(buttonPanel, 0, 0);
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Location = new Point(0, 348);
            bottomPanel.Name = "bottomPanel";
            bottomPanel.RowCount = 1;
            bottomPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            bottomPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            bottomPanel.Size = new Size(800, 52);
            bottomPanel.TabIndex = 3;
            // 
            // SearchResults
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainPanel);
            Controls.Add(bottomPanel);
            Controls.Add(topPanel);
            Name = "SearchResults";
            Size = new Size(800, 400);
            topPanel.ResumeLayout(false);
            topPanel.PerformLayout();
            bottomPanel.ResumeLayout(false);
            bottomPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
