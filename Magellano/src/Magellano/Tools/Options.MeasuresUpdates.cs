/*
 * Fills and reads the form's unit-of-measure combo boxes, edits and stores a grid of client
 * entries in an XML file, and copies update, account-test, proxy and price controls into Settings
 * as the user changes them. MeasureSystemCustomize fills each unit combo from its enum in order.
 * MeasureSystemSet maps the selected indexes back onto MySession.Current.UserSystem and stores its
 * serialized form in Settings. clientsGrid_Build sets up the client grid and clientsGrid_Load
 * fills it from clients.xml under Generic.PRODUCT_DOCUMENTS. clientsGrid_Save writes it back in
 * the same headless/clients/client layout, with the key and extra attributes shifted by 9 on save
 * and by -9 on load. Most other handlers copy one control value into Settings each time that
 * control changes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using zentaVio;
using valnoLio;
using Utilities;
using UnitsConversion;

using Button = MetroFramework.Controls.MetroButton;
using CheckBox = MetroFramework.Controls.MetroCheckBox;
using Numeric = System.Windows.Forms.NumericUpDown;
using MetroFramework.Components;
using Patagames.Pdf.Net.Controls.WinForms;
using System.Data.SqlTypes;
using System.Web.Caching;
using System.Text.RegularExpressions;

namespace Magellano.Tools
{
    public partial class Options : Form
    {
        #region MeasureSystem
        /// <summary>
        /// Enum.GetValues returns members in ascending numeric order, so combo item i matches the
        /// enum member at position i, and MeasureSystemSet relies on this to turn SelectedIndex
        /// back into a unit. Items are only appended, so calling this twice would list every unit
        /// twice.
        /// </summary>
        public void MeasureSystemCustomize()
        {
            foreach (Unit.Power value in Enum.GetValues(typeof(Unit.Power)))
            {
                // ConvertTo of 1 from the system's base unit is used only to get a Unit for this
                // enum member; only its UnitSymbol and UnitName are read, joined as symbol - name.
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Terminal, value);

                combo_coolingCapacity_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_coolingAbsorbed_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingCapacity_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingAbsorbed_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_coolingCapacity_fc.SetDropDownListWidth();
            combo_coolingAbsorbed_fc.SetDropDownListWidth();
            combo_heatingCapacity_fc.SetDropDownListWidth();
            combo_heatingAbsorbed_fc.SetDropDownListWidth();

            // Cooling and heating efficiency share one list built from the cooling base unit, so
            // both combos always hold the same items.
            foreach (Unit.Efficiency value in Enum.GetValues(typeof(Unit.Efficiency)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCOP_Terminal, value);

                combo_coolingCOP_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingCOP_fc.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_coolingCOP_fc.SetDropDownListWidth();
            combo_heatingCOP_fc.SetDropDownListWidth();


            // Chiller combos get the same Power and Efficiency lists as the terminal ones, but
            // built from the chiller base units.
            foreach (Unit.Power value in Enum.GetValues(typeof(Unit.Power)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Chiller, value);

                combo_coolingCapacity_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_coolingAbsorbed_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingCapacity_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingAbsorbed_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_coolingCapacity_ch.SetDropDownListWidth();
            combo_coolingAbsorbed_ch.SetDropDownListWidth();
            combo_heatingCapacity_ch.SetDropDownListWidth();
            combo_heatingAbsorbed_ch.SetDropDownListWidth();

            foreach (Unit.Efficiency value in Enum.GetValues(typeof(Unit.Efficiency)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCOP_Chiller, value);

                combo_coolingCOP_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_heatingCOP_ch.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_coolingCOP_ch.SetDropDownListWidth();
            combo_heatingCOP_ch.SetDropDownListWidth();


            // Air and water temperature share one list, as do air and water flow below, so both
            // combos in each pair hold identical items.
            foreach (Unit.Temperature value in Enum.GetValues(typeof(Unit.Temperature)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.AirTemperature, value);

                combo_airTemperature.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_waterTemperature.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_airTemperature.SetDropDownListWidth();
            combo_waterTemperature.SetDropDownListWidth();

            foreach (Unit.FlowRate value in Enum.GetValues(typeof(Unit.FlowRate)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.AirFlow, value);

                combo_airFlow.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_waterFlow.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_airFlow.SetDropDownListWidth();
            combo_waterFlow.SetDropDownListWidth();

            // Water mass, water volume, fan speed, fouling, length and weight each fill a single
            // combo with the full enum list.
            foreach (Unit.FlowMass value in Enum.GetValues(typeof(Unit.FlowMass)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.WaterMass, value);

                combo_waterMass.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_waterMass.SetDropDownListWidth();

            foreach (Unit.Volume value in Enum.GetValues(typeof(Unit.Volume)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.WaterVolume, value);

                combo_waterVolume.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_waterVolume.SetDropDownListWidth();

            foreach (Unit.Revolution value in Enum.GetValues(typeof(Unit.Revolution)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.FanRevolution, value);

                combo_fanRears.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_fanRears.SetDropDownListWidth();

            // Air combos receive only three pressure units, in enum order, while water combos
            // receive every unit; MeasureSystemSet therefore maps air indexes by hand instead of
            // adding 1.
            foreach (Unit.Pressure value in Enum.GetValues(typeof(Unit.Pressure)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.AirPressureDrops, value);

                if (cU.UnitCode == (int)Unit.Pressure.Pascal 
                 || cU.UnitCode == (int)Unit.Pressure.MillimeterOfWaterColumn 
                 || cU.UnitCode == (int)Unit.Pressure.InchOfWaterColumn)
                {
                    combo_airDrops.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                    combo_airHeads.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                }
                combo_waterDrops.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
                combo_waterHeads.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_airDrops.SetDropDownListWidth();
            combo_airHeads.SetDropDownListWidth();
            combo_waterDrops.SetDropDownListWidth();
            combo_waterHeads.SetDropDownListWidth();

            foreach (Unit.Fouling value in Enum.GetValues(typeof(Unit.Fouling)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.Fouling, value);

                combo_Fouling.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_Fouling.SetDropDownListWidth();
            

            foreach (Unit.Length value in Enum.GetValues(typeof(Unit.Length)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.Length, value);

                combo_otherSizes.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_otherSizes.SetDropDownListWidth();


            foreach (Unit.Weight value in Enum.GetValues(typeof(Unit.Weight)))
            {
                Unit cU = Generic.ConvertTo(1, Generic.AldenexSystem.Weight, value);

                combo_otherWeight.Items.Add($"{cU.UnitSymbol} - {cU.UnitName}");
            }
            combo_otherWeight.SetDropDownListWidth();
        }
        /// <summary>
        /// Reads every combo back into MySession.Current.UserSystem, then stores the serialized
        /// customization in Settings.MeasureSystem.CustomSettings.
        /// </summary>
        private void MeasureSystemSet()
        {
            // Adding 1 gives the right unit when each enum starts at 1 without gaps, matching the
            // list order from MeasureSystemCustomize: index 0 becomes value 1, index 2 becomes 3.
            // With no selection SelectedIndex is -1, which yields 0.
            MySession.Current.UserSystem.CoolingCapacity_Terminal       = (Unit.Power)combo_coolingCapacity_fc.SelectedIndex + 1;
            MySession.Current.UserSystem.CoolingAbsorbedPower_Terminal  = (Unit.Power)combo_coolingAbsorbed_fc.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingCapacity_Terminal       = (Unit.Power)combo_heatingCapacity_fc.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingAbsorbedPower_Terminal  = (Unit.Power)combo_heatingAbsorbed_fc.SelectedIndex + 1;
            MySession.Current.UserSystem.CoolingCOP_Terminal            = (Unit.Efficiency)combo_coolingCOP_fc.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingCOP_Terminal            = (Unit.Efficiency)combo_heatingCOP_fc.SelectedIndex + 1;

            MySession.Current.UserSystem.CoolingCapacity_Chiller        = (Unit.Power)combo_coolingCapacity_ch.SelectedIndex + 1;
            MySession.Current.UserSystem.CoolingAbsorbedPower_Chiller   = (Unit.Power)combo_coolingAbsorbed_ch.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingCapacity_Chiller        = (Unit.Power)combo_heatingCapacity_ch.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingAbsorbedPower_Chiller   = (Unit.Power)combo_heatingAbsorbed_ch.SelectedIndex + 1;
            MySession.Current.UserSystem.CoolingCOP_Chiller             = (Unit.Efficiency)combo_coolingCOP_ch.SelectedIndex + 1;
            MySession.Current.UserSystem.HeatingCOP_Chiller             = (Unit.Efficiency)combo_heatingCOP_ch.SelectedIndex + 1;

            MySession.Current.UserSystem.AirTemperature          = (Unit.Temperature)combo_airTemperature.SelectedIndex + 1;
            MySession.Current.UserSystem.WaterTemperature        = (Unit.Temperature)combo_waterTemperature.SelectedIndex + 1;
            MySession.Current.UserSystem.AirFlow                 = (Unit.FlowRate)combo_airFlow.SelectedIndex + 1;
            MySession.Current.UserSystem.WaterFlow               = (Unit.FlowRate)combo_waterFlow.SelectedIndex + 1;
            MySession.Current.UserSystem.WaterMass               = (Unit.FlowMass)combo_waterMass.SelectedIndex + 1;
            MySession.Current.UserSystem.WaterVolume             = (Unit.Volume)combo_waterVolume.SelectedIndex + 1;
            MySession.Current.UserSystem.FanRevolution           = (Unit.Revolution)combo_fanRears.SelectedIndex + 1;

            // The air pressure combos hold a filtered list, so the index is mapped explicitly: 0
            // to Pascal, 1 to MillimeterOfWaterColumn, 2 to InchOfWaterColumn. Pres starts at
            // Pascal, so an air drops index outside 0 to 2 stores Pascal.
            Unit.Pressure Pres = Unit.Pressure.Pascal;
            if (combo_airDrops.SelectedIndex == 0) { Pres = Unit.Pressure.Pascal; }
            if (combo_airDrops.SelectedIndex == 1) { Pres = Unit.Pressure.MillimeterOfWaterColumn; }
            if (combo_airDrops.SelectedIndex == 2) { Pres = Unit.Pressure.InchOfWaterColumn; }
            MySession.Current.UserSystem.AirPressureDrops = Pres;

            // Pres is not reset here, so an air heads index outside 0 to 2 keeps whatever unit the
            // air drops step produced.
            if (combo_airHeads.SelectedIndex == 0) { Pres = Unit.Pressure.Pascal; }
            if (combo_airHeads.SelectedIndex == 1) { Pres = Unit.Pressure.MillimeterOfWaterColumn; }
            if (combo_airHeads.SelectedIndex == 2) { Pres = Unit.Pressure.InchOfWaterColumn; }
            MySession.Current.UserSystem.AirEffectivePressure = Pres;

            // Water pressure combos hold the full enum list, so the plain plus-1 mapping applies.
            MySession.Current.UserSystem.WaterPressureDrops      = (Unit.Pressure)combo_waterDrops.SelectedIndex + 1;
            MySession.Current.UserSystem.WaterEffectivePressure  = (Unit.Pressure)combo_waterHeads.SelectedIndex + 1;

            MySession.Current.UserSystem.Fouling                 = (Unit.Fouling)combo_Fouling.SelectedIndex + 1;

            MySession.Current.UserSystem.Length                  = (Unit.Length)combo_otherSizes.SelectedIndex + 1;
            MySession.Current.UserSystem.Weight                  = (Unit.Weight)combo_otherWeight.SelectedIndex + 1;

            // Runs last so the serialized string reflects every assignment above.
            Settings.MeasureSystem.CustomSettings = MySession.Current.UserSystem.SaveCustomization();
        }
        /// <summary>
        /// Each measure-system option carries its Generic.MeasureSystem.Systems value in Tag; the
        /// cast throws if a Tag holds anything else. The unit tabs are shown only while the
        /// customized option is checked.
        /// </summary>
        private void MeasureSystem_CheckedChanged(object sender, EventArgs e)
        {
            Settings.MeasureSystem.SystemIndex = (Generic.MeasureSystem.Systems)((Control)sender).Tag;

            sys_tabs.Visible = this.MeasureSystem_CustomizedSys.Checked;
        }

        #endregion

        #region UpdatesCheck
        private void use_CheckUpdates_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Updater.CheckUpdates = use_CheckUpdates.Checked;
        }

        private void timePicker_ValueChanged(object sender, EventArgs e)
        {
            // Only hour and minute are kept and seconds are forced to 0, so a picker value of
            // 14:35:50 is stored as 14:35:00.
            Settings.Updater.CheckWhen = new TimeSpan(timePicker.Value.Hour, timePicker.Value.Minute, 0);
        }

        private void Use_HeadlessMode_CheckedChanged(object sender, EventArgs e)
        {
            // Holding Control while toggling, in beta mode and when MySession.Current.User.isMe()
            // is true, forces the option off and writes clients.xml at once; otherwise the toggle
            // only enables or disables the add and remove buttons.
            if ((ModifierKeys == Keys.Control) && MainForm.betaMode && MySession.Current.User.isMe())
            {
                use_HeadlessMode.Checked = false;
                clientsGrid_Save();
            }
            else
            {
                clientsGridAdd.Enabled = use_HeadlessMode.Checked;
                clientsGridRemove.Enabled = use_HeadlessMode.Checked;
            }
        }
        /// <summary>
        /// Sets headers and alignment for the four columns, loads rows from disk, then attaches
        /// grid and button handlers with +=, so calling this a second time would attach every
        /// handler again.
        /// </summary>
        private void clientsGrid_Build()
        {
            clientsGrid.Columns[0].HeaderText = "ID";

            clientsGrid.Columns[1].HeaderText = LocMain.Price;
            clientsGrid.Columns[1].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            clientsGrid.Columns[2].HeaderText = LocMain.Documentation;
            clientsGrid.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            clientsGrid.Columns[3].HeaderText = LocMain.SelLabel;
            clientsGrid.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            clientsGrid_Load();

            clientsGrid.CellClick                   += ClientsGrid_CellClick;
            clientsGrid.CellContentClick            += clientsGrid_CellContentClick;
            // Double clicks go to the same handler, so rapid clicks on a checkbox still commit
            // each change.
            clientsGrid.CellContentDoubleClick      += clientsGrid_CellContentClick;
            clientsGrid.EditingControlShowing       += clientsGrid_EditingControlShowing;
            clientsGrid.CellEndEdit                 += clientsGrid_CellEndEdit;
            clientsGrid.CellValueChanged            += clientsGrid_CellValueChanged;

            clientsGridAdd.Click               += clientsGridAdd_Click;
            clientsGridRemove.Click            += clientsGridRemove_Click;

            // The price column is hidden unless ShowIndexes is set; clientsGrid_Load also clears
            // loaded price flags in that case.
            clientsGrid.Columns[1].Visible      = MySession.Current.User.ShowIndexes;
        }
        private void ClientsGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A Control-click, when isMe() is true, opens an input box on the row's Tag text; on
            // OK the trimmed text replaces the Tag, which clientsGrid_Save writes as the extra
            // attribute. Cancelling leaves the Tag unchanged.
            if ((ModifierKeys == Keys.Control) && MySession.Current.User.isMe())
            {
                var extraOptions = clientsGrid.Rows[e.RowIndex].Tag == null ? string.Empty : clientsGrid.Rows[e.RowIndex].Tag.ToString();

                var input = InputBoxDialog.InputBox.Show("Inserisci/Modifica", "Opzioni aggiuntive", extraOptions, null);

                if (input.OK)
                {
                    clientsGrid.Rows[e.RowIndex].Tag = input.Text.Trim();
                }
            }
        }
        private void clientsGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // After the ID column is edited, the key filter is detached and the ID is uppercased,
            // so abc is kept as ABC, matching how clientsGrid_Load uppercases non-default ids. A
            // null value stays null through the ?. operator.
            if ((clientsGrid.CurrentCell.ColumnIndex == 0) && (clientsGrid.Rows.Count > 0))
            {
                clientsGrid_txtbox.KeyPress -= clientsGrid_txtbox_KeyPress;
                clientsGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = clientsGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString().ToUpper();
            }
        }
        private void clientsGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its editing TextBox, so the filter is removed before it is added,
            // which keeps exactly one KeyPress subscription however often editing starts.
            if ((clientsGrid.CurrentCell.ColumnIndex == 0) && (e.Control is TextBox))
            {
                clientsGrid_txtbox = e.Control as TextBox;
                clientsGrid_txtbox.KeyPress -= clientsGrid_txtbox_KeyPress;
                clientsGrid_txtbox.KeyPress += clientsGrid_txtbox_KeyPress;
            }
        }
        private void clientsGrid_txtbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // The character class matches backslash, slash, colon, asterisk, question mark, double
            // quote, less-than, greater-than and pipe; setting Handled drops such a key, so typed
            // ids cannot contain characters Windows forbids in file names.
            if (Regex.IsMatch(e.KeyChar.ToString(), "[\\\\\\/:*?\"<>|]"))
            {
                e.Handled = true;
            }
        }
        private void clientsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header changes arrive with RowIndex -1 and are skipped.
            if (e.RowIndex != -1)
            {
                if (e.ColumnIndex == 1 /* Prezzi   */ ||
                    e.ColumnIndex == 3 /* Etichette */  )
                {
                    // Whenever the price or label cell changes and label is unchecked, price is
                    // forced to false, so a row never keeps price on without label. RefreshEdit
                    // shows the forced value in a cell that is still being edited.
                    if (!(bool)clientsGrid.Rows[e.RowIndex].Cells[3].FormattedValue)
                    {
                        clientsGrid.Rows[e.RowIndex].Cells[1].Value = false;
                        clientsGrid.RefreshEdit();
                    }
                }
            }
        }
        private void clientsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Checkbox clicks in the price and label columns stay pending until the edit ends;
            // EndEdit commits them at once so clientsGrid_CellValueChanged runs immediately.
            // Clicks in other columns finish editing normally.
            if ((e.ColumnIndex != 1) && (e.ColumnIndex != 3))
            {
                return;
            }

            clientsGrid.EndEdit();
        }
        private void clientsGridAdd_Click(object sender, EventArgs e)
        {
            // A new row is added only when the last row already has an id, so at most one blank
            // row waits at the end. The cast expects id cells to hold strings or null.
            if (string.IsNullOrEmpty((string)clientsGrid.Rows[clientsGrid.Rows.Count - 1].Cells[0].Value))
            {
                return;
            }

            clientsGrid.Rows.Add();
        }
        private void clientsGridRemove_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selected row. Removal uses the current cell's row rather
            // than the selection, and row 0 is never removed, which keeps the default row that
            // clientsGrid_BuildDefaultRow places first.
            if (clientsGrid.SelectedRows.Count == 0)
            {
                return;
            }

            if (clientsGrid.CurrentCell.RowIndex > 0)
                clientsGrid.Rows.RemoveAt(clientsGrid.CurrentCell.RowIndex);

        }
        /// <summary>
        /// Rebuilds the grid from clients.xml. A missing file gives only the default row. Any
        /// exception while reading, such as a missing id or key attribute or a key with fewer than
        /// three parts, is logged and the grid is reset to only the default row, dropping rows read
        /// so far.
        /// </summary>
        private void clientsGrid_Load()
        {
            bool E = false;
            bool hasDefaultRow = false;

            XmlDocument readFromDoc = new XmlDocument();
            string docFull = Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml");

            // Local helper that clears the grid and adds the default row; its bool result is not
            // used.
            bool addDefaultRow() { clientsGrid_BuildDefaultRow(true); return true; }

            if (!File.Exists(docFull)) { addDefaultRow(); return; }
            try
            {
                int R;

                // Rows are cleared before reading so a reload does not duplicate entries.
                clientsGrid.Rows.Clear();
                readFromDoc.Load(docFull);
                foreach (XmlNode L in readFromDoc.SelectNodes("//headless/clients/client"))
                {
                    R = clientsGrid.Rows.Add();

                    // The key attribute is shifted by -9, undoing the +9 applied in
                    // clientsGrid_Save, and split on semicolons into price, documentation and
                    // label flags in that order; bool.Parse throws on any part that is not true or
                    // false, ignoring case.
                    string[] K = Generic.sidKey.ShiftText(L.Attributes["key"].Value, -9, out E).Split(';');
                    // The id default is kept lowercase and read-only; every other id is uppercased
                    // and editable.
                    if (L.Attributes["id"].Value == "default") 
                    { 
                        clientsGrid.Rows[R].Cells[0].Value = "default";
                        clientsGrid.Rows[R].Cells[0].ReadOnly = true;
                        hasDefaultRow = true;
                    }
                    else
                    {
                        clientsGrid.Rows[R].Cells[0].Value = L.Attributes["id"].Value.ToUpper();
                        clientsGrid.Rows[R].Cells[0].ReadOnly = false;
                    }
                    
                    clientsGrid.Rows[R].Cells[3].Value = bool.Parse(K[2]);
                    clientsGrid.Rows[R].Cells[2].Value = bool.Parse(K[1]);
                    // Price loads as false whenever ShowIndexes is off, even if the file stores
                    // true.
                    clientsGrid.Rows[R].Cells[1].Value = bool.Parse(K[0]) && MySession.Current.User.ShowIndexes;
                    clientsGrid.Rows[R].Selected = false;

                    // A row gets a Tag only when the extra attribute exists; clientsGrid_Save
                    // always writes one, empty when the Tag is null.
                    if (L.Attributes["extra"] != null)
                    {
                        clientsGrid.Rows[R].Tag = Generic.sidKey.ShiftText(L.Attributes["extra"].Value, -9, out E);
                    }
                }
                // A file without a default entry gets one inserted at the top, with the loaded
                // rows kept below it.
                if (!hasDefaultRow) { clientsGrid_BuildDefaultRow(false); }
            }
            catch (Exception E2) { Logger.WriteLine("Loading clients grid: " + E2.Message, true); addDefaultRow(); }
        }
        /// <summary>
        /// Puts the default row at index 0, either as the only row (clearBefore true) or above the
        /// existing rows (false), with price off and documentation and label on.
        /// </summary>
        private void clientsGrid_BuildDefaultRow(bool clearBefore = true)
        {
            if (clearBefore)
            {
                clientsGrid.Rows.Clear();
                clientsGrid.Rows.Add();
            }
            else
            {
                clientsGrid.Rows.Insert(0, 1);
            }
        
            clientsGrid.Rows[0].Cells[0].Value = "default";
            clientsGrid.Rows[0].Cells[0].ReadOnly = true;
            clientsGrid.Rows[0].Cells[1].Value = false;
            clientsGrid.Rows[0].Cells[2].Value = true;
            clientsGrid.Rows[0].Cells[3].Value = true;
            clientsGrid.Rows[0].Selected = false;
        }
        /// <summary>
        /// Writes the grid rows and the current user's encrypted account fields to clients.xml,
        /// replacing the whole file.
        /// </summary>
        private void clientsGrid_Save()
        {
            bool E1 = true;
            bool E2 = false;
            bool E3 = false;

            // E1 is always true, so E3 becomes true as soon as any row has an empty id.
            foreach (var item in clientsGrid.Rows)
            {
                if (string.IsNullOrEmpty((string)((DataGridViewRow)item).Cells[0].Value))
                {
                    E3 |= E1;
                }
            }

            // If any id is empty (as in a row just added with the Add button), the rows with no id
            // cannot be written and are removed before writing; the other rows are kept.
            if (E3) { for (int i = clientsGrid.Rows.Count - 1; i >= 0; i--) if (string.IsNullOrEmpty((string)clientsGrid.Rows[i].Cells[0].Value)) clientsGrid.Rows.RemoveAt(i); }

            XmlDocument writeToDoc = new XmlDocument();
            string docFull = Path.Combine(Generic.PRODUCT_DOCUMENTS, "clients.xml");

            // XML decalration --------------------
            XmlDeclaration xmldecl = writeToDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            writeToDoc.AppendChild(xmldecl);

            // Main Node --------------------------
            XmlElement rootNode = writeToDoc.CreateElement("headless");
            writeToDoc.AppendChild(rootNode);    
            
            // Clients Parameters -----------------
            XmlElement mainNode = writeToDoc.CreateElement("clients");
            rootNode.AppendChild(mainNode);

            // Rows with empty ids were removed above, so each id Value here is not null.
            foreach (DataGridViewRow zap in clientsGrid.Rows)
            {
                XmlElement subNode = writeToDoc.CreateElement("client");

                XmlAttribute newAttribute = writeToDoc.CreateAttribute("id");
                newAttribute.Value = zap.Cells[0].Value.ToString();
                subNode.Attributes.Append(newAttribute);

                newAttribute = writeToDoc.CreateAttribute("key");
                // Flags are joined in column order price, documentation, label from their
                // formatted values, for example False;True;True, then shifted by 9;
                // clientsGrid_Load reverses this with -9.
                newAttribute.Value = Generic.sidKey.ShiftText(string.Join(";", 
                        zap.Cells[1].FormattedValue, zap.Cells[2].FormattedValue, zap.Cells[3].FormattedValue), 9, out E2);

                subNode.Attributes.Append(newAttribute);

                newAttribute = writeToDoc.CreateAttribute("extra");
                newAttribute.Value = zap.Tag == null ? string.Empty : Generic.sidKey.ShiftText(zap.Tag.ToString(), 9, out E2);

                subNode.Attributes.Append(newAttribute);

                mainNode.AppendChild(subNode);
            }
            
            // Server Parameters -----------------
            XmlElement altNode = writeToDoc.CreateElement("server");
            // The server section holds the user's mail, id, password, level and country, each
            // encrypted separately with Settings.Updater.Provider.EncryptionKey.
            rootNode.AppendChild(altNode);

            XmlNode ZZ;

            ZZ = writeToDoc.CreateElement("mail");
            ZZ.InnerText = Encryption.EncryptString(MySession.Current.User.Email, Settings.Updater.Provider.EncryptionKey);
            altNode.AppendChild(ZZ);

            ZZ = writeToDoc.CreateElement("id");
            ZZ.InnerText = Encryption.EncryptString(MySession.Current.User.ID.ToString(), Settings.Updater.Provider.EncryptionKey);
            altNode.AppendChild(ZZ);

            ZZ = writeToDoc.CreateElement("vs");
            ZZ.InnerText = Encryption.EncryptString(MySession.Current.User.Password, Settings.Updater.Provider.EncryptionKey);
            altNode.AppendChild(ZZ);

            ZZ = writeToDoc.CreateElement("level");
            ZZ.InnerText = Encryption.EncryptString(MySession.Current.User.Level.ToString(), Settings.Updater.Provider.EncryptionKey);
            altNode.AppendChild(ZZ);

            ZZ = writeToDoc.CreateElement("country");
            ZZ.InnerText = Encryption.EncryptString(MySession.Current.User.Country, Settings.Updater.Provider.EncryptionKey);
            altNode.AppendChild(ZZ);

            // Writing ---------------------------
            writeToDoc.Save(docFull);
            // Logged only after Save returns; a write failure throws before this line and is not
            // caught in this method.
            Logger.WriteLine("Saving clients grid: file saved to " + docFull, true);
        }

        #endregion

        #region AdvancedFcts
        private void user_mail_TextChanged(object sender, EventArgs e)
        {
            // Stored lowercased, so the relaunch check in user_test_Click compares currentMailUser
            // with the lowercase mail.
            Settings.Updater.UserMail = user_mail.Text.ToLower();
        }
        private void user_password_TextChanged(object sender, EventArgs e)
        {
            Settings.Updater.UserPassword = user_password.Text;
        }
        private void user_test_Click(object sender, EventArgs e)
        {
            // The button stays disabled during the test so it cannot be pressed again mid-check;
            // the no-internet branch re-enables it itself because it returns early.
            AdvancedFunctions_Test.Enabled = false;
            Updater.SetProxy();
            if (!Common.IsInternetAvailable())
            {
                MessageBox.Show(this, Common.ResX(LocMain.noInternetConnection), LocMain.AdvancedFunctions_Test, MessageBoxButtons.OK, MessageBoxIcon.Error); AdvancedFunctions_Test.Enabled = true; return;
            }
            else
            {
                // An empty result from GetUserRawData for the typed mail and password counts as a
                // failed login and turns demo mode on; any other result turns it off.
                if (string.IsNullOrEmpty(Common.GetUserRawData(user_mail.Text, user_password.Text))) 
                { 
                    MessageBox.Show(this, LocMain.AdvancedFunctions_Test_NO, LocMain.AdvancedFunctions_Test, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MainForm.demoMode = true;
                }
                else 
                {
                    MessageBox.Show(this, LocMain.AdvancedFunctions_Test_OK, LocMain.AdvancedFunctions_Test, MessageBoxButtons.OK, MessageBoxIcon.Question);
                    MainForm.demoMode = false;

                    // A successful login with a mail different from currentMailUser adds
                    // relaunchApp to Command; the flag is OR'd in, so commands set earlier are
                    // kept.
                    if (currentMailUser != Settings.Updater.UserMail)
                    {
                        Command |= Commands.relaunchApp;
                    }
                }

                // After a test these buttons are enabled exactly when the login succeeded.
                updateDocs_Accex.Enabled = !MainForm.demoMode;
                updateDocs_Bim.Enabled = !MainForm.demoMode;
                updateDocs_Book.Enabled = !MainForm.demoMode;
                updateDocs_Dwg.Enabled = !MainForm.demoMode;
            }

            AdvancedFunctions_Test.Enabled = true;
        }
        private void use_ProxyServer_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Proxy.Enabled = use_ProxyServer.Checked;

            // The proxy fields are shown only while the proxy is enabled.
            proxy_panel.Visible = use_ProxyServer.Checked;
        }
        private void proxy_address_TextChanged(object sender, EventArgs e)
        {
            Settings.Proxy.Address = proxy_address.Text;
        }
        private void proxy_port_TextChanged(object sender, EventArgs e)
        {
            // Text that is not an integer, including an empty box, is replaced by the last stored
            // port: typing 80a after 80 restores 80. Setting Text raises this handler again, which
            // then parses and stores that same port.
            if (int.TryParse(proxy_port.Text, out int port))
            {
                Settings.Proxy.Port = port;
            }
            else
            {
                proxy_port.Text = Settings.Proxy.Port.ToString();
            }
        }
        private void proxy_user_TextChanged(object sender, EventArgs e)
        {
            Settings.Proxy.User = proxy_user.Text;
        }
        private void proxy_password_TextChanged(object sender, EventArgs e)
        {
            Settings.Proxy.Password = proxy_password.Text;
        }
        private void proxy_domain_TextChanged(object sender, EventArgs e)
        {
            Settings.Proxy.Domain = proxy_domain.Text;
        }
        #endregion

        #region Prices
        private void Price_Toggle_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the toggle into Settings.Prices.Show on each change.
            Settings.Prices.Show = Price_Toggle.Checked;
        }
        #endregion
    }
}
