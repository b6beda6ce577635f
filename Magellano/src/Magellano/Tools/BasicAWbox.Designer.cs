using System;

namespace Magellano.Tools
{
    partial class BasicAWbox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.title = new System.Windows.Forms.Label();
            this.PartloadBox = new Magellano.Tools.BasicAWPartloadBox();
            this.PartloadToggle = new Magellano.Tools.BasicToggleRow();
            this.OutCapacity = new Magellano.Tools.BasicInputRow();
            this.LowAirTemperature = new Magellano.Tools.BasicInputRow();
            this.HeightASL = new Magellano.Tools.BasicInputRow();
            this.Fouling = new Magellano.Tools.BasicInputRow();
            this.Glycol = new Magellano.Tools.BasicInputRow();
            this.WaterFlow = new Magellano.Tools.BasicInputRow();
            this.CalculationMethod = new Magellano.Tools.BasicComboRow();
            this.WaterOutTemperature = new Magellano.Tools.BasicInputRow();
            this.WaterInTemperature = new Magellano.Tools.BasicInputRow();
            this.CondensingTemperature = new Magellano.Tools.BasicInputRow();
            this.AirTemperatureWB = new Magellano.Tools.BasicInputRow();
            this.AirTemperature = new Magellano.Tools.BasicInputRow();
            this.EnvelopeCheck = new Magellano.Tools.BasicButton();
            this.PartloadBox4AHRI = new Magellano.Tools.BasicAWPartloadBox4AHRI();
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
            // PartloadBox
            // 
            this.PartloadBox.AutoSize = true;
            this.PartloadBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PartloadBox.BackColor = System.Drawing.Color.White;
            this.PartloadBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadBox.Fouling = 0;
            this.PartloadBox.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.NoGlycol;
            this.PartloadBox.GlycolValue = 0;
            this.PartloadBox.HeightASL = 0;
            this.PartloadBox.Location = new System.Drawing.Point(0, 886);
            this.PartloadBox.MeasureSystem = zentaVio.Generic.MeasureSystems.S;
            this.PartloadBox.MinimumSize = new System.Drawing.Size(430, 2);
            this.PartloadBox.Name = "PartloadBox";
            this.PartloadBox.Size = new System.Drawing.Size(430, 183);
            this.PartloadBox.TabIndex = 15;
            this.PartloadBox.ThermalStep = 0;
            this.PartloadBox.WaterFlow = 0;
            // 
            // PartloadToggle
            // 
            this.PartloadToggle.BackColor = System.Drawing.Color.White;
            this.PartloadToggle.Caption = "caption";
            this.PartloadToggle.Checked = false;
            this.PartloadToggle.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadToggle.Location = new System.Drawing.Point(0, 834);
            this.PartloadToggle.MinimumSize = new System.Drawing.Size(430, 52);
            this.PartloadToggle.Name = "PartloadToggle";
            this.PartloadToggle.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.PartloadToggle.PullRight = false;
            this.PartloadToggle.Size = new System.Drawing.Size(430, 52);
            this.PartloadToggle.TabIndex = 14;
            // 
            // OutCapacity
            // 
            this.OutCapacity.BackColor = System.Drawing.Color.White;
            this.OutCapacity.Caption = "caption";
            this.OutCapacity.Dock = System.Windows.Forms.DockStyle.Top;
            this.OutCapacity.ForceDecimals = -1;
            this.OutCapacity.InputValue = new Nullable<double>(((double)(0)));
            this.OutCapacity.Location = new System.Drawing.Point(0, 773);
            this.OutCapacity.MinimumSize = new System.Drawing.Size(430, 61);
            this.OutCapacity.Name = "OutCapacity";
            this.OutCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OutCapacity.ShowCaption = true;
            this.OutCapacity.ShowPercentage = true;
            this.OutCapacity.ShowSymbolPane = true;
            this.OutCapacity.Size = new System.Drawing.Size(430, 61);
            this.OutCapacity.TabIndex = 13;
            this.OutCapacity.TextNote = "";
            // 
            // LowAirTemperature
            // 
            this.LowAirTemperature.BackColor = System.Drawing.Color.White;
            this.LowAirTemperature.Caption = "caption";
            this.LowAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.LowAirTemperature.ForceDecimals = -1;
            this.LowAirTemperature.InputValue = new Nullable<double>(((double)(0)));
            this.LowAirTemperature.Location = new System.Drawing.Point(0, 712);
            this.LowAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.LowAirTemperature.Name = "LowAirTemperature";
            this.LowAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.LowAirTemperature.ShowCaption = true;
            this.LowAirTemperature.ShowPercentage = false;
            this.LowAirTemperature.ShowSymbolPane = true;
            this.LowAirTemperature.Size = new System.Drawing.Size(430, 61);
            this.LowAirTemperature.TabIndex = 12;
            this.LowAirTemperature.TextNote = "";
            // 
            // HeightASL
            // 
            this.HeightASL.BackColor = System.Drawing.Color.White;
            this.HeightASL.Caption = "caption";
            this.HeightASL.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeightASL.ForceDecimals = -1;
            this.HeightASL.InputValue = null;
            this.HeightASL.Location = new System.Drawing.Point(0, 651);
            this.HeightASL.Name = "HeightASL";
            this.HeightASL.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.HeightASL.ShowCaption = true;
            this.HeightASL.ShowPercentage = false;
            this.HeightASL.ShowSymbolPane = true;
            this.HeightASL.Size = new System.Drawing.Size(430, 61);
            this.HeightASL.TabIndex = 11;
            this.HeightASL.TextNote = "";
            // 
            // Fouling
            // 
            this.Fouling.BackColor = System.Drawing.Color.White;
            this.Fouling.Caption = "caption";
            this.Fouling.Dock = System.Windows.Forms.DockStyle.Top;
            this.Fouling.ForceDecimals = -1;
            this.Fouling.InputValue = null;
            this.Fouling.Location = new System.Drawing.Point(0, 590);
            this.Fouling.Name = "Fouling";
            this.Fouling.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Fouling.ShowCaption = true;
            this.Fouling.ShowPercentage = false;
            this.Fouling.ShowSymbolPane = true;
            this.Fouling.Size = new System.Drawing.Size(430, 61);
            this.Fouling.TabIndex = 10;
            this.Fouling.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.ForceDecimals = -1;
            this.Glycol.InputValue = new Nullable<double>(((double)(0)));
            this.Glycol.Location = new System.Drawing.Point(0, 529);
            this.Glycol.MinimumSize = new System.Drawing.Size(430, 61);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.ShowCaption = true;
            this.Glycol.ShowPercentage = false;
            this.Glycol.ShowSymbolPane = true;
            this.Glycol.Size = new System.Drawing.Size(430, 61);
            this.Glycol.TabIndex = 9;
            this.Glycol.TextNote = "";
            // 
            // WaterFlow
            // 
            this.WaterFlow.BackColor = System.Drawing.Color.White;
            this.WaterFlow.Caption = "caption";
            this.WaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterFlow.ForceDecimals = -1;
            this.WaterFlow.InputValue = new Nullable<double>(((double)(0)));
            this.WaterFlow.Location = new System.Drawing.Point(0, 269);
            this.WaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterFlow.Name = "WaterFlow";
            this.WaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterFlow.ShowCaption = true;
            this.WaterFlow.ShowPercentage = false;
            this.WaterFlow.ShowSymbolPane = true;
            this.WaterFlow.Size = new System.Drawing.Size(430, 61);
            this.WaterFlow.TabIndex = 5;
            this.WaterFlow.TextNote = "";
            // 
            // CalculationMethod
            // 
            this.CalculationMethod.BackColor = System.Drawing.Color.White;
            this.CalculationMethod.Caption = "caption";
            this.CalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.CalculationMethod.Hidden = new bool[0];
            this.CalculationMethod.Items = new string[0];
            this.CalculationMethod.Location = new System.Drawing.Point(0, 208);
            this.CalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.CalculationMethod.Name = "CalculationMethod";
            this.CalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.CalculationMethod.SelectedIndex = -1;
            this.CalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.CalculationMethod.TabIndex = 4;
            this.CalculationMethod.TextNote = "";
            // 
            // WaterOutTemperature
            // 
            this.WaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.WaterOutTemperature.Caption = "caption";
            this.WaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterOutTemperature.ForceDecimals = -1;
            this.WaterOutTemperature.InputValue = new Nullable<double>(((double)(0)));
            this.WaterOutTemperature.Location = new System.Drawing.Point(0, 391);
            this.WaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.Name = "WaterOutTemperature";
            this.WaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterOutTemperature.ShowCaption = true;
            this.WaterOutTemperature.ShowPercentage = false;
            this.WaterOutTemperature.ShowSymbolPane = true;
            this.WaterOutTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.TabIndex = 7;
            this.WaterOutTemperature.TextNote = "";
            // 
            // WaterInTemperature
            // 
            this.WaterInTemperature.BackColor = System.Drawing.Color.White;
            this.WaterInTemperature.Caption = "caption";
            this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterInTemperature.ForceDecimals = -1;
            this.WaterInTemperature.InputValue = new Nullable<double>(((double)(0)));
            this.WaterInTemperature.Location = new System.Drawing.Point(0, 330);
            this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.Name = "WaterInTemperature";
            this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterInTemperature.ShowCaption = true;
            this.WaterInTemperature.ShowPercentage = false;
            this.WaterInTemperature.ShowSymbolPane = true;
            this.WaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.TabIndex = 6;
            this.WaterInTemperature.TextNote = "";
            // 
            // CondensingTemperature
            // 
            this.CondensingTemperature.BackColor = System.Drawing.Color.White;
            this.CondensingTemperature.Caption = "caption";
            this.CondensingTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.CondensingTemperature.ForceDecimals = -1;
            this.CondensingTemperature.InputValue = new Nullable<double>(((double)(0)));
            this.CondensingTemperature.Location = new System.Drawing.Point(0, 147);
            this.CondensingTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.CondensingTemperature.Name = "CondensingTemperature";
            this.CondensingTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.CondensingTemperature.ShowCaption = true;
            this.CondensingTemperature.ShowPercentage = false;
            this.CondensingTemperature.ShowSymbolPane = true;
            this.CondensingTemperature.Size = new System.Drawing.Size(430, 61);
            this.CondensingTemperature.TabIndex = 3;
            this.CondensingTemperature.TextNote = "";
            // 
            // AirTemperatureWB
            // 
            this.AirTemperatureWB.BackColor = System.Drawing.Color.White;
            this.AirTemperatureWB.Caption = "caption";
            this.AirTemperatureWB.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperatureWB.ForceDecimals = -1;
            this.AirTemperatureWB.InputValue = new Nullable<double>(((double)(0)));
            this.AirTemperatureWB.Location = new System.Drawing.Point(0, 86);
            this.AirTemperatureWB.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperatureWB.Name = "AirTemperatureWB";
            this.AirTemperatureWB.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperatureWB.ShowCaption = true;
            this.AirTemperatureWB.ShowPercentage = false;
            this.AirTemperatureWB.ShowSymbolPane = true;
            this.AirTemperatureWB.Size = new System.Drawing.Size(430, 61);
            this.AirTemperatureWB.TabIndex = 2;
            this.AirTemperatureWB.TextNote = "";
            // 
            // AirTemperature
            // 
            this.AirTemperature.BackColor = System.Drawing.Color.White;
            this.AirTemperature.Caption = "caption";
            this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperature.ForceDecimals = -1;
            this.AirTemperature.InputValue = new Nullable<double>(((double)(0)));
            this.AirTemperature.Location = new System.Drawing.Point(0, 25);
            this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperature.Name = "AirTemperature";
            this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperature.ShowCaption = true;
            this.AirTemperature.ShowPercentage = false;
            this.AirTemperature.ShowSymbolPane = true;
            this.AirTemperature.Size = new System.Drawing.Size(430, 61);
            this.AirTemperature.TabIndex = 1;
            this.AirTemperature.TextNote = "";
            // 
            // EnvelopeCheck
            // 
            this.EnvelopeCheck.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.EnvelopeCheck.BackColor = System.Drawing.Color.White;
            this.EnvelopeCheck.Caption = "caption";
            this.EnvelopeCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.EnvelopeCheck.Location = new System.Drawing.Point(0, 452);
            this.EnvelopeCheck.MinimumSize = new System.Drawing.Size(430, 61);
            this.EnvelopeCheck.Name = "EnvelopeCheck";
            this.EnvelopeCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.EnvelopeCheck.Size = new System.Drawing.Size(430, 77);
            this.EnvelopeCheck.TabIndex = 8;
            // 
            // PartloadBox4AHRI
            // 
            this.PartloadBox4AHRI.AutoSize = true;
            this.PartloadBox4AHRI.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PartloadBox4AHRI.BackColor = System.Drawing.Color.White;
            this.PartloadBox4AHRI.Dock = System.Windows.Forms.DockStyle.Top;
            this.PartloadBox4AHRI.Fouling = 0;
            this.PartloadBox4AHRI.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.NoGlycol;
            this.PartloadBox4AHRI.GlycolValue = 0;
            this.PartloadBox4AHRI.HeightASL = 0;
            this.PartloadBox4AHRI.IsFirstRowLocked = false;
            this.PartloadBox4AHRI.Location = new System.Drawing.Point(0, 1069);
            this.PartloadBox4AHRI.MeasureSystem = zentaVio.Generic.MeasureSystems.S;
            this.PartloadBox4AHRI.MinimumSize = new System.Drawing.Size(430, 2);
            this.PartloadBox4AHRI.Name = "PartloadBox4AHRI";
            this.PartloadBox4AHRI.Size = new System.Drawing.Size(430, 148);
            this.PartloadBox4AHRI.TabIndex = 16;
            this.PartloadBox4AHRI.ThermalStep = 0D;
            this.PartloadBox4AHRI.WaterFlow = 0;
            // 
            // BasicAWbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.PartloadBox4AHRI);
            this.Controls.Add(this.PartloadBox);
            this.Controls.Add(this.PartloadToggle);
            this.Controls.Add(this.OutCapacity);
            this.Controls.Add(this.LowAirTemperature);
            this.Controls.Add(this.HeightASL);
            this.Controls.Add(this.Fouling);
            this.Controls.Add(this.Glycol);
            this.Controls.Add(this.EnvelopeCheck);
            this.Controls.Add(this.WaterOutTemperature);
            this.Controls.Add(this.WaterInTemperature);
            this.Controls.Add(this.WaterFlow);
            this.Controls.Add(this.CalculationMethod);
            this.Controls.Add(this.CondensingTemperature);
            this.Controls.Add(this.AirTemperatureWB);
            this.Controls.Add(this.AirTemperature);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicAWbox";
            this.Size = new System.Drawing.Size(430, 1217);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        public BasicInputRow AirTemperature;
        public BasicInputRow CondensingTemperature;
        public BasicInputRow WaterOutTemperature;
        public BasicInputRow WaterFlow;
        public BasicInputRow Glycol;
        public BasicInputRow LowAirTemperature;
        public BasicInputRow OutCapacity;
        public BasicComboRow CalculationMethod;
        public BasicInputRow WaterInTemperature;
        public System.Windows.Forms.Label title;
        public BasicToggleRow PartloadToggle;
        public BasicAWPartloadBox PartloadBox;
        public BasicInputRow Fouling;
        public BasicInputRow HeightASL;
        public BasicInputRow AirTemperatureWB;
        public BasicButton EnvelopeCheck;
        public BasicAWPartloadBox4AHRI PartloadBox4AHRI;
    }
}
