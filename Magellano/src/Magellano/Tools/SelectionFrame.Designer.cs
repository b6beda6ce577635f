namespace Magellano.Tools
{
    partial class SelectionFrame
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionFrame));
            this.fan_calc = new MetroFramework.Controls.MetroTile();
            this.air_check = new MetroFramework.Controls.MetroTile();
            this.air_cycler = new MetroFramework.Controls.MetroTile();
            this.water_cycler = new MetroFramework.Controls.MetroTile();
            this.fan_header = new MetroFramework.Controls.MetroTile();
            this.fan_check = new MetroFramework.Controls.MetroTile();
            this.air_header = new MetroFramework.Controls.MetroTile();
            this.air_calc = new MetroFramework.Controls.MetroTile();
            this.air_hydro = new MetroFramework.Controls.MetroTile();
            this.water_check = new MetroFramework.Controls.MetroTile();
            this.air_size = new MetroFramework.Controls.MetroTile();
            this.water_header = new MetroFramework.Controls.MetroTile();
            this.water_calc = new MetroFramework.Controls.MetroTile();
            this.water_size = new MetroFramework.Controls.MetroTile();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // fan_calc
            // 
            this.fan_calc.ActiveControl = null;
            this.fan_calc.Location = new System.Drawing.Point(165, 73);
            this.fan_calc.Margin = new System.Windows.Forms.Padding(5);
            this.fan_calc.Name = "fan_calc";
            this.fan_calc.Size = new System.Drawing.Size(150, 150);
            this.fan_calc.Style = MetroFramework.MetroColorStyle.Green;
            this.fan_calc.TabIndex = 2;
            this.fan_calc.Text = "cerca per caratteristiche";
            this.fan_calc.TileImage = ((System.Drawing.Image)(resources.GetObject("fan_calc.TileImage")));
            this.fan_calc.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.fan_calc.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.fan_calc.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.fan_calc.UseSelectable = true;
            this.fan_calc.UseStyleColors = true;
            this.fan_calc.UseTileImage = true;
            // 
            // air_check
            // 
            this.air_check.ActiveControl = null;
            this.air_check.Location = new System.Drawing.Point(380, 73);
            this.air_check.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.air_check.Name = "air_check";
            this.air_check.Size = new System.Drawing.Size(150, 150);
            this.air_check.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_check.TabIndex = 4;
            this.air_check.Text = "verifica condizioni";
            this.air_check.TileImage = ((System.Drawing.Image)(resources.GetObject("air_check.TileImage")));
            this.air_check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.air_check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.air_check.UseSelectable = true;
            this.air_check.UseStyleColors = true;
            this.air_check.UseTileImage = true;
            // 
            // air_cycler
            // 
            this.air_cycler.ActiveControl = null;
            this.air_cycler.Location = new System.Drawing.Point(540, 73);
            this.air_cycler.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.air_cycler.Name = "air_cycler";
            this.air_cycler.Size = new System.Drawing.Size(150, 150);
            this.air_cycler.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_cycler.TabIndex = 5;
            this.air_cycler.Text = "cicli prestazionali";
            this.air_cycler.TileImage = ((System.Drawing.Image)(resources.GetObject("air_cycler.TileImage")));
            this.air_cycler.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_cycler.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.air_cycler.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.air_cycler.UseSelectable = true;
            this.air_cycler.UseStyleColors = true;
            this.air_cycler.UseTileImage = true;
            // 
            // water_cycler
            // 
            this.water_cycler.ActiveControl = null;
            this.water_cycler.Location = new System.Drawing.Point(920, 73);
            this.water_cycler.Margin = new System.Windows.Forms.Padding(5);
            this.water_cycler.Name = "water_cycler";
            this.water_cycler.Size = new System.Drawing.Size(150, 150);
            this.water_cycler.Style = MetroFramework.MetroColorStyle.Purple;
            this.water_cycler.TabIndex = 11;
            this.water_cycler.Text = "cicli prestazionali";
            this.water_cycler.TileImage = ((System.Drawing.Image)(resources.GetObject("water_cycler.TileImage")));
            this.water_cycler.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.water_cycler.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.water_cycler.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.water_cycler.UseSelectable = true;
            this.water_cycler.UseStyleColors = true;
            this.water_cycler.UseTileImage = true;
            // 
            // fan_header
            // 
            this.fan_header.ActiveControl = null;
            this.fan_header.Location = new System.Drawing.Point(5, 3);
            this.fan_header.Margin = new System.Windows.Forms.Padding(5);
            this.fan_header.Name = "fan_header";
            this.fan_header.Size = new System.Drawing.Size(310, 60);
            this.fan_header.Style = MetroFramework.MetroColorStyle.Green;
            this.fan_header.TabIndex = 0;
            this.fan_header.Text = "ventilconvettori, \r\nrecuperatori e trattamento aria";
            this.fan_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.fan_header.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            this.fan_header.UseSelectable = true;
            this.fan_header.UseStyleColors = true;
            // 
            // fan_check
            // 
            this.fan_check.ActiveControl = null;
            this.fan_check.Location = new System.Drawing.Point(5, 73);
            this.fan_check.Margin = new System.Windows.Forms.Padding(5);
            this.fan_check.Name = "fan_check";
            this.fan_check.Size = new System.Drawing.Size(150, 150);
            this.fan_check.Style = MetroFramework.MetroColorStyle.Green;
            this.fan_check.TabIndex = 1;
            this.fan_check.Text = "verifica condizioni";
            this.fan_check.TileImage = ((System.Drawing.Image)(resources.GetObject("fan_check.TileImage")));
            this.fan_check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.fan_check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.fan_check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.fan_check.UseSelectable = true;
            this.fan_check.UseStyleColors = true;
            this.fan_check.UseTileImage = true;
            // 
            // air_header
            // 
            this.air_header.ActiveControl = null;
            this.air_header.Location = new System.Drawing.Point(380, 5);
            this.air_header.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.air_header.Name = "air_header";
            this.air_header.Size = new System.Drawing.Size(310, 58);
            this.air_header.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_header.TabIndex = 3;
            this.air_header.Text = "unità\r\naria-acqua";
            this.air_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_header.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            this.air_header.UseSelectable = true;
            this.air_header.UseStyleColors = true;
            // 
            // air_calc
            // 
            this.air_calc.ActiveControl = null;
            this.air_calc.Location = new System.Drawing.Point(380, 233);
            this.air_calc.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.air_calc.Name = "air_calc";
            this.air_calc.Size = new System.Drawing.Size(150, 150);
            this.air_calc.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_calc.TabIndex = 6;
            this.air_calc.Text = "cerca per caratteristiche";
            this.air_calc.TileImage = ((System.Drawing.Image)(resources.GetObject("air_calc.TileImage")));
            this.air_calc.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_calc.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.air_calc.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.air_calc.UseSelectable = true;
            this.air_calc.UseStyleColors = true;
            this.air_calc.UseTileImage = true;
            // 
            // air_hydro
            // 
            this.air_hydro.ActiveControl = null;
            this.air_hydro.Location = new System.Drawing.Point(380, 393);
            this.air_hydro.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.air_hydro.Name = "air_hydro";
            this.air_hydro.Size = new System.Drawing.Size(150, 150);
            this.air_hydro.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_hydro.TabIndex = 8;
            this.air_hydro.Text = "cerca il kit idronico";
            this.air_hydro.TileImage = ((System.Drawing.Image)(resources.GetObject("air_hydro.TileImage")));
            this.air_hydro.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_hydro.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.air_hydro.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.air_hydro.UseSelectable = true;
            this.air_hydro.UseStyleColors = true;
            this.air_hydro.UseTileImage = true;
            // 
            // water_check
            // 
            this.water_check.ActiveControl = null;
            this.water_check.Location = new System.Drawing.Point(760, 73);
            this.water_check.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.water_check.Name = "water_check";
            this.water_check.Size = new System.Drawing.Size(150, 150);
            this.water_check.Style = MetroFramework.MetroColorStyle.Purple;
            this.water_check.TabIndex = 10;
            this.water_check.Text = "verifica condizioni";
            this.water_check.TileImage = ((System.Drawing.Image)(resources.GetObject("water_check.TileImage")));
            this.water_check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.water_check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.water_check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.water_check.UseSelectable = true;
            this.water_check.UseStyleColors = true;
            this.water_check.UseTileImage = true;
            // 
            // air_size
            // 
            this.air_size.ActiveControl = null;
            this.air_size.Location = new System.Drawing.Point(540, 233);
            this.air_size.Margin = new System.Windows.Forms.Padding(5);
            this.air_size.Name = "air_size";
            this.air_size.Size = new System.Drawing.Size(150, 150);
            this.air_size.Style = MetroFramework.MetroColorStyle.Orange;
            this.air_size.TabIndex = 7;
            this.air_size.Text = "cerca la taglia";
            this.air_size.TileImage = ((System.Drawing.Image)(resources.GetObject("air_size.TileImage")));
            this.air_size.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.air_size.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.air_size.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.air_size.UseSelectable = true;
            this.air_size.UseStyleColors = true;
            this.air_size.UseTileImage = true;
            // 
            // water_header
            // 
            this.water_header.ActiveControl = null;
            this.water_header.Location = new System.Drawing.Point(760, 5);
            this.water_header.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.water_header.Name = "water_header";
            this.water_header.Size = new System.Drawing.Size(310, 58);
            this.water_header.Style = MetroFramework.MetroColorStyle.Purple;
            this.water_header.TabIndex = 9;
            this.water_header.Text = "unità\r\nacqua-acqua";
            this.water_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.water_header.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            this.water_header.UseSelectable = true;
            this.water_header.UseStyleColors = true;
            // 
            // water_calc
            // 
            this.water_calc.ActiveControl = null;
            this.water_calc.Location = new System.Drawing.Point(760, 233);
            this.water_calc.Margin = new System.Windows.Forms.Padding(65, 5, 5, 5);
            this.water_calc.Name = "water_calc";
            this.water_calc.Size = new System.Drawing.Size(150, 150);
            this.water_calc.Style = MetroFramework.MetroColorStyle.Purple;
            this.water_calc.TabIndex = 12;
            this.water_calc.Text = "cerca per caratteristiche";
            this.water_calc.TileImage = ((System.Drawing.Image)(resources.GetObject("water_calc.TileImage")));
            this.water_calc.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.water_calc.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.water_calc.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.water_calc.UseSelectable = true;
            this.water_calc.UseStyleColors = true;
            this.water_calc.UseTileImage = true;
            // 
            // water_size
            // 
            this.water_size.ActiveControl = null;
            this.water_size.Location = new System.Drawing.Point(920, 233);
            this.water_size.Margin = new System.Windows.Forms.Padding(5);
            this.water_size.Name = "water_size";
            this.water_size.Size = new System.Drawing.Size(150, 150);
            this.water_size.Style = MetroFramework.MetroColorStyle.Purple;
            this.water_size.TabIndex = 13;
            this.water_size.Text = "cerca la taglia";
            this.water_size.TileImage = ((System.Drawing.Image)(resources.GetObject("water_size.TileImage")));
            this.water_size.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.water_size.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            this.water_size.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            this.water_size.UseSelectable = true;
            this.water_size.UseStyleColors = true;
            this.water_size.UseTileImage = true;
            // 
            // SelectionFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.water_size);
            this.Controls.Add(this.water_calc);
            this.Controls.Add(this.water_header);
            this.Controls.Add(this.air_size);
            this.Controls.Add(this.water_check);
            this.Controls.Add(this.air_hydro);
            this.Controls.Add(this.air_calc);
            this.Controls.Add(this.air_header);
            this.Controls.Add(this.fan_check);
            this.Controls.Add(this.fan_header);
            this.Controls.Add(this.water_cycler);
            this.Controls.Add(this.air_cycler);
            this.Controls.Add(this.air_check);
            this.Controls.Add(this.fan_calc);
            this.Name = "SelectionFrame";
            this.Size = new System.Drawing.Size(1080, 552);
            this.ResumeLayout(false);

        }

        #endregion

        private MetroFramework.Controls.MetroTile fan_calc;
        private MetroFramework.Controls.MetroTile air_check;
        private MetroFramework.Controls.MetroTile air_cycler;
        private MetroFramework.Controls.MetroTile water_cycler;
        private MetroFramework.Controls.MetroTile fan_header;
        private MetroFramework.Controls.MetroTile fan_check;
        private MetroFramework.Controls.MetroTile air_header;
        private MetroFramework.Controls.MetroTile air_calc;
        private MetroFramework.Controls.MetroTile air_hydro;
        private MetroFramework.Controls.MetroTile water_check;
        private MetroFramework.Controls.MetroTile air_size;
        private MetroFramework.Controls.MetroTile water_header;
        private MetroFramework.Controls.MetroTile water_calc;
        private MetroFramework.Controls.MetroTile water_size;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
