/*
 * Selects and rates an evaporator-less, air-cooled unit from a commercial code. Init either builds
 * a configuration engine or adopts a linked one, then Setup fixes the air and evaporating
 * temperature limits. GetUnitData parses and loads a code only when it differs from the last one
 * (oldComCode), fills the shared ke structure, patches electrics, drawing and weights, and then
 * has calcWorkingModes run an AirToWater calculation with built-in polynomial coefficients and
 * envelopes. TechnicalDocument and GetNotes read ke and DCPXon afterwards, so they reflect the
 * last GetUnitData call.
 */
using System;
using System.Collections.Generic;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;


namespace Selection.air_to_water
{
    class NRL_EL : _Base
    {
        /// <summary>
        /// Version string from the configuration database search; used by LoadOldValues and the
        /// curve read, so it is only valid once a code has been loaded.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set together with nominalVolt to 230 or 400 from the power_supply key; both go to the
        /// AirToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking when the engine binds to matches, otherwise Comparison; UpdateCoolTBS narrows
        /// the air range only in Checking mode.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Commercial code whose data is loaded in ke; an empty value forces the next GetUnitData
        /// call to parse and load again.
        /// </summary>
        private string oldComCode = String.Empty;
        

        #region Standard methods

        /// <summary>
        /// Owns its engine, so isEngineLinked is false and later calls push each new commercial
        /// code into it; BindToMatches is true only for Checking selections.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = "NRL";
            this.selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking) ? true : false;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts a shared engine and derives the selection type from its BindToMatches flag, the
        /// reverse of the other overload; isEngineLinked true stops later methods from overwriting
        /// the engine's commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = "NRL";
            this.selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Comparison);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // These limits feed UpdateCoolTBS, the reference temperatures in ke and
            // calcWorkingModes; the default air value of 35 lies inside -10..46.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_EVAPORATING_MIN = -8;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5;

            // unit info
            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.EvaporatorLess;
            this.UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Two paths: a repeated commercial code reuses the data already in ke, a new one parses,
        /// loads and patches it; both then optionally calculate, and unitDS ends up pointing at ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

            #region configurator
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // carica i valori salvati
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // check errors
                    if (ke.Messages.Count > 0)
                    {
                        // Returns before any calculation, handing the caller the stored messages.
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here ke refers to the caller's structure. oldComCode is set before any
                // early return, and a parse or load failure clears it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size key is read first, and a parse failure is detected afterwards through
                // the engine's message type.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Forgetting the code makes the next call with the same code retry the parse
                    // instead of reusing a half-filled ke.
                    oldComCode = String.Empty;
                    return false;
                }
                
                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();

                // Only the value "1" gives 230 V; any other value, including a missing key, gives
                // 400 V.
                if (unitConfig.GetKey("power_supply") == "1")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }


                // couldn't get old version
                if (!ke.LoadOldValues(unitCode, unitVersion, "°"))
                {
                    // This message is not clearable, and the code is forgotten, so a later call
                    // with the same code loads again and reports the load failure again.
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = String.Empty;
                    return false;
                }

                #region Configurator changes commercial code or structure

                // no fans
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    ke.GeneralData.Electrics.FLA = 0;
                    ke.GeneralData.Electrics.LRA = 0;
                }

                // Cooling Temperatures
                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                // Size bounds are tested in ascending order and the first match wins: size 0500
                // fails 0350 but passes 0650, so it gets the inline-fan drawing; the "_SP" suffix
                // is added whenever the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0650"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("1250"))
                {
                    // Between 0650 and 1250 the drawing depends on version: A or E give exposed
                    // fans, any other version inline fans.
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    {
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                    else
                    {
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }


                
                // Either coil R or S or fan group J zeroes both weights; the two checks are
                // independent.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                #endregion

            }

            #endregion

            // calcWorkingModes sets DCPXon, and the next check then forces it false for fan group
            // J or versions L and E, so this order matters; with CalculateToo false the flag keeps
            // its previous value unless that check clears it.
            if (CalculateToo)
                calcWorkingModes();

            // the control shouldn't be set
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E"))
                DCPXon = false;

            // The caller gets the shared ke structure itself, and the result is true only when ke
            // holds no error messages.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Only the first control is used, as the cooling air temperature box, so ctrls must hold
        /// at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
        }

        /// <summary>
        /// When the engine's code differs from the one requested, which can happen for a linked
        /// engine since it is not overwritten, the base implementation answers; otherwise envelopes
        /// are built for the current configuration. The extra parameters are not used.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode != commercialCode)
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
            else
            {
                return loadEnvelopes();
            }
        }

        /// <summary>
        /// The same three conditions that make GetUnitData clear DCPXon.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Fan group J hides both items. Version L or E without J shows accessibility and hides
            // the DCPX note. Otherwise both follow DCPXon, so with DCPXon true and version A both
            // are shown.
            bool showAccessibility = (!unitConfig.IsValue("fan_group", "J")) && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"));
            bool showDCPX_NOTE = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E"));

            return GetTechnicalDocument(language, unitConfig, "model", showAccessibility, showDCPX_NOTE, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature, ke.Results.Cooling.AirExchanger.DryTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), mSystem_converter);
        }

        /// <summary>
        /// The list is empty when ke is null or warningOnly is false; the only possible entry is
        /// the DCPX accessory note.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> sentence = new List<PageDocument.Document.baseElement>();

            // Check if ke is missing
            if (ke == null)
            {
                return sentence;
            }

            if (warningOnly)
            {
                // WARNING! Text unit specific 

                // dropping off condenser fans
                if (DCPXon)
                {
                    sentence.Add(new PageDocument.Document.FormattedText(String.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return sentence;
        }

        #endregion


        #region Specific methods

        /// <summary>
        /// The value is rounded to five decimals only for the range check, so an in-range value is
        /// left untouched. Example: in Checking mode with version L the maximum drops to 42, so 44
        /// is reset to the default 35; the bounds are written to the control in every case.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minVal = COOLING_AIR_MIN, maxVal = COOLING_AIR_MAX, def = COOLING_AIR;
            double value = Math.Round(tbox.value, 5);

            if(selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                    maxVal = 42;
            }

            if (value < minVal || value > maxVal)
            {
                tbox.value = def;
            }

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Runs on ke after GetUnitData has loaded or restored it, and needs unitVersion from the
        /// load path. It copies the DCP state and calculator messages back into this object and ke.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater.UnitInfo tStandard = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            wLetturaCurva(this.unitCode, unitConfig.GetKey("size"), unitVersion, out ISDIAGRAMS info, "2");


            ke.CalculationRule = CalculationRules.none;

            // Air temperature, evaporating temperature, capacity, power and current describe the
            // reference point that the calculator uses with the polynomial coefficients.
            tStandard.DCPsetpoint = 10;
            tStandard.Evaporating_temperature = COOLING_EVAPORATING;
            tStandard.coeff_capacity = loadPolyData(ePolyType.EvaporatingCapacity);
            tStandard.coeff_power = loadPolyData(ePolyType.EvaporatingAbsorbed);
            tStandard.Capacity = ke.GeneralData.Cooling.Capacity;
            tStandard.Power = ke.GeneralData.Cooling.Power;
            tStandard.Current = ke.GeneralData.Cooling.Current;
            tStandard.Air_temperature = COOLING_AIR;

            tStandard.envelopes = loadEnvelopes();

            // Nominal and unit voltage are always equal here, since both are set from the same
            // power_supply check.
            Aldenex.ChillerSelector.AirToWater tReceive = new Aldenex.ChillerSelector.AirToWater(tStandard, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            tReceive.SkipStatusOnErrors = SkipStatusOnErrors;
            tReceive.Run(ke);

            this.DCPXon = tReceive.IsDCPactive;
            ke.Messages.AddRange(tReceive.Messages);
        }


        /// <summary>
        /// Returns ten coefficients divided by 1000, e.g. a[0] for capacity becomes about 1.2194;
        /// any other polynomial type leaves all ten at zero.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double[] a = new double[10];

            switch (unitType)
            {
                case ePolyType.EvaporatingCapacity:
                    a[0] = 1219.43233729232;
                    a[1] = 29.4793914485309;
                    a[2] = -1.18095266368338;
                    a[3] = 0.349415982634425;
                    a[4] = 0.00379855123825788;
                    a[5] = -0.377262012418073;
                    a[6] = -0.0157740921965156;
                    a[7] = 0.000126825596081893;
                    a[8] = -8.3793412496621E-05;
                    a[9] = 0.00304807660300394;
                    break;

                case ePolyType.EvaporatingAbsorbed:
                    a[0] = 641.172582503385;
                    a[1] = 8.97239040502671;
                    a[2] = -1.99346388424979;
                    a[3] = 0.00209034261390823;
                    a[4] = 0.0016483602400824;
                    a[5] = 0.379685767268821;
                    a[6] = 0.000146961813498912;
                    a[7] = -0.000102820459626578;
                    a[8] = -2.65820819017226E-05;
                    a[9] = -0.00189411588013523;
                    break;
            }

            for (int i = 0; i <= 9; i++)
            {
                a[i] = a[i] / 1000;
            }

            return a;
        }

        /// <summary>
        /// Builds two cooling envelopes whose first coordinate runs from -8 to 15, the evaporating
        /// limits, and whose second is air temperature.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope objEnvelope = new Envelope();

            // Versions ° or L, or size 0800 and above, cap air at 42, matching the 42 maximum that
            // UpdateCoolTBS applies in Checking mode for ° and L; other units reach 46, the
            // cooling air maximum.
            if ((unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L")) || unitConfig.IsSizeEqualToOrGreaterThan("0800"))
            {
                objEnvelope.Add(-8, 10);
                objEnvelope.Add(-8, 35);
                objEnvelope.Add(-6, 38);
                objEnvelope.Add(-3, 42);
                objEnvelope.Add(4, 42);
                objEnvelope.Add(15, 38);
                objEnvelope.Add(15, 10);
            }
            else
            {
                objEnvelope.Add(-8, 10);
                objEnvelope.Add(-8, 35);
                objEnvelope.Add(-6, 42);
                objEnvelope.Add(-3, 46);
                objEnvelope.Add(4, 46);
                objEnvelope.Add(15, 43);
                objEnvelope.Add(15, 10);
            }

            objEnvelope.LocalizationTag = "std";
            objEnvelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
            envelopes.Add(objEnvelope, eCalcWhere.Cooling);

            // A new object is needed because the first envelope has already been added to the
            // list.
            objEnvelope = new Envelope();
            objEnvelope.Add(-8, -10);
            objEnvelope.Add(-8, 10);
            objEnvelope.Add(15, 10);
            objEnvelope.Add(15, -10);
            objEnvelope.LocalizationTag = "dcp";
            objEnvelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
            // The low-temperature region, air -10 to 10, is still returned for fan group J but
            // marked hidden.
            objEnvelope.Hide = unitConfig.IsValue("fan_group", "J");
            envelopes.Add(objEnvelope, eCalcWhere.Cooling);
            
            return envelopes;
        }

        #endregion

    }
}
