using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>
    /// Lets the user pick one of the units a commercial code may belong to (rows of
    /// ConfigHelpers.GetAmbigousComCodes: code, sub type, catalog, catalog description, full name).
    /// </summary>
    public class Config_ChooseFromAmbiguous : BasicForm
    {
        private readonly ListView list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Dock = DockStyle.Fill };

        public Config_ChooseFromAmbiguous() : base(valnoLio.Configurator.AmbiguousCode, Buttons.OkCancel, ControlsBox.CloseOnly)
        {
            isDialog = true;
            ShowIcon = false;
            ShowInTaskbar = false;
            list.Columns.Add(string.Empty, 260);
            list.Columns.Add(string.Empty, 200);
            list.Columns.Add(string.Empty, 200);
            list.HeaderStyle = ColumnHeaderStyle.None;
            list.DoubleClick += (s, e) => { if (SelectedRow != null) { DialogResult = DialogResult.OK; Close(); } };
            Controls.Add(list);
        }

        /// <summary>
        /// The units to choose from.
        /// </summary>
        public List<Tuple<string, string, string, string, string>> UnitData
        {
            set
            {
                list.Items.Clear();
                foreach (var row in value)
                    list.Items.Add(new ListViewItem(new[] { row.Item5, row.Item2, row.Item4 }) { Tag = row });
                if (list.Items.Count > 0)
                    list.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// The row chosen, or null.
        /// </summary>
        public Tuple<string, string, string, string, string> SelectedRow => list.SelectedItems.Count == 1 ? (Tuple<string, string, string, string, string>)list.SelectedItems[0].Tag : null;
    }
}
