/*
 * Sizes and calculates a reversible water-to-water heat pump for a configuration given by a
 * commercial code. Init attaches a configuration engine, and Setup fixes the water temperature
 * limits and defaults and registers the thermostatic valves. GetUnitData loads the per-code data
 * and pumps once, caching on oldComCode. On each calculating call it checks the recovery limits,
 * runs calcWorkingModes through the external water-to-water calculator, and then picks ESEER from
 * a curve by pump head. UpdateOptions clamps five input controls to limits derived from the Setup
 * constants. loadEnvelopes cuts a fixed operating polygon by valve slicers and sets
 * showValveChange, which GetNotes later reports.
 */
using System;
using System.Collections.Generic;

namespace Selection.water_to_water
{
	/// <summary>
	/// One of the Init overloads must run before any other member, because both set unitCode and
	/// unitConfig and both call Setup.
	/// </summary>
	class WRL_2_HP : _Base
	{
		#region constructors

		/// <summary>
		/// Builds its own engine from unit_code. BindToMatches is true only for a Checking
		/// selection. isEngineLinked is false, so GetUnitData, UpdateOptions and GetEnvelopes write
		/// any commercial code they receive into this engine.
		/// </summary>
		public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = "WRL_2";
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;
			this.Setup();
		}

		/// <summary>
		/// Shares a caller's engine. selType is the enum value 1 when BindToMatches is true and 0
		/// otherwise. isEngineLinked is true, so later commercial codes are never written into the
		/// shared engine.
		/// </summary>
		public override void Init(Aldenex.Configurator.ConfigEngine engine)
		{
			unitCode = "WRL_2";
			selType = (zentaVio.Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
			unitConfig = engine;
			isEngineLinked = true;
			this.Setup();
		}

		#endregion

		#region methods

		/// <summary>
		/// The heating limits reuse the cooling limits crosswise. The heating geo side takes the
		/// cooling user range (-8 to 18), and the heating user side takes the cooling geo range (25
		/// to 55), so changing those cooling values moves both. The heating defaults stay separate
		/// literals.
		/// </summary>
		private void Setup()
		{
			// Conf.
			COOLING_GEO_WATER_OUT_MIN = 25.0;
			COOLING_GEO_WATER_OUT_MAX = 55.0;
			COOLING_GEO_WATER_OUT = 35.0;
			COOLING_GEO_WATER_DT_MIN = 3.0;
			COOLING_GEO_WATER_DT_MAX = 15.0;
			COOLING_GEO_WATER_DT = 5.0;

			COOLING_USR_WATER_OUT_MIN = -8.0;
			COOLING_USR_WATER_OUT_MAX = 18.0;
			COOLING_USR_WATER_OUT = 7.0;
			COOLING_USR_WATER_DT_MIN = 3.0;
			COOLING_USR_WATER_DT_MAX = 10.0;
			COOLING_USR_WATER_DT = 5.0;

			// These DT values replace the cooling geo DT set whenever the "pump_geo" key is "V",
			// both in UpdateCoolGeoTwin and in calcWorkingModes.
			PVALVE_WATER_DT_MIN = 5;
			PVALVE_WATER_DT_MAX = 15;
			PVALVE_WATER_DT = 15;

			HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
			HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
			HEATING_GEO_WATER_OUT = 7.0;
			HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
			HEATING_GEO_WATER_DT_MAX = 15.0;
			HEATING_GEO_WATER_DT = 3.0;

			HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
			HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
			HEATING_USR_WATER_OUT = 45.0;
			HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
			HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
			HEATING_USR_WATER_DT = 5.0;

			RECOVERY_WATER_OUT_MIN = 25.0;
			RECOVERY_WATER_OUT_MAX = 60.0;
			RECOVERY_WATER_OUT = 45.0;
			RECOVERY_WATER_DT_MIN = 5.0;
			RECOVERY_WATER_DT_MAX = 15.0;
			RECOVERY_WATER_DT = 5.0;

			// Attributes
			this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
			this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
			this.UnitInfo.IsGasReversible = true;
			showValveChange = false;
			// loadEnvelopes finds these valves by the value of the "application" key. An
			// application with no matching name leaves the envelope uncut.
			this.tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
			this.tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
			this.tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 4, 0));
		}

		/// <summary>
		/// Runs in two phases. If unitDS carries a new commercial code, the code, size, rates, kvs,
		/// voltage, stored values, drawing and pumps are loaded into DS. Otherwise, when
		/// CalculateToo is set, the caller's inputs are copied into DS and the pumps already loaded
		/// are kept. The working modes are then calculated when CalculateToo is set, and ESEER is
		/// computed. DS is handed back through unitDS, and the result is true when DS holds no
		/// error messages.
		/// </summary>
		public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
		{
			#region Init
			zentaVio.Generic.ISDIAGRAMS idg;

			if (oldComCode != unitDS.CommercialCode)
			{
				DS = unitDS;
				// Clearing the cache first means every early return below leaves it empty, so the
				// next call reloads everything.
				oldComCode = string.Empty;
				if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
				DS.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;
				unitVersion = unitConfig.ReadDbSearchVersion();
				DS.ClearData();
				DS.rateItaly = unitConfig.UnitRateIta;
				DS.rateForeign = unitConfig.UnitRateExp;
				// Curve set "3" holds the valve coefficient. calc_ModValveDrops reads it later to
				// add pressure drops.
				zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out idg, "3");
				this.kvs = idg.Curv.C[1, 2, 1];
				// The "power_supply" key "4" gives unitVolt 230, "5" gives 500, and any other
				// value gives 400. nominalVolt is 400 in every case. Both voltages go to the
				// calculator, and unitVolt also goes to the pump lookup.
				switch (unitConfig.GetKey("power_supply"))
				{
					case "4":
						// 230V
						unitVolt = 230;
						nominalVolt = 400;
						break;
					case "5":
						// 500V
						unitVolt = 500;
						nominalVolt = 400;
						break;
					default:
						unitVolt = 400;
						nominalVolt = 400;
						break;
				}
				// When loading fails, a message that cannot be cleared is recorded and oldComCode
				// stays empty, so the load is retried on the next call.
				if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
				{
					DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.DataLoading, Clearable = false });
					return false;
				}
				// The drawing is "WRL_Big_SP.jpg" when the technical space is not empty and
				// "WRL_Big.jpg" otherwise.
				this.DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Big{0}.jpg", this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

				// leggiamo i dati delle pompe
				loadPlumbingData();

				#endregion
				// The cache key is stored only after every loading step has succeeded.
				oldComCode = unitDS.CommercialCode;
			}
			else
			{
				if (CalculateToo)
				{
					// Any message present in DS after the copy aborts the call, and those messages
					// are passed back to the caller.
					unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
					if (DS.Messages.Count > 0)
					{
						unitDS.Messages = DS.Messages;
						return false;
					}
				}
			}
			#region Calculation of different cases

			if (CalculateToo)
			{
				#region Controllo recupero e limiti
				// This check applies only when heat recovery is "D" and the application is "Y" or
				// "Z". A recovery inlet below 35, for example 30, rejects the selection. An inlet
				// such as 40 passes but attaches a note to check it.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
						{
							unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Recovery, message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery });
							return false;
						}
						else DS.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}
				#endregion

				calcWorkingModes();
			}

			#region Calcolo ESEER
			// ESEER is set only under the EN14511_2013 rule. From curve set "1", both high-head
			// pumps pick column 4, exactly one picks 3, and pumps with neither high head pick 2.
			// Without pumps, column 1 is used. The high-head flags come from loadPlumbingData,
			// which runs only on reload, so they persist across calls.
			if (DS.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013)
			{
				zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out idg, "1");
				DS.GeneralData.Cooling.ESEER = 0.0;
				if (DS.Results.hasPumps())
				{
					if (highHeadGeoPump && highHeadUserPump) DS.GeneralData.Cooling.ESEER = idg.Curv.C[1, 2, 4];
					else if ((highHeadGeoPump && !highHeadUserPump) || (!highHeadGeoPump && highHeadUserPump)) DS.GeneralData.Cooling.ESEER = idg.Curv.C[1, 2, 3];
					else DS.GeneralData.Cooling.ESEER = idg.Curv.C[1, 2, 2];
				}
				else DS.GeneralData.Cooling.ESEER = idg.Curv.C[1, 2, 1];
			}
			#endregion

			#endregion

			unitDS = DS; //restoring reference object
			return !DS.Messages.HasErrors();
		}

		public override bool CanPartload() => false;

		/// <summary>
		/// The controls are positional, and the list needs at least five entries. Index 0 is the
		/// cooling user outlet, 1 the cooling geo inlet, 2 the heating geo outlet, 3 the heating
		/// geo inlet and 4 the heating user inlet. The code is set first because the update methods
		/// read "pump_geo" and "heat_recovery" from the engine.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
			UpdateCoolUsrTwout(ctrls[0]);
			UpdateCoolGeoTwin(ctrls[1]);
			UpdateHeatGeoTwout(ctrls[2]);
			UpdateHeatGeoTwin(ctrls[3]);
			UpdateHeatUsrTwin(ctrls[4]);
		}

		/// <summary>
		/// parameters[0] is taken as the outlet temperature, so at least one value is needed when
		/// the codes match. With a linked engine, a different code is never written in, and the
		/// request goes to the base implementation.
		/// </summary>
		public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
			if (unitConfig.CommercialCode == commercialCode)
				return loadEnvelopes(mode, parameters[0]);
			else
				return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Returns nothing unless both "water_heatpump" and "version-standard" were searched. For
		/// each size and soft-start option, application options are tried in order. Only the first
		/// one that forms a valid configuration and whose envelopes cover the reference
		/// temperatures is added; ok then skips the rest. Combinations is edited in place, and slot
		/// 0 is taken as the size.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
		{
			var ret = new List<Tuple<string, string>>();

			if (!searchedKeys.Contains("water_heatpump")) return ret;
			if (!searchedKeys.Contains("version-standard")) return ret;

			var Combinations = unitConfig.GetChosenOptions();
			bool ok;
			List<Aldenex.ChillerSelector.Calculator.Envelope> HeatingEnvelopes;

			foreach (string size in unitConfig.ReadSizeList())
			{
				Combinations[0] = size;

				foreach (string softstart in unitConfig.GetKeyOptionList("soft_start"))
				{
					Combinations[unitConfig.GetKeyIndex("soft_start")] = softstart;

					ok = false;
					foreach (string application in unitConfig.GetKeyOptionList("application"))
					{
						if (!ok)
						{
							Combinations[unitConfig.GetKeyIndex("application")] = application;
							if (unitConfig.CheckConfiguration(Combinations))
							{
								var CoolingEnvelopes = loadEnvelopes(Combinations[unitConfig.GetKeyIndex("size")], Combinations[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
								HeatingEnvelopes = loadEnvelopes(Combinations[unitConfig.GetKeyIndex("size")], Combinations[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating, referenceDS.Results.Heating.OuterExchanger.OutletTemperature);

								// The polygon's x values run from -8 to 18 and its y values from
								// 25 to 55, matching the user-side cooling and heating outlet
								// ranges from Setup. The cooling user outlet is tested against x,
								// and the heating user outlet against y.
								if (CoolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && HeatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
								{
									// Each entry pairs the unit code with the unit name followed
									// by all chosen option values joined without separators.
									ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", Combinations.ToArray())));
									ok = true;
								}
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// A zero B means no dimension is known, so the unit is never reported too long. maxLength
		/// is scaled by 1000 for metric or by 304.8 (millimetres per foot) otherwise. For example,
		/// 12 gives a limit of 12000 or 3657.6.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			var B = DS.GeneralData.Dimensions.B;
			if (B == 0) return false;
			if (zentaVio.MySession.Current.AppSystem.IsMetricLength()) return B > maxLength * 1000;
			else return B > maxLength * 304.8;
		}

		/// <summary>
		/// Returns null until both DS and the engine exist. A pump key name is passed only when
		/// that pump option is not "°"; otherwise null is sent in its place.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (DS == null || unitConfig == null)
				return null;

			#region premise

			var doc = zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", false, DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature, DS.Results.Heating.Capacity, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count, DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0, unitConfig.IsValue("pump_user", "°") ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count, DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0, mSystem_converter);
			#endregion
			return doc;
		}

		/// <summary>
		/// Returns an empty list unless warningOnly is set. The valve alert depends on
		/// showValveChange, so it reflects the envelopes built during the last calcWorkingModes
		/// run.
		/// </summary>
		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<PageDocument.Document.baseElement> output = new List<PageDocument.Document.baseElement>();
			if (DS == null) return output;

			if (warningOnly)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
						output.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
				}
				if (showValveChange)
					output.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
			}
			return output;
		}

		/// <summary>
		/// Values are rounded to five decimals before comparison, so tiny floating-point excess at
		/// a bound is not rejected. Heat recovery "D" raises the minimum to 4. An entry of 2 then
		/// resets to the default 7, and the new limits are written after the reset.
		/// </summary>
		private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var min = COOLING_USR_WATER_OUT_MIN;
			var max = COOLING_USR_WATER_OUT_MAX;
			var deflt = COOLING_USR_WATER_OUT;
			var val = Math.Round(tbox.value,5);
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				min = 4.0;
			}
			if (val < min || val > max) tbox.value = deflt;

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}


		/// <summary>
		/// With "pump_geo" set to "V", the range becomes 25-15=10 to 55-5=50, and the default
		/// becomes 35-15=20.
		/// </summary>
		private void UpdateCoolGeoTwin(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var dMin = COOLING_GEO_WATER_DT_MIN;
			var dMax = COOLING_GEO_WATER_DT_MAX;
			var dDef = COOLING_GEO_WATER_DT;
			var val = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				dMin = PVALVE_WATER_DT_MIN;
				dMax = PVALVE_WATER_DT_MAX;
				dDef = PVALVE_WATER_DT;
			}

			// The inlet limits are the outlet limits shifted by the DT range. With standard DT the
			// cooling geo inlet runs from 25-15=10 to 55-3=52. Out-of-range values reset to the default
			// outlet less the default DT.
			tbox.minimum_value = COOLING_GEO_WATER_OUT_MIN - dMax;
			tbox.maximum_value = COOLING_GEO_WATER_OUT_MAX - dMin;

			if (val < tbox.minimum_value || val > tbox.maximum_value) tbox.value = COOLING_GEO_WATER_OUT - dDef;
		}

		/// <summary>
		/// The range is -8 to 18, and any value outside it resets to 7.
		/// </summary>
		private void UpdateHeatGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var min = HEATING_GEO_WATER_OUT_MIN;
			var max = HEATING_GEO_WATER_OUT_MAX;
			var deflt = HEATING_GEO_WATER_OUT;
			var val = Math.Round(tbox.value, 5);
			if (val < min || val > max) tbox.value = deflt;

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// The inlet is the outlet plus DT: -8+3=-5 to 18+15=33, with a default of 7+3=10. With
		/// "pump_geo" "V", the minimum becomes -8+5=-3.
		/// </summary>
		private void UpdateHeatGeoTwin(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var dMin = HEATING_GEO_WATER_DT_MIN;
			var dMax = HEATING_GEO_WATER_DT_MAX;
			var dDef = HEATING_GEO_WATER_DT;
			var val = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				// teoricamente la differenza deve essere XX under massimo, qua 5°, ma sarebbe sotto XX°, errore
				dMin = 5;
			}

			tbox.minimum_value = HEATING_GEO_WATER_OUT_MIN + dMin;
			tbox.maximum_value = HEATING_GEO_WATER_OUT_MAX + dMax;

			if (val < tbox.minimum_value || val > tbox.maximum_value) tbox.value = HEATING_GEO_WATER_OUT + dDef;
		}

		/// <summary>
		/// The inlet is the outlet less DT: 25-15=10 to 55-3=52, with a default of 45-5=40. With
		/// "pump_geo" "V", this becomes 25-10=15 to 55-5=50, and the default stays 40.
		/// </summary>
		private void UpdateHeatUsrTwin(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var dMin = HEATING_USR_WATER_DT_MIN;
			var dMax = HEATING_USR_WATER_DT_MAX;
			var dDef = HEATING_USR_WATER_DT;
			var val = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				dMin = 5;
				dMax = 10;
				dDef = 5;
			}

			tbox.minimum_value = HEATING_USR_WATER_OUT_MIN - dMax;
			tbox.maximum_value = HEATING_USR_WATER_OUT_MAX - dMin;

			if (val < tbox.minimum_value || val > tbox.maximum_value) tbox.value = HEATING_USR_WATER_OUT - dDef;
		}

		/// <summary>
		/// Builds separate cooling, heating and optional recovery parameter sets from DS data and
		/// the Setup constants, then runs the calculator on DS. Cooling uses the exchangers'
		/// Kcoefficient and heating uses Kcoefficient2. Valve drops are added after the raw run and
		/// before ApplyCalculationRules, so the rules see the increased drops.
		/// </summary>
		private void calcWorkingModes()
		{
			// definizioni oggetti locali
			Aldenex.ChillerSelector.WaterToWater newchil;
			var newgeoCOOLING_params = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			var newgeoHEATING_params = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			var newuserRECOVER_params = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

			// Reset first so that only the loadEnvelopes calls made during this run can set the
			// valve alert.
			showValveChange = false;
			newgeoCOOLING_params.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				newgeoCOOLING_params.outer_exchanger.DT = PVALVE_WATER_DT;
				newgeoCOOLING_params.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
				newgeoCOOLING_params.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
			}
			else
			{
				newgeoCOOLING_params.outer_exchanger.DT = COOLING_GEO_WATER_DT;
				newgeoCOOLING_params.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
				newgeoCOOLING_params.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
			}
			newgeoCOOLING_params.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
			newgeoCOOLING_params.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			newgeoCOOLING_params.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
			newgeoCOOLING_params.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			newgeoCOOLING_params.inner_exchanger.DT = COOLING_USR_WATER_DT;
			newgeoCOOLING_params.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			newgeoCOOLING_params.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			newgeoCOOLING_params.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
			newgeoCOOLING_params.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			newgeoCOOLING_params.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
			newgeoCOOLING_params.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
			newgeoCOOLING_params.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
			newgeoCOOLING_params.hasReversedPolinomial = false;
			newgeoCOOLING_params.Capacity = DS.GeneralData.Cooling.Capacity;
			newgeoCOOLING_params.Power = DS.GeneralData.Cooling.Power;
			newgeoCOOLING_params.Current = DS.GeneralData.Cooling.Current;
			// The envelope is cut using the outlet temperature currently held in DS, which is the
			// value copied in from the caller's data.
			newgeoCOOLING_params.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

			// The heating geo outlet and DT here are the fixed values 5.0 and 5.0, independent of
			// the HEATING_GEO defaults that the controls use.
			newgeoHEATING_params.outer_exchanger.WaterOut_temperature = 5.0;
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				newgeoHEATING_params.outer_exchanger.DT_min = 5.0;
			}
			else newgeoHEATING_params.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
			newgeoHEATING_params.outer_exchanger.DT = 5.0;
			newgeoHEATING_params.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
			newgeoHEATING_params.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
			newgeoHEATING_params.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			newgeoHEATING_params.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
			newgeoHEATING_params.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
			newgeoHEATING_params.inner_exchanger.DT = HEATING_USR_WATER_DT;
			newgeoHEATING_params.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
			newgeoHEATING_params.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
			newgeoHEATING_params.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
			newgeoHEATING_params.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			newgeoHEATING_params.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
			newgeoHEATING_params.Capacity = DS.GeneralData.Heating.Capacity;
			newgeoHEATING_params.Power = DS.GeneralData.Heating.Power;
			newgeoHEATING_params.Current = DS.GeneralData.Heating.Current;
			newgeoHEATING_params.hasReversedPolinomial = false;
			newgeoHEATING_params.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
			newgeoHEATING_params.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
			newgeoHEATING_params.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating, DS.Results.Heating.OuterExchanger.OutletTemperature);

			// Recovery parameters are filled only when recovery is requested. Otherwise the set
			// stays at its defaults.
			if (DS.Results.Recovery.ToDo)
			{
				newuserRECOVER_params.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
				newuserRECOVER_params.Power = -1;
				newuserRECOVER_params.Capacity = DS.GeneralData.Recovery.Capacity;
				newuserRECOVER_params.hasReversedPolinomial = false;

				newuserRECOVER_params.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
				newuserRECOVER_params.inner_exchanger.DT = RECOVERY_WATER_DT;
				newuserRECOVER_params.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
				newuserRECOVER_params.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
				newuserRECOVER_params.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
				newuserRECOVER_params.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
				newuserRECOVER_params.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
			}

			var ccl = DS.CalculationRule;
			newchil = new Aldenex.ChillerSelector.WaterToWater(newgeoCOOLING_params, null, newgeoHEATING_params, newuserRECOVER_params, null, nominalVolt, unitVolt, ccl);
			newchil.SkipStatusOnErrors = SkipStatusOnErrors;

			// Calculator messages are appended to DS even when the run produces results.
			newchil.RunWithoutRules(DS);
			DS.Messages.AddRange(newchil.Messages);

			// agggiunta del valore di kv per i modulanti
			if (unitConfig.IsValue("pump_geo", "V"))
			{
				calc_ModValveDrops();
			}

			newchil.ApplyCalculationRules(DS);
		}
		/// <summary>
		/// For each mode whose Status is true, adds ((flow/1000)/kvs)^2 × 100 to the outer
		/// exchanger's pressure drops. For example, a flow of 5000 with kvs 10 gives (5/10)^2 × 100
		/// = 25. It runs only for "pump_geo" "V".
		/// </summary>
		private void calc_ModValveDrops()
		{
			var val = 0.0;
			if (DS.Results.Cooling.Status)
			{
				val = Math.Pow((DS.Results.Cooling.OuterExchanger.Flow / 1000) / this.kvs, 2) * 100;
				if (val < 0) DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Cooling, message = zentaVio.Generic.eCalcMessages.PressureDrops });
				DS.Results.Cooling.OuterExchanger.PressureDrops += val;
			}
			if (DS.Results.Heating.Status)
			{
				val = Math.Pow((DS.Results.Heating.OuterExchanger.Flow / 1000) / this.kvs, 2) * 100;
				if (val < 0) DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Heating, message = zentaVio.Generic.eCalcMessages.PressureDrops });
				DS.Results.Heating.OuterExchanger.PressureDrops += val;
			}
		}

		/// <summary>
		/// Each type returns ten polynomial coefficients. Any type not listed returns ten zeros.
		/// The recovery set depends on whether the "model" key is "E".
		/// </summary>
		private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
		{
			var ret = new double[10];

			switch (unitType)
			{
				case zentaVio.Generic.ePolyType.CoolingCapacity:
					ret = new double[] { 0.902236398193969, 0.0232489527594531, 0.00235905783762962, -0.000321317576872779, 0.000499857554645307, -0.000170484693869006, 0.00000814705787749921, 0.00000575222866542726, -0.0000093386970172717, 0.000000444444444374067 };
					break;

				case zentaVio.Generic.ePolyType.CoolingAbsorbed:
					ret = new double[] { 0.744245616153335, 0.00548970878783969, -0.0121262161455084, -0.000124634989575466, -0.0000819801270587543, 0.000705318877551126, 0.00000283191001952812, 0.00000268071219203435, -0.000000348312401881429, -0.00000466666666666763 };
					break;

				case zentaVio.Generic.ePolyType.HeatingCapacity:
					ret = new double[] { 1.09922220276595, 0.0267903574488933, -0.00993602964045617, -0.00013878346092185, 0.000187597687436187, 0.000217787697322067, 0.0000105448071144329, 0.00000061273579014226
	, -0.00000516712454131575, -0.00000240740739847372 };
					break;

				case zentaVio.Generic.ePolyType.HeatingAbsorbed:
					ret = new double[] { 0.626065056520331, 0.00427766259801131, -0.0110888335632487, -0.0000916174287425868, -0.0000559046153296940, 0.000608956916751021, 0.00000212105331557087, 0.00000202661881435149, -0.000000418628990527931, -0.00000407407407940907 };
					break;

				case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
					if (unitConfig.IsValue("model", "E")) ret = new double[] { 5528.26470974579, -274.751355632077, 20.2057447241699, 5.96067173264321, -0.723571434629547, 0.0226757355098488, -0.0443672837028384, 0.000765306176689106, 0.00408163266537518, 0.000740740747016102 };
					else ret = new double[] { 2196.55421971088, -54.8200892130017, 30.1286218408621, 0.441113926812098, 0.54030612149251, -0.933106575973206, -0.00192901220963573, -0.00382653060181488, -0.00653061224466609, 0.013086419753078 };
					// Only the recovery coefficients are scaled down by 1000 before use.
					for (int i = 0; i <= 9; i++) ret[i] = ret[i] / 1000.0;
					break;
			}

			return ret;
		}

		/// <summary>
		/// Loads the user and geo pumps for the current size, model and pump options. Heating gets
		/// deep copies, so changes to its pump results do not touch the cooling lists. Each pump's
		/// maximum current is added to FLA and LRA only when those are already positive. For
		/// example, an FLA of 40 with two 2.5 pumps becomes 45.
		/// </summary>
		private void loadPlumbingData()
		{
			if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", new[] { "°", "V" }))
				// non c'è raffrescamento, nè riscaldamento. Non vanno aggiunte pompe.
				return;

			DS.Results.Cooling.InnerPumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
			DS.Results.Cooling.OuterPumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);
			DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
			DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

			foreach (var pump in DS.Results.Cooling.InnerPumps)
			{
				if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
			}
			foreach (var pump in DS.Results.Cooling.OuterPumps)
			{
				if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
			}

			foreach (var pump in DS.Results.Recovery.InnerPumps)
			{
				if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
			}

			highHeadGeoPump = false;
			highHeadUserPump = false;
			// These flags pick the ESEER column. The user pump counts as high head for "N", and
			// the geo pump for "U" or "I".
			if (unitConfig.GetKey("pump_user") == "N") highHeadUserPump = true;
			if ((unitConfig.GetKey("pump_geo") == "U") | (unitConfig.GetKey("pump_geo") == "I")) highHeadGeoPump = true;
			// Options that call for pumps but find none in the list produce a message that cannot
			// be cleared.
			if (!DS.Results.hasPumps())
				DS.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
		}

		/// <summary>
		/// Uses the engine's current size and application.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode, double outletTemperature)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode, outletTemperature);
		}

		/// <summary>
		/// The parameter named unitVersion receives the application value. The size is compared
		/// with "550" as text, not as a number, to pick the polygon's third point. With valve "X"
		/// and no DS, two envelopes come back: a dashed, unfilled lower part tagged "ask" and an
		/// upper part tagged "std". With DS present, an outlet below the first slicer in an active
		/// mode keeps the whole envelope dashed and raises showValveChange. Other valves cut at
		/// their EnvelopeIndex.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode, double outletTemperature)
		{
			var output = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
			Aldenex.ChillerSelector.Calculator.Envelope tempEnvelope;
			var tempVal = tValves.Find(unitVersion);

			tempEnvelope = new Aldenex.ChillerSelector.Calculator.Envelope();
			if (string.Compare(unitSize, "550") >= 0) 
			{
				tempEnvelope.Add(-8, 25); // 1
				tempEnvelope.Add(-8, 44); // 2
				tempEnvelope.Add(-3, 55); // 3
				tempEnvelope.Add(18, 55); // 4
				tempEnvelope.Add(18, 35); // 5
				tempEnvelope.Add(10, 25); // 6
			}
			else
			{
				tempEnvelope.Add(-8, 25); // 1
				tempEnvelope.Add(-8, 44); // 2
				tempEnvelope.Add(0, 55); // 3
				tempEnvelope.Add(18, 55); // 4
				tempEnvelope.Add(18, 35); // 5
				tempEnvelope.Add(10, 25); // 6
			}
			tempEnvelope.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
			if (tempVal != null && tempVal.Name == "X" && DS == null)
			{
				output.Add(tempEnvelope.DeepCopy());
				output[0].SplitFromXvalue(tempVal.Slicers, 0); // Lower center has partialization
				tempEnvelope.SplitFromXvalue(tempVal.Slicers, 1); // upper
				tempEnvelope.LocalizationTag = "std";
				output[0].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
				output[0].Fill = false;
				output[0].LocalizationTag = "ask";
			}
			else if (tempVal != null && tempVal.Name == "X" && DS != null)
			{
				if (outletTemperature < tempVal.Slicers[0] && (operationMode == zentaVio.Generic.eCalcWhere.Cooling && DS.Results.Cooling.ToDo || operationMode == zentaVio.Generic.eCalcWhere.Heating && DS.Results.Heating.ToDo))
				{
					tempEnvelope.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
					tempEnvelope.Fill = false;
					showValveChange = true;
				}
				else tempEnvelope.SplitFromXvalue(tempVal.Slicers, tempVal.EnvelopeIndex); // Lower cut part
			}
			else if (tempVal != null) tempEnvelope.SplitFromXvalue(tempVal.Slicers, tempVal.EnvelopeIndex); // Lower cut part
			output.Add(tempEnvelope, operationMode);
			return output;
		}

		#endregion

		#region fields

		/// <summary>
		/// Returned by the engine's version lookup and passed to each curve read and to
		/// LoadOldValues.
		/// </summary>
		private string unitVersion;
		private int unitVolt;
		private int nominalVolt;
		private zentaVio.Generic.eSelectionType selType;
		private bool highHeadUserPump;
		private bool highHeadGeoPump;
		/// <summary>
		/// The valve coefficient read on reload. It divides the flow in calc_ModValveDrops.
		/// </summary>
		private double kvs;
		/// <summary>
		/// Set only inside loadEnvelopes and read by GetNotes.
		/// </summary>
		private bool showValveChange;
		/// <summary>
		/// Holds the commercial code whose data is currently loaded in DS. It is empty while no
		/// load has completed.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Filled by Setup and searched by name in loadEnvelopes.
		/// </summary>
		private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

		#endregion
	}
}
