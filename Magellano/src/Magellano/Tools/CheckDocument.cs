using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using zentaVio;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using Document = PageDocument.Document;
using U = zentaVio.FloatingDot.Units;

namespace Magellano.Tools
{
    /// <summary>
    /// The parts of the results document that the checks (Check_AW, Check_UP, Check_WW, Check_CB) share:
    /// heading with the selection it carries, messages, configuration, one table a working mode,
    /// prices and notes.
    /// </summary>
    internal static class CheckDocument
    {
        /// <summary>
        /// Bottom margin under every block, so consecutive sections keep the same spacing.
        /// </summary>
        private const int Gap = 15;

        internal static void Header(Document document, string commercialCode, string description, string selectionData, string language)
        {
            document.Language = language;
            document.Title = commercialCode;
            document.CustomizeHeaderSection = commercialCode;
            document.SelectionData = selectionData;
            document.Add(new Document.Section(Common.ResX(ResourceManagers.Form, "Title", language)));
            document.Add(new Document.Paragraph(Common.ResX(ResourceManagers.Page, "Model", language) + commercialCode, Document.TextFormat.Bold) { Margin = new Padding(0, 0, 0, Gap) });
            // The description line is left out when the description is null or empty.
            if (!string.IsNullOrEmpty(description))
                document.Add(new Document.Paragraph(Common.ResX(ResourceManagers.Main, "Cloud_Description", language) + ": " + description) { Margin = new Padding(0, 0, 0, Gap) });
        }

        /// <summary>
        /// Errors (to the super user, who sees results with errors), warnings and the model's warning notes.
        /// </summary>
        internal static void Messages(Document document, List<CalculationMessage> messages, bool superUser, IEnumerable<Document.baseElement> notes, string language)
        {
            // Errors reach only the super user, and only when at least one message is not a
            // warning.
            if (superUser && messages.Any(m => !m.IsWarning))
                document.Add(Box(Document.Box.Presets.danger, Common.GetErrorText(messages, language, false)));
            // The warning box is always built but added only when it has warning lines or warning
            // notes, so an empty yellow box never shows.
            var warnings = Box(Document.Box.Presets.warning, Common.GetErrorText(messages, language, true));
            // Only formatted-text notes fit inside the box; any other note element is dropped
            // here.
            foreach (var note in notes.OfType<Document.FormattedText>())
                warnings.Value.Add(note);
            if (warnings.Value.Count > 0)
                document.Add(warnings);
        }

        private static Document.Box Box(Document.Box.Presets preset, List<string> lines)
        {
            var box = new Document.Box(preset, new Padding(0, 0, 0, Gap), new Padding(20)) { GapBetweenValues = true };
            lines.ForEach(l => box.Value.Add(l));
            return box;
        }

        internal static void Configuration(Document document, ConfigBuilder config, string unitCode, string language)
        {
            // The unit code row always comes first, ahead of the configuration fields.
            var rows = new List<string[]> { new[] { Common.ResX(ResourceManagers.Main, "UnitCode", language), GetUnitShortName(unitCode) } };
            rows.AddRange(config.GetFields(language).Select(f => new[] { f.Item1, f.Item2 }));
            // Column widths 40 and 60 add up to 100, as do 55, 15, 30 in Mode and 70, 30 in
            // Prices.
            document.Add(Table(null, rows, 40, 60));
        }

        /// <summary>
        /// One working mode: a row a quantity (caption, unit, value in the measure system of the session).
        /// </summary>
        internal static void Mode(Document document, string caption, Generic.MeasureSystem system, string language, params (string caption, double value, U unit)[] quantities)
        {
            var dot = new FloatingDot();
            dot.SetConversions(system);
            dot.SetLocalization(language);
            // One FloatingDot serves every row: Convert stores the converted value, and Symbol and
            // ToString read that state. Both must be read right after Convert and before the next
            // quantity is converted. ToList forces this before the table is built.
            document.Add(Table(caption, quantities.Select(q => { dot.Convert(q.value, q.unit); return new[] { q.caption, dot.Symbol, dot.ToString() }; }).ToList(), 55, 15, 30));
        }

        internal static void Prices(Document document, BasicPriceGrid grid, string language)
        {
            // The whole price table is left out when prices are hidden on printouts or the grand
            // total is zero.
            if (!grid.ShowPricesOnPrintOutput || grid.GrandTotal == 0)
                return;
            // Item prices carry no currency; only the grand total row adds it. The format groups
            // thousands and keeps at most two decimals, so 1234.567 prints as "1,234.57" and 1234
            // as "1,234" in an English culture.
            var rows = grid.GetItems().Select(i => new[] { i.Item2, i.Item6.ToString("#,##0.##") }).ToList();
            rows.Add(new[] { Common.ResX(ResourceManagers.Main, "PriceGrandTotal", language), grid.GrandTotal.ToString("#,##0.##") + " " + grid.Currency });
            document.Add(Table(Common.ResX(ResourceManagers.Main, "PriceCaption", language), rows, 70, 30));
        }

