namespace Magellano.Tools {
    partial class CapacityCyclerMode {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.title = new System.Windows.Forms.Label();
            this.row1_cycle = new System.Windows.Forms.Panel();
            this.row1_note = new System.Windows.Forms.Label();
            this.row1_caption = new System.Windows.Forms.Label();
            this.row2_cycle = new System.Windows.Forms.Panel();
            this.row2_note = new System.Windows.Forms.Label();
            this.row2_caption = new System.Windows.Forms.Label();
            this.row2_minGlycol = new BasicInputRow();
            this.row2_secondValue = new BasicInputRow();
            this.row2_fixedvalues = new BasicMultiInputRow();
            this.row2_step = new BasicInputRow();
            this.row2_to = new BasicInputRow();
            this.row2_from = new BasicInputRow();
            this.row2_full = new BasicInputRow();
            this.row1_minGlycol = new BasicInputRow();
            this.row1_secondValue = new BasicInputRow();
            this.row1_fixedvalues = new BasicMultiInputRow();
            this.row1_step = new BasicInputRow();
            this.row1_to = new BasicInputRow();
            this.row1_from = new BasicInputRow();
            this.row1_full = new BasicInputRow();
            this.row1_cycle.SuspendLayout();
            this.row2_cycle.SuspendLayout();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.Dock = System.Windows.Forms.DockStyle.Top;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(0, 0);
            this.title.Name = "title";
            this.title.Padding = new System.Windows.Forms.Padding(0, 25, 0, 0);
            this.title.Size = new System.Drawing.Size(430, 50);
            this.title.TabIndex = 0;
            this.title.Text = "title";
            this.title.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // row1_cycle
            // 
            this.row1_cycle.AutoSize = true;
            this.row1_cycle.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.row1_cycle.Controls.Add(this.row1_note);
            this.row1_cycle.Controls.Add(this.row1_step);
            this.row1_cycle.Controls.Add(this.row1_to);
            this.row1_cycle.Controls.Add(this.row1_from);
            this.row1_cycle.Controls.Add(this.row1_caption);
            this.row1_cycle.Dock = System.Windows.Forms.DockStyle.Top;
            this.row1_cycle.Location = new System.Drawing.Point(0, 111);
            this.row1_cycle.Name = "row1_cycle";
            this.row1_cycle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 9);
            this.row1_cycle.Size = new System.Drawing.Size(430, 89);
            this.row1_cycle.TabIndex = 2;
            // 
            // row1_note
            // 
            this.row1_note.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.row1_note.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.row1_note.Location = new System.Drawing.Point(10, 66);
            this.row1_note.Name = "row1_note";
            this.row1_note.Size = new System.Drawing.Size(840, 14);
            this.row1_note.TabIndex = 15;
            this.row1_note.Text = "label1p";
            // 
            // row1_caption
            // 
            this.row1_caption.AutoSize = true;
            this.row1_caption.BackColor = System.Drawing.Color.Transparent;
            this.row1_caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.row1_caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.row1_caption.Location = new System.Drawing.Point(7, 9);
            this.row1_caption.Name = "row1_caption";
            this.row1_caption.Size = new System.Drawing.Size(54, 17);
            this.row1_caption.TabIndex = 11;
            this.row1_caption.Text = "caption";
            // 
            // row2_cycle
            // 
            this.row2_cycle.AutoSize = true;
            this.row2_cycle.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.row2_cycle.Controls.Add(this.row2_note);
            this.row2_cycle.Controls.Add(this.row2_step);
            this.row2_cycle.Controls.Add(this.row2_to);
            this.row2_cycle.Controls.Add(this.row2_from);
            this.row2_cycle.Controls.Add(this.row2_caption);
            this.row2_cycle.Dock = System.Windows.Forms.DockStyle.Top;
            this.row2_cycle.Location = new System.Drawing.Point(0, 444);
            this.row2_cycle.Name = "row2_cycle";
            this.row2_cycle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 9);
            this.row2_cycle.Size = new System.Drawing.Size(430, 89);
            this.row2_cycle.TabIndex = 7;
            // 
            // row2_note
            // 
            this.row2_note.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.row2_note.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.row2_note.Location = new System.Drawing.Point(10, 66);
            this.row2_note.Name = "row2_note";
            this.row2_note.Size = new System.Drawing.Size(840, 14);
            this.row2_note.TabIndex = 15;
            this.row2_note.Text = "label1p";
            // 
            // row2_caption
            // 
            this.row2_caption.AutoSize = true;
            this.row2_caption.BackColor = System.Drawing.Color.Transparent;
            this.row2_caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.row2_caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.row2_caption.Location = new System.Drawing.Point(7, 9);
            this.row2_caption.Name = "row2_caption";
            this.row2_caption.Size = new System.Drawing.Size(54, 17);
            this.row2_caption.TabIndex = 11;
            this.row2_caption.Text = "caption";
            // 
            // row2_minGlycol
            // 
            this.row2_minGlycol.BackColor = System.Drawing.Color.White;
            this.row2_minGlycol.Caption = "caption";
            this.row2_minGlycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.row2_minGlycol.ForceDecimals = -1;
            this.row2_minGlycol.InputValue = null;
            this.row2_minGlycol.Location = new System.Drawing.Point(0, 655);
            this.row2_minGlycol.Name = "row2_minGlycol";
            this.row2_minGlycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_minGlycol.ShowCaption = true;
            this.row2_minGlycol.ShowPercentage = false;
            this.row2_minGlycol.ShowSymbolPane = true;
            this.row2_minGlycol.Size = new System.Drawing.Size(430, 61);
            this.row2_minGlycol.TabIndex = 10;
            this.row2_minGlycol.TextNote = "";
            // 
            // row2_secondValue
            // 
            this.row2_secondValue.BackColor = System.Drawing.Color.White;
            this.row2_secondValue.Caption = "caption";
            this.row2_secondValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.row2_secondValue.ForceDecimals = -1;
            this.row2_secondValue.InputValue = null;
            this.row2_secondValue.Location = new System.Drawing.Point(0, 594);
            this.row2_secondValue.Name = "row2_secondValue";
            this.row2_secondValue.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_secondValue.ShowCaption = true;
            this.row2_secondValue.ShowPercentage = false;
            this.row2_secondValue.ShowSymbolPane = true;
            this.row2_secondValue.Size = new System.Drawing.Size(430, 61);
            this.row2_secondValue.TabIndex = 9;
            this.row2_secondValue.TextNote = "";
            // 
            // row2_fixedvalues
            // 
            this.row2_fixedvalues.BackColor = System.Drawing.Color.White;
            this.row2_fixedvalues.Caption = "caption";
            this.row2_fixedvalues.Dock = System.Windows.Forms.DockStyle.Top;
            this.row2_fixedvalues.Location = new System.Drawing.Point(0, 533);
            this.row2_fixedvalues.Name = "row2_fixedvalues";
            this.row2_fixedvalues.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_fixedvalues.ShowCaption = true;
            this.row2_fixedvalues.Size = new System.Drawing.Size(430, 61);
            this.row2_fixedvalues.TabIndex = 8;
            // 
            // row2_step
            // 
            this.row2_step.BackColor = System.Drawing.Color.White;
            this.row2_step.Caption = "caption";
            this.row2_step.ForceDecimals = -1;
            this.row2_step.InputValue = null;
            this.row2_step.Location = new System.Drawing.Point(333, 29);
            this.row2_step.MinimumSize = new System.Drawing.Size(0, 40);
            this.row2_step.Name = "row2_step";
            this.row2_step.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_step.ShowCaption = false;
            this.row2_step.ShowPercentage = false;
            this.row2_step.ShowSymbolPane = false;
            this.row2_step.Size = new System.Drawing.Size(87, 40);
            this.row2_step.TabIndex = 14;
            this.row2_step.TextNote = "";
            // 
            // row2_to
            // 
            this.row2_to.BackColor = System.Drawing.Color.White;
            this.row2_to.Caption = "caption";
            this.row2_to.ForceDecimals = -1;
            this.row2_to.InputValue = null;
            this.row2_to.Location = new System.Drawing.Point(216, 29);
            this.row2_to.MinimumSize = new System.Drawing.Size(0, 40);
            this.row2_to.Name = "row2_to";
            this.row2_to.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_to.ShowCaption = false;
            this.row2_to.ShowPercentage = false;
            this.row2_to.ShowSymbolPane = false;
            this.row2_to.Size = new System.Drawing.Size(101, 40);
            this.row2_to.TabIndex = 13;
            this.row2_to.TextNote = "";
            // 
            // row2_from
            // 
            this.row2_from.BackColor = System.Drawing.Color.White;
            this.row2_from.Caption = "caption";
            this.row2_from.ForceDecimals = -1;
            this.row2_from.InputValue = null;
            this.row2_from.Location = new System.Drawing.Point(0, 29);
            this.row2_from.MinimumSize = new System.Drawing.Size(0, 40);
            this.row2_from.Name = "row2_from";
            this.row2_from.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_from.ShowCaption = false;
            this.row2_from.ShowPercentage = false;
            this.row2_from.ShowSymbolPane = true;
            this.row2_from.Size = new System.Drawing.Size(210, 40);
            this.row2_from.TabIndex = 12;
            this.row2_from.TextNote = "";
            // 
            // row2_full
            // 
            this.row2_full.BackColor = System.Drawing.Color.White;
            this.row2_full.Caption = "caption";
            this.row2_full.Dock = System.Windows.Forms.DockStyle.Top;
            this.row2_full.ForceDecimals = -1;
            this.row2_full.InputValue = null;
            this.row2_full.Location = new System.Drawing.Point(0, 383);
            this.row2_full.Name = "row2_full";
            this.row2_full.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row2_full.ShowCaption = true;
            this.row2_full.ShowPercentage = false;
            this.row2_full.ShowSymbolPane = true;
            this.row2_full.Size = new System.Drawing.Size(430, 61);
            this.row2_full.TabIndex = 6;
            this.row2_full.TextNote = "";
            // 
            // row1_minGlycol
            // 
            this.row1_minGlycol.BackColor = System.Drawing.Color.White;
            this.row1_minGlycol.Caption = "caption";
            this.row1_minGlycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.row1_minGlycol.ForceDecimals = -1;
            this.row1_minGlycol.InputValue = null;
            this.row1_minGlycol.Location = new System.Drawing.Point(0, 322);
            this.row1_minGlycol.Name = "row1_minGlycol";
            this.row1_minGlycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_minGlycol.ShowCaption = true;
            this.row1_minGlycol.ShowPercentage = false;
            this.row1_minGlycol.ShowSymbolPane = true;
            this.row1_minGlycol.Size = new System.Drawing.Size(430, 61);
            this.row1_minGlycol.TabIndex = 5;
            this.row1_minGlycol.TextNote = "";
            // 
            // row1_secondValue
            // 
            this.row1_secondValue.BackColor = System.Drawing.Color.White;
            this.row1_secondValue.Caption = "caption";
            this.row1_secondValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.row1_secondValue.ForceDecimals = -1;
            this.row1_secondValue.InputValue = null;
            this.row1_secondValue.Location = new System.Drawing.Point(0, 261);
            this.row1_secondValue.Name = "row1_secondValue";
            this.row1_secondValue.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_secondValue.ShowCaption = true;
            this.row1_secondValue.ShowPercentage = false;
            this.row1_secondValue.ShowSymbolPane = true;
            this.row1_secondValue.Size = new System.Drawing.Size(430, 61);
            this.row1_secondValue.TabIndex = 4;
            this.row1_secondValue.TextNote = "";
            // 
            // row1_fixedvalues
            // 
            this.row1_fixedvalues.BackColor = System.Drawing.Color.White;
            this.row1_fixedvalues.Caption = "caption";
            this.row1_fixedvalues.Dock = System.Windows.Forms.DockStyle.Top;
            this.row1_fixedvalues.Location = new System.Drawing.Point(0, 200);
            this.row1_fixedvalues.Name = "row1_fixedvalues";
            this.row1_fixedvalues.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_fixedvalues.ShowCaption = true;
            this.row1_fixedvalues.Size = new System.Drawing.Size(430, 61);
            this.row1_fixedvalues.TabIndex = 3;
            // 
            // row1_step
            // 
            this.row1_step.BackColor = System.Drawing.Color.White;
            this.row1_step.Caption = "caption";
            this.row1_step.ForceDecimals = -1;
            this.row1_step.InputValue = null;
            this.row1_step.Location = new System.Drawing.Point(333, 29);
            this.row1_step.MinimumSize = new System.Drawing.Size(0, 40);
            this.row1_step.Name = "row1_step";
            this.row1_step.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_step.ShowCaption = false;
            this.row1_step.ShowPercentage = false;
            this.row1_step.ShowSymbolPane = false;
            this.row1_step.Size = new System.Drawing.Size(87, 40);
            this.row1_step.TabIndex = 14;
            this.row1_step.TextNote = "";
            // 
            // row1_to
            // 
            this.row1_to.BackColor = System.Drawing.Color.White;
            this.row1_to.Caption = "caption";
            this.row1_to.ForceDecimals = -1;
            this.row1_to.InputValue = null;
            this.row1_to.Location = new System.Drawing.Point(216, 29);
            this.row1_to.MinimumSize = new System.Drawing.Size(0, 40);
            this.row1_to.Name = "row1_to";
            this.row1_to.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_to.ShowCaption = false;
            this.row1_to.ShowPercentage = false;
            this.row1_to.ShowSymbolPane = false;
            this.row1_to.Size = new System.Drawing.Size(101, 40);
            this.row1_to.TabIndex = 13;
            this.row1_to.TextNote = "";
            // 
            // row1_from
            // 
            this.row1_from.BackColor = System.Drawing.Color.White;
            this.row1_from.Caption = "caption";
            this.row1_from.ForceDecimals = -1;
            this.row1_from.InputValue = null;
            this.row1_from.Location = new System.Drawing.Point(0, 29);
            this.row1_from.MinimumSize = new System.Drawing.Size(0, 40);
            this.row1_from.Name = "row1_from";
            this.row1_from.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_from.ShowCaption = false;
            this.row1_from.ShowPercentage = false;
            this.row1_from.ShowSymbolPane = true;
            this.row1_from.Size = new System.Drawing.Size(210, 40);
            this.row1_from.TabIndex = 12;
            this.row1_from.TextNote = "";
            // 
            // row1_full
            // 
            this.row1_full.BackColor = System.Drawing.Color.White;
            this.row1_full.Caption = "caption";
            this.row1_full.Dock = System.Windows.Forms.DockStyle.Top;
            this.row1_full.ForceDecimals = -1;
            this.row1_full.InputValue = null;
            this.row1_full.Location = new System.Drawing.Point(0, 50);
            this.row1_full.Name = "row1_full";
            this.row1_full.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.row1_full.ShowCaption = true;
            this.row1_full.ShowPercentage = false;
            this.row1_full.ShowSymbolPane = true;
            this.row1_full.Size = new System.Drawing.Size(430, 61);
            this.row1_full.TabIndex = 1;
            this.row1_full.TextNote = "";
            // 
            // CapacityCyclerMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.row2_minGlycol);
            this.Controls.Add(this.row2_secondValue);
            this.Controls.Add(this.row2_fixedvalues);
            this.Controls.Add(this.row2_cycle);
            this.Controls.Add(this.row2_full);
            this.Controls.Add(this.row1_minGlycol);
            this.Controls.Add(this.row1_secondValue);
            this.Controls.Add(this.row1_fixedvalues);
            this.Controls.Add(this.row1_cycle);
            this.Controls.Add(this.row1_full);
            this.Controls.Add(this.title);
            this.MinimumSize = new System.Drawing.Size(430, 20);
            this.Name = "CapacityCyclerMode";
            this.Size = new System.Drawing.Size(430, 716);
            this.row1_cycle.ResumeLayout(false);
            this.row1_cycle.PerformLayout();
            this.row2_cycle.ResumeLayout(false);
            this.row2_cycle.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Label title;
        private System.Windows.Forms.Panel row1_cycle;
        private System.Windows.Forms.Label row1_caption;
        private System.Windows.Forms.Label row1_note;
        private BasicInputRow row1_step;
        private BasicInputRow row1_to;
        private BasicInputRow row1_from;
        private BasicMultiInputRow row1_fixedvalues;
        private System.Windows.Forms.Panel row2_cycle;
        private System.Windows.Forms.Label row2_note;
        private BasicInputRow row2_step;
        private BasicInputRow row2_to;
        private BasicInputRow row2_from;
        private System.Windows.Forms.Label row2_caption;
        private BasicMultiInputRow row2_fixedvalues;
        private BasicInputRow row2_secondValue;
        private BasicInputRow row2_minGlycol;
        private BasicInputRow row1_minGlycol;
        private BasicInputRow row1_secondValue;
        private BasicInputRow row1_full;
        private BasicInputRow row2_full;
    }
}
