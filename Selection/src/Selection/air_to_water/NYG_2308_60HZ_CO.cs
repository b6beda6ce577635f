/*
 * Configures and calculates an air-cooled, cooling-only chiller selection from a commercial code.
 * Init is called first: it binds a configuration engine and sets fixed temperature limits and
 * defaults. GetUnitData then parses the code and loads database values, supply voltages, the
 * drawing name and pumps into ke, and caches the code in oldComCode so the same code is not
 * reloaded. It then runs the calculator in calcWorkingModes. The other overrides read the same
 * engine and ke to supply control limits, envelopes, polynomial keys, candidate units, the
 * technical document and notes.
 */
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using static Aldenex.ChillerSelector.Calculator.Envelope;
using System.Windows.Forms;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
	internal class NYG_2308_60HZ_CO : _Base
	{
		#region Members

		/// <summary>
		/// Set together with nominalVolt from the power_supply key in GetUnitData, so the two
		/// always hold the same value here. Both go to the calculator, and unitVolt also drives
		/// pump lookup.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		/// <summary>
		/// Checking mode narrows the control limits to the unit's envelopes in UpdateCoolTBS and
		/// UpdateCoolTWout. Any other mode keeps the fixed limits set in Setup.
		/// </summary>
		private Generic.eSelectionType selType;

		/// <summary>
		/// Extra pumps added to the pump count in TechnicalDocument. It is nonzero only when the
		/// plumbing key contains '2' or '4'.
		/// </summary>
		private int standby_pumps;

		/// <summary>
		/// Commercial code whose data is already loaded in ke. An empty value means nothing is
		/// cached, so the next GetUnitData call reloads.
		/// </summary>
		private string oldComCode = string.Empty;

		#endregion

		#region Interfaces

		/// <summary>
		/// Builds a private engine for the code. BindToMatches is true only in Checking mode.
		/// Because isEngineLinked is false, later calls write their commercial code into this
		/// engine before reading it.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code;
			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
			unitConfig.CommercialCode = commercial_code;

			isEngineLinked = false;
			Setup();
		}

		/// <summary>
		/// Adopts an engine shared with the caller, deriving the selection type from its
		/// BindToMatches flag. With isEngineLinked true, later calls never overwrite the engine's
		/// commercial code, so they read whatever code the engine already holds.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode;
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;

			unitConfig = engine;

			isEngineLinked = true;
			Setup();
		}

		private void Setup()
		{
			// A fresh partLoad on each Init keeps part-load state from carrying over between
			// units.
			part_load = new partLoad();

			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 46.11112;
			COOLING_AIR = 35;

			// The reference inlet water temperature used later is derived as COOLING_WATER_OUT +
			// COOLING_WATER_DT, for example 6.67 + 5.56 = 12.23.
			COOLING_WATER_OUT_MIN = -10;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 6.67;
			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5.56;

			RECOVERY_WATER_OUT_MIN = 40;
			RECOVERY_WATER_OUT_MAX = 65;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;

			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

		/// <summary>
		/// Has two paths. For a code already cached, it refreshes unitDS from ke. For a new code,
		/// it adopts unitDS as ke and loads everything from the database. In both cases it
		/// optionally calculates, hands ke back through unitDS, and returns false when ke holds
		/// errors.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Any message at all, not only errors, stops the cached path early and returns
					// false without calculating.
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
				// From here on, ke and the caller's data set are the same object.
				ke = unitDS;
				// Cleared before loading, so any early return below leaves no stale cache and the
				// next call retries the full load.
				oldComCode = string.Empty;
				if (!isEngineLinked)
					unitConfig.CommercialCode = ke.CommercialCode;

				ke.UnitSize = unitConfig.GetKey("size");
				// A parsing error returns before ClearData, leaving the data set's contents
				// untouched.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
					return false;

				ke.ClearData();

				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				// Maps supply codes to volts: "6" gives 230, "8" gives 575, "9" gives 208, and any
				// other value, including empty, gives 460.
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

				// The database version strings are built from fan_group and power_supply, with
				// plumbing added for the third. heat_recovery is passed empty when it equals the
				// tested value. A failed load returns false with oldComCode still empty.
				if (!ke.LoadValues(Generic.BuildDbVersion(
						unitConfig.GetKey("fan_group"),
						unitConfig.GetKey("power_supply")),
						Generic.BuildDbVersion(
							unitConfig.GetKey("fan_group"),
							unitConfig.GetKey("power_supply")),
						unitConfig.GetKey("plumbing"),
						unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"),
						string.Empty, // NOT USABLE
						Generic.BuildDbVersion(
							unitConfig.GetKey("fan_group"),
							unitConfig.GetKey("power_supply"),
							unitConfig.GetKey("plumbing")),
						string.Empty, // NOT USABLE
						unitConfig.GetKey("fan_group"), // SOUND CODE, KEPT EQUAL TO FAN_GROUP
						string.Empty)) // ENVELOPE_UNIT, NOT USABLE
				{ //...in case of errors
					return false;
				}

				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				// Four air exchangers give VBlock_2B plus "00" or "XX" by plumbing. Any other
				// count gives VBlock_QE plus "i" when dimension C is a multiple of 1190 (C = 2380
				// gives "i", C = 2000 gives "e"). "_SP" is appended when the technical space is
				// not empty.
				if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg",
						unitConfig.IsValue("plumbing", "00") ? "00" : "XX",
						ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				else
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
						ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e",
						ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

				// The code is cached only after a successful load. Messages added by
				// loadPlumbingData below can still make later cached calls return false at the
				// message check.
				oldComCode = ke.CommercialCode;
				loadPlumbingData();
			}

			if (CalculateToo)
				calcWorkingModes();

			// Returns the same object as ke, so the caller and this class keep sharing one data
			// set.
			unitDS = ke;
			return !ke.Messages.HasErrors();
		}

        /// <summary>
        /// Expects the air temperature box at ctrls[0] and the outlet water box at ctrls[1]; a list
        /// shorter than two throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked)
				unitConfig.CommercialCode = commercial_code;


            UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
		}

		/// <summary>
		/// Returns an empty pair before Init or on a code that fails to parse. The mode argument is
		/// unused, the main key is the model option, and the extra key is always empty.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
					return Tuple.Create(string.Empty, string.Empty);
			}

			string main = unitConfig.GetKey("model");
			string extra = string.Empty;

			return Tuple.Create(main, extra);
		}

		/// <summary>
		/// When the engine is linked and holds a different code, the result comes from the base
		/// class. The extra parameters are not forwarded.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
				unitConfig.CommercialCode = commercialCode;

			if (unitConfig.CommercialCode == commercialCode)
				return loadEnvelopes(mode);

			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Lists unit codes and full commercial names for each database size whose configuration is
		/// valid and whose cooling envelope covers the requested outlet water temperature. It
		/// answers only when "air_chiller" is among the searched keys.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> ret = new List<Tuple<string, string>>();

			if (!searchedKeys.Contains("air_chiller"))
				return ret;

			// A (0, 0) window is passed when no capacity is requested.
			Tuple<int, int> capReq = new Tuple<int, int>(0, 0);
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				capReq = new Tuple<int, int>(
					referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
					referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));

			DataTable matches = Generic.FindUnitRange(unitCode, null, capReq, null, null);
			if (matches == null || matches.Rows.Count == 0)
				return ret;

			// The engine's current options are reused as a template. Only the first entry, taken
			// as the size, is replaced per row, so each name reflects the row being tested.
			List<string> options = unitConfig.GetChosenOptions();
			foreach (DataRow row in matches.Rows)
			{
				options[0] = row["Size"].ToString();

				if (unitConfig.CheckConfiguration(options))
				{
					List<Envelope> envelopes = loadEnvelopes(options[unitConfig.GetKeyIndex("size")],
						Generic.BuildDbVersion(options[unitConfig.GetKeyIndex("application")], options[unitConfig.GetKeyIndex("fan_group")]),
						Generic.eCalcWhere.Cooling);

					// Tests only the x-axis range of the envelopes against the requested outlet
					// water temperature.
					if (envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
						ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
				}
			}

			return ret;
		}

		public override bool hasFanSpeedControl()
		{
			return true;
		}

		/// <summary>
		/// Returns null until a unit has been loaded. The plumbing section is omitted for plumbing
		/// "00", and the pump count includes standby_pumps.
		/// </summary>
		public override Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
				return null;

			return Generic.GetTechnicalDocument(language, unitConfig, "model",
				false, false, false,
				ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
				ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
				ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
				ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
				unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
				ke.Results.Cooling.Pumps.Count + standby_pumps,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
				ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		/// <summary>
		/// With warningOnly, the only note is that heat_recovery "D" produced no recovery capacity.
		/// calcWorkingModes turns recovery off below 20 of air dry temperature. Otherwise it builds
		/// the part-load table, or returns an empty list when any of diagram values 1 to 4 is zero.
		/// </summary>
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> ret = new List<baseElement>();
			if (ke == null)
				return ret;

			if (warningOnly)
			{
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
					ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
			}
			else
			{
				double[] eer_fl = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
				if (eer_fl[1] != 0 && eer_fl[2] != 0 && eer_fl[3] != 0 && eer_fl[4] != 0)
				{
					FloatingDot fd = new FloatingDot();
					fd.SetConversions(mSystem_converter);
					fd.SetLocalization(language);
					fd.ParseCertifications(ke.Certifications);

					#region Table
					TableRow row;
					Table table = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
					table.Margin = new Padding(0, 0, 0, 25);
					table.BorderedRows = true;
					table.ShowHeaderText = true;

					table.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

					table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

					// Converting 1 here serves only to obtain the unit symbol for the column
					// header.
					fd.Convert(1, FloatingDot.Units.AirTemperature);
					table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
					table.Columns[1].HeaderUnit = fd.Symbol;

					table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

					fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
					table.Columns[3].HeaderUnit = fd.Symbol;

					// Four fixed load steps follow (100, 75, 50 and 25), each with its reference
					// air temperature, weight and the EER from diagram indexes 1 to 4. The weights
					// 1, 42, 45 and 12 add up to 100.
					row = table.NewRow();
					row[0].Cell.Add("100");
					fd.Convert(35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("1");
					fd.Convert(eer_fl[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("75");
					fd.Convert(26.65, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("42");
					fd.Convert(eer_fl[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("50");
					fd.Convert(18.35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("45");
					fd.Convert(eer_fl[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					table.Rows.Add(row);

					row = table.NewRow();
					row[0].Cell.Add("25");
					fd.Convert(12.8, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("12");
					fd.Convert(eer_fl[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					table.Rows.Add(row);
					#endregion

					ret.Add(table);
				}
			}

			return ret;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Rounding to five decimals keeps float noise from pushing a value just past a limit.
		/// Out-of-range values reset to the default 35 even when, in Checking mode, 35 lies outside
		/// the envelope range.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double minTcb = COOLING_AIR_MIN;
			double maxTcb = COOLING_AIR_MAX;
			double defTcb = COOLING_AIR;
			// In Checking mode the air limits come from the Y range across all cooling envelopes.
			double curTcb = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> env = loadEnvelopes(Generic.eCalcWhere.Cooling);
				minTcb = env.Min((envelope) => envelope.MinY());
				maxTcb = env.Max((envelope) => envelope.MaxY());
			}

			if (curTcb < minTcb || curTcb > maxTcb)
				tbox.value = defTcb;

			tbox.minimum_value = minTcb;
			tbox.maximum_value = maxTcb;
		}

		private void UpdateCoolTWout(control_item tbox)
		{
			double minTwout = COOLING_WATER_OUT_MIN;
			double maxTwout = COOLING_WATER_OUT_MAX;
			double defTwout = COOLING_WATER_OUT;
			double curTwout = Math.Round(tbox.value, 5);

			// In Checking mode, application "Z" takes its limits from the envelopes' X range and
			// defaults to the maximum. Other applications only raise the minimum to 4 and keep the
			// maximum of 18.
			if (selType == Generic.eSelectionType.Checking)
			{
				if (unitConfig.IsValue("application", "Z"))
				{
					List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
					minTwout = envelopes.Min((envelope) => envelope.MinX());
					maxTwout = envelopes.Max((envelope) => envelope.MaxX());
					defTwout = maxTwout;
				}
				else
				{
					minTwout = 4;
				}
			}

			if (curTwout < minTwout || curTwout > maxTwout)
				tbox.value = defTwout;

			tbox.minimum_value = minTwout;
			tbox.maximum_value = maxTwout;
		}

		/// <summary>
		/// Fills cooling inputs from ke and the Setup defaults, plus recovery inputs when recovery
		/// is requested. It then runs the calculator on ke and stores the IPLV. Unless the mode is
		/// NO_AHRI, it recalculates the part-load points.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
			AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

			cooling.Capacity = ke.GeneralData.Cooling.Capacity;
			cooling.Power = ke.GeneralData.Cooling.Power;
			cooling.Current = ke.GeneralData.Cooling.Current;

			cooling.Air_temperature = COOLING_AIR;
			cooling.WaterOut_temperature = COOLING_WATER_OUT;
			cooling.DT = COOLING_WATER_DT;
			cooling.DT_min = COOLING_WATER_DT_MIN;
			cooling.DT_max = COOLING_WATER_DT_MAX;
			cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

			cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

			cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			if (ke.Results.Recovery.ToDo)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
					ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
				}
				else
				{
					recovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
					recovery.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
				}

				recovery.Capacity = ke.GeneralData.Recovery.Capacity;
				recovery.Power = ke.GeneralData.Recovery.Power;
				recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
				recovery.DT = RECOVERY_WATER_DT;
				recovery.DT_min = RECOVERY_WATER_DT_MIN;
				recovery.DT_max = RECOVERY_WATER_DT_MAX;
				recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}

			// The recovery inputs are passed even when left empty because recovery is off.
			AirToWater cl_pV = new AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
			cl_pV.IsVBlock = true;
			cl_pV.SkipStatusOnErrors = SkipStatusOnErrors;
			cl_pV.Run(ke);

			DCPXon = cl_pV.IsDCPactive;
			ke.Messages.AddRange(cl_pV.Messages);
			// Taken from index 0 of the same generic diagram that supplies the part-load table in
			// GetNotes.
			ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

			//RICALCOLO CON PL COMPONENTI
			if (CalculationMode == SelectionCalculationMode.NO_AHRI)
				return;

			Tuple<string, string> keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
			if (ke.Results.Cooling.PartLoadData.Count > 0)
			{
				// The first part-load point is overwritten with the nominal capacity and power
				// before the recalculation. Pumps are deep-copied so the part-load run leaves the
				// result pumps unchanged.
				ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
				ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData,
					ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling);
			}
		}

		/// <summary>
		/// Loads the polynomial for the given type, using air dry temperature for cooling and
		/// partial recovery and recovery outlet water temperature for total recovery. Any other
		/// type passes NaN.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double temp;
			Tuple<string, string> keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case Generic.ePolyType.PartialRecoveryCapacity:
					temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case Generic.ePolyType.TotalRecoveryCapacity:
				case Generic.ePolyType.TotalRecoveryAbsorbed:
					temp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					break;
				default:
					temp = double.NaN;
					break;
			}

			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temp, 0);
		}

		private void loadPlumbingData()
		{
			// Plumbing options 00 and 2T load no pumps. standby_pumps is set to zero first.
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", "00") || unitConfig.IsValue("plumbing", "2T"))
				return;

			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
			ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

			// Plumbing keys containing '2' or '4' count every loaded pump again as standby. For
			// example, two loaded pumps report four in the technical document.
			if (unitConfig.GetKey("plumbing").IndexOfAny(new char[] { '2', '4' }) != -1) //with n. pumps > 1 (2 or 4)
				standby_pumps = ke.Results.Cooling.Pumps.Count;

			// The message is not clearable, so it stays in ke and fails later cached GetUnitData
			// calls that calculate.
			if (!ke.Results.hasPumps())
				ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
		}

		/// <summary>
		/// Uses the engine's current size, application and fan_group, so the result follows
		/// whatever code the engine holds.
		/// </summary>
		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
			return loadEnvelopes(unitConfig.GetKey("size"),
				Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("fan_group")),
				operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
		}

		#region IPLV

		private double GetEfficiencyRatio()
		{
			// Index 0 of the diagram loaded with curve and type "0", "0".
			return GetEfficiencyData("0", "0")[0];
		}

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
		}

		#endregion

		#endregion
	}
}