        internal static void Notes(Document document, IEnumerable<Document.baseElement> notes, Document.Paragraph[] technical)
        {
            var paragraph = new Document.Paragraph { Margin = new Padding(0, 0, 0, Gap) };
            foreach (var note in notes.OfType<Document.FormattedText>())
            {
                paragraph.Value.Add(note);
                // Each text note ends with a line break, including the last one.
                paragraph.Value.Add(new Document.NewLine());
            }
            if (paragraph.Value.Count > 0)
                document.Add(paragraph);
            // Non-text notes follow the notes paragraph in their own order, after every text note.
            document.AddRange(notes.Where(n => !(n is Document.FormattedText)).ToList());
            // technical is null in a compact printout, and then nothing is added.
            foreach (var p in technical ?? new Document.Paragraph[0])
                document.Add(p);
        }

        private static Document.Table Table(string caption, List<string[]> rows, params int[] widths)
        {
            // A null caption gives a table without a heading, as the configuration table uses.
            var table = caption == null ? new Document.Table() : new Document.Table(caption);
            table.BorderedRows = true;
            table.Margin = new Padding(0, 0, 0, Gap);
            for (int c = 0; c < widths.Length; c++)
                table.Columns.Add(new Document.TableTextColumn("c" + c, widths[c], c == widths.Length - 1 && c > 0 ? StringAlignment.Far : StringAlignment.Near));
            // widths must hold at least one value, because column 0 is always styled here and gets
            // the gray caption background.
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            foreach (var values in rows)
            {
                var row = table.NewRow();
                // Values fill cells by position, so each row array follows the order of widths and
                // should not hold more values than there are columns.
                for (int c = 0; c < values.Length; c++)
                    row[c].Cell.Add(values[c]);
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The quantities of an air-to-water working mode; heating modes give COP and heating units.
        /// </summary>
        internal static (string, double, U)[] AirToWater(AirToWaterResults.Data d, bool heating) => new (string, double, U)[] {
            (valnoLio.Selection.CapacityPower, d.Capacity, heating ? U.HeatingCapacity_chiller : U.CoolingCapacity_chiller),
            (valnoLio.Selection.AbsorbedPower, d.Power, heating ? U.HeatingPower_chiller : U.CoolingPower_chiller),
            (heating ? valnoLio.Selection.COP : valnoLio.Selection.EER, d.COP(), heating ? U.HeatingCOP_chiller : U.CoolingCOP_chiller),
            (valnoLio.Selection.InputCurrent, d.Current, U.Current),
            (valnoLio.Selection.tempAir, d.AirExchanger.DryTemperature, U.AirTemperature),
            (valnoLio.Selection.tempWaterIn, d.WaterExchanger.InletTemperature, U.WaterTemperature),
            (valnoLio.Selection.tempWaterOut, d.WaterExchanger.OutletTemperature, U.WaterTemperature),
            (valnoLio.Selection.WaterFlow, d.WaterExchanger.Flow, U.WaterFlow),
            (valnoLio.Selection.WaterPressureDrops, d.WaterExchanger.PressureDrops, U.WaterPressureDrops),
            (valnoLio.Selection.Glycol, d.WaterExchanger.Glycol, U.Percentage) };

        /// <summary>
        /// The quantities of a chilled beam's working mode, in the order its screen lists them.
        /// </summary>
        internal static (string, double, U)[] ChilledBeam(sChilledBeam.UnitResults.Data d, bool heating) => new (string, double, U)[] {
            (valnoLio.Selection.CapacityPower + " (" + valnoLio.Selection.AirFlow + ")", d.CapacityAir, heating ? U.HeatingCapacity_terminal : U.CoolingCapacity_terminal),
            (valnoLio.Selection.CapacityPower + " (" + valnoLio.Selection.WaterFlow + ")", d.CapacityWater, heating ? U.HeatingCapacity_terminal : U.CoolingCapacity_terminal),
            (valnoLio.Selection.tempWaterOut, d.WaterOutletTemperature, U.WaterTemperature),
            (valnoLio.Selection.MassFlow, d.MassFlow, U.WaterMass),
            (valnoLio.Selection.ExchangerPressureDrops, d.PressureDrops, U.WaterPressureDrops) };

        /// <summary>
        /// The quantities of a water-to-water working mode: the user side (inner) and the source side (outer).
        /// </summary>
        internal static (string, double, U)[] WaterToWater(WaterToWaterResults.Data d, bool heating)
        {
            var list = new List<(string, double, U)> {
                (valnoLio.Selection.CapacityPower, d.Capacity, heating ? U.HeatingCapacity_chiller : U.CoolingCapacity_chiller),
                (valnoLio.Selection.AbsorbedPower, d.Power, heating ? U.HeatingPower_chiller : U.CoolingPower_chiller),
                (heating ? valnoLio.Selection.COP : valnoLio.Selection.EER, d.COP(), heating ? U.HeatingCOP_chiller : U.CoolingCOP_chiller),
                (valnoLio.Selection.InputCurrent, d.Current, U.Current) };
            // The system side always precedes the source side, and each side adds five rows, so a
            // mode lists 4 + 10 = 14 quantities.
            foreach (var (side, x) in new[] { (valnoLio.Selection.WaterCircuit_systemSide, d.InnerExchanger), (valnoLio.Selection.WaterCircuit_sourceSide, d.OuterExchanger) })
                list.AddRange(new (string, double, U)[] {
                    (valnoLio.Selection.tempWaterIn + " (" + side + ")", x.InletTemperature, U.WaterTemperature),
                    (valnoLio.Selection.tempWaterOut + " (" + side + ")", x.OutletTemperature, U.WaterTemperature),
                    (valnoLio.Selection.WaterFlow + " (" + side + ")", x.Flow, U.WaterFlow),
                    (valnoLio.Selection.WaterPressureDrops + " (" + side + ")", x.PressureDrops, U.WaterPressureDrops),
                    (valnoLio.Selection.Glycol + " (" + side + ")", x.Glycol, U.Percentage) });
            return list.ToArray();
        }
    }

    public partial class Check_AW
    {
        private void BuildDocument(Document document, bool compactPrintout)
        {
            CheckDocument.Header(document, UnitData.CommercialCode, UnitData.Description, SaveSelectionData(), current_language);
            CheckDocument.Messages(document, UnitData.Messages, BottomButtonState(BottomButtons.SuperUser), uCalc.GetNotes(true, current_language), current_language);
            // The compact printout leaves out the configuration table and, further down, the
            // technical paragraphs.
            if (!compactPrintout)
                CheckDocument.Configuration(document, config, unit_code, current_language);
            var r = UnitData.Results;
            foreach (var (caption, data, heating) in new[] { (valnoLio.Selection.Cooling, r.Cooling, false), (valnoLio.Selection.FreeCooling, r.FreeCooling, false), (valnoLio.Selection.Heating, r.Heating, true), (valnoLio.Selection.Recovery, r.Recovery, true) })
                if (data.ToDo)
                    CheckDocument.Mode(document, caption, mSystem_converter, current_language, CheckDocument.AirToWater(data, heating));
            CheckDocument.Prices(document, UnitPriceGrid, current_language);
            CheckDocument.Notes(document, uCalc.GetNotes(false, current_language), compactPrintout ? null : uCalc.TechnicalDocument(current_language));
        }
    }

    public partial class Check_UP
    {
        private void BuildDocument(Document document, bool compactPrintout)
        {
            CheckDocument.Header(document, UnitData.CommercialCode, UnitData.Description, SaveSelectionData(), current_language);
            CheckDocument.Messages(document, UnitData.Messages, BottomButtonState(BottomButtons.SuperUser), uCalc.GetNotes(true, current_language), current_language);
            if (!compactPrintout)
                CheckDocument.Configuration(document, config, unit_code, current_language);
            var m = UnitData.Results.WorkingModes;
            if (m.CoolingOnly.Cooling.ToDo)
                CheckDocument.Mode(document, valnoLio.Selection.Cooling, mSystem_converter, current_language, CheckDocument.AirToWater(m.CoolingOnly.Cooling, false));
            if (m.RecoveryOnly.Recovery.ToDo)
                CheckDocument.Mode(document, valnoLio.Selection.Recovery, mSystem_converter, current_language, CheckDocument.AirToWater(m.RecoveryOnly.Recovery, true));
            // The booster is a water-to-water mode and is printed under the heating caption.
            if (m.BoosterOnly.Booster.ToDo)
                CheckDocument.Mode(document, valnoLio.Selection.Heating, mSystem_converter, current_language, CheckDocument.WaterToWater(m.BoosterOnly.Booster, true));
            CheckDocument.Prices(document, UnitPriceGrid, current_language);
            CheckDocument.Notes(document, uCalc.GetNotes(false, current_language), compactPrintout ? null : uCalc.TechnicalDocument(current_language));
        }
    }

    public partial class Check_WW
    {
        private void BuildDocument(Document document, bool compactPrintout)
        {
            CheckDocument.Header(document, UnitData.CommercialCode, UnitData.Description, SaveSelectionData(), current_language);
            CheckDocument.Messages(document, UnitData.Messages, BottomButtonState(BottomButtons.SuperUser), uCalc.GetNotes(true, current_language), current_language);
            if (!compactPrintout)
                CheckDocument.Configuration(document, config, unit_code, current_language);
            var r = UnitData.Results;
            foreach (var (caption, data, heating) in new[] { (valnoLio.Selection.Cooling, r.Cooling, false), (valnoLio.Selection.Heating, r.Heating, true), (valnoLio.Selection.Recovery, r.Recovery, true) })
                if (data.ToDo)
                    CheckDocument.Mode(document, caption, mSystem_converter, current_language, CheckDocument.WaterToWater(data, heating));
            CheckDocument.Prices(document, UnitPriceGrid, current_language);
            CheckDocument.Notes(document, uCalc.GetNotes(false, current_language), compactPrintout ? null : uCalc.TechnicalDocument(current_language));
        }
    }
}
