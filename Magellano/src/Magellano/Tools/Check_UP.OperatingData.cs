/*
 * Keeps the glycol percentages of the Cooling, Recovery and Booster sections of the Check_UP panel
 * consistent, and copies the panel's inputs into a calculator capsule. UpdateGlycolCombos takes
 * the largest minimum glycol required by air temperature across the visible sections and applies
 * it to all three. A section keeps a lower manual value only when it is flagged as manual in its
 * Tag, and in that case a warning is shown. The edited section is then raised to the minimum its
 * water outlet temperature requires, and the notes are updated. SetOperatingData reads the same
 * controls into the capsule's single-mode results, then fills the combined working modes with
 * DeepCopy results of them. The Booster's outer exchanger takes its water conditions from the
 * Recovery controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using zentaVio;
using valnoLio;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using UnitsConversion;
using Unit =  UnitsConversion.Unit;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class Check_UP : BackPanel
    {
        #region Misc


        /// <summary>
        /// Aggiorna il valore di glicole delle tre macchine
        /// </summary>
        private void UpdateGlycolCombos(Generic.eCalcWhere what, double changedTo = double.NaN, bool resetValue = false)
        {
            // Temperatura aria. Prende il minimo glicole richiesto
            double glycolCool = 0, glycolRec = 0, glycolBoo = 0, glycol_valore_minimo = 0, glycol_value = 0;

            // None combo
            if (what == Generic.eCalcWhere.onCoolingAge && Cooling.Glycol.Visible == false)
            {
                // When called for Cooling while its glycol field is hidden, the value is zeroed
                // and the method returns at once: no glycol type, Tag, warning or note is updated,
                // and Recovery and Booster are left as they are.
                Cooling.Glycol.InputValue = 0;
                return;
            }

            // Index 1 of the shared Glycol combo means propylene; every other index, including -1
            // for no selection, falls back to ethylene. The chosen type goes into all three
            // partload boxes before any minimum is computed.
            glycolData.GlycolType glycolsel = glycolData.GlycolType.Ethylene;
            if (Glycol.SelectedIndex == 1)
                glycolsel = glycolData.GlycolType.Propylene;
            Cooling.PartloadBox.GlycolType = glycolsel;
            Recovery.PartloadBox.GlycolType = glycolsel;
            Booster.PartloadBox.GlycolType = glycolsel;

            // A reset clears the manual flag (Tag false) of the section named by what and zeroes
            // its value, so the air minimum computed below overwrites it instead of being treated
            // as a user choice.
            if (resetValue)
            {
                if (what == Generic.eCalcWhere.onCoolingAge)
                {
                    Cooling.Glycol.Tag = false;
                    Cooling.Glycol.InputValue = 0;
                }
                if (what == Generic.eCalcWhere.onRecoveryAge)
                {
                    Recovery.Glycol.Tag = false;
                    Recovery.Glycol.InputValue = 0;
                }
                if (what == Generic.eCalcWhere.onBoosterAge)
                {
                    Booster.Glycol.Tag = false;
                    Booster.Glycol.InputValue = 0;
                }

            }

            // Cleared on every call, so the warning only survives when this call keeps a manual
            // value below the air minimum for the edited section.
            WarningAirGlycolValue = 0;

            // Cooling is checked at both its design and its low air temperature, and the larger
            // minimum wins, so the colder condition governs. A hidden section contributes 0.
            if (Cooling.Visible) // Se la macchina è vista, faccio i calcoli.
                glycolCool = Math.Max(glycolData.GetMinimumGlycolByAir(Cooling.AirTemperature.InputValue.Value, glycolsel), glycolData.GetMinimumGlycolByAir(Cooling.LowAirTemperature.InputValue.Value, glycolsel)); // Ottiene il valore di percentuale minimo di glicole

            // A hidden Recovery section contributes 0 to the combined minimum.
            if (Recovery.Visible) // Se la macchina è vista, faccio i calcoli.
                glycolRec = glycolData.GetMinimumGlycolByAir(Recovery.AirTemperature.InputValue.Value, glycolsel); // Ottiene il valore di percentuale minimo di glicole

            // A hidden Booster section contributes 0 to the combined minimum.
            if (Booster.Visible) // Se la macchina è vista, faccio i calcoli.
                glycolBoo = glycolData.GetMinimumGlycolByAir(Booster.AirTemperature.InputValue.Value, glycolsel); // Ottiene il valore di percentuale minimo di glicole

            // Trovo il minimo glicole richiesto tra le macchine attive. PRIMO CONFRONTO.
            glycol_valore_minimo = Math.Max(glycolCool, Math.Max(glycolRec, glycolBoo)); // Ottiene il valore max tra le macchine per via aria (La macchina sopra potrebbe settare il glicole minimo richiesto)

            // After a user edit, only the edited section's Tag is recomputed. It becomes true
            // (manual) when the value differs from the combined air minimum, and false when it
            // matches. Example: with a minimum of 20, typing 20 gives false and typing 15 gives
            // true.
            if (WarningManualGlycol) // se ho modificato la percentuale di glicole
            {
                if (what == Generic.eCalcWhere.onCoolingAge)
                    if (Cooling.Glycol.InputValue.Value == glycol_valore_minimo) Cooling.Glycol.Tag = false; else Cooling.Glycol.Tag = true;
                if (what == Generic.eCalcWhere.onRecoveryAge)
                    if (Recovery.Glycol.InputValue.Value == glycol_valore_minimo) Recovery.Glycol.Tag = false; else Recovery.Glycol.Tag = true;
                if (what == Generic.eCalcWhere.onBoosterAge)
                    if (Booster.Glycol.InputValue.Value == glycol_valore_minimo) Booster.Glycol.Tag = false; else Booster.Glycol.Tag = true;
            }



            // Ora setto il minimo glicole richiesto su tutte
            // Se il tag è false, la percentuale di glicole viene modificata. La macchina che imposta la percentuale minima di glicole richiesta è l'ultima a ciamare questa funzione
            if ((bool)Cooling.Glycol.Tag && Cooling.Glycol.InputValue.Value < glycol_valore_minimo) // Valore utente minore del minimo richiesto: resta quello utente e segnalo l'avviso
            {
                // Only the edited section records the warning value. Math.Min leaves the user's
                // lower value unchanged: with a manual 10 and a minimum of 25, the value stays 10
                // and WarningAirGlycolValue becomes 25.
                if (what == Generic.eCalcWhere.onCoolingAge) WarningAirGlycolValue = (int)glycol_valore_minimo;
                Cooling.Glycol.InputValue = Math.Min(Cooling.Glycol.InputValue.Value, glycol_valore_minimo);
            }
            else // Altrimenti imposto il minimo richiesto se è maggiore di 0 (se è 0 resta il valore attuale)
            {
                // Covers non-manual sections and manual values at or above the minimum. When the
                // minimum is above 0, the value is overwritten, so a manual 30 with a minimum of
                // 25 drops to 25. When the minimum is 0, the value is left untouched.
                if (glycol_valore_minimo > 0) Cooling.Glycol.InputValue = glycol_valore_minimo;
            }

            if ((bool)Recovery.Glycol.Tag && Recovery.Glycol.InputValue.Value < glycol_valore_minimo) // Valore utente minore del minimo richiesto: resta quello utente e segnalo l'avviso
            {
                // Same rule as for Cooling; the warning is recorded only when Recovery is the
                // edited section.
                if (what == Generic.eCalcWhere.onRecoveryAge) WarningAirGlycolValue = (int)glycol_valore_minimo;
                Recovery.Glycol.InputValue = Math.Min(Recovery.Glycol.InputValue.Value, glycol_valore_minimo);
            }
            else // Altrimenti imposto il minimo richiesto se è maggiore di 0 (se è 0 resta il valore attuale)
            {
                // Same overwrite rule as for Cooling, so Recovery always follows the shared air
                // minimum unless a lower manual value is kept.
                if (glycol_valore_minimo > 0) Recovery.Glycol.InputValue = glycol_valore_minimo;
            }

            if ((bool)Booster.Glycol.Tag && Booster.Glycol.InputValue.Value < glycol_valore_minimo) // Valore utente minore del minimo richiesto: resta quello utente e segnalo l'avviso
            {
                // Same rule as for Cooling; the warning is recorded only when Booster is the
                // edited section.
                if (what == Generic.eCalcWhere.onBoosterAge) WarningAirGlycolValue = (int)glycol_valore_minimo;
                Booster.Glycol.InputValue = Math.Min(Booster.Glycol.InputValue.Value, glycol_valore_minimo);
            }
            else // Altrimenti imposto il minimo richiesto se è maggiore di 0 (se è 0 resta il valore attuale)
            {
                // Same overwrite rule as for Cooling, applied to Booster.
                if (glycol_valore_minimo > 0) Booster.Glycol.InputValue = glycol_valore_minimo;
            }


            // Adeguamento acqua/glicole. test al minimo
            // Ottengo il minimo di ogni macchina con acqua.
            if (what == Generic.eCalcWhere.onCoolingAge)
            {
                // Only the edited section is checked against its water outlet temperature. Its
                // glycol is raised to that minimum if lower, even over a manual value: a manual 10
                // with a water minimum of 15 becomes 15. For the other sections glycol_value stays
                // 0.
                glycol_value = glycolData.GetMinimumGlycolByWater(Cooling.WaterOutTemperature.InputValue.Value, glycolsel);
                Cooling.Glycol.InputValue = Math.Max(Cooling.Glycol.InputValue.Value, glycol_value);
            }
            if (what == Generic.eCalcWhere.onRecoveryAge)
            {
                glycol_value = glycolData.GetMinimumGlycolByWater(Recovery.WaterOutTemperature.InputValue.Value, glycolsel);
                Recovery.Glycol.InputValue = Math.Max(Recovery.Glycol.InputValue.Value, glycol_value);
            }
            if (what == Generic.eCalcWhere.onBoosterAge)
            {
                glycol_value = glycolData.GetMinimumGlycolByWater(Booster.WaterOutTemperature.InputValue.Value, glycolsel);
                Booster.Glycol.InputValue = Math.Max(Booster.Glycol.InputValue.Value, glycol_value);
            }


            // Aggiorno le scritte
            if (glycol_value > 0)
            {
                // A positive water minimum sets only the edited section's note. The air warning is
                // dropped, because the water rule has already lifted the value and its note
                // replaces the alert. The notes of the other sections keep their previous text.
                if (what == Generic.eCalcWhere.onCoolingAge) Cooling.Glycol.TextNote = string.Format(Selection.MinimumGlycolPercentage, glycol_value);
                if (what == Generic.eCalcWhere.onRecoveryAge) Recovery.Glycol.TextNote = string.Format(Selection.MinimumGlycolPercentage, glycol_value);
                if (what == Generic.eCalcWhere.onBoosterAge) Booster.Glycol.TextNote = string.Format(Selection.MinimumGlycolPercentage, glycol_value);

                WarningAirGlycolValue = 0;

            }
            else if (glycol_valore_minimo > 0)
            {
                // With no water minimum but a positive air minimum, all three notes show the air
                // minimum. The edited section's note is then replaced by the alert if a lower
                // manual value was kept. When neither minimum is positive, every note is cleared.
                Cooling.Glycol.TextNote = string.Format(Selection.ChangeAirGlycol, glycol_valore_minimo);
                Recovery.Glycol.TextNote = string.Format(Selection.ChangeAirGlycol, glycol_valore_minimo);
                Booster.Glycol.TextNote = string.Format(Selection.ChangeAirGlycol, glycol_valore_minimo);
                if (WarningAirGlycolValue > 0)
                {
                    if (what == Generic.eCalcWhere.onCoolingAge) Cooling.Glycol.TextNote = string.Format(Selection.alert_MinAirGlycolValue, WarningAirGlycolValue);
                    if (what == Generic.eCalcWhere.onRecoveryAge) Recovery.Glycol.TextNote = string.Format(Selection.alert_MinAirGlycolValue, WarningAirGlycolValue);
                    if (what == Generic.eCalcWhere.onBoosterAge) Booster.Glycol.TextNote = string.Format(Selection.alert_MinAirGlycolValue, WarningAirGlycolValue);

                }
            }
            else
                Cooling.Glycol.TextNote = Recovery.Glycol.TextNote = Booster.Glycol.TextNote = null;

            // The edit flag is consumed here, so Tags are recomputed only on the call that follows
            // a manual change.
            WarningManualGlycol = false;
        }

        #endregion


        #region Selection Settings

        /// <summary>
        /// Writes the panel's current inputs into the fields of unitDS, section by section. As a
        /// side effect it also configures the partload boxes of the sections whose partload toggle
        /// is checked. Each single-mode block must be complete before it is copied into the
        /// combined modes.
        /// </summary>
        private void SetOperatingData(Aldenex.ChillerSelector.Calculator.sCapsule unitDS)
        {
            unitDS.Description = Description_Text.Text;

            // Glicole
            glycolData.GlycolType glycolsel;
            // Local calculator with the shared glycol type. Its GlycolPercentage is reassigned
            // before each section's flow conversion, so each conversion uses that section's own
            // truncated percentage.
            glycolData glyCalc = new glycolData();
            if (Glycol.SelectedIndex == 1)
                glycolsel = glycolData.GlycolType.Propylene;
            else
                glycolsel = glycolData.GlycolType.Ethylene;

            // The glycol choice follows the same index rule as in UpdateGlycolCombos: index 1 is
            // propylene, anything else is ethylene.
            glyCalc.Glycol = glycolsel;

            // setta le preferenze en14511
            if (BottomButtonState(BottomButtons.EN14511))
                unitDS.CalculationRule = MySession.Current.whichEN14511;
            else
                unitDS.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.EUROVENT;

            // Solo se sistema inglese
            if (mSystem_converter.IsMetricLength())
                unitDS.GeneralData.Cooling_Booster.SoundData.PressureDistance = (int)BoxMethod.InputValue.Value; // Prima versione magSel
            else
                unitDS.GeneralData.Cooling_Booster.SoundData.PressureDistance = (int)zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, Unit.Length.Foot, Unit.Length.Meter).Value; // Prima versione magSel


            // --------------------------------------------------------Cooling ONLY (Source per Cooling and Recovery, Cooling and Booster, Cooling and Recovery and Booster)
            unitDS.Results.WorkingModes.CoolingOnly.Cooling = new AirToWaterResults.Data();
            // A fresh results object is created for CoolingOnly, so nothing from a previous call
            // survives, and it is marked to be calculated.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.ToDo = true;

            // Every temperature copied into the capsule is rounded to five decimals.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.AirExchanger.DryTemperature = Math.Round(Cooling.AirTemperature.InputValue.Value, 5);

            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.InletTemperature = Math.Round(Cooling.WaterInTemperature.InputValue.Value, 5);
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.OutletTemperature = Math.Round(Cooling.WaterOutTemperature.InputValue.Value, 5);
            // The Cooling step is inlet minus outlet, which is positive when the water is chilled:
            // 12 in and 7 out give 5. Recovery and Booster use outlet minus inlet instead.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.ThermalStep = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.InletTemperature - unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.OutletTemperature;

            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.GlycolType = glycolsel;
            // The percentage is truncated to an int, so 25.7 becomes 25. glyCalc and the partload
            // box both receive this truncated value.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Glycol = (int)Cooling.Glycol.InputValue.Value;
            glyCalc.GlycolPercentage = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Glycol;

            // Fouling is copied from the Cooling control as entered, without rounding.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Fouling = Cooling.Fouling.InputValue.Value;

            // Height above sea level is fixed at 0, and the same 0 is passed to the Cooling
            // partload box below.
            unitDS.Results.HeightASL = 0; // Default.. Se sarà in più tabs winMain allora prenderà il valore diretto dal campo

            // The low air temperature is stored once at results level, taken from the Cooling
            // controls only.
            unitDS.Results.LowAirTemperature = Cooling.LowAirTemperature.InputValue.Value;

            // Index 1 selects the flow method. The flow is truncated to an int. When glycol is
            // present, Flow_no_glycol is the flow divided by the coefficient at the outlet
            // temperature, again truncated: a flow of 1000 with a coefficient of 1.05 gives 952.
            // With no glycol, Flow_no_glycol equals Flow.
            if (Cooling.CalculationMethod.SelectedIndex == 1)
            {
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow = (int)Cooling.WaterFlow.InputValue.Value;
                if (glyCalc.GlycolPercentage > 0)
                    unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow_no_glycol = (int)(unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow / glyCalc.GetFlowCoefficient(unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.OutletTemperature, true));
                else
                    unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow_no_glycol = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow;
            }
            else
            {
                // Any index other than 1 is treated as the DeltaT method, and both flows are set
                // to 0.
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow = 0;
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow_no_glycol = 0;
            }

            // Part-load data is cleared first, so an unchecked toggle leaves it empty.
            unitDS.Results.WorkingModes.CoolingOnly.Cooling.PartLoadData.Clear();
            if (Cooling.PartloadToggle.Checked)
            {
                Cooling.PartloadBox.GlycolType = glycolsel;
                Cooling.PartloadBox.GlycolValue = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Glycol;
                Cooling.PartloadBox.HeightASL = unitDS.Results.HeightASL;
                Cooling.PartloadBox.Fouling = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Fouling;

                // The box gets the water flow in flow mode, otherwise the thermal step, matching
                // the method chosen above.
                if (Cooling.CalculationMethod.SelectedIndex == 1)
                    Cooling.PartloadBox.WaterFlow = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow;
                else
                    Cooling.PartloadBox.ThermalStep = unitDS.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.ThermalStep;

                // The box's DataRow is read only after its glycol, height, fouling and flow or
                // step have been set from the values above.
                unitDS.Results.WorkingModes.CoolingOnly.Cooling.PartLoadData = Cooling.PartloadBox.DataRow;
            }

            // CoolingOnly is the source for the three combined modes that include Cooling. They
            // receive DeepCopy results of it, so every Cooling field must be set before this
            // point.
            unitDS.Results.WorkingModes.CoolingAndRecovery.Cooling = unitDS.Results.WorkingModes.CoolingOnly.Cooling.DeepCopy();
            unitDS.Results.WorkingModes.CoolingAndBooster.Cooling = unitDS.Results.WorkingModes.CoolingOnly.Cooling.DeepCopy();
            unitDS.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling = unitDS.Results.WorkingModes.CoolingOnly.Cooling.DeepCopy();

            // --------------------------------------------------------Recovery ONLY (Source per Cooling and Recovery, Recovery and Booster, Cooling and Recovery and Booster)
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery = new AirToWaterResults.Data();
            // Recovery gets its own fresh results object, marked to be calculated.
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.ToDo = true;

            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.AirExchanger.DryTemperature = Math.Round(Recovery.AirTemperature.InputValue.Value, 5);
            // Unlike Cooling, Recovery also carries a wet-bulb air temperature.
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.AirExchanger.WetTemperature = Math.Round(Recovery.AirTemperatureWB.InputValue.Value, 5);

            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.InletTemperature = Math.Round(Recovery.WaterInTemperature.InputValue.Value, 5);
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.OutletTemperature = Math.Round(Recovery.WaterOutTemperature.InputValue.Value, 5);
            // Outlet minus inlet: 40 in and 45 out give a step of 5.
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.ThermalStep = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.OutletTemperature - unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.InletTemperature;

            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.GlycolType = glycolsel;
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Glycol = (int)Recovery.Glycol.InputValue.Value;
            // glyCalc now holds Recovery's truncated percentage, which the flow conversion below
            // uses.
            glyCalc.GlycolPercentage = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Glycol;

            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Fouling = Recovery.Fouling.InputValue.Value;

            // Same flow/DeltaT split as for Cooling: index 1 is flow, and every other index is
            // DeltaT with both flows set to 0.
            if (Recovery.CalculationMethod.SelectedIndex == 1)
            {
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow = (int)Recovery.WaterFlow.InputValue.Value;
                if (glyCalc.GlycolPercentage > 0)
                    unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow_no_glycol = (int)(unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow / glyCalc.GetFlowCoefficient(unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.OutletTemperature, true));
                else
                    unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow_no_glycol = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow;
            }
            else
            {
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow = 0;
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow_no_glycol = 0;
            }

            // Cleared first so that an unchecked toggle leaves no part-load rows. Unlike Cooling,
            // no height is passed to this box.
            unitDS.Results.WorkingModes.RecoveryOnly.Recovery.PartLoadData.Clear();
            if (Recovery.PartloadToggle.Checked)
            {
                Recovery.PartloadBox.GlycolType = glycolsel;
                Recovery.PartloadBox.GlycolValue = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Glycol;
                Recovery.PartloadBox.Fouling = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Fouling;

                if (Recovery.CalculationMethod.SelectedIndex == 1)
                    Recovery.PartloadBox.WaterFlow = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow;
                else
                    Recovery.PartloadBox.ThermalStep = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.ThermalStep;

                // The DataRow is read after the box has been configured with Recovery's glycol,
                // fouling and flow or step.
                unitDS.Results.WorkingModes.RecoveryOnly.Recovery.PartLoadData = Recovery.PartloadBox.DataRow;
            }

            // Recovery data is copied into four modes, including BoosterOnly, so the Booster mode
            // also carries the Recovery conditions.
            unitDS.Results.WorkingModes.BoosterOnly.Recovery = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.DeepCopy();
            unitDS.Results.WorkingModes.CoolingAndRecovery.Recovery = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.DeepCopy();
            unitDS.Results.WorkingModes.RecoveryAndBooster.Recovery = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.DeepCopy();
            unitDS.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery = unitDS.Results.WorkingModes.RecoveryOnly.Recovery.DeepCopy();

            // --------------------------------------------------------Booster ONLY (Source per Cooling and Booster, Recovery and Booster, Cooling and Recovery and Booster)
            unitDS.Results.WorkingModes.BoosterOnly.Booster = new WaterToWaterResults.Data();
            // The Booster is a water-to-water result with an outer and an inner exchanger, created
            // fresh on each call.
            unitDS.Results.WorkingModes.BoosterOnly.Booster.ToDo = true;

            // Copio valori da settare su dati geotermico
            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.InletTemperature = Math.Round(Recovery.WaterInTemperature.InputValue.Value, 5);
            // The outer exchanger takes its water temperatures from the Recovery controls, not the
            // Booster ones, and its step is outlet minus inlet.
            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.OutletTemperature = Math.Round(Recovery.WaterOutTemperature.InputValue.Value, 5);
            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.ThermalStep = unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.OutletTemperature - unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.InletTemperature;

            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.GlycolType = glycolsel;
            // The outer glycol and fouling also come from Recovery. glyCalc is not updated here,
            // so only the inner exchanger's percentage feeds a flow conversion.
            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.Glycol = (int)Recovery.Glycol.InputValue.Value;

            unitDS.Results.WorkingModes.BoosterOnly.Booster.OuterExchanger.Fouling = Recovery.Fouling.InputValue.Value;
            // Copio valori da settare su dati utenza
            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.InletTemperature = Math.Round(Booster.WaterInTemperature.InputValue.Value, 5);
            // The inner exchanger takes the Booster's own water temperatures.
            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.OutletTemperature = Math.Round(Booster.WaterOutTemperature.InputValue.Value, 5);
            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.ThermalStep = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.OutletTemperature - unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.InletTemperature;

            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.GlycolType = glycolsel;
            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Glycol = (int)Booster.Glycol.InputValue.Value;
            // glyCalc switches to Booster's truncated percentage before the inner flow conversion.
            glyCalc.GlycolPercentage = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Glycol;

            unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Fouling = Booster.Fouling.InputValue.Value;

            // Index 1 is volumetric flow, converted to Flow_no_glycol the same way as in the other
            // sections.
            if (Booster.CalculationMethod.SelectedIndex == 1)
            {
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow = (int)Booster.WaterFlow.InputValue.Value;
                if (glyCalc.GlycolPercentage > 0)
                    unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow_no_glycol = (int)(unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow / glyCalc.GetFlowCoefficient(unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.OutletTemperature, true));
                else
                    unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow_no_glycol = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow;
            }
            else if (Booster.CalculationMethod.SelectedIndex == 2) // MassFlow
            {
                // Index 2 is mass flow. This branch sets only the method and writes neither Flow
                // nor Flow_no_glycol.
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.MassFlow;
            }
            else
            {
                // Any other index is DeltaT, with both flows set to 0.
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow = 0;
                unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow_no_glycol = 0;
            }

            // Parzializzazioni sotto
            unitDS.Results.WorkingModes.BoosterOnly.Booster.PartLoadData.Clear();
            // Only the box is configured here. Because only index 1 takes the flow branch, mass
            // flow (index 2) passes the thermal step to the box.
            if (Booster.PartloadToggle.Checked)
            {
                Booster.PartloadBox.GlycolType = glycolsel;
                Booster.PartloadBox.GlycolValue = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Glycol;
                Booster.PartloadBox.Fouling = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Fouling;

                if (Booster.CalculationMethod.SelectedIndex == 1) // Portata Volumetrica
                    Booster.PartloadBox.WaterFlow = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow;
                else // Delta T
                    Booster.PartloadBox.ThermalStep = unitDS.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.ThermalStep;
            }

            // These copies are taken after the Booster block and its partload step have run, so
            // they reflect the final Booster state.
            unitDS.Results.WorkingModes.CoolingAndBooster.Booster = unitDS.Results.WorkingModes.BoosterOnly.Booster.DeepCopy();
            unitDS.Results.WorkingModes.RecoveryAndBooster.Booster = unitDS.Results.WorkingModes.BoosterOnly.Booster.DeepCopy();
            unitDS.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster = unitDS.Results.WorkingModes.BoosterOnly.Booster.DeepCopy();
        }
        #endregion

    }
}
