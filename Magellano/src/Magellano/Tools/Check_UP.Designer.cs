namespace Magellano.Tools
{
    partial class Check_UP
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ai fini della gestione delle risorse gestite
        /// deve essere eliminato; false in caso contrario.</param>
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
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.BoxMethod = new Magellano.Tools.BasicInputRow();
            this.Glycol = new Magellano.Tools.BasicComboRow();
            this.Description_box = new System.Windows.Forms.Panel();
            this.Description_innerBox = new System.Windows.Forms.Panel();
            this.Description_Text = new System.Windows.Forms.TextBox();
            this.Description_Caption = new System.Windows.Forms.Label();
            this.UnitPriceGrid = new Magellano.Tools.BasicPriceGrid();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.Description_box.SuspendLayout();
            this.Description_innerBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 519);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.UnitPriceGrid);
            this.control_container.Controls.Add(this.BoxMethod);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.Description_box);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 341);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 520);
            this.data_container.Controls.SetChildIndex(this.control_container, 0);
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 86);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 1;
            // 
            // BoxMethod
            // 
            this.BoxMethod.BackColor = System.Drawing.Color.White;
            this.BoxMethod.Caption = "caption";
            this.BoxMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.BoxMethod.InputValue = new double?(0D);
            this.BoxMethod.Location = new System.Drawing.Point(0, 163);
            this.BoxMethod.Name = "BoxMethod";
            this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.BoxMethod.ShowCaption = true;
            this.BoxMethod.ShowPercentage = false;
            this.BoxMethod.ShowSymbolPane = true;
            this.BoxMethod.Size = new System.Drawing.Size(512, 61);
            this.BoxMethod.TabIndex = 3;
            this.BoxMethod.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 102);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 2;
            this.Glycol.TextNote = "";
            // 
            // Description_box
            // 
            this.Description_box.Controls.Add(this.Description_innerBox);
            this.Description_box.Controls.Add(this.Description_Caption);
            this.Description_box.Dock = System.Windows.Forms.DockStyle.Top;
            this.Description_box.Location = new System.Drawing.Point(0, 25);
            this.Description_box.Name = "Description_box";
            this.Description_box.Padding = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.Description_box.Size = new System.Drawing.Size(512, 61);
            this.Description_box.TabIndex = 0;
            // 
            // Description_innerBox
            // 
            this.Description_innerBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_innerBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Description_innerBox.Controls.Add(this.Description_Text);
            this.Description_innerBox.Location = new System.Drawing.Point(10, 26);
            this.Description_innerBox.Name = "Description_innerBox";
            this.Description_innerBox.Size = new System.Drawing.Size(493, 29);
            this.Description_innerBox.TabIndex = 1;
            // 
            // Description_Text
            // 
            this.Description_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_Text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Description_Text.Location = new System.Drawing.Point(8, 7);
            this.Description_Text.MaxLength = 255;
            this.Description_Text.Name = "Description_Text";
            this.Description_Text.Size = new System.Drawing.Size(476, 13);
            this.Description_Text.TabIndex = 0;
            // 
            // Description_Caption
            // 
            this.Description_Caption.AutoSize = true;
            this.Description_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Description_Caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.Description_Caption.Location = new System.Drawing.Point(7, 4);
            this.Description_Caption.Name = "Description_Caption";
            this.Description_Caption.Size = new System.Drawing.Size(54, 17);
            this.Description_Caption.TabIndex = 0;
            this.Description_Caption.Text = "caption";
            // 
            // UnitPriceGrid
            // 
            this.UnitPriceGrid.AutoSize = true;
            this.UnitPriceGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.UnitPriceGrid.Caption = "Set and show the price";
            this.UnitPriceGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this.UnitPriceGrid.IsPartial = false;
            this.UnitPriceGrid.Location = new System.Drawing.Point(0, 224);
            this.UnitPriceGrid.MinimumSize = new System.Drawing.Size(430, 101);
            this.UnitPriceGrid.Name = "UnitPriceGrid";
            this.UnitPriceGrid.Size = new System.Drawing.Size(512, 101);
            this.UnitPriceGrid.TabIndex = 4;
            // 
            // Check_UP
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Check_UP";
            this.Size = new System.Drawing.Size(890, 519);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.Description_box.ResumeLayout(false);
            this.Description_box.PerformLayout();
            this.Description_innerBox.ResumeLayout(false);
            this.Description_innerBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.Panel panel_configurator;
        private BasicInputRow BoxMethod;
        private BasicComboRow Glycol;
        private System.Windows.Forms.Panel Description_box;
        private System.Windows.Forms.Label Description_Caption;
        private System.Windows.Forms.Panel Description_innerBox;
        private System.Windows.Forms.TextBox Description_Text;
        private BasicPriceGrid UnitPriceGrid;
    }
}
