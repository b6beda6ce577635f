namespace Magellano.Tools
{
    partial class BasicRCairbox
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
            this.RelativeHumidity = new Magellano.Tools.BasicInputRow();
            this.AirFlow = new Magellano.Tools.BasicInputRow();
            this.AirTemperature = new Magellano.Tools.BasicInputRow();
            this.EffectivePressure = new Magellano.Tools.BasicInputRow();
            this.title = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // RelativeHumidity
            // 
            this.RelativeHumidity.BackColor = System.Drawing.Color.White;
            this.RelativeHumidity.Caption = "caption";
            this.RelativeHumidity.InputValue = 0D;
            this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
            this.RelativeHumidity.Location = new System.Drawing.Point(0, 86);
            this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.Name = "RelativeHumidity";
            this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RelativeHumidity.ShowCaption = true;
            this.RelativeHumidity.ShowPercentage = false;
            this.RelativeHumidity.Size = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.TabIndex = 2;
            // 
            // AirFlow
            // 
            this.AirFlow.BackColor = System.Drawing.Color.White;
            this.AirFlow.Caption = "caption";
            this.AirFlow.InputValue = 0D;
            this.AirFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirFlow.Location = new System.Drawing.Point(0, 147);
            this.AirFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirFlow.Name = "AirFlow";
            this.AirFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirFlow.ShowCaption = true;
            this.AirFlow.ShowPercentage = false;
            this.AirFlow.Size = new System.Drawing.Size(430, 61);
            this.AirFlow.TabIndex = 3;
            // 
            // AirTemperature
            // 
            this.AirTemperature.BackColor = System.Drawing.Color.White;
            this.AirTemperature.Caption = "caption";
            this.AirTemperature.InputValue = 0D;
            this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperature.Location = new System.Drawing.Point(0, 25);
            this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperature.Name = "AirTemperature";
            this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperature.ShowCaption = true;
            this.AirTemperature.ShowPercentage = false;
            this.AirTemperature.Size = new System.Drawing.Size(430, 61);
            this.AirTemperature.TabIndex = 1;
            // 
            // EffectivePressure
            // 
            this.EffectivePressure.BackColor = System.Drawing.Color.White;
            this.EffectivePressure.Caption = "caption";
            this.EffectivePressure.InputValue = 0D;
            this.EffectivePressure.Dock = System.Windows.Forms.DockStyle.Top;
            this.EffectivePressure.Location = new System.Drawing.Point(0, 208);
            this.EffectivePressure.MinimumSize = new System.Drawing.Size(430, 61);
            this.EffectivePressure.Name = "EffectivePressure";
            this.EffectivePressure.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.EffectivePressure.ShowCaption = true;
            this.EffectivePressure.ShowPercentage = false;
            this.EffectivePressure.Size = new System.Drawing.Size(430, 61);
            this.EffectivePressure.TabIndex = 4;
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
            // BasicRCairbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.EffectivePressure);
            this.Controls.Add(this.AirFlow);
            this.Controls.Add(this.RelativeHumidity);
            this.Controls.Add(this.AirTemperature);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 2);
            this.Name = "BasicRCairbox";
            this.Size = new System.Drawing.Size(430, 269);
            this.ResumeLayout(false);

        }

        #endregion

        public BasicInputRow AirTemperature;
        public BasicInputRow RelativeHumidity;
        public BasicInputRow AirFlow;
        public BasicInputRow EffectivePressure;
        public System.Windows.Forms.Label title;
    }
}
