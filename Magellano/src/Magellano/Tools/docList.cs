/*
 * Shows a list of documents in a two-column grid. On double-click it opens the chosen document in
 * a new tab of the owner form or, in SID mode, copies the clicked value to the clipboard. Callers
 * set Documents, DocumentsType and, if wanted, OptionalTabDescription before the form loads.
 * OnLoad reads them once to pick captions, the label table and docFolder, and then fills the grid.
 * The double-click handler relies on docFolder and on the docID and docDescription cells filled
 * during that load. It turns an ID into a local path or a downloaded file and hands it to a
 * BackPanel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TradeWright.UI.Forms;

namespace Magellano.Tools
{
    public class docList : Form
    {
        /// <summary>
        /// Set in OnLoad for each document type. It is used both as a subfolder under
        /// PRODUCT_DOCUMENTS and as a path segment relative to the documentation web path, and it
        /// stays null in SID mode.
        /// </summary>
        private string docFolder;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_close;
        /// <summary>
        /// Holds two columns, docID (column 0) and docDescription (column 1). The handlers look
        /// cells up by these column names, so renaming a column breaks them.
        /// </summary>
        private MetroFramework.Controls.MetroGrid docGrid;
        private System.Windows.Forms.Label descLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn docID;
        private System.Windows.Forms.DataGridViewTextBoxColumn docDescription;

        /// <summary>
        /// Chooses the captions, the row-label table, the document folder and what a double-click
        /// does. Each value has its own case in OnLoad.
        /// </summary>
        public enum documentType
        {
            AntiVibrationPad,
            WiringDiagram,
            Sid
        }

        /// <summary>
        /// Documents may be a string[,] of ready rows, a string[] of '+'-joined lists, or, in SID
        /// mode only, a string holding an encoded key.
        /// </summary>
        public object Documents { get; set; }
        /// <summary>
        /// Defaults to AntiVibrationPad in the constructor. It must be set before the form loads,
        /// because OnLoad reads it only once.
        /// </summary>
        public documentType DocumentsType { get; set; }

        /// <summary>
        /// When non-empty, it is appended in parentheses to the title of every tab opened from this
        /// list. The null default adds nothing.
        /// </summary>
        public string OptionalTabDescription { get; set; }

        public docList()
        {
            this.InitializeComponent();
            this.DocumentsType = documentType.AntiVibrationPad;
            this.OptionalTabDescription = null;
            // The grid events are wired after InitializeComponent, because docGrid exists only
            // from that point.
            docGrid.CellDoubleClick += DocGrid_CellDoubleClick;
            docGrid.CellMouseEnter += DocGrid_CellMouseEnter;
            docGrid.CellMouseLeave += DocGrid_CellMouseLeave;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The wait cursor is set on the containing form for the time the grid is being filled.
            this.FindForm().Cursor = Cursors.WaitCursor;

            button_close.Text = valnoLio.LocMain.button_Close;

            // Row-label table indexed by element position in a one-dimensional Documents array. It
            // stays null for any DocumentsType outside the three cases.
            string[] sid_rowNamesMod4 = null;

            switch (DocumentsType)
            {
                case documentType.AntiVibrationPad:
                    this.Text = valnoLio.LocMain.AntivibrationKits;
                    descLabel.Text = valnoLio.LocMain.BackPanel_AntivibrationKits;
                    // The designer hides column 0. Here its visibility is set per type, so the ID
                    // shows for kits and SID keys and stays hidden for wiring diagrams, where the
                    // double-click still reads it.
                    docGrid.Columns[0].Visible = true;
                    sid_rowNamesMod4 = new[] { valnoLio.LocMain.AntivibrationKits_Kit, valnoLio.LocMain.AntivibrationKits_AntivibratingMount };
                    docFolder = "avpad";
                    break;

                case documentType.WiringDiagram:
                    this.Text = valnoLio.LocMain.WiringDiagram;
                    descLabel.Text = valnoLio.LocMain.BackPanel_WiringDiagram;
                    docGrid.Columns[0].Visible = false;
                    sid_rowNamesMod4 = new[] { valnoLio.LocMain.WiringDiagram_Base, valnoLio.LocMain.WiringDiagram_ElectricBoard, valnoLio.LocMain.WiringDiagram_ThermostaticValve, valnoLio.LocMain.WiringDiagram_HeatRecovery, valnoLio.LocMain.WiringDiagram_Fans, valnoLio.LocMain.WiringDiagram_HydronicKit };
                    docFolder = "wdiag";
                    break;

                case documentType.Sid:
                    this.Text = "SID";
                    descLabel.Text = "Content of SID";
                    docGrid.Columns[0].Visible = true;
                    sid_rowNamesMod4 = new[] { "Key", "Content" };
                    // SID mode has no document folder; its double-click only copies a value and
                    // never builds a path.
                    docFolder = null;
                    break;
            }

            try
            {
                // Clearing first makes a reload replace the rows instead of appending to them.
                docGrid.Rows.Clear();

                // A null Documents, or a string outside SID mode, adds no rows, so the grid ends
                // up hidden.
                if (Documents != null && Documents is Array)
                {
                    // A two-dimensional string array is taken as ready-made rows: column 0 feeds
                    // docID and column 1 feeds docDescription.
                    if (((Array)Documents).Rank == 2)
                    {
                        // GetLength(0) is the row count, and the cast below needs a string[,]. If
                        // filling throws, the empty catch ends the fill at that point and skips
                        // the visibility update.
                        for (int i = 0; i < ((Array)Documents).GetLength(0); i++)
                        {
                            docGrid.Rows.Add(((string[,])Documents)[i, 0], ((string[,])Documents)[i, 1]);
                        }
                    }
                    else
                    {
                        // Each element of the one-dimensional array is a '+'-separated list of
                        // items, and all items from element i share the label sid_rowNamesMod4[i].
                        // The array must hold no more elements than that label table: 2 for
                        // anti-vibration kits, 6 for wiring diagrams. For example, "A1+B2" at
                        // index 0 of a wiring-diagram list adds rows (A1, base) and (B2, base).
                        for (int i = 0; i < ((Array)Documents).Length; i++)
                        {
                            string[] currOption = ((string[])Documents)[i].Split('+');
                            foreach (string currItem in currOption)
                            {
                                // Empty items are skipped, so a trailing or doubled '+' adds no
                                // blank row.
                                if (!string.IsNullOrEmpty(currItem))
                                {
                                    docGrid.Rows.Add(currItem, sid_rowNamesMod4[i]);
                                }
                            }
                        }
                    }
                }
                else if (Documents != null && Documents is string && DocumentsType == documentType.Sid)
                {
                    // When Decode returns false, no rows are added and the grid is hidden below.
                    zentaVio.Generic.sidKey sidObject = new zentaVio.Generic.sidKey();
                    if (sidObject.Decode((string)Documents))
                    {
                        int i = 0;
                        docGrid.Rows.Add("sidVersion", sidObject.sidVersion);
                        docGrid.Rows.Add("AppVersion", sidObject.AppVersion);
                        docGrid.Rows.Add("DateTime", sidObject.DateTime);
                        docGrid.Rows.Add("Catalog", sidObject.Catalog);
                        docGrid.Rows.Add("UnitCode", sidObject.UnitCode);
                        docGrid.Rows.Add("CommercialCode", sidObject.CommercialCode);
                        docGrid.Rows.Add("GenericModel", sidObject.GenericModel);
                        // The configurations are joined with bare commas into a single cell, so
                        // the entries "A", "B" and "C" become "A,B,C".
                        docGrid.Rows.Add("FlangeConfigurations", string.Join(",", sidObject.FlangeConfigurations));
                        // The price header row and its lines are added only when prices exist,
                        // which keeps an empty "Prices" label out of the grid.
                        if (sidObject.Prices.Count > 0)  
                        {
                            docGrid.Rows.Add("Prices", "codice, descrizione, numero indice, sconto, quantità, subtotale");
                            // Each price tuple becomes one line of six fields joined by ", ". The
                            // line sits under an empty key cell, so it reads as a continuation of
                            // the Prices row.
                            foreach (string currPrice in sidObject.Prices.Select(t => $"{t.Item1}, {t.Item2}, {t.Item3}, {t.Item4}, {t.Item5}, {t.Item6}"))
                            {
                                docGrid.Rows.Add("", currPrice);
                            }
                        }

                        // The counter only marks the first message, so the "Messages" label
                        // appears once and the following messages get an empty key cell.
                        i = 0;
                        foreach (string currMessage in sidObject.Messages)
                        {
                            docGrid.Rows.Add(i == 0 ? "Messages" : "", currMessage);
                            i++;
                        }

                        // UserId is always the last row of a decoded key.
                        docGrid.Rows.Add("UserId", sidObject.UserId);
                    }
                }

                // With no rows, the grid is hidden and only the description label shows.
                docGrid.Visible = docGrid.Rows.Count > 0;
                // Nothing stays selected after filling, so the first highlight comes from
                // hovering.
                docGrid.ClearSelection();
            }
            catch { }


            // Placed after the try, so the cursor is restored even when filling throws, because
            // the catch swallows the exception.
            this.FindForm().Cursor = Cursors.Default;
        }

        private void DocGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header row
            if (e.RowIndex == -1) { return; }

            // In SID mode a double-click copies only the value column to the clipboard, and no
            // document is opened.
            if (DocumentsType == documentType.Sid)
            {
                DataObject ido = new DataObject();
                // Only docDescription is copied as plain text. For the continuation rows of Prices
                // and Messages, that is the single line in that row, not the whole group.
                ido.SetText((string)docGrid.Rows[e.RowIndex].Cells["docDescription"].Value, TextDataFormat.Text);
                Clipboard.SetDataObject(ido);
                return;
            }

            TradeWright.UI.Forms.TabControlExtra tabs = null;
            // The owner is expected to belong to a MainForm; the cast fails with any other owner.
            MainForm mf = (MainForm)Owner.FindForm();
            // Read from docID even when that column is hidden, because hidden cells still hold
            // their values.
            string docName = (string)docGrid.Rows[e.RowIndex].Cells["docID"].Value;
            string docDesc = null;
            Uri docWebPath = new Uri(Settings.Application.DocumentationWebPath);

            // A row whose ID is empty, possible with a two-dimensional Documents array, does
            // nothing on double-click.
            if (string.IsNullOrEmpty(docName)) { return; }
            switch (DocumentsType)
            {
                case documentType.AntiVibrationPad:
                    // For anti-vibration kits the tab title is the document ID itself, while
                    // wiring diagrams use the description column.
                    docDesc = (string)docGrid.Rows[e.RowIndex].Cells["docID"].Value;
                    break;
                case documentType.WiringDiagram:
                    docDesc = (string)docGrid.Rows[e.RowIndex].Cells["docDescription"].Value;
                    break;
            }

            // An ID that already holds an https address is downloaded as-is. Otherwise the file
            // comes from the local product documents folder when UpdateBOOK is set, or is
            // downloaded from the documentation web path.
            if (docName.StartsWith("https"))
            {
                this.Cursor = Cursors.WaitCursor;
                // The returned value replaces docName and is later passed to BackPanel.Show as the
                // document to display.
                docName = Updater.DownloadFile(docName, "pdf");
                this.Cursor = Cursors.Default;
            }
            else if (Settings.Updater.UpdateBOOK)
            {
                // For example, docFolder "avpad" and ID "K1" give PRODUCT_DOCUMENTS\avpad\K1.pdf.
                docName = System.IO.Path.Combine(System.IO.Path.Combine(zentaVio.Generic.PRODUCT_DOCUMENTS, docFolder), docName) + ".pdf";
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
                // The web path is resolved relative to DocumentationWebPath, giving docFolder +
                // "/" + id + ".pdf", for example "wdiag/X12.pdf".
                docName = Updater.DownloadFile(new Uri(docWebPath, docFolder + "/" + docName + ".pdf").ToString(), null);
                this.Cursor = Cursors.Default;

                // A null result means the download did not succeed. The user is warned, and no tab
                // is opened.
                if (docName == null)
                {
                    // The localized template is formatted with the product name as its argument,
                    // and the product name is also the box caption.
                    MessageBox.Show(this, string.Format(Common.ResX(valnoLio.LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // The last TabControlExtra among the owner's direct child controls receives the page.
            // If there is none, nothing is shown.
            foreach (Control cc in mf.Controls)
            {
                if (cc is TabControlExtra)
                {
                    tabs = (TabControlExtra)cc;
                }
            }

            if (tabs != null)
            {
                // A new page is added on every double-click, even when the same document is
                // already open in a tab.
                BackPanel bp = new BackPanel();
                TabPage tabPage = new TabPage();

                // The title comes from the docDesc chosen in the switch above: the ID for kits,
                // the description for wiring diagrams.
                tabPage.Text = docDesc;
                if (!string.IsNullOrEmpty(this.OptionalTabDescription))
                {
                    tabPage.Text = tabPage.Text + " (" + this.OptionalTabDescription + ")";
                }
                // The "documentation" tag marks this page as a document tab.
                tabPage.Tag = "documentation";
                tabPage.BackColor = System.Drawing.SystemColors.Control;
                tabPage.Padding = new Padding(20);
                tabs.TabPages.Add(tabPage);
                tabs.SelectedTab = tabPage;
                // The back button is hidden before Show, so the page opens with no back
                // navigation.
                bp.ShowBackButton(false);
                bp.Show(tabPage, docName, null);
            }
        }

        /// <summary>
        /// Keeps exactly one selected row, the one under the pointer. MultiSelect is off and
        /// FullRowSelect is on.
        /// </summary>
        private void DocGrid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Header row
            if (e.RowIndex == -1) { return; }

            // Hovering selects the whole row under the pointer, so the highlight follows the mouse
            // rather than clicks.
            docGrid.ClearSelection();
            docGrid.Rows[e.RowIndex].Selected = true;
        }

        private void DocGrid_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // When the pointer moves between cells, this clears the selection before the enter
            // handler selects the new row, so the highlight does not flicker off. Leaving the grid
            // leaves nothing selected.
            docGrid.ClearSelection();
        }

        protected override void Dispose(bool disposing)
        {
            // components can be null here, because InitializeComponent never assigns it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. button_close is the CancelButton and has DialogResult.Cancel, so
        /// clicking it or pressing Escape closes a modally shown dialog without a click handler.
        /// Both grid columns are read-only, and users cannot add, delete or resize rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle columnHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowsStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle descriptionStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.button_close = new System.Windows.Forms.Button();
            this.docGrid = new MetroFramework.Controls.MetroGrid();
            this.descLabel = new System.Windows.Forms.Label();
            this.docID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.docDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.docGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // button_close
            // 
            this.button_close.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_close.Location = new System.Drawing.Point(681, 346);
            this.button_close.Name = "button_close";
            this.button_close.Size = new System.Drawing.Size(75, 23);
            this.button_close.TabIndex = 1;
            this.button_close.Text = "close";
            // 
            // docGrid
            // 
            this.docGrid.AllowUserToAddRows = false;
            this.docGrid.AllowUserToDeleteRows = false;
            this.docGrid.AllowUserToResizeColumns = false;
            this.docGrid.AllowUserToResizeRows = false;
            this.docGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.docGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.docGrid.BackgroundColor = System.Drawing.SystemColors.Control;
            this.docGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.docGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.RaisedHorizontal;
            this.docGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            columnHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            columnHeadersStyle.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            columnHeadersStyle.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            columnHeadersStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 198, 247);
            columnHeadersStyle.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            columnHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.docGrid.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.docGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.docGrid.ColumnHeadersVisible = false;
            this.docGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.docID, this.docDescription });
            defaultStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            defaultStyle.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            defaultStyle.ForeColor = System.Drawing.Color.FromArgb(136, 136, 136);
            defaultStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 198, 247);
            defaultStyle.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            defaultStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.docGrid.DefaultCellStyle = defaultStyle;
            this.docGrid.EnableHeadersVisualStyles = false;
            this.docGrid.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.docGrid.GridColor = System.Drawing.SystemColors.Control;
            this.docGrid.Location = new System.Drawing.Point(21, 62);
            this.docGrid.MultiSelect = false;
            this.docGrid.Name = "docGrid";
            this.docGrid.ReadOnly = true;
            this.docGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            rowHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = System.Drawing.Color.FromArgb(0, 174, 219);
            rowHeadersStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            rowHeadersStyle.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rowHeadersStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 198, 247);
            rowHeadersStyle.SelectionForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
            rowHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.docGrid.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.docGrid.RowHeadersVisible = false;
            this.docGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsStyle.BackColor = System.Drawing.SystemColors.Control;
            rowsStyle.ForeColor = System.Drawing.Color.Black;
            rowsStyle.Padding = new System.Windows.Forms.Padding(5, 8, 5, 8);
            rowsStyle.SelectionBackColor = System.Drawing.Color.Gainsboro;
            rowsStyle.SelectionForeColor = System.Drawing.Color.Black;
            this.docGrid.RowsDefaultCellStyle = rowsStyle;
            this.docGrid.RowTemplate.Height = 36;
            this.docGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.docGrid.ShowCellErrors = false;
            this.docGrid.ShowCellToolTips = false;
            this.docGrid.ShowEditingIcon = false;
            this.docGrid.ShowRowErrors = false;
            this.docGrid.Size = new System.Drawing.Size(736, 263);
            this.docGrid.TabIndex = 3;
            // 
            // descLabel
            // 
            this.descLabel.Location = new System.Drawing.Point(18, 12);
            this.descLabel.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.descLabel.Name = "descLabel";
            this.descLabel.Size = new System.Drawing.Size(739, 34);
            this.descLabel.TabIndex = 5;
            this.descLabel.Text = "Label1";
            // 
            // docID
            // 
            this.docID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.docID.HeaderText = "docID";
            this.docID.Name = "docID";
            this.docID.ReadOnly = true;
            this.docID.Visible = false;
            this.docID.Width = 5;
            // 
            // docDescription
            // 
            this.docDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            descriptionStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.docDescription.DefaultCellStyle = descriptionStyle;
            this.docDescription.HeaderText = "docDescription";
            this.docDescription.Name = "docDescription";
            this.docDescription.ReadOnly = true;
            this.docDescription.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.docDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // docList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.button_close;
            this.ClientSize = new System.Drawing.Size(779, 387);
            this.Controls.Add(this.descLabel);
            this.Controls.Add(this.docGrid);
            this.Controls.Add(this.button_close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "docList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "docList";
            ((System.ComponentModel.ISupportInitialize)(this.docGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
