using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zentaVio;
using static zentaVio.Generic;
using Document = PageDocument.Document;

namespace Magellano.Tools
{
    /// <summary>
    /// Check of a chilled beam: its configuration, the room, fresh air and water conditions of
    /// cooling and heating, and what the unit's model (Selection.chilled_beam) gives for them.
    /// </summary>
    public class Check_CB : BackPanel
    {
        private string unit_code;
        private ConfigBuilder config;
        private Selection.chilled_beam._Base uCalc;
        public sChilledBeam UnitData = new sChilledBeam();
        /// <summary>
        /// Each mode holds six rows in the order built by Rows: room temperature, room humidity,
        /// fresh air flow, fresh air temperature, water inlet and water step. SetInputs and
        /// GetInputs address them by position, so that order must not change.
        /// </summary>
        private readonly Dictionary<eCalcWhere, BasicInputRow[]> inputs = new Dictionary<eCalcWhere, BasicInputRow[]>();
        private readonly CheckBox heating = new CheckBox { Dock = DockStyle.Top, Text = valnoLio.Selection.Heating };
        private readonly ListView results = new ListView { Dock = DockStyle.Top, View = View.Details, HeaderStyle = ColumnHeaderStyle.None, Height = 260 };

        public Check_CB(string unitCode)
        {
            unit_code = unitCode;
            InitCheck();
        }

        /// <summary>
        /// A saved selection: element 0 the form options (unitCode, comCode), element 1 the unit data.
        /// </summary>
        public Check_CB(List<JToken> jsonObject)
        {
            unit_code = (string)jsonObject[0]["unitCode"];
            InitCheck();
            // config exists only once InitCheck has run, so the saved commercial code can be set
            // only after it.
            config.CommercialCode = (string)jsonObject[0]["comCode"];
            var saved = jsonObject[1].ToObject<sChilledBeam>();
            // Both modes are restored even when heating was off, so the heating rows keep their
            // saved values.
            SetInputs(eCalcWhere.Cooling, saved.Results.Cooling);
            SetInputs(eCalcWhere.Heating, saved.Results.Heating);
            heating.Checked = saved.Results.Heating.ToDo;
        }

        private void InitCheck()
        {
            Title = GetUnitFullName(unit_code);
            config = new ConfigBuilder(unit_code) { Dock = DockStyle.Top };
            // The model class is looked up by name in the assembly that holds Generic, using the
            // unit code without its twin suffix. If no type has that name, CreateInstance returns
            // null and the Init call below throws.
            uCalc = (Selection.chilled_beam._Base)Assembly.GetAssembly(typeof(Generic)).CreateInstance("Selection.chilled_beam." + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code));
            uCalc.Init(unit_code, eSelectionType.Checking, config.CommercialCode);
            // Each call passes eighteen numbers: value, minimum and maximum for each of the six
            // rows in turn.
            inputs[eCalcWhere.Cooling] = Rows(uCalc.COOLING_ROOM_AIR, uCalc.COOLING_ROOM_AIR_MIN, uCalc.COOLING_ROOM_AIR_MAX, uCalc.COOLING_ROOM_HUMIDITY, uCalc.COOLING_ROOM_HUMIDITY_MIN, uCalc.COOLING_ROOM_HUMIDITY_MAX,
                uCalc.COOLING_FRESH_FLOW, uCalc.COOLING_FRESH_FLOW_MIN, uCalc.COOLING_FRESH_FLOW_MAX, uCalc.COOLING_FRESH_AIR, uCalc.COOLING_FRESH_AIR_MIN, uCalc.COOLING_FRESH_AIR_MAX,
                uCalc.COOLING_WATER_IN, uCalc.COOLING_WATER_IN_MIN, uCalc.COOLING_WATER_IN_MAX, uCalc.COOLING_WATER_DT, uCalc.COOLING_WATER_DT_MIN, uCalc.COOLING_WATER_DT_MAX);
            inputs[eCalcWhere.Heating] = Rows(uCalc.HEATING_ROOM_AIR, uCalc.HEATING_ROOM_AIR_MIN, uCalc.HEATING_ROOM_AIR_MAX, uCalc.HEATING_ROOM_HUMIDITY, uCalc.HEATING_ROOM_HUMIDITY_MIN, uCalc.HEATING_ROOM_HUMIDITY_MAX,
                uCalc.HEATING_FRESH_FLOW, uCalc.HEATING_FRESH_FLOW_MIN, uCalc.HEATING_FRESH_FLOW_MAX, uCalc.HEATING_FRESH_AIR, uCalc.HEATING_FRESH_AIR_MIN, uCalc.HEATING_FRESH_AIR_MAX,
                uCalc.HEATING_WATER_IN, uCalc.HEATING_WATER_IN_MIN, uCalc.HEATING_WATER_IN_MAX, uCalc.HEATING_WATER_DT, uCalc.HEATING_WATER_DT_MIN, uCalc.HEATING_WATER_DT_MAX);
            results.Columns.Add(string.Empty, 260);
            results.Columns.Add(string.Empty, 100, HorizontalAlignment.Right);
            results.Columns.Add(string.Empty, 100, HorizontalAlignment.Right);
            // docked at the top in reverse order
            control_container.Controls.Add(results);
            // Each group is reversed before it is added so that, once docked, its rows read in
            // caption order.
            control_container.Controls.AddRange(Enumerable.Reverse(inputs[eCalcWhere.Heating]).ToArray());
            control_container.Controls.Add(heating);
            control_container.Controls.AddRange(Enumerable.Reverse(inputs[eCalcWhere.Cooling]).ToArray());
            control_container.Controls.Add(new Label { Text = valnoLio.Selection.Cooling, Dock = DockStyle.Top });
            control_container.Controls.Add(config);
            ShowButtons = BottomButtons.Calculate | BottomButtons.SaveToDisk;
            // Saving stays disabled until a calculation succeeds, because the PDF is built from
            // UnitData.
            BottomButtonEnable(BottomButtons.SaveToDisk, false);
            ClickedButton += (s, e) => { if (e.FiredButton == BottomButtons.Calculate) Calculate(); else if (e.FiredButton == BottomButtons.SaveToDisk) { e.handled = true; Save(); } };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The panel must already sit inside a TabPage when it loads, because the tab text is
            // set from here.
            Common.FindControl<TabPage>(this).Text = Title;
        }

