namespace Magellano.Tools
{
    partial class MetroSearchTile
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetroSearchTile));
            this.tile = new MetroFramework.Controls.MetroTile();
            this.grayPanel = new System.Windows.Forms.Panel();
            this.whitePanel = new System.Windows.Forms.Panel();
            this.clear = new System.Windows.Forms.Button();
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.basicToolTip1 = new Magellano.Tools.BasicToolTip();
            this.grayPanel.SuspendLayout();
            this.whitePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tile
            // 
            this.tile.ActiveControl = null;
            this.tile.Location = new System.Drawing.Point(0, 0);
            this.tile.Margin = new System.Windows.Forms.Padding(5);
            this.tile.Name = "tile";
            this.tile.Size = new System.Drawing.Size(70, 70);
            this.tile.Style = MetroFramework.MetroColorStyle.Silver;
            this.tile.TabIndex = 31;
            this.tile.TileImage = ((System.Drawing.Image)(resources.GetObject("tile.TileImage")));
            this.tile.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tile.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.tile.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.tile.UseSelectable = true;
            this.tile.UseStyleColors = true;
            this.tile.UseTileImage = true;
            // 
            // grayPanel
            // 
            this.grayPanel.BackColor = System.Drawing.Color.DimGray;
            this.grayPanel.Controls.Add(this.whitePanel);
            this.grayPanel.Location = new System.Drawing.Point(70, 0);
            this.grayPanel.Name = "grayPanel";
            this.grayPanel.Padding = new System.Windows.Forms.Padding(4);
            this.grayPanel.Size = new System.Drawing.Size(502, 70);
            this.grayPanel.TabIndex = 32;
            // 
            // whitePanel
            // 
            this.whitePanel.BackColor = System.Drawing.Color.White;
            this.whitePanel.Controls.Add(this.clear);
            this.whitePanel.Controls.Add(this.searchTextBox);
            this.whitePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.whitePanel.Location = new System.Drawing.Point(4, 4);
            this.whitePanel.Name = "whitePanel";
            this.whitePanel.Padding = new System.Windows.Forms.Padding(7);
            this.whitePanel.Size = new System.Drawing.Size(494, 62);
            this.whitePanel.TabIndex = 0;
            // 
            // clear
            // 
            this.clear.FlatAppearance.BorderSize = 0;
            this.clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.clear.Image = ((System.Drawing.Image)(resources.GetObject("clear.Image")));
            this.clear.Location = new System.Drawing.Point(459, 22);
            this.clear.Name = "clear";
            this.clear.Size = new System.Drawing.Size(18, 18);
            this.clear.TabIndex = 1;
            this.clear.UseVisualStyleBackColor = true;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.searchTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.searchTextBox.Font = new System.Drawing.Font("Calibri Light", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.searchTextBox.ForeColor = System.Drawing.Color.DimGray;
            this.searchTextBox.Location = new System.Drawing.Point(10, 17);
            this.searchTextBox.MaxLength = 255;
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(438, 27);
            this.searchTextBox.TabIndex = 0;
            this.searchTextBox.Text = "pippo";
            // 
            // basicToolTip1
            // 
            this.basicToolTip1.BackColor = System.Drawing.Color.White;
            this.basicToolTip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.basicToolTip1.ForeColor = System.Drawing.Color.Black;
            this.basicToolTip1.MaximumSize = new System.Drawing.Size(600, 600);
            this.basicToolTip1.OwnerDraw = true;
            // 
            // MetroSearchTile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.tile);
            this.Controls.Add(this.grayPanel);
            this.Name = "MetroSearchTile";
            this.Size = new System.Drawing.Size(572, 70);
            this.grayPanel.ResumeLayout(false);
            this.whitePanel.ResumeLayout(false);
            this.whitePanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private MetroFramework.Controls.MetroTile tile;
        private System.Windows.Forms.Panel grayPanel;
        private System.Windows.Forms.Panel whitePanel;
        private System.Windows.Forms.TextBox searchTextBox;
        private System.Windows.Forms.Button clear;
        private BasicToolTip basicToolTip1;
    }
}
