/*
 * Models a cooling-only air-to-water chiller. Init binds or creates a configuration engine and
 * sets the reference limits in Setup. GetUnitData caches the datasheet in the inherited ke field,
 * keyed by the last commercial code. On a new code it reads the size, loads stored values, pumps
 * and drawing, then can run calcWorkingModes, which passes fixed polynomial coefficients,
 * envelopes and a pump-dependent K coefficient to an AirToWater calculation. DCPXon, set by that
 * run and cleared for fan group J, drives the accessory note in GetNotes. Init must run before
 * GetUnitData or GetEnvelopes, which read unitConfig.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using static PageDocument.Document;
using System.Collections.Generic;

namespace Selection.air_to_water
{
    internal class NSI_CO : _Base
    {
        /// <summary>
        /// Commercial code of the datasheet held in ke; an empty value forces a full reload, so
        /// each failure path resets it to empty and the next call retries.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Read once the size has parsed, then passed to LoadOldValues and to the curve lookup in
        /// calcWorkingModes.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are reset to 400 on each reload; unitVolt selects the pump list, and both
        /// go to the AirToWater calculation.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Set from the plumbing key in loadPlumbingData and read only when pumps exist, to pick
        /// curve column 2 (double) or 1 (single) for the K coefficient.
        /// </summary>
        private bool doublePump;

        /// <summary>
        /// Stand-alone engine: when isEngineLinked is false, this class pushes the commercial code
        /// into the engine on every GetUnitData and GetEnvelopes call, and checking mode binds the
        /// engine to matches.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = "NSI";
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            this.isEngineLinked = false;

            this.Setup();
        }

        /// <summary>
        /// Linked engine: the selection type follows the engine's BindToMatches, and the caller
        /// keeps control of its commercial code, which this class then never overwrites.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = "NSI";
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;

            this.unitConfig = engine;
            this.isEngineLinked = true;

            this.Setup();
        }

        /// <summary>
        /// With these defaults the reference point is 35 °C air and 7 °C water out with a 5 K
        /// difference, giving the 12 °C inlet set in GetUnitData.
        /// </summary>
        private void Setup()
        {
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            this.COOLING_AIR = 35;

            this.COOLING_WATER_OUT_MIN = -06;
            this.COOLING_WATER_OUT_MAX = 15;
            this.COOLING_WATER_OUT = 07;

            this.COOLING_WATER_DT_MIN = 3.5;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;

            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the cached ke is reused and only
            // ClearAndCopyDataButKeepingPumps runs between unitDS and ke; messages left in ke are
            // handed back with a false result.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.ke);
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // The caller's datasheet becomes the cache, and the key is set before any check so
                // the failure branches below can clear it.
                this.ke = unitDS;
                this.oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                ke.UnitSize = unitConfig.GetKey("size");
                // A size that fails to parse leaves no usable data, so the cache key is cleared
                // and nothing further is loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = string.Empty;
                    return false;
                }

                this.unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();

                this.unitVolt = 400;
                this.nominalVolt = 400;

                // Stored values are keyed by unit code and version; a failed load adds a
                // non-clearable DataLoading message.
                if (!ke.LoadOldValues(unitCode, unitVersion, "°"))
                {
                    ke.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    this.oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // Inlet is outlet plus difference, e.g. 7 + 5 = 12 °C.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;

                // The "_SP" suffix is chosen whenever the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must follow ClearData and LoadOldValues, because it adds pump currents to the
                // FLA and LRA values just loaded.
                loadPlumbingData();

                // Coil options R or S, and fan group J below, zero both weights.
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
            }

            // Runs on both the cached and the reloaded path whenever CalculateToo is set.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // ESEER is taken from curve set "1" with an empty version; column 2 is used whenever
            // any pump exists, regardless of doublePump.
            if (ke.CalculationRule == CalculationRules.EN14511_2013)
            {
                ISDIAGRAMS isd;
                zentaVio.Generic.wLetturaCurva(this.unitCode, this.unitConfig.GetKey("size"), string.Empty, out isd, "1");

                if (ke.Results.Cooling.Pumps.Count > 0)
                {
                    ke.GeneralData.Cooling.ESEER = isd.Curv.C[1, 2, 2];
                }
                else
                {
                    ke.GeneralData.Cooling.ESEER = isd.Curv.C[1, 2, 1];
                }
            }

            // Applied after the calculation, so fan group J always suppresses the DCPX note even
            // if the run activated it.
            if (unitConfig.IsValue("fan_group", "J"))
            {
                this.DCPXon = false;
            }

            unitDS = ke;
            // unitDS receives the cache itself; the result is true unless its messages hold
            // errors.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload() 
        {
            return false;
        }

        /// <summary>
        /// A stand-alone engine is given the code first, so the comparison normally matches; a
        /// linked engine matches only if it is already on that code. Otherwise the base result is
        /// used and the extra parameters are dropped.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Empty until a datasheet has been loaded. The only note is the DCPX accessory warning,
        /// which needs both warningOnly and DCPXon.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var result = new List<baseElement>();

            if (ke == null)
            {
                return result;
            }

            if (warningOnly && DCPXon)
            {
                result.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return result;
        }

        #region private members
        /// <summary>
        /// Uses curve set "2" with the unit version, unlike the versionless set "1" used for ESEER.
        /// </summary>
        void calcWorkingModes()
        {
            ISDIAGRAMS isd;
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out isd, "2");

            AirToWater.UnitInfo acData = new AirToWater.UnitInfo();
            acData.Capacity = ke.GeneralData.Cooling.Capacity;
            acData.Power = ke.GeneralData.Cooling.Power;
            acData.Current = ke.GeneralData.Cooling.Current;

            acData.Air_temperature = COOLING_AIR;
            acData.DCPsetpoint = 999999;

            acData.WaterOut_temperature = COOLING_WATER_OUT;
            acData.DT = COOLING_WATER_DT;
            acData.DT_min = COOLING_WATER_DT_MIN;
            acData.DT_max = COOLING_WATER_DT_MAX;

            // With pumps, K comes from the curve table column matching the pump count; without
            // pumps, it comes from the stored water exchanger data.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                if (doublePump)
                {
                    acData.Kcoefficient = Calculator.CalcKcoeff((int)isd.Curv.C[1, 1, 2], isd.Curv.C[1, 2, 2]);
                }
                else
                {
                    acData.Kcoefficient = Calculator.CalcKcoeff((int)isd.Curv.C[1, 1, 1], isd.Curv.C[1, 2, 1]);
                }
            }
            else
            {
                acData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }

            acData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            acData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // The coefficient sets depend on the dry air temperature in ke's results as they stand
            // before Run.
            acData.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            acData.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            acData.envelopes = loadEnvelopes();

            // Nominal and unit voltage are both 400 here, so no voltage correction applies between
            // them.
            var awE = new AirToWater(acData, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            awE.SkipStatusOnErrors = this.SkipStatusOnErrors;
            awE.Run(ke);

            // The run decides whether the DCP low-temperature mode is active; GetUnitData may
            // still clear this for fan group J.
            this.DCPXon = awE.IsDCPactive;
            ke.Messages.AddRange(awE.Messages);
        }

        /// <summary>
        /// Each type has two ten-term sets, chosen by dry temperature below 20 °C; exactly 20 takes
        /// the second set. An unlisted type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] koeffCoolCap = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    if (ke.Results.Cooling.AirExchanger.DryTemperature < 20)
                    { // negative tuning if temperatures below 20°C
                        koeffCoolCap[0] = 1061.01353143689;
                        koeffCoolCap[1] = 34.024781075886;
                        koeffCoolCap[2] = -2.09345562373339;
                        koeffCoolCap[3] = 0.219514570135429;
                        koeffCoolCap[4] = -0.303060393075734;
                        koeffCoolCap[5] = -0.253039115442334;
                        koeffCoolCap[6] = -0.00761972242842215;
                        koeffCoolCap[7] = 0.00217864121502723;
                        koeffCoolCap[8] = 0.00763980920442822;
                        koeffCoolCap[9] = 0.000967421870242996;
                    }
                    else
                    {
                        koeffCoolCap[0] = 1055.25165055928;
                        koeffCoolCap[1] = 34.6500089812006;
                        koeffCoolCap[2] = -2.61871502866846;
                        koeffCoolCap[3] = 0.182688104670116;
                        koeffCoolCap[4] = -0.205083814122577;
                        koeffCoolCap[5] = -0.167928798159569;
                        koeffCoolCap[6] = -0.00499827779484549;
                        koeffCoolCap[7] = 0.00201311025383869;
                        koeffCoolCap[8] = -0.000456381408516226;
                        koeffCoolCap[9] = 0.00100152137786369;
                    }
                    break;

                case ePolyType.CoolingAbsorbed:
                    if (ke.Results.Cooling.AirExchanger.DryTemperature < 20)
                    { // negative tuning if temperatures below 20°C
                        koeffCoolCap[0] = 586.961395404719;
                        koeffCoolCap[1] = 5.42765545636166;
                        koeffCoolCap[2] = 3.22127754178848;
                        koeffCoolCap[3] = 0.00176229675179131;
                        koeffCoolCap[4] = 0.244664656430165;
                        koeffCoolCap[5] = 0.188399063866055;
                        koeffCoolCap[6] = 0.00503251807446021;
                        koeffCoolCap[7] = 0.00203841196635404;
                        koeffCoolCap[8] = -0.00149483599966001;
                        koeffCoolCap[9] = 0.000625881662454498;
                    }
                    else
                    {
                        koeffCoolCap[0] = 589.533439695523;
                        koeffCoolCap[1] = 5.31130174685603;
                        koeffCoolCap[2] = 3.35549488081573;
                        koeffCoolCap[3] = -0.0361734652775097;
                        koeffCoolCap[4] = 0.203939630825501;
                        koeffCoolCap[5] = 0.165109383233372;
                        koeffCoolCap[6] = 0.00766635607385143;
                        koeffCoolCap[7] = 0.00501160538946056;
                        koeffCoolCap[8] = -0.000352625669800037;
                        koeffCoolCap[9] = -5.53049900632596E-05;
                    }
                    break;
            }

            // Every coefficient is scaled down by 1000, e.g. 1061.01353143689 becomes
            // 1.06101353143689.
            for (int i = 0; i <= 9; i++)
            {
                koeffCoolCap[i] /= 1000;
            }

            return koeffCoolCap;
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" loads no pumps and returns early, leaving doublePump at its previous
            // value.
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(this.unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), this.unitVolt);

            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to totals that are already positive; a stored FLA of
                // 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }

            }

            // These five plumbing codes mark a double pump; any other code marks a single pump.
            switch (unitConfig.GetKey("plumbing"))
            {
                case "PB":
                case "PD":
                case "PF":
                case "PH":
                case "PK":
                    doublePump = true;
                    break;
                default:
                    doublePump = false;
                    break;
            }

            // Reached only when a plumbing option was requested, so an empty pump list is reported
            // as a mismatch.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Returns two envelopes. The first coordinate of each point lies in Setup's water outlet
        /// range and the second in its air range, with the low-temperature envelope spanning air
        /// from −10 up to the 20 °C base of the standard one.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            var result = new List<Envelope>();

            var env = new Envelope();

            env.Add(4F, 20.0F);
            env.Add(4, 46.0F);
            env.Add(7, 46.0F);
            env.Add(15F, 42.0F);
            env.Add(15F, 20.0F);
            env.LocalizationTag = "std";
            env.Type = Envelope.EnvelopeType.Standard;

            result.Add(env, eCalcWhere.Cooling);

            env = new Envelope();
            env.Add(4, -10.0F);
            env.Add(4, 20.0F);
            env.Add(15f, 20.0F);
            env.Add(15F, -10.0F);
            env.LocalizationTag = "dcp";
            env.Type = Envelope.EnvelopeType.LowTemperature;
            // The low-temperature envelope stays in the list for fan group J but is marked hidden.
            env.Hide = unitConfig.IsValue("fan_group", "J");

            result.Add(env, eCalcWhere.Cooling);

            return result;

        }

        #endregion        
    }
}
