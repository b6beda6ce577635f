namespace Magellano.Tools
{
    partial class DetFisc_air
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

        #region Codice generato da Progettazione componenti

        private void InitializeComponent()
        {
            calc_UnitCode = new Magellano.Tools.BasicComboRow();
            panel_configurator = new System.Windows.Forms.Panel();
            DescLabel = new System.Windows.Forms.Label();
            control_container.SuspendLayout();
            data_container.SuspendLayout();
            SuspendLayout();
            // 
            // panel_left
            // 
            panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            control_container.Controls.Add(panel_configurator);
            control_container.Controls.Add(calc_UnitCode);
            control_container.Controls.Add(DescLabel);
            control_container.MaximumSize = new System.Drawing.Size(512, 0);
            control_container.MinimumSize = new System.Drawing.Size(512, 0);
            control_container.Size = new System.Drawing.Size(512, 171);
            // 
            // data_container
            // 
            data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // calc_UnitCode
            // 
            calc_UnitCode.BackColor = System.Drawing.Color.White;
            calc_UnitCode.Caption = "caption";
            calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            calc_UnitCode.Hidden = new bool[0];
            calc_UnitCode.Items = new string[0];
            calc_UnitCode.Location = new System.Drawing.Point(0, 78);
            calc_UnitCode.Name = "calc_UnitCode";
            calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            calc_UnitCode.SelectedIndex = -1;
            calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            calc_UnitCode.TabIndex = 1;
            calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            panel_configurator.AutoSize = true;
            panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel_configurator.BackColor = System.Drawing.Color.White;
            panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            panel_configurator.Location = new System.Drawing.Point(0, 139);
            panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            panel_configurator.Name = "panel_configurator";
            panel_configurator.Size = new System.Drawing.Size(512, 16);
            panel_configurator.TabIndex = 2;
            // 
            // DescLabel
            // 
            DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            DescLabel.Location = new System.Drawing.Point(0, 25);
            DescLabel.Name = "DescLabel";
            DescLabel.Size = new System.Drawing.Size(512, 53);
            DescLabel.TabIndex = 0;
            DescLabel.Text = "label1";
            // 
            // DetFisc_air
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Name = "DetFisc_air";
            Size = new System.Drawing.Size(890, 590);
            control_container.ResumeLayout(false);
            control_container.PerformLayout();
            data_container.ResumeLayout(false);
            data_container.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private Magellano.Tools.BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
    }
}
