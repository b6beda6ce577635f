/*
 * Adapts a reversible water-to-water unit to the selection framework. It parses a commercial code
 * through a configuration engine, loads the unit's database values into the shared sWWchiller
 * structure DS, and runs cooling, heating and optional recovery calculations on it, plus part-load
 * and IPLV figures. GetUnitData is the main path: it reloads only when the commercial code differs
 * from the last one loaded, then calls calcWorkingModes, which reads the ranges set by Setup and
 * the data fetched through loadPolyData and loadEnvelopes. One of the two Init overloads must run
 * first, since they set unitCode, unitConfig and the defaults every other member reads. When the
 * engine is passed in (isEngineLinked), the class never changes the engine's commercial code
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.water_to_water {
	class WSH_2610_HP : _Base {
		/// <summary>
		/// Commercial code whose data currently sits in DS. It is empty until a load in GetUnitData
		/// completes, and it is cleared at the start of each new load.
		/// </summary>
		string oldComCode = string.Empty;
		/// <summary>
		/// Unit and nominal supply voltages, chosen from the power_supply key in GetUnitData and
		/// passed to the WaterToWater calculator. The nominal value is 400 in every branch.
		/// </summary>
		int unitVolt;
		int nominalVolt;
		/// <summary>
		/// Ordinary or Checking. In Checking mode the cooling user and heating geo option ranges
		/// come from the unit's envelopes instead of the fixed defaults.
		/// </summary>
		zentaVio.Generic.eSelectionType selType;

		/// <summary>
		/// Builds a private configuration engine from the full unit code, while unitCode keeps the
		/// code without its ".UE" part for database lookups. Checking selections bind the engine to
		/// matches.
		/// </summary>
		public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code) {
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;
			Setup();
		}
		/// <summary>
		/// Adopts an engine owned elsewhere. The selection type is read back from its BindToMatches
		/// flag, and isEngineLinked makes later calls leave its commercial code alone.
		/// </summary>
		public override void Init(Aldenex.Configurator.ConfigEngine engine) {
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Ordinary;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Sets the default outlet temperatures and thermal steps, with their ranges, used by
		/// calcWorkingModes and the Update methods. Heating reuses the cooling ranges crosswise:
		/// the heating geo side takes the cooling user limits (-6 to 16), and the heating user side
		/// takes the cooling geo limits (20 to 55).
		/// </summary>
		private void Setup() {
			// A fresh part-load calculator for each Init; calcWorkingModes uses it for the
			// part-load tables and IPLV.
			part_load = new Aldenex.ChillerSelector.partLoad();
			//cooling geo water out
			COOLING_GEO_WATER_OUT_MIN = 20d;
			COOLING_GEO_WATER_OUT_MAX = 55d;
			COOLING_GEO_WATER_OUT = 35d;
			//cooling side outer side
			COOLING_GEO_WATER_DT_MIN = 3d;
			COOLING_GEO_WATER_DT_MAX = 20d;
			COOLING_GEO_WATER_DT = 5d;
			//cooling usr water out
			COOLING_USR_WATER_OUT_MIN = -6d;
			COOLING_USR_WATER_OUT_MAX = 16d;
			COOLING_USR_WATER_OUT = 7d;
			//cooling side inner side
			COOLING_USR_WATER_DT_MIN = 3d;
			COOLING_USR_WATER_DT_MAX = 10d;
			COOLING_USR_WATER_DT = 5d;
			//heating geo water out
			HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
			HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
			HEATING_GEO_WATER_OUT = 7;
			//heating side outer side
			HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
			HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
			HEATING_GEO_WATER_DT = 3d;
			//heating usr water out
			HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
			HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
			HEATING_USR_WATER_OUT = 45;
			//heating side inner side
			HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
			HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
			HEATING_USR_WATER_DT = 5;
			//recovery usr water out
			RECOVERY_WATER_OUT_MIN = 40d;
			RECOVERY_WATER_OUT_MAX = 60d;
			RECOVERY_WATER_OUT = 45d;
			//recovery side inner side
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;
			//fill UnitInfo struct
			UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
			UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = true;
		}
		/// <summary>
		/// Fills the caller's structure with unit data and, when CalculateToo is set, with
		/// calculated results. The database is read only when the commercial code differs from
		/// oldComCode; otherwise the cached DS is reused. Returns false on a code parsing error, a
		/// failed database load, messages left after the copy, or any error message after
		/// calculation. unitDS is reassigned only on the path that reaches the end.
		/// </summary>
		public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true) {
			if (this.oldComCode == unitDS.CommercialCode) {
				// Same code: the engine is still set to it, unless the engine belongs to the
				// caller.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo) {
					// Refreshes the cached DS from unitDS without any database access.
					unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
					// Messages left on DS after the copy (only non-clearable ones are kept) are
					// handed back and the call fails before any recalculation.
					if (DS.Messages.Count > 0) {
						unitDS.Messages = DS.Messages;
						return false;
					}
				}
			}
			else {
				// From here on DS is the caller's structure, and the new code is remembered only
				// after loading. Any early return below leaves oldComCode empty, so a repeat call
				// with the same code loads again.
				DS = unitDS;
				this.oldComCode = string.Empty;
				if (!isEngineLinked) {
					unitConfig.CommercialCode = DS.CommercialCode;
				}
				// UnitSize is set before the parsing check, so on a parse error DS keeps this
				// value when false is returned.
				DS.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;
				// Clears the structure before loading; the rates are then taken from the engine.
				DS.ClearData();
				DS.rateItaly = unitConfig.UnitRateIta;
				DS.rateForeign = unitConfig.UnitRateExp;
				//set voltage
				switch (unitConfig.GetKey("power_supply")) {
					case "2":
					case "4":
						this.unitVolt = 230;
						this.nominalVolt = 400;
						break;
					case "5":
					case "9":
						this.unitVolt = 500;
						this.nominalVolt = 400;
						break;
					default:
						this.unitVolt = 400;
						this.nominalVolt = 400;
						break;
				}
				// Loads database values keyed by the configuration. A heat_recovery value of "°"
				// is passed as empty in the fourth argument but unchanged in the fifth. A failed
				// load returns false and leaves oldComCode empty.
				if (!DS.LoadValues(zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")),
					string.Empty,
					string.Empty,
					unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
					unitConfig.GetKey("heat_recovery"),
					unitConfig.GetKey("refrigerant"),
					zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")),
					unitConfig.GetKey("version"),
					zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
					string.Empty,
					false)) return false;
				//picture for out side graphic
				DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				// Set only now, after a complete load.
				this.oldComCode = unitDS.CommercialCode;
			}
			// Without CalculateToo, only data loading and the weight below run.
			if (CalculateToo) calcWorkingModes();
			// Working weight is the empty weight plus both exchanger contents truncated to whole
			// numbers, so 1200 + 15.7 + 9.9 gives 1224. It is left unchanged unless all three
			// values are positive.
			if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0.0 && DS.GeneralData.InnerExchanger.Content > 0.0) {
				DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
			}
			// Hands the structure back; success means no error message is recorded in DS.
			unitDS = DS;
			return !DS.Messages.HasErrors();
		}
		/// <summary>
		/// Returns the keys for polynomial and part-load lookups: always "H" plus the refrigerant
		/// key, and mode is not read. An empty pair comes back before Init, or when an unlinked
		/// engine cannot parse the code. When the engine is not linked, this call also switches it
		/// to commercialCode, and other members then see that code.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode) {
			if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
			if (!isEngineLinked) {
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
			}
			string s1 = "H";
			string s2 = unitConfig.GetKey("refrigerant");
			return Tuple.Create(s1, s2);
		}
		/// <summary>
		/// Refreshes three controls in a fixed order: index 0 is the cooling user outlet, 1 the
		/// heating geo outlet and 2 the recovery outlet, so ctrls needs at least three items.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls) {
			if (!isEngineLinked) {
				unitConfig.CommercialCode = commercial_code;
			}
			UpdateCoolUsrTwout(ctrls[0]);
			UpdateHeatGeoTwout(ctrls[1]);
			UpdateRecoveryTwout(ctrls[2]);
		}
		/// <summary>
		/// Uses this unit's envelopes only when the engine now holds commercialCode. A linked
		/// engine holding another code falls back to the base class, and the extra parameters are
		/// not passed on.
		/// </summary>
		public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters) {
			if (!isEngineLinked) {
				unitConfig.CommercialCode = commercialCode;
			}
			if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
			else return base.GetEnvelopes(commercialCode, mode);

		}
		/// <summary>
		/// Lists configurations of this unit that match the searched keys and asked capacities.
		/// Version codes and capacity intervals narrow the database search to sizes. Then, for each
		/// size and version, applications are tried in order, and the first whose configuration
		/// checks and whose envelopes cover the requested outlet temperatures is added. Each size
		/// and version pair therefore yields at most one entry, named by the unit name plus the
		/// joined option values.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS) {
			var returnList = new List<Tuple<string, string>>();

			DataTable foundList;
			var versionCodes = new List<string>();
			var cooling_interval = new Tuple<int, int>(default(int), default(int));
			var heating_interval = new Tuple<int, int>(default(int), default(int));


			//mandatory choice
			if (!searchedKeys.Contains("water_chiller")) return returnList;
			//chosen features check
			if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency")) versionCodes.Add("°");
			if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency")) versionCodes.Add("L");
			// An interval stays (0, 0) when no capacity is asked for that mode.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0) {
				cooling_interval = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
			}
			if (referenceDS.Results.Heating.Capacity_Asked > 0) {
				heating_interval = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
			}
			foundList = zentaVio.Generic.FindUnitRange(unitCode, versionCodes.ToArray(), cooling_interval, heating_interval);
			if (foundList == null || foundList.Rows.Count == 0) return returnList;

			// The chosen options array is reused and overwritten in place, with index 0 set to the
			// size from each row.
			var options = unitConfig.GetChosenOptions();
			List<Aldenex.ChillerSelector.Calculator.Envelope> envs;
			var foundOne = false;
			//foreach chosen size in range
			foreach (DataRow row in foundList.Rows) {
				options[0] = row["Size"].ToString();
				//foreach chosen former1_noise in commons versions
				foreach (var version in versionCodes) {
					options[unitConfig.GetKeyIndex("version")] = version;
					// Reset for each version, so the first fitting application ends the search for
					// that pair.
					foundOne = false;
					//foreach outdoor environment (even if not used)
					foreach (var application in unitConfig.GetKeyOptionList("application")) {
						if (foundOne == false) {
							options[unitConfig.GetKeyIndex("application")] = application;
							//check on the filled config (it may not yet exist)
							if (unitConfig.CheckConfiguration(options)) {
								//load envelops for usual variability
								var coolingEnvs = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], options[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling);
								// The application value goes into the unitVersion parameter of
								// loadEnvelopes.
								envs = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], options[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating);

								// The requested cooling user outlet is checked against the X axis
								// of the cooling envelopes, and the heating geo outlet against the
								// X axis of the heating envelopes.
								if (coolingEnvs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && envs.IsInRangeOfXaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature)) {
									returnList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
									foundOne = true;
								}
							}
						}
					}
				}
			}
			return returnList;
		}
		/// <summary>
		/// Compares dimension C with maxLength converted by 1000 in metric mode, otherwise by 304.8
		/// (millimetres per foot), so maxLength 3 gives 3000 or 914.4. A zero dimension never
		/// counts as too long.
		/// </summary>
		public override bool IsTooLong(int maxLength) {
			int w = DS.GeneralData.Dimensions.C;
			if (w == 0) return false;
			if (zentaVio.MySession.Current.AppSystem.IsMetricLength()) return w > maxLength * 1000d;
			else return w > maxLength * 304.8d;
		}
		/// <summary>
		/// Returns null until DS and the engine are set. Cooling passes geo-side temperatures
		/// before user-side ones, heating passes the user side first, and the slots after the
		/// exchanger connections get nulls and zeros.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null) {
			if (DS == null || unitConfig == null) return null;
			return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
				DS.Results.Cooling.Capacity,
				DS.Results.Cooling.OuterExchanger.InletTemperature,
				DS.Results.Cooling.OuterExchanger.OutletTemperature,
				DS.Results.Cooling.InnerExchanger.InletTemperature,
				DS.Results.Cooling.InnerExchanger.OutletTemperature,
				DS.Results.Heating.Capacity,
				DS.Results.Heating.InnerExchanger.InletTemperature,
				DS.Results.Heating.InnerExchanger.OutletTemperature,
				DS.Results.Heating.OuterExchanger.InletTemperature,
				DS.Results.Heating.OuterExchanger.OutletTemperature,
				DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
				DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), null, 0, 0, 0, 0, 0,
				null, 0, 0, 0, 0, 0,
				mSystem_converter
			);
		}
		/// <summary>
		/// Only one note exists: the alert_valveX warning, added when warnings are asked for, the
		/// application is "X" and the cooling user outlet is below 4. Otherwise the list is empty,
		/// and it is also empty when DS is not set.
		/// </summary>
		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null) {
			var returnList = new List<PageDocument.Document.baseElement>();
			if (DS == null) return returnList;
			if (warningOnly && unitConfig.IsValue("application", "X") && (DS.Results.Cooling.InnerExchanger.OutletTemperature < 4d)) {
				returnList.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
			}
			return returnList;
		}
		/// <summary>
		/// In Checking mode the range becomes the widest X extent over the cooling envelopes.
		/// Rounding to 5 decimals makes 16.000001 count as 16 and be kept. With the defaults, a
		/// value of 18 exceeds 16 and is reset to 7.
		/// </summary>
		private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox) {
			var min = COOLING_USR_WATER_OUT_MIN;
			var max = COOLING_USR_WATER_OUT_MAX;
			var defValue = COOLING_USR_WATER_OUT;
			var currValue = Math.Round(tbox.value, 5);

			if (selType == zentaVio.Generic.eSelectionType.Checking) {
				var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
				min = envelopes.Min(envelope => envelope.MinX());
				max = envelopes.Max(envelope => envelope.MaxX());
			}
			if (currValue < min || currValue > max) tbox.value = defValue;
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// Same as UpdateCoolUsrTwout for the heating geo outlet, using the heating envelopes in
		/// Checking mode. The defaults are -6 to 16, with 7 as the reset value.
		/// </summary>
		private void UpdateHeatGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox) {
			var min = HEATING_GEO_WATER_OUT_MIN;
			var max = HEATING_GEO_WATER_OUT_MAX;
			var defValue = HEATING_GEO_WATER_OUT;
			var currValue = Math.Round(tbox.value, 5);

			if (selType == zentaVio.Generic.eSelectionType.Checking) {
				var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
				min = envelopes.Min(envelope => envelope.MinX());
				max = envelopes.Max(envelope => envelope.MaxX());
			}
			if (currValue < min || currValue > max) tbox.value = defValue;
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// No envelope check here. The range is 40 to 60, except that heat_recovery "D" caps it at
		/// 50, so a value of 55 is then reset to 45.
		/// </summary>
		private void UpdateRecoveryTwout(Aldenex.ChillerSelector.Calculator.control_item tbox) {
			var min = RECOVERY_WATER_OUT_MIN;
			var max = RECOVERY_WATER_OUT_MAX;
			var defValue = RECOVERY_WATER_OUT;
			var currValue = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("heat_recovery", "D")) max = 50d;
			if (currValue < min || currValue > max) tbox.value = defValue;
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		#region private
		/// <summary>
		/// Runs the full calculation on DS: it builds cooling, heating and, when requested,
		/// recovery inputs, runs the WaterToWater calculator, then adds part-load tables and IPLV
		/// unless all calculations are skipped. The polynomials read exchanger temperatures already
		/// in DS.Results, so the caller's inputs must be in DS before this runs.
		/// </summary>
		private void calcWorkingModes() {
			//locals
			var cooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			var heating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			var recovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			Aldenex.ChillerSelector.WaterToWater partLoadCooling;
			// Full load (1) is passed to every part-load call below.
			double partLoadPercentage = 1;
			//cooling
			cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
			cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
			cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
			cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
			// Cooling uses the first exchanger coefficients; heating uses Kcoefficient2 on both
			// sides.
			cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
			cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
			cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
			cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
			cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
			cooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
			cooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
			cooling.Capacity = DS.GeneralData.Cooling.Capacity;
			cooling.Power = DS.GeneralData.Cooling.Power;
			cooling.Current = DS.GeneralData.Cooling.Current;
			cooling.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
			//heating
			heating.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
			heating.outer_exchanger.DT = HEATING_GEO_WATER_DT;
			heating.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
			heating.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
			heating.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
			heating.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			heating.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
			heating.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
			heating.inner_exchanger.DT = HEATING_USR_WATER_DT;
			heating.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
			heating.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
			heating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
			heating.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			heating.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
			heating.Capacity = DS.GeneralData.Heating.Capacity;
			heating.Power = DS.GeneralData.Heating.Power;
			heating.Current = DS.GeneralData.Heating.Current;
			heating.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
			heating.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
			heating.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
			//recovery
			if (DS.Results.Recovery.ToDo) {
				recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
				recovery.Power = -1;
				recovery.Capacity = DS.GeneralData.Recovery.Capacity;
				recovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
				recovery.inner_exchanger.DT = RECOVERY_WATER_DT;
				recovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
				recovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
				recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			// The calculator gets null for its second and fifth inputs and inherits
			// SkipStatusOnErrors from this object.
			partLoadCooling = new Aldenex.ChillerSelector.WaterToWater(cooling, null, heating, recovery, null, this.nominalVolt, this.unitVolt, DS.CalculationRule) {
				SkipStatusOnErrors = SkipStatusOnErrors
			};
			partLoadCooling.Run(DS);
			// Calculator messages are appended to those already in DS.
			DS.Messages.AddRange(partLoadCooling.Messages);
			// After this return, DS holds the base results but no energy analysis, part-load data
			// or IPLV.
			if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.SkipAllCalculations) return;

			// One key pair serves both modes, since PolynomialSearchKeys ignores the mode.
			var keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			// Energy analysis runs for a mode only when that mode succeeded and part-load data
			// exist for this size and keys.
			if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling)) {
				partLoadCooling.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, partLoadPercentage);
			}
			if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating)) {
				partLoadCooling.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, partLoadPercentage);
			}

			// The first part-load row is seeded with the full-load exchanger flows and
			// temperatures before part_load.Calculate fills the table. If that row has load 100,
			// it is then overwritten with the run's capacity, power and COP, stored as EER.
			if (DS.Results.Cooling.PartLoadData.Count > 0) {
				if (DS.Results.Cooling.Status) {
					DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
					DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
					DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
					DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
					DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
					DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
					DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
					DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;
					part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out bool partLoad_withDropTemp, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, partLoadPercentage, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);
					if (DS.Results.Cooling.PartLoadData[0].Load == 100) {
						DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
						DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
						DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
					}
					// A temperature drop found at part load is reported as a cooling message.
					if (partLoad_withDropTemp) {
						DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { @where = zentaVio.Generic.eCalcWhere.Cooling, message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
					}
				}
			}

			// Same seeding for heating, using the second exchanger coefficients. A drop is
			// reported with the same message type but tagged Heating.
			if (DS.Results.Heating.PartLoadData.Count > 0) {
				if (DS.Results.Heating.Status) {
					DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
					DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
					DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
					DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
					DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
					DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
					DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
					DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;
					part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData, DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, out bool partLoad_withDropTemp, DS.GeneralData.OuterExchanger.Kcoefficient2, DS.GeneralData.InnerExchanger.Kcoefficient2, DS.GeneralData.CoolingCircuit.ThermalDispersion, partLoadPercentage, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);
					if (DS.Results.Heating.PartLoadData[0].Load == 100) {
						DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
						DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
						DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
					}
					if (partLoad_withDropTemp) {
						DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { @where = zentaVio.Generic.eCalcWhere.Heating, message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
					}
				}
			}
			// IPLV is computed from the nominal cooling data and copies of the cooling pumps under
			// the 50 Hz AHRI rule, with no check of the cooling status.
			DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, zentaVio.Generic.AHRI_RULE_FOR_50HZ);
			//end method
		}
		/// <summary>
		/// Fetches polynomial coefficients for one type. Cooling, cooling-absorbed and
		/// partial-recovery types derive the lookup temperature from the cooling geo side, heating
		/// types derive it from the heating geo side, and any other type passes NaN.
		/// </summary>
		private double[] loadPolyData(zentaVio.Generic.ePolyType unitType) {
			double inTemp;
			var keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType) {
				case var s when s == zentaVio.Generic.ePolyType.CoolingCapacity || s == zentaVio.Generic.ePolyType.CoolingAbsorbed || s == zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
					inTemp = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
					break;
				case var s when s == zentaVio.Generic.ePolyType.HeatingCapacity || s == zentaVio.Generic.ePolyType.HeatingAbsorbed:
					inTemp = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					break;
				default: inTemp = double.NaN; break;
			};
			return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, inTemp);
		}

		/// <summary>
		/// Uses the size and application currently held by the engine.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode) {
			return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
		}
		/// <summary>
		/// The fourth argument is always Cooling; only the last one varies with operationMode.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode) {
			return zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling, operationMode);
		}
		#endregion
	}
}
