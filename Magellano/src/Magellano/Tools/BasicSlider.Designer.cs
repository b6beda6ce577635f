namespace Magellano.Tools
{
    partial class BasicSlider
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
            this.components = new System.ComponentModel.Container();
            Magellano.Tools.ColorPack colorPack1 = new Magellano.Tools.ColorPack();
            Magellano.Tools.ColorPack colorPack2 = new Magellano.Tools.ColorPack();
            Magellano.Tools.ColorPack colorPack3 = new Magellano.Tools.ColorPack();
            Magellano.Tools.ColorLinearGradient colorLinearGradient1 = new Magellano.Tools.ColorLinearGradient();
            this.tCaption = new MetroFramework.Controls.MetroLabel();
            this.pSlider = new System.Windows.Forms.Panel();
            this.tpanel = new System.Windows.Forms.Panel();
            this.tValue = new System.Windows.Forms.TextBox();
            this.ctb = new Magellano.Tools.CustomTrackBar();
            this.pSystem = new System.Windows.Forms.Panel();
            this.tSystem = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.note = new System.Windows.Forms.Label();
            this.pSlider.SuspendLayout();
            this.tpanel.SuspendLayout();
            this.pSystem.SuspendLayout();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.tCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.tCaption.Location = new System.Drawing.Point(7, 4);
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new System.Drawing.Size(54, 19);
            this.tCaption.TabIndex = 0;
            this.tCaption.Text = "caption";
            this.tCaption.UseCustomForeColor = true;
            // 
            // pSlider
            // 
            this.pSlider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pSlider.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pSlider.Controls.Add(this.tpanel);
            this.pSlider.Controls.Add(this.ctb);
            this.pSlider.Location = new System.Drawing.Point(61, 26);
            this.pSlider.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.pSlider.Name = "pSlider";
            this.pSlider.Padding = new System.Windows.Forms.Padding(7);
            this.pSlider.Size = new System.Drawing.Size(359, 29);
            this.pSlider.TabIndex = 6;
            // 
            // tpanel
            // 
            this.tpanel.BackColor = System.Drawing.Color.Ivory;
            this.tpanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tpanel.Controls.Add(this.tValue);
            this.tpanel.Location = new System.Drawing.Point(7, 3);
            this.tpanel.Name = "tpanel";
            this.tpanel.Padding = new System.Windows.Forms.Padding(3);
            this.tpanel.Size = new System.Drawing.Size(36, 21);
            this.tpanel.TabIndex = 9;
            // 
            // tValue
            // 
            this.tValue.BackColor = System.Drawing.Color.Ivory;
            this.tValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tValue.CausesValidation = false;
            this.tValue.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tValue.Location = new System.Drawing.Point(3, 3);
            this.tValue.Margin = new System.Windows.Forms.Padding(0);
            this.tValue.MaxLength = 3;
            this.tValue.Name = "tValue";
            this.tValue.Size = new System.Drawing.Size(28, 13);
            this.tValue.TabIndex = 5;
            this.tValue.Text = "000";
            this.tValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ctb
            // 
            this.ctb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            colorPack1.Border = System.Drawing.Color.LightGray;
            colorPack1.Face = System.Drawing.Color.LightGray;
            colorPack1.Highlight = System.Drawing.Color.LightGray;
            this.ctb.ColorDown = colorPack1;
            colorPack2.Border = System.Drawing.Color.DimGray;
            colorPack2.Face = System.Drawing.Color.DimGray;
            colorPack2.Highlight = System.Drawing.Color.DimGray;
            this.ctb.ColorHover = colorPack2;
            colorPack3.Border = System.Drawing.Color.DodgerBlue;
            colorPack3.Face = System.Drawing.Color.DodgerBlue;
            colorPack3.Highlight = System.Drawing.Color.DodgerBlue;
            this.ctb.ColorUp = colorPack3;
            this.ctb.FloatValue = false;
            this.ctb.Label = null;
            this.ctb.Location = new System.Drawing.Point(46, 2);
            this.ctb.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ctb.MaxValue = 100;
            this.ctb.Name = "ctb";
            this.ctb.ShowFocus = false;
            this.ctb.Size = new System.Drawing.Size(310, 23);
            colorLinearGradient1.ColorA = System.Drawing.Color.DodgerBlue;
            colorLinearGradient1.ColorB = System.Drawing.Color.DodgerBlue;
            this.ctb.SliderColorLow = colorLinearGradient1;
            this.ctb.SliderShape = Magellano.Tools.CustomTrackBar.eShape.Rectangle;
            this.ctb.SliderSize = new System.Drawing.Size(9, 15);
            this.ctb.SliderWidthHigh = 2F;
            this.ctb.SliderWidthLow = 2F;
            this.ctb.TabIndex = 6;
            this.ctb.TickThickness = 1F;
            this.ctb.UpDownShow = false;
            this.ctb.Value = 51;
            this.ctb.ValueAdjusted = 51F;
            this.ctb.ValueDivisor = Magellano.Tools.CustomTrackBar.eValueDivisor.e1;
            this.ctb.ValueStrFormat = null;
            // 
            // pSystem
            // 
            this.pSystem.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pSystem.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pSystem.Controls.Add(this.tSystem);
            this.pSystem.Location = new System.Drawing.Point(10, 26);
            this.pSystem.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.pSystem.Name = "pSystem";
            this.pSystem.Padding = new System.Windows.Forms.Padding(7);
            this.pSystem.Size = new System.Drawing.Size(52, 29);
            this.pSystem.TabIndex = 7;
            // 
            // tSystem
            // 
            this.tSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tSystem.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tSystem.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tSystem.CausesValidation = false;
            this.tSystem.Cursor = System.Windows.Forms.Cursors.Default;
            this.tSystem.Enabled = false;
            this.tSystem.Location = new System.Drawing.Point(7, 7);
            this.tSystem.Margin = new System.Windows.Forms.Padding(0);
            this.tSystem.Name = "tSystem";
            this.tSystem.ReadOnly = true;
            this.tSystem.Size = new System.Drawing.Size(36, 13);
            this.tSystem.TabIndex = 5;
            this.tSystem.Text = "°C";
            this.tSystem.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // note
            // 
            this.note.AutoSize = true;
            this.note.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.note.Location = new System.Drawing.Point(10, 62);
            this.note.Name = "note";
            this.note.Size = new System.Drawing.Size(35, 13);
            this.note.TabIndex = 8;
            this.note.Text = "label1";
            // 
            // BasicSlider
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.note);
            this.Controls.Add(this.pSlider);
            this.Controls.Add(this.pSystem);
            this.Controls.Add(this.tCaption);
            this.MinimumSize = new System.Drawing.Size(430, 82);
            this.Name = "BasicSlider";
            this.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Size = new System.Drawing.Size(430, 82);
            this.pSlider.ResumeLayout(false);
            this.tpanel.ResumeLayout(false);
            this.tpanel.PerformLayout();
            this.pSystem.ResumeLayout(false);
            this.pSystem.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private MetroFramework.Controls.MetroLabel tCaption;
        private System.Windows.Forms.Panel pSlider;
        private System.Windows.Forms.Panel pSystem;
        private System.Windows.Forms.TextBox tSystem;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox tValue;
        private CustomTrackBar ctb;
        private System.Windows.Forms.Label note;
        private System.Windows.Forms.Panel tpanel;
    }
}
