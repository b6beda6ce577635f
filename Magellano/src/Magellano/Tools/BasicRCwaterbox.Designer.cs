namespace Magellano.Tools
{
    partial class BasicRCwaterbox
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
            this.Glycol = new Magellano.Tools.BasicInputRow();
            this.WaterFlow = new Magellano.Tools.BasicInputRow();
            this.DeltaT = new Magellano.Tools.BasicInputRow();
            this.CalculationMethod = new Magellano.Tools.BasicComboRow();
            this.WaterOutTemperature = new Magellano.Tools.BasicInputRow();
            this.WaterInTemperature = new Magellano.Tools.BasicInputRow();
            this.title = new System.Windows.Forms.Label();
            this.GlycolType = new Magellano.Tools.BasicComboRow();
            this.SuspendLayout();
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.InputValue = ((double?)(0D));
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Location = new System.Drawing.Point(0, 391);
            this.Glycol.MinimumSize = new System.Drawing.Size(430, 61);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.ShowCaption = true;
            this.Glycol.ShowPercentage = false;
            this.Glycol.Size = new System.Drawing.Size(430, 61);
            this.Glycol.TabIndex = 7;
            // 
            // WaterFlow
            // 
            this.WaterFlow.BackColor = System.Drawing.Color.White;
            this.WaterFlow.Caption = "caption";
            this.WaterFlow.InputValue = ((double?)(0D));
            this.WaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterFlow.Location = new System.Drawing.Point(0, 208);
            this.WaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterFlow.Name = "WaterFlow";
            this.WaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterFlow.ShowCaption = true;
            this.WaterFlow.ShowPercentage = false;
            this.WaterFlow.Size = new System.Drawing.Size(430, 61);
            this.WaterFlow.TabIndex = 4;
            // 
            // DeltaT
            // 
            this.DeltaT.BackColor = System.Drawing.Color.White;
            this.DeltaT.Caption = "caption";
            this.DeltaT.InputValue = ((double?)(0D));
            this.DeltaT.Dock = System.Windows.Forms.DockStyle.Top;
            this.DeltaT.Location = new System.Drawing.Point(0, 25);
            this.DeltaT.MinimumSize = new System.Drawing.Size(430, 61);
            this.DeltaT.Name = "DeltaT";
            this.DeltaT.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.DeltaT.ShowCaption = true;
            this.DeltaT.ShowPercentage = false;
            this.DeltaT.Size = new System.Drawing.Size(430, 61);
            this.DeltaT.TabIndex = 1;
            // 
            // CalculationMethod
            // 
            this.CalculationMethod.BackColor = System.Drawing.Color.White;
            this.CalculationMethod.Caption = "caption";
            this.CalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.CalculationMethod.Items = new string[0];
            this.CalculationMethod.Location = new System.Drawing.Point(0, 147);
            this.CalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.CalculationMethod.Name = "CalculationMethod";
            this.CalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.CalculationMethod.SelectedIndex = -1;
            this.CalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.CalculationMethod.TabIndex = 3;
            // 
            // WaterOutTemperature
            // 
            this.WaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.WaterOutTemperature.Caption = "caption";
            this.WaterOutTemperature.InputValue = ((double?)(0D));
            this.WaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterOutTemperature.Location = new System.Drawing.Point(0, 269);
            this.WaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.Name = "WaterOutTemperature";
            this.WaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterOutTemperature.ShowCaption = true;
            this.WaterOutTemperature.ShowPercentage = false;
            this.WaterOutTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.TabIndex = 5;
            // 
            // WaterInTemperature
            // 
            this.WaterInTemperature.BackColor = System.Drawing.Color.White;
            this.WaterInTemperature.Caption = "caption";
            this.WaterInTemperature.InputValue = ((double?)(0D));
            this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterInTemperature.Location = new System.Drawing.Point(0, 86);
            this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.Name = "WaterInTemperature";
            this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterInTemperature.ShowCaption = true;
            this.WaterInTemperature.ShowPercentage = false;
            this.WaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.TabIndex = 2;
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
            // GlycolType
            // 
            this.GlycolType.BackColor = System.Drawing.Color.White;
            this.GlycolType.Caption = "caption";
            this.GlycolType.Dock = System.Windows.Forms.DockStyle.Top;
            this.GlycolType.Items = new string[0];
            this.GlycolType.Location = new System.Drawing.Point(0, 330);
            this.GlycolType.MinimumSize = new System.Drawing.Size(430, 61);
            this.GlycolType.Name = "GlycolType";
            this.GlycolType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.GlycolType.SelectedIndex = -1;
            this.GlycolType.Size = new System.Drawing.Size(430, 61);
            this.GlycolType.TabIndex = 6;
            // 
            // BasicRCwaterbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.Glycol);
            this.Controls.Add(this.GlycolType);
            this.Controls.Add(this.WaterOutTemperature);
            this.Controls.Add(this.WaterFlow);
            this.Controls.Add(this.CalculationMethod);
            this.Controls.Add(this.WaterInTemperature);
            this.Controls.Add(this.DeltaT);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicRCwaterbox";
            this.Size = new System.Drawing.Size(430, 452);
            this.ResumeLayout(false);

        }

        #endregion

        public BasicInputRow WaterOutTemperature;
        public BasicInputRow WaterFlow;
        public BasicInputRow Glycol;
        public BasicComboRow CalculationMethod;
        public BasicInputRow DeltaT;
        public BasicInputRow WaterInTemperature;
        public System.Windows.Forms.Label title;
        public BasicComboRow GlycolType;
    }
}
