using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using zentaVio;
using static zentaVio.MySession;

namespace Magellano.Tools
{
    /// <summary>
    /// The selections the user saved in the cloud (magCloud): lists them, of one selection type when
    /// SelectionType is set, opens one in its check page and deletes them.
    /// </summary>
    public class CloudList : Form
    {
        /// <summary>
        /// Sub type (or its leading part, as the family pages give it) of the selections listed; all when empty.
        /// </summary>
        public string SelectionType { get; set; }

        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, RowHeadersVisible = false };

        public CloudList()
        {
            Text = valnoLio.LocMain.Cloud_Title;
            Size = new System.Drawing.Size(800, 450);
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var delete = new Button { Text = valnoLio.LocMain.Cloud_Delete, AutoSize = true };
            var open = new Button { Text = valnoLio.LocMain.Cloud_Open, AutoSize = true };
            open.Click += (s, e) => OpenSelected();
            delete.Click += (s, e) => DeleteSelected();
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) OpenSelected(); };
            buttons.Controls.AddRange(new Control[] { delete, open });
            Controls.Add(grid);
            Controls.Add(buttons);
            Load += (s, e) => FillList();
        }

        private static string Password => Generic.EncryptString(Current.User.Password, Generic.Fmt_3d(-1d, null));

        /// <summary>
        /// Reads the list again from the service; the data of the selections is not part of it.
        /// </summary>
        private void FillList()
        {
            try
            {
                var table = JsonConvert.DeserializeObject<DataTable>(new CloudingService.magCloud().GetAvailableSelections(Current.User.Email, Password) ?? "[]") ?? new DataTable();
                if (!string.IsNullOrEmpty(SelectionType) && table.Columns.Contains("SubType"))
                    foreach (var row in table.Rows.Cast<DataRow>().Where(r => !(r["SubType"] as string ?? "").StartsWith(SelectionType)).ToList())
                        table.Rows.Remove(row);
                if (table.Columns.Contains("Data"))
                    table.Columns.Remove("Data");
                grid.DataSource = table;
            }
            catch (Exception ex)
            {
                Logger.WriteLine("CloudList -> " + ex.Message, true);
                MessageBox.Show(this, valnoLio.LocMain.Cloud_GetError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private int[] SelectedIDs => grid.SelectedRows.Cast<DataGridViewRow>().Select(r => Convert.ToInt32(r.Cells["ID"].Value)).ToArray();

        private void OpenSelected()
        {
            var ids = SelectedIDs;
            if (ids.Length != 1)
            {
                MessageBox.Show(this, valnoLio.LocMain.Cloud_OpenOnlyOne, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var main = Owner as MainForm ?? Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            Close();
            OpenSelection(main, ids[0]);
        }

        private void DeleteSelected()
        {
            var ids = SelectedIDs;
            if (ids.Length == 0 || MessageBox.Show(this, valnoLio.LocMain.Cloud_DeleteConfirm, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            try
            {
                var client = new CloudingService.magCloud();
                foreach (var id in ids)
                    client.DeleteSelection(Current.User.Email, Password, id);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("CloudList -> " + ex.Message, true);
                MessageBox.Show(this, valnoLio.LocMain.Cloud_GetError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            FillList();
        }

        /// <summary>
        /// Reads the selection with this ID from the cloud and opens it in a new tab of the main window,
        /// as a selection read from a PDF.
        /// </summary>
        public static void OpenSelection(MainForm main, int id)
        {
            string data;
            try
            {
                data = new CloudingService.magCloud().GetSelection(Current.User.Email, Password, id);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("CloudList -> " + ex.Message, true);
                data = null;
            }
            if (string.IsNullOrEmpty(data))
                MessageBox.Show(main, valnoLio.LocMain.Cloud_GetError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                main.openSelectionFromData(main, data);
        }
    }
}
