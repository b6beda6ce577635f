namespace Magellano.Tools
{
    partial class DetFisc_water
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Codice generato da Progettazione componenti

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.calc_UnitCode = new BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.DescLabel = new System.Windows.Forms.Label();
            this.calc_UnitModel = new BasicComboRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.SuspendLayout();
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 232);
            this.data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Hidden = new bool[0];
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 139);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 2;
            this.calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 200);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 3;
            // 
            // DescLabel
            // 
            this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescLabel.Location = new System.Drawing.Point(0, 25);
            this.DescLabel.Name = "DescLabel";
            this.DescLabel.Size = new System.Drawing.Size(512, 53);
            this.DescLabel.TabIndex = 0;
            this.DescLabel.Text = "label1";
            // 
            // calc_UnitModel
            // 
            this.calc_UnitModel.BackColor = System.Drawing.Color.White;
            this.calc_UnitModel.Caption = "caption";
            this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitModel.Hidden = new bool[0];
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new System.Drawing.Point(0, 78);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitModel.TabIndex = 1;
            this.calc_UnitModel.TextNote = "";
            // 
            // DetFisc_water
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "DetFisc_water";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
        private BasicComboRow calc_UnitModel;
    }
}
