/*
 * A paging strip: Setup builds one numbered button per page in the flow panel, highlights the
 * current one and raises ClickedButton with its zero-based index. Clicking a button passes its Tag
 * to SelectIndex, which moves the highlight and raises the event again. Flow-panel index, button
 * Tag and page number stay equal, and SelectIndex relies on that to find buttons. Until Setup
 * succeeds the page count is zero, so every SelectIndex assignment is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools {
	public class Pagination : UserControl {
		public List<object> DataObjects { get; set; } = new List<object>();

		int _maxPages;
		int _currentPage;
		public EventHandler<int> ClickedButton;

		IContainer components;
		FlowLayoutPanel flp;
		TableLayoutPanel tableLayoutPanel1;

		public Pagination() { InitializeComponent(); }

		public int SelectIndex {
			get => _currentPage;
			set {
				// Reselecting the current page or giving an index outside the range does nothing
				// and raises no event; with 5 pages only 0 to 4 are accepted.
				if(_currentPage == value || value < 0 || value >= _maxPages) return;

				flp.Controls[value].BackColor = SystemColors.ControlLight;
				(flp.Controls[value] as Button).FlatAppearance.BorderSize = 1;
				flp.Controls[_currentPage].BackColor = flp.BackColor;
				(flp.Controls[_currentPage] as Button).FlatAppearance.BorderSize = 0;
				_currentPage = value;
				OnClickedButton(flp.Controls[value], value);
			}
		}

		public void Setup(int maxPages, int currentPage = 0) {
			// Invalid arguments return silently and leave earlier buttons and state as they were.
			// For example, Setup(5, 2) makes buttons labelled 1 to 5, highlights "3" and raises
			// the event with 2.
			if(maxPages < 1 || maxPages > 99 || currentPage < 0 || currentPage >= maxPages) return;

			_maxPages = maxPages;
			_currentPage = currentPage;

			// Buttons from an earlier Setup are removed first, so control index equals page
			// number.
			while(flp.Controls.Count > 0) { flp.Controls[0].Dispose(); }
			for(int page = 0; page < maxPages; page++) { flp.Controls.Add(CreateButton(page)); }

			flp.Controls[currentPage].BackColor = SystemColors.ControlLight;
			(flp.Controls[currentPage] as Button).FlatAppearance.BorderSize = 1;
			OnClickedButton(flp.Controls[currentPage], currentPage);
		}

		Button CreateButton(int pageIndex) {
			Button button = new Button {
				BackColor = Color.WhiteSmoke,
				FlatStyle = FlatStyle.Flat,
				Margin = new Padding(7, 12, 0, 0),
				Name = "page" + pageIndex.ToString(),
				Size = new Size(38, 38),
				Tag = pageIndex,
				Text = (pageIndex + 1).ToString(),
				FlatAppearance = { BorderSize = 0, BorderColor = Color.DarkGray }
			};
			button.Font = new Font(button.Font, FontStyle.Bold);
			button.MouseClick += Button_MouseClick;

			return button;
		}

		void Button_MouseClick(object sender, MouseEventArgs e) {
			SelectIndex = (int)(sender as Button).Tag;
			(sender as Button).Enabled = false;
			(sender as Button).Enabled = true;
		}

		/// <summary>
		/// Handlers receive this control as sender, not the clicked button.
		/// </summary>
		void OnClickedButton(object sender, int pageIndex) { ClickedButton?.Invoke(this, pageIndex); }

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// Only the top edge is drawn, as a 3-pixel blue line; the other three edges have width
			// zero.
			ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.LightGray, 0, ButtonBorderStyle.Solid,
			                        Color.DeepSkyBlue, 3, ButtonBorderStyle.Solid, Color.LightGray, 0,
			                        ButtonBorderStyle.Solid, Color.LightGray, 0, ButtonBorderStyle.Solid);
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) { components.Dispose(); }
			base.Dispose(disposing);
		}

		void InitializeComponent() {
			flp = new FlowLayoutPanel();
			tableLayoutPanel1 = new TableLayoutPanel();
			tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();

			flp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
			flp.AutoSize = true;
			flp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			flp.BackColor = Color.WhiteSmoke;
			flp.Location = new Point(180, 0);
			flp.Margin = new Padding(0);
			flp.MinimumSize = new Size(240, 62);
			flp.Name = "flp";
			flp.Padding = new Padding(16, 0, 32, 12);
			flp.Size = new Size(240, 62);
			flp.TabIndex = 1;

			tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.Controls.Add(flp, 0, 0);
			tableLayoutPanel1.Location = new Point(40, 25);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.Size = new Size(600, 62);
			tableLayoutPanel1.TabIndex = 2;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.Controls.Add(tableLayoutPanel1);
			this.Name = "Pagination";
			this.Size = new Size(680, 120);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
