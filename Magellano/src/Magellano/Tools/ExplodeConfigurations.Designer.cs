namespace Magellano.Tools
{
    partial class ExplodeConfigurations
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Label DescLabel;
        private BasicFolderBrowseRow folderBrowse;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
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
            this.calc_UnitCode = new BasicComboRow();
            this.DescLabel = new System.Windows.Forms.Label();
            this.folderBrowse = new BasicFolderBrowseRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.folderBrowse);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 208);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Hidden = new bool[0];
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 131);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 2;
            this.calc_UnitCode.TextNote = "";
            // 
            // DescLabel
            // 
            this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescLabel.Location = new System.Drawing.Point(0, 25);
            this.DescLabel.Name = "DescLabel";
            this.DescLabel.Size = new System.Drawing.Size(512, 45);
            this.DescLabel.TabIndex = 0;
            this.DescLabel.Text = "label1";
            // 
            // folderBrowse
            // 
            this.folderBrowse.BackColor = System.Drawing.Color.White;
            this.folderBrowse.Caption = "Choose the folder where save documents";
            this.folderBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            this.folderBrowse.Location = new System.Drawing.Point(0, 70);
            this.folderBrowse.Name = "folderBrowse";
            this.folderBrowse.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.folderBrowse.ShowCaption = true;
            this.folderBrowse.Size = new System.Drawing.Size(512, 61);
            this.folderBrowse.TabIndex = 1;
            // 
            // ExplodeConfigurations
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "ExplodeConfigurations";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
