namespace Magellano.Tools
{
    partial class BasicFCbox
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public BasicInputRow AirTemperature;
        public BasicInputRow WetAirTemperature;
        public BasicInputRow WaterOutTemperature;
        public BasicInputRow WaterFlow;
        public BasicInputRow Glycol;
        public BasicInputRow OutTotalCapacity;
        public BasicInputRow RelativeHumidity;
        public BasicInputRow WaterInTemperature;
        public System.Windows.Forms.Label title;
        public BasicComboRow WaterCalculationMethod;
        public BasicComboRow AirCalculationMethod;
        public BasicInputRow OutSensibleCapacity;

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
            this.OutTotalCapacity = new Magellano.Tools.BasicInputRow();
            this.Glycol = new Magellano.Tools.BasicInputRow();
            this.WaterFlow = new Magellano.Tools.BasicInputRow();
            this.RelativeHumidity = new Magellano.Tools.BasicInputRow();
            this.WetAirTemperature = new Magellano.Tools.BasicInputRow();
            this.WaterOutTemperature = new Magellano.Tools.BasicInputRow();
            this.AirTemperature = new Magellano.Tools.BasicInputRow();
            this.WaterInTemperature = new Magellano.Tools.BasicInputRow();
            this.title = new System.Windows.Forms.Label();
            this.WaterCalculationMethod = new Magellano.Tools.BasicComboRow();
            this.AirCalculationMethod = new Magellano.Tools.BasicComboRow();
            this.OutSensibleCapacity = new Magellano.Tools.BasicInputRow();
            this.SuspendLayout();
            // 
            // OutTotalCapacity
            // 
            this.OutTotalCapacity.BackColor = System.Drawing.Color.White;
            this.OutTotalCapacity.Caption = "caption";
            this.OutTotalCapacity.InputValue = new System.Nullable<double>(0D);
            this.OutTotalCapacity.Location = new System.Drawing.Point(0, 574);
            this.OutTotalCapacity.MinimumSize = new System.Drawing.Size(430, 61);
            this.OutTotalCapacity.Name = "OutTotalCapacity";
            this.OutTotalCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OutTotalCapacity.ShowCaption = true;
            this.OutTotalCapacity.ShowPercentage = true;
            this.OutTotalCapacity.Dock = System.Windows.Forms.DockStyle.Top;
            this.OutTotalCapacity.Size = new System.Drawing.Size(430, 61);
            this.OutTotalCapacity.TabIndex = 9;
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.InputValue = new System.Nullable<double>(0D);
            this.Glycol.Location = new System.Drawing.Point(0, 513);
            this.Glycol.MinimumSize = new System.Drawing.Size(430, 61);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.ShowCaption = true;
            this.Glycol.ShowPercentage = false;
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Size = new System.Drawing.Size(430, 61);
            this.Glycol.TabIndex = 8;
            // 
            // WaterFlow
            // 
            this.WaterFlow.BackColor = System.Drawing.Color.White;
            this.WaterFlow.Caption = "caption";
            this.WaterFlow.InputValue = new System.Nullable<double>(0D);
            this.WaterFlow.Location = new System.Drawing.Point(0, 452);
            this.WaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterFlow.Name = "WaterFlow";
            this.WaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterFlow.ShowCaption = true;
            this.WaterFlow.ShowPercentage = false;
            this.WaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterFlow.Size = new System.Drawing.Size(430, 61);
            this.WaterFlow.TabIndex = 7;
            // 
            // RelativeHumidity
            // 
            this.RelativeHumidity.BackColor = System.Drawing.Color.White;
            this.RelativeHumidity.Caption = "caption";
            this.RelativeHumidity.InputValue = new System.Nullable<double>(0D);
            this.RelativeHumidity.Location = new System.Drawing.Point(0, 147);
            this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.Name = "RelativeHumidity";
            this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RelativeHumidity.ShowCaption = true;
            this.RelativeHumidity.ShowPercentage = false;
            this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
            this.RelativeHumidity.Size = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.TabIndex = 2;
            // 
            // WetAirTemperature
            // 
            this.WetAirTemperature.BackColor = System.Drawing.Color.White;
            this.WetAirTemperature.Caption = "caption";
            this.WetAirTemperature.InputValue = new System.Nullable<double>(0D);
            this.WetAirTemperature.Location = new System.Drawing.Point(0, 208);
            this.WetAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WetAirTemperature.Name = "WetAirTemperature";
            this.WetAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WetAirTemperature.ShowCaption = true;
            this.WetAirTemperature.ShowPercentage = false;
            this.WetAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WetAirTemperature.Size = new System.Drawing.Size(430, 61);
            this.WetAirTemperature.TabIndex = 3;
            // 
            // WaterOutTemperature
            // 
            this.WaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.WaterOutTemperature.Caption = "caption";
            this.WaterOutTemperature.InputValue = new System.Nullable<double>(0D);
            this.WaterOutTemperature.Location = new System.Drawing.Point(0, 391);
            this.WaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.Name = "WaterOutTemperature";
            this.WaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterOutTemperature.ShowCaption = true;
            this.WaterOutTemperature.ShowPercentage = false;
            this.WaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterOutTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.TabIndex = 6;
            // 
            // AirTemperature
            // 
            this.AirTemperature.BackColor = System.Drawing.Color.White;
            this.AirTemperature.Caption = "caption";
            this.AirTemperature.InputValue = new System.Nullable<double>(0D);
            this.AirTemperature.Location = new System.Drawing.Point(0, 25);
            this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperature.Name = "AirTemperature";
            this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperature.ShowCaption = true;
            this.AirTemperature.ShowPercentage = false;
            this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperature.Size = new System.Drawing.Size(430, 61);
            this.AirTemperature.TabIndex = 0;
            // 
            // WaterInTemperature
            // 
            this.WaterInTemperature.BackColor = System.Drawing.Color.White;
            this.WaterInTemperature.Caption = "caption";
            this.WaterInTemperature.InputValue = new System.Nullable<double>(0D);
            this.WaterInTemperature.Location = new System.Drawing.Point(0, 269);
            this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.Name = "WaterInTemperature";
            this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterInTemperature.ShowCaption = true;
            this.WaterInTemperature.ShowPercentage = false;
            this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.TabIndex = 4;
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
            // WaterCalculationMethod
            // 
            this.WaterCalculationMethod.BackColor = System.Drawing.Color.White;
            this.WaterCalculationMethod.Caption = "caption";
            this.WaterCalculationMethod.Items = new string[0];
            this.WaterCalculationMethod.Location = new System.Drawing.Point(0, 330);
            this.WaterCalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterCalculationMethod.Name = "WaterCalculationMethod";
            this.WaterCalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterCalculationMethod.SelectedIndex = -1;
            this.WaterCalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterCalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.WaterCalculationMethod.TabIndex = 5;
            // 
            // AirCalculationMethod
            // 
            this.AirCalculationMethod.BackColor = System.Drawing.Color.White;
            this.AirCalculationMethod.Caption = "caption";
            this.AirCalculationMethod.Items = new string[0];
            this.AirCalculationMethod.Location = new System.Drawing.Point(0, 86);
            this.AirCalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirCalculationMethod.Name = "AirCalculationMethod";
            this.AirCalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirCalculationMethod.SelectedIndex = -1;
            this.AirCalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirCalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.AirCalculationMethod.TabIndex = 1;
            // 
            // OutSensibleCapacity
            // 
            this.OutSensibleCapacity.BackColor = System.Drawing.Color.White;
            this.OutSensibleCapacity.Caption = "caption";
            this.OutSensibleCapacity.InputValue = new System.Nullable<double>(0D);
            this.OutSensibleCapacity.Location = new System.Drawing.Point(0, 635);
            this.OutSensibleCapacity.MinimumSize = new System.Drawing.Size(430, 61);
            this.OutSensibleCapacity.Name = "OutSensibleCapacity";
            this.OutSensibleCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.OutSensibleCapacity.ShowCaption = true;
            this.OutSensibleCapacity.ShowPercentage = true;
            this.OutSensibleCapacity.Dock = System.Windows.Forms.DockStyle.Top;
            this.OutSensibleCapacity.Size = new System.Drawing.Size(430, 61);
            this.OutSensibleCapacity.TabIndex = 10;
            // 
            // BasicFCbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.OutSensibleCapacity);
            this.Controls.Add(this.OutTotalCapacity);
            this.Controls.Add(this.Glycol);
            this.Controls.Add(this.WaterFlow);
            this.Controls.Add(this.WaterOutTemperature);
            this.Controls.Add(this.WaterCalculationMethod);
            this.Controls.Add(this.WaterInTemperature);
            this.Controls.Add(this.WetAirTemperature);
            this.Controls.Add(this.RelativeHumidity);
            this.Controls.Add(this.AirCalculationMethod);
            this.Controls.Add(this.AirTemperature);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicFCbox";
            this.Size = new System.Drawing.Size(430, 696);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
