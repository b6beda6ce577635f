/*
 * Works out performance data for one air-cooled, cooling-only chiller family from its commercial
 * code. Init stores the unit code and a ConfigEngine, then Setup sets the default temperatures and
 * their limits. GetUnitData fills the cached sheet ke from the catalogue only when the commercial
 * code changes, and otherwise reuses it. It then runs calcWorkingModes, which feeds polynomials,
 * envelopes and exchanger data to AirToWater and can add part-load and IPLV figures. Init must
 * come first, and TechnicalDocument and GetNotes read whatever ke holds after the last GetUnitData
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using PageDocument;

namespace Selection
{
	namespace air_to_water
	{
		class NSMI_2610_CO : _Base
		{
			/// <summary>
			/// Commercial code that ke was last loaded for. An empty value makes the next
			/// GetUnitData call load from the catalogue again.
			/// </summary>
			string oldComCode = string.Empty;
			/// <summary>
			/// unitVolt and nominalVolt are both set to 400 when a code is loaded, then passed to
			/// LoadPumpList and AirToWater.
			/// </summary>
			int unitVolt;
			int nominalVolt;
			/// <summary>
			/// Chosen in Init. With Checking, UpdateCoolTBS and UpdateCoolTWout take their limits
			/// from the cooling envelopes instead of the constants.
			/// </summary>
			zentaVio.Generic.eSelectionType selType;
			/// <summary>
			/// Number of backup pumps, set by loadPlumbingData and added to the running pump count
			/// in TechnicalDocument.
			/// </summary>
			int standby_pumps;

			public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
			{
				// unitCode drops ".UE" and is used for database lookups, while ConfigEngine still
				// receives the full unit_code.
				unitCode = unit_code.Replace(".UE", "");
				selType = sel_type;
				unitConfig = new ConfigEngine(unit_code);
				unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
				unitConfig.CommercialCode = commercial_code;
				// Not linked: this class writes each incoming commercial code into unitConfig
				// itself (GetUnitData, PolynomialSearchKeys, UpdateOptions, GetEnvelopes).
				isEngineLinked = false;

				Setup();
			}

			public override void Init(ConfigEngine engine)
			{
				unitCode = engine.UnitCode.Replace(".UE", "");
				// Reverses the mapping of the other Init: a bound engine means a Checking
				// selection, otherwise Proposal.
				selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Proposal;
				unitConfig = engine;
				// Linked: the engine's commercial code is never overwritten here, so callers must
				// keep it in step.
				isEngineLinked = true;

				Setup();
			}

			void Setup()
			{
				// A new partLoad on each Init, so part-load state is not carried over from an
				// earlier unit.
				part_load = new partLoad();

				COOLING_AIR_MIN = -10.0;
				COOLING_AIR_MAX = 50.0;
				// Nominal values sit inside their limits. With these defaults the reference water
				// inlet becomes 7 + 5 = 12 °C.
				COOLING_AIR = 35.0;

				COOLING_WATER_OUT_MIN = -8.0;
				COOLING_WATER_OUT_MAX = 15.0;
				COOLING_WATER_OUT = 7.0;

				COOLING_WATER_DT_MIN = 3.5;
				COOLING_WATER_DT_MAX = 10.0;
				COOLING_WATER_DT = 5.0;

				RECOVERY_WATER_OUT_MIN = 40.0;
				RECOVERY_WATER_OUT_MAX = 55.0;
				RECOVERY_WATER_OUT = 45.0;

				RECOVERY_WATER_DT_MIN = 3.0;
				RECOVERY_WATER_DT_MAX = 15.0;
				RECOVERY_WATER_DT = 5.0;

				UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
				UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
			}

			public override bool GetUnitData(ref Calculator.sAWchiller unitDS, bool CalculateToo = true)
			{
				// Same code as the last load: the cached ke is copied back into unitDS with its
				// pumps kept. Any message left on ke makes this fail at once.
				if (oldComCode == unitDS.CommercialCode) {
					if (CalculateToo) {
						unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
						if (ke.Messages.Count > 0) {
							unitDS.Messages = ke.Messages;
							return false;
						}
					}
				}
				else {
					// ke becomes the cache for this code, and oldComCode is set before loading, so
					// every failure path below must clear it again.
					ke = unitDS;
					oldComCode = unitDS.CommercialCode;
					if (!isEngineLinked)
						unitConfig.CommercialCode = ke.CommercialCode;

					ke.UnitSize = unitConfig.GetKey("size");

					// A code that cannot be parsed stops here, before ClearData, so ke keeps its
					// earlier contents. oldComCode is reset, so the next call with this same code
					// loads again instead of taking the reuse branch.
					if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) {
						oldComCode = string.Empty;
						return false;
					}

					// ClearData runs only after the code has parsed, so a bad code never wipes the
					// cache.
					ke.ClearData();

					ke.rateItaly = unitConfig.UnitRateIta;
					ke.rateForeign = unitConfig.UnitRateExp;

					unitVolt = 400;
					nominalVolt = 400;

					// Catalogue keys come from configuration values. A "°" heat_recovery value
					// passes an empty recovery version. If loading fails, oldComCode is cleared so
					// the next call retries.
					if (!ke.LoadValues(
						unitConfig.GetKey("version"),
						unitConfig.GetKey("fan_group"),
						zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
						unitConfig.IsValue("heat_recovery", "°") ? "" :
							zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
						unitConfig.GetKey("heat_recovery"),
						unitConfig.GetKey("version"),
						unitConfig.GetKey("version"),
						zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
						unitConfig.GetKey("version"),
						unitConfig.GetKey("version")
					))
					{ oldComCode = string.Empty; return false; }

					ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
					ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
					ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

					// More than 10 air exchangers selects "i", otherwise "e", and "_SP" is added
					// when the technical space is not empty. Example: 12 exchangers with a
					// technical space give "VBlock_QEi_SP.jpg".
					ke.GeneralData.Dimensions.DrawingName =
					   string.Format("VBlock_QE{0}{1}.jpg",
									 ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e",
									 ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

					// Must follow LoadValues, because pump currents are added to the FLA and LRA
					// values it loaded.
					loadPlumbingData();

					// check coil - recuperation - fancontrol
					if (unitConfig.IsValue("coil", "R") ||
						unitConfig.IsValue("coil", "S") ||
						unitConfig.IsValue("coil", "V")) {
						ke.GeneralData.Weight_empty = ke.GeneralData.Weight_working = 0;
						ke.GeneralData.CoolingCircuit.GasCharge = null;
						ke.GeneralData.CoolingCircuit.OilCharge = null;
					}

					if (unitConfig.IsValue("fan_group", "J"))
						ke.GeneralData.Weight_empty = ke.GeneralData.Weight_working = 0;
				}

				// Partial recovery (D) with a cooling outlet below 4 °C: a recovery inlet below 35
				// °C is an error that stops the calculation, and otherwise only a note is added.
				if (CalculateToo) {
					if (unitConfig.IsValue("heat_recovery", "D")) {
						if (ke.Results.Cooling.WaterExchanger.OutletTemperature < 4.0) {
							if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0) {
								unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() {
									@where = zentaVio.Generic.eCalcWhere.Recovery,
									message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery
								});
								return false;
							}

							ke.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
						}
					}

					calcWorkingModes();
				}

				// Working weight is the empty weight plus the integer part of the water content,
				// and only when both are positive. Example: 1200 + 85.7 gives 1285.
				if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0.0)
					ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

				unitDS = ke;
				// Succeeds unless an error-level message was collected. Warnings still return
				// true.
				return !ke.Messages.HasErrors();
			}

			public override Tuple<string,string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
			{
				// Before Init, an empty pair is returned, and loadPolyData then looks up with
				// empty keys.
				if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

				if (!isEngineLinked) {
					unitConfig.CommercialCode = commercialCode;
					if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
						return Tuple.Create(string.Empty, string.Empty);
				}

				string modelKey = unitConfig.GetKey("model");
				string versionKey = unitConfig.GetKey("version");

				// Only cooling with fan group J looks up polynomials under a version combined with
				// the fan group. Every other case uses the plain version key.
				if (mode == partLoad.OperatingMode.Cooling &&
					unitConfig.IsValue("fan_group", "J"))
					versionKey = zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

				return Tuple.Create(modelKey, versionKey);
			}

			public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls)
			{
				if (!isEngineLinked)
					unitConfig.CommercialCode = commercial_code;

				// The first control is the air temperature and the second the leaving water
				// temperature, so at least two controls are required.
				UpdateCoolTBS(ctrls[0]);
				UpdateCoolTWout(ctrls[1]);
			}

			public override List<Calculator.Envelope> GetEnvelopes(
				string commercialCode,
				zentaVio.Generic.eCalcWhere mode,
				params double[] parameters)
			{
				if (!isEngineLinked)
					unitConfig.CommercialCode = commercialCode;

				// Can only differ when the engine is linked. The base class is then asked without
				// the extra parameters.
				if (unitConfig.CommercialCode != commercialCode)
					return base.GetEnvelopes(commercialCode, mode);

				return loadEnvelopes(mode);
			}

			public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sAWchiller referenceDS)
			{
				var Uv = new List<Tuple<string, string>>();

				// Answers only air_chiller searches, and only for versions A and E.
				if (!searchedKeys.Contains("air_chiller")) return Uv;

				var versions = new List<string>();
				if (searchedKeys.Contains("version-highefficiency"))
					versions.Add("A");
				if (searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("E");

				if (versions.Count == 0) return Uv;

				for (var i = 0; i < versions.Count; i++) versions[i] = zentaVio.Generic.BuildDbVersion(versions[i]);

				var cap = new Tuple<int, int>(0, 0);
				// Capacity window from the asked capacity and its percent tolerance. Example: 500
				// at 10 % gives (450, 550). With nothing asked it stays (0, 0).
				if (referenceDS.Results.Cooling.Capacity_Asked > 0)
					cap = new Tuple<int, int>(
								(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
								(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))
							);

				var ranges = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), cap, null, null);
				if (ranges == null || ranges.Rows.Count == 0) return Uv;

				// One options array is changed in place for each range and fan group. Index 0
				// holds the size, and fan group "M" is never offered.
				var options = unitConfig.GetChosenOptions();
				foreach (DataRow range in ranges.Rows) {
					options[0] = range["Size"].ToString();
					options[unitConfig.GetKeyIndex("version")] = range["Version"].ToString();

					var proposedFans = unitConfig.GetKeyOptionList("fan_group");
					foreach (var fan_group in proposedFans) {
						if (fan_group == "M") continue;

						options[unitConfig.GetKeyIndex("fan_group")] = fan_group;
						// Each accepted combination adds the unit code and the unit name followed
						// by all option values joined together.
						if (unitConfig.CheckConfiguration(options))
							Uv.Add(new Tuple<string, string>(
								unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())
							));
					}
				}

				return Uv;
			}

			public override bool hasFanSpeedControl()
			{
				return unitConfig.IsValue("fan_group", "J");
			}

			public override Document.Paragraph[] TechnicalDocument(string language = null)
			{
				if (ke == null || unitConfig == null)
					return null;

				// Pressure switches are listed unless fan group J is chosen. isOversized is always
				// false here.
				bool hasPressuresSwitches = !unitConfig.IsValue("fan_group", "J");
				bool isOversized = false;

				return zentaVio.Generic.GetTechnicalDocument(language,
					unitConfig, "model",
					hasPressuresSwitches, isOversized, hasOptionalXP10,
					ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
					ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
					ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
					ke.GeneralData.Cooling.AirExchanger.Number,
					ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
					ke.Results.Cooling.Pumps.Count + standby_pumps,
					ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
					ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
			}

			public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
			{
				var retValue = new List<Document.baseElement>();
				if (ke == null) return retValue;

				// All notes come from this block, so warningOnly false gives an empty list.
				if (warningOnly) {
					if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4.0)
						retValue.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));

					if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
						retValue.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

					if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
						retValue.Add(new Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
				}

				return retValue;
			}

			#region Generics

			void UpdateCoolTBS(Calculator.control_item tbox)
			{
				double min = COOLING_AIR_MIN,
					   max = COOLING_AIR_MAX,
					   Nc = COOLING_AIR;
				// Rounding to 5 decimals stops floating-point noise at a limit from counting as
				// out of range.
				double val = Math.Round(tbox.value, 5);

				// Checking limits are the lowest MinY and highest MaxY over all cooling envelopes,
				// the air temperature axis.
				if (selType == zentaVio.Generic.eSelectionType.Checking) {
					var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
					min = envelopes.Min(envelope => envelope.MinY());
					max = envelopes.Max(envelope => envelope.MaxY());
				}

				//Recupero totale
				if (unitConfig.IsValue("heat_recovery", "T"))
					min = 0;


				// Only out-of-range values are reset to the nominal 35 °C. Values in range are
				// kept, and the limits are always updated.
				if (val < min | val > max) tbox.value = Nc;
				tbox.minimum_value = min;
				tbox.maximum_value = max;
			}

			void UpdateCoolTWout(Calculator.control_item tbox)
			{
				double min = COOLING_WATER_OUT_MIN,
					   max = COOLING_WATER_OUT_MAX,
					   Nc = COOLING_WATER_OUT;
				double val = Math.Round(tbox.value, 5);

				if (selType == zentaVio.Generic.eSelectionType.Checking) {
					var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

					// Water limits use the envelopes' X axis. In Checking the nominal 7 °C is
					// clamped to the upper limit, so a maximum of 5 resets to 5.
					min = envelopes.Min(envelope => envelope.MinX());
					max = envelopes.Max(envelope => envelope.MaxX());

					if (Nc > max) Nc = max;
				}

				if (val < min | val > max) tbox.value = Nc;
				tbox.minimum_value = min;
				tbox.maximum_value = max;
			}

			void calcWorkingModes()
			{
				// Cooling data mixes the constants with catalogue values. The polynomials are
				// evaluated at ke's current air dry temperature.
				var mode_cool = new AirToWater.UnitInfo()
				{
					WaterOut_temperature = COOLING_WATER_OUT,
					DT = COOLING_WATER_DT,
					DT_min = COOLING_WATER_DT_MIN,
					DT_max = COOLING_WATER_DT_MAX,
					Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
					Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
					Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
					Capacity = ke.GeneralData.Cooling.Capacity,
					Power = ke.GeneralData.Cooling.Power,
					Current = ke.GeneralData.Cooling.Current,
					Air_temperature = COOLING_AIR,

					coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity),
					coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed),
					envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling)
				};
				var mode_reco = new AirToWater.UnitInfo();  //Recovery coil
				if (ke.Results.Recovery.ToDo) {
					if (unitConfig.IsValue("heat_recovery", "D")) {
						mode_reco.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
						ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;
					}
					else {
						mode_reco.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
						mode_reco.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed);
					}

					mode_reco.Capacity = ke.GeneralData.Recovery.Capacity;
					mode_reco.Power = ke.GeneralData.Recovery.Power;

					mode_reco.WaterOut_temperature = RECOVERY_WATER_OUT;
					mode_reco.DT = RECOVERY_WATER_DT;
					mode_reco.DT_min = RECOVERY_WATER_DT_MIN;
					mode_reco.DT_max = RECOVERY_WATER_DT_MAX;
					mode_reco.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
					mode_reco.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
					mode_reco.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
				}

				// The two null modes leave the unit without heating calculations.
				var aw = new AirToWater(mode_cool, null, null, mode_reco,
					nominalVolt, unitVolt, ke.CalculationRule)
				{
					IsVBlock = true,
					HasOptionalXP10 = hasOptionalXP10,
					SkipStatusOnErrors = SkipStatusOnErrors
				};
				aw.Run(ke);
				DCPXon = aw.IsDCPactive;

				ke.Messages.AddRange(aw.Messages);

				// Normal mode ends after the main run. Other modes go on to part load and IPLV.
				if (CalculationMode == Calculator.SelectionCalculationMode.Normal) return;

				var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
				///////////// PartLoad
				if (ke.Results.Cooling.Status &&
					partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling)) {
					aw.Calculate_Cooling_EnergyAnalysis(ref ke,
						unitCode, keys.Item1, keys.Item2,
						COOLING_WATER_DT, 1.0);
				}

				if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status) {
					///// Manage 1st element for single compressor units
					if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
						ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

					part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
										ke.Results.Cooling.PartLoadData,
										ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0,
										ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

					// The 100 % row is overwritten with the main results, so the table matches the
					// full-load figures exactly.
					if (ke.Results.Cooling.PartLoadData[0].Load == 100.0) {
						ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
						ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
						ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
					}
				}

				// IPLV is computed even when part load was skipped, always under the 50 Hz AHRI
				// rule.
				ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
															 ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
															 ke.Results.Cooling.Pumps.DeepCopy(), zentaVio.Generic.AHRI_RULE_FOR_50HZ);
			}

			double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
			{
				// Other polynomial types get a NaN temperature and empty keys.
				double exchangerTemp = double.NaN;
				Tuple<string, string> keys = null;

				switch (unitType) {

					case zentaVio.Generic.ePolyType.CoolingCapacity:
					case zentaVio.Generic.ePolyType.CoolingAbsorbed:
						exchangerTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
						keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
						break;

					case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
						exchangerTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
						keys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
						break;

					case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
					case zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed:
						// Total recovery polynomials are evaluated at the recovery water outlet
						// temperature, not the air temperature.
						exchangerTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
						keys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
						break;

					default:
						exchangerTemp = double.NaN;
						keys = Tuple.Create(string.Empty, string.Empty);
						break;
				}

				return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, exchangerTemp);
			}

			void loadPlumbingData()
			{
				// Plumbing "00" means no pump kit, so no pumps, currents or pump messages are set.
				if (unitConfig.IsValue("plumbing", "00")) return;

				ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null,
																  unitConfig.GetKey("plumbing"), unitVolt);

				// check if there are backup pumps
				standby_pumps = 0;
				// A plumbing code starting with "D" counts every loaded pump as a backup.
				if (unitConfig.GetKey("plumbing").StartsWith("D")) {
					standby_pumps = ke.Results.Cooling.Pumps.Count;
				}

				foreach (var pd in ke.Results.Cooling.Pumps) {
					// add pumps to current input
					if (ke.GeneralData.Electrics.FLA > 0.0)
						ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent;
					if (ke.GeneralData.Electrics.LRA > 0.0)
						ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent;
				}

				// No matching pump gives a message that is marked as not clearable.
				if (!ke.Results.hasPumps())
					ke.Messages.Add(new zentaVio.Generic.CalculationMessage() {
						message = zentaVio.Generic.eCalcMessages.PumpMissedMatch,
						Clearable = false
					});


			}

			List<Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
			{
				// Envelopes are always keyed by the version combined with the fan group, with None
				// as the second selector.
				return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
						 zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
						 operationMode, zentaVio.Generic.eCalcWhere.None);
			}

			#endregion
		}
	}
}