        /// <summary>
        /// Room temperature, room humidity, fresh air flow, fresh air temperature, water inlet, water step: value, minimum, maximum each.
        /// </summary>
        private static BasicInputRow[] Rows(params double[] v)
        {
            string[] captions = { valnoLio.Selection.GroupRoomAirSide + " " + valnoLio.Selection.tempAir, valnoLio.Selection.relHumidity, valnoLio.Selection.GroupFreshAirSide + " " + valnoLio.Selection.AirFlow,
                valnoLio.Selection.GroupFreshAirSide + " " + valnoLio.Selection.tempAir, valnoLio.Selection.tempWaterIn, valnoLio.Selection.DeltaT };
            string[] units = { Common.GetMemberName(() => AldenexSystem.AirTemperature), "%", Common.GetMemberName(() => AldenexSystem.AirFlow), Common.GetMemberName(() => AldenexSystem.AirTemperature),
                Common.GetMemberName(() => AldenexSystem.WaterTemperature), Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff) };
            // Row i reads the three values starting at 3·i. For example, the humidity row (i = 1)
            // takes v[3], v[4] and v[5], so v needs eighteen entries.
            return captions.Select((c, i) => { var row = new BasicInputRow { Dock = DockStyle.Top }; row.Setup(c, v[3 * i], v[3 * i + 1], v[3 * i + 2], units[i]); return row; }).ToArray();
        }

        private void SetInputs(eCalcWhere mode, sChilledBeam.UnitResults.Data d)
        {
            var r = inputs[mode];
            r[0].InputValue = d.RoomTemperature; r[1].InputValue = d.RoomHumidity; r[2].InputValue = d.FreshAirFlow;
            r[3].InputValue = d.FreshAirTemperature; r[4].InputValue = d.WaterInletTemperature; r[5].InputValue = d.ThermalStep;
        }

        private sChilledBeam.UnitResults.Data GetInputs(eCalcWhere mode, bool todo)
        {
            var r = inputs[mode];
            // Empty inputs become 0, and the fresh air flow is cut to a whole number, so 120.7 is
            // sent as 120. The calculation method is always the thermal step.
            return new sChilledBeam.UnitResults.Data { ToDo = todo, CalcMethod = sChilledBeam.UnitResults.Data.CalcWith.ThermalStep,
                RoomTemperature = r[0].InputValue ?? 0, RoomHumidity = r[1].InputValue ?? 0, FreshAirFlow = (int)(r[2].InputValue ?? 0),
                FreshAirTemperature = r[3].InputValue ?? 0, WaterInletTemperature = r[4].InputValue ?? 0, ThermalStep = r[5].InputValue ?? 0 };
        }

        /// <summary>
        /// The same unit with the inputs on screen, in a new selection tab.
        /// </summary>
        public void Clone()
        {
            // First throws when the form holds no TabControlExtra.
            var tabs = FindForm().Controls.OfType<TradeWright.UI.Forms.TabControlExtra>().First();
            var page = new TabPage { Text = valnoLio.LocMain.SelLabel, Tag = "selection", BackColor = System.Drawing.Color.White, AutoScroll = true, AutoScrollMargin = new System.Drawing.Size(20, 20), Padding = new Padding(20) };
            tabs.TabPages.Add(page);
            tabs.SelectedTab = page;
            var data = new sChilledBeam();
            data.Results.Cooling = GetInputs(eCalcWhere.Cooling, true);
            data.Results.Heating = GetInputs(eCalcWhere.Heating, heating.Checked);
            // The copy goes through the same two-element shape as a saved selection, so it is
            // rebuilt by the List<JToken> constructor.
            new Check_CB(new List<JToken> { new JObject(new JProperty("unitCode", unit_code), new JProperty("comCode", config.CommercialCode)), JObject.FromObject(data) }).Show(page);
        }

        private void Calculate()
        {
            // Hidden rows are ignored, so an error on a row the user cannot see does not block the
            // calculation.
            if (inputs.Values.SelectMany(r => r).Any(r => r.Visible && r.HasError))
            {
                MessageBox.Show(FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var ds = new sChilledBeam { UnitCode = unit_code, CommercialCode = config.CommercialCode };
            ds.Results.Cooling = GetInputs(eCalcWhere.Cooling, true);
            ds.Results.Heating = GetInputs(eCalcWhere.Heating, heating.Checked);
            // The list is cleared first, so a failed calculation leaves only its messages on
            // screen.
            results.Items.Clear();
            bool ok = uCalc.CalculateUnit(ref ds);
            // UnitData is replaced even when the calculation fails. Saving is then disabled by the
            // next line.
            UnitData = ds;
            BottomButtonEnable(BottomButtons.SaveToDisk, ok);
            foreach (var m in ds.Messages)
                results.Items.Add(new ListViewItem(new[] { Common.ResX(ResourceManagers.Selection, "calcErr_" + m.message), string.Empty, string.Empty }) { ForeColor = m.IsWarning ? System.Drawing.Color.DarkOrange : System.Drawing.Color.Red });
            if (!ok)
                return;
            var c = ds.Results.Cooling;
            var h = ds.Results.Heating;
            Func<double, string> f = v => v.ToString("0.##");
            results.Items.Add(new ListViewItem(new[] { string.Empty, valnoLio.Selection.Cooling, heating.Checked ? valnoLio.Selection.Heating : string.Empty }));
            var cooling = CheckDocument.ChilledBeam(c, false);
            var heated = CheckDocument.ChilledBeam(h, true);
            // The heating array is read at the same index as cooling, so both must have the same
            // length when heating is checked.
            for (int i = 0; i < cooling.Length; i++)
                results.Items.Add(new ListViewItem(new[] { cooling[i].Item1, f(cooling[i].Item2), heating.Checked ? f(heated[i].Item2) : string.Empty }));
            results.Items.Add(new ListViewItem(new[] { valnoLio.Selection.SoundPower, f(c.SoundPower), heating.Checked ? f(h.SoundPower) : string.Empty }));
        }

        private void Save()
        {
            // A "/" in the commercial code is replaced with "-" because it cannot appear in a file
            // name.
            var sf = new SaveFileDialog { FileName = UnitData.CommercialCode.Replace("/", "-"), DefaultExt = "pdf", Filter = "Adobe PDF (*.pdf)|*.pdf" };
            if (sf.ShowDialog(this) == DialogResult.OK)
                Common.SavePDF(sf.FileName, UnitData.CommercialCode, BuildDocument());
        }

        /// <summary>
        /// The results document; it carries the selection, which openSelectionFromData opens again in this screen.
        /// </summary>
        private Document BuildDocument()
        {
            var document = new Document();
            // version and selName tag the stored selection so it opens again in this screen.
            // Element 1 is the full unit data with its results.
            var selection = new JArray(new JObject(new JProperty("version", 3), new JProperty("selName", nameof(Check_CB)), new JProperty("unitCode", unit_code), new JProperty("comCode", config.CommercialCode),
                new JProperty("unitCatalog", CountryInfo.Catalog), new JProperty("unitType", GetSubType(unit_code))), JObject.FromObject(UnitData));
            CheckDocument.Header(document, UnitData.CommercialCode, null, selection.ToString(Formatting.None), null);
            CheckDocument.Messages(document, UnitData.Messages, false, uCalc.GetNotes(true), null);
            CheckDocument.Configuration(document, config, unit_code, null);
            foreach (var (caption, d, heat) in new[] { (valnoLio.Selection.Cooling, UnitData.Results.Cooling, false), (valnoLio.Selection.Heating, UnitData.Results.Heating, true) })
                if (d.ToDo)
                {
                    CheckDocument.Mode(document, caption, MySession.Current.AppSystem, null, CheckDocument.ChilledBeam(d, heat));
                    document.Add(new Document.Paragraph(valnoLio.Selection.SoundPower + ": " + d.SoundPower + " " + valnoLio.Selection.MSU_dBA));
                }
            CheckDocument.Notes(document, uCalc.GetNotes(false), uCalc.TechnicalDocument());
            return document;
        }
    }
}
