/*
 * Models one air-to-water heat-pump unit for the chiller selector. Init binds a ConfigEngine and
 * Setup fixes the temperature domains, so one Init must run before anything that uses unitConfig.
 * GetUnitData turns a commercial code into catalog data held in ke. It loads that data only when
 * the code differs from oldComCode and otherwise reuses it, then optionally runs calcWorkingModes.
 * That step feeds coefficients from loadPolyData and envelopes from loadEnvelopes to an AirToWater
 * calculator, which sets DCPXon and adds messages. TechnicalDocument and GetNotes read the
 * resulting ke and DCPXon.
 */
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    #region UNIT   ANL-1811  HP   EER CLASS
    /// <summary>
    /// ke, unitConfig, unitCode, DCPXon and isEngineLinked carry state from one call to the next.
    /// The usual order is therefore Init, then GetUnitData, then document or note calls.
    /// </summary>
    class ANL_1811_HP : _Base
    {
        #region     INITIALIZING
        /// <summary>
        /// Supply voltage: 230 when power_supply is "M" and 400 otherwise. It is set on each fresh
        /// load in GetUnitData and passed both to the pump list and to the calculator.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt here. It is passed to AirToWater as a separate
        /// argument beside unitVolt.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Checking or Search. In Checking mode UpdateCoolTWout takes its lower bound from the
        /// cooling envelopes instead of COOLING_WATER_OUT_MIN.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code whose data ke currently holds. Empty means nothing valid is cached, so
        /// the next GetUnitData reloads even for the same code.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Builds a ConfigEngine owned by this instance from the full unit code. Later calls
        /// therefore write each commercial code into the engine themselves.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // Only the lookup code drops ".UE". The engine below still receives unit_code
            // unchanged, while pumps and envelopes are fetched with the stripped unitCode.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            // BindToMatches is turned on only for Checking selections. The other Init reverses
            // this mapping to recover selType.
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code)
            {
                BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking),
                CommercialCode = commercial_code
            };
            // False tells GetUnitData, UpdateOptions and GetEnvelopes to copy each incoming
            // commercial code into unitConfig.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine built elsewhere; its UnitCode and BindToMatches supply unitCode and
        /// selType. Both overloads end in the same state for matching inputs.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Search;
            unitConfig = engine;
            // When linked, this class never writes CommercialCode into the engine, and the engine
            // keeps whatever code it is given elsewhere.
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes the operating domain for each mode as minimum, maximum and default. GetUnitData
        /// derives the reference temperatures from the defaults, and calcWorkingModes passes them
        /// to the calculator.
        /// </summary>
        private void Setup()
        {
            //----- domain area VENTOLA --> acqua
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -10d;
            this.COOLING_WATER_OUT_MAX = 18d;
            this.COOLING_WATER_OUT = 7d;
            this.COOLING_WATER_DT_MIN = 3d;
            this.COOLING_WATER_DT_MAX = 10d;
            this.COOLING_WATER_DT = 5d;
            this.HEATING_AIR_MIN = -10;
            this.HEATING_AIR_MAX = 42;
            this.HEATING_AIR = 7;
            this.HEATING_WATER_OUT_MIN = 25;
            this.HEATING_WATER_OUT_MAX = 50;
            this.HEATING_WATER_OUT = 45;
            this.HEATING_WATER_DT_MIN = 3;
            this.HEATING_WATER_DT_MAX = 10;
            this.HEATING_WATER_DT = 5;
            //
            this.RECOVERY_WATER_OUT_MIN = 35;
            this.RECOVERY_WATER_OUT_MAX = 65;
            this.RECOVERY_WATER_OUT = 50;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;
            //
            // set the unit type
            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;  // air condensed chiller;   other types:  AC EEV DX    AW DS EW EPS XW
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
            return;
        }
        #endregion


        #region     GET UNIT DATA 
        /// <summary>
        /// Returns false as soon as loading fails. Otherwise it returns true unless ke ends with
        /// error messages. On every path past the loading steps unitDS is set to ke before
        /// returning.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {

            // Same code as the last successful load: catalog data is not reloaded, and only the
            // working point is recalculated when CalculateToo is set.
            if (oldComCode == unitDS.CommercialCode)
            {
                // UpdateOptions and GetEnvelopes may have written another code into an unlinked
                // engine since the last call. The cached code is therefore written back before
                // anything reads the engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Calls ClearAndCopyDataButKeepingPumps on unitDS with ke by reference,
                    // keeping the pump lists chosen on the fresh load. If ke then holds any
                    // message, those messages go to unitDS and calculation is skipped.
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
                // ke now holds the caller's unitDS, and the code compared on the next call is
                // updated here. A step below that returns false clears it again, so a failed load
                // is retried for the same code on the next call.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                //
                if (isEngineLinked == false)
                {
                    // An unlinked engine must receive this code before GetKey reads size,
                    // power_supply, plumbing and the other keys below.
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // STEP 1 : calcolo dimensione unità
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops here, before ClearData. ke keeps whatever it
                // held, and oldComCode is cleared.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                // STEP 2 : imposto i dati di lavoro            
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                //
                // STEP 3 : imposto le condizioni di lavoro per il calcolo
                if (unitConfig.GetKey("power_supply") == "M")
                {
                    // Voltage follows only the power_supply key: "M" gives 230 and any other value
                    // gives 400, with both fields taking the same number.
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }
                //
                // set inits values
                if (ke.LoadValues(unitConfig.GetKey("power_supply"),
                                   string.Empty,
                                   unitConfig.GetKey("plumbing"),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("heat_recovery"),
                                   string.Empty,
                                   unitConfig.GetKey("power_supply"),
                                   string.Empty,
                                   zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("plumbing")),
                                   string.Empty) == false)
                {
                    // LoadValues reports failure by returning false, and clearing oldComCode makes
                    // the next call for this code run the whole load again. heat_recovery is
                    // passed twice, with the first copy blanked to an empty string when its value
                    // is "°".
                    oldComCode = string.Empty;
                    return false;
                }
                //
                ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // Reference conditions come from the Setup defaults, not from user input. Cooling
                // inlet is outlet plus DT: 7 + 5 = 12, with outlet 7.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;
                //
                ke.GeneralData.Heating.referenceAirTemperatureDB = this.HEATING_AIR;
                // Wet bulb is set one degree under dry bulb, 7 - 1 = 6 with the defaults.
                ke.GeneralData.Heating.referenceAirTemperatureWB = this.HEATING_AIR - 1d;
                // Heating water enters colder than it leaves: 45 - 5 = 40 inlet for a 45 outlet.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = this.HEATING_WATER_OUT - this.HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = this.HEATING_WATER_OUT;
                //
                // update the dimension image depending on size
                if (unitConfig.IsSizeEqualToOrLessThan("040") == true) // single fan
                {
                    // Size codes are compared through unitConfig. Sizes up to "040" pick the
                    // single-fan drawing, and "_SP" is appended whenever the technical space is
                    // not empty.
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() == true ? "" : "_SP");
                }
                else if (unitConfig.IsSizeLessThan("102") == true)  // twins fans
                {
                    // Covers sizes above "040" and below "102". For example, size "080" with a
                    // non-empty technical space gives FrontFans_Two_SP.jpg.
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() == true ? "" : "_SP");
                }
                else   // inline fans
                {
                    // Every size from "102" upward uses the inline drawing, with the same "_SP"
                    // rule.
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() == true ? "" : "_SP");
                }
                //
                // get plumb data if needed
                loadPlumbingData();
                //
                // check for technicalSpaceExchanger
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Both weights are set to 0 whenever the coil key is "R" or "S", after all
                    // other loading steps.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // STEP 4 : CALCOLO IL CICLO FRIGORIFERO E DEL RECUPERO
            if (CalculateToo == true)
            {
                // Runs on both the cached and the fresh path, so each call with CalculateToo
                // recomputes the working point from the current ke.
                calcWorkingModes();
            }
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Applied after calculation, so it overrides whatever AWSol.IsDCPactive set. With
                // CalculateToo false it acts on the value left from an earlier call.
                DCPXon = false;     // dcp non necessario con recupero --> nell'integrata viene usato il regolatore acqua entrata condensatore
            }
            // check for DCP existence on siz from 30 to 90
            if ((DCPXon == true) & unitConfig.IsSizeEqualToOrGreaterThan("030") & unitConfig.IsSizeEqualToOrLessThan("090"))
            {
                // The & operators evaluate both size checks even when DCPXon is already false.
                // Sizes "030" to "090" end with DCPXon false, the same bounds hasFanSpeedControl
                // tests.
                DCPXon = false;     // no DCP per size minori
            }
            //
            unitDS = ke;
            // The result is false only when ke.Messages holds errors, so messages that are not
            // errors still give true.
            return !ke.Messages.HasErrors();
        }
        #endregion


        #region     GENERIC FUNCTIONS

        public override bool CanPartload()
        {
            // Always false, whatever the size or code.
            return false;   // false -- linear    // true  -- var
        }

        // events called when one of controls change value
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (isEngineLinked == false)
            {
                // Keeps an unlinked engine on the code being edited. GetUnitData writes its own
                // code back before reading the engine again.
                unitConfig.CommercialCode = commercial_code;
            }
            // Only ctrls[0] is read, so the list must hold at least one item. That item is treated
            // as the cooling leaving-water control.
            UpdateCoolTWout(ctrls[0]); // adjust cool TwOut limits
        }

        //---------------------------------------------
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            // For an unlinked engine the code is written first, so the comparison below always
            // holds and this unit's envelopes are returned. A linked engine set to another code
            // falls back to base.GetEnvelopes, which does not receive the parameters array.
            if (isEngineLinked == false) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode)
            { return loadEnvelopes(mode); }
            return base.GetEnvelopes(commercialCode, mode);
        }
        public override bool hasFanSpeedControl()
        {
            // Same size bounds, "030" and "090", that clear DCPXon in GetUnitData.
            return unitConfig.IsSizeInRange("030", "090");
        }
        #endregion


        #region     EXTERNAL FUNCTIONS
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null while ke or unitConfig is null. The figures passed on are whatever the
            // last GetUnitData and calculation left in ke.
            if ((ke == null) | (unitConfig == null)) { return null; }
            return zentaVio.Generic.GetTechnicalDocument(
                   language,
                   unitConfig,
                   "model",
                   DCPXon,
                   DCPXon,
                   false,
                   ke.Results.Cooling.Capacity,
                   ke.Results.Cooling.AirExchanger.DryTemperature,
                   ke.Results.Cooling.WaterExchanger.InletTemperature,
                   ke.Results.Cooling.WaterExchanger.OutletTemperature,
                   ke.Results.Heating.Capacity,
                   ke.Results.Heating.AirExchanger.DryTemperature,
                   ke.Results.Heating.AirExchanger.WetTemperature,
                   ke.Results.Heating.WaterExchanger.InletTemperature,
                   ke.Results.Heating.WaterExchanger.OutletTemperature,
                   ke.GeneralData.CoolingCircuit.CircuitNumber,
                   ke.GeneralData.CoolingCircuit.CompressorNumber,
                   ke.GeneralData.Cooling.AirExchanger.Number,
                   ke.GeneralData.WaterExchanger.Connections(),
                   unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                   ke.Results.Cooling.Pumps.Count(),
                   ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                   ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                   ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                   ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                   mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            // Always returns a list: it is empty when ke is null or warningOnly is false.
            List<baseElement> _res = new List<baseElement>();
            if (ke == null) { return _res; }
            if (warningOnly == true)
            {
                // The only note produced is the DCPX accessory warning, with "DCPX" formatted into
                // the localized note_accessoryNeeded text for the requested language.
                if (DCPXon == true)
                {
                    _res.Add(new FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }
            return _res;
        }
        #endregion


        #region     SUPPORT FUNCTIONS

        //----- aggiorno il DT del parametro
        private void UpdateCoolTWout(control_item tbox)
        {
            // Edits the control in place. Its value is rounded to 5 decimals before comparing, and
            // its minimum and maximum are then rewritten.
            double _t_min = COOLING_WATER_OUT_MIN;
            double _t_max = COOLING_WATER_OUT_MAX;
            double _t_opt = COOLING_WATER_OUT;
            double _t = Math.Round(tbox.value, 5);
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // In Checking mode the lower bound becomes the smallest MinX over the cooling
                // envelopes. The upper bound stays COOLING_WATER_OUT_MAX in both modes.
                _t_min = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling).Min(envelope => envelope.MinX());
            }
            if ((_t < _t_min) | (_t > _t_max))
            {
                // Out-of-range values are reset to the default, not clamped: 20 exceeds 18 and
                // becomes 7, and so does -12, which is below -10.
                tbox.value = _t_opt;
            }
            // Limits are written even when the value was already inside them, so the control
            // carries the current range after every call.
            tbox.minimum_value = _t_min;
            tbox.maximum_value = _t_max;
        }

        // This function run AWS calculation using ANL-1811-HP  environment
        private void calcWorkingModes()
        {
            // set cooling data
            var _coolingData = new Aldenex.ChillerSelector.AirToWater.UnitInfo()
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = this.COOLING_AIR,
                WaterOut_temperature = this.COOLING_WATER_OUT,
                DT = this.COOLING_WATER_DT,
                DT_min = this.COOLING_WATER_DT_MIN,
                DT_max = this.COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling)
            };
            // set heating data
            var _heatingData = new Aldenex.ChillerSelector.AirToWater.UnitInfo()
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,
                Air_temperature = this.HEATING_AIR,
                WaterOut_temperature = this.HEATING_WATER_OUT,
                DT = this.HEATING_WATER_DT,
                DT_min = this.HEATING_WATER_DT_MIN,
                DT_max = this.HEATING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity),
                coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed),
                envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating)
            };
            // set heat recovery data
            var _recoveryData = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            // Every coefficient set here and above is chosen from temperatures already in
            // ke.Results, read before AWSol.Run is called. Heating uses Kcoefficient2 where
            // cooling uses Kcoefficient. Without recovery the calculator gets an empty UnitInfo
            // and no recovery coefficients are loaded.
            if (ke.Results.Recovery.ToDo)
            {
                // Recovery is described by capacity and water side only. After this block the
                // calculator is built with null in its second slot and run on ke; DCPXon is then
                // taken from IsDCPactive and the calculator's messages are appended to
                // ke.Messages.
                _recoveryData = new Aldenex.ChillerSelector.AirToWater.UnitInfo()
                {
                    Capacity = ke.GeneralData.Recovery.Capacity,
                    WaterOut_temperature = this.RECOVERY_WATER_OUT,
                    DT = this.RECOVERY_WATER_DT,
                    DT_min = this.RECOVERY_WATER_DT_MIN,
                    DT_max = this.RECOVERY_WATER_DT_MAX,
                    Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient,
                    Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow,
                    Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow,
                    coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity)
                };
            }
            // set AWS calculator
            var AWSol = new Aldenex.ChillerSelector.AirToWater(_coolingData, null, _heatingData, _recoveryData, nominalVolt, unitVolt, ke.CalculationRule)
            {
                SkipStatusOnErrors = SkipStatusOnErrors
            };
            // run AWS calculation
            AWSol.Run(ke);

            // assign DCP condition
            DCPXon = AWSol.IsDCPactive;

            // add AWS messages
            ke.Messages.AddRange(AWSol.Messages);
        }

        // sets the poly data for the given mode
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            // Ten coefficients, all zero for a type without a case. Every value set below is
            // divided by 1000 in the loop at the end, so 1252.4354807793200000 is returned as
            // about 1.2524.
            double[] _val = new double[10];
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    _val[0] = 1252.4354807793200000;
                    _val[1] = 31.0699951621247000;
                    _val[2] = -8.8566732290433800;
                    _val[3] = -0.1982487237530300;
                    _val[4] = -0.3520587917737600;
                    _val[5] = -0.0974576636170789;
                    _val[6] = 0.0016265023336687;
                    _val[7] = 0.00263503188507623;
                    _val[8] = 0.00156749052751294;
                    _val[9] = 0.000910232992727909;
                    break;
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    // Cooling power uses one set when the dry-bulb air in ke.Results is above 7
                    // and another at or below 7.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature > 7d)
                    {
                        _val[0] = 409.5143935498620000;
                        _val[1] = 10.8748251068973000;
                        _val[2] = -0.1063433574834640;
                        _val[3] = -0.8901714362401620;
                        _val[4] = 0.3001282085470160;
                        _val[5] = 0.7491749139740070;
                        _val[6] = 0.0217322049556760;
                        _val[7] = 0.000395575862471514;
                        _val[8] = -0.00543858830299491;
                        _val[9] = -0.00923539667987321;
                    }
                    else
                    {
                        _val[0] = 441.9073591293580000;
                        _val[1] = 3.7947036752534500;
                        _val[2] = 0.7130207417380750;
                        _val[3] = -0.2854349207312870;
                        _val[4] = -0.1690881979342980;
                        _val[5] = 0.7723913914162050;
                        _val[6] = 0.00448083257671642;
                        _val[7] = 0.0104639181628406;
                        _val[8] = 0.00311542005873586;
                        _val[9] = -0.0101518880468821;
                    }
                    break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // Three heating bands on dry-bulb air: below 2, from 2 up to but not including
                    // 4, and 4 or more.
                    if (ke.Results.Heating.AirExchanger.DryTemperature < 2d) // < 2°C
                    {
                        _val[0] = 1109.3060766892300000;
                        _val[1] = 38.8766300574776000;
                        _val[2] = -16.2601755048591000;
                        _val[3] = -0.0462347680666671;
                        _val[4] = -1.1258501944140300;
                        _val[5] = 0.2546473132446950;
                        _val[6] = 0.0025252526051789500;
                        _val[7] = 0.0007273732936603500;
                        _val[8] = 0.0130683579710923000;
                        _val[9] = -0.0017404877489908200;
                    }
                    else if (ke.Results.Heating.AirExchanger.DryTemperature < 4d) // < 4°C
                    {
                        _val[0] = 973.3478265591640000;
                        _val[1] = -519.8397598585520000;
                        _val[2] = 26.0997163378803000;
                        _val[3] = 210.1285711674070000;
                        _val[4] = -2.3008572033575000;
                        _val[5] = -0.6620000464932110;
                        _val[6] = -22.1666666474684000;
                        _val[7] = 0.0171428591827861;
                        _val[8] = 0.0260000005645650;
                        _val[9] = 0.00480000035063247;
                    }
                    else
                    {
                        _val[0] = 1016.7501646083200000;
                        _val[1] = 49.2813767232317000;
                        _val[2] = -11.1594564625718000;
                        _val[3] = -1.0119756971438400;
                        _val[4] = -0.4200914858465630;
                        _val[5] = 0.2467130502007700;
                        _val[6] = 0.0304827946899521;
                        _val[7] = -0.00483963573455667;
                        _val[8] = 0.0021550498012102500;
                        _val[9] = -0.0022857141597025300;
                    }
                    break;
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    // The first set covers sizes below "040" and size "050", while every other
                    // size, including "040" itself, takes the second. The | evaluates both checks.
                    if (unitConfig.IsSizeLessThan("040") | unitConfig.IsSizeEqualTo("050"))
                    {
                        _val[0] = -3683.7289106402700000;
                        _val[1] = 0.4360801019974400;
                        _val[2] = 319.9999990552800000;
                        _val[3] = 0.0224067694443121;
                        _val[4] = -0.0000000698296511769992;
                        _val[5] = -7.6799999858269800;
                        _val[6] = -0.00113802985218969;
                        _val[7] = 0.00000000484762001993957;
                        _val[8] = 0.000000000331158404206553;
                        _val[9] = 0.0639999998803810000;
                    }
                    else
                    {
                        _val[0] = -4883.7290159958400000;
                        _val[1] = 0.4360894952357730000;
                        _val[2] = 418.6666693142840000;
                        _val[3] = 0.0224074643157735;
                        _val[4] = -0.000000663097017415891;
                        _val[5] = -10.2400000098910000;
                        _val[6] = -0.0011380298520871000;
                        _val[7] = -0.0000000115024165228338;
                        _val[8] = 0.00000000894102831682249;
                        _val[9] = 0.0853333331753102;
                    }
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    // Air up to 25 uses one set. Above that, the same two sets alternate on the
                    // recovery outlet temperature, with a threshold of 50 up to 30, 55 up to 40
                    // and 60 above. For example, air 35 and outlet 52 give the first of the pair,
                    // since 52 < 55.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature <= 25d)
                    {
                        _val[0] = 1.00728786614532000;
                        _val[1] = 1.18211051362441000;
                        _val[2] = 1.10885273495018000;
                        _val[3] = -1.09110256404907000;
                        _val[4] = 3.00067607917845000;
                        _val[5] = 2.18879980362129000;
                        _val[6] = 0.00341794871758610;
                        _val[7] = 0.02928117216118670;
                        _val[8] = -0.14256825149493200;
                        _val[9] = 0.01391885573972730;
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 30d)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 50d)
                        {
                            _val[0] = -21215.36967287090000;
                            _val[1] = -82.63972862580450;
                            _val[2] = 2041.67238254446000;
                            _val[3] = -0.60144698883692100;
                            _val[4] = 1.82658983736496000;
                            _val[5] = -55.18301423636690000;
                            _val[6] = 0.01016765272815310;
                            _val[7] = -0.01880171157459790;
                            _val[8] = -0.00301884992632408;
                            _val[9] = 0.49818606213499100;
                        }
                        else
                        {
                            _val[0] = 6588.37042263536000;
                            _val[1] = -224.41294682818700;
                            _val[2] = -127.40093126800600;
                            _val[3] = 1.80229083905925000;
                            _val[4] = 5.71062671594763000;
                            _val[5] = -0.26331854912189300;
                            _val[6] = -0.00767575145611005;
                            _val[7] = -0.00988266704800146;
                            _val[8] = -0.07455111114156740;
                            _val[9] = 0.04889827189928290;
                        }
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 40d)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 55d)
                        {
                            _val[0] = -21215.36967287090000;
                            _val[1] = -82.63972862580450;
                            _val[2] = 2041.67238254446000;
                            _val[3] = -0.60144698883692100;
                            _val[4] = 1.82658983736496000;
                            _val[5] = -55.18301423636690000;
                            _val[6] = 0.01016765272815310;
                            _val[7] = -0.01880171157459790;
                            _val[8] = -0.00301884992632408;
                            _val[9] = 0.49818606213499100;
                        }
                        else
                        {
                            _val[0] = 6588.37042263536000;
                            _val[1] = -224.41294682818700;
                            _val[2] = -127.40093126800600;
                            _val[3] = 1.80229083905925000;
                            _val[4] = 5.71062671594763000;
                            _val[5] = -0.26331854912189300;
                            _val[6] = -0.00767575145611005;
                            _val[7] = -0.00988266704800146;
                            _val[8] = -0.07455111114156740;
                            _val[9] = 0.04889827189928290;
                        }
                    }
                    else // > 40°C
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 60d)
                        {
                            _val[0] = -21215.36967287090000;
                            _val[1] = -82.63972862580450;
                            _val[2] = 2041.67238254446000;
                            _val[3] = -0.60144698883692100;
                            _val[4] = 1.82658983736496000;
                            _val[5] = -55.18301423636690000;
                            _val[6] = 0.01016765272815310;
                            _val[7] = -0.01880171157459790;
                            _val[8] = -0.00301884992632408;
                            _val[9] = 0.49818606213499100;
                        }
                        else
                        {
                            _val[0] = 6588.37042263536000;
                            _val[1] = -224.41294682818700;
                            _val[2] = -127.40093126800600;
                            _val[3] = 1.80229083905925000;
                            _val[4] = 5.71062671594763000;
                            _val[5] = -0.26331854912189300;
                            _val[6] = -0.00767575145611005;
                            _val[7] = -0.00988266704800146;
                            _val[8] = -0.07455111114156740;
                            _val[9] = 0.04889827189928290;
                        }
                    }
                    break;
                // Any other type leaves the array all zero, which the loop below returns
                // unchanged.
                default:
                    {
                        break;
                    }
            }
            // Scales all ten values by 1/1000 before they reach UnitInfo.
            for (int _n = 0; _n <= 9; _n++)
            {
                _val[_n] = _val[_n] / 1000.0;
            }
            return _val;
        }

        // sets the pump list
        private void loadPlumbingData()
        {
            // A plumbing value of "°" means no pump list is loaded, Electrics is left as it is and
            // no PumpMissedMatch message is added.
            if (unitConfig.IsValue("plumbing", "°")) { return; }
            //
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(
                                               unitCode,
                                               unitConfig.GetKey("size"),
                                               unitConfig.GetKey("model"),
                                               null,
                                               unitConfig.GetKey("plumbing"),
                                               unitVolt);
            // Heating receives the result of DeepCopy on the cooling list, not the cooling list
            // reference itself.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            foreach (pumpData _pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added to FLA and LRA only when they are
                // already positive, so a zero rating stays zero; FLA 40 with two pumps of 3
                // becomes 46. This runs once per fresh load, because the cached path keeps the
                // pumps without calling here.
                if (ke.GeneralData.Electrics.FLA > 0d) { ke.GeneralData.Electrics.FLA += _pump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0d) { ke.GeneralData.Electrics.LRA += _pump.MaximumInputCurrent; }
            }
            // When ke.Results.hasPumps() is false after loading, a PumpMissedMatch message is
            // added with Clearable false.
            if (ke.Results.hasPumps() == false)
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage(){
                    message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, 
                    Clearable = false
                });
            }
        }

        // sets the envelopes in correlation to the mode
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            //----- carico inviluppi correnti
            List<Aldenex.ChillerSelector.Calculator.Envelope> _envs = zentaVio.Generic.LoadEnvelopes(
                                                             unitCode,
                                                             unitConfig.GetKey("size"),
                                                             unitConfig.GetKey("application"),
                                                             operationMode);
            // Only for heat_recovery "D": the first envelope tagged "dcp" is merged into the first
            // Standard envelope and then removed, leaving one fewer envelope.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Aldenex.ChillerSelector.Calculator.Envelope _dcp = _envs.Find(env => env.Tag == "dcp");
                Aldenex.ChillerSelector.Calculator.Envelope _std = _envs.Find(env => env.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard);
                // The & evaluates both null tests; if either envelope was not found, the list is
                // returned as loaded.
                if ((_std != null) & (_dcp != null))
                {
                    _std.MergeWith(_dcp);
                    _envs.Remove(_dcp);
                }
            }
            //
            return _envs;
        }
        #endregion
    }
    #endregion
}
