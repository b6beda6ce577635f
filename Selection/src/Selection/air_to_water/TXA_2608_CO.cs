/*
 * Loads and rates one air-cooled, cooling-only chiller from its commercial code. Init creates or
 * adopts a configuration engine, and Setup fixes the cooling limits and reference conditions.
 * GetUnitData fills the shared sAWchiller `ke` from the unit databases once per commercial code,
 * then runs calcWorkingModes. That method feeds polynomials, envelopes and exchanger data into the
 * AirToWater selector and then into the part-load and IPLV routines. When the engine is not
 * linked, the other overrides write their commercial code into the same engine before reading
 * keys, so each call changes engine state that later calls rely on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;
using Generic = zentaVio.Generic;
using Document = PageDocument.Document;

namespace Selection.air_to_water
{
    class TXA_2608_CO : _Base
    {
        /// <summary>
        /// Both voltages are set to 400 on every fresh load in GetUnitData. They are passed to the
        /// selector and to the pump list lookup.
        /// </summary>
        private int unitVolt    ;
        private int nominalVolt ;

        /// <summary>
        /// Cache key for GetUnitData. It is emptied before a fresh load and set again only after
        /// LoadValues succeeds, so a load that fails part way forces a full reload on the next
        /// call.
        /// </summary>
        private string    oldComCode               = string.Empty;
        /// <summary>
        /// Set by Init. It decides whether UpdateCoolTbsTwout takes its limits from the envelopes,
        /// and it is passed on to Calculate_TargetCapacity.
        /// </summary>
        private Generic.eSelectionType selType                  ;
        /// <summary>
        /// Counted by loadPlumbingData and added to the running pump count in TechnicalDocument.
        /// </summary>
        private int       standby_pumps            ;



        /// <summary>
        /// Only unitCode loses the ".UE" suffix; the engine is built from the full unit_code. The
        /// engine is owned here (not linked), so later methods push each commercial code into it
        /// themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType  = sel_type;

            unitConfig      = new ConfigEngine(unit_code);
            // Binding to matches is switched on only for checking selections.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode= commercial_code;

            isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// With a linked engine the caller owns the engine and its commercial code, and no method
        /// here writes CommercialCode. GetEnvelopes and PolynomialSearchKeys then read whatever
        /// code the engine already holds.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode        = engine.UnitCode.Replace(".UE","");
            // The boolean becomes 0 or 1 through Convert.ToSByte and is cast straight to the enum,
            // so the resulting selection type depends on the numeric values of eSelectionType.
            selType         = (Generic.eSelectionType) Convert.ToSByte(engine.BindToMatches);
                        
            unitConfig      = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Called by both Init overloads, so each Init replaces the part-load calculator and resets
        /// every limit. The defaults also define the reference point: water out 7, delta T 5, so
        /// reference water in is 12 and reference air is 35.
        /// </summary>
        void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
                        
            COOLING_AIR_MIN        = -10d;
            COOLING_AIR_MAX        =  45d;
            COOLING_AIR            =  35d;

            COOLING_WATER_OUT_MIN  =   5d;
            COOLING_WATER_OUT_MAX  =  25d;
            COOLING_WATER_OUT      =   7d;

            COOLING_WATER_DT_MIN   =   3d;
            COOLING_WATER_DT_MAX   =  15d;
            COOLING_WATER_DT       =   5d;            

            UnitInfo.Family  = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type    = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Works on two paths. With the same commercial code as the last successful load, the
        /// cached `ke` is reused. With a new code, `ke` becomes unitDS itself and is reloaded from
        /// the databases. Both paths then calculate if asked, and hand `ke` back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Even on the cached path an owned engine gets the code again, because other
                // overrides may have left a different code in it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The databases are not reloaded here. If this copy leaves any messages on
                    // `ke`, the call stops and those messages are returned in unitDS.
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
                // From here `ke` and the caller's object are the same instance, so every later
                // change is visible to the caller.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size is read before the parse check. On a parsing error the method returns
                // false with `ke` still holding uncleared data and no cache key set.
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse stops the load before any data is cleared, so ke
                // keeps only the new reference and no cache key.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Clearing happens only after the code has parsed, so the rates and everything
                // loaded below start from an empty data set.
                ke.ClearData();
                ke.rateItaly        = unitConfig.UnitRateIta;
                ke.rateForeign      = unitConfig.UnitRateExp;

                unitVolt            = 400;
                nominalVolt         = 400;

                //select the database to use based the given options
                if (!ke.LoadValues(/*units dbs*/ unitConfig.GetKey("version"),
                                                 unitConfig.GetKey("version"),
                                                 Generic.BuildDbVersion(unitConfig.GetKey("version"),
                                                                        unitConfig.GetKey("plumbing")),
                                   /*brine   */    string.Empty,
                                   /*plumbing*/    string.Empty,
                                   /*electric*/ unitConfig.GetKey("version"),
                                   /*sound   */ unitConfig.GetKey("version"),
                                   /*envelope*/ unitConfig.GetKey("version"),
                                   /*dims    */ Generic.BuildDbVersion(unitConfig.GetKey("version"),
                                                                       unitConfig.GetKey("plumbing")),
                                   /*format*/   string.Empty)) { return false; }
                // Reached only when LoadValues succeeds, so the next call with this code takes the
                // cached path.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB    = COOLING_AIR;

                // Reference water in is outlet plus delta T, 7 + 5 = 12 with the Setup defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN  = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Gives "VBlock_QEi.jpg" when the technical space is empty, otherwise
                // "VBlock_QEi_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");


                // Must follow LoadValues, because it adds pump currents to the FLA and LRA just
                // loaded. The coil options R and V then blank the weights and refrigerant and oil
                // charges.
                loadPlumbingData();
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

            }

            // Runs on both the cached and the fresh path.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            unitDS = ke;
            // Success means no error messages remain on `ke`; warnings alone do not fail the call.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys that select the polynomial tables. The empty pair
        /// means the class is not initialised, or an owned engine could not parse the code. For an
        /// owned engine this call also changes the engine's current code.
        /// </summary>
        public override Tuple<String, String> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty);  }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string type    = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            return Tuple.Create(type, version);
        }   

        /// <summary>
        /// Expects at least two controls: index 0 is the air temperature box and index 1 is the
        /// water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            //depending on the what machine's options are we need for sure to update these controls
            //other controls, for example related to standby pumps can be updated with applicationOptions
            UpdateCoolTbsTwout(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// After an owned engine takes the code, the first branch always applies. A linked engine
        /// holding a different code falls back to the base class. The extra parameters are not
        /// forwarded in either branch.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists the configurations from the database range that the engine accepts. Each result
        /// pairs the unit code with the unit name followed by the concatenated chosen options.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unit_ret = new List<Tuple<string, string>>();
            DataTable dtab;
            List<string> versionFilter = new List<string>();
            Tuple<int, int> capacity_interval = Tuple.Create(0, 0);

            // Without the air chiller key, or with neither version key below, the result is empty.
            if (!searchedKeys.Contains("air_chiller")) return unit_ret;
            
            if (searchedKeys.Contains("version-highefficiency")) 
                versionFilter.Add("A");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versionFilter.Add("E");

            

            if (versionFilter.Count == 0) return unit_ret;

            for (int k = 0; k < versionFilter.Count; k++) versionFilter[k] = Generic.BuildDbVersion(versionFilter[k]);

            // With Capacity_Asked 100 and tolerance 10 the interval is (90, 110), truncated to
            // whole numbers. With no asked capacity the range search gets (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity_interval = Tuple.Create((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), 
                                                 (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));

            dtab = Generic.FindUnitRange(unitCode, versionFilter.ToArray(), capacity_interval, null, null);

            if (dtab == null || dtab.Rows.Count == 0) return unit_ret;

            // One option list is reused for every row: index 0 receives the row's size and the
            // version slot its version, while all other chosen options stay as the engine holds
            // them.
            List<string> applicationOptions = unitConfig.GetChosenOptions();


            foreach (DataRow row in dtab.Rows)
            {
                applicationOptions[0]                                   = row["Size"].ToString();
                applicationOptions[unitConfig.GetKeyIndex("version")]   = row["Version"].ToString();

                if (unitConfig.CheckConfiguration(applicationOptions))
                    unit_ret.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", applicationOptions.ToArray())));
            }

            return unit_ret;
        }

        /// <summary>
        /// Returns null until a unit has been loaded. The pump count passed on adds the standby
        /// pumps to the running ones, and plumbing code 00 passes no plumbing label.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
															 false, 
                                                             false, 
                                                             false, 
                                                             ke.Results.Cooling.Capacity, 
															 ke.Results.Cooling.AirExchanger.DryTemperature, 
															 ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                             ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                             ke.GeneralData.CoolingCircuit.CircuitNumber,
                                                             ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                             ke.GeneralData.Cooling.AirExchanger.Number,
                                                             ke.GeneralData.WaterExchanger.Connections(),
                                                             unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                                             ke.Results.Cooling.Pumps.Count + standby_pumps,
                                                             ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                             ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                             ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                             ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                             mSystem_converter);
        }

        /// <summary>
        /// Only the glycol warning exists. The list stays empty unless warningOnly is true and
        /// glycol is above 20 percent.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> elements = new List<Document.baseElement>();

            if (ke == null) return elements;

            //add a warning in notes if glycol percentage is above 20%
            if (warningOnly && ke.Results.Cooling.WaterExchanger.Glycol > 20)
                elements.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));

            return elements;
        }

        /// <summary>
        /// Outside checking mode the Setup limits apply. In checking mode the air limits come from
        /// the envelopes' Y extremes and the water outlet limits from their X extremes, across all
        /// cooling envelopes.
        /// </summary>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            double tbox_min  = COOLING_AIR_MIN,
                   tbox_max  = COOLING_AIR_MAX,
                   tbox_def  = COOLING_AIR,
                   twout_min = COOLING_WATER_OUT_MIN,
                   twout_max = COOLING_WATER_OUT_MAX,
                   h         = 0;

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                tbox_min  = envelopes.Min(envelope => envelope.MinY());
                tbox_max  = envelopes.Max(envelope => envelope.MaxY());
                twout_min = envelopes.Min(envelope => envelope.MinX());
                twout_max = envelopes.Max(envelope => envelope.MaxX());
            }

            h = Math.Round(Convert.ToDouble(tbox.value), 5);
            // An out-of-range air temperature resets to the default 35 instead of being clamped.
            // For example, 50 against a maximum of 45 becomes 35.
            if (h < tbox_min | h > tbox_max) tbox.value = tbox_def; // mettiamo la temp. di test sbagliata nelle op. condition se non rientra nel range

            tbox.minimum_value = tbox_min;
            tbox.maximum_value = tbox_max;


            h = Math.Round(Convert.ToDouble(wout_tbox.value), 5);
            // The water outlet is clamped instead: 30 against a maximum of 25 becomes 25, and 3
            // against a minimum of 5 becomes 5.
            if (h < twout_min) wout_tbox.value = twout_min;
            if (h > twout_max) wout_tbox.value = twout_max;

            wout_tbox.minimum_value = twout_min;
            wout_tbox.maximum_value = twout_max;
        }


        /// <summary>
        /// Runs the full-load selection into `ke`, then the target-capacity pass, then the
        /// part-load and energy analysis that the performance calculator mode skips. It ends with
        /// the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            // Both polynomials are loaded while this initialiser runs, so they read the air dry
            // temperature that `ke` holds before Run.
            Aldenex.ChillerSelector.AirToWater select = new Aldenex.ChillerSelector.AirToWater(new Aldenex.ChillerSelector.AirToWater.UnitInfo
            {
                WaterOut_temperature = COOLING_WATER_OUT,

                DT     = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,

                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,

                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            }, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);

            select.IsVBlock = true;
            select.HighPerformanceFan = true;                       //sempre vero su VBlock

            // The selector writes its results into `ke`. Its messages are appended after Run, so
            // HasErrors in GetUnitData also sees selector errors.
            select.SkipStatusOnErrors = SkipStatusOnErrors;
            select.Run(ke);

            this.DCPXon = select.IsDCPactive;
            this.ke.Messages.AddRange(select.Messages);

            //Calculate_TargetCapacity opererà esattamente come se Capacity_Asked fosse stata 0
            var polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            select.Calculate_TargetCapacity(selType, ke, polyKeys.Item1, polyKeys.Item2, 1);


            // eseguo il bny solo nel caso di selezione
            if (CalculationMode == SelectionCalculationMode.PerformanceCalculator) return;

            // ----------- inizio parti calcolate solo lato selexc, non viene calcolato da perfcalc !!!! -------- 

            //Dato che Calculate_TargetCapacity effettua il calcolo della part-load E NON calcola la energy analysis, se necessario procediamo qui 
            if (ke.Results.Cooling.Status && ke.Results.Cooling.Capacity_Asked == 0 && 
                Aldenex.ChillerSelector.partLoad.CanPartload(unitCode,    unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                // part load results
                select.Calculate_Cooling_EnergyAnalysis(ref ke,
                                                        unitCode,    polyKeys.Item1, polyKeys.Item2,
                                                        COOLING_WATER_DT, 1, double.NaN);
            }


            // Every step below reads PartLoadData[0], so it needs at least one row and a valid
            // full-load status.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status) // else part load status su full load false
            {
                // A first row without a delta T takes the full-load water flow, so the part-load
                // routines have a flow to start from.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // With no asked capacity the analysis runs on the catalogue capacity. Otherwise it
                // aims at the asked capacity within its tolerance. Each branch gets its own deep
                // copy of the pumps, so the pump list in `ke` is not altered.
                if (ke.Results.Cooling.Capacity_Asked == 0) // standard energy analysis on full capacity 
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, 
                                        ke.Results.Cooling.PartLoadData,  
                                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, 
                                        COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                        ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps),
                                        Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);
                }
                else  // energy analysis to meet target capacity, which by definition is lower or equal to full load.
                {
                    part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance,
                                                          ke.Results.Cooling.Capacity,
                                                          unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, 
                                                          ke.Results.Cooling.PartLoadData, 
                                                          ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, 
                                                          COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                                          ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps),
                                                          Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);
                }
                // read full load from results
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // A 100 percent first row is overwritten with the selector's full-load
                    // capacity, power and EER, so it matches the main results exactly.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Runs even when the full-load status is false or the list is empty, using the AHRI
            // rule constant and a fresh copy of the pumps.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps),
                                                         Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Only the cooling capacity and cooling absorbed tables take the air dry temperature as
        /// input; any other type gets NaN. The model and version keys come from
        /// PolynomialSearchKeys with the engine's current code.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double input1;
            var polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    input1 = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    input1 = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                                          polyKeys.Item1, polyKeys.Item2,
                                          unitType, 0, input1, 0);
        }

        /// <summary>
        /// Loads the pumps for the plumbing option, adds their currents to the electrical data, and
        /// flags a missing match.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing code 00 means no pumps; standby_pumps then stays at zero.
            if (unitConfig.IsValue("plumbing", "00")) return;


            // The pump list replaces whatever `ke` held and is looked up with the fixed unit
            // voltage.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("plumbing"), unitVolt);


            // For plumbing types D_ and J_ the standby count equals the whole loaded list.
            if (unitConfig.IsValue("plumbing_type", "D_") || 
                unitConfig.IsValue("plumbing_type", "J_"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // FLA and LRA grow only when already positive, so zero stays zero. For example, FLA 50
            // with two pumps of 3 A each becomes 56.
            foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                     ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                     ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // The missing-pump message is not clearable, so it stays on `ke` and can fail
            // GetUnitData.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false });
            }
            
        }

        /// <summary>
        /// The envelope database version is built from the application and version options, not
        /// from version and plumbing as in LoadValues.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), 
                                         Generic.BuildDbVersion(unitConfig.GetKey("application"), 
                                                                unitConfig.GetKey("version")), 
                                                                operationMode, Generic.eCalcWhere.None);
        }
    }
}
