using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
	partial class ContoTermico30_air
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
			this.calc_UnitCode = new BasicComboRow();
			this.panel_configurator = new System.Windows.Forms.Panel();
			this.DescLabel = new System.Windows.Forms.Label();
			this.panel_simulator = new System.Windows.Forms.Panel();
			this.combo_comuni = new System.Windows.Forms.ComboBox();
			this.caption_comuni = new System.Windows.Forms.Label();
			this.combo_province = new System.Windows.Forms.ComboBox();
			this.caption_province = new System.Windows.Forms.Label();
			this.toggle_simulator = new BasicToggleRow();
			this.cbo_UseFor = new BasicComboRow();
			this.control_container.SuspendLayout();
			this.data_container.SuspendLayout();
			this.panel_simulator.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_left
			// 
			this.panel_left.Size = new System.Drawing.Size(333, 590);
			// 
			// control_container
			// 
			this.control_container.Controls.Add(this.panel_simulator);
			this.control_container.Controls.Add(this.cbo_UseFor);
			this.control_container.Controls.Add(this.panel_configurator);
			this.control_container.Controls.Add(this.calc_UnitCode);
			this.control_container.Controls.Add(this.DescLabel);
			this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
			this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
			this.control_container.Size = new System.Drawing.Size(512, 435);
			// 
			// data_container
			// 
			this.data_container.Size = new System.Drawing.Size(528, 591);
			// 
			// calc_UnitCode
			// 
			this.calc_UnitCode.BackColor = System.Drawing.Color.White;
			this.calc_UnitCode.Caption = "caption";
			this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
			this.calc_UnitCode.Hidden = new bool[0];
			this.calc_UnitCode.Items = new string[0];
			this.calc_UnitCode.Location = new System.Drawing.Point(0, 128);
			this.calc_UnitCode.Name = "calc_UnitCode";
			this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.calc_UnitCode.SelectedIndex = -1;
			this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
			this.calc_UnitCode.TabIndex = 1;
			this.calc_UnitCode.TextNote = "";
			// 
			// panel_configurator
			// 
			this.panel_configurator.AutoSize = true;
			this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel_configurator.BackColor = System.Drawing.Color.White;
			this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_configurator.Location = new System.Drawing.Point(0, 189);
			this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
			this.panel_configurator.Name = "panel_configurator";
			this.panel_configurator.Size = new System.Drawing.Size(512, 16);
			this.panel_configurator.TabIndex = 2;
			// 
			// DescLabel
			// 
			this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DescLabel.Location = new System.Drawing.Point(0, 25);
			this.DescLabel.Name = "DescLabel";
			this.DescLabel.Size = new System.Drawing.Size(512, 103);
			this.DescLabel.TabIndex = 0;
			this.DescLabel.Text = "label1";
			// 
			// panel_simulator
			// 
			this.panel_simulator.AutoSize = true;
			this.panel_simulator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel_simulator.BackColor = System.Drawing.Color.White;
			this.panel_simulator.Controls.Add(this.combo_comuni);
			this.panel_simulator.Controls.Add(this.caption_comuni);
			this.panel_simulator.Controls.Add(this.combo_province);
			this.panel_simulator.Controls.Add(this.caption_province);
			this.panel_simulator.Controls.Add(this.toggle_simulator);
			this.panel_simulator.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_simulator.Location = new System.Drawing.Point(0, 266);
			this.panel_simulator.MinimumSize = new System.Drawing.Size(0, 16);
			this.panel_simulator.Name = "panel_simulator";
			this.panel_simulator.Padding = new System.Windows.Forms.Padding(0, 25, 0, 16);
			this.panel_simulator.Size = new System.Drawing.Size(512, 153);
			this.panel_simulator.TabIndex = 4;
			// 
			// combo_comuni
			// 
			this.combo_comuni.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.combo_comuni.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.combo_comuni.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.combo_comuni.FormattingEnabled = true;
			this.combo_comuni.IntegralHeight = false;
			this.combo_comuni.ItemHeight = 16;
			this.combo_comuni.Location = new System.Drawing.Point(251, 110);
			this.combo_comuni.Name = "combo_comuni";
			this.combo_comuni.Size = new System.Drawing.Size(230, 24);
			this.combo_comuni.TabIndex = 7;
			// 
			// caption_comuni
			// 
			this.caption_comuni.AutoSize = true;
			this.caption_comuni.BackColor = System.Drawing.Color.Transparent;
			this.caption_comuni.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.caption_comuni.ForeColor = System.Drawing.Color.SteelBlue;
			this.caption_comuni.Location = new System.Drawing.Point(248, 88);
			this.caption_comuni.Name = "caption_comuni";
			this.caption_comuni.Size = new System.Drawing.Size(54, 17);
			this.caption_comuni.TabIndex = 6;
			this.caption_comuni.Text = "caption";
			// 
			// combo_province
			// 
			this.combo_province.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.combo_province.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.combo_province.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.combo_province.FormattingEnabled = true;
			this.combo_province.IntegralHeight = false;
			this.combo_province.ItemHeight = 16;
			this.combo_province.Location = new System.Drawing.Point(12, 110);
			this.combo_province.Name = "combo_province";
			this.combo_province.Size = new System.Drawing.Size(230, 24);
			this.combo_province.TabIndex = 5;
			// 
			// caption_province
			// 
			this.caption_province.AutoSize = true;
			this.caption_province.BackColor = System.Drawing.Color.Transparent;
			this.caption_province.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.caption_province.ForeColor = System.Drawing.Color.SteelBlue;
			this.caption_province.Location = new System.Drawing.Point(9, 88);
			this.caption_province.Name = "caption_province";
			this.caption_province.Size = new System.Drawing.Size(54, 17);
			this.caption_province.TabIndex = 4;
			this.caption_province.Text = "caption";
			// 
			// toggle_simulator
			// 
			this.toggle_simulator.BackColor = System.Drawing.Color.White;
			this.toggle_simulator.Caption = "caption";
			this.toggle_simulator.Checked = false;
			this.toggle_simulator.Dock = System.Windows.Forms.DockStyle.Top;
			this.toggle_simulator.Location = new System.Drawing.Point(0, 25);
			this.toggle_simulator.MinimumSize = new System.Drawing.Size(430, 52);
			this.toggle_simulator.Name = "toggle_simulator";
			this.toggle_simulator.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.toggle_simulator.PullRight = false;
			this.toggle_simulator.Size = new System.Drawing.Size(512, 52);
			this.toggle_simulator.TabIndex = 1;
			// 
			// cbo_UseFor
			// 
			this.cbo_UseFor.BackColor = System.Drawing.Color.White;
			this.cbo_UseFor.Caption = "caption";
			this.cbo_UseFor.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_UseFor.Hidden = new bool[0];
			this.cbo_UseFor.Items = new string[0];
			this.cbo_UseFor.Location = new System.Drawing.Point(0, 205);
			this.cbo_UseFor.Name = "cbo_UseFor";
			this.cbo_UseFor.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_UseFor.SelectedIndex = -1;
			this.cbo_UseFor.Size = new System.Drawing.Size(512, 61);
			this.cbo_UseFor.TabIndex = 3;
			this.cbo_UseFor.TextNote = "";
			// 
			// ContoTermico30_air
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "ContoTermico30_air";
			this.Size = new System.Drawing.Size(890, 590);
			this.control_container.ResumeLayout(false);
			this.control_container.PerformLayout();
			this.data_container.ResumeLayout(false);
			this.data_container.PerformLayout();
			this.panel_simulator.ResumeLayout(false);
			this.panel_simulator.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private BasicComboRow calc_UnitCode;
		private System.Windows.Forms.Panel panel_configurator;
		private System.Windows.Forms.Label DescLabel;
		private System.Windows.Forms.Panel panel_simulator;
		private BasicToggleRow toggle_simulator;
		private System.Windows.Forms.ComboBox combo_province;
		private System.Windows.Forms.Label caption_province;
		private System.Windows.Forms.ComboBox combo_comuni;
		private System.Windows.Forms.Label caption_comuni;
		private BasicComboRow cbo_UseFor;
	}
}
