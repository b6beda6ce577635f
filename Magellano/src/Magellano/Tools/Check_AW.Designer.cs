namespace Magellano.Tools {
	partial class Check_AW {
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.RequiredPressure = new Magellano.Tools.BasicInputRow();
			this.panel_configurator = new System.Windows.Forms.Panel();
			this.BoxMethod = new Magellano.Tools.BasicInputRow();
			this.Glycol = new Magellano.Tools.BasicComboRow();
			this.Description_box = new System.Windows.Forms.Panel();
			this.Description_innerBox = new System.Windows.Forms.Panel();
			this.Description_Text = new System.Windows.Forms.TextBox();
			this.Description_Caption = new System.Windows.Forms.Label();
			this.operationMode = new Magellano.Tools.BasicComboRow();
			this.optionalGasChoose = new Magellano.Tools.BasicComboRow();
			this.UnitPriceGrid = new Magellano.Tools.BasicPriceGrid();
			this.EGR = new Magellano.Tools.BasicComboRow();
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
			this.control_container.Controls.Add(this.operationMode);
			this.control_container.Controls.Add(this.UnitPriceGrid);
			this.control_container.Controls.Add(this.RequiredPressure);
			this.control_container.Controls.Add(this.BoxMethod);
			this.control_container.Controls.Add(this.EGR);
			this.control_container.Controls.Add(this.Glycol);
			this.control_container.Controls.Add(this.optionalGasChoose);
			this.control_container.Controls.Add(this.panel_configurator);
			this.control_container.Controls.Add(this.Description_box);
			this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
			this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
			this.control_container.Size = new System.Drawing.Size(512, 564);
			// 
			// data_container
			// 
			this.data_container.Size = new System.Drawing.Size(528, 520);
			// 
			// RequiredPressure
			// 
			this.RequiredPressure.BackColor = System.Drawing.Color.White;
			this.RequiredPressure.Caption = "caption";
			this.RequiredPressure.Dock = System.Windows.Forms.DockStyle.Top;
			this.RequiredPressure.ForceDecimals = -1;
			this.RequiredPressure.InputValue = ((double?)(0D));
			this.RequiredPressure.Location = new System.Drawing.Point(0, 346);
			this.RequiredPressure.MaximumSize = new System.Drawing.Size(1024, 0);
			this.RequiredPressure.MinimumSize = new System.Drawing.Size(0, 61);
			this.RequiredPressure.Name = "RequiredPressure";
			this.RequiredPressure.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.RequiredPressure.ShowCaption = true;
			this.RequiredPressure.ShowPercentage = false;
			this.RequiredPressure.ShowSymbolPane = true;
			this.RequiredPressure.Size = new System.Drawing.Size(512, 61);
			this.RequiredPressure.TabIndex = 6;
			this.RequiredPressure.TextNote = "";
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
			this.BoxMethod.ForceDecimals = -1;
			this.BoxMethod.InputValue = ((double?)(0D));
			this.BoxMethod.Location = new System.Drawing.Point(0, 285);
			this.BoxMethod.Name = "BoxMethod";
			this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.BoxMethod.ShowCaption = true;
			this.BoxMethod.ShowPercentage = false;
			this.BoxMethod.ShowSymbolPane = true;
			this.BoxMethod.Size = new System.Drawing.Size(512, 61);
			this.BoxMethod.TabIndex = 5;
			this.BoxMethod.TextNote = "";
			// 
			// Glycol
			// 
			this.Glycol.BackColor = System.Drawing.Color.White;
			this.Glycol.Caption = "caption";
			this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
			this.Glycol.Hidden = new bool[0];
			this.Glycol.Items = new string[0];
			this.Glycol.Location = new System.Drawing.Point(0, 163);
			this.Glycol.Name = "Glycol";
			this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.Glycol.SelectedIndex = -1;
			this.Glycol.Size = new System.Drawing.Size(512, 61);
			this.Glycol.TabIndex = 3;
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
			// operationMode
			// 
			this.operationMode.BackColor = System.Drawing.Color.White;
			this.operationMode.Caption = "caption";
			this.operationMode.Dock = System.Windows.Forms.DockStyle.Top;
			this.operationMode.Hidden = new bool[0];
			this.operationMode.Items = new string[0];
			this.operationMode.Location = new System.Drawing.Point(0, 487);
			this.operationMode.Name = "operationMode";
			this.operationMode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.operationMode.SelectedIndex = -1;
			this.operationMode.Size = new System.Drawing.Size(512, 61);
			this.operationMode.TabIndex = 8;
			this.operationMode.TextNote = "";
			// 
			// optionalGasChoose
			// 
			this.optionalGasChoose.BackColor = System.Drawing.Color.White;
			this.optionalGasChoose.Caption = "caption";
			this.optionalGasChoose.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionalGasChoose.Hidden = new bool[0];
			this.optionalGasChoose.Items = new string[0];
			this.optionalGasChoose.Location = new System.Drawing.Point(0, 102);
			this.optionalGasChoose.Name = "optionalGasChoose";
			this.optionalGasChoose.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.optionalGasChoose.SelectedIndex = -1;
			this.optionalGasChoose.Size = new System.Drawing.Size(512, 61);
			this.optionalGasChoose.TabIndex = 2;
			this.optionalGasChoose.TextNote = "";
			// 
			// UnitPriceGrid
			// 
			this.UnitPriceGrid.AutoSize = true;
			this.UnitPriceGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.UnitPriceGrid.Caption = "Show prices";
			this.UnitPriceGrid.Dock = System.Windows.Forms.DockStyle.Top;
			this.UnitPriceGrid.IsPartial = false;
			this.UnitPriceGrid.Location = new System.Drawing.Point(0, 407);
			this.UnitPriceGrid.MinimumSize = new System.Drawing.Size(430, 101);
			this.UnitPriceGrid.Name = "UnitPriceGrid";
			this.UnitPriceGrid.ShowPrices = false;
			this.UnitPriceGrid.Size = new System.Drawing.Size(512, 101);
			this.UnitPriceGrid.TabIndex = 7;
			// 
			// EGR
			// 
			this.EGR.BackColor = System.Drawing.Color.White;
			this.EGR.Caption = "caption";
			this.EGR.Dock = System.Windows.Forms.DockStyle.Top;
			this.EGR.Hidden = new bool[0];
			this.EGR.Items = new string[0];
			this.EGR.Location = new System.Drawing.Point(0, 224);
			this.EGR.Name = "EGR";
			this.EGR.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.EGR.SelectedIndex = -1;
			this.EGR.Size = new System.Drawing.Size(512, 61);
			this.EGR.TabIndex = 4;
			this.EGR.TextNote = "";
			// 
			// Check_AW
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "Check_AW";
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
	}
}
