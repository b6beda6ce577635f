/*
 * Configures and calculates one air-to-water, cooling-only chiller family for selection and
 * checking. Init builds or adopts a ConfigEngine, and Setup then fixes the default and limit
 * temperatures. GetUnitData reloads database values only when the commercial code differs from the
 * one cached in oldComCode. It then runs calcWorkingModes, which feeds polynomials, envelopes and
 * nominal data to the AirToWater calculator, followed by part-load and IPLV calculations. When the
 * engine is not linked, most public methods first push the commercial code into unitConfig,
 * because every key lookup reads from it; the document, notes and diagram methods read the results
 * left in ke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using PageDocument;
using static PageDocument.Document;
using static zentaVio.Generic;


namespace Selection.air_to_water
{
	class NRG_2106_CO : _Base
	{
		/// <summary>
		/// Cache key for GetUnitData: a matching code skips the database reload. It is reset to
		/// empty on each load failure so that the next call retries instead of reusing a
		/// half-loaded state.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Both voltages are set to 400 in GetUnitData and passed to the pump lookup and the
		/// AirToWater calculator.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		/// <summary>
		/// In Checking mode, the cooling input ranges come from the loaded envelopes instead of the
		/// fixed limits.
		/// </summary>
		private eSelectionType selType;
		/// <summary>
		/// Set by loadPlumbingData and added to the running pump count in TechnicalDocument.
		/// </summary>
		private int standby_pumps;


		public override void Init (string unit_code, eSelectionType sel_type, string commercial_code)
		{
			// unitCode drops any ".UE" suffix while the engine keeps the full code; for example,
			// "X.UE" becomes "X".
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			// Matches binding is on only for Checking; the second Init overload reverses this
			// mapping from an existing engine.
			unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
			unitConfig.CommercialCode = commercial_code;
			
			// Not linked means this instance owns the engine, so later calls must set
			// CommercialCode themselves; a linked engine keeps the caller's code.
			isEngineLinked = false;
			Setup();
		}

		public override void Init (ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting);

			unitConfig = engine;
			
			isEngineLinked = true;
			Setup();
		}

		private void Setup ()
		{
			part_load = new partLoad();
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 49;
			// Reference point is 35 °C air, 7 °C outlet water and a 5 K difference, so GetUnitData
			// derives a 12 °C inlet.
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = -10;
			COOLING_WATER_OUT_MAX = 20;
			COOLING_WATER_OUT = 7;
			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;

			RECOVERY_WATER_OUT_MIN = 35;
			RECOVERY_WATER_OUT_MAX = 65;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;

			UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
			UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
		}

		public override bool	GetUnitData (ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as the previous call: the database load is skipped and
			// unitDS.ClearAndCopyDataButKeepingPumps runs with ke. Any messages then present in ke
			// are handed to unitDS and the call returns false.
			if (oldComCode == unitDS.CommercialCode) {
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo) {
					unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
					if (ke.Messages.Count > 0) {
						unitDS.Messages = ke.Messages;
						return false;
					}
				}
			} else {
				// ke takes unitDS and oldComCode is recorded up front; each failure below clears
				// oldComCode again.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked) {
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				
				ke.UnitSize = unitConfig.GetKey("size");
				// A parse error shows up only after the first key lookup, so it is checked right
				// after reading the size.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) {
						oldComCode = string.Empty;
						return false;
				}
				
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				
				unitVolt = 400;
				nominalVolt = 400;
				// The ten database keys combine version with fan_group, plumbing and
				// heat_recovery. The heat-recovery slot is empty when heat_recovery is "°". A
				// failed load clears the cache and returns false.
				if (!ke.LoadValues(unitConfig.GetKey("version"),
				                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
				                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
				                   (unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"),unitConfig.GetKey("version"))),
				                   unitConfig.GetKey("heat_recovery"),
				                   unitConfig.GetKey("version"),
				                   unitConfig.GetKey("version"),
				                   unitConfig.GetKey("version"), 
				                   BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
				                   unitConfig.GetKey("version")
				                  )
					) { oldComCode = string.Empty; return false; }
				
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Inlet equals outlet plus difference, for example 7 + 5 = 12 °C.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				// The name gets "i" for more than 8 air exchangers and "e" otherwise, plus "_SP"
				// when the technical space is not empty; 10 exchangers with a used space gives
				// "VBlock_QEi_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
				                                                      (ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e"),
				                                                      (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));

				// Must run after LoadValues, because it adds pump currents to the FLA and LRA
				// values loaded there.
				loadPlumbingData();
				
				// Coil options I, R, S and V zero both weights and null the charges. A zero empty
				// weight then skips the working-weight calculation further down.
				if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V")) {
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}

				if (unitConfig.IsValue("fan_group", "J")) {
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
				}
			} // oldComCode != unitDS.CommercialCode

			if (CalculateToo) {
				// With heat_recovery "D" and application "Z", a recovery inlet below 35 °C adds an
				// error and returns false; otherwise only a check note is added.
				if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z")) {
					if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35) {
						unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
						return false;
					} else {
						ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}
				calcWorkingModes();				
			}
			
			// Working weight is the empty weight plus the water content, plus the recovery content
			// when heat_recovery is not "°". For example, 1200 + 40 + 15 = 1255. A zero recovery
			// content sets the working weight to 0. Contents are truncated to int.
			if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0) {
				ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int) ke.GeneralData.WaterExchanger.Content;
				if (!unitConfig.IsValue("heat_recovery", "°")) {
					if (ke.GeneralData.RecoveryExchanger.Content == 0) {
						ke.GeneralData.Weight_working = 0;
					} else {
						ke.GeneralData.Weight_working += (int) ke.GeneralData.RecoveryExchanger.Content;
					}
				}
			}

         // The result goes back through the ref parameter; the return is true unless ke holds
         // error messages.
         unitDS = ke;
			return !ke.Messages.HasErrors();
		}

		public override Tuple<string, string> PolynomialSearchKeys (partLoad.OperatingMode mode, string commercialCode)
		{
			// An empty pair signals "no keys" when the instance is not initialised or the code
			// does not parse.
			if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
			if (!isEngineLinked) {
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
			}

			var	modelKey	= unitConfig.GetKey("model");
			var	versionKey	= unitConfig.GetKey("version");

			// Only cooling with fan_group "J" uses the combined version-plus-fan key; all other
			// cases use the plain version key.
			if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J")) {
				versionKey = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
			}
				
			return Tuple.Create(modelKey, versionKey);
		}

		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if(!isEngineLinked)	unitConfig.CommercialCode = commercial_code; // Needed for unit internal operation

			// The control list positions are fixed: 0 is air temperature, 1 is cooling outlet
			// water and 2 is recovery water, so at least three items are required.
			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
			UpdateRecTwRange(ctrls[2]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if(!isEngineLinked)	unitConfig.CommercialCode = commercialCode; // Needed for unit internal operation
			// When the engine's code matches, this class's own envelopes are used, with Recovery
			// mapped to Heating. A linked engine holding another code falls back to the base
			// implementation.
			return (unitConfig.CommercialCode == commercialCode ? (mode == eCalcWhere.Recovery ? loadEnvelopes(eCalcWhere.Heating) : loadEnvelopes(mode)) : base.GetEnvelopes(commercialCode, mode));
		}

		/* In this method we use a chillerDS taken from the Matches Form, so that we just need to iterate
		 * on other configurator parameters to spot other options
		 */
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			var ret = new List<Tuple<string, string>>();
			var versionOptions = new List<string>();
			// Without the "air_chiller" key no search happens and the list is empty.
			if (!searchedKeys.Contains("air_chiller"))	return ret;

			// Each searched version key maps to one or two version letters, which are then
			// converted with BuildDbVersion.
			if (searchedKeys.Contains("version-standard")) 						versionOptions.Add("°");
			if (searchedKeys.Contains("version-highefficiency"))			{	versionOptions.Add("A");	versionOptions.Add("U");	}
			if (searchedKeys.Contains("version-lownoise-standard"))			versionOptions.Add("L");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))	{	versionOptions.Add("E");	versionOptions.Add("N");	}
			for (var i = 0; i < versionOptions.Count; i++) {
				versionOptions[i] = BuildDbVersion(versionOptions[i]);
			}
			
			// With no asked capacity the band stays (0, 0). Otherwise it spans the asked capacity
			// minus and plus its tolerance percentage.
			Tuple<int, int> tolerance = new Tuple<int, int>(0, 0);
			if (referenceDS.Results.Cooling.Capacity_Asked > 0) {
				tolerance = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
				                                referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
			}

			var targetUnits = FindUnitRange(
				unitCode,
			    versionOptions.ToArray(),
				tolerance,
				null,
				null
			);
			// No candidate rows means an empty result.
			if (targetUnits == null || targetUnits.Rows.Count == 0) return ret;

			// One options array is reused and overwritten per row; index 0 receives the size.
			var selected_options = unitConfig.GetChosenOptions();
			var should_exit = false;
			foreach (DataRow row in targetUnits.Rows) {
				selected_options[0] = row["Size"].ToString();
				selected_options[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
				
				// For each fan option, application options are tried in turn. The first
				// combination that passes CheckConfiguration and whose cooling envelope covers the
				// reference outlet water temperature is added, and should_exit then skips the
				// remaining applications. Each row therefore yields at most one entry per fan
				// option.
				foreach (string fanOption in unitConfig.GetKeyOptionList("fan_group")) {
					if (fanOption == "M")	continue;	// Max HP not allowed for ErP ready
					should_exit = false;
					selected_options[unitConfig.GetKeyIndex("fan_group")] = fanOption;
					foreach (string apploption in  unitConfig.GetKeyOptionList("application")) {
						if (should_exit)	break;
						selected_options[unitConfig.GetKeyIndex("application")] = apploption;
						
						if( unitConfig.CheckConfiguration(selected_options) && loadEnvelopes(selected_options[unitConfig.GetKeyIndex("size")],
						                                                                      BuildDbVersion(selected_options[unitConfig.GetKeyIndex("application")],
						                                                                                selected_options[unitConfig.GetKeyIndex("heat_recovery")],
						                                                                                    selected_options[unitConfig.GetKeyIndex("version")],
						                                                                                   selected_options[unitConfig.GetKeyIndex("fan_group")]
						                                                                               ),
						                                                                      eCalcWhere.Cooling
						                                                                     ).
						   IsInRangeOfXaxis((float) referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)
						  ) {
							// Entry is the unit code and the unit name followed by all chosen
							// option letters joined without separators.
							ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", selected_options)));
							should_exit = true;
						}
					}
				}
			}

			return ret;
		}

		public override bool hasFanSpeedControl()
		{
			// True for fan_group "J", heat_recovery "D", or version "L", "E" or "N".
			return (unitConfig.IsValue("fan_group", "J") ||
			        unitConfig.IsValue("heat_recovery", "D") ||
			        unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
		}

		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)	return null;

			// DCPXon is set by calcWorkingModes, so these flags reflect the last calculated run.
			// fanOption excludes "J"; fanOption2 needs DCPXon with none of the "J", "D", "L", "E"
			// or "N" options.
			bool fanOption = !unitConfig.IsValue("fan_group", "J") && (DCPXon ||
			                 unitConfig.IsValue("heat_recovery", "D") ||
			                 unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
			
			bool fanOption2 = DCPXon && (!unitConfig.IsValue("fan_group", "J") &&
			                             !unitConfig.IsValue("heat_recovery", "D") &&
			                             !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));
			
			// The pump count adds standby pumps to the running ones; with a "D" or "B" plumbing
			// code, this doubles the loaded list count.
			return GetTechnicalDocument(
				language, unitConfig, "model",
				fanOption, fanOption2, false,
				ke.Results.Cooling.Capacity,
				ke.Results.Cooling.AirExchanger.DryTemperature,
				ke.Results.Cooling.WaterExchanger.InletTemperature,
				ke.Results.Cooling.WaterExchanger.OutletTemperature,
				ke.GeneralData.CoolingCircuit.CircuitNumber,
				ke.GeneralData.CoolingCircuit.CompressorNumber,
				ke.GeneralData.Cooling.AirExchanger.Number,
				ke.GeneralData.WaterExchanger.Connections(),
				(unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
				ke.Results.Cooling.Pumps.Count + standby_pumps,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
				ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
				ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
				mSystem_converter
			);
		}

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var notes = new List<baseElement>();
			if (ke == null)	return notes;

			// Warning mode gathers the conditional alerts; the other mode only adds the
			// pressure-drop alert for plumbing "00".
			if (warningOnly) {
				if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z")) {
					notes.Add(new FormattedText(
						GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)
					));
				}
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)	notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				if (DCPXon)																	notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				// An air dry temperature below -10 °C adds the "XLA" accessory note.
				if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)					notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
		   } else {
				if (unitConfig.IsValue("plumbing", "00")) {
					notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
				 }
			}

			return notes;
		}

		public override double[] GetGenericDiagram(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.None)
		{
			double[] list;
			// Any exception from the diagram lookup yields an empty array rather than propagating.
			var	versionKey	= BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
			try {
				list = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), versionKey, mainTag, subTag);
			} catch (Exception) {
				list = new double[0];
			}
			return list;
		}

		public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.Cooling)
		{
			var val = 0.0;
			try {
				// Only mainTag "1" with plumbing "00" in cooling mode computes a value: the first
				// diagram entry is combined with the water flow through CalcDPx. Every other case,
				// and any exception such as an empty array, gives 0.
				if (mainTag == "1" && unitConfig.IsValue("plumbing", "00") && mode == eCalcWhere.Cooling) {
				   var	versionKey	= BuildDbVersion(unitConfig.GetKey("version"));

					val = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), versionKey, mainTag, subTag)[0];
					return CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, val);
				}
			} catch (Exception) {
				val = 0.0;
			}

			return val;
		}


		// PRIVATE METHODS

		#region DATA READER METHODS

		private void UpdateCoolTBS (control_item tbox)
		{
			var min = COOLING_AIR_MIN;
			var max = COOLING_AIR_MAX;
			var std = COOLING_AIR;

			// Rounding to 5 decimals keeps tiny floating-point drift from failing the range check.
			double val = Math.Round(tbox.value, 5);

			// Checking mode takes the air range from the envelopes' Y extents; heat_recovery "T"
			// then lowers the minimum to 0.
			if (selType == eSelectionType.Checking) {
				var envelopes = loadEnvelopes(eCalcWhere.Cooling);
				min = envelopes.Min(envelope => envelope.MinY());
				max = envelopes.Max(envelope => envelope.MaxY());
			}

			if (unitConfig.IsValue("heat_recovery", "T")) {
				min = 0;
			}

			// An out-of-range value resets to the default; for example, 52 °C with a maximum of 49
			// becomes 35.
			if (val < min || val > max)
				tbox.value = std;
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		private void UpdateCoolTWout(control_item tbox)
		{
			var min = COOLING_WATER_OUT_MIN;
			var max = COOLING_WATER_OUT_MAX;
			var std = COOLING_WATER_OUT;

			double val = Math.Round(tbox.value, 5);

			if (selType == eSelectionType.Checking) {
				var envelopes = loadEnvelopes(eCalcWhere.Cooling);
				min = envelopes.Min(envelope => envelope.MinX());
				max = envelopes.Max(envelope => envelope.MaxX());
				// The default is clamped to the envelope maximum so that a reset value stays
				// inside the range; with a maximum of 5, a reset gives 5 instead of 7.
				if (std > max) {
					std = max;
				}
			}

			if (val < min || val > max)
				tbox.value = std;

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		private void UpdateRecTwRange(control_item tbox)
		{
			var min = RECOVERY_WATER_OUT_MIN;
			var max = RECOVERY_WATER_OUT_MAX;
			var std = RECOVERY_WATER_OUT;

			double val = Math.Round(tbox.value, 5);

			// heat_recovery "T" caps recovery water at 55 °C, so an entry of 60 resets to 45.
			if (unitConfig.IsValue("heat_recovery", "T")) {
				max = 55;
			}

			if (val < min || val > max)
				tbox.value = std;
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		
		#endregion DATA READER METHODS

		#region INFO CALCULATION METHODS

		private void calcWorkingModes ()
		{
			const double CIRCUITS_RATIO = 1.0;	// used for units with one circuit (houses 1 cond + 1 evap per compressor)

			// Cooling info pairs the nominal database data with the reference constants, the
			// polynomials evaluated at the current air dry temperature, and the cooling envelopes.
			UnitInfo cooling_info = new UnitInfo {
				Capacity = ke.GeneralData.Cooling.Capacity,
				Power = ke.GeneralData.Cooling.Power,
				Current = ke.GeneralData.Cooling.Current,
				Air_temperature = COOLING_AIR,
				WaterOut_temperature = COOLING_WATER_OUT,
				DT = COOLING_WATER_DT,
				DT_min = COOLING_WATER_DT_MIN,
				DT_max = COOLING_WATER_DT_MAX,
				Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
				Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
				Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
				coeff_capacity = loadPolyData(ePolyType.CoolingCapacity),
				coeff_power = loadPolyData(ePolyType.CoolingAbsorbed),
				envelopes = loadEnvelopes(eCalcWhere.Cooling)
			};

			UnitInfo recovery_info = new UnitInfo();
			
			// Recovery info is filled only when recovery is requested; otherwise an empty UnitInfo
			// is passed. Option "D" loads only partial-recovery capacity and switches recovery off
			// below 20 °C air. Other options load total-recovery capacity, power and heating
			// envelopes.
			if (ke.Results.Recovery.ToDo) {
				if (unitConfig.IsValue("heat_recovery", "D")) {
					recovery_info.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
					ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
				} else {
					recovery_info.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
					recovery_info.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
					recovery_info.envelopes = loadEnvelopes(eCalcWhere.Heating);
				}
				recovery_info.Capacity = ke.GeneralData.Recovery.Capacity;
				recovery_info.Power = ke.GeneralData.Recovery.Power;
				recovery_info.WaterOut_temperature = RECOVERY_WATER_OUT;
				recovery_info.DT = RECOVERY_WATER_DT;
				recovery_info.DT_min = RECOVERY_WATER_DT_MIN;
				recovery_info.DT_max = RECOVERY_WATER_DT_MAX;
				recovery_info.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery_info.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery_info.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}

         // Both voltages are 400 here; the two null slots leave those operating modes without
         // input.
         AirToWater cap_calc = new AirToWater(cooling_info, null, null, recovery_info, nominalVolt, unitVolt, ke.CalculationRule);

			cap_calc.IsVBlock = true;
			
			cap_calc.SkipStatusOnErrors = SkipStatusOnErrors;
			cap_calc.Run(ke);
			// Stored for TechnicalDocument and GetNotes.
			DCPXon = cap_calc.IsDCPactive;
			ke.Messages.AddRange(cap_calc.Messages);

			// Avoid unnecessary calculations if WORKING MODES ARE NOT REQUESTED
			if (CalculationMode == SelectionCalculationMode.NONE) return;	

			// PARTLOAD DATA CALCULATIONS 
			//////////////////////////////////////////////////////////////////////
			
			var keyPair = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			// Part-load points are calculated only when the full-load cooling status is valid and
			// part-load data exist for these keys.
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keyPair.Item1, keyPair.Item2, partLoad.OperatingMode.Cooling)) {
				cap_calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keyPair.Item1, keyPair.Item2, COOLING_WATER_DT, CIRCUITS_RATIO);
			}
			
			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status) {
				// A zero water difference on the first point means that point takes the full-load
				// water flow.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) {
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}
				
				part_load.Calculate(unitCode, unitConfig.GetKey("size"), keyPair.Item1, keyPair.Item2,
				                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
				                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, CIRCUITS_RATIO,
				                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

				// A 100% point is overwritten with the full-load results, so the part-load table
				// matches the main figures.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100) {
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// IPLV is computed whenever working modes are requested, whatever the cooling status.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(
				unitCode, unitConfig.GetKey("size"), keyPair.Item1, keyPair.Item2,
				ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
				COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ
			);
		}

		#endregion INFO CALCULATION METHODS

		#region DB OPERATIONS

		private double[] loadPolyData (ePolyType unitType)
		{
			double waterVal;
			Tuple<string, string> keyPair;
			
			// Cooling and partial-recovery polynomials are evaluated at the air dry temperature,
			// and total-recovery ones at the recovery outlet water. Unknown types get NaN and
			// empty keys.
			switch (unitType) {
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
					waterVal = ke.Results.Cooling.AirExchanger.DryTemperature;
					keyPair = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
					break;
				case ePolyType.PartialRecoveryCapacity:
					waterVal = ke.Results.Cooling.AirExchanger.DryTemperature;
					keyPair = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
					break;
				case ePolyType.TotalRecoveryCapacity:
				case ePolyType.TotalRecoveryAbsorbed:
					waterVal = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					keyPair = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
					break;
				default:
					waterVal = double.NaN;
					keyPair = Tuple.Create(string.Empty, string.Empty);
					break;
			}

			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keyPair.Item1, keyPair.Item2, unitType, 0, waterVal);
		}

		private void loadPlumbingData ()
		{
			// Without plumbing ("00") no pumps are loaded and standby_pumps stays zero.
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", "00"))	return;
			
			ke.Results.Cooling.Pumps	= LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
			
			// Plumbing codes starting with "D" or "B" count every loaded pump again as standby.
			if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
				standby_pumps	= ke.Results.Cooling.Pumps.Count;

			foreach (var pump in ke.Results.Cooling.Pumps) {
				// Pump currents are added only to FLA and LRA values already greater than 0.
				if (ke.GeneralData.Electrics.FLA > 0)	ke.GeneralData.Electrics.FLA	+= pump.MaximumInputCurrent;
				if (ke.GeneralData.Electrics.LRA > 0)	ke.GeneralData.Electrics.LRA	+= pump.MaximumInputCurrent;
			}

			// Raised as a non-clearable message when no pump matched.
			if (!ke.Results.hasPumps())
				ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
		}

		private List<Envelope> loadEnvelopes (eCalcWhere operationMode)
		{
		   // The envelope key combines application, heat_recovery, version and fan_group, matching
		   // the key built in GetAvailableUnits.
		   var	versionKey	= BuildDbVersion(unitConfig.GetKey("application"),
			                                unitConfig.GetKey("heat_recovery"),
			                                unitConfig.GetKey("version"),
			                                unitConfig.GetKey("fan_group")
			                           );
		   
			return loadEnvelopes(unitConfig.GetKey("size"), versionKey, operationMode);
		}


		private List<Envelope> loadEnvelopes (string unitSize, string unitVersion, eCalcWhere operationMode)
		{
			var ends = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

			// For heat_recovery "D", the "dcp"-tagged envelope is merged into the standard one and
			// removed. If either envelope is absent, the list is returned unchanged.
			if (unitConfig.IsValue("heat_recovery", "D")) {
				var DCP = ends.Find(env => env.Tag == "dcp");
				var STD = ends.Find(env => env.Type == Envelope.EnvelopeType.Standard);
				if (STD != null && DCP != null) {
					STD.MergeWith(DCP);
					ends.Remove(DCP);
				}
			}
			
			return ends;
		}

		#endregion DB OPERATIONS

	} // class
} // namespace
