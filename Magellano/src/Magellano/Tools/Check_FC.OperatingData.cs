/*
 * Turns the Check_FC panel's cooling and heating inputs into an EnvironmentSet and a
 * UnitSelection, checks them, and stores them in the shared room and unitSelection fields. It also
 * works out the unit's rated powers by running a PerformanceSelector at the conditions held in
 * nominal_data, using the first entry of unitPerformances. Around these steps sit handlers that
 * hold the glycol share at its allowed minimum and show the Cooling or Heating panels for the
 * chosen operation mode, plus helpers that turn a Reynolds score into an icon and a text. The
 * methods share wbAirCalculator, unitPerformances, nominal_data and selector. nominal_data must be
 * filled, for example from NominalDatas.Default, and unitPerformances must hold at least one entry
 * before CalculateNominalPowers runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using zentaVio;
using Aldenex.RalvaNo;
using static Aldenex.RalvaNo.Extensions;
using MetroFramework.Controls;
using Aldenex.Utilities;
using static Aldenex.Utilities.UnitVersion;
using valnoLio;
using Aldenex.ChillerSelector;
#pragma warning disable CS0219 // Variabile assegnata ma il suo valore non viene mai usato

namespace Magellano.Tools
{
    public partial class Check_FC : BackPanel
    {
        #region Evento UpdateGlycolCombos
        /// <summary>
        /// Imposta il glicole sullo scambiatore acqua, rispettando il minimo richiesto
        /// dalla temperatura dell'acqua in ingresso.
        /// </summary>
        void UpdateGlycolCombos(double newValue)
        {
            // The starting zero is always replaced by the minimum that glycolData returns for the
            // current cooling water-in temperature.
            double min = 0;
            // Ethylene is the default type, and only combo index 1 switches it to Propylene. The
            // cooling water-in field must hold a value, because its Value is read directly.
            glycolData.GlycolType type = glycolData.GlycolType.Ethylene;
            if (Glycol.SelectedIndex == 1)
                type = glycolData.GlycolType.Propylene;
            min = glycolData.GetMinimumGlycolByWater(Cooling.WaterInTemperature.InputValue!.Value, type);
            // Values below the minimum are raised to it. For example, if the user enters 10 and
            // the water temperature needs at least 15, then 15 is applied.
            if (newValue < min) newValue = min;

            // Cooling always gets the clamped value. Heating gets the same value only for an
            // unmanaged plant whose type is "2T".
            Cooling.Glycol.InputValue = newValue;
            if (!isPlantManaged && PlantType.SelectedValue.ToString() == "2T")
                Heating.Glycol.InputValue = newValue;
        }
        #endregion
        #region Formatting

        #region Struttura NominalDatas
        /// <summary>
        /// Contiene le condizioni nominali di raffrescamento e riscaldamento
        /// e le potenze calcolate
        /// </summary>
        struct NominalDatas
        {
            /// <summary>
            /// Rated conditions: cooling at 27/19 °C air and 7/12 °C water, heating at 20 °C air
            /// and 45/40 °C water.
            /// </summary>
            public static NominalDatas Default = new NominalDatas(
                /*coolEnabled*/  true,
                /*NECO*/  false,
                /*coolAirTempDB*/  27,
                /*coolAirTempWB*/  19,
                /*coolWaterIn*/  7,
                /*coolWaterOut*/  12,
                /*heatEnabled*/  false,
                /*NEHEA*/ false,
                /*heatAirTemp*/  20,
                /*heatWaterIn*/  45,
                /*heatWaterOut*/  40,
                /*showHeat70*/  true
            );

            /// <summary>
            /// Input conditions. The cool and heat fields are copied into the EnvironmentSet built
            /// by CalculateNominalPowers.
            /// </summary>
            public bool coolEnabled;
            public bool coolNeco;
            public double coolAirTempDB;
            public double coolAirTempWB;
            public double coolWaterIn;
            public double coolWaterOut;
            public bool heatEnabled;
            public bool heatNEHEA;
            public double heatAirTemp;
            public double heatWaterIn;
            public double heatWaterOut;
            public bool showHeat70;
            /// <summary>
            /// Outputs written by CalculateNominalPowers, as whole numbers that come from rounding
            /// or truncating the computed powers.
            /// </summary>
            public int coolTotal;
            public int coolSensible;
            public int heatTotal;
            public int heat70Total;

            /// <summary>
            /// Chaining to the parameterless constructor zeroes every field first, so the four
            /// power totals, which are not parameters, start at 0.
            /// </summary>
            public NominalDatas(bool coolEnabled, bool coolNeco, double coolAirTempDB, double coolAirTempWB, double coolWaterIn, double coolWaterOut, bool heatEnabled, bool NEHEA, double heatAirTemp, double heatWaterIn, double heatWaterOut, bool showHeat70) : this()
            {
                this.coolEnabled = coolEnabled; this.coolNeco = coolNeco; this.heatEnabled = heatEnabled; this.heatNEHEA = NEHEA; this.coolAirTempDB = coolAirTempDB; this.coolAirTempWB = coolAirTempWB; this.coolWaterIn = coolWaterIn; this.coolWaterOut = coolWaterOut; this.heatAirTemp = heatAirTemp; this.heatWaterIn = heatWaterIn; this.heatWaterOut = heatWaterOut; this.showHeat70 = showHeat70;
            }
        }
        #endregion
        #endregion

        #region Formatting

        #region Evento operationMode_ItemChanged
        /// <summary>
        /// Runs when the operation mode combo changes, and does nothing while the combo is hidden.
        /// </summary>
        void operationMode_ItemChanged(object? sender, BasicComboRow.SelectedItem e)
        {
            if (operationMode.Visible)
            {
                // A unit with an electric heater cannot run cooling-only. It shows a warning and
                // moves the selection to index 2, so both panels end up visible.
                if (hasElectricHeater && operationMode.SelectedIndex == 0 && operationMode.Visible)
                {
                    MessageBox.Show(this, valnoLio.RalvaNo.RX_Needs_Heating, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    operationMode.SelectedIndex = 2;
                }

                // Index 0 shows cooling only and index 1 shows heating only. Any other index shows
                // both panels.
                switch (operationMode.SelectedIndex)
                {
                    case 0:
                        {
                            Cooling.Visible = true;
                            Heating.Visible = false;
                        }
                        break;
                    case 1:
                        {
                            Heating.Visible = true;
                            Cooling.Visible = false;
                        }
                        break;
                    default:
                        Heating.Visible = true;
                        Cooling.Visible = true;
                        break;
                }
            }
        }
        #endregion

        #region CalculateNominalPowers
        void CalculateNominalPowers()
        {
            // Builds fresh objects each time, so settings from an earlier selection never carry
            // over into the rated calculation.
            var nominalRoom = new EnvironmentSet();
            var nominalSelection = new UnitSelection();

            // The plant type string picks the pipe arrangement; any type other than the three
            // listed falls back to FourPipe.
            if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T")
                nominalRoom.systemPipesType = UnitSystemPipesType.TwoPipe;
            else if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T_RX")
                nominalRoom.systemPipesType = UnitSystemPipesType.TwoPipeResistance;
            else if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "4T_RX")
                nominalRoom.systemPipesType = UnitSystemPipesType.FourPipeResistance;
            else
                nominalRoom.systemPipesType = UnitSystemPipesType.FourPipe;

            // Power supply and the pipe arrangement come from the form, while every temperature
            // comes from nominal_data.
            nominalRoom.powerSupply = powerSupply;
            nominalRoom.cool.enabled = nominal_data.coolEnabled;
            nominalRoom.cool.temperatureAirDryBulb = nominal_data.coolAirTempDB;
            nominalRoom.cool.temperatureAirWetBulb = nominal_data.coolAirTempWB;
            // The calculator is set to the dry bulb first and then the wet bulb. GetRH reads both
            // values, so this order must be kept.
            wbAirCalculator.SetTempDB(nominalRoom.cool.temperatureAirDryBulb);
            wbAirCalculator.SetTempWB(nominalRoom.cool.temperatureAirWetBulb);
            nominalRoom.cool.relativeHumidity = wbAirCalculator.GetRH();

            nominalRoom.cool.temperatureWaterIn = nominal_data.coolWaterIn;
            nominalRoom.cool.temperatureWaterOut = nominal_data.coolWaterOut;

            nominalRoom.heat.enabled = nominal_data.heatEnabled;
            nominalRoom.heat.temperatureAirDryBulb = nominal_data.heatAirTemp;
            // The heating wet bulb is derived from the rated dry bulb and whatever relative
            // humidity the new EnvironmentSet carries, because this method never assigns
            // heat.relativeHumidity.
            nominalRoom.heat.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(nominalRoom.heat.temperatureAirDryBulb, nominalRoom.heat.relativeHumidity);

            nominalRoom.heat.temperatureWaterIn = nominal_data.heatWaterIn;
            nominalRoom.heat.temperatureWaterOut = nominal_data.heatWaterOut;

            // Uses the first performance entry's cooling nominal airflow when cooling is enabled,
            // and its heating nominal airflow otherwise. The same value is used later to pick the
            // matching result.
            if (nominal_data.coolEnabled)
                nominalSelection.airFlow = unitPerformances[0].cool.nominalAirFlow;
            else
                nominalSelection.airFlow = unitPerformances[0].heat.nominalAirFlow;

            // A positive nominal head marks the unit as ducted. Otherwise installationType keeps
            // the UnitSelection default.
            if (unitPerformances[0].prevalenceNominal > 0)
                nominalSelection.installationType = UnitInstallationType.Ducted;

            // Totals are cleared before the early return and before the selector runs, so a failed
            // or skipped calculation shows zeros rather than old results.
            nominal_data.coolTotal = 0;
            nominal_data.coolSensible = 0;
            nominal_data.heatTotal = 0;
            nominal_data.heat70Total = 0;

            // When cooling, heating and heat70 are all off, there is nothing to compute, so the
            // selector is not built.
            if (!nominal_data.coolEnabled && !nominal_data.heatEnabled && !nominal_data.showHeat70)
                return;

            // The selector is kept in the shared field, and Run must finish before results are
            // read.
            selector = new PerformanceSelector(nominalSelection, nominalRoom, unitPerformances, dbCool, dbHeat, nrPoints, new MeasureSystem(), false);
            selector.Run();

            // Results are read only when the selector reports no error and the first result's
            // runsets are usable.
            if (!selector.error && selector.results[0].runsets.usable)
            {
                // Looks for the runset whose airflow exactly equals the chosen nominal airflow. If
                // none matches, the totals stay 0.
                RunsetResults? resultRunset = selector.results[0].runsets.Find(o => (o.airFlow.value == nominalSelection.airFlow));

                if (resultRunset != null)
                {
                    if (nominal_data.coolEnabled)
                    {
                        // Math.Round with no mode rounds halves to even, so 1234.5 W becomes 1234
                        // and 1235.5 becomes 1236.
                        nominal_data.coolTotal = (int)Math.Round(resultRunset.cool!.powerTotal.value, 0);
                        nominal_data.coolSensible = (int)Math.Round(resultRunset.cool!.powerSensible.value, 0);
                    }
                    if (nominal_data.heatEnabled)
                    {
                        nominal_data.heatTotal = (int)Math.Round(resultRunset.heat!.power.value, 0);
                    }
                }
            }

            // heat70Total comes straight from the catalog nominal power, not from the selector, so
            // it is filled even when the selection failed. The int cast truncates, so 2150.9
            // becomes 2150.
            if (nominal_data.showHeat70)
            {
                nominal_data.heat70Total = (int)unitPerformances[0].heat.nominalPower;
            }
        }
        #endregion

        #region Evento SetOperatingData
        /// <summary>
        /// Returns true only when both limit checks pass and the water temperature pairs are
        /// consistent.
        /// </summary>
        bool SetOperatingData()
        {
            // New objects are built on every call and replace the shared room and unitSelection
            // once they are complete.
            var cEnvironment = new Aldenex.RalvaNo.EnvironmentSet();
            var cUnitSelection = new Aldenex.RalvaNo.UnitSelection();
            var cGlycol = new Aldenex.RalvaNo.Glycol();

            #region Glycol
            // Only index 0 sets the type explicitly. Otherwise cGlycol keeps the Type its
            // constructor gives it.
            if (Glycol.SelectedIndex == 0)
                cGlycol.Type = GlycolType.Ethylene;
            #endregion

            #region Sound
            // Room acoustics and silencer data are included only while the SoundPressure bottom
            // button is active.
            if (BottomButtonState(BottomButtons.SoundPressure))
            {
                cEnvironment.roomDetails = soundParams.ToEnvironmentSetRoomParams();
                cUnitSelection.directionFactor = soundParams.DirectionFactor;
                cUnitSelection.distanceMeasure = soundParams.DistanceFrom;
                cUnitSelection.soundSilencerDischarge = soundParams.DischargeSilencer;
                cUnitSelection.soundSilencerTotal = soundParams.TotalSilencer;
            }
            #endregion

            // Same plant-type-to-pipe mapping as CalculateNominalPowers, with FourPipe for any
            // other type.
            if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T")
                cEnvironment.systemPipesType = UnitSystemPipesType.TwoPipe;
            else if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T_RX")
                cEnvironment.systemPipesType = UnitSystemPipesType.TwoPipeResistance;
            else if (((VersionInfo)ApplicationLabel.SelectedValue).plantType == "4T_RX")
                cEnvironment.systemPipesType = UnitSystemPipesType.FourPipeResistance;
            else
                cEnvironment.systemPipesType = UnitSystemPipesType.FourPipe;
            cEnvironment.powerSupply = powerSupply;

            // Modalità di funzionamento: Raffrescamento - Riscaldamento - Entrambe
            cEnvironment.cool.enabled = Cooling.Visible;
            // A visible Cooling panel means cooling is requested, which is why the operation mode
            // handler toggles visibility.
            if (Cooling.Visible)
            {
                // Rounds to 5 decimal places.
                cEnvironment.cool.temperatureAirDryBulb = Math.Round(Cooling.AirTemperature.InputValue!.Value, 5); // Lavoriamo sulla modalità secca

                if (Cooling.AirCalculationMethod.SelectedIndex == 0) // Lavorare in modalità RH 
                {
                    // RH mode: the user's RH is used and the wet bulb is derived from it.
                    cEnvironment.cool.relativeHumidity = Cooling.RelativeHumidity.InputValue!.Value;
                    cEnvironment.cool.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(cEnvironment.cool.temperatureAirDryBulb, cEnvironment.cool.relativeHumidity);
                }
                else
                { // Lavorare in modo WB
                    // WB mode: the calculator is given the dry bulb and then the wet bulb before
                    // GetRH derives the relative humidity.
                    cEnvironment.cool.temperatureAirWetBulb = Math.Round(Cooling.WetAirTemperature.InputValue!.Value, 5);
                    wbAirCalculator.SetTempDB(cEnvironment.cool.temperatureAirDryBulb);
                    wbAirCalculator.SetTempWB(cEnvironment.cool.temperatureAirWetBulb);
                    cEnvironment.cool.relativeHumidity = wbAirCalculator.GetRH();
                }

                cEnvironment.cool.temperatureWaterIn = Math.Round(Cooling.WaterInTemperature.InputValue!.Value, 5);
                // Index 1 means a fixed water flow. The outlet temperature is set to 0 and the
                // flow is passed to both objects, the selection getting the nullable value as it
                // stands.
                if (Cooling.WaterCalculationMethod.SelectedIndex == 1)
                {
                    cEnvironment.cool.temperatureWaterOut = 0;
                    cEnvironment.cool.waterFlow = Cooling.WaterFlow.InputValue!.Value;
                    cUnitSelection.cool.waterFlow = Cooling.WaterFlow.InputValue;
                    cEnvironment.cool.waterFlowSelected = true;
                }
                else
                {
                    // Temperature mode: the flow is zeroed and marked unselected, so the outlet
                    // temperature drives the calculation.
                    cEnvironment.cool.waterFlow = 0;
                    cEnvironment.cool.waterFlowSelected = false;

                    // Lascia lavorare il calcolo automatico della portata in base alla temperatura
                    cEnvironment.cool.temperatureWaterOut = Math.Round(Cooling.WaterOutTemperature.InputValue!.Value, 5);
                }

                // Any non-zero glycol share turns glycol on, and the shared cGlycol instance then
                // carries the cooling percentage.
                cEnvironment.cool.glycolEnabled = (Cooling.Glycol.InputValue != 0);
                if (cEnvironment.cool.glycolEnabled)
                {
                    // Heating gets its own Glycol instance, so its percentage leaves this one.
                    cGlycol.Percentage = Cooling.Glycol.InputValue!.Value;
                    cEnvironment.cool.glycol = cGlycol;
                }
            }

            // Heating follows the same pattern as cooling, except that the relative humidity is
            // always entered and the wet bulb is always derived.
            cEnvironment.heat.enabled = Heating.Visible;
            if (Heating.Visible)
            {
                cEnvironment.heat.temperatureAirDryBulb = Math.Round(Heating.AirTemperature.InputValue!.Value, 5); // DB
                cEnvironment.heat.relativeHumidity = Math.Round(Heating.RelativeHumidity.InputValue!.Value, 5);
                cEnvironment.heat.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(cEnvironment.heat.temperatureAirDryBulb, cEnvironment.heat.relativeHumidity);

                cEnvironment.heat.temperatureWaterIn = Math.Round(Heating.WaterInTemperature.InputValue!.Value, 5);
                // Index 1 means a fixed heating water flow, with the outlet temperature set to 0.
                if (Heating.WaterCalculationMethod.SelectedIndex == 1)
                {
                    cEnvironment.heat.temperatureWaterOut = 0;
                    cEnvironment.heat.waterFlow = Heating.WaterFlow.InputValue!.Value;
                    cUnitSelection.heat.waterFlow = Heating.WaterFlow.InputValue;
                    cEnvironment.heat.waterFlowSelected = true;
                }
                else
                {
                    cEnvironment.heat.waterFlow = 0;
                    cEnvironment.heat.waterFlowSelected = false;

                    // Lascia lavorare il calcolo automatico della portata in base alla temperatura
                    cEnvironment.heat.temperatureWaterOut = Math.Round(Heating.WaterOutTemperature.InputValue!.Value, 5);
                }

                cEnvironment.heat.glycolEnabled = (Heating.Glycol.InputValue != 0);
                if (cEnvironment.heat.glycolEnabled)
                {
                    // Heating gets a separate Glycol with the same type as cGlycol and its own
                    // percentage.
                    cEnvironment.heat.glycol = new Aldenex.RalvaNo.Glycol { Type = cGlycol.Type, Percentage = Heating.Glycol.InputValue!.Value };
                }
            }

            // Airflow and its tolerance are used only when the field is visible and filled.
            // Otherwise airFlow is set to null.
            if (FanData_AirFlow.Visible && FanData_AirFlow.InputValue != null)
            {
                cUnitSelection.airFlow = FanData_AirFlow.InputValue!.Value;
                cUnitSelection.airFlowTolerance = (double)FanData_AirFlow.Percentage.SelectedItem!;
            }
            else cUnitSelection.airFlow = null;

            // Forced head follows the same rule: it needs a visible, filled field, or it is set to
            // null.
            if (FanData_Heads.Visible && FanData_Heads.InputValue != null)
            {
                cUnitSelection.prevalenceForced = FanData_Heads.InputValue!.Value;
                cUnitSelection.prevalenceTolerance = (double)FanData_Heads.Percentage.SelectedItem!;
            }
            else cUnitSelection.prevalenceForced = null;

            // Keeps the first performance entry's installation type, when there is one.
            if (unitPerformances.Count > 0)
                cUnitSelection.installationType = unitPerformances[0].installationType;

            // Both fields are stored before any check, so they hold the new data even when the
            // method then returns false.
            room = cEnvironment;
            unitSelection = cUnitSelection;

            // The single | makes both CheckLimits calls run, even when the first one fails.
            if (!cEnvironment.CheckLimits() | !cUnitSelection.CheckLimits())
                return false;

            // Cooling in temperature mode must warm the water by more than 0 and at most 9. For
            // example, 7 to 12 gives 5 and passes, 7 to 7 fails, and 7 to 17 gives 10 and fails.
            if (cEnvironment.cool.enabled && !cEnvironment.cool.waterFlowSelected)
            {
                if (cEnvironment.cool.temperatureWaterOut <= cEnvironment.cool.temperatureWaterIn)
                    return false;

                if (cEnvironment.cool.temperatureWaterOut - cEnvironment.cool.temperatureWaterIn > 9 && Cooling.WaterCalculationMethod.SelectedIndex == 0)
                    return false;
            }

            if (cEnvironment.heat.enabled)
            {
                // Heating in temperature mode must cool the water. For example, 45 to 40 passes,
                // but 40 to 45 or 45 to 45 fails.
                if (!cEnvironment.heat.waterFlowSelected && cEnvironment.heat.temperatureWaterOut >= cEnvironment.heat.temperatureWaterIn)
                    return false;

                // The drop from inlet to outlet may not exceed MAX_HEAT_DT when the temperature
                // method is selected.
                if (cEnvironment.heat.temperatureWaterIn - cEnvironment.heat.temperatureWaterOut > MAX_HEAT_DT && Heating.WaterCalculationMethod.SelectedIndex == 0)
                    return false;
            }
          

            // Reached only when every check has passed.
            return true;
        }
        #endregion

        #region Reynolds
        /// <summary>
        /// Ottiene l'immagine rappresentativa dello score del coefficiente di Reynolds
        /// </summary>
        Image GetReynoldsImage(AttributeResult reynolds)
        {
            // The chosen icon is scaled to 16 by 16 before it is returned.
            Image img;
            // Good and InTolerance both show the OK icon; only the remaining values show the alert
            // icon.
            if (reynolds == AttributeResult.Good)
                img = Magellano.Properties.Resources.icoOK;
            else if (reynolds == AttributeResult.InTolerance)
                img = Magellano.Properties.Resources.icoOK;
            else
                img = Magellano.Properties.Resources.icoALERT;
            return Generic.ScaleImage(img, 16, 16);
        }
        /// <summary>
        /// Returns the localized text for the Reynolds score. Good maps to the high text,
        /// InTolerance to the average text, and any other value to the low text.
        /// </summary>
        string GetReynoldsTag(AttributeResult reynolds)
        {
            string stag;
            // The texts are looked up in the FanCoil resource manager for current_language.
            if (reynolds == AttributeResult.Good)
                stag = Common.ResX(Generic.ResourceManagers.FanCoil, "Reynolds_score_high", current_language);
            else if (reynolds == AttributeResult.InTolerance)
                stag = Common.ResX(Generic.ResourceManagers.FanCoil, "Reynolds_score_avg", current_language);
            else
                stag = Common.ResX(Generic.ResourceManagers.FanCoil, "Reynolds_score_low", current_language);
            return stag;
        }
        #endregion
        #endregion
    }
}
