/*
 * Selects and rates one family of reversible water-to-water units. Init binds a configuration
 * engine and calls Setup, which sets the default water temperature ranges. GetUnitData decodes a
 * commercial code into the data set DS, loads its database values and runs calcWorkingModes.
 * calcWorkingModes builds per-mode inputs from those defaults, from polynomials (loadPolyData) and
 * from envelopes (loadEnvelopes), runs the WaterToWater calculator, turns some flow messages into
 * warnings, then fills part-load rows and IPLV. DS and its cache key oldComCode persist across
 * calls, and when the engine is built here each public entry point first writes its commercial
 * code into it, because GetKey reads the engine's current code.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.EnergyData;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Calculator = Aldenex.ChillerSelector.Calculator;
using Configurator = Aldenex.Configurator;

namespace Selection.water_to_water {
	/// <summary>
	/// Every calculation reads the ranges set in Setup, and both Init overloads call Setup last, so
	/// they are in place before GetUnitData or UpdateOptions run.
	/// </summary>
	internal class WFN_2007_CO : _Base {
		#region "Properties"
		#endregion

		#region "Fields"
		/// <summary>
		/// Supply voltage decoded from the power_supply key in GetUnitData (230 for codes 2 and 4,
		/// 500 for 5 and 9, otherwise 400); it is passed with nominalVolt to WaterToWater.
		/// </summary>
		private int unitVolt;
		/// <summary>
		/// Reference voltage, set to 400 on each reload and passed to WaterToWater alongside
		/// unitVolt.
		/// </summary>
		private int nominalVolt;
		/// <summary>
		/// Commercial code of the data cached in DS; empty means nothing valid is cached, which
		/// forces GetUnitData to reload from the database.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Set by Init; UpdateRecoveryTwout narrows the recovery outlet range from envelopes only
		/// when this is Checking.
		/// </summary>
		private Generic.eSelectionType selType;
		#endregion

		/// <summary>
		/// Builds its own engine, so isEngineLinked is false and later calls write their commercial
		/// code into it. The .UE suffix is stripped only from the stored unitCode; the engine still
		/// receives the full code, and BindToMatches is on only for Checking selections.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code) {
			this.unitCode = unit_code.Replace(@".UE", "");
			this.selType = sel_type;
			this.unitConfig = new Configurator.ConfigEngine(unit_code);
			this.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
			this.unitConfig.CommercialCode = commercial_code;

			this.isEngineLinked = false;

			this.Setup();
		}

		/// <summary>
		/// Reuses a caller's engine: isEngineLinked becomes true, so this class never overwrites
		/// the engine's CommercialCode, and the selection type is inferred back from BindToMatches.
		/// </summary>
		public override void Init(Configurator.ConfigEngine engine) {
			this.unitCode = engine.UnitCode.Replace(@".UE", "");
			this.selType = (engine.BindToMatches) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Generic;
			this.unitConfig = engine;

			this.isEngineLinked = true;

			this.Setup();
		}

		/// <summary>
		/// Heating ranges mirror the cooling ones with the sides swapped. In heating, the source
		/// side takes the cooling user-side limits (outlet -8 to 16, step 3 to 15) and the user
		/// side takes the cooling source-side limits (outlet 20 to 55, step 2 to 20); only the
		/// defaults are set separately.
		/// </summary>
		private void Setup() {
			// A fresh part-load helper per Init; calcWorkingModes uses it both for part-load rows
			// and for IPLV.
			this.part_load = new partLoad();

			this.COOLING_GEO_WATER_OUT_MIN = 20.0;
			this.COOLING_GEO_WATER_OUT_MAX = 55.0;
			this.COOLING_GEO_WATER_OUT = 35.0;
			this.COOLING_GEO_WATER_DT_MIN = 2.0;
			this.COOLING_GEO_WATER_DT_MAX = 20.0;
			this.COOLING_GEO_WATER_DT = 05.0;

			this.COOLING_USR_WATER_OUT_MIN = -08.0;
			this.COOLING_USR_WATER_OUT_MAX = 16.0;
			this.COOLING_USR_WATER_OUT = 07.0;
			this.COOLING_USR_WATER_DT_MIN = 3.0;
			this.COOLING_USR_WATER_DT_MAX = 15.0;
			this.COOLING_USR_WATER_DT = 05.0;

			this.HEATING_GEO_WATER_OUT_MIN = this.COOLING_USR_WATER_OUT_MIN;
			this.HEATING_GEO_WATER_OUT_MAX = this.COOLING_USR_WATER_OUT_MAX;
			this.HEATING_GEO_WATER_OUT = 07.0;
			this.HEATING_GEO_WATER_DT_MIN = this.COOLING_USR_WATER_DT_MIN;
			this.HEATING_GEO_WATER_DT_MAX = this.COOLING_USR_WATER_DT_MAX;
			this.HEATING_GEO_WATER_DT = 03.0;

			this.HEATING_USR_WATER_OUT_MIN = this.COOLING_GEO_WATER_OUT_MIN;
			this.HEATING_USR_WATER_OUT_MAX = this.COOLING_GEO_WATER_OUT_MAX;
			this.HEATING_USR_WATER_OUT = 45.0;
			this.HEATING_USR_WATER_DT_MIN = this.COOLING_GEO_WATER_DT_MIN;
			this.HEATING_USR_WATER_DT_MAX = this.COOLING_GEO_WATER_DT_MAX;
			this.HEATING_USR_WATER_DT = 5.0;

			// Recovery outlet range used by UpdateRecoveryTwout, unless a Checking selection with
			// total recovery replaces it from the envelopes.
			this.RECOVERY_WATER_OUT_MIN = 40.0;
			this.RECOVERY_WATER_OUT_MAX = 50.0;
			this.RECOVERY_WATER_OUT = 45.0;
			this.RECOVERY_WATER_DT_MIN = 3.0;
			this.RECOVERY_WATER_DT_MAX = 15.0;
			this.RECOVERY_WATER_DT = 05.0;

			this.UnitInfo.Family = Calculator.UnitInfos.Families.WaterCondensed;
			this.UnitInfo.Type = Calculator.UnitInfos.Types.CoolingAndHeating;
			this.UnitInfo.IsGasReversible = false;
		}

		/// <summary>
		/// Returns false when the code fails to parse, when database values cannot be loaded, or,
		/// on the cached path, when stored messages exist; otherwise it returns whether DS is free
		/// of errors. unitDS is replaced by the cached DS on every path that gets past these
		/// checks.
		/// </summary>
		public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true) {
			// Cache hit: the commercial code matches the last complete load, so configuration
			// parsing and database lookups are skipped.
			if (this.oldComCode == unitDS.CommercialCode) {
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo) {
					// Refreshes data from the cached DS through ClearAndCopyDataButKeepingPumps;
					// if the cached set carries any messages they are handed back and the call
					// stops before recalculating.
					unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);
					if (this.DS.Messages.Count > 0) {
						unitDS.Messages = this.DS.Messages;
						return false;
					}
				}
			} else {
				#region "Get / Edit"
				this.DS = unitDS;
				// Cleared first so that any early return below leaves no cache key, and the next
				// call reloads instead of reusing a half-filled DS.
				this.oldComCode = string.Empty;
				if (this.isEngineLinked == false) {
					this.unitConfig.CommercialCode = this.DS.CommercialCode;
				}

				// The parse result of the code just set is checked right after the size is read;
				// on ParsingCodeError nothing is loaded and the cache stays empty.
				this.DS.UnitSize = this.unitConfig.GetKey("size");

				if (this.unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) {
					return false;
				}

				this.DS.ClearData();
				this.DS.rateItaly = this.unitConfig.UnitRateIta;
				this.DS.rateForeign = this.unitConfig.UnitRateExp;
				
				// Example: power_supply 5 gives unitVolt 500 against nominal 400; any unlisted
				// code falls back to 400.
				this.nominalVolt = 400;
				switch (this.unitConfig.GetKey("power_supply")) {
					case "2":
					case "4":
						this.unitVolt = 230;
						break;
					case "5":
					case "9":
						this.unitVolt = 500;
						break;
					default:
						this.unitVolt = 400;
						break;
				}

				// Each argument is a database lookup key built from configuration keys. The fourth
				// is left empty when heat_recovery is °, while the fifth always passes the raw
				// heat_recovery key.
				if (this.DS.LoadValues(
					Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("power_supply"), this.unitConfig.GetKey("refrigerant")),
					Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("refrigerant")),
					Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("application"), this.unitConfig.GetKey("refrigerant")),
					(this.unitConfig.IsValue("heat_recovery", "°")) ? "" : Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("refrigerant")),
					this.unitConfig.GetKey("heat_recovery"),
					Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("application"), this.unitConfig.GetKey("refrigerant")),
					Generic.BuildDbVersion(this.unitConfig.GetKey("power_supply"), this.unitConfig.GetKey("refrigerant")),
					this.unitConfig.GetKey("setup"),
					Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("setup"), this.unitConfig.GetKey("heat_recovery")), string.Empty
					) == false) {
					return false;
				}

				// With any heat recovery option the outer exchanger connections are cleared, and
				// the dimensions just loaded are replaced by an empty Dimensions object.
				if (this.unitConfig.IsValue("heat_recovery", "°") == false) {
					this.DS.GeneralData.OuterExchanger.ConnectionsIn = string.Empty;
					this.DS.GeneralData.OuterExchanger.ConnectionsOut = string.Empty;
					this.DS.GeneralData.Dimensions = new Dimensions();
				}

				// Sizes ending in 1 or 2 use the small drawing and every other size uses the big
				// one; _SP is appended when the technical space is not empty. Example: a size
				// ending in 1 with technical space data gives WF_Small_SP.jpg.
				if (this.DS.UnitSize.EndsWith("1")) {
					this.DS.GeneralData.Dimensions.DrawingName = string.Format(@"WF_Small{0}.jpg", (this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
				} else if (this.DS.UnitSize.EndsWith("2")) {
					this.DS.GeneralData.Dimensions.DrawingName = string.Format(@"WF_Small{0}.jpg", (this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
				} else {
					this.DS.GeneralData.Dimensions.DrawingName = string.Format(@"WF_Big{0}.jpg", (this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
				}

				// A MODENE of F marks the main energy data and each extra entry as variable flow
				// on both the source side (VW) and the plant side (VWVO); other values keep what
				// LoadValues set.
				if (this.DS.EnergyData.IsEmpty() == false) {
					if (this.DS.EnergyData.MODENE == "F") {
						this.DS.EnergyData.SourceVariableFlow = true;
						this.DS.EnergyData.SourceFlowPattern = "VW";
						this.DS.EnergyData.PlantVariableFlow = true;
						this.DS.EnergyData.PlantFlowPattern = "VWVO";
					}
					foreach (ExtraData ed in this.DS.EnergyData.Extras) {
						if (ed.MODENE == "F") {
							ed.SourceVariableFlow = true;
							ed.SourceFlowPattern = "VW";
							ed.PlantVariableFlow = true;
							ed.PlantFlowPattern = "VWVO";
						}
					}
				}
				#endregion
				// The cache key is stored only after a complete, successful load.
				this.oldComCode = unitDS.CommercialCode;
			}

			// Runs on both the fresh and the cached path when CalculateToo is true; with false,
			// only database data is returned.
			if (CalculateToo) {
				this.calcWorkingModes();
			}

			unitDS = this.DS;
			// Success depends on all messages in DS, including those appended by calcWorkingModes.
			return !this.DS.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the model and refrigerant keys used for polynomial and part-load lookups; an
		/// empty pair means the class is not initialised or the code does not parse. When the
		/// engine is not linked, calling this also switches the engine to commercialCode.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode) {
			if (this.unitCode == null || this.unitConfig == null) {
				return Tuple.Create(string.Empty, string.Empty);
			}

			if (this.isEngineLinked == false) {
				this.unitConfig.CommercialCode = commercialCode;
				if (this.unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) {
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			string model = this.unitConfig.GetKey("model");
			string refrigerant = this.unitConfig.GetKey("refrigerant");

			return Tuple.Create(model, refrigerant);
		}

		/// <summary>
		/// ctrls must hold the recovery inlet control at index 0 and the outlet control at index 1;
		/// a list shorter than two throws.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls) {
			if (this.isEngineLinked == false) {
				this.unitConfig.CommercialCode = commercial_code;
			}

			this.UpdateRecoveryTwout(ctrls[0], ctrls[1]);
		}

		/// <summary>
		/// Serves envelopes from this configuration when the engine holds the requested code; a
		/// linked engine on another code falls back to the base lookup.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters) {
			if (this.isEngineLinked == false) {
				this.unitConfig.CommercialCode = commercialCode;
			}

			if (this.unitConfig.CommercialCode == commercialCode) {
				return this.loadEnvelopes(mode);
			}

			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Returns pairs of (unit code, unit name plus concatenated option codes), one for each
		/// matching size, version and setup. The list is empty whenever a required key is missing
		/// or the range table has no rows.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS) {
			List<Tuple<string, string>> output = new List<Tuple<string, string>>();
			DataTable tb;
			List<string> setups = new List<string>();
			List<string> versions = new List<string>();
			Tuple<int, int> requestedCapacityMin = new Tuple<int, int>(0, 0);
			Tuple<int, int> requestedCapacityMax = new Tuple<int, int>(0, 0);

			// Only water_chiller searches apply to this family.
			if (searchedKeys.Contains(@"water_chiller") == false) {
				return output;
			}
			// A literal gas- entry means a refrigerant filter was requested; unless it comes
			// together with both gas-R134a and gas-R513A, nothing is returned.
			if (searchedKeys.Contains(@"gas-")) {
				if (!(searchedKeys.Contains(@"gas-R134a") && searchedKeys.Contains(@"gas-R513A"))) {
					return output;
				}
			}

			// Refrigerant options are taken by position, 0 and 1 by default; gas-R134a narrows the
			// search to position 0 and gas-R513A to position 1. With both keys present the later
			// check wins, so only position 1 is searched.
			string[] refrigerants = this.unitConfig.GetKeyOptionList("refrigerant");
			int refrigerantStart = 0;
			int refrigerantCount = 2;
			if (searchedKeys.Contains(@"gas-R134a")) {
				refrigerantStart = 0;
				refrigerantCount = 1;
			}
			if (searchedKeys.Contains(@"gas-R513A")) {
				refrigerantStart = 1;
				refrigerantCount = 1;
			}
			// Version strings are a version code, a space and a refrigerant (° for standard, A for
			// high efficiency); the row loop below splits them back apart on that space.
			if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard")) {
				for (int i = refrigerantStart; i < refrigerantStart + refrigerantCount; ++i) {
					versions.Add(@"° " + refrigerants[i]);
				}
			}
			if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency")) {
				for (int i = refrigerantStart; i < refrigerantStart + refrigerantCount; ++i) {
					versions.Add(@"A " + refrigerants[i]);
				}
			}
			// Setup ° covers the plain versions and L the low-noise ones; with no version key at
			// all, setups stays empty and no row can produce output.
			if (searchedKeys.Contains(@"version-standard") || searchedKeys.Contains(@"version-highefficiency")) {
				setups.Add(@"°");
			}
			if (searchedKeys.Contains(@"version-lownoise-standard") || searchedKeys.Contains(@"version-lownoise-highefficiency")) {
				setups.Add(@"L");
			}

			// Capacity windows are (low, high) bounds from the asked capacity and its percent
			// tolerance, truncated to int. Cooling fills requestedCapacityMin and heating fills
			// requestedCapacityMax. Example: 123 asked with 5% gives (116, 129); a zero request
			// leaves (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0) {
				requestedCapacityMin = new Tuple<int, int>(((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)))),
					((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)))));
			}
			if (referenceDS.Results.Heating.Capacity_Asked > 0) {
				requestedCapacityMax = new Tuple<int, int>(((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)))),
					((int)(referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)))));
			}

			tb = FindUnitRange(this.unitCode, versions.ToArray(), requestedCapacityMin, requestedCapacityMax);
			if (tb == null || tb.Rows.Count == 0) {
				return output;
			}

			// options is the engine's chosen option list and is rewritten in place for each
			// candidate; index 0 is treated as the size.
			List<string> options = this.unitConfig.GetChosenOptions();
			bool found = false;
			foreach (DataRow row in tb.Rows) {
				options[0] = row["Size"].ToString();
				// The Version column splits into the version code and the refrigerant, matching
				// the format built above.
				string[] ver = row["Version"].ToString().Split(' ');
				options[this.unitConfig.GetKeyIndex("version")] = ver[0];
				options[this.unitConfig.GetKeyIndex("refrigerant")] = ver[1];
				foreach (string setup in setups) {
					options[this.unitConfig.GetKeyIndex("setup")] = setup;
					// found is reset for each setup, so each setup yields at most one entry per
					// row: the first application whose configuration checks and whose envelopes
					// fit.
					found = false;
					foreach (string application in this.unitConfig.GetKeyOptionList("application")) {
						if (found == false) {
							options[this.unitConfig.GetKeyIndex("application")] = application;
							if (this.unitConfig.CheckConfiguration(options)) {
								List<Envelope> coolingEnvelopes = this.loadEnvelopes(options[this.unitConfig.GetKeyIndex("size")],
									Generic.BuildDbVersion(options[this.unitConfig.GetKeyIndex("version")], options[this.unitConfig.GetKeyIndex("application")]),
									Generic.eCalcWhere.Cooling);
								List<Envelope> heatingEnvelopes = this.loadEnvelopes(options[this.unitConfig.GetKeyIndex("size")],
									Generic.BuildDbVersion(options[this.unitConfig.GetKeyIndex("version")], options[this.unitConfig.GetKeyIndex("application")]),
									Generic.eCalcWhere.Heating);
								// The cooling inner-exchanger outlet must lie within the X range
								// of the cooling envelopes, and the heating outer-exchanger outlet
								// within the Y range of the heating envelopes.
								if (coolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
									heatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature)) {
									// The option codes are joined with no separator and appended
									// to the unit name.
									output.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join(@"", options.ToArray())));
									found = true;
								}
							}
						}
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Compares dimension C of the loaded unit with a limit in metres or feet, taking C as
		/// millimetres: maxLength 3 gives 3000 in metric or 914.4 in imperial. A C of 0 means no
		/// length data and never counts as too long.
		/// </summary>
		public override bool IsTooLong(int maxLength) {
			int limit = this.DS.GeneralData.Dimensions.C;

			if (limit == 0) {
				return false;
			}

			if (MySession.Current.AppSystem.IsMetricLength()) {
				return (limit > maxLength * 1000);
			}
			return (limit > maxLength * 304.8);
		}

		/// <summary>
		/// Returns null before both a data set and an engine exist; otherwise it forwards the
		/// current cooling and heating results, circuit counts and connections to the shared
		/// document builder.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null) {
			if (this.DS == null || this.unitConfig == null) {
				return null;
			}

			return Generic.GetTechnicalDocument(language, this.unitConfig, "model"
				, false
				, this.DS.Results.Cooling.Capacity, this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature
				, this.DS.Results.Cooling.InnerExchanger.InletTemperature, this.DS.Results.Cooling.InnerExchanger.OutletTemperature
				, this.DS.Results.Heating.Capacity, this.DS.Results.Heating.InnerExchanger.InletTemperature, this.DS.Results.Heating.InnerExchanger.OutletTemperature
				, this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature
				, this.DS.GeneralData.CoolingCircuit.CircuitNumber, this.DS.GeneralData.CoolingCircuit.CompressorNumber
				, this.DS.GeneralData.OuterExchanger.Connections(), this.DS.GeneralData.InnerExchanger.Connections()
				, null, 0, 0, 0.0, 0, 0.0
				, null, 0, 0, 0.0, 0, 0.0
				, mSystem_converter
				);
		}

		/// <summary>
		/// Keeps the recovery outlet control within the allowed range and sets the limits of both
		/// controls. In a Checking selection with total recovery T the range comes from the Y
		/// extent of the cooling envelopes, which needs at least one envelope because Min and Max
		/// throw on an empty list.
		/// </summary>
		private void UpdateRecoveryTwout(control_item tbox_win, control_item tbox_wout) {
			double minTwout = this.RECOVERY_WATER_OUT_MIN;
			double maxTwout = this.RECOVERY_WATER_OUT_MAX;
			double twout = this.RECOVERY_WATER_OUT;
			// Rounding to 5 decimals means a value a hair past a limit, such as 50.000001 against
			// 50, still counts as inside.
			double currentValue = Math.Round(tbox_wout.value, 5);

			if (this.selType == Generic.eSelectionType.Checking && this.unitConfig.IsValue("heat_recovery", "T")) {
				List<Envelope> envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
				minTwout = envelopes.Min(envelope => envelope.MinY());
				maxTwout = envelopes.Max(envelope => envelope.MaxY());

				// The default is lowered to the envelope maximum but is not raised to its minimum.
				if (twout > maxTwout) {
					twout = maxTwout;
				}
			}

			// controllo values fuori range
			if (currentValue < minTwout || currentValue > maxTwout) {
				// Keeps the user's step: inlet 40 and outlet 55 against a 40 to 50 range give
				// deltaT 15, so the outlet becomes 45 and the inlet 30.
				double deltaT = Math.Round((tbox_wout.value - tbox_win.value), 2);
				tbox_wout.value = twout;
				tbox_win.value = twout - deltaT;
			}

			// set new min/max
			tbox_wout.minimum_value = minTwout;
			tbox_wout.maximum_value = maxTwout;
			// The inlet maximum sits the minimum recovery step below the outlet maximum, for
			// example 50 - 3 = 47; the inlet minimum is left unchanged.
			tbox_win.maximum_value = maxTwout - this.RECOVERY_WATER_DT_MIN;
		}

		/// <summary>
		/// Needs DS loaded by GetUnitData, because the polynomials, the envelopes and the exchanger
		/// data all read from it.
		/// </summary>
		private void calcWorkingModes() {
			#region "Evaluate DS"
			WaterToWater wtw;

			WaterToWater.UnitInfo cooling = new WaterToWater.UnitInfo();
			WaterToWater.UnitInfo heating = new WaterToWater.UnitInfo();
			WaterToWater.UnitInfo recovery = new WaterToWater.UnitInfo();

			// Cooling source side: default limits from Setup plus the exchanger K coefficient and
			// flow limits from the database.
			cooling.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
			cooling.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
			cooling.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
			cooling.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
			cooling.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
			cooling.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
			cooling.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;

			cooling.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
			cooling.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
			cooling.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
			cooling.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
			cooling.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
			cooling.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
			cooling.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;

			// Polynomials are fetched before Run, so their outlet-water argument comes from the
			// temperatures already in DS.Results.
			cooling.coeff_capacity = this.loadPolyData(ePolyType.CoolingCapacity);
			cooling.coeff_power = this.loadPolyData(ePolyType.CoolingAbsorbed);
			cooling.Capacity = this.DS.GeneralData.Cooling.Capacity;
			cooling.Power = this.DS.GeneralData.Cooling.Power;
			cooling.Current = this.DS.GeneralData.Cooling.Current;
			cooling.envelopes = this.loadEnvelopes(eCalcWhere.Cooling);

			// Heating starts as a copy of the cooling inputs, including the cooling temperature
			// defaults, and swaps in heating polynomials and envelopes. Without heating, or
			// without recovery, the matching UnitInfo stays as constructed.
			if (DS.Results.Heating.ToDo) {
				heating = cooling.DeepCopy();
				heating.coeff_capacity = this.loadPolyData(ePolyType.HeatingCapacity);
				heating.coeff_power = this.loadPolyData(ePolyType.HeatingAbsorbed);
				heating.envelopes = this.loadEnvelopes(eCalcWhere.Heating);
			}

			if (DS.Results.Recovery.ToDo) {
				// Partial recovery D uses its own capacity polynomial and sets Power to -1; any
				// other recovery option uses total-recovery data and leaves Power as constructed.
				if (this.unitConfig.IsValue("heat_recovery", "D")) {
					recovery.coeff_capacity = this.loadPolyData(ePolyType.PartialRecoveryCapacity);
					recovery.Power = -1;
				} else {
					recovery.coeff_capacity = this.loadPolyData(ePolyType.TotalRecoveryCapacity);
				}
				recovery.Capacity = this.DS.GeneralData.Recovery.Capacity;
				
				recovery.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
				recovery.inner_exchanger.DT = this.RECOVERY_WATER_DT;
				recovery.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
				recovery.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
				recovery.inner_exchanger.Kcoefficient = this.DS.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery.inner_exchanger.Qmin = this.DS.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery.inner_exchanger.Qmax = this.DS.GeneralData.RecoveryExchanger.MaximumFlow;

			}

			// The second and fifth inputs are null.
			wtw = new WaterToWater(cooling, null, heating, recovery, null, this.nominalVolt, this.unitVolt, this.DS.CalculationRule);
			wtw.IsWaterReversible = true;
			wtw.GasType = this.DS.GeneralData.CoolingCircuit.GasType;
			wtw.EvaporatorType = this.DS.GeneralData.InnerExchanger.Type;
			wtw.SkipStatusOnErrors = this.SkipStatusOnErrors;

			// Run fills the DS results, and its messages are appended to any already in DS rather
			// than replacing them.
			wtw.Run(this.DS);
			this.DS.Messages.AddRange(wtw.Messages);

			// A flow-limit error becomes a warning when the limit is known (not NaN), the
			// exchanger thermal step is within 3 to 10 inclusive, and the flow really is past the
			// limit. Example: evaporator flow 1.8 under a minimum of 2.0 at step 5 becomes a
			// warning; the same flow at step 12 stays an error.
			if (this.DS.Messages.Count() > 0) {
				// Iterates a snapshot of the list; Find flags the matching entry inside
				// DS.Messages.
				foreach (CalculationMessage message in this.DS.Messages.ToList()) {
					if (this.DS.Results.Cooling.ToDo && message.where == eCalcWhere.Cooling) {
						if (message.message == eCalcMessages.MinWaterFlow_Condenser && double.IsNaN(this.DS.GeneralData.OuterExchanger.MinimumFlow) == false && this.DS.Results.Cooling.OuterExchanger.ThermalStep >= 3 && this.DS.Results.Cooling.OuterExchanger.ThermalStep <= 10 && this.DS.Results.Cooling.OuterExchanger.Flow < this.DS.GeneralData.OuterExchanger.MinimumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MaxWaterFlow_Condenser && double.IsNaN(this.DS.GeneralData.OuterExchanger.MaximumFlow) == false && this.DS.Results.Cooling.OuterExchanger.ThermalStep >= 3 && this.DS.Results.Cooling.OuterExchanger.ThermalStep <= 10 && this.DS.Results.Cooling.OuterExchanger.Flow > this.DS.GeneralData.OuterExchanger.MaximumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MinWaterFlow_Evaporator && double.IsNaN(this.DS.GeneralData.InnerExchanger.MinimumFlow) == false && this.DS.Results.Cooling.InnerExchanger.ThermalStep >= 3 && this.DS.Results.Cooling.InnerExchanger.ThermalStep <= 10 && this.DS.Results.Cooling.InnerExchanger.Flow < this.DS.GeneralData.InnerExchanger.MinimumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MaxWaterFlow_Evaporator && double.IsNaN(this.DS.GeneralData.InnerExchanger.MaximumFlow) == false && this.DS.Results.Cooling.InnerExchanger.ThermalStep >= 3 && this.DS.Results.Cooling.InnerExchanger.ThermalStep <= 10 && this.DS.Results.Cooling.InnerExchanger.Flow > this.DS.GeneralData.InnerExchanger.MaximumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}

						// Status is recomputed after each cooling message and is true only when no
						// cooling message remains a non-warning. With no cooling messages this
						// line never runs, and Status keeps the value Run gave it.
						this.DS.Results.Cooling.Status = (this.DS.Messages.Where(m => (m.where == eCalcWhere.Cooling && m.IsWarning == false)).Count() == 0);
					}
					if (this.DS.Results.Heating.ToDo && message.where == eCalcWhere.Heating) {
						if (message.message == eCalcMessages.MinWaterFlow_Condenser && double.IsNaN(this.DS.GeneralData.OuterExchanger.MinimumFlow) == false && this.DS.Results.Heating.OuterExchanger.ThermalStep >= 3 && this.DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && this.DS.Results.Heating.OuterExchanger.Flow < this.DS.GeneralData.OuterExchanger.MinimumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MaxWaterFlow_Condenser && double.IsNaN(this.DS.GeneralData.OuterExchanger.MaximumFlow) == false && this.DS.Results.Heating.OuterExchanger.ThermalStep >= 3 && this.DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && this.DS.Results.Heating.OuterExchanger.Flow > this.DS.GeneralData.OuterExchanger.MaximumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MinWaterFlow_Evaporator && double.IsNaN(this.DS.GeneralData.InnerExchanger.MinimumFlow) == false && this.DS.Results.Heating.InnerExchanger.ThermalStep >= 3 && this.DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && this.DS.Results.Heating.InnerExchanger.Flow < this.DS.GeneralData.InnerExchanger.MinimumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}
						if (message.message == eCalcMessages.MaxWaterFlow_Evaporator && double.IsNaN(this.DS.GeneralData.InnerExchanger.MaximumFlow) == false && this.DS.Results.Heating.InnerExchanger.ThermalStep >= 3 && this.DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && this.DS.Results.Heating.InnerExchanger.Flow > this.DS.GeneralData.InnerExchanger.MaximumFlow) {
							this.DS.Messages.Find(m => (m == message)).IsWarning = true;
						}

						// Same rule for heating, counting only heating messages.
						this.DS.Results.Heating.Status = (this.DS.Messages.Where(m => (m.where == eCalcWhere.Heating && m.IsWarning == false)).Count() == 0);
					}
				}
			}

			// NoSeasonalEfficiency stops here, skipping energy analysis, part-load rows and IPLV.
			if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoSeasonalEfficiency) {
				return;
			}
			#endregion

			#region "Part Load w/ Polynomials"
			// Model and refrigerant keys, shared by the cooling and heating part-load lookups
			// below.
			Tuple<string, string> unitKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

			// Energy analysis runs only for a mode whose full-load status is good and for which
			// part-load data exists for this size and these keys.
			if (this.DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), unitKeys.Item1, unitKeys.Item2, partLoad.OperatingMode.Cooling)) {
				wtw.Calculate_Cooling_EnergyAnalysis(
					ref this.DS
					, this.unitCode, unitKeys.Item1, unitKeys.Item2
					, this.COOLING_GEO_WATER_DT, this.COOLING_USR_WATER_DT, this.COOLING_GEO_WATER_OUT_MIN, 1.0, true);
			}

			if (this.DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), unitKeys.Item1, unitKeys.Item2, partLoad.OperatingMode.Heating)) {
				wtw.Calculate_Heating_EnergyAnalysis(
					ref this.DS
					, this.unitCode, unitKeys.Item1, unitKeys.Item2
					, this.HEATING_GEO_WATER_DT, this.HEATING_USR_WATER_DT, this.HEATING_GEO_WATER_OUT_MIN, 1.0, true);
			}

			// Row 0 is seeded with the full-load water conditions before part_load.Calculate
			// processes the list.
			if (this.DS.Results.Cooling.PartLoadData.Count > 0 && this.DS.Results.Cooling.Status) {
				this.DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = this.DS.Results.Cooling.OuterExchanger.Flow;
				this.DS.Results.Cooling.PartLoadData[0].OuterWaterIn = this.DS.Results.Cooling.OuterExchanger.InletTemperature;
				this.DS.Results.Cooling.PartLoadData[0].OuterWaterOut = this.DS.Results.Cooling.OuterExchanger.OutletTemperature;
				this.DS.Results.Cooling.PartLoadData[0].OuterWaterDt = this.DS.Results.Cooling.OuterExchanger.ThermalStep;
				this.DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = this.DS.Results.Cooling.InnerExchanger.Flow;
				this.DS.Results.Cooling.PartLoadData[0].InnerWaterIn = this.DS.Results.Cooling.InnerExchanger.InletTemperature;
				this.DS.Results.Cooling.PartLoadData[0].InnerWaterOut = this.DS.Results.Cooling.InnerExchanger.OutletTemperature;
				this.DS.Results.Cooling.PartLoadData[0].InnerWaterDt = this.DS.Results.Cooling.InnerExchanger.ThermalStep;

				bool tooLow;
				this.part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), unitKeys.Item1, unitKeys.Item2,
					this.DS.Results.Cooling.PartLoadData,
					this.DS.GeneralData.Cooling.Capacity, this.DS.GeneralData.Cooling.Power,
					this.COOLING_GEO_WATER_DT, this.COOLING_USR_WATER_DT, this.COOLING_GEO_WATER_OUT_MIN, out tooLow,
					this.DS.GeneralData.OuterExchanger.Kcoefficient,
					this.DS.GeneralData.InnerExchanger.Kcoefficient,
					this.DS.GeneralData.CoolingCircuit.ThermalDispersion,
					1.0,
					null, null,
					true,
					mode: partLoad.OperatingMode.Cooling, rule: this.DS.CalculationRule
				);

				// When row 0 is at 100% load, it is overwritten with the capacity, power and COP
				// from the main run, so the table and the results agree.
				if (this.DS.Results.Cooling.PartLoadData[0].Load == 100) {
					this.DS.Results.Cooling.PartLoadData[0].Capacity = this.DS.Results.Cooling.Capacity;
					this.DS.Results.Cooling.PartLoadData[0].Power = this.DS.Results.Cooling.Power;
					this.DS.Results.Cooling.PartLoadData[0].EER = this.DS.Results.Cooling.COP();
				}

				// Added after Status was set, so this message does not change Status in this call.
				if (tooLow) {
					this.DS.Messages.Add(new CalculationMessage {
						where = eCalcWhere.Cooling,
						message = eCalcMessages.PartLoadLowTemperature_Condenser
					});
				}
			}

			// Same steps for heating, but Calculate receives the cooling nominal capacity and
			// power, the heating step defaults and the heating user-side outlet minimum.
			if (this.DS.Results.Heating.PartLoadData.Count > 0 && this.DS.Results.Heating.Status) {
				this.DS.Results.Heating.PartLoadData[0].OuterWaterFlow = this.DS.Results.Heating.OuterExchanger.Flow;
				this.DS.Results.Heating.PartLoadData[0].OuterWaterIn = this.DS.Results.Heating.OuterExchanger.InletTemperature;
				this.DS.Results.Heating.PartLoadData[0].OuterWaterOut = this.DS.Results.Heating.OuterExchanger.OutletTemperature;
				this.DS.Results.Heating.PartLoadData[0].OuterWaterDt = this.DS.Results.Heating.OuterExchanger.ThermalStep;
				this.DS.Results.Heating.PartLoadData[0].InnerWaterFlow = this.DS.Results.Heating.InnerExchanger.Flow;
				this.DS.Results.Heating.PartLoadData[0].InnerWaterIn = this.DS.Results.Heating.InnerExchanger.InletTemperature;
				this.DS.Results.Heating.PartLoadData[0].InnerWaterOut = this.DS.Results.Heating.InnerExchanger.OutletTemperature;
				this.DS.Results.Heating.PartLoadData[0].InnerWaterDt = this.DS.Results.Heating.InnerExchanger.ThermalStep;

				bool tooLow;
				this.part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), unitKeys.Item1, unitKeys.Item2,
					this.DS.Results.Heating.PartLoadData,
					this.DS.GeneralData.Cooling.Capacity, this.DS.GeneralData.Cooling.Power,
					this.HEATING_GEO_WATER_DT, this.HEATING_USR_WATER_DT, this.HEATING_USR_WATER_OUT_MIN, out tooLow,
					this.DS.GeneralData.OuterExchanger.Kcoefficient,
					this.DS.GeneralData.InnerExchanger.Kcoefficient,
					this.DS.GeneralData.CoolingCircuit.ThermalDispersion,
					1.0,
					null, null,
					true,
					mode: partLoad.OperatingMode.Heating, rule: this.DS.CalculationRule
				);

				if (this.DS.Results.Heating.PartLoadData[0].Load == 100) {
					this.DS.Results.Heating.PartLoadData[0].Capacity = this.DS.Results.Heating.Capacity;
					this.DS.Results.Heating.PartLoadData[0].Power = this.DS.Results.Heating.Power;
					this.DS.Results.Heating.PartLoadData[0].EER = this.DS.Results.Heating.COP();
				}

				if (tooLow) {
					this.DS.Messages.Add(new CalculationMessage {
						where = eCalcWhere.Heating,
						message = eCalcMessages.PartLoadLowTemperature_Condenser
					});
				}
			}

			// IPLV is computed whenever this point is reached, whatever the cooling status, and it
			// receives DeepCopy results of the pump lists rather than the lists held in Results.
			this.DS.GeneralData.Cooling.IPLV = part_load.IPLV(this.unitCode, this.unitConfig.GetKey("size"), unitKeys.Item1, unitKeys.Item2,
				this.DS.GeneralData.Cooling.Capacity, this.DS.GeneralData.Cooling.Power,
				this.COOLING_GEO_WATER_DT, this.COOLING_USR_WATER_DT,
				this.DS.GeneralData.OuterExchanger.Kcoefficient, this.DS.GeneralData.InnerExchanger.Kcoefficient,
				this.DS.GeneralData.CoolingCircuit.ThermalDispersion,
				this.DS.Results.Cooling.OuterPumps.DeepCopy(), this.DS.Results.Cooling.InnerPumps.DeepCopy(),
				true, Generic.AHRI_RULE_FOR_50HZ);
			#endregion
		}

		/// <summary>
		/// Load polynomial data
		/// </summary>
		/// <param name="unitType">Polynomials type</param>
		private double[] loadPolyData(ePolyType unitType) {
			double outletWater;
			// Keys come from PolynomialSearchKeys using the engine's current code, so the call
			// does not switch configurations.
			Tuple<string, string> polyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
			// Heating types are mapped to their cooling counterparts for the lookup, so one
			// polynomial set serves both modes and only the outlet-water argument differs, taken
			// from the heating source side. Recovery types use the recovery exchanger, and an
			// unknown type passes NaN.
			switch (unitType) {
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
					outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature, this.COOLING_GEO_WATER_DT, this.DS.Results.Cooling.OuterExchanger.ThermalStep, Calculator.OperatingMode.Cooling);
					break;
				case ePolyType.HeatingCapacity:
					unitType = ePolyType.CoolingCapacity;
					outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, this.HEATING_GEO_WATER_DT, this.DS.Results.Heating.OuterExchanger.ThermalStep, Calculator.OperatingMode.Heating);
					break;
				case ePolyType.HeatingAbsorbed:
					unitType = ePolyType.CoolingAbsorbed;
					outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, this.HEATING_GEO_WATER_DT, this.DS.Results.Heating.OuterExchanger.ThermalStep, Calculator.OperatingMode.Heating);
					break;
				case ePolyType.PartialRecoveryCapacity:
				case ePolyType.TotalRecoveryCapacity:
					outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(this.DS.Results.Recovery.InnerExchanger.InletTemperature, this.DS.Results.Recovery.InnerExchanger.OutletTemperature, this.RECOVERY_WATER_DT, this.DS.Results.Recovery.InnerExchanger.ThermalStep, Calculator.OperatingMode.Heating);
					break;
				default:
					outletWater = double.NaN;
					break;
			}
			return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, outletWater);
		}

		/// <summary>
		/// Load envelopes
		/// </summary>
		/// <param name="operationMode">cooling / heating</param>
		/// <returns>list of envelopes</returns>
		private List<Envelope> loadEnvelopes(eCalcWhere operationMode) {
			// Uses the engine's current size and its version and application keys.
			return this.loadEnvelopes(this.unitConfig.GetKey("size"), Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("application")), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode) {
			// Both overloads pass Cooling as the fourth argument and the requested mode as the
			// fifth.
			return Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);
		}
	}
}
