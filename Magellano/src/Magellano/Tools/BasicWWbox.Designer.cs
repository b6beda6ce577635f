namespace Magellano.Tools
{
    partial class BasicWWbox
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
            this.title = new System.Windows.Forms.Label();
            this.OuterLabel = new System.Windows.Forms.Label();
            this.OuterEvaporatingTemperature = new Magellano.Tools.BasicInputRow();
            this.OuterWaterOutTemperature = new Magellano.Tools.BasicInputRow();
            this.OuterGlycol = new Magellano.Tools.BasicInputRow();
            this.OuterWaterFlow = new Magellano.Tools.BasicInputRow();
            this.OuterCalculationMethod = new Magellano.Tools.BasicComboRow();
            this.InnerLabel = new System.Windows.Forms.Label();
            this.InnerWaterOutTemperature = new Magellano.Tools.BasicInputRow();
            this.InnerGlycol = new Magellano.Tools.BasicInputRow();
            this.InnerWaterFlow = new Magellano.Tools.BasicInputRow();
            this.InnerCalculationMethod = new Magellano.Tools.BasicComboRow();
            this.PartloadToggle = new Magellano.Tools.BasicToggleRow();
            this.OutCapacity = new Magellano.Tools.BasicInputRow();
            this.PartloadBox = new Magellano.Tools.BasicWWPartloadBox();
            this.OuterWaterInTemperature = new Magellano.Tools.BasicInputRow();
            this.InnerWaterInTemperature = new Magellano.Tools.BasicInputRow();
            this.OuterFouling = new Magellano.Tools.BasicInputRow();
            this.InnerFouling = new Magellano.Tools.BasicInputRow();
            this.EnvelopeCheck = new Magellano.Tools.BasicButton();
            this.PartloadBox4AHRI = new Magellano.Tools.BasicWWPartloadBox4AHRI();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.Dock = System.Windows.Forms.DockStyle.Top;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(0, 0);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(430, 25);
            this.title.TabIndex = 0;
            this.title.Text = "title";
            this.title.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // OuterLabel
            // 
            this.OuterLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OuterLabel.Location = new System.Drawing.Point(0, 25);
            this.OuterLabel.Name = "OuterLabel";
            this.OuterLabel.Size = new System.Drawing.Size(430, 34);
            this.OuterLabel.TabIndex = 1;
            this.OuterLabel.Text = "metroLabel1";
            this.OuterLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // OuterEvaporatingTemperature
            // 
            this.OuterEvaporatingTemperature.BackColor = System.Drawing.Color.White;
            this.OuterEvaporatingTemperature.Caption = "caption";
            this.OuterEvaporatingTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterEvaporatingTemperature.ForceDecimals = -1;
            this.OuterEvaporatingTemperature.InputValue = 0D;
            this.OuterEvaporatingTemperature.Location = new System.Drawing.Point(0, 59);
            this.OuterEvaporatingTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterEvaporatingTemperature.Name = "OuterEvaporatingTemperature";
            this.OuterEvaporatingTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterEvaporatingTemperature.ShowCaption = true;
            this.OuterEvaporatingTemperature.ShowPercentage = false;
            this.OuterEvaporatingTemperature.ShowSymbolPane = true;
            this.OuterEvaporatingTemperature.Size = new System.Drawing.Size(430, 61);
            this.OuterEvaporatingTemperature.TabIndex = 2;
            this.OuterEvaporatingTemperature.TextNote = "";
            // 
            // OuterWaterOutTemperature
            // 
            this.OuterWaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.OuterWaterOutTemperature.Caption = "caption";
            this.OuterWaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterWaterOutTemperature.ForceDecimals = -1;
            this.OuterWaterOutTemperature.InputValue = 0D;
            this.OuterWaterOutTemperature.Location = new System.Drawing.Point(0, 303);
            this.OuterWaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterWaterOutTemperature.Name = "OuterWaterOutTemperature";
            this.OuterWaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterWaterOutTemperature.ShowCaption = true;
            this.OuterWaterOutTemperature.ShowPercentage = false;
            this.OuterWaterOutTemperature.ShowSymbolPane = true;
            this.OuterWaterOutTemperature.Size = new System.Drawing.Size(430, 61);
            this.OuterWaterOutTemperature.TabIndex = 6;
            this.OuterWaterOutTemperature.TextNote = "";
            // 
            // OuterGlycol
            // 
            this.OuterGlycol.BackColor = System.Drawing.Color.White;
            this.OuterGlycol.Caption = "caption";
            this.OuterGlycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterGlycol.ForceDecimals = -1;
            this.OuterGlycol.InputValue = 0D;
            this.OuterGlycol.Location = new System.Drawing.Point(0, 364);
            this.OuterGlycol.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterGlycol.Name = "OuterGlycol";
            this.OuterGlycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterGlycol.ShowCaption = true;
            this.OuterGlycol.ShowPercentage = false;
            this.OuterGlycol.ShowSymbolPane = true;
            this.OuterGlycol.Size = new System.Drawing.Size(430, 61);
            this.OuterGlycol.TabIndex = 7;
            this.OuterGlycol.TextNote = "";
            // 
            // OuterWaterFlow
            // 
            this.OuterWaterFlow.BackColor = System.Drawing.Color.White;
            this.OuterWaterFlow.Caption = "caption";
            this.OuterWaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterWaterFlow.ForceDecimals = -1;
            this.OuterWaterFlow.InputValue = 0D;
            this.OuterWaterFlow.Location = new System.Drawing.Point(0, 242);
            this.OuterWaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterWaterFlow.Name = "OuterWaterFlow";
            this.OuterWaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterWaterFlow.ShowCaption = true;
            this.OuterWaterFlow.ShowPercentage = false;
            this.OuterWaterFlow.ShowSymbolPane = true;
            this.OuterWaterFlow.Size = new System.Drawing.Size(430, 61);
            this.OuterWaterFlow.TabIndex = 4;
            this.OuterWaterFlow.TextNote = "";
            // 
            // OuterCalculationMethod
            // 
            this.OuterCalculationMethod.BackColor = System.Drawing.Color.White;
            this.OuterCalculationMethod.Caption = "caption";
            this.OuterCalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterCalculationMethod.Hidden = new bool[0];
            this.OuterCalculationMethod.Items = new string[0];
            this.OuterCalculationMethod.Location = new System.Drawing.Point(0, 120);
            this.OuterCalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterCalculationMethod.Name = "OuterCalculationMethod";
            this.OuterCalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterCalculationMethod.SelectedIndex = -1;
            this.OuterCalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.OuterCalculationMethod.TabIndex = 3;
            this.OuterCalculationMethod.TextNote = "";
            // 
            // InnerLabel
            // 
            this.InnerLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InnerLabel.Location = new System.Drawing.Point(0, 486);
            this.InnerLabel.Name = "InnerLabel";
            this.InnerLabel.Size = new System.Drawing.Size(430, 34);
            this.InnerLabel.TabIndex = 9;
            this.InnerLabel.Text = "metroLabel2";
            this.InnerLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // InnerWaterOutTemperature
            // 
            this.InnerWaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.InnerWaterOutTemperature.Caption = "caption";
            this.InnerWaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerWaterOutTemperature.ForceDecimals = -1;
            this.InnerWaterOutTemperature.InputValue = 0D;
            this.InnerWaterOutTemperature.Location = new System.Drawing.Point(0, 703);
            this.InnerWaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.InnerWaterOutTemperature.Name = "InnerWaterOutTemperature";
            this.InnerWaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerWaterOutTemperature.ShowCaption = true;
            this.InnerWaterOutTemperature.ShowPercentage = false;
            this.InnerWaterOutTemperature.ShowSymbolPane = true;
            this.InnerWaterOutTemperature.Size = new System.Drawing.Size(430, 61);
            this.InnerWaterOutTemperature.TabIndex = 13;
            this.InnerWaterOutTemperature.TextNote = "";
            // 
            // InnerGlycol
            // 
            this.InnerGlycol.BackColor = System.Drawing.Color.White;
            this.InnerGlycol.Caption = "caption";
            this.InnerGlycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerGlycol.ForceDecimals = -1;
            this.InnerGlycol.InputValue = 0D;
            this.InnerGlycol.Location = new System.Drawing.Point(0, 764);
            this.InnerGlycol.MinimumSize = new System.Drawing.Size(430, 61);
            this.InnerGlycol.Name = "InnerGlycol";
            this.InnerGlycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerGlycol.ShowCaption = true;
            this.InnerGlycol.ShowPercentage = false;
            this.InnerGlycol.ShowSymbolPane = true;
            this.InnerGlycol.Size = new System.Drawing.Size(430, 61);
            this.InnerGlycol.TabIndex = 14;
            this.InnerGlycol.TextNote = "";
            // 
            // InnerWaterFlow
            // 
            this.InnerWaterFlow.BackColor = System.Drawing.Color.White;
            this.InnerWaterFlow.Caption = "caption";
            this.InnerWaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerWaterFlow.ForceDecimals = -1;
            this.InnerWaterFlow.InputValue = 0D;
            this.InnerWaterFlow.Location = new System.Drawing.Point(0, 642);
            this.InnerWaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.InnerWaterFlow.Name = "InnerWaterFlow";
            this.InnerWaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerWaterFlow.ShowCaption = true;
            this.InnerWaterFlow.ShowPercentage = false;
            this.InnerWaterFlow.ShowSymbolPane = true;
            this.InnerWaterFlow.Size = new System.Drawing.Size(430, 61);
            this.InnerWaterFlow.TabIndex = 11;
            this.InnerWaterFlow.TextNote = "";
            // 
            // InnerCalculationMethod
            // 
            this.InnerCalculationMethod.BackColor = System.Drawing.Color.White;
            this.InnerCalculationMethod.Caption = "caption";
            this.InnerCalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerCalculationMethod.Hidden = new bool[0];
            this.InnerCalculationMethod.Items = new string[0];
            this.InnerCalculationMethod.Location = new System.Drawing.Point(0, 520);
            this.InnerCalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.InnerCalculationMethod.Name = "InnerCalculationMethod";
            this.InnerCalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerCalculationMethod.SelectedIndex = -1;
            this.InnerCalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.InnerCalculationMethod.TabIndex = 10;
            this.InnerCalculationMethod.TextNote = "";
            // 
            // PartloadToggle
            // 
            this.PartloadToggle.BackColor = System.Drawing.Color.White;
            this.PartloadToggle.Caption = "caption";
            this.PartloadToggle.Checked = false;
            this.PartloadToggle.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadToggle.Location = new System.Drawing.Point(0, 1024);
            this.PartloadToggle.MinimumSize = new System.Drawing.Size(430, 52);
            this.PartloadToggle.Name = "PartloadToggle";
            this.PartloadToggle.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.PartloadToggle.PullRight = false;
            this.PartloadToggle.Size = new System.Drawing.Size(430, 52);
            this.PartloadToggle.TabIndex = 18;
            // 
            // OutCapacity
            // 
            this.OutCapacity.BackColor = System.Drawing.Color.White;
            this.OutCapacity.Caption = "caption";
            this.OutCapacity.Dock = System.Windows.Forms.DockStyle.Top;
            this.OutCapacity.ForceDecimals = -1;
            this.OutCapacity.InputValue = 0D;
            this.OutCapacity.Location = new System.Drawing.Point(0, 886);
            this.OutCapacity.MinimumSize = new System.Drawing.Size(430, 61);
            this.OutCapacity.Name = "OutCapacity";
            this.OutCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OutCapacity.ShowCaption = true;
            this.OutCapacity.ShowPercentage = true;
            this.OutCapacity.ShowSymbolPane = true;
            this.OutCapacity.Size = new System.Drawing.Size(430, 61);
            this.OutCapacity.TabIndex = 16;
            this.OutCapacity.TextNote = "";
            // 
            // PartloadBox
            // 
            this.PartloadBox.AutoSize = true;
            this.PartloadBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PartloadBox.BackColor = System.Drawing.Color.White;
            this.PartloadBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadBox.InnerFouling = 5E-05D;
            this.PartloadBox.InnerGlycolType = default(Aldenex.ChillerSelector.glycolData.GlycolType);
            this.PartloadBox.InnerGlycolValue = 0;
            this.PartloadBox.InnerThermalStep = 0D;
            this.PartloadBox.InnerWaterFlow = 0;
            this.PartloadBox.Location = new System.Drawing.Point(0, 1076);
            this.PartloadBox.MeasureSystem = default(zentaVio.Generic.MeasureSystems);
            this.PartloadBox.MinimumSize = new System.Drawing.Size(430, 2);
            this.PartloadBox.Name = "PartloadBox";
            this.PartloadBox.OuterFouling = 5E-05D;
            this.PartloadBox.OuterGlycolType = default(Aldenex.ChillerSelector.glycolData.GlycolType);
            this.PartloadBox.OuterGlycolValue = 0;
            this.PartloadBox.OuterThermalStep = 0D;
            this.PartloadBox.OuterWaterFlow = 0;
            this.PartloadBox.Size = new System.Drawing.Size(430, 177);
            this.PartloadBox.TabIndex = 19;
            // 
            // OuterWaterInTemperature
            // 
            this.OuterWaterInTemperature.BackColor = System.Drawing.Color.White;
            this.OuterWaterInTemperature.Caption = "caption";
            this.OuterWaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterWaterInTemperature.ForceDecimals = -1;
            this.OuterWaterInTemperature.InputValue = 0D;
            this.OuterWaterInTemperature.Location = new System.Drawing.Point(0, 181);
            this.OuterWaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.OuterWaterInTemperature.Name = "OuterWaterInTemperature";
            this.OuterWaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterWaterInTemperature.ShowCaption = true;
            this.OuterWaterInTemperature.ShowPercentage = false;
            this.OuterWaterInTemperature.ShowSymbolPane = true;
            this.OuterWaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.OuterWaterInTemperature.TabIndex = 5;
            this.OuterWaterInTemperature.TextNote = "";
            // 
            // InnerWaterInTemperature
            // 
            this.InnerWaterInTemperature.BackColor = System.Drawing.Color.White;
            this.InnerWaterInTemperature.Caption = "caption";
            this.InnerWaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerWaterInTemperature.ForceDecimals = -1;
            this.InnerWaterInTemperature.InputValue = 0D;
            this.InnerWaterInTemperature.Location = new System.Drawing.Point(0, 581);
            this.InnerWaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.InnerWaterInTemperature.Name = "InnerWaterInTemperature";
            this.InnerWaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerWaterInTemperature.ShowCaption = true;
            this.InnerWaterInTemperature.ShowPercentage = false;
            this.InnerWaterInTemperature.ShowSymbolPane = true;
            this.InnerWaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.InnerWaterInTemperature.TabIndex = 12;
            this.InnerWaterInTemperature.TextNote = "";
            // 
            // OuterFouling
            // 
            this.OuterFouling.BackColor = System.Drawing.Color.White;
            this.OuterFouling.Caption = "caption";
            this.OuterFouling.Dock = System.Windows.Forms.DockStyle.Top;
            this.OuterFouling.ForceDecimals = -1;
            this.OuterFouling.InputValue = null;
            this.OuterFouling.Location = new System.Drawing.Point(0, 425);
            this.OuterFouling.Name = "OuterFouling";
            this.OuterFouling.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OuterFouling.ShowCaption = true;
            this.OuterFouling.ShowPercentage = false;
            this.OuterFouling.ShowSymbolPane = true;
            this.OuterFouling.Size = new System.Drawing.Size(430, 61);
            this.OuterFouling.TabIndex = 8;
            this.OuterFouling.TextNote = "";
            // 
            // InnerFouling
            // 
            this.InnerFouling.BackColor = System.Drawing.Color.White;
            this.InnerFouling.Caption = "caption";
            this.InnerFouling.Dock = System.Windows.Forms.DockStyle.Top;
            this.InnerFouling.ForceDecimals = -1;
            this.InnerFouling.InputValue = null;
            this.InnerFouling.Location = new System.Drawing.Point(0, 825);
            this.InnerFouling.Name = "InnerFouling";
            this.InnerFouling.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.InnerFouling.ShowCaption = true;
            this.InnerFouling.ShowPercentage = false;
            this.InnerFouling.ShowSymbolPane = true;
            this.InnerFouling.Size = new System.Drawing.Size(430, 61);
            this.InnerFouling.TabIndex = 15;
            this.InnerFouling.TextNote = "";
            // 
            // EnvelopeCheck
            // 
            this.EnvelopeCheck.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.EnvelopeCheck.BackColor = System.Drawing.Color.White;
            this.EnvelopeCheck.Caption = "caption";
            this.EnvelopeCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.EnvelopeCheck.Location = new System.Drawing.Point(0, 947);
            this.EnvelopeCheck.MinimumSize = new System.Drawing.Size(430, 69);
            this.EnvelopeCheck.Name = "EnvelopeCheck";
            this.EnvelopeCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.EnvelopeCheck.Size = new System.Drawing.Size(430, 77);
            this.EnvelopeCheck.TabIndex = 17;
            // 
            // PartloadBox4AHRI
            // 
            this.PartloadBox4AHRI.AutoSize = true;
            this.PartloadBox4AHRI.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PartloadBox4AHRI.BackColor = System.Drawing.Color.White;
            this.PartloadBox4AHRI.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadBox4AHRI.InnerFouling = 5E-05D;
            this.PartloadBox4AHRI.InnerGlycolType = default(Aldenex.ChillerSelector.glycolData.GlycolType);
            this.PartloadBox4AHRI.InnerGlycolValue = 0;
            this.PartloadBox4AHRI.InnerThermalStep = 0D;
            this.PartloadBox4AHRI.InnerWaterFlow = 0;
            this.PartloadBox4AHRI.IsFirstRowLocked = false;
            this.PartloadBox4AHRI.Location = new System.Drawing.Point(0, 1253);
            this.PartloadBox4AHRI.MeasureSystem = default(zentaVio.Generic.MeasureSystems);
            this.PartloadBox4AHRI.MinimumSize = new System.Drawing.Size(430, 2);
            this.PartloadBox4AHRI.Name = "PartloadBox4AHRI";
            this.PartloadBox4AHRI.OuterFouling = 5E-05D;
            this.PartloadBox4AHRI.OuterGlycolType = default(Aldenex.ChillerSelector.glycolData.GlycolType);
            this.PartloadBox4AHRI.OuterGlycolValue = 0;
            this.PartloadBox4AHRI.OuterThermalStep = 0D;
            this.PartloadBox4AHRI.OuterWaterFlow = 0;
            this.PartloadBox4AHRI.Size = new System.Drawing.Size(430, 142);
            this.PartloadBox4AHRI.TabIndex = 20;
            // 
            // BasicWWbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.PartloadBox4AHRI);
            this.Controls.Add(this.PartloadBox);
            this.Controls.Add(this.PartloadToggle);
            this.Controls.Add(this.EnvelopeCheck);
            this.Controls.Add(this.OutCapacity);
            this.Controls.Add(this.InnerFouling);
            this.Controls.Add(this.InnerGlycol);
            this.Controls.Add(this.InnerWaterOutTemperature);
            this.Controls.Add(this.InnerWaterInTemperature);
            this.Controls.Add(this.InnerWaterFlow);
            this.Controls.Add(this.InnerCalculationMethod);
            this.Controls.Add(this.InnerLabel);
            this.Controls.Add(this.OuterFouling);
            this.Controls.Add(this.OuterGlycol);
            this.Controls.Add(this.OuterWaterOutTemperature);
            this.Controls.Add(this.OuterWaterInTemperature);
            this.Controls.Add(this.OuterWaterFlow);
            this.Controls.Add(this.OuterCalculationMethod);
            this.Controls.Add(this.OuterEvaporatingTemperature);
            this.Controls.Add(this.OuterLabel);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 20);
            this.Name = "BasicWWbox";
            this.Size = new System.Drawing.Size(430, 1395);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
