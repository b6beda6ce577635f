/*
 * Models one cooling-only water-condensed water-to-water unit for the chiller selector: it loads
 * catalogue data for a commercial code, runs the full-load and part-load cooling calculations, and
 * answers queries on envelopes, matching units, notes and size. Init picks between an engine it
 * owns and one that is passed in, and Setup fixes the temperature limits; both must run before any
 * other call. GetUnitData caches the loaded unit in DS under oldComCode, and calcWorkingModes then
 * fills DS results from the polynomials, the envelopes and the part-load helper. Most later
 * queries read DS and unitConfig, so they reflect the last unit that GetUnitData loaded.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static zentaVio.Generic;
using PageDocument;
using static PageDocument.Document;
using PageDocument.Charting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace Selection.water_to_water
{
	/// <summary>
	/// Selector for this unit. The GEO limits feed the outer exchanger and the USR limits feed the
	/// inner exchanger when calcWorkingModes builds its parameters.
	/// </summary>
	class WMX_1603_CO : _Base
    {
        /// <summary>
        /// Commercial code of the last successful catalogue load. An empty value means nothing is
        /// cached.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 on each catalogue load and passed as a pair to the
        /// WaterToWater calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Kept so that calcWorkingModes can pass the selection type to Calculate_TargetCapacity.
        /// </summary>
        private Generic.eSelectionType selType;

		/// <summary>
		/// Builds a private engine for the code, so isEngineLinked is false and later calls write
		/// each commercial code into it themselves.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is dropped from the key used for database lookups, while the engine
            // still gets the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only for checking selections; the second Init reverses
            // this mapping to recover selType.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

		/// <summary>
		/// Adopts an engine owned by the caller. With isEngineLinked true, no later method
		/// overwrites its CommercialCode, so the caller must set it.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Precise);
            unitConfig = engine;

            isEngineLinked = true;                

            Setup();
        }

        /// <summary>
        /// Resets the part-load helper and the working limits on each Init. Each default lies
        /// inside its range: 35 in 20..45 and DT 5 in 3..20 for the outer side, 7 in 5..20 and DT 5
        /// in 3..10 for the inner side.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_GEO_WATER_OUT_MIN = 20.00;
            COOLING_GEO_WATER_OUT_MAX = 45.00;
            COOLING_GEO_WATER_OUT = 35.00;
            COOLING_GEO_WATER_DT_MIN = 3.00;
            COOLING_GEO_WATER_DT_MAX = 20.00;
            COOLING_GEO_WATER_DT = 5.00;

            COOLING_USR_WATER_OUT_MIN = 5.00;
            COOLING_USR_WATER_OUT_MAX = 20.00;
            COOLING_USR_WATER_OUT = 7.00;
            COOLING_USR_WATER_DT_MIN = 3.00;
            COOLING_USR_WATER_DT_MAX = 10.00;
            COOLING_USR_WATER_DT = 5.00;

            UnitInfo.Family = Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.IsGasReversible = false;
        }

		//#############################
		//########### METODI ##########
		//#############################
		public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
		{
			// Cached branch: the same code as the last successful load, so the database is not
			// read again.
			if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Brings the cached DS data together with unitDS. If DS already holds
                    // messages, they are handed back and the call fails before any recalculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // The catalogue load starts here. oldComCode is updated only once the load has
                // succeeded, so a later call with the same code takes the cached branch.
                DS = unitDS;

                // Clearing the cache key first means an early return below, on a parse error or a
                // failed LoadValues, leaves no stale key behind, and the next call reloads.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                DS.UnitSize = unitConfig.GetKey("size");
                // A commercial code the engine cannot parse stops the load before DS is cleared.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                nominalVolt = 400;
                unitVolt = 400;

                // Most lookup arguments are the model key. The two version arguments combine model
                // and version through BuildDbVersion, and two slots are left empty.
                if (!DS.LoadValues(unitConfig.GetKey("model"), unitConfig.GetKey("model"), unitConfig.GetKey("model"), string.Empty, string.Empty, unitConfig.GetKey("model"), unitConfig.GetKey("model"), 
                                                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), unitConfig.GetKey("model")))
                    return false;
				DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
				// The drawing name gets a "_SP" suffix only when the technical-space dimensions
				// are not empty.
				DS.GeneralData.Dimensions.DrawingName = string.Format("WMX{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
				oldComCode = unitDS.CommercialCode;
            }
			// CalculateToo false returns catalogue data only, with no working-mode results.
			if (CalculateToo)
				calcWorkingModes();
			// Working weight is set only when the empty weight and both exchanger contents are
			// positive. Each content is truncated to int, so 500 + 12.7 + 8.3 gives 520.
			if ((DS.GeneralData.Weight_empty > 0) && (DS.GeneralData.OuterExchanger.Content > 0) && (DS.GeneralData.InnerExchanger.Content > 0))
			{
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
			}

            unitDS = DS;
            // Success means no error-level messages. Warnings alone still return true.
            return !ListExtensions.HasErrors(DS.Messages);
        }

        /// <summary>
        /// Returns an empty key pair when the unit is not initialised or the code will not parse.
        /// Otherwise the first key is a fixed string and the second is the engine's model key. The
        /// mode argument does not change the result.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if ((unitCode == null) || (unitConfig == null))
                return new Tuple<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }

            string parzializzazione = "°";
            string ventilazione = unitConfig.GetKey("model");
          
            return new Tuple<string, string>(parzializzazione, ventilazione);
        }

        /// <summary>
        /// Returns the locally styled envelopes when the engine holds the requested code and defers
        /// to the base class otherwise. An unlinked engine is given the code first.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists (unit code, full name) pairs for catalogue sizes that fit the reference capacity
        /// window and that the engine accepts as valid configurations.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var retValue = new List<Tuple<string, string>>();

            // Without the "water_chiller" key, or without at least one of the two version keys
            // below, the result is an empty list.
            if (!searchedKeys.Contains("water_chiller"))
                return retValue;

			var unitRange = new DataTable();
			var versions = new List<string>();
			var models = new List<string>();
            var refCapacity = new Tuple<int, int>(0, 0);
            var refHWcapacity = new Tuple<int, int>(0, 0);

			models.Add("A");
			models.Add("U");

			if (searchedKeys.Contains("version-highefficiency"))
				versions.Add("°");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("L");

            if (versions.Count == 0)
			    return retValue;

            // The window is Capacity_Asked × (1 ∓ tolerance/100), truncated to int. With no asked
            // capacity it stays (0,0), and this pair is what FindUnitRange receives.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                refCapacity = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))), (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                refHWcapacity = new Tuple<int, int>((int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100))), (int)((double)referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100))));

			unitRange = Generic.FindUnitRange(unitCode, models.ToArray(), refCapacity, refHWcapacity);
			if ((unitRange == null) || (unitRange.Rows.Count == 0))
				return retValue;

			// The key list starts from the engine's current choices and is modified in place for
			// each row. Every slot other than size, model and setup keeps the current
			// configuration's value.
			List<string> sourceKeys = unitConfig.GetChosenOptions();
			foreach (DataRow dsrw in unitRange.Rows)
			{
                // Slot 0 takes the size, and the slot for the "model" key takes the row's Version
                // column.
                sourceKeys[0] = dsrw["Size"].ToString();
				sourceKeys[unitConfig.GetKeyIndex("model")] = dsrw["Version"].ToString();
                foreach (string ven in versions)
                {
                    sourceKeys[unitConfig.GetKeyIndex("setup")] = ven;
                    // Each setup variant is tried separately, so one catalogue row can add up to
                    // two entries.
                    if (unitConfig.CheckConfiguration(sourceKeys))
						retValue.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", sourceKeys.ToArray())));
				}
			}

            return retValue;
		}

        public override bool IsTooLong(int maxLength)
        {
            // A length of 0 means no dimension is known, and the unit is then never reported as
            // too long.
            int length = DS.GeneralData.Dimensions.C;

            if (length == 0)
                return false;

            // maxLength is multiplied by 1000 or 304.8, the millimetres in a metre or a foot, so
            // the comparison is made in the unit of C. For example, 3 m is compared against 3000.
            if (MySession.Current.AppSystem.IsMetricLength())
                return length > (maxLength * 1000);
            else
                return length > (maxLength * 304.8);
        }

        /// <summary>
        /// Returns null until both a unit and an engine exist. Otherwise it passes the cooling
        /// results and circuit data to the shared document builder with the session's unit
        /// converter.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if ((DS == null) || (unitConfig == null))
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                mSystem_converter);
        }


        /// <summary>
        /// Only the warning request produces notes. It adds one when inner-side glycol exceeds 20,
        /// and a request that is not warning-only always gets an empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notesList = new List<baseElement>();

            if (DS == null)
                return notesList;

            if (warningOnly)
            {
                if (DS.Results.Cooling.InnerExchanger.Glycol > 20)
                    notesList.Add(new FormattedText(Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
            }

            return notesList;
        }
        
		/// <summary>
		/// Fills DS.Results.Cooling in order: full-load run, target capacity, optional energy
		/// analysis, part-load grid, envelope check and IPLV. DS must already hold catalogue data
		/// from GetUnitData.
		/// </summary>
		private void calcWorkingModes()
		{
			#region preparazione parametri
			WaterToWater.UnitInfo params_WtoW = new WaterToWater.UnitInfo();
			// Precision 1.0 is passed to the target-capacity, part-load and polynomial calls
			// below.
			double precision = 1.0;

			params_WtoW.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
			params_WtoW.outer_exchanger.DT = COOLING_GEO_WATER_DT;
			params_WtoW.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
			params_WtoW.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
			params_WtoW.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
			params_WtoW.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			params_WtoW.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

			params_WtoW.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			params_WtoW.inner_exchanger.DT = COOLING_USR_WATER_DT;
			params_WtoW.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			params_WtoW.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			params_WtoW.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
			params_WtoW.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			params_WtoW.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

			// Both polynomial sets are loaded at an inlet temperature derived from the current DS
			// results, so they depend on what DS already holds when this runs.
			params_WtoW.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			params_WtoW.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            params_WtoW.Capacity = DS.GeneralData.Cooling.Capacity;
            params_WtoW.Power = DS.GeneralData.Cooling.Power;
            params_WtoW.Current = DS.GeneralData.Cooling.Current;

			params_WtoW.envelopes = loadEnvelopes();

            #endregion

            WaterToWater WMX1603 = new WaterToWater(params_WtoW, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            WMX1603.SkipStatusOnErrors = this.SkipStatusOnErrors;
            // Run works on DS directly, and its messages are then appended to the DS messages.
            WMX1603.Run(DS);

            DS.Messages.AddRange(WMX1603.Messages);

			Tuple<string, string> polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The outer-side minimum outlet temperature is passed as the lower limit for the
            // target-capacity search.
            WMX1603.Calculate_TargetCapacity(selType, DS, polyKeys.Item1, polyKeys.Item2, COOLING_GEO_WATER_OUT_MIN, precision);

            // Standard mode stops after the full-load and target results, so part load, envelope
            // checks and IPLV are skipped and IPLV keeps its previous value.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.UseStandard)
                return;

            // Energy analysis runs only for a valid result with no asked capacity, and only when
            // the database supports part load for these keys.
            if (DS.Results.Cooling.Status && (DS.Results.Cooling.Capacity_Asked == 0) && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling))
                WMX1603.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);

			if ((DS.Results.Cooling.PartLoadData.Count > 0) && DS.Results.Cooling.Status)
			{
                // The first part-load row is given the full-load exchanger flows and temperatures
                // before the part-load calculation runs.
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;

                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

				bool warningPartLoadOutEnv = false;

                // With no asked capacity the standard part-load grid is calculated; otherwise the
                // grid is fitted to the asked capacity and its tolerance.
                if (DS.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Cooling.PartLoadData,
                                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out warningPartLoadOutEnv,
                                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, precision, null, null, true,
                                    partLoad.OperatingMode.Cooling, DS.CalculationRule);
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(DS.Results.Cooling.Capacity_Asked_Tolerance, DS.Results.Cooling.Capacity, unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Cooling.PartLoadData,
                                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out warningPartLoadOutEnv,
                                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, precision, null, null, true,
                                        partLoad.OperatingMode.Cooling, DS.CalculationRule);
                }

                // A first row at 100% load is overwritten with the full-load capacity and power,
                // and its EER comes from the result's COP.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
				{
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
				}

				if (warningPartLoadOutEnv)
					DS.Messages.Add(new CalculationMessage{ where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });

				// Only the first part-load point found outside its envelope is reported. Its load
				// and two water temperatures are converted into the session's temperature unit for
				// the message.
				partLoad.WaterToWaterGridRow pointOutOfEnvelope = checkPartLoadEnvelopes();
                if (pointOutOfEnvelope != null)
                {
                    string[] extraInfo = new string[] {  pointOutOfEnvelope.Load.ToString() + "%",
                                                            Generic.ConvertTo(pointOutOfEnvelope.OuterWaterIn, Generic.AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false),
                                                            Generic.ConvertTo(pointOutOfEnvelope.InnerWaterOut, Generic.AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false)};
                    
                    DS.Messages.Add(new CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadPointOutOfEnvelope, AdditionalInfo = extraInfo });
                }
            }

            // IPLV runs whenever the method gets this far, even when the result status is false.
            // The pump lists are passed as DeepCopy results.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                    DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, Generic.AHRI_RULE_FOR_50HZ);
        }

		//##########################
		//### METODI PRIVATI #######
		//##########################
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // The outer inlet and outlet temperatures, the default DT and the actual thermal step
            // are reduced to the single temperature at which the polynomial is evaluated.
            Tuple<string, string> polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double inTemp = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, inTemp);
        }

        /// <summary>
        /// Returns the first part-load row whose operating point falls outside its envelope, or
        /// null if every row fits.
        /// </summary>
        private partLoad.WaterToWaterGridRow checkPartLoadEnvelopes()
        {
            var envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),
                                                    Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);

            for (int ii = 0; ii < DS.Results.Cooling.PartLoadData.Count; ii++)
            {
                var partLoadRow = DS.Results.Cooling.PartLoadData[ii];
                // Load is converted to the same fractional scale as Envelope.Step.
                double load = (partLoadRow.Load / 100);

                // A row belongs to envelope jj when its load is at most Step[jj] and above
                // Step[jj+1]. Loads at or below the last envelope's Step match no band and are not
                // tested.
                for (int jj = 0; jj < envelopes.Count - 1; jj++)
                {
                    // The point tested is (inner outlet, outer inlet + outer DT), with each term
                    // rounded to one decimal before the sum.
                    if ((load <= envelopes[jj].Step) && (load > envelopes[jj + 1].Step) &&
                                        (!envelopes[jj].Contains(new PointF((float)Math.Round(partLoadRow.InnerWaterOut, 1), (float)(Math.Round(partLoadRow.OuterWaterIn, 1) + Math.Round(partLoadRow.OuterWaterDt, 1))))))
                        return partLoadRow;
                }
            }

            return null;
        }

		/// <summary>
		/// Loads the cooling envelopes and styles them for charting. Each envelope is labelled with
		/// its Step as a percentage, so 0.5 becomes "50%".
		/// </summary>
		private List<Envelope> loadEnvelopes()
		{
            var loadedEnvelope = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);

            // Colour and marker are chosen by position, and both tables hold five entries. A sixth
            // envelope would index past them and throw IndexOutOfRangeException.
            Color[] colors = new Color[] { Envelope.GetSystemColor(Envelope.EnvelopeColor.Cooling),
                                            Color.DarkKhaki,
                                            Color.LightPink,
                                            Color.RosyBrown,
                                            Color.Thistle};
            MarkerStyle[] markers = new MarkerStyle[] { MarkerStyle.Triangle, MarkerStyle.Star4, MarkerStyle.Star5, MarkerStyle.Star6, MarkerStyle.Star10 };

			for (int ii = 0; ii < loadedEnvelope.Count; ii++)
			{
                loadedEnvelope[ii].LocalizationTag = null;
                loadedEnvelope[ii].Description = ((int)(loadedEnvelope[ii].Step * 100)).ToString() + "%";
                loadedEnvelope[ii].Fill = false;
                loadedEnvelope[ii].BorderColor = colors[ii];
                loadedEnvelope[ii].MarkerSize = 15;
                loadedEnvelope[ii].MarkerStyle = markers[ii];
                // Only the first envelope keeps a solid border, and every later one is dashed.
                if (ii > 0)
                    loadedEnvelope[ii].BorderDashStyle = DashStyleType.Dash;
			}

            return loadedEnvelope;
        }

        /// <summary>
        /// Returns the element at position type from the unit's generic diagram row. Position 0
        /// fills ESEER in GetUnitData.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] key = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), "0", "0");

            return key[type];
        }
    }
}
