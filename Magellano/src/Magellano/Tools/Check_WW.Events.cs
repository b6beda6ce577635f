/*
 * Event handlers for the Check_WW panel that keep its Cooling, Heating and Recovery water boxes
 * consistent as the user edits them. When an input row changes, the glycol combos and any
 * dependent rows are refreshed first. Then, for each circuit whose calculation method is at index
 * 0, the handler checks the in/out temperature pair against a minimum and maximum difference.
 * Last, it copies the current temperatures into the first part-load row of each visible box with
 * part load switched on. The operation-mode and part-load handlers either reuse that same path or
 * trigger operating-limit checks.
 */
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using SettingsManager;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class Check_WW : BackPanel
    {
        #region EVENTS

        /// <summary>
        /// Runs after a BasicInputRow value changes, and also with null arguments from
        /// partloadToggle_CheckedChange. With a null sender, the whole validation block is skipped
        /// and only the part-load sync at the end runs.
        /// </summary>
        void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            if (sender is BasicInputRow)
            {
                BasicInputRow bir = (BasicInputRow)sender;

                // A row whose parent is the CondenserLess box refreshes the cooling glycol combos,
                // just like a row in Cooling does.
                if (bir.Parent == Cooling || bir.Parent == CondenserLess) UpdateGlycolCombos(eCalcWhere.cooling, false);
                if (bir.Parent == Heating) UpdateGlycolCombos(eCalcWhere.heating, false);

                // This refresh runs before the delta checks below, so those checks read the values
                // it leaves behind.
                if (updateOnChange != null) UpdateBasicInputRows(updateOnChange);

                bool isValid;
                double? a, b;

                // Each of the six blocks below checks one in/out pair only when its calculation
                // method is at index 0. The check also runs only when the changed row is one of
                // that pair. Each block repeats the same steps twice, once for the In row and once
                // for the Out row. Only the direction of the difference and the limit constants
                // change from block to block.
                if (Cooling.OuterCalculationMethod.SelectedIndex == 0)
                {
                    // The outer cooling pair is valid when Out minus In lies between
                    // COOLING_GEO_WATER_DT_MIN and COOLING_GEO_WATER_DT_MAX, inclusive. For
                    // example, with limits of 3 and 10 and Out = 35, In must lie between 25 and
                    // 32. So In = 30 passes, while In = 33 fails the lower limit.
                    if (bir == Cooling.OuterWaterInTemperature)
                    {
                        a = Cooling.OuterWaterInTemperature.RoundedValue;
                        b = Cooling.OuterWaterOutTemperature.RoundedValue - uCalc.COOLING_GEO_WATER_DT_MAX;
                        isValid = !(a < b || (Cooling.OuterWaterInTemperature.RoundedValue > Cooling.OuterWaterOutTemperature.RoundedValue - uCalc.COOLING_GEO_WATER_DT_MIN));
                        // The Deltatemp result is written only when neither row of the pair
                        // already shows an error. This keeps an existing error, such as a range
                        // error, from being overwritten by the delta verdict.
                        if (!Cooling.OuterWaterInTemperature.HasError && !Cooling.OuterWaterOutTemperature.HasError) Cooling.OuterWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        // A valid pair always clears the changed row. The partner row is cleared
                        // only if it is in range, so a stale Deltatemp on the partner goes away
                        // but a range error stays.
                        if (isValid)
                        {
                            Cooling.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.OuterWaterOutTemperature.IsInRange()) Cooling.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    // This repeats the outer cooling check for an edit to the Out row. The error
                    // is set on the Out row, and the In row is cleared when it is in range.
                    if (bir == Cooling.OuterWaterOutTemperature)
                    {
                        a = Cooling.OuterWaterInTemperature.RoundedValue;
                        b = Cooling.OuterWaterOutTemperature.RoundedValue - uCalc.COOLING_GEO_WATER_DT_MAX;
                        isValid = !(a < b || (Cooling.OuterWaterInTemperature.RoundedValue > Cooling.OuterWaterOutTemperature.RoundedValue - uCalc.COOLING_GEO_WATER_DT_MIN));
                        if (!Cooling.OuterWaterOutTemperature.HasError && !Cooling.OuterWaterInTemperature.HasError) Cooling.OuterWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Cooling.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.OuterWaterInTemperature.IsInRange()) Cooling.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }

                // Inner cooling is checked in the opposite direction. It is valid when In minus
                // Out lies between COOLING_USR_WATER_DT_MIN and COOLING_USR_WATER_DT_MAX.
                if (Cooling.InnerCalculationMethod.SelectedIndex == 0)
                {
                    // For example, with limits of 3 and 8 and Out = 7, In must lie between 10 and
                    // 15. The comparison builds these bounds from Out plus each limit.
                    if (bir == Cooling.InnerWaterInTemperature)
                    {
                        a = Cooling.InnerWaterInTemperature.RoundedValue;
                        b = Cooling.InnerWaterOutTemperature.RoundedValue + uCalc.COOLING_USR_WATER_DT_MIN;
                        isValid = !(a < b || (Cooling.InnerWaterInTemperature.RoundedValue > Cooling.InnerWaterOutTemperature.RoundedValue + uCalc.COOLING_USR_WATER_DT_MAX));
                        if (!Cooling.InnerWaterInTemperature.HasError && !Cooling.InnerWaterOutTemperature.HasError) Cooling.InnerWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Cooling.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.InnerWaterOutTemperature.IsInRange()) Cooling.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    if (bir == Cooling.InnerWaterOutTemperature)
                    {
                        a = Cooling.InnerWaterInTemperature.RoundedValue;
                        b = Cooling.InnerWaterOutTemperature.RoundedValue + uCalc.COOLING_USR_WATER_DT_MIN;
                        isValid = !(a < b || (Cooling.InnerWaterInTemperature.RoundedValue > Cooling.InnerWaterOutTemperature.RoundedValue + uCalc.COOLING_USR_WATER_DT_MAX));
                        if (!Cooling.InnerWaterOutTemperature.HasError && !Cooling.InnerWaterInTemperature.HasError) Cooling.InnerWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Cooling.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Cooling.InnerWaterInTemperature.IsInRange()) Cooling.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }

                // Outer heating is valid when In minus Out lies between HEATING_GEO_WATER_DT_MIN
                // and HEATING_GEO_WATER_DT_MAX.
                if (Heating.OuterCalculationMethod.SelectedIndex == 0)
                {
                    // For example, with limits of 2 and 6 and Out = 5, In must lie between 7 and
                    // 11.
                    if (bir == Heating.OuterWaterInTemperature)
                    {
                        a = Heating.OuterWaterInTemperature.RoundedValue;
                        b = Heating.OuterWaterOutTemperature.RoundedValue + uCalc.HEATING_GEO_WATER_DT_MIN;
                        isValid = !(a < b || (Heating.OuterWaterInTemperature.RoundedValue > Heating.OuterWaterOutTemperature.RoundedValue + uCalc.HEATING_GEO_WATER_DT_MAX));
                        if (!Heating.OuterWaterInTemperature.HasError && !Heating.OuterWaterOutTemperature.HasError) Heating.OuterWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Heating.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Heating.OuterWaterOutTemperature.IsInRange()) Heating.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    if (bir == Heating.OuterWaterOutTemperature)
                    {
                        a = Heating.OuterWaterInTemperature.RoundedValue;
                        b = Heating.OuterWaterOutTemperature.RoundedValue + uCalc.HEATING_GEO_WATER_DT_MIN;
                        isValid = !(a < b || (Heating.OuterWaterInTemperature.RoundedValue > Heating.OuterWaterOutTemperature.RoundedValue + uCalc.HEATING_GEO_WATER_DT_MAX));
                        if (!Heating.OuterWaterOutTemperature.HasError && !Heating.OuterWaterInTemperature.HasError) Heating.OuterWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Heating.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Heating.OuterWaterInTemperature.IsInRange()) Heating.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }

                // Inner heating is valid when Out minus In lies between HEATING_USR_WATER_DT_MIN
                // and HEATING_USR_WATER_DT_MAX. The bounds here are Out minus each limit.
                if (Heating.InnerCalculationMethod.SelectedIndex == 0)
                {
                    // For example, with limits of 3 and 10 and Out = 45, In must lie between 35
                    // and 42.
                    if (bir == Heating.InnerWaterInTemperature)
                    {
                        a = Heating.InnerWaterInTemperature.RoundedValue;
                        b = Heating.InnerWaterOutTemperature.RoundedValue - uCalc.HEATING_USR_WATER_DT_MAX;
                        isValid = !(a < b || (Heating.InnerWaterInTemperature.RoundedValue > Heating.InnerWaterOutTemperature.RoundedValue - uCalc.HEATING_USR_WATER_DT_MIN));
                        if (!Heating.InnerWaterInTemperature.HasError && !Heating.InnerWaterOutTemperature.HasError) Heating.InnerWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Heating.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Heating.InnerWaterOutTemperature.IsInRange()) Heating.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    if (bir == Heating.InnerWaterOutTemperature)
                    {
                        a = Heating.InnerWaterInTemperature.RoundedValue;
                        b = Heating.InnerWaterOutTemperature.RoundedValue - uCalc.HEATING_USR_WATER_DT_MAX;
                        isValid = !(a < b || (Heating.InnerWaterInTemperature.RoundedValue > Heating.InnerWaterOutTemperature.RoundedValue - uCalc.HEATING_USR_WATER_DT_MIN));
                        if (!Heating.InnerWaterOutTemperature.HasError && !Heating.InnerWaterInTemperature.HasError) Heating.InnerWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Heating.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Heating.InnerWaterInTemperature.IsInRange()) Heating.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }

                // Outer recovery is valid when In minus Out lies between RECOVERY_WATER_DT_MIN and
                // RECOVERY_WATER_DT_MAX. The inner recovery block below uses the same two limits
                // but reverses the direction.
                if (Recovery.OuterCalculationMethod.SelectedIndex == 0)
                {
                    if (bir == Recovery.OuterWaterInTemperature)
                    {
                        a = Recovery.OuterWaterInTemperature.RoundedValue;
                        b = Recovery.OuterWaterOutTemperature.RoundedValue + uCalc.RECOVERY_WATER_DT_MIN;
                        isValid = !(a < b || (Recovery.OuterWaterInTemperature.RoundedValue > Recovery.OuterWaterOutTemperature.RoundedValue + uCalc.RECOVERY_WATER_DT_MAX));
                        if (!Recovery.OuterWaterInTemperature.HasError && !Recovery.OuterWaterOutTemperature.HasError) Recovery.OuterWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Recovery.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.OuterWaterOutTemperature.IsInRange()) Recovery.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    if (bir == Recovery.OuterWaterOutTemperature)
                    {
                        a = Recovery.OuterWaterInTemperature.RoundedValue;
                        b = Recovery.OuterWaterOutTemperature.RoundedValue + uCalc.RECOVERY_WATER_DT_MIN;
                        isValid = !(a < b || (Recovery.OuterWaterInTemperature.RoundedValue > Recovery.OuterWaterOutTemperature.RoundedValue + uCalc.RECOVERY_WATER_DT_MAX));
                        if (!Recovery.OuterWaterOutTemperature.HasError && !Recovery.OuterWaterInTemperature.HasError) Recovery.OuterWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Recovery.OuterWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.OuterWaterInTemperature.IsInRange()) Recovery.OuterWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }

                // Inner recovery is valid when Out minus In lies between RECOVERY_WATER_DT_MIN and
                // RECOVERY_WATER_DT_MAX.
                if (Recovery.InnerCalculationMethod.SelectedIndex == 0)
                {
                    if (bir == Recovery.InnerWaterInTemperature)
                    {
                        a = Recovery.InnerWaterInTemperature.RoundedValue;
                        b = Recovery.InnerWaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MAX;
                        isValid = !(a < b || (Recovery.InnerWaterInTemperature.RoundedValue > Recovery.InnerWaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MIN));
                        if (!Recovery.InnerWaterInTemperature.HasError && !Recovery.InnerWaterOutTemperature.HasError) Recovery.InnerWaterInTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Recovery.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.InnerWaterOutTemperature.IsInRange()) Recovery.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                    if (bir == Recovery.InnerWaterOutTemperature)
                    {
                        a = Recovery.InnerWaterInTemperature.RoundedValue;
                        b = Recovery.InnerWaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MAX;
                        isValid = !(a < b || (Recovery.InnerWaterInTemperature.RoundedValue > Recovery.InnerWaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MIN));
                        if (!Recovery.InnerWaterOutTemperature.HasError && !Recovery.InnerWaterInTemperature.HasError) Recovery.InnerWaterOutTemperature.RaiseError(isValid ? BasicInputRow.Errors.None : BasicInputRow.Errors.Deltatemp);
                        if (isValid)
                        {
                            Recovery.InnerWaterOutTemperature.RaiseError(BasicInputRow.Errors.None);
                            if (Recovery.InnerWaterInTemperature.IsInRange()) Recovery.InnerWaterInTemperature.RaiseError(BasicInputRow.Errors.None);
                        }
                    }
                }
            }

            // The part-load sync runs whether or not the sender was an input row. Recovery has no
            // part-load sync here.
            if (Cooling.Visible && Cooling.PartloadToggle.Checked && Cooling.PartloadBox.DataRow.Count > 0)
            {
                // The Cooling branch edits the list returned by DataRow directly. The Heating
                // branch works on a new list holding the same row objects.
                List<WaterToWaterGridRow> data = Cooling.PartloadBox.DataRow;
                // Only the first part-load row is overwritten with the current outer-in and
                // inner-out temperatures. Any other rows keep their values.
                data[0].OuterWaterIn = (double)Cooling.OuterWaterInTemperature.InputValue;
                data[0].InnerWaterOut = (double)Cooling.InnerWaterOutTemperature.InputValue;
                // Each thermal step is the positive difference in the same direction the cooling
                // checks above use: outer Out minus In, and inner In minus Out. It is 0 when that
                // side's calculation method is not at index 0.
                if (Cooling.OuterCalculationMethod.SelectedIndex == 0) Cooling.PartloadBox.OuterThermalStep = (double)Cooling.OuterWaterOutTemperature.InputValue - (double)Cooling.OuterWaterInTemperature.InputValue;
                else Cooling.PartloadBox.OuterThermalStep = 0; if (Cooling.InnerCalculationMethod.SelectedIndex == 0) Cooling.PartloadBox.InnerThermalStep = (double)Cooling.InnerWaterInTemperature.InputValue - (double)Cooling.InnerWaterOutTemperature.InputValue;
                else Cooling.PartloadBox.InnerThermalStep = 0;
                // The list is assigned back through the DataRow setter after both thermal steps
                // are set.
                Cooling.PartloadBox.DataRow = data;
            }
            // Heating uses the same rule as Cooling.
            if (Heating.Visible && Heating.PartloadToggle.Checked && Heating.PartloadBox.DataRow.Count > 0)
            {
                List<WaterToWaterGridRow> data = new List<WaterToWaterGridRow>(Heating.PartloadBox.DataRow);
                data[0].OuterWaterIn = (double)Heating.OuterWaterInTemperature.InputValue;
                data[0].InnerWaterOut = (double)Heating.InnerWaterOutTemperature.InputValue;
                // For heating the signs are reversed, matching the heating checks: outer In minus
                // Out, and inner Out minus In.
                if (Heating.OuterCalculationMethod.SelectedIndex == 0) Heating.PartloadBox.OuterThermalStep = (double)Heating.OuterWaterInTemperature.InputValue - (double)Heating.OuterWaterOutTemperature.InputValue;
                else Heating.PartloadBox.OuterThermalStep = 0; if (Heating.InnerCalculationMethod.SelectedIndex == 0) Heating.PartloadBox.InnerThermalStep = (double)Heating.InnerWaterOutTemperature.InputValue - (double)Heating.InnerWaterInTemperature.InputValue;
                else Heating.PartloadBox.InnerThermalStep = 0;
                Heating.PartloadBox.DataRow = data;
            }
        }

        /// <summary>
        /// Shows or hides the Cooling, Heating and Recovery boxes to match the chosen operation
        /// mode.
        /// </summary>
        void operationMode_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Heating-only mode is refused when hasPartialRecovery is set. The user gets a warning
            // and the mode is switched to Both. In this call the visibility switch below is
            // skipped.
            if (operationMode.SelectedIndex == (int)OperationModesIndex.Heating && hasPartialRecovery)
            {
                MessageBox.Show(FindForm(), valnoLio.Selection.alert_DesuperHeaterWithCooling, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                operationMode.SelectedIndex = (int)OperationModesIndex.Both;
            }
            else
                switch (operationMode.SelectedIndex)
                {
                    // In cooling-only mode, Recovery is shown only when the unit has partial or
                    // total recovery.
                    case (int)OperationModesIndex.Cooling: //cooling
                        Cooling.Visible = true;
                        Heating.Visible = false;
                        Recovery.Visible = hasPartialRecovery || hasTotalRecovery;
                        break;
                    // Recovery is always hidden in heating-only mode.
                    case (int)OperationModesIndex.Heating: //heating
                        Cooling.Visible = false;
                        Heating.Visible = true;
                        Recovery.Visible = false;
                        break;
                    // Any index other than Cooling or Heating is treated as Both, so both boxes
                    // are shown. Recovery follows the same rule as in cooling-only mode.
                    default: //cooling + heating
                        Cooling.Visible = true;
                        Heating.Visible = true;
                        Recovery.Visible = hasPartialRecovery || hasTotalRecovery;
                        break;
                }
        }

        /// <summary>
        /// Turning part load on fills the first part-load row from the current inputs at once.
        /// Turning it off does nothing here.
        /// </summary>
        void partloadToggle_CheckedChange(object sender, BasicToggleRow.ToggledItem e)
        {
            // The null sender makes BIR_ValueChanged skip all delta checks and run only the
            // part-load sync.
            if (e.Checked) BIR_ValueChanged(null, null);
        }

        /// <summary>
        /// Re-checks part-load operating limits when a part-load grid reports row values. The
        /// sender's parent box's preset decides whether the cooling or the heating limits are
        /// checked.
        /// </summary>
        void partload_RowChanged(object sender, BasicWWPartloadBox.ValidatingRows e)
        {
            // Null Values means no check is run.
            if (e.Values != null)
            {
                // Only the Cooling and Heating presets trigger a check. A box with any other
                // preset is ignored.
                if (((BasicWWbox)((Control)sender).Parent).Preset == BasicWWbox.Presets.Cooling) ValidatePartLoadOperatingLimits(eCalcWhere.cooling);
                if (((BasicWWbox)((Control)sender).Parent).Preset == BasicWWbox.Presets.Heating) ValidatePartLoadOperatingLimits(eCalcWhere.heating);
            }
        }
        #endregion
    }
}
