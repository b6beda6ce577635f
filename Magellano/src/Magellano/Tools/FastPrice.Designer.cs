namespace Magellano.Tools
{
    partial class FastPrice
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button button_accept;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label MultiplierCaption;
        private System.Windows.Forms.TextBox MultiplierValue;
        private System.Windows.Forms.Panel MultiplierPanel;
        private System.Windows.Forms.Panel CurrencyPanel;
        private System.Windows.Forms.TextBox CurrencyValue;
        private System.Windows.Forms.Label CurrencyCaption;
        private System.Windows.Forms.Button preset_ni;
        private System.Windows.Forms.Button preset_ei;
        private System.Windows.Forms.Button preset_ep;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button_accept = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.MultiplierCaption = new System.Windows.Forms.Label();
            this.MultiplierValue = new System.Windows.Forms.TextBox();
            this.MultiplierPanel = new System.Windows.Forms.Panel();
            this.CurrencyPanel = new System.Windows.Forms.Panel();
            this.CurrencyValue = new System.Windows.Forms.TextBox();
            this.CurrencyCaption = new System.Windows.Forms.Label();
            this.preset_ni = new System.Windows.Forms.Button();
            this.preset_ei = new System.Windows.Forms.Button();
            this.preset_ep = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.MultiplierPanel.SuspendLayout();
            this.CurrencyPanel.SuspendLayout();
            this.SuspendLayout();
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
            this.tableLayoutPanel1.Location = new System.Drawing.Point(119, 113);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(200, 41);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // button_accept
            // 
            this.button_accept.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.button_accept.AutoSize = true;
            this.button_accept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_accept.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_accept.Location = new System.Drawing.Point(17, 9);
            this.button_accept.Name = "button_accept";
            this.button_accept.Size = new System.Drawing.Size(80, 23);
            this.button_accept.TabIndex = 2;
            this.button_accept.Text = "ok";
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.button_cancel.AutoSize = true;
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_cancel.Location = new System.Drawing.Point(117, 9);
            this.button_cancel.Margin = new System.Windows.Forms.Padding(16, 3, 3, 3);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(80, 23);
            this.button_cancel.TabIndex = 3;
            this.button_cancel.Text = "annulla";
            // 
            // MultiplierCaption
            // 
            this.MultiplierCaption.AutoSize = true;
            this.MultiplierCaption.BackColor = System.Drawing.Color.Transparent;
            this.MultiplierCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MultiplierCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.MultiplierCaption.Location = new System.Drawing.Point(12, 9);
            this.MultiplierCaption.Name = "MultiplierCaption";
            this.MultiplierCaption.Size = new System.Drawing.Size(54, 17);
            this.MultiplierCaption.TabIndex = 9;
            this.MultiplierCaption.Text = "caption";
            // 
            // MultiplierValue
            // 
            this.MultiplierValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MultiplierValue.Location = new System.Drawing.Point(10, 10);
            this.MultiplierValue.MaxLength = 6;
            this.MultiplierValue.Name = "MultiplierValue";
            this.MultiplierValue.Size = new System.Drawing.Size(58, 13);
            this.MultiplierValue.TabIndex = 0;
            this.MultiplierValue.Text = "0.0";
            // 
            // MultiplierPanel
            // 
            this.MultiplierPanel.BackColor = System.Drawing.Color.White;
            this.MultiplierPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MultiplierPanel.Controls.Add(this.MultiplierValue);
            this.MultiplierPanel.Location = new System.Drawing.Point(15, 29);
            this.MultiplierPanel.Name = "MultiplierPanel";
            this.MultiplierPanel.Padding = new System.Windows.Forms.Padding(7);
            this.MultiplierPanel.Size = new System.Drawing.Size(143, 34);
            this.MultiplierPanel.TabIndex = 10;
            // 
            // CurrencyPanel
            // 
            this.CurrencyPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CurrencyPanel.Controls.Add(this.CurrencyValue);
            this.CurrencyPanel.Location = new System.Drawing.Point(173, 29);
            this.CurrencyPanel.Name = "CurrencyPanel";
            this.CurrencyPanel.Padding = new System.Windows.Forms.Padding(7);
            this.CurrencyPanel.Size = new System.Drawing.Size(143, 34);
            this.CurrencyPanel.TabIndex = 12;
            // 
            // CurrencyValue
            // 
            this.CurrencyValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CurrencyValue.Location = new System.Drawing.Point(10, 10);
            this.CurrencyValue.MaxLength = 10;
            this.CurrencyValue.Name = "CurrencyValue";
            this.CurrencyValue.Size = new System.Drawing.Size(58, 13);
            this.CurrencyValue.TabIndex = 1;
            this.CurrencyValue.Text = "€";
            // 
            // CurrencyCaption
            // 
            this.CurrencyCaption.AutoSize = true;
            this.CurrencyCaption.BackColor = System.Drawing.Color.Transparent;
            this.CurrencyCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CurrencyCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.CurrencyCaption.Location = new System.Drawing.Point(170, 9);
            this.CurrencyCaption.Name = "CurrencyCaption";
            this.CurrencyCaption.Size = new System.Drawing.Size(54, 17);
            this.CurrencyCaption.TabIndex = 11;
            this.CurrencyCaption.Text = "caption";
            // 
            // preset_ni
            // 
            this.preset_ni.AutoSize = true;
            this.preset_ni.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.preset_ni.BackColor = System.Drawing.Color.LightBlue;
            this.preset_ni.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.preset_ni.Location = new System.Drawing.Point(15, 78);
            this.preset_ni.Name = "preset_ni";
            this.preset_ni.Size = new System.Drawing.Size(84, 25);
            this.preset_ni.TabIndex = 13;
            this.preset_ni.Text = "Numeri Indice";
            this.preset_ni.UseVisualStyleBackColor = false;
            // 
            // preset_ei
            // 
            this.preset_ei.AutoSize = true;
            this.preset_ei.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.preset_ei.BackColor = System.Drawing.Color.LightBlue;
            this.preset_ei.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.preset_ei.Location = new System.Drawing.Point(105, 78);
            this.preset_ei.Name = "preset_ei";
            this.preset_ei.Size = new System.Drawing.Size(95, 25);
            this.preset_ei.TabIndex = 14;
            this.preset_ei.Text = "Euro Installatore";
            this.preset_ei.UseVisualStyleBackColor = false;
            // 
            // preset_ep
            // 
            this.preset_ep.AutoSize = true;
            this.preset_ep.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.preset_ep.BackColor = System.Drawing.Color.LightBlue;
            this.preset_ep.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.preset_ep.Location = new System.Drawing.Point(206, 78);
            this.preset_ep.Name = "preset_ep";
            this.preset_ep.Size = new System.Drawing.Size(85, 25);
            this.preset_ep.TabIndex = 15;
            this.preset_ep.Text = "Euro Pubblico";
            this.preset_ep.UseVisualStyleBackColor = false;
            // 
            // FastPrice
            // 
            this.AcceptButton = this.button_accept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(334, 166);
            this.Controls.Add(this.preset_ep);
            this.Controls.Add(this.preset_ei);
            this.Controls.Add(this.preset_ni);
            this.Controls.Add(this.CurrencyPanel);
            this.Controls.Add(this.MultiplierPanel);
            this.Controls.Add(this.CurrencyCaption);
            this.Controls.Add(this.MultiplierCaption);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FastPrice";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FastPrice";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.MultiplierPanel.ResumeLayout(false);
            this.MultiplierPanel.PerformLayout();
            this.CurrencyPanel.ResumeLayout(false);
            this.CurrencyPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
