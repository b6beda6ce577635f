namespace Magellano.Tools
{
    partial class PdfViewer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnSendMail = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripButton();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSelect = new System.Windows.Forms.ToolStripButton();
            this.btnPan = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrevPage = new System.Windows.Forms.ToolStripButton();
            this.btnNextpage = new System.Windows.Forms.ToolStripButton();
            this.textPageNumber = new System.Windows.Forms.ToolStripTextBox();
            this.textPageCount = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this.btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnFitWidth = new System.Windows.Forms.ToolStripButton();
            this.btnFitPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.btnVerticalScroll = new System.Windows.Forms.ToolStripButton();
            this.btnHorizontalScroll = new System.Windows.Forms.ToolStripButton();
            this.btnVerticalTiles = new System.Windows.Forms.ToolStripButton();
            this.btnSnapShot = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSave,
            this.btnSendMail,
            this.btnPrint,
            this.btnSearch,
            this.toolStripSeparator1,
            this.btnSnapShot,
            this.btnSelect,
            this.btnPan,
            this.toolStripSeparator2,
            this.btnPrevPage,
            this.btnNextpage,
            this.textPageNumber,
            this.textPageCount,
            this.toolStripSeparator3,
            this.btnZoomOut,
            this.btnZoomIn,
            this.toolStripSeparator4,
            this.btnFitWidth,
            this.btnFitPage,
            this.toolStripSeparator5,
            this.btnVerticalScroll,
            this.btnHorizontalScroll,
            this.btnVerticalTiles});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(4, 0, 1, 0);
            this.toolStrip1.Size = new System.Drawing.Size(955, 52);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Image = global::Magellano.Properties.Resources.PdfViewer_save_off;
            this.btnSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(36, 36);
            this.btnSave.Text = "toolStripButton1";
            // 
            // btnSendMail
            // 
            this.btnSendMail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSendMail.Image = global::Magellano.Properties.Resources.PdfViewer_send_mail_off;
            this.btnSendMail.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSendMail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSendMail.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnSendMail.Name = "btnSendMail";
            this.btnSendMail.Size = new System.Drawing.Size(36, 36);
            this.btnSendMail.Text = "toolStripButton2";
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPrint.Image = global::Magellano.Properties.Resources.PdfViewer_print_off;
            this.btnPrint.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(36, 36);
            this.btnPrint.Text = "toolStripButton5";
            // 
            // btnSearch
            // 
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSearch.Image = global::Magellano.Properties.Resources.PdfViewer_search_off;
            this.btnSearch.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(36, 36);
            this.btnSearch.Text = "toolStripButton8";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 52);
            // 
            // btnSelect
            // 
            this.btnSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSelect.Image = global::Magellano.Properties.Resources.PdfViewer_cursor_select_off;
            this.btnSelect.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSelect.Margin = new System.Windows.Forms.Padding(2, 8, 2, 8);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(36, 36);
            this.btnSelect.Text = "toolStripButton1";
            // 
            // btnPan
            // 
            this.btnPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPan.Image = global::Magellano.Properties.Resources.PdfViewer_cursor_hand_off;
            this.btnPan.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPan.Margin = new System.Windows.Forms.Padding(2, 8, 2, 8);
            this.btnPan.Name = "btnPan";
            this.btnPan.Size = new System.Drawing.Size(36, 36);
            this.btnPan.Text = "toolStripButton2";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 52);
            // 
            // btnPrevPage
            // 
            this.btnPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPrevPage.Image = global::Magellano.Properties.Resources.PdfViewer_move_prev_off;
            this.btnPrevPage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPrevPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrevPage.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnPrevPage.Name = "btnPrevPage";
            this.btnPrevPage.Size = new System.Drawing.Size(36, 36);
            this.btnPrevPage.Text = "toolStripButton6";
            // 
            // btnNextpage
            // 
            this.btnNextpage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNextpage.Image = global::Magellano.Properties.Resources.PdfViewer_move_next_off;
            this.btnNextpage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnNextpage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNextpage.Margin = new System.Windows.Forms.Padding(4, 8, 8, 8);
            this.btnNextpage.Name = "btnNextpage";
            this.btnNextpage.Size = new System.Drawing.Size(36, 36);
            this.btnNextpage.Text = "toolStripButton7";
            // 
            // textPageNumber
            // 
            this.textPageNumber.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textPageNumber.MaxLength = 999;
            this.textPageNumber.Name = "textPageNumber";
            this.textPageNumber.Size = new System.Drawing.Size(36, 52);
            this.textPageNumber.Text = "999";
            this.textPageNumber.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textPageCount
            // 
            this.textPageCount.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.textPageCount.Margin = new System.Windows.Forms.Padding(0, 1, 4, 3);
            this.textPageCount.Name = "textPageCount";
            this.textPageCount.Size = new System.Drawing.Size(36, 48);
            this.textPageCount.Text = " / 999";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 52);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomOut.Image = global::Magellano.Properties.Resources.PdfViewer_zoom_out_off;
            this.btnZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomOut.Margin = new System.Windows.Forms.Padding(4, 8, 2, 8);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(36, 36);
            this.btnZoomOut.Text = "toolStripButton4";
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomIn.Image = global::Magellano.Properties.Resources.PdfViewer_zoom_in_off;
            this.btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomIn.Margin = new System.Windows.Forms.Padding(2, 8, 4, 8);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(36, 36);
            this.btnZoomIn.Text = "toolStripButton3";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 52);
            // 
            // btnFitWidth
            // 
            this.btnFitWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFitWidth.Image = global::Magellano.Properties.Resources.PdfViewer_fit_width_off;
            this.btnFitWidth.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnFitWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFitWidth.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnFitWidth.Name = "btnFitWidth";
            this.btnFitWidth.Size = new System.Drawing.Size(36, 36);
            this.btnFitWidth.Text = "toolStripButton2";
            // 
            // btnFitPage
            // 
            this.btnFitPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFitPage.Image = global::Magellano.Properties.Resources.PdfViewer_fit_page_off;
            this.btnFitPage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnFitPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFitPage.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnFitPage.Name = "btnFitPage";
            this.btnFitPage.Size = new System.Drawing.Size(36, 36);
            this.btnFitPage.Text = "Adatta pagina";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 52);
            // 
            // btnVerticalScroll
            // 
            this.btnVerticalScroll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnVerticalScroll.Image = global::Magellano.Properties.Resources.PdfViewer_viewmode_vscroll_off;
            this.btnVerticalScroll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnVerticalScroll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnVerticalScroll.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnVerticalScroll.Name = "btnVerticalScroll";
            this.btnVerticalScroll.Size = new System.Drawing.Size(36, 36);
            this.btnVerticalScroll.Text = "toolStripButton1";
            // 
            // btnHorizontalScroll
            // 
            this.btnHorizontalScroll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnHorizontalScroll.Image = global::Magellano.Properties.Resources.PdfViewer_viewmode_hscroll_off;
            this.btnHorizontalScroll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnHorizontalScroll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHorizontalScroll.Margin = new System.Windows.Forms.Padding(0, 8, 8, 8);
            this.btnHorizontalScroll.Name = "btnHorizontalScroll";
            this.btnHorizontalScroll.Size = new System.Drawing.Size(36, 36);
            this.btnHorizontalScroll.Text = "toolStripButton1";
            // 
            // btnVerticalTiles
            // 
            this.btnVerticalTiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnVerticalTiles.Image = global::Magellano.Properties.Resources.PdfViewer_viewmode_vtiles_off;
            this.btnVerticalTiles.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnVerticalTiles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnVerticalTiles.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnVerticalTiles.Name = "btnVerticalTiles";
            this.btnVerticalTiles.Size = new System.Drawing.Size(36, 36);
            this.btnVerticalTiles.Text = "toolStripButton1";
            // 
            // btnSnapShot
            // 
            this.btnSnapShot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSnapShot.Image = global::Magellano.Properties.Resources.PdfViewer_snapshot_off;
            this.btnSnapShot.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSnapShot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSnapShot.Margin = new System.Windows.Forms.Padding(4, 8, 4, 8);
            this.btnSnapShot.Name = "btnSnapShot";
            this.btnSnapShot.Size = new System.Drawing.Size(36, 36);
            this.btnSnapShot.Text = "toolStripButton1";
            // 
            // PdfViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip1);
            this.Name = "PdfViewer";
            this.Size = new System.Drawing.Size(955, 587);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnPrevPage;
        private System.Windows.Forms.ToolStripButton btnNextpage;
        private System.Windows.Forms.ToolStripTextBox textPageNumber;
        private System.Windows.Forms.ToolStripLabel textPageCount;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnZoomIn;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnFitPage;
        private System.Windows.Forms.ToolStripButton btnFitWidth;
        private System.Windows.Forms.ToolStripButton btnSelect;
        private System.Windows.Forms.ToolStripButton btnPan;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ToolStripButton btnSendMail;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton btnVerticalScroll;
        private System.Windows.Forms.ToolStripButton btnHorizontalScroll;
        private System.Windows.Forms.ToolStripButton btnVerticalTiles;
        private System.Windows.Forms.ToolStripButton btnSnapShot;
    }
}
