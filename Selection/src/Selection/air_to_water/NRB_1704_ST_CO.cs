/*
 * Loads the data and runs the performance calculation for one range of air-cooled, cooling-only
 * chillers, then checks the operating limits and lists the matching units. Init stores the unit
 * code and the config engine, and Setup fills in the default operating limits. GetUnitData loads
 * the database values for a commercial code once and caches them by that code. It then runs
 * calcWorkingModes, which builds the calculator inputs from polynomials and envelopes and then
 * runs part load and IPLV. When the engine is not linked, most public methods first write their
 * commercial code into the shared unitConfig, so its state follows the latest call.
 */
namespace Selection.air_to_water
{
	using Aldenex.ChillerSelector;
	using static Aldenex.ChillerSelector.Calculator;
	using Aldenex.Configurator;
	using zentaVio;
	using ConfigEngine = Aldenex.Configurator.ConfigEngine;
	using static PageDocument.Document;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	class NRB_1704_ST_CO : _Base
	{
		#region Member Variables
		/// <summary>
		/// Commercial code whose data last loaded fully into ke. GetUnitData compares against it to
		/// skip reloading. It stays empty when no load has happened or the last one failed.
		/// </summary>
		string oldComCode = string.Empty;

		/// <summary>
		/// Both voltages are set to 400 on each fresh load in GetUnitData, before loadPlumbingData
		/// and the calculator read them.
		/// </summary>
		int unitVolt;
		int nominalVolt;
		/// <summary>
		/// Checking when the engine binds to matches. In that case the UI limits in UpdateCoolTBS
		/// and UpdateCoolTWout come from the envelopes instead of the fixed defaults.
		/// </summary>
		Generic.eSelectionType selType;
		/// <summary>
		/// Reset on every plumbing load. It equals the loaded pump count when the plumbing key
		/// starts with "D", otherwise 0, and TechnicalDocument adds it to the pump count.
		/// </summary>
		int standby_pumps;
		#endregion

		#region Override Methods: Base
		/// <summary>
		/// Creates and owns its own engine, so isEngineLinked is false and later calls push their
		/// commercial code into it. The database code drops ".UE", while the engine still gets the
		/// full code.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;
			Setup();
		}
		/// <summary>
		/// Takes an existing engine and marks it linked, so no method here overwrites its
		/// commercial code. The selection type is read back from BindToMatches, the inverse of the
		/// other overload.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Defaults used as fallback UI limits and reset values and as reference conditions. For
		/// example, the cooling reference inlet becomes 7 + 5 = 12. A new part_load is created on
		/// each Init.
		/// </summary>
		void Setup()
		{
			part_load = new partLoad();
			COOLING_AIR_MIN = -20;
			COOLING_AIR_MAX = 50;
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = -8.0;
			COOLING_WATER_OUT_MAX = 18.0;
			COOLING_WATER_OUT = 7.0;
			COOLING_WATER_DT_MIN = 3.0;
			COOLING_WATER_DT_MAX = 10.0;
			COOLING_WATER_DT = 5.0;
			RECOVERY_WATER_OUT_MIN = 35.0;
			RECOVERY_WATER_OUT_MAX = 65.0;
			RECOVERY_WATER_OUT = 45.0;
			RECOVERY_WATER_DT_MIN = 3.0;
			RECOVERY_WATER_DT_MAX = 15.0;
			RECOVERY_WATER_DT = 5.0;
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
		}
		/// <summary>
		/// Carica le proprietà dell'unità in base al commercial code corrente. Restituisce "false" se il codice selezionato non è corretto o se si è verificato qualche errore durante le operazioni di calcolo.
		/// </summary>
		/// <param name="unitDS"></param>
		/// <param name="CalculateToo"></param>
		/// <returns></returns>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as the last successful load, so nothing is reloaded. With CalculateToo,
			// unitDS is passed through ClearAndCopyDataButKeepingPumps with ke, and any message
			// left in ke stops the call with false.
			if (oldComCode == unitDS.CommercialCode)
			{
				// Pushed again because PolynomialSearchKeys, UpdateOptions and GetEnvelopes may
				// have set another code on the shared engine since the last load.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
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
				// ke now refers to the caller's structure. oldComCode is cleared before loading and
				// set only once the values have loaded, so a load that fails is done again on the
				// next call.
				ke = unitDS;
				oldComCode = string.Empty;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}

