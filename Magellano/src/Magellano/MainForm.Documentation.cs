using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;

using zentaVio;
using valnoLio;

using Patagames.Pdf.Net.Controls.WinForms;
using WixToolset.Dtf.WindowsInstaller;

using Magellano.Tools;
using NHyphenator;

using Newtonsoft.Json;

namespace Magellano
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Opens a new documentation tab each time it succeeds; nothing here reuses a tab that is
        /// already open.
        /// </summary>
        private void Documentation_Click(object sender, EventArgs e)
        {
            // Disabling the sender until the end stops repeated clicks from building several tabs
            // while the catalog loads; an already disabled sender returns at once.
            Control theSender = (Control)sender;
            if (!theSender.Enabled) return;
            theSender.Enabled = false;

            // Without the local catalog file, an alert is shown and the button is re-enabled
            // before returning, so the user can try again after the first download.
            if (!File.Exists(Path.Combine(Generic.PRODUCT_DOCUMENTS, "docTable.edb")))
            {
                MessageBox.Show(this, Common.ResX(LocMain.firstRun_DocumentationAlert), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                theSender.Enabled = true;
                return;
            }

            // The loop below calls Application.DoEvents so the window keeps painting while another
            // part of the program holds the database lock.
            this.Cursor = Cursors.WaitCursor;
            while (Updater.IsDbLocked) Application.DoEvents();

            // If the catalog returns null, no tab is built and the method only restores the cursor
            // and the button.
            DataTable dt = Generic.GetCatalogData("DOCUMENTATION_FAMILY_LIST");
            if (dt != null)
            {
                FlowLayoutPanel flp = new FlowLayoutPanel();
                // ToTable(true, ...) keeps only distinct family rows, so each family is visited
                // once even though dt holds one row per subtype.
                foreach (DataRow fRow in dt.DefaultView.ToTable(true, new string[] { "familyCode", "familyDesc", "familyColor" }).Rows)
                {
                    // Every row is scanned again for each family, so a family's books are added in
                    // dt's own order regardless of where they sit in the table.
                    foreach (DataRow bRow in dt.Rows)
                    {
                        if (bRow["familyCode"].ToString() == fRow["familyCode"].ToString())
                        {
                            BookButton docBtn = new BookButton();
                            docBtn.BookStyle = BookStyle.Book;
                            // The subtype code is stored in Name because docFamily_MouseClick
                            // reads it back from the sender to query that subtype.
                            docBtn.Name = bRow["SubType"].ToString();
                            // Plain hyphens become em dashes before hyphenation, then the
                            // hyphenator inserts break points so long titles can wrap on the book
                            // face.
                            docBtn.Text = hyphenator.HyphenateText(bRow["subtypeDesc"].ToString().Replace("-", "—"));
                            docBtn.BookColor = ColorTranslator.FromHtml(bRow["familyColor"].ToString());
                            docBtn.MouseClick += new MouseEventHandler(docFamily_MouseClick);
                            flp.Controls.Add(docBtn);
                        }
                    }

                    // The family caption is added after its books, so in the flow each coloured
                    // band follows the group of books it names.
                    Label lbl = new Label();
                    lbl.AutoSize = false;
                    lbl.Margin = new Padding(0, 0, 0, 34);
                    // The width comes from the panel's size at this moment, before AutoSize and
                    // docking take effect, so it does not follow later resizes by itself.
                    lbl.Size = new Size(flp.Width - 20, 34);
                    lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, FontStyle.Bold);
                    lbl.BackColor = ColorTranslator.FromHtml(fRow["familyColor"].ToString());
                    lbl.ForeColor = Color.DimGray;
                    lbl.Text = fRow["familyDesc"].ToString().ToUpperInvariant();
                    lbl.TextAlign = ContentAlignment.MiddleCenter;
                    flp.Controls.Add(lbl);
                }
                flp.AutoSize = true;
                flp.Dock = DockStyle.Top;
                flp.Resize += BooksFlowLayoutPanel_Resize;

                // The shrunk left bar, hidden control area and 20-pixel top and bottom padding
                // give the book panel the full width of the tab.
                BackPanel docPanel = new BackPanel();
                docPanel.ShrinkLeftbar();
                docPanel.control_container.Visible = false;
                docPanel.data_container.Padding = new Padding(docPanel.data_container.Padding.Left, 20, docPanel.data_container.Padding.Right, 20);
                docPanel.data_container.Controls.Add(flp);

                TabPage docTabPage = new TabPage();
                docTabPage.Text = LocMain.Documentation;
                docTabPage.Tag = "documentation";
                docTabPage.BackColor = Color.White;
                docTabPage.AutoScroll = true;
                docTabPage.AutoScrollMargin = new Size(20, 20);
                docTabPage.Padding = new Padding(20);

                // The tab is selected before docPanel.Show so the panel appears on the page the
                // user is now looking at.
                mainTabControl.TabPages.Add(docTabPage);
                mainTabControl.SelectedTab = docTabPage;
                docPanel.Show(docTabPage);
            }
            this.Cursor = Cursors.Default;
            theSender.Enabled = true;
        }

        /// <summary>
        /// Builds the paged unit list for the subtype whose code is the clicked book's Name.
        /// </summary>
        private void docFamily_MouseClick(object sender, EventArgs e)
        {
            BackPanel docFamPanel = new BackPanel();

            // Both dictionaries are filled from catalog rows with Add, which throws if the same
            // Code appears twice in one table.
            Dictionary<string, string> labels = new Dictionary<string, string>();
            Dictionary<string, string> symbols = new Dictionary<string, string>();

            while (Updater.IsDbLocked) Application.DoEvents();
            DataTable dt = Generic.GetCatalogData("LABEL");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    labels.Add(dr["Code"].ToString(), dr["Description"].ToString());
                }
            }

            dt = Generic.GetCatalogData("SYMBOL");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    symbols.Add(dr["Code"].ToString(), dr["Description"].ToString());
                }
            }

            dt = Generic.GetCatalogData("SUBTYPE", ((Control)sender).Name);
            // The panel title is the subtype description taken from the first returned row.
            if (dt != null) docFamPanel.Title = dt.Rows[0]["Description"].ToString();

            // The wait cursor starts only now, after labels and symbols have loaded, and is reset
            // after the panel is shown.
            this.Cursor = Cursors.WaitCursor;
            dt = Generic.GetCatalogData("DOCUMENTATION_UNIT_LIST", ((Control)sender).Name);
            if (dt != null)
            {
                // The pagination receives the whole unit table plus six context entries in a fixed
                // sequence: the table, the "table#subType" key, labels, symbols, the documentation
                // check type and the unit click callback.
                docFamPanel.pagination.ClickedButton += Pagination_ClickedButton;

                // Wrapping docFamilyUnit_MouseClick in an Action lets the pagination wire unit-box
                // clicks back into this form without a direct reference to it.
                Action<object, EventArgs> UnitBoxButton_Click = new Action<object, EventArgs>(docFamilyUnit_MouseClick);
                docFamPanel.pagination.DataObjects.Add(dt);
                docFamPanel.pagination.DataObjects.Add("table#subType");
                docFamPanel.pagination.DataObjects.Add(labels);
                docFamPanel.pagination.DataObjects.Add(symbols);
                docFamPanel.pagination.DataObjects.Add(Tools.UnitBox.CheckType.Documentation);
                docFamPanel.pagination.DataObjects.Add(UnitBoxButton_Click);

                // Integer division rounds down, so a remainder adds a page; with 12 units per
                // page, 30 rows give 2 full pages plus 6 left over, so 3 pages.
                int pages = dt.Rows.Count / Common.MAX_PAGINATION_UNITS;
                if (dt.Rows.Count % Common.MAX_PAGINATION_UNITS != 0) pages++;

                // The pager strip is shown only when more than one page exists, but Setup still
                // runs for a single page.
                docFamPanel.ShowPagination = pages > 1;
                docFamPanel.pagination.Setup(pages);
            }
            // The panel is placed on the tab page that holds the clicked book.
            docFamPanel.Show(Common.FindControl<TabPage>((Control)sender));
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Shows one unit's documents in a new panel on the unit box's tab and appends the unit's
        /// short name to that tab's title.
        /// </summary>
        private void docFamilyUnit_MouseClick(object sender, EventArgs e)
        {
            Control theSender = (Control)sender;
            if (!theSender.Enabled) return;
            // As with the books, the unit box stays disabled until the panel is shown, blocking
            // duplicate panels from fast clicks.
            theSender.Enabled = false;

            this.Cursor = Cursors.WaitCursor;
            while (Updater.IsDbLocked) Application.DoEvents();

            // The sender must be a UnitBox; the cast throws for any other control.
            Tools.UnitBox unitBox = (Tools.UnitBox)sender;
            BackPanel unitBackPanel = new BackPanel();
            unitBackPanel.Title = unitBox.UnitName;
            // The 25-pixel right padding keeps the link list clear of the vertical scrollbar.
            unitBackPanel.data_container.Padding = new Padding(0, 0, 25, 0);

            // Layout is suspended while the alert and all document rows are added so the panel is
            // laid out once at ResumeLayout.
            unitBackPanel.SuspendLayout();

            // The update notice appears only in deployed or beta runs, and only if at least one of
            // the five document kinds is set to update.
            if (Common.IsDeployed || betaMode)
            {
                if (Settings.Updater.UpdateSHEETS || Settings.Updater.UpdateACCEX || Settings.Updater.UpdateBIM || Settings.Updater.UpdateBOOK || Settings.Updater.UpdateDWG)
                {
                    Label updalert = new Label();
                    updalert.AutoSize = false;
                    updalert.Dock = DockStyle.Top;
                    updalert.Margin = new Padding(0, 0, 0, 34);
                    // The height 30 + 31 gives room for two lines of notice text.
                    updalert.Size = new Size(150, 30 + 31);
                    updalert.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, FontStyle.Regular);
                    updalert.BackColor = Color.FromArgb(69, Color.LightSkyBlue);
                    updalert.Text = Common.ResX(LocMain.updateDocs_Alert);
                    updalert.TextAlign = ContentAlignment.MiddleCenter;

                    unitBackPanel.Add(updalert);
                }
            }

            // FillUnitDocumentation is called without a language, so it uses the session's
            // documentation language.
            unitBackPanel.AddRange(FillUnitDocumentation(unitBox.UnitCode));

            // The language switch button is always offered; the selection button is OR-ed in only
            // when the unit is selectable, demo mode is off and the feature is enabled.
            unitBackPanel.ShowButtons = BackPanel.BottomButtons.ChangeDocumentationLanguage;
            if (Generic.IsSelectable(unitBox.Tag.ToString(), unitBox.UnitCode) && !demoMode && AppFeatures.ShowSelection)
            {
                unitBackPanel.ShowButtons |= BackPanel.BottomButtons.OpenCheck;
                unitBackPanel.ClickedButton += docFamilyUnitBottomButtons_Click;
            }
            // The unit code is kept in the panel's Tag because docFamilyUnitBottomButtons_Click
            // reads it from there to open the selection.
            unitBackPanel.Tag = unitBox.UnitCode;


            unitBackPanel.ResumeLayout();
            this.Cursor = Cursors.Default;

            unitBackPanel.Show(Common.FindControl<TabPage>(theSender));

            // The tab is found after Show, from the same sender, so the title change lands on the
            // page that now shows this unit.
            TabPage unitTabPage = Common.FindControl<TabPage>(sender);
            unitTabPage.Text += " (" + Generic.GetUnitShortName(unitBox.UnitCode) + ")";

            theSender.Enabled = true;
        }

        /// <summary>
        /// Handles only the OpenCheck button; setting handled tells BackPanel that the click was
        /// consumed, and any other button is left to BackPanel.
        /// </summary>
        private void docFamilyUnitBottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            if (e.FiredButton != BackPanel.BottomButtons.OpenCheck) return;
            e.handled = true;
            // The sender is the panel itself, whose Tag was set to the unit code in
            // docFamilyUnit_MouseClick.
            openSelection(sender, ((Control)sender).Tag.ToString());
        }

        /// <summary>
        /// Opens one document link: web entries are downloaded first, then PDFs go to the internal
        /// viewer if enabled, drawing and archive files are offered for saving, and anything else
        /// opens with the system's default program.
        /// </summary>
        private void docFamilyUnitDoc_MouseClick(object sender, EventArgs e)
        {
            string docPath = ((Button)sender).Tag.ToString();
            if (docPath.StartsWith("url://"))
            {
                // Without a logged-in user, only paths containing "/schede/" open when login is
                // required; every other online document stops here.
                if (AppFeatures.IsLoginNeeded && !MySession.Current.User.isLogged && !docPath.Contains("/schede/"))
                { // documenti online riservati ad utenti loggati, foglioni enologin, per tutti
                    MessageBox.Show(this, LocMain.NotLogged, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A download is refused while an update is pending, so the two transfers do not
                // run at the same time.
                if (Updater.IsPending)
                {
                    MessageBox.Show(this, LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                this.Cursor = Cursors.WaitCursor;
                // IndexOf finds the first "//", the one right after "url:", so the Substring keeps
                // the whole web address including its own scheme. A null result means the download
                // failed.
                docPath = Updater.DownloadFile(docPath.Substring(docPath.IndexOf("//") + 2));
                this.Cursor = Cursors.Default;
                if (docPath == null)
                {
                    MessageBox.Show(this, string.Format(Common.ResX(LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // The single & evaluates both sides; the check matches any name ending in "pdf", with
            // or without a dot.
            if (Settings.Application.UseInternalPdfViewer & (docPath.ToLower()).EndsWith("pdf"))
            {
                BackPanel PDFView = new BackPanel();
                PDFView.Show(Common.FindControl<TabPage>((Control)sender), docPath, ((Control)sender).Text);
            }
            else
            {
                // Drawing files are copied to a place the user picks instead of being opened; an
                // existing target is overwritten, and a copy error is only logged.
                if (docPath.ToLower().EndsWith("dwg"))
                {
                    SaveFileDialog sdlg = new SaveFileDialog();
                    sdlg.FileName = Path.GetFileName(docPath);
                    sdlg.DefaultExt = "dwg";

                    sdlg.Filter = "AutoCAD files (*.dwg)|*.dwg";

                    if (sdlg.ShowDialog(this) == DialogResult.OK)
                    {
                        try
                        {
                            File.Copy(docPath, sdlg.FileName, true);
                        }
                        catch (Exception saveEx)
                        {
                            Logger.WriteLine("Error saving file: " + saveEx.Message, true);
                        }
                    }
                }
                else if (docPath.ToLower().EndsWith("zip"))
                {
                    // Archives follow the same save-a-copy path as drawing files, with their own
                    // filter and default extension.
                    SaveFileDialog sdlg = new SaveFileDialog();
                    sdlg.FileName = Path.GetFileName(docPath);
                    sdlg.DefaultExt = "zip";

                    sdlg.Filter = "ZIP files (*.zip)|*.zip";

                    if (sdlg.ShowDialog(this) == DialogResult.OK)
                    {
                        try
                        {
                            File.Copy(docPath, sdlg.FileName, true);
                        }
                        catch (Exception saveEx)
                        {
                            Logger.WriteLine("Error saving file: " + saveEx.Message, true);
                        }
                    }
                }
                else
                {
                    // Only this branch checks that the file exists, since it hands the path to the
                    // operating system, which would otherwise fail with a less useful message.
                    if (!File.Exists(docPath))
                    {
                        Logger.WriteLine("Document click [file not found]: " + docPath, true);
                        MessageBox.Show(this, Common.ResX(LocMain.PdfError_Missing), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    try
                    {
                        // Process.Start with a file path opens it with the program associated to
                        // its extension; failures are logged and reported.
                        Process.Start(docPath);
                    }
                    catch (Exception psEx)
                    {
                        Logger.WriteLine("Open document with external viewer error: " + psEx.Message, true);
                        MessageBox.Show(this, LocMain.PdfError_Text, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the context menu shared by all document links; SourceControl is the link button the
        /// menu was opened on, and its Tag gives the path.
        /// </summary>
        private void docContextMenu_MouseClick(object sender, ToolStripItemClickedEventArgs e)
        {
            Button btn = (Button)(((ContextMenuStrip)sender).SourceControl);
            string path = btn.Tag.ToString();
            // Items 0 to 2 need a local file, so web entries are downloaded first; item 3 only
            // copies a link and skips the download.
            if (e.ClickedItem != docMenu.Items[3] && path.StartsWith("url://"))
            {
                this.Cursor = Cursors.WaitCursor;
                path = Updater.DownloadFile(path.Substring(path.IndexOf("//") + 2));
                this.Cursor = Cursors.Default;
                if (path == null)
                {
                    MessageBox.Show(this, string.Format(Common.ResX(LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            if (e.ClickedItem == docMenu.Items[0])
            {
                // The menu is closed before the dialog opens so it does not stay on screen behind
                // the modal window.
                docMenu.Close();
                SaveFileDialog sdlg = new SaveFileDialog();
                sdlg.FileName = Path.GetFileName(path);
                // GetExtension returns the extension with its leading dot, which becomes the
                // dialog's default extension.
                sdlg.DefaultExt = Path.GetExtension(path);

                if (sdlg.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        File.Copy(path, sdlg.FileName, true);
                    }
                    catch (Exception saveEx)
                    {
                        Logger.WriteLine("Error saving file: " + saveEx.Message, true);
                    }
                }
            }
            else if (e.ClickedItem == docMenu.Items[1])
            {
                try
                {
                    docMenu.Close();
                    // The button's text becomes the mail subject and the resolved file path the
                    // attachment.
                    Common.SendViaMail(btn.Text, path);
                }
                catch (Exception attachEx)
                {
                    Logger.WriteLine("Error attaching file to mail: " + attachEx.Message, true);
                }
            }
            else if (e.ClickedItem == docMenu.Items[2])
            {
                docMenu.Close();
                try
                {
                    Process.Start(path);
                }
                catch (Exception extwvEx)
                {
                    Logger.WriteLine("Error opening file with system default viewer: " + extwvEx.Message, true);
                }
            }
            else
            {
                docMenu.Close();
                try
                {
                    if (path.StartsWith("url://"))
                    {
                        Clipboard.SetText(path.Substring(path.IndexOf(@"//") + 2));
                    }
                    else
                    { // localpath...
                        // A local path is turned into a web link by cutting the documents root and
                        // flipping backslashes: root + "\folder\a.pdf" becomes "/folder/a.pdf",
                        // then "folder/a.pdf", appended to the documentation web path.
                        string docPath = path.Replace(Generic.PRODUCT_DOCUMENTS, "").Replace(@"\", "/");
                        if (docPath.StartsWith("/")) docPath = docPath.Substring(1);
                        Clipboard.SetText(Settings.Application.DocumentationWebPath + docPath);
                    }
                }
                catch (Exception webEx)
                {
                    Logger.WriteLine("Error building web link: " + webEx.Message, true);
                }
            }
        }

        /// <summary>
        /// Hovering marks a link with the hand cursor and teal text; focus moves to the link's
        /// grandparent container.
        /// </summary>
        private void docLink_MouseHover(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
            ((Control)sender).Parent.Parent.Focus();
            ((Control)sender).ForeColor = MetroFramework.MetroColors.Teal;
        }

        /// <summary>
        /// Undoes the hover look; both handlers are attached only to rows that have a file.
        /// </summary>
        private void docLink_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
            ((Control)sender).ForeColor = Color.Black;
        }

        /// <summary>
        /// Returns the controls for one unit's documentation in display order: folder headers and
        /// document rows, then accessory groups, then drawings or a drawing notice. An empty result
        /// becomes a single "no documents" label, while any exception yields an empty array.
        /// </summary>
        public Control[] FillUnitDocumentation(string unit, string language = null)
        {
            List<Control> docElements = new List<Control>();

            string oldFolder = string.Empty;
            // Kept false, so every row's obsolete flag from the database is shown as is.
            bool skipObsolete = false; // false: mostra documenti obsoleti/svst

            while (Updater.IsDbLocked) Application.DoEvents();

            // A null language falls back to the current session's documentation language.
            if (language == null) language = MySession.Current.oLang.Documentation;

            try
            {
                DataTable dt;
                // Demo mode lists only the sheets query and skips the accessory and drawing
                // sections below.
                if (demoMode)
                {
                    dt = Generic.GetDocuments("SHEETS_ONLY", unit, language);
                }
                else
                {
                    dt = Generic.GetDocuments("DOCS", unit, language);
                }

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A header is added whenever the folder differs from the last header's
                        // folder, so rows arriving grouped by folder get one header per group.
                        // Rows in "uop" get no header and leave oldFolder unchanged.
                        if (oldFolder != dr["folder"].ToString() & dr["folder"].ToString() != "uop")
                        {
                            oldFolder = dr["folder"].ToString();

                            MetroFramework.Controls.MetroLabel folderlbl = new MetroFramework.Controls.MetroLabel();
                            folderlbl.AutoSize = true;
                            folderlbl.Margin = new Padding(0, 16, 0, 7);
                            folderlbl.FontSize = MetroFramework.MetroLabelSize.Tall;
                            folderlbl.FontWeight = MetroFramework.MetroLabelWeight.Regular;
                            // The header text is the localized resource named after the folder
                            // plus "Label", looked up in the requested language.
                            folderlbl.Text = Common.ResX(Generic.ResourceManagers.LocMain, oldFolder + "Label", language);
                            docElements.Add(folderlbl);
                        }
                        // Rows in the "schede" folder point at the web when sheet updates are off;
                        // all other folders do so when book updates are off. A null description
                        // becomes an empty note.
                        docElements.Add(getDocumentationRow(false, Generic.ParseSqlBool(dr["isObsolete"]) && !skipObsolete, dr["folder"].ToString(), dr["filename"].ToString(), dr["typeDesc"].ToString(), Convert.IsDBNull(dr["description"]) ? "" : dr["description"].ToString(), null, dr["folder"].ToString() == "schede" ? !Settings.Updater.UpdateSHEETS : !Settings.Updater.UpdateBOOK));
                    }
                }

                if (!demoMode)
                {
                    dt = Generic.GetDocuments("ACCS", unit, language);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        MetroFramework.Controls.MetroLabel accslbl = new MetroFramework.Controls.MetroLabel();
                        accslbl.AutoSize = true;
                        accslbl.Margin = new Padding(0, 16, 0, 7);
                        accslbl.FontSize = MetroFramework.MetroLabelSize.Tall;
                        accslbl.FontWeight = MetroFramework.MetroLabelWeight.Regular;
                        accslbl.Text = Common.ResX(Generic.ResourceManagers.LocMain, "accexLabel", language);
                        docElements.Add(accslbl);

                        // Child accessories (childOf > 0) are copied into their own table sorted
                        // by description; ToTable(true) drops duplicate rows.
                        dt.DefaultView.RowFilter = "childOf > 0";
                        dt.DefaultView.Sort = "description ASC";
                        DataTable dtChild = dt.DefaultView.ToTable(true);

                        // The same view is then refiltered to top-level accessories, so the loop
                        // below walks parents only, in description order.
                        dt.DefaultView.RowFilter = "childOf = 0";
                        dt.DefaultView.Sort = "description";
                        foreach (DataRowView drv in dt.DefaultView)
                        {
                            DataRow dr = drv.Row;

                            docElements.Add(getDocumentationRow(false, Generic.ParseSqlBool(dr["isObsolete"]) && !skipObsolete, dr["folder"].ToString(), dr["filename"].ToString(), "", dr["description"].ToString(), dr["tooltip"].ToString(), !Settings.Updater.UpdateACCEX));
                            // Children are listed only if the parent has a file name and at least
                            // one child's childOf equals the parent's id; children are then
                            // indented by getDocumentationRow.
                            if (dtChild.AsEnumerable().Any(child => !string.IsNullOrEmpty(dr["filename"].ToString()) && Convert.ToInt64(dr["id"]) == child.Field<Int64>("childOf")))
                            {
                                // Refiltering dtChild's view per parent gives exactly that
                                // parent's children, still sorted by description.
                                dtChild.DefaultView.RowFilter = "childOf = " + Convert.ToInt64(dr["id"]).ToString();
                                foreach (DataRowView drChild in dtChild.DefaultView)
                                {
                                    docElements.Add(getDocumentationRow(true, Generic.ParseSqlBool(drChild["isObsolete"]) && !skipObsolete, drChild["folder"].ToString(), drChild["filename"].ToString(), "", drChild["description"].ToString(), drChild["tooltip"].ToString(), !Settings.Updater.UpdateACCEX));
                                }
                            }
                        }
                    }

                    // Drawings are considered only when some documentation has already been added
                    // for the unit.
                    if (docElements.Count > 0)
                    {
                        // If either drawing query returns a table, one of two outcomes follows: a
                        // configurable unit gets a single notice naming both drawing kinds, and
                        // any other unit gets the BIM and DWG lists.
                        if (Generic.GetDocuments("BIM", unit) != null || Generic.GetDocuments("DWG", unit) != null)
                        {
                            if (Generic.HasConfiguration(unit))
                            {
                                Label lbl = new Label();
                                lbl.AutoSize = true;
                                lbl.Margin = new Padding(0, 34, 0, 0);
                                lbl.Padding = new Padding(16);
                                lbl.Location = new Point(0, 0);
                                lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, FontStyle.Regular);
                                lbl.BackColor = Color.Moccasin;
                                lbl.Text = Common.ResX(Common.ResX(Generic.ResourceManagers.LocMain, "drawLabel_BIM", language) + " / " + Common.ResX(Generic.ResourceManagers.LocMain, "drawLabel_DWG", language) + ":" + Environment.NewLine + LocMain.TechnicalDrawings_alert);
                                docElements.Add(lbl);
                            }
                            else
                            {
                                // Each drawing query runs a second time here to get its rows; a
                                // section header is added only when that table has rows.
                                dt = Generic.GetDocuments("BIM", unit);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    MetroFramework.Controls.MetroLabel bimlbl = new MetroFramework.Controls.MetroLabel();
                                    bimlbl.AutoSize = true;
                                    bimlbl.Margin = new Padding(0, 16, 0, 7);
                                    bimlbl.FontSize = MetroFramework.MetroLabelSize.Tall;
                                    bimlbl.FontWeight = MetroFramework.MetroLabelWeight.Regular;
                                    bimlbl.Text = Common.ResX(Generic.ResourceManagers.LocMain, "drawLabel_BIM", language);
                                    docElements.Add(bimlbl);
                                    foreach (DataRow dr in dt.Rows)
                                        docElements.Add(getDocumentationRow(false, Generic.ParseSqlBool(dr["isObsolete"]) && !skipObsolete, dr["folder"].ToString(), dr["filename"].ToString(), "BIM - " + (Convert.IsDBNull(dr["description"]) || string.IsNullOrEmpty(dr["description"].ToString()) ? Path.GetFileNameWithoutExtension(dr["filename"].ToString()) : dr["description"].ToString()), "", null, !Settings.Updater.UpdateBIM));
                                }

                                dt = Generic.GetDocuments("DWG", unit);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    MetroFramework.Controls.MetroLabel dwglbl = new MetroFramework.Controls.MetroLabel();
                                    dwglbl.AutoSize = true;
                                    dwglbl.Margin = new Padding(0, 16, 0, 7);
                                    dwglbl.FontSize = MetroFramework.MetroLabelSize.Tall;
                                    dwglbl.FontWeight = MetroFramework.MetroLabelWeight.Regular;
                                    dwglbl.Text = Common.ResX(Generic.ResourceManagers.LocMain, "drawLabel_DWG", language);
                                    docElements.Add(dwglbl);

                                    foreach (DataRow dr in dt.Rows)
                                        docElements.Add(getDocumentationRow(false, Generic.ParseSqlBool(dr["isObsolete"]) && !skipObsolete, dr["folder"].ToString(), dr["filename"].ToString(), "DWG - " + (Convert.IsDBNull(dr["description"]) || string.IsNullOrEmpty(dr["description"].ToString()) ? Path.GetFileNameWithoutExtension(dr["filename"].ToString()) : dr["description"].ToString()), "", null, !Settings.Updater.UpdateDWG));
                                }
                            }
                        }
                    }
                }

                // This notice is added only when nothing else was produced, including in demo mode
                // with no sheets.
                if (docElements.Count == 0)
                {
                    Label lbl = new Label();
                    lbl.AutoSize = true;
                    lbl.Margin = new Padding(0, 34, 0, 0);
                    lbl.Padding = new Padding(9);

                    lbl.Location = new Point(0, 0);
                    lbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, FontStyle.Regular);
                    lbl.BackColor = Color.Khaki;
                    lbl.Text = Common.ResX(LocMain.NoDocumentsForThisLanguage);
                    docElements.Add(lbl);
                }
            }
            catch (Exception unitFillEx)
            {
                // On any error the partial list is discarded, so the caller gets no controls at
                // all rather than a half-built list.
                docElements.Clear();
                // The Replace removes the literal text backslash-r backslash-n from the message,
                // not real line breaks.
                Logger.WriteLine("Fill unit documentation error: " + unitFillEx.Message.Replace("\\r\\n", " "), true);
            }
            return docElements.ToArray();
        }

        /// <summary>
        /// Builds one flat, borderless link button; child rows sit at x 77, others at x 34, and all
        /// share the docMenu context menu.
        /// </summary>
        private Button getDocumentationRow(bool isChild, bool isObsolete, string folderPath, string filePath, string captionText, string captionNote, string captionTooltip, bool fromWeb)
        {
            // The Uri constructor throws if the documentation web path setting is not an absolute
            // URI, even for rows that end up local.
            Uri docWebPath = new Uri(Settings.Application.DocumentationWebPath);
            Button btn = new Button();
            btn.AutoSize = true;
            btn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            btn.BackColor = Color.Transparent;
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btn.FlatStyle = FlatStyle.Flat;
            btn.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btn.ImageAlign = ContentAlignment.MiddleLeft;
            btn.Location = new Point(isChild ? 77 : 34, 0);
            btn.Text = string.Empty;
            btn.TextImageRelation = TextImageRelation.ImageBeforeText;
            btn.UseVisualStyleBackColor = false;
            btn.ContextMenuStrip = docMenu;

            // A row without a file gets left padding equal to the icon width so its text lines up
            // with linked rows, and it has no click handlers or Tag.
            if (string.IsNullOrEmpty(filePath))
                btn.Padding = new Padding(Properties.Resources.doc_icon.Width, btn.Padding.Top, btn.Padding.Right, btn.Padding.Bottom);
            else
            {
                btn.Image = Properties.Resources.doc_icon;
                btn.Click += docFamilyUnitDoc_MouseClick;
                btn.MouseLeave += docLink_MouseLeave;
                btn.MouseHover += docLink_MouseHover;
                if (fromWeb)
                {
                    // The relative part is resolved against the base with standard Uri rules, so
                    // the base needs a trailing slash to keep its last path segment.
                    btn.Tag = "url://" + new Uri(docWebPath, folderPath + "/" + filePath).ToString();
                }
                else
                    btn.Tag = Path.Combine(Path.Combine(Generic.PRODUCT_DOCUMENTS, folderPath), filePath);
            }

            // Text is built as: discontinued prefix, caption, " - " and note (the separator only
            // if both exist), then the tooltip in brackets; for example "Guide", "Setup" and "EN"
            // give "Guide - Setup (EN)".
            if (isObsolete) btn.Text += LocMain.Discontinued_Documentation + " ";
            btn.Text += captionText;

            if (!string.IsNullOrEmpty(captionNote))
            {
                if (!string.IsNullOrEmpty(captionText)) btn.Text += " - ";
                btn.Text += captionNote;
            }

            if (!string.IsNullOrEmpty(captionTooltip)) btn.Text += " (" + captionTooltip + ")";
            // Trim removes the trailing space left when only the discontinued prefix is present.
            btn.Text = btn.Text.Trim();
            return btn;
        }
    }
}
