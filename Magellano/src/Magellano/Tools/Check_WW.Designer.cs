namespace Magellano.Tools
{
    partial class Check_WW
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BoxMethod = new Magellano.Tools.BasicInputRow();
            this.Glycol = new Magellano.Tools.BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.WST_title = new Magellano.Tools.BasicToggleRow();
            this.panelWaterStation = new System.Windows.Forms.Panel();
            this.withBackupPump = new System.Windows.Forms.CheckBox();
            this.WST_usrPump = new Magellano.Tools.BasicComboRow();
            this.WST_dryPump = new Magellano.Tools.BasicComboRow();
            this.Description_box = new System.Windows.Forms.Panel();
            this.Description_innerBox = new System.Windows.Forms.Panel();
            this.Description_Text = new System.Windows.Forms.TextBox();
            this.Description_Caption = new System.Windows.Forms.Label();
            this.operationMode = new Magellano.Tools.BasicComboRow();
            this.optionalGasChoose = new Magellano.Tools.BasicComboRow();
            this.UnitPriceGrid = new Magellano.Tools.BasicPriceGrid();
            this.EGR = new Magellano.Tools.BasicComboRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panelWaterStation.SuspendLayout();
            this.Description_box.SuspendLayout();
            this.Description_innerBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 519);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.operationMode);
            this.control_container.Controls.Add(this.UnitPriceGrid);
            this.control_container.Controls.Add(this.BoxMethod);
            this.control_container.Controls.Add(this.EGR);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.optionalGasChoose);
            this.control_container.Controls.Add(this.panelWaterStation);
            this.control_container.Controls.Add(this.WST_title);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.Description_box);
            this.control_container.MaximumSize = new System.Drawing.Size(511, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(511, 0);
            this.control_container.Size = new System.Drawing.Size(511, 757);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(527, 519);
            // 
            // BoxMethod
            // 
            this.BoxMethod.BackColor = System.Drawing.Color.White;
            this.BoxMethod.Caption = "caption";
            this.BoxMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.BoxMethod.ForceDecimals = -1;
            this.BoxMethod.InputValue = 0d;
            this.BoxMethod.Location = new System.Drawing.Point(0, 518);
            this.BoxMethod.Name = "BoxMethod";
            this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.BoxMethod.ShowCaption = true;
            this.BoxMethod.ShowPercentage = false;
            this.BoxMethod.ShowSymbolPane = true;
            this.BoxMethod.Size = new System.Drawing.Size(511, 61);
            this.BoxMethod.TabIndex = 7;
            this.BoxMethod.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 396);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(511, 61);
            this.Glycol.TabIndex = 5;
            this.Glycol.TextNote = "";
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 86);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(511, 16);
            this.panel_configurator.TabIndex = 1;
            // 
            // WST_title
            // 
            this.WST_title.BackColor = System.Drawing.Color.White;
            this.WST_title.Caption = "caption";
            this.WST_title.Checked = false;
            this.WST_title.Dock = System.Windows.Forms.DockStyle.Top;
            this.WST_title.Location = new System.Drawing.Point(0, 102);
            this.WST_title.MinimumSize = new System.Drawing.Size(430, 52);
            this.WST_title.Name = "WST_title";
            this.WST_title.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WST_title.PullRight = false;
            this.WST_title.Size = new System.Drawing.Size(511, 52);
            this.WST_title.TabIndex = 2;
            // 
            // panelWaterStation
            // 
            this.panelWaterStation.Controls.Add(this.withBackupPump);
            this.panelWaterStation.Controls.Add(this.WST_usrPump);
            this.panelWaterStation.Controls.Add(this.WST_dryPump);
            this.panelWaterStation.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelWaterStation.Location = new System.Drawing.Point(0, 154);
            this.panelWaterStation.Name = "panelWaterStation";
            this.panelWaterStation.Size = new System.Drawing.Size(511, 181);
            this.panelWaterStation.TabIndex = 3;
            // 
            // withBackupPump
            // 
            this.withBackupPump.AutoSize = true;
            this.withBackupPump.Location = new System.Drawing.Point(50, 151);
            this.withBackupPump.Name = "withBackupPump";
            this.withBackupPump.Size = new System.Drawing.Size(107, 17);
            this.withBackupPump.TabIndex = 2;
            this.withBackupPump.Text = "metroCheckBox1";
            // 
            // WST_usrPump
            // 
            this.WST_usrPump.BackColor = System.Drawing.Color.White;
            this.WST_usrPump.Caption = "caption";
            this.WST_usrPump.Hidden = new bool[0];
            this.WST_usrPump.Items = new string[0];
            this.WST_usrPump.Location = new System.Drawing.Point(39, 73);
            this.WST_usrPump.Name = "WST_usrPump";
            this.WST_usrPump.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WST_usrPump.SelectedIndex = -1;
            this.WST_usrPump.Size = new System.Drawing.Size(430, 61);
            this.WST_usrPump.TabIndex = 1;
            this.WST_usrPump.TextNote = "";
            // 
            // WST_dryPump
            // 
            this.WST_dryPump.BackColor = System.Drawing.Color.White;
            this.WST_dryPump.Caption = "caption";
            this.WST_dryPump.Hidden = new bool[0];
            this.WST_dryPump.Items = new string[0];
            this.WST_dryPump.Location = new System.Drawing.Point(39, 6);
            this.WST_dryPump.Name = "WST_dryPump";
            this.WST_dryPump.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WST_dryPump.SelectedIndex = -1;
            this.WST_dryPump.Size = new System.Drawing.Size(430, 61);
            this.WST_dryPump.TabIndex = 0;
            this.WST_dryPump.TextNote = "";
            // 
            // Description_box
            // 
            this.Description_box.Controls.Add(this.Description_innerBox);
            this.Description_box.Controls.Add(this.Description_Caption);
            this.Description_box.Dock = System.Windows.Forms.DockStyle.Top;
            this.Description_box.Location = new System.Drawing.Point(0, 25);
            this.Description_box.Name = "Description_box";
            this.Description_box.Padding = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.Description_box.Size = new System.Drawing.Size(511, 61);
            this.Description_box.TabIndex = 0;
            // 
            // Description_innerBox
            // 
            this.Description_innerBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_innerBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Description_innerBox.Controls.Add(this.Description_Text);
            this.Description_innerBox.Location = new System.Drawing.Point(10, 26);
            this.Description_innerBox.Name = "Description_innerBox";
            this.Description_innerBox.Size = new System.Drawing.Size(493, 29);
            this.Description_innerBox.TabIndex = 2;
            // 
            // Description_Text
            // 
            this.Description_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_Text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Description_Text.Location = new System.Drawing.Point(8, 7);
            this.Description_Text.MaxLength = 255;
            this.Description_Text.Name = "Description_Text";
            this.Description_Text.Size = new System.Drawing.Size(476, 13);
            this.Description_Text.TabIndex = 0;
            // 
            // Description_Caption
            // 
            this.Description_Caption.AutoSize = true;
            this.Description_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Description_Caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.Description_Caption.Location = new System.Drawing.Point(7, 4);
            this.Description_Caption.Name = "Description_Caption";
            this.Description_Caption.Size = new System.Drawing.Size(54, 17);
            this.Description_Caption.TabIndex = 0;
            this.Description_Caption.Text = "caption";
            // 
            // operationMode
            // 
            this.operationMode.BackColor = System.Drawing.Color.White;
            this.operationMode.Caption = "caption";
            this.operationMode.Dock = System.Windows.Forms.DockStyle.Top;
            this.operationMode.Hidden = new bool[0];
            this.operationMode.Items = new string[0];
            this.operationMode.Location = new System.Drawing.Point(0, 680);
            this.operationMode.Name = "operationMode";
            this.operationMode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.operationMode.SelectedIndex = -1;
            this.operationMode.Size = new System.Drawing.Size(511, 61);
            this.operationMode.TabIndex = 9;
            this.operationMode.TextNote = "";
            // 
            // optionalGasChoose
            // 
            this.optionalGasChoose.BackColor = System.Drawing.Color.White;
            this.optionalGasChoose.Caption = "caption";
            this.optionalGasChoose.Dock = System.Windows.Forms.DockStyle.Top;
            this.optionalGasChoose.Hidden = new bool[0];
            this.optionalGasChoose.Items = new string[0];
            this.optionalGasChoose.Location = new System.Drawing.Point(0, 335);
            this.optionalGasChoose.Name = "optionalGasChoose";
            this.optionalGasChoose.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.optionalGasChoose.SelectedIndex = -1;
            this.optionalGasChoose.Size = new System.Drawing.Size(511, 61);
            this.optionalGasChoose.TabIndex = 4;
            this.optionalGasChoose.TextNote = "";
            // 
            // UnitPriceGrid
            // 
            this.UnitPriceGrid.AutoSize = true;
            this.UnitPriceGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.UnitPriceGrid.Caption = "Show prices";
            this.UnitPriceGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this.UnitPriceGrid.IsPartial = false;
            this.UnitPriceGrid.Location = new System.Drawing.Point(0, 579);
            this.UnitPriceGrid.MinimumSize = new System.Drawing.Size(430, 101);
            this.UnitPriceGrid.Name = "UnitPriceGrid";
            this.UnitPriceGrid.ShowPrices = false;
            this.UnitPriceGrid.Size = new System.Drawing.Size(511, 101);
            this.UnitPriceGrid.TabIndex = 8;
            // 
            // EGR
            // 
            this.EGR.BackColor = System.Drawing.Color.White;
            this.EGR.Caption = "caption";
            this.EGR.Dock = System.Windows.Forms.DockStyle.Top;
            this.EGR.Hidden = new bool[0];
            this.EGR.Items = new string[0];
            this.EGR.Location = new System.Drawing.Point(0, 457);
            this.EGR.Name = "EGR";
            this.EGR.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.EGR.SelectedIndex = -1;
            this.EGR.Size = new System.Drawing.Size(511, 61);
            this.EGR.TabIndex = 6;
            this.EGR.TextNote = "";
            // 
            // Check_WW
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Check_WW";
            this.Size = new System.Drawing.Size(890, 519);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panelWaterStation.ResumeLayout(false);
            this.panelWaterStation.PerformLayout();
            this.Description_box.ResumeLayout(false);
            this.Description_box.PerformLayout();
            this.Description_innerBox.ResumeLayout(false);
            this.Description_innerBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
