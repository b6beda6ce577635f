/*
 * Sets up and calculates an evaporator-less, air-condensed unit from a commercial code parsed by a
 * ConfigEngine. Either Init overload must run first, because it binds the engine, sets the
 * selection type and fills the default temperature ranges. GetUnitData loads the unit's data only
 * when the commercial code changes. It then runs calcWorkingModes, which feeds polynomials and
 * envelopes into an AirToWater worker and stores the worker's DCPXon flag. TechnicalDocument and
 * GetNotes read that flag and the results, so they reflect the last calculated GetUnitData call.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Linq;
using AirToWater = Aldenex.ChillerSelector.AirToWater;

namespace Selection.air_to_water
{
    internal class NRB_1411_EL : _Base
    {
        /// <summary>
        /// Set to 400 on each fresh load together with nominalVolt, so the worker always receives
        /// equal nominal and unit voltages.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Commercial code of the last load; it is cleared whenever a load fails, so that the next
        /// call with the same code loads again.
        /// </summary>
        private string oldComCode = string.Empty;
        private int nominalVolt;
        /// <summary>
        /// Decides whether UpdateCoolTBS and UpdateCoolTev take their limits from the envelopes
        /// (Checking) or from the fixed defaults.
        /// </summary>
        private Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Only the stored unitCode loses ".UE"; the engine still receives the full unit_code,
            // while the polynomial and envelope lookups use the stripped one.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Checking binds to matches; the engine overload reads this flag back to rebuild the
            // selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // When false, this class owns the engine and pushes each incoming commercial code into
            // it before reading keys; when true, the caller's engine keeps its own code.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // These are the fallback limits and the reference values that UpdateOptions and
            // calcWorkingModes use.
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_EVAPORATING_MIN = -15;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.EvaporatorLess;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // For an unchanged code the earlier data is reused; with CalculateToo, messages left
            // over from the earlier run return false before any recalculation.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new code makes unitDS the working data and records its code before anything
                // can fail.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // A parsing error on the commercial code stops the load; oldComCode is reset, so
                // the next call with the same code loads the data again.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // The data is cleared only after the code has parsed successfully.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // "version" fills most key slots, and the database version combines version with
                // fan_group; a failed load resets oldComCode.
                if (!ke.LoadValues(
                        unitConfig.GetKey("version"),
                        Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
                        string.Empty, string.Empty, string.Empty,
                        unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"), unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;

                // Four air exchangers select the 2B drawing. Otherwise C decides the letter: C =
                // 2380 gives 2380 % 1190 = 0, so "i" (VBlock_QEi.jpg), while C = 2000 gives "e".
                // "_SP" is appended when the technical space is not empty.
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName =
                        string.Format("VBlock_2B{0}{1}.jpg", "00", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName =
                        string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // For coils I, R, S or V, the weights are set to 0 and the gas and oil charges to
                // null.
                if (unitConfig.IsValue("coil", "I") ||
                    unitConfig.IsValue("coil", "R") ||
                    unitConfig.IsValue("coil", "S") ||
                    unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J zeroes only the weights and leaves the charges unchanged.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0;
                }
            }

            // Both the cached and the fresh path reach this point unless they returned early.
            if (CalculateToo)
                calcWorkingModes();

            unitDS = ke;
            // Success means that no error message was recorded, including messages the worker
            // added.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Returns the "model" and "version" keys, or two empty strings when the class is not
        /// initialised or the code fails to parse. On an unlinked engine, this call also changes
        /// the engine's current code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string size = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            return Tuple.Create(size, version);
        }

        /// <summary>
        /// ctrls must hold at least two items: index 0 is the air temperature and index 1 the
        /// evaporating temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTev(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // On an unlinked engine the code was just assigned, so this branch is normally taken;
            // a linked engine holding another code defers to the base class.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or for version L, E or N.
            return unitConfig.IsValue("fan_group", "J") ||
                (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // Fan group J forces both flags off. Otherwise, with version L and DCPXon true,
            // FastControl is true and DCPXin is false; with another version and DCPXon true, both
            // are true.
            bool FastControl = unitConfig.IsValue("fan_group", "J") ? false : (DCPXon ||
                                (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));
            bool DCPXin = unitConfig.IsValue("fan_group", "J") ? false : ((!unitConfig.IsValue("version", "L") &&
                                !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")) && DCPXon);

            return Generic.GetTechnicalDocument(language, unitConfig, "model", FastControl, DCPXin, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature,
                ke.Results.Cooling.AirExchanger.DryTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
            if (ke == null)
                return notes;

            // Only warnings produce notes, so a call with warningOnly false returns an empty list.
            if (warningOnly)
            {
                if (DCPXon)
                    notes.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // A dry temperature of -12 adds the XLA note; -10 does not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    notes.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return notes;
        }

        private void UpdateCoolTBS(control_item tbox)
        {
            // Rounding to 5 decimals keeps tiny floating errors from pushing a boundary value out
            // of range.
            double min = COOLING_AIR_MIN, max = COOLING_AIR_MAX, nominal = COOLING_AIR, value = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode the limits become the widest Y span across all cooling
                // envelopes; an empty envelope list makes Min throw.
                var limits = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = limits.Min(envelope => envelope.MinY());
                max = limits.Max(envelope => envelope.MaxY());
            }

            // For example, 55 in Selection mode lies outside -20 to 50, so it resets to 35.
            if (value < min || value > max)
                tbox.value = nominal;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTev(control_item tbox)
        {
            // Same flow as UpdateCoolTBS, but it uses the envelopes' X span and the evaporating
            // defaults (-15 to 15, nominal 5).
            double min, max, nominal, value = Math.Round(tbox.value, 5);

            min = COOLING_EVAPORATING_MIN;
            max = COOLING_EVAPORATING_MAX;
            nominal = COOLING_EVAPORATING;

            if (selType == Generic.eSelectionType.Checking)
            {
                var limits = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = limits.Min(envelope => envelope.MinX());
                max = limits.Max(envelope => envelope.MaxX());
            }

            if (value < min || value > max)
                tbox.value = nominal;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void calcWorkingModes()
        {
            // Only data is filled; the other three inputs are passed to the worker as null.
            AirToWater.UnitInfo data, noSupcData = null, halfData = null, noSupcHalfData = null;
            
            data = new AirToWater.UnitInfo()
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                Evaporating_temperature = COOLING_EVAPORATING,

                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),

                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling),
            };

            AirToWater worker = new AirToWater(data, noSupcData, halfData, noSupcHalfData,
                             nominalVolt, unitVolt, ke.CalculationRule);
            worker.IsVBlock = true;
            worker.SkipStatusOnErrors = SkipStatusOnErrors;
            worker.Run(ke);

            // The worker's DCP state becomes DCPXon, which TechnicalDocument and GetNotes read
            // later.
            DCPXon = worker.IsDCPactive;

            ke.Messages.AddRange(worker.Messages);
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double sink_in_temp;
            // Both cooling polynomial types are keyed on the current dry air temperature; any
            // other type gets NaN.
            if (unitType == Generic.ePolyType.CoolingCapacity || unitType == Generic.ePolyType.CoolingAbsorbed)
                sink_in_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
            else
                sink_in_temp = double.NaN;

            // Passing the engine's own code leaves an unlinked engine's code unchanged.
            var keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            var values = Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0,
                sink_in_temp, 0);

            return values;
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelopes are keyed by the stripped unitCode, the size key and the same combined
            // version/fan_group database version that GetUnitData uses.
            List<Envelope> envelopes = Generic.LoadEnvelopes(
                        unitCode, unitConfig.GetKey("size"),
                        Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), operationMode
                    );

            return envelopes;
        }
    }
}
