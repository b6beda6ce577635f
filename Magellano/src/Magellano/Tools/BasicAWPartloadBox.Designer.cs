namespace Magellano.Tools
{
    partial class BasicAWPartloadBox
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            this.legend = new System.Windows.Forms.Label();
            this.newrow_panel = new System.Windows.Forms.Panel();
            this.newrow = new System.Windows.Forms.Button();
            this.grid = new MetroFramework.Controls.MetroGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.showAverageEfficiency = new MetroFramework.Controls.MetroCheckBox();
            this.del = new System.Windows.Forms.DataGridViewImageColumn();
            this.Lp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.wEf = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ec = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ic = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.newrow_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // legend
            // 
            this.legend.Dock = System.Windows.Forms.DockStyle.Top;
            this.legend.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.legend.Location = new System.Drawing.Point(0, 109);
            this.legend.Name = "legend";
            this.legend.Size = new System.Drawing.Size(430, 59);
            this.legend.TabIndex = 3;
            this.legend.Text = "legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda legenda ";
            // 
            // newrow_panel
            // 
            this.newrow_panel.Controls.Add(this.newrow);
            this.newrow_panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.newrow_panel.Location = new System.Drawing.Point(0, 63);
            this.newrow_panel.Name = "newrow_panel";
            this.newrow_panel.Size = new System.Drawing.Size(430, 46);
            this.newrow_panel.TabIndex = 2;
            // 
            // newrow
            // 
            this.newrow.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.newrow.AutoSize = true;
            this.newrow.BackColor = System.Drawing.Color.Transparent;
            this.newrow.Location = new System.Drawing.Point(175, 12);
            this.newrow.Name = "newrow";
            this.newrow.Size = new System.Drawing.Size(80, 23);
            this.newrow.TabIndex = 0;
            this.newrow.Text = "nuova riga";
            this.newrow.UseVisualStyleBackColor = false;
            this.newrow.Click += new System.EventHandler(this.newrow_Click);
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.grid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.del,
            this.Lp,
            this.wEf,
            this.Ec,
            this.Ic});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grid.DefaultCellStyle = dataGridViewCellStyle2;
            this.grid.Dock = System.Windows.Forms.DockStyle.Top;
            this.grid.EnableHeadersVisualStyles = false;
            this.grid.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.grid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.grid.Location = new System.Drawing.Point(0, 43);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(219)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grid.RowHeadersVisible = false;
            this.grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grid.Size = new System.Drawing.Size(430, 20);
            this.grid.TabIndex = 1;
            this.grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellClick);
            this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.grid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.grid_CellValidating);
            this.grid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.grid_EditingControlShowing);
            this.grid.Validated += new System.EventHandler(this.grid_Validated);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.showAverageEfficiency);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(430, 43);
            this.panel1.TabIndex = 0;
            // 
            // showAverageEfficiency
            // 
            this.showAverageEfficiency.AutoSize = true;
            this.showAverageEfficiency.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.showAverageEfficiency.Location = new System.Drawing.Point(3, 9);
            this.showAverageEfficiency.Name = "showAverageEfficiency";
            this.showAverageEfficiency.Size = new System.Drawing.Size(129, 19);
            this.showAverageEfficiency.TabIndex = 0;
            this.showAverageEfficiency.Text = "metroCheckBox1";
            this.showAverageEfficiency.UseSelectable = true;
            // 
            // del
            // 
            this.del.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.del.HeaderText = "";
            this.del.Image = global::Magellano.Properties.Resources.delete;
            this.del.Name = "del";
            this.del.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.del.Width = 25;
            // 
            // Lp
            // 
            this.Lp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.NullValue = null;
            this.Lp.DefaultCellStyle = dataGridViewCellStyle4;
            this.Lp.HeaderText = "Lp [%]";
            this.Lp.MaxInputLength = 3;
            this.Lp.Name = "Lp";
            this.Lp.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Lp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // wEf
            // 
            this.wEf.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.wEf.DefaultCellStyle = dataGridViewCellStyle5;
            this.wEf.HeaderText = "wEf [%]";
            this.wEf.MaxInputLength = 3;
            this.wEf.Name = "wEf";
            this.wEf.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.wEf.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Ec
            // 
            this.Ec.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.NullValue = null;
            this.Ec.DefaultCellStyle = dataGridViewCellStyle6;
            this.Ec.HeaderText = "Ec [°C]";
            this.Ec.MaxInputLength = 10;
            this.Ec.Name = "Ec";
            this.Ec.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Ic
            // 
            this.Ic.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle7.NullValue = null;
            this.Ic.DefaultCellStyle = dataGridViewCellStyle7;
            this.Ic.HeaderText = "Ic [°C]";
            this.Ic.MaxInputLength = 10;
            this.Ic.Name = "Ic";
            this.Ic.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BasicAWPartloadBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.legend);
            this.Controls.Add(this.newrow_panel);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicAWPartloadBox";
            this.Size = new System.Drawing.Size(430, 168);
            this.newrow_panel.ResumeLayout(false);
            this.newrow_panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label legend;
        private System.Windows.Forms.Panel newrow_panel;
        private System.Windows.Forms.Button newrow;
        private MetroFramework.Controls.MetroGrid grid;
        private System.Windows.Forms.Panel panel1;
        private MetroFramework.Controls.MetroCheckBox showAverageEfficiency;
        private System.Windows.Forms.DataGridViewImageColumn del;
        private System.Windows.Forms.DataGridViewTextBoxColumn Lp;
        private System.Windows.Forms.DataGridViewTextBoxColumn wEf;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ec;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ic;
    }
}
