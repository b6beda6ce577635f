namespace Magellano.Tools
{
    partial class BasicEnvelopeForm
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
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_accept = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.XposLabel = new System.Windows.Forms.Label();
            this.YposLabel = new System.Windows.Forms.Label();
            this.chartContainer = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.button_cancel.AutoSize = true;
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(117, 9);
            this.button_cancel.Margin = new System.Windows.Forms.Padding(16, 3, 3, 3);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(80, 23);
            this.button_cancel.TabIndex = 1;
            this.button_cancel.Text = "annulla";
            // 
            // button_accept
            // 
            this.button_accept.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.button_accept.AutoSize = true;
            this.button_accept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_accept.Location = new System.Drawing.Point(17, 9);
            this.button_accept.Name = "button_accept";
            this.button_accept.Size = new System.Drawing.Size(80, 23);
            this.button_accept.TabIndex = 0;
            this.button_accept.Text = "ok";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.button_accept, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.button_cancel, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(555, 507);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(200, 41);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // XposLabel
            // 
            this.XposLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.XposLabel.AutoSize = true;
            this.XposLabel.Location = new System.Drawing.Point(26, 507);
            this.XposLabel.Name = "XposLabel";
            this.XposLabel.Size = new System.Drawing.Size(74, 13);
            this.XposLabel.TabIndex = 2;
            this.XposLabel.Text = "valore ascissa";
            // 
            // YposLabel
            // 
            this.YposLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.YposLabel.AutoSize = true;
            this.YposLabel.Location = new System.Drawing.Point(26, 526);
            this.YposLabel.Name = "YposLabel";
            this.YposLabel.Size = new System.Drawing.Size(77, 13);
            this.YposLabel.TabIndex = 4;
            this.YposLabel.Text = "valore ordinata";
            // 
            // chartContainer
            // 
            this.chartContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chartContainer.BackColor = System.Drawing.Color.White;
            this.chartContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.chartContainer.Location = new System.Drawing.Point(29, 29);
            this.chartContainer.Name = "chartContainer";
            this.chartContainer.Size = new System.Drawing.Size(723, 454);
            this.chartContainer.TabIndex = 0;
            // 
            // BasicEnvelopeForm
            // 
            this.AcceptButton = this.button_accept;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.chartContainer);
            this.Controls.Add(this.YposLabel);
            this.Controls.Add(this.XposLabel);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BasicEnvelopeForm";
            this.Padding = new System.Windows.Forms.Padding(10, 60, 10, 10);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "title";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_accept;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label XposLabel;
        private System.Windows.Forms.Label YposLabel;
        private System.Windows.Forms.Panel chartContainer;
    }
}