				// The parse result is checked right after setting the code. An invalid code
				// returns false with oldComCode still empty, so the next call tries the load
				// again.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
				}

				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				// Fixed 400 for both unit and nominal voltage; the pump lookup and the calculator
				// both receive these.
				unitVolt = 400;
				nominalVolt = 400;

				// Each argument is a key or a combination built by BuildDbVersion. When
				// heat_recovery is "°", the operating-range key is an empty string. A failed load
				// returns false before oldComCode is recorded.
				if (!ke.LoadValues(unitConfig.GetKey("version"), //Power Input - Voltage
					Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
					Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //Pump
					unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), //Max Operating Range
					unitConfig.GetKey("heat_recovery"),
					unitConfig.GetKey("version"), //Acoustic Data
					unitConfig.GetKey("version"), //Performance [Full load]
					unitConfig.GetKey("version"), //Performance [Part load]
					Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //Flowrates and Pressure Drops
					unitConfig.GetKey("version"))) //Cooling Circuit
					return false;
				// Recorded only after LoadValues succeeds, which makes the cached branch above
				// valid.
				oldComCode = unitDS.CommercialCode;

				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// The reference inlet is outlet plus design DT, for example 7 + 5 = 12.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				// Index 0 of the generic diagram; GetEfficiencyRatio returns 0 when fan_group is
				// J.
				ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(type: 0);
				// Four air exchangers give "VBlock_2B" with "00" or "XX" from plumbing and "_SP"
				// when the technical space is used. For example, plumbing 00 with an empty space
				// gives "VBlock_2B00.jpg".
				if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
				{
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg",
						unitConfig.IsValue("plumbing", "00") ? "00" : "XX", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}
				else
				{
					// Other exchanger counts use "i" when dimension C is a multiple of 1190 and
					// "e" otherwise. For example, C = 2380 with a used space gives
					// "VBlock_QEi_SP.jpg", and C = 3000 gives "VBlock_QEe.jpg".
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
						ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}

				// Runs after LoadValues because it adds pump currents to the FLA and LRA that were
				// just loaded.
				loadPlumbingData();
				// For coil values I, R, S or V, gas and oil charge are left null.
				if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
				{
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}
			}

			// Runs for both fresh and cached loads, so every call with CalculateToo recalculates.
			if (CalculateToo)
			{
				// For heat_recovery D with application Y or Z, a recovery inlet below 35 adds the
				// error to unitDS and stops before any calculation. A higher inlet only attaches a
				// note to the recovery results.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0)
						{
							unitDS.Messages.Add(new Generic.CalculationMessage
							{
								where = Generic.eCalcWhere.Recovery,
								message = Generic.eCalcMessages.TooLowInletTemp_Recovery
							});
							return false;
						}
						ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}

				calcWorkingModes();
			}

			// The caller receives the structure held in ke. Only error messages make the result
			// false; other messages still return true.
			unitDS = ke;
			return ke.Messages.HasErrors() == false;
		}

		/// <summary>
		/// Restituisce l'associazione delle chiavi da cercare </br>
		/// all'interno delle tabelle polinomiali per ciascuna modalità di funzionamento.</br>
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			// Returns an empty pair before Init has set the unit code and engine.
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);
			// When not linked, this changes the shared engine's code as a side effect, and a parse
			// error gives an empty pair.
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
					return Tuple.Create(string.Empty, string.Empty);
			}

			var modelKey = unitConfig.GetKey("model");
			var versionKey = unitConfig.GetKey("version");
			// non è vero che tutti i Cap/KWcooling cambiano per qualsiasi tipo di selezione
			if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J"))
			{
				// Only cooling with fan_group J combines version and fan group. Recovery modes and
				// other fan groups use the plain version key.
				versionKey = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
			}

			return Tuple.Create(modelKey, versionKey);
		}

		/// <summary>
		/// ctrls must hold at least three items, in the order air temperature, chilled water
		/// outlet, and recovery water outlet.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}
			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
			UpdateRecTwRange(ctrls[2]);
		}

		/// <summary>
		/// Recovery limits come from the heating envelopes. When the engine is linked and holds a
		/// different code than requested, the base implementation answers instead.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			if (unitConfig.CommercialCode == commercialCode)
			{
				if (mode == Generic.eCalcWhere.Recovery)
					return loadEnvelopes(Generic.eCalcWhere.Heating);
				return loadEnvelopes(mode);
			}

			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Returns one entry per size, version and fan group whose first valid application passes
		/// the checks. The returned string is the unit name followed by all chosen option codes.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			var result = new List<Tuple<string, string>>();
			// Without "air_chiller" in the searched keys, nothing is returned.
			if (!searchedKeys.Contains("air_chiller"))
				return result;

			var versions = new List<string>();
			// Each requested version family adds its version codes. High efficiency adds two codes
			// and low-noise high efficiency adds two more.
			if (searchedKeys.Contains("version-standard"))
				versions.Add("°");
			if (searchedKeys.Contains("version-highefficiency"))
			{
				versions.Add("A"); versions.Add("U");
			}
			if (searchedKeys.Contains("version-lownoise-standard"))
				versions.Add("L");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				versions.Add("E"); versions.Add("N");
			}
			for (int i = 0; i < versions.Count; i++)
				versions[i] = Generic.BuildDbVersion(versions[i]);

			var powerRange = new Tuple<int, int>(0, 0);
			// Builds the capacity window from the asked capacity and tolerance, truncated to int.
			// For example, 100 with 10% gives (90, 110). With no asked capacity, (0, 0) is passed
			// on.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				powerRange = new Tuple<int, int>(
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
			}
			DataTable compatibleUnits = Generic.FindUnitRange(unitCode, versions.ToArray(), powerRange);
			if (compatibleUnits == null || compatibleUnits.Rows.Count == 0)
				return result;

			// The current options are edited in place for each candidate, so keys not set below,
			// such as heat_recovery, keep their chosen values.
			var actual_configuration = unitConfig.GetChosenOptions();
			bool addToList = false;
			foreach (DataRow row in compatibleUnits.Rows)
			{
				actual_configuration[0] = row["Size"].ToString();
				actual_configuration[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

				foreach (string fan_type in unitConfig.GetKeyOptionList("fan_group"))
				{
					// Fan group "M" is never offered.
					if (fan_type == "M")
						continue;

					addToList = false;
					actual_configuration[unitConfig.GetKeyIndex("fan_group")] = fan_type;
					foreach (string application in unitConfig.GetKeyOptionList("application"))
					{
						// Once one application has matched for this fan group, the rest are
						// skipped, so each fan group adds at most one entry.
						if (addToList)
							continue;

						actual_configuration[unitConfig.GetKeyIndex("application")] = application;
						if (!unitConfig.CheckConfiguration(actual_configuration))
							continue;

						// The candidate's cooling envelope must cover the requested chilled water
						// outlet temperature on its X axis.
						if (!loadEnvelopes(actual_configuration[unitConfig.GetKeyIndex("size")],
							Generic.BuildDbVersion(actual_configuration[unitConfig.GetKeyIndex("application")],
							actual_configuration[unitConfig.GetKeyIndex("heat_recovery")],
							actual_configuration[unitConfig.GetKeyIndex("version")],
							actual_configuration[unitConfig.GetKeyIndex("fan_group")]),
							Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							continue;

						result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", actual_configuration.ToArray())));
						addToList = true;
					}
				}
			}

			return result;
		}

		public override bool hasFanSpeedControl()
		{
			// True for fan_group J, for heat_recovery D, or for version L, E or N.
			return unitConfig.IsValue("fan_group", "J") ||
				unitConfig.IsValue("heat_recovery", "D") ||
				unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
		}

		public override Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
				return null;

			// The two flags never hold together. VFD needs fan_group other than J and one of
			// DCPXon, heat_recovery D, or version L/E/N. DCP needs DCPXon with none of J, D, L, E
			// or N. DCPXon comes from the last calcWorkingModes.
			bool hasVFD = !unitConfig.IsValue("fan_group", "J") && (DCPXon ||
				unitConfig.IsValue("heat_recovery", "D") ||
				unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
			bool hasDCP = DCPXon && (!unitConfig.IsValue("fan_group", "J") &&
				!unitConfig.IsValue("heat_recovery", "D") &&
				!unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));

			// Plumbing "00" passes null for the plumbing section. The pump count includes standby
			// pumps, so a "D" plumbing key with 2 loaded pumps reports 4.
			return Generic.GetTechnicalDocument(language, unitConfig, "model", hasVFD, hasDCP, false,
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

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var result = new List<baseElement>();
			if (ke == null)
				return result;

			// Notes are produced only when warningOnly is set; otherwise the list stays empty.
			if (warningOnly)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
						result.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
				}

				if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Recovery.ToDo == false)
					result.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				if (DCPXon)
					result.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				// An air dry temperature below -10 adds a second accessory note.
				if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
					result.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
				if (!string.IsNullOrEmpty(unitConfig.ConfiguratorNote))
					result.Add(new FormattedText(unitConfig.GetFieldText("note", "", language)));
			}

			return result;
		}
		#endregion

		#region Parameters UPDATE control_item
		/// <summary>
		/// Aggiorna la Temperatura Aria (TBS Condensatori) minima e massima permessa in base alle eventuali opzioni accessorie scelte e controlla la validità dell'attuale valore.
		/// </summary>
		/// <param name="tbox"></param>
		void UpdateCoolTBS(control_item tbox)
		{
			double minValue = COOLING_AIR_MIN;
			double maxValue = COOLING_AIR_MAX;
			double currentValue = COOLING_AIR;

			// Rounded to 5 decimals before comparing, so tiny floating-point drift does not count
			// as out of range.
			double TAvalue = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				// In Checking mode, the air temperature limits are the lowest MinY and highest
				// MaxY across all cooling envelopes.
				List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

				minValue = envelopes.Min(envelope => envelope.MinY());
				maxValue = envelopes.Max(envelope => envelope.MaxY());
			}

			// heat_recovery T raises the minimum to 0 even over envelope limits. For example, -15
			// is then out of range and is reset to 35.
			if (unitConfig.IsValue("heat_recovery", "T"))
				minValue = 0;

			// An out-of-range value is replaced by the default, not clamped to the nearest limit.
			if (TAvalue < minValue | TAvalue > maxValue)
				tbox.value = currentValue;

			tbox.minimum_value = minValue;
			tbox.maximum_value = maxValue;
		}

		/// <summary>
		/// Aggiorna la Temperatura Acqua (T.Out Evaporatore) minima e massima permessa in base alle eventuali opzioni accessorie scelte e controlla la validità dell'attuale valore.
		/// </summary>
		/// <param name="tbox"></param>
		void UpdateCoolTWout(control_item tbox)
		{
			double minValue = COOLING_WATER_OUT_MIN;
			double maxValue = COOLING_WATER_OUT_MAX;
			double currentValue = COOLING_WATER_OUT;

			double TWvalue = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

				// The water outlet uses the envelopes' X axis. If the envelope maximum is below
				// the default 7, for example 5, the reset value becomes 5 so it stays in range.
				minValue = envelopes.Min(envelope => envelope.MinX());
				maxValue = envelopes.Max(envelope => envelope.MaxX());

				if (currentValue > maxValue)
					currentValue = maxValue;
			}

			if (TWvalue < minValue | TWvalue > maxValue)
				tbox.value = currentValue;

			tbox.minimum_value = minValue;
			tbox.maximum_value = maxValue;
		}

		/// <summary>
		/// Aggiorna Temp.OUT 
		/// </summary>
		/// <param name="tbox"></param>
		void UpdateRecTwRange(control_item tbox)
		{
			double minValue = RECOVERY_WATER_OUT_MIN;
			double maxValue = RECOVERY_WATER_OUT_MAX;
			double currentValue = RECOVERY_WATER_OUT;

			double TWvalue = Math.Round(tbox.value, 5);

			// heat_recovery T caps the recovery outlet at 55, so 60 is reset to the default 45.
			if (unitConfig.IsValue("heat_recovery", "T"))
			{
				maxValue = 55;
			}

			if (TWvalue < minValue | TWvalue > maxValue)
				tbox.value = currentValue;

			tbox.minimum_value = minValue;
			tbox.maximum_value = maxValue;
		}

		#endregion

		#region Internal Calculation Methods
		/// <summary>
		/// Calcola l'Assorbimento, il COP, EER, Amperaggio e (T.Out Res) in ciascuna modalità di funzionamento.</br>
		/// </summary>
		void calcWorkingModes()
		{
			// Fixed value passed to the energy analysis and to part load as the pump argument.
			double dummyCoolingPump = 1;

			var CoolingFunction = new AirToWater.UnitInfo();

			// Heating and simultaneous-mode inputs stay null for this cooling-only range.
			AirToWater.UnitInfo HeatingWRFunction = null;
			AirToWater.UnitInfo SHCWRFunction = null;

			// It stays an empty UnitInfo unless recovery is requested.
			var RecoveryFunction = new AirToWater.UnitInfo();

			//Prima prendo i dati del funzionamento in Cooling (unità non reversibili)
			CoolingFunction.Capacity = ke.GeneralData.Cooling.Capacity;
			CoolingFunction.Power = ke.GeneralData.Cooling.Power;
			CoolingFunction.Current = ke.GeneralData.Cooling.Current;
			CoolingFunction.Air_temperature = COOLING_AIR;
			CoolingFunction.WaterOut_temperature = COOLING_WATER_OUT;
			CoolingFunction.DT = COOLING_WATER_DT;
			CoolingFunction.DT_min = COOLING_WATER_DT_MIN;
			CoolingFunction.DT_max = COOLING_WATER_DT_MAX;
			CoolingFunction.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			CoolingFunction.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			CoolingFunction.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			CoolingFunction.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			CoolingFunction.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			CoolingFunction.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			if (ke.Results.Recovery.ToDo)
			{
				var RecoveryValues = new AirToWater.UnitInfo();
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					RecoveryValues.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

					// Recovery is kept only while the air dry temperature is at least 20. For
					// example, 18 turns it off, and GetNotes then reports it.
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;
				}
				else
				{
					// Any other recovery option uses the total-recovery capacity and power
					// polynomials and the heating envelopes.
					RecoveryValues.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
					RecoveryValues.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
					RecoveryValues.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

				}
				RecoveryValues.Capacity = ke.GeneralData.Recovery.Capacity;
				RecoveryValues.Power = ke.GeneralData.Recovery.Power;
				RecoveryValues.WaterOut_temperature = RECOVERY_WATER_OUT;
				RecoveryValues.DT = RECOVERY_WATER_DT;
				RecoveryValues.DT_min = RECOVERY_WATER_DT_MIN;
				RecoveryValues.DT_max = RECOVERY_WATER_DT_MAX;
				RecoveryValues.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				RecoveryValues.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				RecoveryValues.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
				RecoveryFunction = RecoveryValues;
			}

			var calculator = new AirToWater(CoolingFunction, HeatingWRFunction, SHCWRFunction, RecoveryFunction, nominalVolt, unitVolt, ke.CalculationRule);

			calculator.IsVBlock = true;
			calculator.SkipStatusOnErrors = SkipStatusOnErrors;
			// Run fills the results in ke. DCPXon is read back afterwards for TechnicalDocument
			// and GetNotes.
			calculator.Run(ke);

			DCPXon = calculator.IsDCPactive;

			ke.Messages.AddRange(calculator.Messages);

			//Se è Already Multiplied lascio calcolare solo Absorbed Power, EER (e TWout Recovery).
			if (CalculationMode == SelectionCalculationMode.PartLoad_Disabled) return;

			//---Part Load
			var key = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			// The energy analysis runs only when cooling succeeded and part load data exist for
			// this size and key pair.
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, partLoad.OperatingMode.Cooling))
			{
				//Ottengo il dato della potenza resa dall'unità al 100% di carico.
				calculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, key.Item1, key.Item2, COOLING_WATER_DT, dummyCoolingPump);
			}

			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// A first row with zero water DT takes its flow from the full-load exchanger
				// result.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

				part_load.Calculate(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, ke.Results.Cooling.PartLoadData,
						ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
						COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, dummyCoolingPump,
						ke.Results.Cooling.Pumps.DeepCopy(),
						partLoad.OperatingMode.Cooling, ke.CalculationRule);
				//Aggiorno Capacity, Power ed EER a 100% di carico.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					// The 100% row is overwritten with the calculator's full-load values, so it
					// matches the main results.
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}
			//Calcolo IPLV
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
							COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
		}
		#endregion
		#region Load Custom Data Caching
		double[] loadPolyData(Generic.ePolyType unitType)
		{
			// Cooling and partial recovery look up by air dry temperature, while total recovery
			// uses the recovery water outlet. Unknown types pass NaN and empty keys.
			double outdoorTemperature;
			Tuple<string, string> polyKeys;
			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					outdoorTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
					break;
				case Generic.ePolyType.PartialRecoveryCapacity:
					outdoorTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
					break;
				case Generic.ePolyType.TotalRecoveryCapacity:
				case Generic.ePolyType.TotalRecoveryAbsorbed:
					outdoorTemperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
					break;
				default:
					outdoorTemperature = double.NaN;
					polyKeys = Tuple.Create(string.Empty, string.Empty);
					break;
			}
			// The calls go through PolynomialSearchKeys, so cooling with fan_group J uses the
			// combined version key here too.
			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, outdoorTemperature, 0);
		}
		void loadPlumbingData()
		{
			standby_pumps = 0;
			// Plumbing "00" leaves the pump list untouched and the standby count at 0.
			if (unitConfig.IsValue("plumbing", "00")) return;

			// - Caricamento Pumps Table Data
			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
			if (unitConfig.GetKey("plumbing").StartsWith("D"))
				standby_pumps = ke.Results.Cooling.Pumps.Count;

			foreach (var pump in ke.Results.Cooling.Pumps)
			{
				// Currents are added only to values already above zero. For example, FLA 120 with
				// two 5 A pumps becomes 130, while FLA 0 stays 0.
				if (ke.GeneralData.Electrics.FLA > 0)
					ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				if (ke.GeneralData.Electrics.LRA > 0)
					ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
			}

			// A non-clearable message marks a plumbing option with no matching pumps.
			if (ke.Results.hasPumps() == false)
				ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
		}

		List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			// The version key order here is application, heat_recovery, version, fan_group, which
			// differs from the keys passed to LoadValues.
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"),
				unitConfig.GetKey("heat_recovery"),
				unitConfig.GetKey("version"),
				unitConfig.GetKey("fan_group")), operationMode);
		}
		List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			var env = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

			// With heat_recovery D, the envelope tagged "dcp" is merged into the standard one and
			// removed, so callers get one envelope fewer. If either is missing, the list is
			// returned unchanged.
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				Envelope dcp = env.Find(delegate (Envelope env_search_dcp) { return env_search_dcp.Tag == "dcp"; });
				Envelope std = env.Find(delegate (Envelope env_search_std) { return env_search_std.Type == Envelope.EnvelopeType.Standard; });
				if (std != null & dcp != null)
				{
					std.MergeWith(dcp);

					env.Remove(dcp);
				}
			}

			return env;
		}

		double GetEfficiencyRatio(int type)
		{
			// fan_group J has no diagram value, so the ratio is 0.
			if (unitConfig.IsValue("fan_group", "J"))
				return 0;
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
		}
		#endregion
	}
}
