namespace Magellano.Tools
{
    partial class BasicCheckRow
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

        private void InitializeComponent()
        {
            this.tCaption = new System.Windows.Forms.Label();
            this.flow = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.BackColor = System.Drawing.Color.Transparent;
            this.tCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.tCaption.Location = new System.Drawing.Point(7, 4);
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new System.Drawing.Size(54, 17);
            this.tCaption.TabIndex = 0;
            this.tCaption.Text = "caption";
            // 
            // flow
            // 
            this.flow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flow.AutoSize = true;
            this.flow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flow.Location = new System.Drawing.Point(10, 26);
            this.flow.MinimumSize = new System.Drawing.Size(410, 29);
            this.flow.Name = "flow";
            this.flow.Size = new System.Drawing.Size(410, 29);
            this.flow.TabIndex = 1;
            // 
            // BasicCheckRow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.flow);
            this.Controls.Add(this.tCaption);
            this.MinimumSize = new System.Drawing.Size(430, 61);
            this.Name = "BasicCheckRow";
            this.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Size = new System.Drawing.Size(430, 65);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label tCaption;
        private System.Windows.Forms.FlowLayoutPanel flow;
    }
}
