namespace Magellano.Tools
{
    partial class Check_RC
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
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.cbo_Refrigerant = new BasicComboRow();
            this.cbo_InstallationType = new BasicComboRow();
            this.cbo_FinsType = new BasicComboRow();
            this.cbo_CoilRows = new BasicComboRow();
            this.cbo_FanFamilies = new BasicComboRow();
            this.cbo_FanNumbers = new BasicComboRow();
            this.cbo_FanDiameters = new BasicComboRow();
            this.BoxMethod = new BasicInputRow();
            this.Description_box = new System.Windows.Forms.Panel();
            this.Description_innerBox = new System.Windows.Forms.Panel();
            this.Description_Text = new System.Windows.Forms.TextBox();
            this.Description_Caption = new System.Windows.Forms.Label();
            this.cb_AxiTop = new BasicToggleRow();
            this.cb_SpraySystem = new BasicToggleRow();
            this.cb_OxyVap = new BasicToggleRow();
            this.AirTemperature = new BasicInputRow();
            this.HeightASL = new BasicInputRow();
            this.LowAirTemperature = new BasicInputRow();
            this.RelativeHumidity = new BasicInputRow();
            this.SU_Kair = new BasicInputRow();
            this.SU_FinsSpacing = new BasicInputRow();
            this.UnitPriceGrid = new BasicPriceGrid();
            this.CondensingTemperature = new BasicInputRow();
            this.SpeedBar = new BasicSlider();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panel_configurator.SuspendLayout();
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
            this.control_container.Controls.Add(this.SU_Kair);
            this.control_container.Controls.Add(this.SU_FinsSpacing);
            this.control_container.Controls.Add(this.CondensingTemperature);
            this.control_container.Controls.Add(this.RelativeHumidity);
            this.control_container.Controls.Add(this.HeightASL);
            this.control_container.Controls.Add(this.LowAirTemperature);
            this.control_container.Controls.Add(this.AirTemperature);
            this.control_container.Controls.Add(this.BoxMethod);
            this.control_container.Controls.Add(this.cb_OxyVap);
            this.control_container.Controls.Add(this.cb_SpraySystem);
            this.control_container.Controls.Add(this.cb_AxiTop);
            this.control_container.Controls.Add(this.UnitPriceGrid);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.Description_box);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 1356);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 520);
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Controls.Add(this.cbo_Refrigerant);
            this.panel_configurator.Controls.Add(this.cbo_InstallationType);
            this.panel_configurator.Controls.Add(this.cbo_FinsType);
            this.panel_configurator.Controls.Add(this.cbo_CoilRows);
            this.panel_configurator.Controls.Add(this.SpeedBar);
            this.panel_configurator.Controls.Add(this.cbo_FanFamilies);
            this.panel_configurator.Controls.Add(this.cbo_FanNumbers);
            this.panel_configurator.Controls.Add(this.cbo_FanDiameters);
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 86);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 509);
            this.panel_configurator.TabIndex = 1;
            // 
            // cbo_Refrigerant
            // 
            this.cbo_Refrigerant.BackColor = System.Drawing.Color.White;
            this.cbo_Refrigerant.Caption = "caption";
            this.cbo_Refrigerant.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_Refrigerant.Hidden = new bool[0];
            this.cbo_Refrigerant.Items = new string[0];
            this.cbo_Refrigerant.Location = new System.Drawing.Point(0, 448);
            this.cbo_Refrigerant.Name = "cbo_Refrigerant";
            this.cbo_Refrigerant.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_Refrigerant.SelectedIndex = -1;
            this.cbo_Refrigerant.Size = new System.Drawing.Size(512, 61);
            this.cbo_Refrigerant.TabIndex = 7;
            this.cbo_Refrigerant.TextNote = "";
            // 
            // cbo_InstallationType
            // 
            this.cbo_InstallationType.BackColor = System.Drawing.Color.White;
            this.cbo_InstallationType.Caption = "caption";
            this.cbo_InstallationType.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_InstallationType.Hidden = new bool[0];
            this.cbo_InstallationType.Items = new string[0];
            this.cbo_InstallationType.Location = new System.Drawing.Point(0, 387);
            this.cbo_InstallationType.Name = "cbo_InstallationType";
            this.cbo_InstallationType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_InstallationType.SelectedIndex = -1;
            this.cbo_InstallationType.Size = new System.Drawing.Size(512, 61);
            this.cbo_InstallationType.TabIndex = 6;
            this.cbo_InstallationType.TextNote = "";
            // 
            // cbo_FinsType
            // 
            this.cbo_FinsType.BackColor = System.Drawing.Color.White;
            this.cbo_FinsType.Caption = "caption";
            this.cbo_FinsType.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FinsType.Hidden = new bool[0];
            this.cbo_FinsType.Items = new string[0];
            this.cbo_FinsType.Location = new System.Drawing.Point(0, 326);
            this.cbo_FinsType.Name = "cbo_FinsType";
            this.cbo_FinsType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FinsType.SelectedIndex = -1;
            this.cbo_FinsType.Size = new System.Drawing.Size(512, 61);
            this.cbo_FinsType.TabIndex = 5;
            this.cbo_FinsType.TextNote = "";
            // 
            // cbo_CoilRows
            // 
            this.cbo_CoilRows.BackColor = System.Drawing.Color.White;
            this.cbo_CoilRows.Caption = "caption";
            this.cbo_CoilRows.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_CoilRows.Hidden = new bool[0];
            this.cbo_CoilRows.Items = new string[0];
            this.cbo_CoilRows.Location = new System.Drawing.Point(0, 265);
            this.cbo_CoilRows.Name = "cbo_CoilRows";
            this.cbo_CoilRows.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_CoilRows.SelectedIndex = -1;
            this.cbo_CoilRows.Size = new System.Drawing.Size(512, 61);
            this.cbo_CoilRows.TabIndex = 4;
            this.cbo_CoilRows.TextNote = "";
            // 
            // cbo_FanFamilies
            // 
            this.cbo_FanFamilies.BackColor = System.Drawing.Color.White;
            this.cbo_FanFamilies.Caption = "caption";
            this.cbo_FanFamilies.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanFamilies.Hidden = new bool[0];
            this.cbo_FanFamilies.Items = new string[0];
            this.cbo_FanFamilies.Location = new System.Drawing.Point(0, 122);
            this.cbo_FanFamilies.Name = "cbo_FanFamilies";
            this.cbo_FanFamilies.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanFamilies.SelectedIndex = -1;
            this.cbo_FanFamilies.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanFamilies.TabIndex = 2;
            this.cbo_FanFamilies.TextNote = "";
            // 
            // cbo_FanNumbers
            // 
            this.cbo_FanNumbers.BackColor = System.Drawing.Color.White;
            this.cbo_FanNumbers.Caption = "caption";
            this.cbo_FanNumbers.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanNumbers.Hidden = new bool[0];
            this.cbo_FanNumbers.Items = new string[0];
            this.cbo_FanNumbers.Location = new System.Drawing.Point(0, 61);
            this.cbo_FanNumbers.Name = "cbo_FanNumbers";
            this.cbo_FanNumbers.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanNumbers.SelectedIndex = -1;
            this.cbo_FanNumbers.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanNumbers.TabIndex = 1;
            this.cbo_FanNumbers.TextNote = "";
            // 
            // cbo_FanDiameters
            // 
            this.cbo_FanDiameters.BackColor = System.Drawing.Color.White;
            this.cbo_FanDiameters.Caption = "caption";
            this.cbo_FanDiameters.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanDiameters.Hidden = new bool[0];
            this.cbo_FanDiameters.Items = new string[0];
            this.cbo_FanDiameters.Location = new System.Drawing.Point(0, 0);
            this.cbo_FanDiameters.Name = "cbo_FanDiameters";
            this.cbo_FanDiameters.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanDiameters.SelectedIndex = -1;
            this.cbo_FanDiameters.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanDiameters.TabIndex = 0;
            this.cbo_FanDiameters.TextNote = "";
            // 
            // BoxMethod
            // 
            this.BoxMethod.BackColor = System.Drawing.Color.White;
            this.BoxMethod.Caption = "caption";
            this.BoxMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.BoxMethod.InputValue = 0D;
            this.BoxMethod.Location = new System.Drawing.Point(0, 852);
            this.BoxMethod.Name = "BoxMethod";
            this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.BoxMethod.ShowCaption = true;
            this.BoxMethod.ShowPercentage = false;
            this.BoxMethod.ShowSymbolPane = true;
            this.BoxMethod.Size = new System.Drawing.Size(512, 61);
            this.BoxMethod.TabIndex = 6;
            this.BoxMethod.TextNote = "";
            // 
            // Description_box
            // 
            this.Description_box.Controls.Add(this.Description_innerBox);
            this.Description_box.Controls.Add(this.Description_Caption);
            this.Description_box.Dock = System.Windows.Forms.DockStyle.Top;
            this.Description_box.Location = new System.Drawing.Point(0, 25);
            this.Description_box.Name = "Description_box";
            this.Description_box.Padding = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.Description_box.Size = new System.Drawing.Size(512, 61);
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
            this.Description_innerBox.TabIndex = 1;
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
            // cb_AxiTop
            // 
            this.cb_AxiTop.BackColor = System.Drawing.Color.White;
            this.cb_AxiTop.Caption = "caption";
            this.cb_AxiTop.Checked = false;
            this.cb_AxiTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_AxiTop.Location = new System.Drawing.Point(0, 696);
            this.cb_AxiTop.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_AxiTop.Name = "cb_AxiTop";
            this.cb_AxiTop.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_AxiTop.PullRight = false;
            this.cb_AxiTop.Size = new System.Drawing.Size(512, 52);
            this.cb_AxiTop.TabIndex = 3;
            // 
            // cb_SpraySystem
            // 
            this.cb_SpraySystem.BackColor = System.Drawing.Color.White;
            this.cb_SpraySystem.Caption = "caption";
            this.cb_SpraySystem.Checked = false;
            this.cb_SpraySystem.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_SpraySystem.Location = new System.Drawing.Point(0, 748);
            this.cb_SpraySystem.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_SpraySystem.Name = "cb_SpraySystem";
            this.cb_SpraySystem.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_SpraySystem.PullRight = false;
            this.cb_SpraySystem.Size = new System.Drawing.Size(512, 52);
            this.cb_SpraySystem.TabIndex = 4;
            // 
            // cb_OxyVap
            // 
            this.cb_OxyVap.BackColor = System.Drawing.Color.White;
            this.cb_OxyVap.Caption = "caption";
            this.cb_OxyVap.Checked = false;
            this.cb_OxyVap.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_OxyVap.Location = new System.Drawing.Point(0, 800);
            this.cb_OxyVap.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_OxyVap.Name = "cb_OxyVap";
            this.cb_OxyVap.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_OxyVap.PullRight = false;
            this.cb_OxyVap.Size = new System.Drawing.Size(512, 52);
            this.cb_OxyVap.TabIndex = 5;
            // 
            // AirTemperature
            // 
            this.AirTemperature.BackColor = System.Drawing.Color.White;
            this.AirTemperature.Caption = "caption";
            this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperature.InputValue = 0D;
            this.AirTemperature.Location = new System.Drawing.Point(0, 913);
            this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperature.Name = "AirTemperature";
            this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperature.ShowCaption = true;
            this.AirTemperature.ShowPercentage = false;
            this.AirTemperature.ShowSymbolPane = true;
            this.AirTemperature.Size = new System.Drawing.Size(512, 61);
            this.AirTemperature.TabIndex = 7;
            this.AirTemperature.TextNote = "";
            // 
            // HeightASL
            // 
            this.HeightASL.BackColor = System.Drawing.Color.White;
            this.HeightASL.Caption = "caption";
            this.HeightASL.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeightASL.InputValue = null;
            this.HeightASL.Location = new System.Drawing.Point(0, 1035);
            this.HeightASL.Name = "HeightASL";
            this.HeightASL.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.HeightASL.ShowCaption = true;
            this.HeightASL.ShowPercentage = false;
            this.HeightASL.ShowSymbolPane = true;
            this.HeightASL.Size = new System.Drawing.Size(512, 61);
            this.HeightASL.TabIndex = 9;
            this.HeightASL.TextNote = "";
            // 
            // LowAirTemperature
            // 
            this.LowAirTemperature.BackColor = System.Drawing.Color.White;
            this.LowAirTemperature.Caption = "caption";
            this.LowAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.LowAirTemperature.InputValue = 0D;
            this.LowAirTemperature.Location = new System.Drawing.Point(0, 974);
            this.LowAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.LowAirTemperature.Name = "LowAirTemperature";
            this.LowAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.LowAirTemperature.ShowCaption = true;
            this.LowAirTemperature.ShowPercentage = false;
            this.LowAirTemperature.ShowSymbolPane = true;
            this.LowAirTemperature.Size = new System.Drawing.Size(512, 61);
            this.LowAirTemperature.TabIndex = 8;
            this.LowAirTemperature.TextNote = "";
            // 
            // RelativeHumidity
            // 
            this.RelativeHumidity.BackColor = System.Drawing.Color.White;
            this.RelativeHumidity.Caption = "caption";
            this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
            this.RelativeHumidity.InputValue = 0D;
            this.RelativeHumidity.Location = new System.Drawing.Point(0, 1096);
            this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.Name = "RelativeHumidity";
            this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RelativeHumidity.ShowCaption = true;
            this.RelativeHumidity.ShowPercentage = false;
            this.RelativeHumidity.ShowSymbolPane = true;
            this.RelativeHumidity.Size = new System.Drawing.Size(512, 61);
            this.RelativeHumidity.TabIndex = 10;
            this.RelativeHumidity.TextNote = "";
            // 
            // SU_Kair
            // 
            this.SU_Kair.BackColor = System.Drawing.Color.White;
            this.SU_Kair.Caption = "caption";
            this.SU_Kair.Dock = System.Windows.Forms.DockStyle.Top;
            this.SU_Kair.InputValue = 0D;
            this.SU_Kair.Location = new System.Drawing.Point(0, 1279);
            this.SU_Kair.MinimumSize = new System.Drawing.Size(430, 61);
            this.SU_Kair.Name = "SU_Kair";
            this.SU_Kair.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SU_Kair.ShowCaption = true;
            this.SU_Kair.ShowPercentage = false;
            this.SU_Kair.ShowSymbolPane = true;
            this.SU_Kair.Size = new System.Drawing.Size(512, 61);
            this.SU_Kair.TabIndex = 13;
            this.SU_Kair.TextNote = "";
            // 
            // SU_FinsSpacing
            // 
            this.SU_FinsSpacing.BackColor = System.Drawing.Color.White;
            this.SU_FinsSpacing.Caption = "caption";
            this.SU_FinsSpacing.Dock = System.Windows.Forms.DockStyle.Top;
            this.SU_FinsSpacing.InputValue = 0D;
            this.SU_FinsSpacing.Location = new System.Drawing.Point(0, 1218);
            this.SU_FinsSpacing.MinimumSize = new System.Drawing.Size(430, 61);
            this.SU_FinsSpacing.Name = "SU_FinsSpacing";
            this.SU_FinsSpacing.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SU_FinsSpacing.ShowCaption = true;
            this.SU_FinsSpacing.ShowPercentage = false;
            this.SU_FinsSpacing.ShowSymbolPane = true;
            this.SU_FinsSpacing.Size = new System.Drawing.Size(512, 61);
            this.SU_FinsSpacing.TabIndex = 12;
            this.SU_FinsSpacing.TextNote = "";
            // 
            // UnitPriceGrid
            // 
            this.UnitPriceGrid.AutoSize = true;
            this.UnitPriceGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.UnitPriceGrid.Caption = "Set and show the price";
            this.UnitPriceGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this.UnitPriceGrid.IsPartial = false;
            this.UnitPriceGrid.Location = new System.Drawing.Point(0, 595);
            this.UnitPriceGrid.MinimumSize = new System.Drawing.Size(430, 101);
            this.UnitPriceGrid.Name = "UnitPriceGrid";
            this.UnitPriceGrid.Size = new System.Drawing.Size(512, 101);
            this.UnitPriceGrid.TabIndex = 2;
            // 
            // CondensingTemperature
            // 
            this.CondensingTemperature.BackColor = System.Drawing.Color.White;
            this.CondensingTemperature.Caption = "caption";
            this.CondensingTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.CondensingTemperature.InputValue = null;
            this.CondensingTemperature.Location = new System.Drawing.Point(0, 1157);
            this.CondensingTemperature.Name = "CondensingTemperature";
            this.CondensingTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.CondensingTemperature.ShowCaption = true;
            this.CondensingTemperature.ShowPercentage = false;
            this.CondensingTemperature.ShowSymbolPane = true;
            this.CondensingTemperature.Size = new System.Drawing.Size(512, 61);
            this.CondensingTemperature.TabIndex = 11;
            this.CondensingTemperature.TextNote = "";
            // 
            // SpeedBar
            // 
            this.SpeedBar.BackColor = System.Drawing.Color.White;
            this.SpeedBar.Caption = "caption";
            this.SpeedBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.SpeedBar.Location = new System.Drawing.Point(0, 183);
            this.SpeedBar.MinimumSize = new System.Drawing.Size(430, 82);
            this.SpeedBar.Name = "SpeedBar";
            this.SpeedBar.NoteText = "label1";
            this.SpeedBar.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SpeedBar.ShowNote = true;
            this.SpeedBar.Size = new System.Drawing.Size(512, 82);
            this.SpeedBar.SliderSize = new System.Drawing.Size(9, 15);
            this.SpeedBar.TabIndex = 8;
            // 
            // Check_RC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Check_RC";
            this.Size = new System.Drawing.Size(890, 519);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_configurator.ResumeLayout(false);
            this.Description_box.ResumeLayout(false);
            this.Description_box.PerformLayout();
            this.Description_innerBox.ResumeLayout(false);
            this.Description_innerBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panel_configurator;
        private BasicInputRow BoxMethod;
        private System.Windows.Forms.Panel Description_box;
        private System.Windows.Forms.Label Description_Caption;
        private System.Windows.Forms.Panel Description_innerBox;
        private System.Windows.Forms.TextBox Description_Text;
        private BasicComboRow cbo_InstallationType;
        private BasicComboRow cbo_FinsType;
        private BasicComboRow cbo_CoilRows;
        private BasicComboRow cbo_FanFamilies;
        private BasicComboRow cbo_FanNumbers;
        private BasicComboRow cbo_FanDiameters;
        private BasicToggleRow cb_OxyVap;
        private BasicToggleRow cb_SpraySystem;
        private BasicToggleRow cb_AxiTop;
        public BasicInputRow AirTemperature;
        public BasicInputRow HeightASL;
        public BasicInputRow LowAirTemperature;
        public BasicInputRow RelativeHumidity;
        public BasicInputRow SU_Kair;
        public BasicInputRow SU_FinsSpacing;
        private BasicPriceGrid UnitPriceGrid;
        private BasicComboRow cbo_Refrigerant;
        private BasicInputRow CondensingTemperature;
        private BasicSlider SpeedBar;
    }
}
