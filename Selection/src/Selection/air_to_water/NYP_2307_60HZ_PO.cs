/*
 * Configures and calculates one polyvalent air-to-water unit for the selection program. Init binds
 * a ConfigEngine and Setup fixes default temperature ranges and unit flags. GetUnitData parses the
 * commercial code and loads database values, voltage and pumps into the shared data set `ke`. It
 * then runs calcWorkingModes, which builds cooling, heating and recovery inputs from polynomials
 * and envelopes and passes them to the AirToWater calculator. `oldComCode` remembers the loaded
 * code so a repeated call only refreshes and recalculates. The other overrides reuse the same
 * engine and `ke` to filter sizes, bound air-temperature inputs and build documents; Init must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using PageDocument;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Utilities;

namespace Selection.air_to_water
{
	/// <summary>
	/// Relies on inherited members (ke, unitConfig, isEngineLinked, unitCode, part_load and the
	/// temperature constants), which every method below reads or writes as shared state.
	/// </summary>
	internal class NYP_2307_60HZ_PO : _Base
	{
		/// <summary>
		/// Commercial code whose data is currently loaded in ke. It is cleared before a reload and
		/// set again only after the whole load succeeds, so any failed load forces a full reload on
		/// the next call.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Set together with nominalVolt from the power_supply key, and the two always hold the
		/// same value; unitVolt also selects the pump list in loadPlumbingData.
		/// </summary>
		private int unitVolt = 0;

		private int nominalVolt = 0;

		/// <summary>
		/// In Checking mode the air-temperature limits in UpdateCoolTBS/UpdateHeatTBS come from the
		/// envelopes instead of the Setup constants.
		/// </summary>
		private Generic.eSelectionType selType = Generic.eSelectionType.Catalog;

		/// <summary>
		/// Extra pumps added to the running pump count in TechnicalDocument; non-zero only when the
		/// plumbing key contains '2' or '4'.
		/// </summary>
		private int standby_pumps = 0;

		private int rec_standby_pumps = 0;

		#region "Initialization"

		/// <summary>
		/// Creates an engine owned by this object (isEngineLinked false), so later calls are free
		/// to overwrite its CommercialCode. Matches are bound only for Checking selections.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code;
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;
			Setup();
		}

		/// <summary>
		/// Uses a shared engine (isEngineLinked true); the methods below then never reassign its
		/// CommercialCode, and the selection type is inferred from BindToMatches.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode;
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Catalog;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Each default lies inside its min/max range. GetUnitData derives reference temperatures
		/// from these defaults: cooling inlet 6.67 + 5.56 = 12.23, heating inlet 45 − 5 = 40,
		/// heating wet bulb 7 − 1 = 6.
		/// </summary>
		private void Setup()
		{
			part_load = new partLoad();
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 51.667;
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = 4;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 6.67;
			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5.56;
			HEATING_AIR_MIN = -20;
			HEATING_AIR_MAX = 42;
			HEATING_AIR = 7;
			HEATING_WATER_OUT_MIN = 25;
			HEATING_WATER_OUT_MAX = 60;
			HEATING_WATER_OUT = 45;
			HEATING_WATER_DT_MIN = 3;
			HEATING_WATER_DT_MAX = 10;
			HEATING_WATER_DT = 5;
			RECOVERY_WATER_OUT_MIN = 30;
			RECOVERY_WATER_OUT_MAX = 60;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.Polyvalent;
			UnitInfo.IsGasReversible = true;
			UnitInfo.DisableEN14511 = true;
		}
		#endregion

		#region "Unit Selection"

		/// <summary>
		/// Has two paths. When the code matches oldComCode, the loaded data is reused and only
		/// refreshed. Otherwise the code is parsed, database values, voltage and pumps are
		/// reloaded, and the code is cached. Either path then optionally recalculates and hands ke
		/// back through unitDS.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Refreshes through ClearAndCopyDataButKeepingPumps with ke, so pumps loaded
					// earlier are not loaded again. Any message left on ke aborts with false and
					// is copied to unitDS.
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
				// ke takes unitDS as the working data set. Clearing oldComCode first means an
				// early return below leaves no cached match.
				ke = unitDS;
				oldComCode = string.Empty;

				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}

				// The size is read before the parse check, so it is assigned even when the code
				// turns out invalid.
				ke.UnitSize = unitConfig.GetKey("size");

				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
				}

				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				// Power supply key "6" gives 230 V, "8" gives 575 V and "9" gives 208 V; any other
				// value, including an unknown one, falls back to 460 V.
				switch (unitConfig.GetKey("power_supply"))
				{
				case "6":
					unitVolt = 230;
					nominalVolt = 230;
					break;
				case "8":
					unitVolt = 575;
					nominalVolt = 575;
					break;
				case "9":
					unitVolt = 208;
					nominalVolt = 208;
					break;
				default:
					unitVolt = 460;
					nominalVolt = 460;
					break;
				}

				// The version strings passed here combine different subsets of configuration keys,
				// some with a fixed "M", "R" or "D" marker. A failed load returns false with
				// oldComCode still empty.
				if (!ke.LoadValues(Generic.BuildDbVersion(new string[]
				{
					unitConfig.GetKey("application"),
					unitConfig.GetKey("fan_group"),
					unitConfig.GetKey("power_supply")
				}), Generic.BuildDbVersion(new string[]
				{
					unitConfig.GetKey("fan_group"),
					unitConfig.GetKey("power_supply")
				}), Generic.BuildDbVersion(new string[]
				{
					"M",
					unitConfig.GetKey("application"),
					unitConfig.GetKey("plumbing")
				}), Generic.BuildDbVersion(new string[]
				{
					"R",
					unitConfig.GetKey("application"),
					unitConfig.GetKey("rec_plumbing")
				}), "D", string.Empty, Generic.BuildDbVersion(new string[]
				{
					unitConfig.GetKey("application"),
					unitConfig.GetKey("fan_group"),
					unitConfig.GetKey("power_supply"),
					unitConfig.GetKey("plumbing"),
					unitConfig.GetKey("rec_plumbing")
				}), string.Empty, unitConfig.GetKey("fan_group"), string.Empty))
				{
					return false;
				}

				// Reference conditions are derived from the Setup defaults, e.g. cooling water in
				// = 6.67 + 5.56 = 12.23.
				ke.GeneralData.CoolingCircuit.ThermalDispersion = 0.95;
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

				if (unitConfig.IsSizeEqualTo("1800") || ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5)
				{
					ke.GeneralData.Dimensions.DrawingName = "VBlock_QEl.jpg";
				}
				else
				{
					ke.GeneralData.Dimensions.DrawingName = "VBlock_QEc.jpg";
				}
				// Uses 'e' for size 1800 or when half the air exchanger count exceeds 5, otherwise
				// 'i'. It appends "_SP" when the technical space is not empty, e.g. size 1800 with
				// a technical space gives "VBlock_QEe_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(unitConfig.IsSizeEqualTo("1800") || ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5 ? "e" : "i")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

				// Must follow the power_supply switch because the pump lists are loaded for
				// unitVolt.
				loadPlumbingData();
				// Set only after every load step succeeded, so the next call with this code takes
				// the cheap path.
				oldComCode = unitDS.CommercialCode;
			}

			// Reset so the flag reflects only this run; it stays false when CalculateToo is false.
			DCPXon = false;
			if (CalculateToo)
			{
				calcWorkingModes();
			}

			unitDS = ke;
			// Warnings do not fail the call; only messages counted as errors make it return false.
			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// The mode argument is ignored: both modes return "H" with the application key. An empty
		/// pair is returned when no unit is set or the code fails to parse. For an owned engine
		/// this also reassigns the engine's CommercialCode as a side effect.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{
				return Tuple.Create(string.Empty, string.Empty);
			}

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			string c = "H";
			string m = unitConfig.GetKey("application");
			return Tuple.Create(c, m);
		}

		/// <summary>
		/// Expects ctrls[0] to be the cooling air input and ctrls[1] the heating air input; a list
		/// with fewer than two items throws.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}
			UpdateCoolTBS(ctrls[0]);
			UpdateHeatTBS(ctrls[1]);
		}

		/// <summary>
		/// The local envelopes are used only when the engine now holds the requested code. With a
		/// linked engine that holds a different code, the base implementation is called instead,
		/// without the extra parameters.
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
		/// Returns nothing unless both the multifunction and high-efficiency keys were searched. It
		/// looks up sizes whose cooling and heating capacity fall in the tolerance windows around
		/// the asked values. Each size must pass the configuration check and the envelope test for
		/// the reference outlet temperatures.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> models = new List<Tuple<string, string>>();
			DataTable dt;
			Tuple<int, int> c = new Tuple<int, int>(0, 0);
			Tuple<int, int> h = new Tuple<int, int>(0, 0);

			if (!searchedKeys.Contains("air_multifunction") || !searchedKeys.Contains("version-highefficiency"))
			{
				return models;
			}

			// A window is built only for a positive asked capacity; otherwise it stays (0, 0). The
			// bounds are widened by the tolerance percentage below and above the asked value.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				c = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked*(1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance/100),
				                        referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

			if (referenceDS.Results.Heating.Capacity_Asked > 0)
				h = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
				                        referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

			dt = Generic.FindUnitRange(unitCode, null, c, h, null);

			if (dt == null || dt.Rows.Count == 0)
			{
				return models;
			}

			// Index 0 of the chosen options is overwritten with each candidate size, which assumes
			// the size is the first key. The same list is reused across rows, so only that slot
			// changes between checks.
			List<string> chosen = unitConfig.GetChosenOptions();

			foreach (DataRow times in dt.Rows)
			{
				chosen[0] = times["Size"].ToString();
				if (unitConfig.CheckConfiguration(chosen))
				{
					List<Envelope> envelopes4Cool = loadEnvelopes(chosen[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(new string[]
					{
						chosen[unitConfig.GetKeyIndex("application")],
						chosen[unitConfig.GetKeyIndex("fan_group")]
					}), Generic.eCalcWhere.Cooling);

					List<Envelope> envelopes4Heat = loadEnvelopes(chosen[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(new string[]
					{
						chosen[unitConfig.GetKeyIndex("application")],
						chosen[unitConfig.GetKeyIndex("fan_group")]
					}), Generic.eCalcWhere.Heating);

					// Cooling outlet water is tested against the cooling envelopes' X axis and
					// heating outlet water against the heating envelopes' Y axis.
					if (envelopes4Cool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && envelopes4Heat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
					{
						models.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosen.ToArray())));
					}
				}
			}

			return models;
		}

		/// <summary>
		/// Dimension C is in millimetres, and zero means unknown, so it never counts as too long.
		/// maxLength is in metres or feet depending on the unit system, e.g. 10 ft → 10 × 304.8 =
		/// 3048 mm.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			int maxAllowedLengthInMm = ke.GeneralData.Dimensions.C;
			//Convert metric length to selected 
			if (maxAllowedLengthInMm == 0)
				return false;
			if (MySession.Current.AppSystem.IsMetricLength())
				return maxAllowedLengthInMm > maxLength * 1000;
			else
				return maxAllowedLengthInMm > maxLength * 304.8;
		}


		public override bool hasFanSpeedControl()
		{
			return true;
		}
		#endregion

		#region "Document Linking"

		/// <summary>
		/// Returns null until data and engine exist. Pump counts passed on include standby pumps,
		/// and a plumbing value of "00" passes null instead of the key name.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}

			return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
			                                    ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
			                                    ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature,
			                                    ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
			                                    ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
			                                    ke.GeneralData.WaterExchanger.Connections(), !unitConfig.IsValue("plumbing", "00") ? "plumbing" : null,
			                                    ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
			                                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
			                                    ke.GeneralData.RecoveryExchanger.Connections(), !unitConfig.IsValue("rec_plumbing", "00") ? "rec_plumbing" : null, ke.Results.Recovery.Pumps.Count + rec_standby_pumps,
			                                    ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber, ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.RecoveryExchanger.HydroKit.TankNumber,
			                                    ke.GeneralData.RecoveryExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		/// <summary>
		/// With warningOnly no table is built, so the list is always empty. Otherwise a part-load
		/// table is added only when EER points 1–4 of the generic diagram are all non-zero. Index 0
		/// of that same diagram is what GetEfficiencyRatio stores as IPLV.
		/// </summary>
		public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<Document.baseElement> notes = new List<Document.baseElement>();

			if (ke == null)
			{
				return notes;
			}

			if (!warningOnly)
			{
				double[] eerData = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), "0", "0");

				if (eerData[1] != 0 && eerData[2] != 0 && eerData[3] != 0 && eerData[4] != 0)
				{
					FloatingDot fdot = new FloatingDot();
					fdot.SetConversions(mSystem_converter);
					fdot.SetLocalization(language);
					fdot.ParseCertifications(ke.Certifications);

					Document.TableRow row;
					Document.Table table = new Document.Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
					table.Margin = new Padding(0, 0, 0, 25);
					table.BorderedRows = true;
					table.ShowHeaderText = true;
					table.Columns.Add(new Document.TableTextColumn("step", 25, StringAlignment.Center));
					table.Columns.Add(new Document.TableTextColumn("air", 25, StringAlignment.Center));
					table.Columns.Add(new Document.TableTextColumn("weight", 25, StringAlignment.Center));
					table.Columns.Add(new Document.TableTextColumn("eer", 25, StringAlignment.Center));

					table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					// Converting 1 only serves to obtain the unit symbol for the column header.
					fdot.Convert(1, FloatingDot.Units.AirTemperature);
					table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
					table.Columns[1].HeaderUnit = fdot.Symbol;
					table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					fdot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
					table.Columns[3].HeaderUnit = fdot.Symbol;

					// The four rows pair load steps 100/75/50/25 % with air temperatures
					// 35/26.65/18.35/12.8, weights 1/42/45/12 and EER points 1 to 4.
					row = table.NewRow();
					row[0].Cell.Add("100");
					fdot.Convert(35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fdot.ToString());
					row[2].Cell.Add("1");
					fdot.Convert(eerData[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fdot.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("75");
					fdot.Convert(26.65, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fdot.ToString());
					row[2].Cell.Add("42");
					fdot.Convert(eerData[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fdot.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("50");
					fdot.Convert(18.35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fdot.ToString());
					row[2].Cell.Add("45");
					fdot.Convert(eerData[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fdot.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("25");
					fdot.Convert(12.8, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fdot.ToString());
					row[2].Cell.Add("12");
					fdot.Convert(eerData[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fdot.ToString());
					table.Rows.Add(row);

					notes.Add(table);
				}
			}

			return notes;
		}

		#endregion

		#region "Supporting Subroutines"

		/// <summary>
		/// In Checking mode the limits are the overall min/max Y of the cooling envelopes;
		/// otherwise they are the Setup constants. An out-of-range value is reset to 35, e.g. 55 in
		/// Catalog mode exceeds 51.667 and becomes 35. An empty envelope list makes Min throw.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double Tmin = COOLING_AIR_MIN;
			double Tmax = COOLING_AIR_MAX;
			double Trif = COOLING_AIR;
			double val = Math.Round(tbox.value, 5); //Math.Round allows to avoid problems due to input rounding

			if (selType == Generic.eSelectionType.Checking)
			{
				var everything = loadEnvelopes(Generic.eCalcWhere.Cooling);
				Tmin = everything.Min(_envelope => _envelope.MinY());
				Tmax = everything.Max(_envelope => _envelope.MaxY());
			}

			if (val < Tmin | val > Tmax)
			{
				tbox.value = Trif;
			}

			tbox.minimum_value = Tmin;
			tbox.maximum_value = Tmax;
		}

		/// <summary>
		/// Same as UpdateCoolTBS but for heating, using the envelopes' X extents and resetting to
		/// 7, e.g. −25 in Catalog mode falls below −20 and becomes 7.
		/// </summary>
		private void UpdateHeatTBS(control_item tbox)
		{
			double Tmin = HEATING_AIR_MIN;
			double Tmax = HEATING_AIR_MAX;
			double Trif = HEATING_AIR;
			double val = Math.Round(tbox.value, 5); //Math.Round allows to avoid problems due to input rounding

			if (selType == Generic.eSelectionType.Checking)
			{
				var everything = loadEnvelopes(Generic.eCalcWhere.Heating);
				Tmin = everything.Min(_envelope => _envelope.MinX());
				Tmax = everything.Max(_envelope => _envelope.MaxX());
			}

			if (val < Tmin | val > Tmax)
			{
				tbox.value = Trif;
			}

			tbox.minimum_value = Tmin;
			tbox.maximum_value = Tmax;
		}

		/// <summary>
		/// Builds the cooling, heating and recovery inputs from ke and the Setup defaults, then
		/// runs AirToWater on ke. It stores the DCP flag, messages and IPLV, and computes part-load
		/// data unless CalculationMode is None. loadPolyData reads ke.Results, so the heating
		/// polynomial depends on values already present there.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo c = new AirToWater.UnitInfo();
			AirToWater calc;

			AirToWater.UnitInfo h = new AirToWater.UnitInfo();
			AirToWater.UnitInfo r = new AirToWater.UnitInfo();

			c.Capacity = ke.GeneralData.Cooling.Capacity;
			c.Power = ke.GeneralData.Cooling.Power;
			c.Current = ke.GeneralData.Cooling.Current;
			c.Air_temperature = COOLING_AIR;
			c.WaterOut_temperature = COOLING_WATER_OUT;
			c.DT = COOLING_WATER_DT;
			c.DT_min = COOLING_WATER_DT_MIN;
			c.DT_max = COOLING_WATER_DT_MAX;
			c.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			c.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			c.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			c.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			c.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			c.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			h.Capacity = ke.GeneralData.Heating.Capacity;
			h.Power = ke.GeneralData.Heating.Power;
			h.Current = ke.GeneralData.Heating.Current;
			h.Air_temperature = HEATING_AIR;
			h.WaterOut_temperature = HEATING_WATER_OUT;
			h.DT = HEATING_WATER_DT;
			h.DT_min = HEATING_WATER_DT_MIN;
			h.DT_max = HEATING_WATER_DT_MAX;
			// Heating uses the recovery exchanger's second K coefficient but the water exchanger's
			// flow limits.
			h.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
			h.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			h.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			h.coeff_capacity = loadPolyData(Generic.ePolyType.PolivalentCapacity_AirModeRecovery);
			h.coeff_power = loadPolyData(Generic.ePolyType.PolivalentAbsorbed_AirModeRecovery);
			h.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

			r.Capacity = ke.GeneralData.Recovery.Capacity;
			r.Power = ke.GeneralData.Recovery.Power;
			r.Current = ke.GeneralData.Recovery.Current;
			// Recovery gets no air temperature; its polynomials are looked up by the heating water
			// outlet temperature instead.
			r.WaterOut_temperature = RECOVERY_WATER_OUT;
			r.DT = RECOVERY_WATER_DT;
			r.DT_min = RECOVERY_WATER_DT_MIN;
			r.DT_max = RECOVERY_WATER_DT_MAX;
			r.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
			r.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
			r.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			r.coeff_capacity = loadPolyData(Generic.ePolyType.PolivalentCapacity_WaterModeRecovery);
			r.coeff_power = loadPolyData(Generic.ePolyType.PolivalentAbsorbed_WaterModeRecovery);

			// The order matters: heating first takes a copy of the recovery pumps, then recovery
			// becomes a full copy of heating. Recovery therefore starts from heating results that
			// carry the recovery pumps.
			ke.Results.Heating.Pumps = ObjectExtensions.DeepCopy(ke.Results.Recovery.Pumps);
			ke.Results.Recovery = ObjectExtensions.DeepCopy(ke.Results.Heating); //This has to be a deep copy because it is going to be modified

			calc = new AirToWater(c, null, h, r, nominalVolt, unitVolt, ke.CalculationRule);
			calc.IsPolyvalent = true;
			calc.IsVBlock = true;
			calc.SkipStatusOnErrors = SkipStatusOnErrors;
			calc.Run(ke);

			DCPXon = calc.IsDCPactive;

			ke.Messages.AddRange(calc.Messages);

			// Set before the CalculationMode check, so IPLV is filled even when part-load
			// calculation is skipped.
			ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

			if (CalculationMode == SelectionCalculationMode.None)
			{
				return;
			}

			// Both calls return the same keys because PolynomialSearchKeys ignores the mode.
			var anotherSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			var yetAnotherSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

			// The first part-load point is replaced with the full-load catalogue capacity and
			// power before the part-load calculation. Pumps are passed as copies so that
			// calculation cannot alter the result pumps.
			if (ke.Results.Cooling.PartLoadData.Count > 0)
			{
				ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
				ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
										 anotherSearchKeys.Item1, anotherSearchKeys.Item2,
										 ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps), partLoad.OperatingMode.Cooling);
			}

			if (ke.Results.Heating.PartLoadData.Count > 0)
			{
				ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
				ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
				// Heating part load runs in Air_Recovery mode with the recovery exchanger's second
				// K coefficient.
				part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
										 yetAnotherSearchKeys.Item1, yetAnotherSearchKeys.Item2,
										 ke.Results.Heating.PartLoadData, ke.GeneralData.RecoveryExchanger.Kcoefficient2, ObjectExtensions.DeepCopy(ke.Results.Heating.Pumps), partLoad.OperatingMode.Air_Recovery);
			}

			// Recovery carries no part-load points after this run.
			ke.Results.Recovery.PartLoadData.Clear();
		}

		/// <summary>
		/// Picks the lookup temperature by polynomial type: cooling dry air for cooling types,
		/// heating dry air for air-mode recovery, heating water outlet for water-mode recovery, and
		/// NaN for anything else. It then loads the coefficients with the unit's search keys.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double tempAir;
			Tuple<string, string> searchKeys;

			searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
			case Generic.ePolyType.CoolingCapacity:
			case Generic.ePolyType.CoolingAbsorbed:
				tempAir = ke.Results.Cooling.AirExchanger.DryTemperature;
				break;

			case Generic.ePolyType.PolivalentCapacity_AirModeRecovery:
			case Generic.ePolyType.PolivalentAbsorbed_AirModeRecovery:
				tempAir = ke.Results.Heating.AirExchanger.DryTemperature;
				break;

			case Generic.ePolyType.PolivalentCapacity_WaterModeRecovery:
			case Generic.ePolyType.PolivalentAbsorbed_WaterModeRecovery:
				tempAir = ke.Results.Heating.WaterExchanger.OutletTemperature;
				break;

			default:
				tempAir = double.NaN;
				break;
			}

			double[] res = Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"),
													   searchKeys.Item1,
													   searchKeys.Item2,
													   unitType, 0, tempAir, 0);

			// For application "G", air-mode recovery coefficients are scaled by 0.9 when the
			// heating point lies in the box of air 10–42 and water 56–60. For example, air 20 and
			// water 58 lowers every coefficient, and so the polynomial result, by 10 %.
			if (unitType == Generic.ePolyType.PolivalentCapacity_AirModeRecovery || unitType == Generic.ePolyType.PolivalentAbsorbed_AirModeRecovery)
			{
				if (ke != null && unitConfig.IsValue("application", "G"))
				{
					Envelope highWaterBox = new Envelope();

					highWaterBox.Add(10f, 56f);
					highWaterBox.Add(10f, 60f);
					highWaterBox.Add(42f, 60f);
					highWaterBox.Add(42f, 56f);

					// The point is converted to single precision because the envelope works with PointF.
					if (highWaterBox.Contains(new PointF((float)ke.Results.Heating.AirExchanger.DryTemperature, (float)ke.Results.Heating.WaterExchanger.OutletTemperature)))
					{
						for (int aaa = 0; aaa < res.Length; aaa++)
						{
							res[aaa] = res[aaa] * 0.9;
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Resets both standby counts, then loads pump lists for each circuit whose plumbing is not
		/// "00". A missing pump adds a non-clearable mismatch message.
		/// </summary>
		private void loadPlumbingData()
		{
			standby_pumps = 0;
			rec_standby_pumps = 0;
			// If either circuit is "0T", no pump list is loaded for either circuit, and the
			// standby counts stay at zero.
			if (unitConfig.IsValue("plumbing", "0T") || unitConfig.IsValue("rec_plumbing", "0T"))
			{
				return;
			}

			if (!unitConfig.IsValue("plumbing", "00"))
			{
				ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
				// Heating gets its own copy of the cooling pump list so later changes to one list
				// do not affect the other.
				ke.Results.Heating.Pumps = ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps);
				// A plumbing key containing '2' or '4' counts every loaded pump as standby, e.g. 2
				// pumps gives standby_pumps = 2.
				if (unitConfig.GetKey("plumbing").IndexOfAny(new char[]
				{
					'2',
					'4'
				}) != -1)
				{
					standby_pumps = ke.Results.Cooling.Pumps.Count;
				}
				if (!ke.Results.hasPumps())
				{
					ke.Messages.Add(new Generic.CalculationMessage
					{
						message = Generic.eCalcMessages.PumpMissedMatch,
						Clearable = false
					});
				}
			}

			if (!unitConfig.IsValue("rec_plumbing", "00"))
			{
				// Recovery pumps are not copied to heating here; calcWorkingModes does that before
				// running the calculator.
				ke.Results.Recovery.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("rec_plumbing"), unitVolt);
				if (unitConfig.GetKey("rec_plumbing").IndexOfAny(new char[]
				{
					'2',
					'4'
				}) != -1)
				{
					rec_standby_pumps = ke.Results.Recovery.Pumps.Count;
				}
				if (!ke.Results.hasPumps())
				{
					ke.Messages.Add(new Generic.CalculationMessage
					{
						message = Generic.eCalcMessages.PumpMissedMatch,
						Clearable = false
					});
				}
			}
		}

		/// <summary>
		/// Uses the current configuration: size plus a version built from application and fan
		/// group.
		/// </summary>
		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(new string[]
			{
				unitConfig.GetKey("application"),
				unitConfig.GetKey("fan_group")
			}), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
		}

		/// <summary>
		/// Takes index 0 of the same generic diagram whose points 1–4 feed the part-load table in
		/// GetNotes.
		/// </summary>
		private double GetEfficiencyRatio()
		{
			double[] values = GetEfficiencyData("0", "0");
			return values[0];
		}

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), curve_type, sp_type);
		}

		#endregion
	}
}
