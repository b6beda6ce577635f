/*
 * Selection logic for an air-cooled, cooling-only chiller model: it binds a configuration engine
 * to a commercial code, fills the shared data set ke from the unit database, and runs the
 * performance and part-load calculations. Init sets up the engine, either its own or one supplied
 * by the caller, and then Setup fixes the design limits and unit info. GetUnitData must run before
 * calcWorkingModes, TechnicalDocument and GetNotes, which all read ke. The engine's CommercialCode
 * is shared state: PolynomialSearchKeys and GetEnvelopes rewrite it when the engine is not linked.
 * oldComCode lets a repeated request for the same code reuse ke instead of reloading it.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Builds on _Base. ke, unitConfig, part_load, isEngineLinked and the limit fields are not
    /// declared here; this class fills them in Init, Setup and GetUnitData.
    /// </summary>
    class BSM_2607_60HZ_CO : _Base
    {
        /// <summary>
        /// Supply and nominal voltages passed to AirToWater. They are assigned only on the branch
        /// of GetUnitData that loads a new commercial code.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Set by both Init overloads. With a supplied engine, BindToMatches true is cast to enum
        /// value 1 and false to 0.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Commercial code whose data currently sits in ke. It is emptied on every load failure so
        /// the next call with the same code reloads instead of reusing bad data.
        /// </summary>
        string oldComCode = string.Empty;

        #region Overrides of _Base
        /// <summary>
        /// Creates a private engine, so isEngineLinked is false and later calls may overwrite its
        /// commercial code. BindToMatches is set only when checking.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts the caller's engine as is. isEngineLinked true stops this class from reassigning
        /// its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        //-------------------------------------------------------------------------------
        void Setup()
        {
            // A fresh partLoad on every Init drops any part-load state left from a previous unit.
            part_load = new partLoad();

            // Air temperature range and default rating point; COOLING_AIR also feeds ke's
            // reference air temperature and the cooling calculation.
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            // With DT 5, the reference inlet water temperature becomes 7 + 5 = 12 in GetUnitData.
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        //-------------------------------------------------------------------------------
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            #region Unit data
            // Same model as the last load: the database is not read again. The engine still
            // receives the code unless it is linked.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //se il calcolo è sullo stesso modello, basta copiare i dati
                if (CalculateToo)
                {
                    // Copies the cached data from ke into unitDS while keeping unitDS's pumps. Any
                    // messages ke carries abort the call, and those messages are handed back.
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
                // New model: oldComCode is recorded before parsing, so each failure path below
                // must clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // Reading the size key after setting the code also refreshes the engine's message.
                // A parsing error there stops the load.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Clears old values before LoadValues fills them from the database.
                ke.ClearData();

                unitVolt = 440;     //serve solo se si devono calcolare i FLA
                nominalVolt = 440;  //serve solo se si devono calcolare i FLA
                // Only the total recovery capacity and power get a key, heat_recovery. All other
                // slots pass empty strings. A false result resets oldComCode and fails the call.
                if (!ke.LoadValues("",      //COOLING CAPACITY
                                    "",        //COOLING POWER
                                    "",         //COOLING AMPERE
                                    unitConfig.GetKey("heat_recovery"),      //TOTAL RECOVERY CAPACITY
                                    unitConfig.GetKey("heat_recovery"),      //TOTAL RECOVERY POWER
                                    "",        //RECOVERY AMPERE
                                    "",        //HEATING CAPACITY
                                    "",        //HEATING POWER
                                    "",        //HEATING AMPERE
                                    ""))       //RCPD
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus DT, 7 + 5 = 12 with the defaults from Setup.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Picks "i" when the unit has more than 10 air exchangers, otherwise "e", and adds
                // "_SP" when the technical space is not empty. For example, 12 exchangers with a
                // filled space gives VBlock_QEi_SP.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e"), ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
            }
            #endregion

            // Runs on both branches, so a cached model is still recalculated for the caller's
            // current conditions.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Hands ke back to the caller. Success means ke holds no error messages after loading
            // and calculating.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        //-------------------------------------------------------------------------------
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns empty keys until an Init has set the code and engine.
            if ((unitCode == null) || (unitConfig == null))
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            //FC e FM -> Fan's Code / Fan's Model

            if (!isEngineLinked)
            {
                // Side effect: the engine now points at this code for every later GetKey call in
                // this class.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            // FM comes from the model key and FC is always empty, so polynomial lookups match on
            // the model only.
            string FM = unitConfig.GetKey("model");
            string FC = string.Empty;

            return Tuple.Create<string, string>(FM, FC);
        }

        //-------------------------------------------------------------------------------
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // With an unlinked engine that keeps the assigned code, this branch is taken. A linked
            // engine holding another code defers to the base class.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        //-------------------------------------------------------------------------------
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            //ritorna una lista di unità che soddisfano le caratteristiche richieste

            List<Tuple<string, string>> listOfUnits = new List<Tuple<string, string>>();

            DataTable tblFound;
            List<string> units;
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);

            // Only air chillers are offered, and only version "A" when high efficiency is
            // searched. Otherwise an empty list comes back.
            if (!searchedKeys.Contains("air_chiller"))
                return listOfUnits;

            units = new List<string>();

            if (searchedKeys.Contains("version-highefficiency")) { units.Add("A"); }
            if (units.Count == 0)
                return listOfUnits;

            for (int i = 0; i < units.Count; i++)
            {
                // Turns each version letter into the form FindUnitRange expects.
                units[i] = BuildDbVersion(units[i]);
            }

            // Capacity_Asked scaled by one minus and one plus its percentage tolerance. The range
            // stays (0, 0) when no capacity is asked.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }

            tblFound = FindUnitRange(unitCode, units.ToArray(), capacityRange, null, null);
            if ((tblFound == null) || (tblFound.Rows.Count == 0))
                return listOfUnits;

            // The engine's chosen options act as a template. Slot 0 takes each row's size and the
            // version slot its version, so every entry is UnitName followed by the joined option
            // codes. The same list is overwritten on each row, so each name is joined before the
            // next row changes it.
            List<string> opts = unitConfig.GetChosenOptions();
            foreach (DataRow row in tblFound.Rows)
            {
                opts[0] = row["Size"].ToString();
                opts[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                listOfUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", opts.ToArray())));
            }
            return listOfUnits;
        }

        //-------------------------------------------------------------------------------
        public override bool hasFanSpeedControl()
        {
            // Fan speed control is reported when fan_group is J.
            return unitConfig.IsValue("fan_group", "J");
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if ((ke == null) || (unitConfig == null))
            {
                return null;
            }
            // FS is the negation of hasFanSpeedControl, and BP is fixed to false for this model.
            bool FS = !unitConfig.IsValue("fan_group", "J");
            bool BP = false;
            return Generic.GetTechnicalDocument(language, unitConfig, "model", FS, BP, hasOptionalXP10, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            // Returns no notes before GetUnitData has filled ke.
            if (ke == null) { return notes; }

            if (!warningOnly) 
            {
                // Elements 1 to 4 of this diagram are read as the EER at 100, 75, 50 and 25
                // percent load. Element 0 of the same diagram becomes Cooling.IPLV in
                // GetEfficiencyRatio.
                double[] partLoadData = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", "0", "0");
                // The table is built only when all four EER values are non-zero.
                if ((partLoadData[1] != 0) && (partLoadData[2] != 0) && (partLoadData[3] != 0) && (partLoadData[4] != 0))
        	    {
                    FloatingDot fd = new FloatingDot();
                    fd.SetConversions(mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(ke.Certifications);

                    PageDocument.Document.Table tb1;
                    tb1 = new Table(GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tb1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
        	        tb1.BorderedRows = true;
        	        tb1.ShowHeaderText = true;

                    tb1.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    tb1.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    tb1.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    tb1.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    tb1.Columns[0].HeaderText = Generic.GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tb1.Columns[0].HeaderUnit = Generic.GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting a dummy 1 only sets fd.Symbol, which becomes the column's unit
                    // label in the chosen measurement system.
                    fd.Convert(1, FloatingDot.Units.AirTemperature);
                    tb1.Columns[1].HeaderText = Generic.GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                    tb1.Columns[1].HeaderUnit = fd.Symbol;

                    tb1.Columns[2].HeaderText = Generic.GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tb1.Columns[2].HeaderUnit = Generic.GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tb1.Columns[3].HeaderText = Generic.GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    tb1.Columns[3].HeaderUnit = fd.Symbol;

                    PageDocument.Document.TableRow row = tb1.NewRow();

                    // Rows pair each load step with a fixed air temperature: 35, 26.65, 18.35,
                    // 12.80. The weights 1, 42, 45 and 12 sum to 100.
                    row[0].Cell.Add("100");
                    fd.Convert(35.00, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("1");
                    fd.Convert(partLoadData[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());

                    tb1.Rows.Add(row);

                    row = tb1.NewRow();

                    row[0].Cell.Add("75");
                    fd.Convert(26.65, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("42");
                    fd.Convert(partLoadData[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());

                    tb1.Rows.Add(row);

                    row = tb1.NewRow();

                    row[0].Cell.Add("50");
                    fd.Convert(18.35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("45");
                    fd.Convert(partLoadData[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());

                    tb1.Rows.Add(row);

                    row = tb1.NewRow();

                    row[0].Cell.Add("25");
                    fd.Convert(12.80, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(fd.ToString());
                    row[2].Cell.Add("12");
                    fd.Convert(partLoadData[4], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(fd.ToString());

                    tb1.Rows.Add(row);

                    notes.Add(tb1);

        	    }
            }

            return notes;
        }
        #endregion

        //-------------------------------------------------------------------------------
        void calcWorkingModes()
        {

            // The recovery info is always created and passed to AirToWater, but it is filled only
            // when recovery is requested.
            var waterCoolingData = new AirToWater.UnitInfo();
            var waterRecoveryData = new AirToWater.UnitInfo();

            waterCoolingData.WaterOut_temperature = COOLING_WATER_OUT;
            waterCoolingData.DT = COOLING_WATER_DT;
            waterCoolingData.DT_min = COOLING_WATER_DT_MIN;
            waterCoolingData.DT_max = COOLING_WATER_DT_MAX;
            waterCoolingData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            waterCoolingData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            waterCoolingData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            waterCoolingData.Capacity = ke.GeneralData.Cooling.Capacity;
            waterCoolingData.Power = ke.GeneralData.Cooling.Power;
            waterCoolingData.Current = ke.GeneralData.Cooling.Current;

            waterCoolingData.Air_temperature = COOLING_AIR;

            // Cooling polynomials are looked up at the result's air dry-bulb temperature (see
            // loadPolyData).
            waterCoolingData.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            waterCoolingData.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            waterCoolingData.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            if (ke.Results.Recovery.ToDo)
            {
                waterRecoveryData.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                waterRecoveryData.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                waterRecoveryData.Capacity = ke.GeneralData.Recovery.Capacity;
                waterRecoveryData.Power = ke.GeneralData.Recovery.Power;
                waterRecoveryData.WaterOut_temperature = RECOVERY_WATER_OUT;
                waterRecoveryData.DT = RECOVERY_WATER_DT;
                waterRecoveryData.DT_min = RECOVERY_WATER_DT_MIN;
                waterRecoveryData.DT_max = RECOVERY_WATER_DT_MAX;
                waterRecoveryData.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                waterRecoveryData.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                waterRecoveryData.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second and third arguments are null. Voltages come from GetUnitData.
            var chiller = new AirToWater(waterCoolingData, null, null, waterRecoveryData, nominalVolt, unitVolt, ke.CalculationRule);

            chiller.IsVBlock = true;
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run fills ke's results from the prepared data.
            chiller.Run(ke);

            DCPXon = chiller.IsDCPactive;

            //aggiungo i messaggi, se li ho
            ke.Messages.AddRange(chiller.Messages);

            // IPLV is taken from element 0 of the generic diagram, not from the part-load
            // calculation below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // In selection-only mode the part-load step is skipped.
            if (CalculationMode == SelectionCalculationMode.SelectionOnly)
            {
                //non proseguo oltre
                return;
            }

            // When the engine is unlinked, this also reassigns its current commercial code to
            // itself.
            var k = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            part_load.hasOptionalXP10 = hasOptionalXP10;

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is overwritten with full-load capacity and power
                // before Calculate4AHRI runs. The pumps are deep-copied so that step does not
                // change ke's pump data.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), k.Item1, k.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        //-------------------------------------------------------------------------------
        double[] loadPolyData(ePolyType unitType)
        {
            double temperature;
            Tuple<string, string> keys;

            // Cooling curves use the air dry-bulb temperature and recovery curves the recovery
            // outlet water temperature. Any other type gets NaN and empty keys.
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    temperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    temperature = double.NaN;
                    keys = Tuple.Create<string, string>(string.Empty, string.Empty);
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temperature, 0);
        }

        //-------------------------------------------------------------------------------
        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // Envelopes are keyed by size only. The model field is empty and the second mode is
            // None.
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode, eCalcWhere.None);
        }

        double GetEfficiencyRatio()
        {
            // Element 0 of curve 0 with set-point type 0 is returned as the efficiency ratio,
            // assigned to IPLV by calcWorkingModes.
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// The diagram is keyed by unit code and size, with an empty model field.
        /// </summary>
        double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", curve_type, sp_type);
        }
    }
}
