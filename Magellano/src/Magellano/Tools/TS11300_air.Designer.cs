namespace Magellano.Tools
{
    partial class TS11300_air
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

        #region COMPONENTI FORM

        private void InitializeComponent()
        {
            calc_UnitModel = new BasicComboRow();
            calc_UnitCode = new BasicComboRow();
            panel_configurator = new System.Windows.Forms.Panel();
            DescLabel = new System.Windows.Forms.Label();
            RequiredPressure = new BasicInputRow();
            folderBrowse = new BasicFolderBrowseRow();
            fileFormat = new BasicRadioRow();
            extendedRange = new BasicToggleRow();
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
            control_container.Controls.Add(RequiredPressure);
            control_container.Controls.Add(extendedRange);
            control_container.Controls.Add(calc_UnitModel);
            control_container.Controls.Add(fileFormat);
            control_container.Controls.Add(folderBrowse);
            control_container.Controls.Add(DescLabel);
            control_container.MaximumSize = new System.Drawing.Size(512, 0);
            control_container.MinimumSize = new System.Drawing.Size(512, 0);
            control_container.Size = new System.Drawing.Size(512, 521);
            // 
            // data_container
            // 
            data_container.Size = new System.Drawing.Size(528, 591);
            data_container.Controls.SetChildIndex(control_container, 0);
            // 
            // calc_UnitModel
            // 
            calc_UnitModel.BackColor = System.Drawing.Color.White;
            calc_UnitModel.Caption = "caption";
            calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
            calc_UnitModel.Items = new string[] { };
            calc_UnitModel.Location = new System.Drawing.Point(0, 254);
            calc_UnitModel.Name = "calc_UnitModel";
            calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            calc_UnitModel.SelectedIndex = -1;
            calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            calc_UnitModel.TabIndex = 3;
            // 
            // calc_UnitCode
            // 
            calc_UnitCode.BackColor = System.Drawing.Color.White;
            calc_UnitCode.Caption = "caption";
            calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            calc_UnitCode.Items = new string[] { };
            calc_UnitCode.Location = new System.Drawing.Point(0, 428);
            calc_UnitCode.Name = "calc_UnitCode";
            calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            calc_UnitCode.SelectedIndex = -1;
            calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            calc_UnitCode.TabIndex = 6;
            // 
            // panel_configurator
            // 
            panel_configurator.AutoSize = true;
            panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel_configurator.BackColor = System.Drawing.Color.White;
            panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            panel_configurator.Location = new System.Drawing.Point(0, 489);
            panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            panel_configurator.Name = "panel_configurator";
            panel_configurator.Size = new System.Drawing.Size(512, 16);
            panel_configurator.TabIndex = 7;
            // 
            // DescLabel
            // 
            DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            DescLabel.Location = new System.Drawing.Point(0, 25);
            DescLabel.Name = "DescLabel";
            DescLabel.Size = new System.Drawing.Size(512, 103);
            DescLabel.TabIndex = 0;
            DescLabel.Text = "label1";
            // 
            // RequiredPressure
            // 
            RequiredPressure.BackColor = System.Drawing.Color.White;
            RequiredPressure.Caption = "caption";
            RequiredPressure.Dock = System.Windows.Forms.DockStyle.Top;
            RequiredPressure.InputValue = null;
            RequiredPressure.Location = new System.Drawing.Point(0, 367);
            RequiredPressure.Name = "RequiredPressure";
            RequiredPressure.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            RequiredPressure.ShowCaption = true;
            RequiredPressure.ShowPercentage = false;
            RequiredPressure.Size = new System.Drawing.Size(512, 61);
            RequiredPressure.TabIndex = 5;
            // 
            // folderBrowse
            // 
            folderBrowse.BackColor = System.Drawing.Color.White;
            folderBrowse.Caption = "Choose the folder where save documents";
            folderBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            folderBrowse.Location = new System.Drawing.Point(0, 128);
            folderBrowse.Name = "folderBrowse";
            folderBrowse.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            folderBrowse.ShowCaption = true;
            folderBrowse.Size = new System.Drawing.Size(512, 61);
            folderBrowse.TabIndex = 1;
            // 
            // fileFormat
            // 
            fileFormat.AutoSize = true;
            fileFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            fileFormat.BackColor = System.Drawing.Color.White;
            fileFormat.Caption = "caption";
            fileFormat.Dock = System.Windows.Forms.DockStyle.Top;
            fileFormat.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            fileFormat.Location = new System.Drawing.Point(0, 189);
            fileFormat.MinimumSize = new System.Drawing.Size(430, 61);
            fileFormat.Name = "fileFormat";
            fileFormat.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            fileFormat.SelectedIndex = 0;
            fileFormat.Size = new System.Drawing.Size(512, 65);
            fileFormat.TabIndex = 2;
            // 
            // extendedRange
            // 
            extendedRange.BackColor = System.Drawing.Color.White;
            extendedRange.Caption = "caption";
            extendedRange.Checked = false;
            extendedRange.Dock = System.Windows.Forms.DockStyle.Top;
            extendedRange.Location = new System.Drawing.Point(0, 315);
            extendedRange.MinimumSize = new System.Drawing.Size(430, 52);
            extendedRange.Name = "extendedRange";
            extendedRange.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            extendedRange.PullRight = false;
            extendedRange.Size = new System.Drawing.Size(512, 52);
            extendedRange.TabIndex = 4;
            // 
            // TS11300_air
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            Name = "TS11300_air";
            Size = new System.Drawing.Size(890, 590);
            control_container.ResumeLayout(false);
            control_container.PerformLayout();
            data_container.ResumeLayout(false);
            data_container.PerformLayout();
            ResumeLayout(false);

        }
        #endregion

        private BasicComboRow calc_UnitModel;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
        private BasicInputRow RequiredPressure;
        private BasicFolderBrowseRow folderBrowse;
        private BasicRadioRow fileFormat;
        private BasicToggleRow extendedRange;
    }
}
