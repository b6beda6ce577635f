/*
 * Raises the glycol percentages in the cooling, heating and condenserless panels to at least the
 * minimum that glycolData.GetMinimumGlycolByWater gives for each outlet water temperature, and
 * checks part-load grid rows against the unit's operating envelopes. UpdateGlycolCombos takes the
 * glycol type from the Glycol combo and passes it to the part-load boxes. It can zero the fields
 * first, then takes one of three paths: condenserless, synchronised, or per-panel.
 * ValidatePartLoadOperatingLimits builds a limit array from the current panel temperatures and
 * gets envelopes through uCalc.GetEnvelopes for config.CommercialCode. It then marks each grid row
 * whose point falls outside them. Both methods read the form flags isCondenserLess, syncGlycols,
 * isPolyvalent and hasPartialRecovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using zentaVio;
using MetroFramework.Controls;
using UnitsConversion;
using Aldenex.Utilities;
using Aldenex.ChillerSelector;
using MetroFramework.Drawing;
using static UnitsConversion.Unit;
using System.Windows.Forms.DataVisualization.Charting;
using System.Data.SqlTypes;
using NHyphenator;
using System.Runtime.ExceptionServices;
using static Aldenex.ChillerSelector.glycolData;
using Patagames.Pdf;
using Magellano.Tools;
using Patagames.Pdf.Net;
using valnoLio;
using Patagames.Pdf.Net.Controls.WinForms;
using SettingsManager;
using System.Data.SQLite;
using System.Diagnostics.Eventing.Reader;
using MetroFramework;
using Newtonsoft.Json;

namespace Magellano.Tools
{
    public partial class Check_WW : BackPanel
    {

        private void UpdateGlycolCombos(Generic.eCalcWhere what, bool resetValue = false)
        {
            double glycolC = 0, glycolH = 0, glycol = 0;
            // Index 1 selects propylene; every other index, including -1 when nothing is selected,
            // falls back to ethylene.
            GlycolType type = GlycolType.Ethylene;
            if (Glycol.SelectedIndex == 1) type = GlycolType.Propylene;

            // The type goes to both part-load boxes on every call, whichever path runs below.
            Cooling.PartloadBox.OuterGlycolType = type;
            Cooling.PartloadBox.InnerGlycolType = type;
            Heating.PartloadBox.OuterGlycolType = type;
            Heating.PartloadBox.InnerGlycolType = type;

            // Zeroing happens before the Math.Max steps, so a reset field ends at exactly the
            // computed minimum instead of keeping a larger earlier value. A cooling reset also
            // clears the condenserless inner glycol.
            if (resetValue)
            {
                if (what == Generic.eCalcWhere.Cooling)
                {
                    CondenserLess.InnerGlycol.InputValue = 0.0;
                    Cooling.OuterGlycol.InputValue = 0.0;
                    Cooling.InnerGlycol.InputValue = 0.0;
                }
                if (what == Generic.eCalcWhere.Heating)
                {
                    Heating.OuterGlycol.InputValue = 0.0;
                    Heating.InnerGlycol.InputValue = 0.0;
                }
            }

            // Condenserless units only adjust the inner glycol from the condenserless inner outlet
            // temperature; here "what" matters only for the reset above.
            if (isCondenserLess)
            {

                CondenserLess.InnerGlycol.InputValue = Math.Max((double)CondenserLess.InnerGlycol.InputValue, glycolData.GetMinimumGlycolByWater((double)CondenserLess.InnerWaterOutTemperature.InputValue, type));
            }
            else if (this.syncGlycols)
            {
                // A hidden panel adds 0, so only the visible panels' outlet temperatures set the
                // shared minimum.
                glycolC = glycolH = 0.0;
                if (what == Generic.eCalcWhere.Cooling)
                {
                    if (Cooling.Visible) glycolC = glycolData.GetMinimumGlycolByWater((double)Cooling.OuterWaterOutTemperature.InputValue, type);
                    if (Heating.Visible) glycolH = glycolData.GetMinimumGlycolByWater((double)Heating.OuterWaterOutTemperature.InputValue, type);
                    // Example: cooling needs 10 and heating needs 20, so glycol is 20. A current
                    // cooling value of 15 becomes 20 and is copied to heating, so both sides hold
                    // one value.
                    glycol = Math.Max(glycolC, glycolH);
                    Cooling.OuterGlycol.InputValue = Math.Max((double)Cooling.OuterGlycol.InputValue, glycol);
                    Heating.OuterGlycol.InputValue = Cooling.OuterGlycol.InputValue;
                    // The inner side is synchronised only for non-polyvalent units or polyvalent
                    // units with partial recovery; otherwise the inner glycols keep their values.
                    if (isPolyvalent == false || (isPolyvalent && hasPartialRecovery))
                    {
                        glycolC = glycolH = 0.0;
                        if (Cooling.Visible) glycolC = glycolData.GetMinimumGlycolByWater((double)Cooling.InnerWaterOutTemperature.InputValue, type);
                        if (Heating.Visible) glycolH = glycolData.GetMinimumGlycolByWater((double)Heating.InnerWaterOutTemperature.InputValue, type);
                        glycol = Math.Max(glycolC, glycolH);
                        Cooling.InnerGlycol.InputValue = Math.Max((double)Cooling.InnerGlycol.InputValue, glycol);
                        Heating.InnerGlycol.InputValue = Cooling.InnerGlycol.InputValue;
                    }
                }

                if (what == Generic.eCalcWhere.Heating)
                {
                    if (Cooling.Visible) glycolC = glycolData.GetMinimumGlycolByWater((double)Cooling.OuterWaterOutTemperature.InputValue, type);
                    if (Heating.Visible) glycolH = glycolData.GetMinimumGlycolByWater((double)Heating.OuterWaterOutTemperature.InputValue, type);
                    glycol = Math.Max(glycolC, glycolH);
                    // The heating branch starts from the heating field's current value, so the
                    // panel being edited sets the base before the result is copied to both.
                    Cooling.OuterGlycol.InputValue = Math.Max((double)Heating.OuterGlycol.InputValue, glycol);
                    Heating.OuterGlycol.InputValue = Cooling.OuterGlycol.InputValue;
                    if (isPolyvalent == false || (isPolyvalent && hasPartialRecovery))
                    {
                        glycolC = glycolH = 0.0;
                        if (Cooling.Visible) glycolC = glycolData.GetMinimumGlycolByWater((double)Cooling.InnerWaterOutTemperature.InputValue, type);
                        if (Heating.Visible) glycolH = glycolData.GetMinimumGlycolByWater((double)Heating.InnerWaterOutTemperature.InputValue, type);
                        glycol = Math.Max(glycolC, glycolH);
                        Cooling.InnerGlycol.InputValue = Math.Max((double)Heating.InnerGlycol.InputValue, glycol);
                        Heating.InnerGlycol.InputValue = Cooling.InnerGlycol.InputValue;
                    }
                }
            }
            else
            {
                // Without synchronisation, each side of the chosen panel is raised only against
                // its own outlet temperature, and the other panel is left alone.
                if (what == Generic.eCalcWhere.Cooling)
                {
                    glycol = Math.Max(
                        (double)Cooling.OuterGlycol.InputValue,
                        glycolData.GetMinimumGlycolByWater((double)Cooling.OuterWaterOutTemperature.InputValue, type)
                    );
                    Cooling.OuterGlycol.InputValue = glycol;

                    glycol = Math.Max(
                        (double)Cooling.InnerGlycol.InputValue,
                        glycolData.GetMinimumGlycolByWater((double)Cooling.InnerWaterOutTemperature.InputValue, type)
                    );

                    Cooling.InnerGlycol.InputValue = glycol;
                }
                if (what == Generic.eCalcWhere.Heating)
                {
                    glycol = Math.Max(
                        (double)Heating.OuterGlycol.InputValue,
                        glycolData.GetMinimumGlycolByWater((double)Heating.OuterWaterOutTemperature.InputValue, type)
                    );
                    Heating.OuterGlycol.InputValue = glycol;

                    glycol = Math.Max(
                        (double)Heating.InnerGlycol.InputValue,
                        glycolData.GetMinimumGlycolByWater((double)Heating.InnerWaterOutTemperature.InputValue, type)
                    );
                    Heating.InnerGlycol.InputValue = glycol;
                }
            }
        }

        /// <summary>
        /// Returns true only when a grid is visible and every row lies inside an envelope. It
        /// returns false when no grid is visible, when any row fails, or when the mode is neither
        /// cooling nor heating.
        /// </summary>
        private bool ValidatePartLoadOperatingLimits(Generic.eCalcWhere mode)
        {
            double[] operatingLimits;
            bool ret = false;
            // These are the column indexes for the standard grid; the AHRI grid shifts both one
            // column right in cooling.
            int _col_INNER_WATER_OUT = 3, _col_OUTER_WATER_IN = 4;
            List<Calculator.Envelope> envelopes = null;
            List<partLoad.WaterToWaterGridRow> rows = null;

            if (mode == Generic.eCalcWhere.Cooling)
            {
                // The standard box wins when both boxes are visible.
                if (Cooling.PartloadBox.Visible) rows = Cooling.PartloadBox.DataRaw;
                else if (Cooling.PartloadBox4AHRI.Visible)
                {
                    _col_INNER_WATER_OUT = 4; _col_OUTER_WATER_IN = 5;
                    rows = Cooling.PartloadBox4AHRI.DataRaw;
                }
                // With no visible grid the method stops before any error marks are cleared.
                if (rows == null) return false;

                // The limits are: inner outlet, inner delta (in minus out), outer outlet, and
                // outer delta (out minus in). A delta is NaN when its inlet field is hidden.
                // Example: inner in 12, out 7 gives 5.
                operatingLimits = new double[]{
                                           Cooling.InnerWaterOutTemperature.InputValue.Value,
                                           Cooling.InnerWaterInTemperature.Visible ? Cooling.InnerWaterInTemperature.InputValue.Value - Cooling.InnerWaterOutTemperature.InputValue.Value : Double.NaN,
                                           Cooling.OuterWaterOutTemperature.InputValue.Value,
                                           Cooling.OuterWaterInTemperature.Visible ? Cooling.OuterWaterOutTemperature.InputValue.Value - Cooling.OuterWaterInTemperature.InputValue.Value : Double.NaN
                };
                ret = true;
                envelopes = uCalc.GetEnvelopes(config.CommercialCode, mode, operatingLimits);

                // Row 0 is not checked; its OuterWaterDt is added to every row's outer inlet to
                // get the outer outlet. Example: inlet 30 with dt 5 is checked as 35.
                for (int idx = 1; idx < rows.Count; idx += 1)
                {
                    // An empty string clears the cell mark and null sets it. Clearing is done for
                    // every checked row before the test, so stale marks from an earlier run go
                    // away.
                    Cooling.PartloadBox.RaiseError(idx, _col_INNER_WATER_OUT, string.Empty);
                    Cooling.PartloadBox.RaiseError(idx, _col_OUTER_WATER_IN, string.Empty);

                    if (Calculator.CheckEnvelope(
                        (float)rows[idx].InnerWaterOut,
                        (float)(rows[idx].OuterWaterIn + rows[0].OuterWaterDt),
                        envelopes) == -1)
                    {
                        // The loop keeps going after a failure so every out-of-range row gets
                        // marked, not only the first.
                        ret = false;
                        if (Cooling.PartloadBox.Visible)
                        {
                            Cooling.PartloadBox.RaiseError(idx, _col_INNER_WATER_OUT, null);
                            Cooling.PartloadBox.RaiseError(idx, _col_OUTER_WATER_IN, null);
                        }
                    }
                }
            }
            else if (mode == Generic.eCalcWhere.Heating)
            {
                // In heating the AHRI grid keeps the default column indexes.
                if (Heating.PartloadBox.Visible) rows = Heating.PartloadBox.DataRaw;
                else if (Heating.PartloadBox4AHRI.Visible) rows = Heating.PartloadBox4AHRI.DataRaw;
                if (rows == null) return false;

                // The heating deltas are reversed from cooling (inner out minus in, outer in minus
                // out), so both stay positive in heating operation.
                operatingLimits = new double[]{
                                           Heating.InnerWaterOutTemperature.InputValue.Value,
                                           Heating.InnerWaterInTemperature.Visible ? Heating.InnerWaterOutTemperature.InputValue.Value - Heating.InnerWaterInTemperature.InputValue.Value : Double.NaN,
                                           Heating.OuterWaterOutTemperature.InputValue.Value,
                                           Heating.OuterWaterInTemperature.Visible ? Heating.OuterWaterInTemperature.InputValue.Value - Heating.OuterWaterOutTemperature.InputValue.Value : Double.NaN
                };
                ret = true;
                envelopes = uCalc.GetEnvelopes(config.CommercialCode, mode, operatingLimits);

                for (int idx = 1; idx < rows.Count; idx += 1)
                {
                    Heating.PartloadBox.RaiseError(idx, _col_INNER_WATER_OUT, string.Empty);
                    Heating.PartloadBox.RaiseError(idx, _col_OUTER_WATER_IN, string.Empty);
                    // The arguments are swapped compared with cooling: first the outer outlet
                    // (inlet minus row 0's dt, e.g. 10 - 3 = 7), then the inner outlet.
                    if (Calculator.CheckEnvelope(
                        (float)(rows[idx].OuterWaterIn - rows[0].OuterWaterDt),
                        (float)rows[idx].InnerWaterOut, envelopes) == -1)
                    {
                        ret = false;
                        if (Heating.PartloadBox.Visible)
                        {
                            Heating.PartloadBox.RaiseError(idx, _col_INNER_WATER_OUT, null);
                            Heating.PartloadBox.RaiseError(idx, _col_OUTER_WATER_IN, null);
                        }
                    }
                }
            }
            // ret is set to true only inside a matched mode branch, so any other mode returns
            // false.
            return ret;
        }
    }
}
