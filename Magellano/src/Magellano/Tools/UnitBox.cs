using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using valnoLio;

namespace Magellano.Tools
{
    /// <summary>
    /// The card of one unit of the catalogue (a row of the Units table): its name and code, the
    /// columns that have a label with their value and symbol, and a button that opens the unit's
    /// selection or documentation (ClickedButton).
    /// </summary>
    public class UnitBox : UserControl
    {
        public enum CheckType { Selection, Documentation }

        readonly Label title = new Label { Dock = DockStyle.Top, Height = 26, Font = new Font(SystemFonts.DefaultFont.FontFamily, 11f, FontStyle.Bold), ForeColor = Color.SteelBlue };
        readonly Label details = new Label { Dock = DockStyle.Fill, AutoSize = false };
        readonly Button button = new Button { Dock = DockStyle.Bottom, Height = 28, FlatStyle = FlatStyle.Flat, BackColor = Color.Gainsboro };

        public event EventHandler<EventArgs> ClickedButton;

        public bool IsLoaded { get; private set; }
        public string UnitCode { get; private set; }
        public string UnitName { get; private set; }

        public UnitBox()
        {
            Size = new Size(300, 160);
            Margin = new Padding(10);
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.AddRange(new Control[] { details, button, title });
            button.Click += (s, e) => ClickedButton?.Invoke(this, e);
        }

        /// <summary>
        /// Fills the card from a row with the columns Code and FullName; labels names the columns
        /// to show, symbols their units. With showSubType the row's SubType is shown too.
        /// </summary>
        public void Setup(DataRow row, Dictionary<string, string> labels, Dictionary<string, string> symbols, CheckType check, bool showSubType = false)
        {
            IsLoaded = false;
            if (row == null || !row.Table.Columns.Contains("Code") || row["Code"] == DBNull.Value) return;
            UnitCode = row["Code"].ToString();
            UnitName = row.Table.Columns.Contains("FullName") && row["FullName"].ToString().Length > 0 ? row["FullName"].ToString() : UnitCode;
            title.Text = UnitName;
            var lines = new List<string> { UnitCode };
            if (showSubType && row.Table.Columns.Contains("SubType")) lines.Add(row["SubType"].ToString());
            foreach (DataColumn column in row.Table.Columns)
                if (labels != null && labels.TryGetValue(column.ColumnName, out string label) && row[column] != DBNull.Value && row[column].ToString().Length > 0)
                    lines.Add(label + ": " + row[column] + (symbols != null && symbols.TryGetValue(column.ColumnName, out string symbol) ? " " + symbol : string.Empty));
            details.Text = string.Join(Environment.NewLine, lines);
            button.Text = check == CheckType.Documentation ? LocMain.Documentation : LocMain.SelLabel;
            IsLoaded = true;
        }

        /// <summary>
        /// Takes the width of the panel it is in.
        /// </summary>
        public new void Resize()
        {
            if (Parent != null) Width = Parent.ClientSize.Width - Parent.Padding.Horizontal - Margin.Horizontal;
        }
    }
}
