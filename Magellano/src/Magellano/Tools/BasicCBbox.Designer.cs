namespace Magellano.Tools
{
    partial class BasicCBbox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WaterThermalStep = new BasicInputRow();
            this.WaterMassFlow = new BasicInputRow();
            this.RoomHumidity = new BasicInputRow();
            this.FreshFlow = new BasicInputRow();
            this.WaterInTemperature = new BasicInputRow();
            this.RoomTemperature = new BasicInputRow();
            this.FreshTemperature = new BasicInputRow();
            this.title = new System.Windows.Forms.Label();
            this.WaterCalculationMethod = new BasicComboRow();
            this.RoomConditions = new System.Windows.Forms.Label();
            this.FreshConditions = new System.Windows.Forms.Label();
            this.WaterConditions = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // WaterThermalStep
            // 
            this.WaterThermalStep.BackColor = System.Drawing.Color.White;
            this.WaterThermalStep.Caption = "caption";
            this.WaterThermalStep.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterThermalStep.InputValue = 0D;
            this.WaterThermalStep.Location = new System.Drawing.Point(0, 493);
            this.WaterThermalStep.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterThermalStep.Name = "WaterThermalStep";
            this.WaterThermalStep.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterThermalStep.ShowCaption = true;
            this.WaterThermalStep.ShowPercentage = false;
            this.WaterThermalStep.ShowSymbolPane = true;
            this.WaterThermalStep.Size = new System.Drawing.Size(430, 61);
            this.WaterThermalStep.TabIndex = 10;
            this.WaterThermalStep.TextNote = "";
            // 
            // WaterMassFlow
            // 
            this.WaterMassFlow.BackColor = System.Drawing.Color.White;
            this.WaterMassFlow.Caption = "caption";
            this.WaterMassFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterMassFlow.InputValue = 0D;
            this.WaterMassFlow.Location = new System.Drawing.Point(0, 554);
            this.WaterMassFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterMassFlow.Name = "WaterMassFlow";
            this.WaterMassFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterMassFlow.ShowCaption = true;
            this.WaterMassFlow.ShowPercentage = false;
            this.WaterMassFlow.ShowSymbolPane = true;
            this.WaterMassFlow.Size = new System.Drawing.Size(430, 61);
            this.WaterMassFlow.TabIndex = 11;
            this.WaterMassFlow.TextNote = "";
            // 
            // RoomHumidity
            // 
            this.RoomHumidity.BackColor = System.Drawing.Color.White;
            this.RoomHumidity.Caption = "caption";
            this.RoomHumidity.Dock = System.Windows.Forms.DockStyle.Top;
            this.RoomHumidity.InputValue = 0D;
            this.RoomHumidity.Location = new System.Drawing.Point(0, 120);
            this.RoomHumidity.MinimumSize = new System.Drawing.Size(430, 61);
            this.RoomHumidity.Name = "RoomHumidity";
            this.RoomHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RoomHumidity.ShowCaption = true;
            this.RoomHumidity.ShowPercentage = false;
            this.RoomHumidity.ShowSymbolPane = true;
            this.RoomHumidity.Size = new System.Drawing.Size(430, 61);
            this.RoomHumidity.TabIndex = 3;
            this.RoomHumidity.TextNote = "";
            // 
            // FreshFlow
            // 
            this.FreshFlow.BackColor = System.Drawing.Color.White;
            this.FreshFlow.Caption = "caption";
            this.FreshFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.FreshFlow.InputValue = 0D;
            this.FreshFlow.Location = new System.Drawing.Point(0, 215);
            this.FreshFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.FreshFlow.Name = "FreshFlow";
            this.FreshFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.FreshFlow.ShowCaption = true;
            this.FreshFlow.ShowPercentage = false;
            this.FreshFlow.ShowSymbolPane = true;
            this.FreshFlow.Size = new System.Drawing.Size(430, 61);
            this.FreshFlow.TabIndex = 5;
            this.FreshFlow.TextNote = "";
            // 
            // WaterInTemperature
            // 
            this.WaterInTemperature.BackColor = System.Drawing.Color.White;
            this.WaterInTemperature.Caption = "caption";
            this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterInTemperature.InputValue = 0D;
            this.WaterInTemperature.Location = new System.Drawing.Point(0, 371);
            this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.Name = "WaterInTemperature";
            this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterInTemperature.ShowCaption = true;
            this.WaterInTemperature.ShowPercentage = false;
            this.WaterInTemperature.ShowSymbolPane = true;
            this.WaterInTemperature.Size = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.TabIndex = 8;
            this.WaterInTemperature.TextNote = "";
            // 
            // RoomTemperature
            // 
            this.RoomTemperature.BackColor = System.Drawing.Color.White;
            this.RoomTemperature.Caption = "caption";
            this.RoomTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.RoomTemperature.InputValue = 0D;
            this.RoomTemperature.Location = new System.Drawing.Point(0, 59);
            this.RoomTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.RoomTemperature.Name = "RoomTemperature";
            this.RoomTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RoomTemperature.ShowCaption = true;
            this.RoomTemperature.ShowPercentage = false;
            this.RoomTemperature.ShowSymbolPane = true;
            this.RoomTemperature.Size = new System.Drawing.Size(430, 61);
            this.RoomTemperature.TabIndex = 2;
            this.RoomTemperature.TextNote = "";
            // 
            // FreshTemperature
            // 
            this.FreshTemperature.BackColor = System.Drawing.Color.White;
            this.FreshTemperature.Caption = "caption";
            this.FreshTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.FreshTemperature.InputValue = 0D;
            this.FreshTemperature.Location = new System.Drawing.Point(0, 276);
            this.FreshTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.FreshTemperature.Name = "FreshTemperature";
            this.FreshTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.FreshTemperature.ShowCaption = true;
            this.FreshTemperature.ShowPercentage = false;
            this.FreshTemperature.ShowSymbolPane = true;
            this.FreshTemperature.Size = new System.Drawing.Size(430, 61);
            this.FreshTemperature.TabIndex = 6;
            this.FreshTemperature.TextNote = "";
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
            this.WaterCalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterCalculationMethod.Items = new string[0];
            this.WaterCalculationMethod.Location = new System.Drawing.Point(0, 432);
            this.WaterCalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterCalculationMethod.Name = "WaterCalculationMethod";
            this.WaterCalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterCalculationMethod.SelectedIndex = -1;
            this.WaterCalculationMethod.Size = new System.Drawing.Size(430, 61);
            this.WaterCalculationMethod.TabIndex = 9;
            this.WaterCalculationMethod.TextNote = "";
            // 
            // RoomConditions
            // 
            this.RoomConditions.Dock = System.Windows.Forms.DockStyle.Top;
            this.RoomConditions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RoomConditions.Location = new System.Drawing.Point(0, 25);
            this.RoomConditions.Name = "RoomConditions";
            this.RoomConditions.Size = new System.Drawing.Size(430, 34);
            this.RoomConditions.TabIndex = 1;
            this.RoomConditions.Text = "label1";
            this.RoomConditions.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // FreshConditions
            // 
            this.FreshConditions.Dock = System.Windows.Forms.DockStyle.Top;
            this.FreshConditions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FreshConditions.Location = new System.Drawing.Point(0, 181);
            this.FreshConditions.Name = "FreshConditions";
            this.FreshConditions.Size = new System.Drawing.Size(430, 34);
            this.FreshConditions.TabIndex = 4;
            this.FreshConditions.Text = "label1";
            this.FreshConditions.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // WaterConditions
            // 
            this.WaterConditions.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterConditions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WaterConditions.Location = new System.Drawing.Point(0, 337);
            this.WaterConditions.Name = "WaterConditions";
            this.WaterConditions.Size = new System.Drawing.Size(430, 34);
            this.WaterConditions.TabIndex = 7;
            this.WaterConditions.Text = "label1";
            this.WaterConditions.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // BasicCBbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.WaterMassFlow);
            this.Controls.Add(this.WaterThermalStep);
            this.Controls.Add(this.WaterCalculationMethod);
            this.Controls.Add(this.WaterInTemperature);
            this.Controls.Add(this.WaterConditions);
            this.Controls.Add(this.FreshTemperature);
            this.Controls.Add(this.FreshFlow);
            this.Controls.Add(this.FreshConditions);
            this.Controls.Add(this.RoomHumidity);
            this.Controls.Add(this.RoomTemperature);
            this.Controls.Add(this.RoomConditions);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicCBbox";
            this.Size = new System.Drawing.Size(430, 615);
            this.ResumeLayout(false);
        }

        public BasicInputRow RoomTemperature;
        public BasicInputRow FreshFlow;
        public BasicInputRow WaterInTemperature;
        public BasicInputRow WaterMassFlow;
        public BasicInputRow WaterThermalStep;
        public BasicInputRow RoomHumidity;
        public BasicInputRow FreshTemperature;
        public System.Windows.Forms.Label title;
        public BasicComboRow WaterCalculationMethod;
        public System.Windows.Forms.Label RoomConditions;
        public System.Windows.Forms.Label FreshConditions;
        public System.Windows.Forms.Label WaterConditions;
    }
}
