/*
 * Fills the data set for one heat-pump unit of the "ANK" family and lists candidate sizes for a
 * search. Init sets the air limits and three thermostatic valves. CalculateUnit then reads the
 * unit's curve and stored data, sets the reference conditions, drawing, certifications and pumps,
 * and runs calcWorkingModes. calcWorkingModes builds a cooling and a heating working mode from
 * FakeMyValues, loadPolyData and loadEnvelopes, and hands both to the air-to-water calculator.
 * UpdateOptions and GetAvailableUnits reuse the same unitConfig and DS fields, so each call leaves
 * them in its own state for the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.air_to_water
{

	/// <summary>
	/// One calculator object per unit family; Init must run before any other member, because it
	/// creates unitConfig, the DVC structure and the valve list that the rest read.
	/// </summary>
	class ANK_HP : _Base
	{
		/// <summary>
		/// The unit_code argument only feeds the config engine; unitCode is always set to "ANK",
		/// and that code keys every later curve, database and pump lookup.
		/// </summary>
		public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = "ANK";
			selType = sel_type;
			// The config engine is keyed by the code and its short name; CommercialCode is then
			// parsed by it, and GetKey, IsValue and the size tests all read that parsed code.
			unitConfig = new zentaVio.ConfigEngine(unit_code, zentaVio.Generic.GetUnitShortName(unit_code));

			unitConfig.CommercialCode = commercial_code;

			// Prepares the DVC array that wLetturaCurva later fills in entries 0, 1 and 2.
			zentaVio.Generic.StructureInit(ref DVC);

			// These three limits are set here for this family; the cooling minimum and maximum
			// span 56 degrees, from -10 to 46.
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 46;
			HEATING_AIR_MAX = 42;

			// The valves are matched by the "application" key, giving one entry each for "°", "Y"
			// and "Z"; UpdateOptions and loadEnvelopes read their Slicers and EnvelopeIndex after
			// a Find on that key.
			tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
			tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 0, 0));
			tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Z", new [] { 0.0, 4.0 }, 1));
		}

		/// <summary>
		/// Fills the given data set for the commercial code it carries, returning false on a code
		/// parse error, on a failed data load, or when the calculator reported errors.
		/// </summary>
		public override bool CalculateUnit(Aldenex.ChillerSelector.Calculator.sAWchiller unitDS)
		{
			DS = unitDS;

			//Check
			unitConfig.CommercialCode = DS.CommercialCode;
			// Setting CommercialCode first makes the config parse it, so the size read here and
			// every later key come from this data set's code.
			DS.UnitSize = unitConfig.GetKey("size");

			// A parse failure stops the run before DS.ClearData, so a bad code leaves the data
			// set's previous content untouched.
			if ((unitConfig.Message.Item3 == zentaVio.ConfigEngine.MessageTypes.ParsingCode))
			{
				return false;
			}

			// The search version read here is stored in unitVersion and reused by FakeMyValues for
			// curves "2" and "3".
			unitVersion = unitConfig.ReadDbSearchVersion();
			DS.ClearData();
			//read unit data
			zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[0], "1", string.Empty);

			//read operational voltage
			unitVolt = 400;
			// Voltage defaults to 400 for both fields; only power_supply "M" switches both to 230,
			// and loadPlumbingData and the calculator both take unitVolt, so this must come before
			// them.
			nominalVolt = 400;

			if (unitConfig.IsValue("power_supply", "M"))
			{
				unitVolt = 230;
				nominalVolt = 230;
			}

			//Read from db
			if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null))
			{
				// A failed load is recorded as a DataLoading message with no location, and the
				// method returns false without running the calculation.
				DS.Messages.Add(new zentaVio.Generic.CalculationMessage() {where = zentaVio.Generic.eCalcWhere.None, message = zentaVio.Generic.eCalcMessages.DataLoading });
				return false;
			}

			// Cooling inlet is outlet plus thermal step; for instance an outlet of 7 with a step
			// of 5 gives an inlet of 12.
			DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;
			DS.GeneralData.CoolingData.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
			DS.GeneralData.CoolingData.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

			DS.GeneralData.HeatingData.referenceAirTemperatureDB = HEATING_AIR;
			// The heating wet bulb is taken as one degree under dry bulb, and the inlet is outlet
			// minus step, the reverse of cooling: an outlet of 45 with a step of 5 gives 40.
			DS.GeneralData.HeatingData.referenceAirTemperatureWB = HEATING_AIR - 1;
			DS.GeneralData.HeatingData.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
			DS.GeneralData.HeatingData.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

			// Size 020 has its own drawing pair and any size below 100 shares the second pair;
			// within each pair plumbing "A" picks the "b" drawing. Size 100 and above get ANK_3
			// whatever the plumbing.
			if (unitConfig.IsSizeEqualTo("020"))
			{
				if (unitConfig.IsValue("plumbing", "A"))
				{
					DS.GeneralData.Dimensions.DrawingName = "ANK_1b.jpg";
				}
				else
				{
					DS.GeneralData.Dimensions.DrawingName = "ANK_1a.jpg";
				}
			}
			else if (unitConfig.IsSizeLessThan("100"))
			{
				if (unitConfig.IsValue("plumbing", "A"))
				{
					DS.GeneralData.Dimensions.DrawingName = "ANK_2b.jpg";
				}
				else
				{
					DS.GeneralData.Dimensions.DrawingName = "ANK_2a.jpg";
				}
			}
			else
			{
				DS.GeneralData.Dimensions.DrawingName = "ANK_3.jpg";
			}

			//hide certifications
			if (unitConfig.IsSizeGreaterThan("085"))
			{
				// Sizes above 085 lose "NF", sizes above 045 up to 085 lose "EHPA", and 045 and
				// smaller keep the full list; the else-if keeps the two removals exclusive.
				DS.Certifications = (from val in DS.Certifications where val != "NF" select val).ToArray();
			}
			else if (unitConfig.IsSizeGreaterThan("045"))
			{
				DS.Certifications = (from val in DS.Certifications where val != "EHPA" select val).ToArray();
			}

			//Load plumbing
			loadPlumbingData();

			// Pumps must be loaded before this call, since calcWorkingModes picks the K
			// coefficient by whether the pump lists are empty.
			calcWorkingModes();
			// The calculator may report the DCP device as active for any size, but for sizes up to
			// 085 the flag is cleared, so no note is added for them.
			if (DCPXon & unitConfig.IsSizeEqualToOrLessThan("085"))
			{
				DCPXon = false;
			}

			//Document

			TechnicalDocument = zentaVio.Generic.GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), DCPXon, DCPXon, DS.GeneralData.CoolingData.Capacity, DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingData.referenceWaterTemperatureIN, DS.GeneralData.CoolingData.referenceWaterTemperatureOUT, DS.GeneralData.HeatingData.Capacity, DS.GeneralData.HeatingData.referenceAirTemperatureDB, DS.GeneralData.HeatingData.referenceAirTemperatureWB, DS.GeneralData.HeatingData.referenceWaterTemperatureIN, DS.GeneralData.HeatingData.referenceWaterTemperatureOUT, DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.FanGroup.Number, DS.GeneralData.WaterExchanger.Connections, (unitConfig.IsValue("plumbing", "°") ? null : unitConfig.GetKeyDescription("plumbing")), DS.Results.Cooling.Pumps.Count, DS.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, DS.GeneralData.WaterExchanger.HydroKit.TankNumber, DS.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
			//add notes

			if (DCPXon)
			{
				// The note text is a resource format string with "DCPX" put into its placeholder.
				DS.Notes.Add(new PageDocument.Document.Paragraph(String.Format(global::valnoLio.Selection.note_accessoryNeeded, "DCPX")));
			}


			unitDS = DS;

			// DS.Messages was replaced by the calculator's list in calcWorkingModes, so the result
			// reflects the errors found by the calculation.
			return !DS.Messages.HasErrors();
		}

		#region "  Options  "

		/// <summary>
		/// Sets the range and default of the first control, the water outlet, for the application
		/// chosen in the given commercial code; the other controls are not touched.
		/// </summary>
		public override void UpdateOptions(string commercial_code, System.Collections.Generic.List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
		{
			double min, max, def;
			// These limits and default hold for every application except "Y" and "Z".
			min = COOLING_WATER_OUT_MIN;
			max = COOLING_WATER_OUT_MAX;
			def = COOLING_WATER_OUT;
			// Only ctrls[0] is read, so the list must hold at least one control.
			Aldenex.ChillerSelector.Calculator.control_item ctrl_a = ctrls[0];
			unitConfig.CommercialCode = commercial_code;

			// For "Z" the range is the Z valve's first two slicers and the default is the upper
			// bound.
			if (unitConfig.IsValue("application", "Z"))
			{
				min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
				max = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
				def = max;
			}

			// For "Y" the range runs from -8 up to the Y valve's first slicer, with the default
			// again at the top; since application has one value, at most one of the two branches
			// applies.
			if (unitConfig.IsValue("application", "Y"))
			{
				min = -8;
				max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
				def = max;
			}

			// Both bounds are inclusive: a value equal to min or max is kept, while one outside is
			// reset to def before the new limits are stored.
			if ((ctrl_a.value < min | ctrl_a.value > max))
			{
				ctrl_a.value = def;
			}

			ctrl_a.minimum_value = min;
			ctrl_a.maximum_value = max;

		}

		/// <summary>
		/// Returns one cloned and loaded data set per size that passes the search keys and the
		/// capacity and sound filters; an empty list means the family does not match.
		/// </summary>
		public override List<Aldenex.ChillerSelector.Calculator.sAWchiller> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
		{
			List<Aldenex.ChillerSelector.Calculator.sAWchiller> ret = new List<Aldenex.ChillerSelector.Calculator.sAWchiller>();
			int soundPowerTolerance = 0;

			// The family answers only searches that ask for air_heatpump and ask for none of
			// air_chiller, air_freecooling or air_multifunction.
			if (searchedKeys.Contains("air_chiller") | !searchedKeys.Contains("air_heatpump") | searchedKeys.Contains("air_freecooling") | searchedKeys.Contains("air_multifunction"))
			{
				return ret;
			}

			List<string> plumbingModes = new List<string>();

			// Plumbing is chosen from two keys: pump with tank gives "A", pump alone gives "P",
			// and no pump gives "°"; a tank without a pump still gives "°".
			bool hasPump = searchedKeys.Contains("water-pump");
			bool hasTank = searchedKeys.Contains("water-tank");
			bool hasPartial = searchedKeys.Contains("partial-recovery");
			bool hasTotal = searchedKeys.Contains("total-recovery");

			// Any request for partial or total recovery yields an empty list.
			if (hasPartial | hasTotal)
			{
				return ret;
			}

			if (hasPump)
			{
				if (hasTank)
				{
					plumbingModes.Add("A");
				}
				else
				{
					plumbingModes.Add("P");
				}
			}
			else
			{
				plumbingModes.Add("°");
			}

			// A high-efficiency request is refused unless the standard version is asked for too.
			if (searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-standard"))
			{
				return ret;
			}

			if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
			{
				// The limit is the integer after "sound-check:"; it stays 0 when no such key
				// exists, and a 0 limit turns the sound filter off.
				soundPowerTolerance = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));
			}

			// ForceKey changes unitConfig's size for each size in turn, so after the loop the
			// config stays on the last size tried and DS on the last clone.
			foreach (string size in unitConfig.ReadSizeList())
			{
				// Evaluate current unit
				unitConfig.ForceKey("size", size);
				// SetKey returns false when the size cannot take the chosen plumbing, and that
				// size is skipped; only the first plumbing mode in the list is ever tried.
				if (unitConfig.SetKey("plumbing", plumbingModes[0]))
				{
					// Each candidate is a clone of the reference data set, so the asked capacities
					// on referenceDS stay as they were for the filter.
					DS = Aldenex.ChillerSelector.Calculator.Clone(referenceDS);
					DS.UnitCode = unitConfig.UnitCode;
					DS.UnitSize = size;
					DS.CommercialCode = unitConfig.CommercialCode;
					// Check
					if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery"), null))
					{
                        // Check "Greater than 'n' percent"
                        if (!(((DS.GeneralData.CoolingData.Capacity < (referenceDS.Results.Cooling.Capacity_Asked * 0.7)) & referenceDS.Results.Cooling.Capacity_Asked != 0.0))
							& !((DS.GeneralData.CoolingData.Capacity > (referenceDS.Results.Cooling.Capacity_Asked * 1.3)) & referenceDS.Results.Cooling.Capacity_Asked != 0.0)
							& !(((DS.GeneralData.HeatingData.Capacity < (referenceDS.Results.Heating.Capacity_Asked * 0.7)) & referenceDS.Results.Heating.Capacity_Asked != 0.0))
							& !((DS.GeneralData.HeatingData.Capacity > (referenceDS.Results.Heating.Capacity_Asked * 1.3)) & referenceDS.Results.Heating.Capacity_Asked != 0.0)
							& !((soundPowerTolerance > 0) && (DS.GeneralData.SoundData.Power > soundPowerTolerance)))
						{
							// A size passes when each nonzero asked capacity lies within 70 % to
							// 130 % of it, bounds included; an asked cooling capacity of 50 keeps
							// units from 35 to 65. A zero asked value skips that test.
							ret.Add(DS);
						}
					}
				}
			}

			// Sizes come back in the order ReadSizeList gives them.
			return ret;
		}

		#endregion
		#region "Calculation methods"

		/// <summary>
		/// Builds the cooling (wmRated) and heating (wmReduced) inputs for the calculator, runs it
		/// on DS, and copies back the DCP flag and the messages.
		/// </summary>
		private void calcWorkingModes()
		{
			//Unit
			Aldenex.ChillerSelector.AirToWater crntUnit;
            // The two UnitInfo objects are built with the same steps, from the cooling and heating
            // parts of DS in turn.
            Aldenex.ChillerSelector.AirToWater.UnitInfo wmRated = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo wmReduced = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

			// Calc
			bool anyFaked = false;
			// Each of the four values comes from FakeMyValues, which returns either the stored
			// value or one taken from the curve tables; anyFaked is set if any of them came from a
			// table.
			wmRated.Capacity  = FakeMyValues(zentaVio.Generic.ePolyType.CoolingCapacity, DS.Results.Cooling, DS.GeneralData.CoolingData.Capacity);
			anyFaked |= isFakedValues;
			wmRated.Power = FakeMyValues(zentaVio.Generic.ePolyType.CoolingAbsorbed, DS.Results.Cooling, DS.GeneralData.CoolingData.Power);
			anyFaked |= isFakedValues;
			// Current comes straight from stored data with no table lookup, and the voltage given
			// is nominalVolt.
			wmRated.Current = DS.GeneralData.CoolingData.Current;
			wmRated.Voltage = nominalVolt;

			wmRated.Air_temperature = COOLING_AIR;
			// Cooling uses a fixed DCP setpoint of 20.0, while heating takes the heating air
			// exchanger temperature.
			wmRated.DCPsetpoint = 20.0;
			wmRated.WaterOut_temperature = COOLING_WATER_OUT;

			wmRated.DT = COOLING_WATER_DT;
			wmRated.DT_min = COOLING_WATER_DT_MIN;
			wmRated.DT_max = COOLING_WATER_DT_MAX;
			if ((DS.Results.Cooling.Pumps.Count > 0))
			{
				// With pumps, the K coefficient comes from two cells of the curve read into DVC[0]
				// in CalculateUnit, the first truncated to int; without pumps, the water
				// exchanger's stored value is used.
				wmRated.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)DVC[0].Curv.C[1, 1, 1], DVC[0].Curv.C[1, 2, 1]);
			}
			else
			{
				wmRated.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
			}
			// Both modes take the same minimum and maximum flow from the single water exchanger.
			wmRated.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
			wmRated.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;


			// The capacity and absorbed coefficients each come from loadPolyData, already divided
			// by 1000.
			wmRated.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
			wmRated.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

			// Envelopes differ by mode; cooling ones are also split by the application's valve.
			wmRated.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
            
            // Heating repeats the cooling steps with the heating ePolyType values, the Heating
            // results and the heating constants.
            wmReduced.Capacity = FakeMyValues(zentaVio.Generic.ePolyType.HeatingCapacity, DS.Results.Heating, DS.GeneralData.HeatingData.Capacity);
            anyFaked |= isFakedValues;
            wmReduced.Power = FakeMyValues(zentaVio.Generic.ePolyType.HeatingAbsorbed, DS.Results.Heating, DS.GeneralData.HeatingData.Power);
            anyFaked |= isFakedValues;
            wmReduced.Current = DS.GeneralData.HeatingData.Current;
            wmReduced.Voltage = nominalVolt;

            wmReduced.Air_temperature = HEATING_AIR;
            // Heating coefficients in loadPolyData also read this same air exchanger temperature
            // to pick their band.
            wmReduced.DCPsetpoint = DS.Results.Heating.AirExchanger.Temperature;
            // The heating mode takes its outlet from HEATING_WATER_OUT, as does the reference data
            // set in CalculateUnit for heating.
            wmReduced.WaterOut_temperature = HEATING_WATER_OUT;

            // The heating thermal step and its limits go here, while FakeMyValues checks every
            // mode against COOLING_WATER_DT.
            wmReduced.DT = HEATING_WATER_DT;
            wmReduced.DT_min = HEATING_WATER_DT_MIN;
            wmReduced.DT_max = HEATING_WATER_DT_MAX;
            // The pump test reads the heating list, which loadPlumbingData copied from the cooling
            // one, so the two tests give the same answer.
            if ((DS.Results.Heating.Pumps.Count > 0))
            {
                wmReduced.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)DVC[0].Curv.C[1, 1, 1], DVC[0].Curv.C[1, 2, 1]);
            }
            else
            {
                wmReduced.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            }
            wmReduced.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            wmReduced.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;


            wmReduced.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            wmReduced.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);

            wmReduced.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

			// The two null slots and the 0 are passed as given; unitVolt goes to the calculator
			// while both UnitInfo objects carry nominalVolt, and in this class the two always hold
			// the same value.
			crntUnit = new Aldenex.ChillerSelector.AirToWater(wmRated, null, wmReduced, null, GlycolFreeSidePercentage, 0, unitVolt, DS.CalculationRule);
			// The rule-free pass always runs first; the rule pass below then works on the results
			// it left in DS.
			crntUnit.RunWithoutRules(DS);
            // Calculation rules run only when no tabulated value was used. anyFaked collects the
            // flag from each of the four FakeMyValues calls.
            if (!anyFaked)
            {
                crntUnit.ApplyCalculationRules(DS);
            }
            // This flag is read back in CalculateUnit, which may still clear it by size.
            DCPXon = crntUnit.isDCPactive;
			// The calculator's message list replaces the one in DS, so earlier messages in DS are
			// not kept after this call.
			DS.Messages = crntUnit.Messages;
		}

		/// <summary>
		/// Returns either realData or a value from tables "2" and "3"; it only looks them up under
		/// EN_14511_2013, when both curves load, and at a matching air temperature and thermal
		/// step.
		/// </summary>
		private int FakeMyValues(zentaVio.Generic.ePolyType what, Aldenex.ChillerSelector.Calculator.AirToWaterResults.Data exchanger, int realData)
		{
			// Only the air temperatures in this array can match a table row; the row index is the
			// array position.
			double[] airTemperature = { 0.0, -7.0, 2.0, 7.0, 35.0 };
			int I = 0;
			double Temp = 0.0;
            // Cleared on every call, so the flag reflects only the last call made.
            // calcWorkingModes calls this four times and reads the flag after each call.
            isFakedValues = false;

			// Under any other calculation rule the stored value is returned unchanged and the flag
			// stays false.
			if (DS.CalculationRule != Aldenex.ChillerSelector.Calculator.CalculationRules.EN_14511_2013)
			{
				return realData;
			}

			// Curves "2" and "3" are read into DVC[1] and DVC[2] with unitVersion, while DVC[0]
			// was read with an empty version; if either read fails, realData is returned.
			if (!zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "2", string.Empty))
			{
				return realData;
			}


			if (!zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[2], "3", string.Empty))
			{
				return realData;
			}

			// IndexOf uses exact equality on doubles: an air temperature of 7.0 gives I = 3, while
			// 6.9 gives -1.
			I = Array.IndexOf(airTemperature, exchanger.AirExchanger.Temperature);
			Temp = exchanger.WaterExchanger.OutletTemperature;


			if (exchanger.WaterExchanger.ThermalStep != COOLING_WATER_DT | I < 1)
			{
				return realData;
			}

			//Find on DVC curves fake values
			for (int j = 1; j <= 10; j++)
			{
				// Up to ten columns are scanned for the first one whose first cell equals the
				// outlet temperature exactly; capacities read DVC[1], absorbed values read DVC[2],
				// and a second cell equal to 999999 is passed over.
				if ((what == zentaVio.Generic.ePolyType.CoolingCapacity | what == zentaVio.Generic.ePolyType.HeatingCapacity) && DVC[1].Curv.C[I, 1, j] == Temp && DVC[1].Curv.C[I, 2, j] != 999999)
                {
                    isFakedValues = true;
                    // The cell is truncated to int and then negated, so a stored 12.7 returns -12.
                    return (int)DVC[1].Curv.C[I, 2, j] * -1;
                }
				else if ((what == zentaVio.Generic.ePolyType.CoolingAbsorbed | what == zentaVio.Generic.ePolyType.HeatingAbsorbed) && DVC[2].Curv.C[I, 1, j] == Temp && DVC[2].Curv.C[I, 2, j] != 999999)
                {
                    isFakedValues = true;
                    return (int)DVC[2].Curv.C[I, 2, j] * -1;
                }
			}

			// Reached when no column matches the outlet temperature; the flag then stays false.
			return realData;
		}

		/// <summary>
		/// Returns ten coefficients chosen by polynomial type, size, heating air temperature and
		/// power supply, each divided by 1000 before return; a type with no case returns ten zeros.
		/// </summary>
		private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
		{
			// Each branch writes all ten entries, so none are left at zero once a case matches.
			double[] polyData = new double[10];

			switch (unitType)
			{
				// Cooling coefficients depend only on whether the size is below 100.
				case zentaVio.Generic.ePolyType.CoolingCapacity:
					if (unitConfig.IsSizeLessThan("100"))
					{
						polyData[0] = 1112.48034387029;
						polyData[1] = 31.5626013829105;
						polyData[2] = -8.27270164985757;
						polyData[3] = -0.121144243086766;
						polyData[4] = -0.00351777307780318;
						polyData[5] = 0.0743365936852421;
						polyData[6] = 0.0143815129727591;
						polyData[7] = -8.67534202473182E-05;
						polyData[8] = 6.99444960814587E-05;
						polyData[9] = -0.00302788661312314;
					}
					else
					{
						polyData[0] = 1149.32320094264;
						polyData[1] = 27.4971637657282;
						polyData[2] = -9.164630579906;
						polyData[3] = -0.106923937906696;
						polyData[4] = -0.000342205288078625;
						polyData[5] = 0.101996486865719;
						polyData[6] = 0.0125763963961064;
						polyData[7] = -4.68872812868257E-05;
						polyData[8] = -1.16461135891529E-07;
						polyData[9] = -0.00329346255989779;
					}
					break;
				case zentaVio.Generic.ePolyType.CoolingAbsorbed:
					if (unitConfig.IsSizeLessThan("100"))
					{
						polyData[0] = 928.288207136034;
						polyData[1] = 3.05972764702706;
						polyData[2] = -35.7827390432255;
						polyData[3] = -0.016495875010301;
						polyData[4] = 0.0120877056116468;
						polyData[5] = 1.59570881705619;
						polyData[6] = 0.00175347690259167;
						polyData[7] = -4.27581890585567E-05;
						polyData[8] = -0.000186597497393185;
						polyData[9] = -0.0151898444133646;
					}
					else
					{
						polyData[0] = 913.26206552036;
						polyData[1] = 5.54223859703842;
						polyData[2] = -35.9657120826275;
						polyData[3] = -0.026319817703983;
						polyData[4] = 0.00671277340484981;
						polyData[5] = 1.60199947707916;
						polyData[6] = 0.00281266938293533;
						polyData[7] = -4.86830415744977E-06;
						polyData[8] = -0.000109985415614143;
						polyData[9] = -0.0152589842899545;
					}
					break;
				case zentaVio.Generic.ePolyType.HeatingCapacity:
					// Heating capacity is checked in order: sizes 100 and 150 first, each with its
					// own pair split at air of 2 or less; every other size is then split by air
					// temperature bands.
					if (unitConfig.IsSizeEqualTo("100"))
					{
						if (DS.Results.Heating.AirExchanger.Temperature <= 2)
						{
							polyData[0] = 978.768188324405;
							polyData[1] = 59.9212041589202;
							polyData[2] = 0.723970735412606;
							polyData[3] = 0.509531014927316;
							polyData[4] = -2.03817864175468;
							polyData[5] = -0.304881123691568;
							polyData[6] = 0.000895856770099338;
							polyData[7] = -0.015765158993457;
							polyData[8] = 0.0206166495374619;
							polyData[9] = 0.0031111111112395;
						}
						else
						{
							polyData[0] = 1029.30658547428;
							polyData[1] = 78.2359614329407;
							polyData[2] = -14.9270499072396;
							polyData[3] = -2.37391450599647;
							polyData[4] = 0.0974497343815028;
							polyData[5] = 0.125956853147917;
							polyData[6] = 0.0200673783513103;
							polyData[7] = 0.00465435606995712;
							polyData[8] = -0.00320219377148639;
							polyData[9] = -0.000577767614692065;
						}
					}
					else if (unitConfig.IsSizeEqualTo("150"))
					{
						if (DS.Results.Heating.AirExchanger.Temperature <= 2)
						{
							polyData[0] = 1164.38698539877;
							polyData[1] = 74.0252891868397;
							polyData[2] = -9.4158556729195;
							polyData[3] = 1.11271365164523;
							polyData[4] = -2.4121758618958;
							polyData[5] = -0.12714687018525;
							polyData[6] = 0.00868117391488206;
							polyData[7] = -0.0231708114002413;
							polyData[8] = 0.023006163961379;
							polyData[9] = 0.00210371876692135;
						}
						else
						{
							polyData[0] = 576.150059060238;
							polyData[1] = 87.849414187469;
							polyData[2] = 8.57169915279101;
							polyData[3] = -2.51674107291927;
							polyData[4] = -0.187155052148149;
							polyData[5] = -0.267705579825591;
							polyData[6] = 0.0227023305046298;
							polyData[7] = 0.00318430743418614;
							polyData[8] = 0.000646533685179391;
							polyData[9] = 0.00130256713680564;
						}
					}
					else if (DS.Results.Heating.AirExchanger.Temperature < 2.0)
					{
						// Below 2.0 degrees (strictly) each listed size has its own set; 045 also
						// splits by single-phase supply "M", and any unlisted size falls to
						// default.
						switch (unitConfig.GetKey("size"))
						{
							case "020":
								{
									polyData[0] = 943.193290687996;
									polyData[1] = 11.0904479121951;
									polyData[2] = -7.05466347017698;
									polyData[3] = -0.2704780111202;
									polyData[4] = -0.160981720656976;
									polyData[5] = 0.0491804269260376;
									polyData[6] = -0.0101828750743172;
									polyData[7] = 0.00173644078600021;
									polyData[8] = 0.0058196300098649;
									polyData[9] = -0.00034074073964714;
									break;
								}
							case "030":
								{
									polyData[0] = 701.472991042308;
									polyData[1] = 14.7630469477171;
									polyData[2] = 7.37867738233597;
									polyData[3] = 1.28004870250879;
									polyData[4] = 0.316885099827535;
									polyData[5] = -0.191442845621534;
									polyData[6] = 0.0305217755955216;
									polyData[7] = -0.00213058811679082;
									polyData[8] = -0.000398252827255297;
									polyData[9] = 0.00078518518440803;
									break;
								}
							case "040":
								{
									polyData[0] = 825.439233503463;
									polyData[1] = 16.351957703022;
									polyData[2] = 1.53140442606254;
									polyData[3] = 0.651202100794133;
									polyData[4] = -0.00761658831077498;
									polyData[5] = -0.120857257302397;
									polyData[6] = 0.0208918257250077;
									polyData[7] = 0.00329188985931644;
									polyData[8] = 0.00362538540541123;
									polyData[9] = 0.000548148149862696;
									break;
								}
							case "045":
								{
									if (unitConfig.IsValue("power_supply", "M"))
									{
										polyData[0] = 661.551382973955;
										polyData[1] = 20.6884782999753;
										polyData[2] = 7.58291000362099;
										polyData[3] = 0.441136339857741;
										polyData[4] = -0.358471673273182;
										polyData[5] = -0.186962201507757;
										polyData[6] = -0.0142802998294341;
										polyData[7] = -0.0227564727964732;
										polyData[8] = 0.00249743062683774;
										polyData[9] = 0.000696296295174071;
										break;
									}
									else
									{
										polyData[0] = 1170.5856505899;
										polyData[1] = 36.8767217413477;
										polyData[2] = -23.4352706616086;
										polyData[3] = -0.170634178532647;
										polyData[4] = -1.05413263793697;
										polyData[5] = 0.466253397210126;
										polyData[6] = -0.0212676647061838;
										polyData[7] = -0.00686893982794877;
										polyData[8] = 0.0131269270296051;
										polyData[9] = -0.00367407407358507;
										break;
									}
								}
							case "050":
								{
									polyData[0] = 553.266390906702;
									polyData[1] = 29.3801775856354;
									polyData[2] = 19.7532371820121;
									polyData[3] = -0.389872223528409;
									polyData[4] = -1.08203033507494;
									polyData[5] = -0.545879753256437;
									polyData[6] = -0.024923936210849;
									polyData[7] = -0.0141126059708723;
									polyData[8] = 0.0117548818088443;
									polyData[9] = 0.00386666666608279;
									break;
								}
							default:
								{
									polyData[0] = 322.494061992353;
									polyData[1] = 15.2267140772771;
									polyData[2] = 29.9695168406414;
									polyData[3] = -0.47586689986061;
									polyData[4] = -0.636564981171481;
									polyData[5] = -0.702929313714011;
									polyData[6] = -0.0144251620906462;
									polyData[7] = -0.00623313397225237;
									polyData[8] = 0.00910071942434;
									polyData[9] = 0.00469629629644181;
									break;
								}
						}
					}
					else if (DS.Results.Heating.AirExchanger.Temperature < 15.0)
					{
						// From 2.0 up to below 15.0 the same size cases apply with other sets, so
						// an air temperature of exactly 2.0 falls here for size 040 but in the low
						// band for sizes 100 and 150.
						switch (unitConfig.GetKey("size"))
						{
							case "020":
								{
									polyData[0] = 1402.67344960604;
									polyData[1] = 83.111740552756;
									polyData[2] = -45.7296212436183;
									polyData[3] = -2.83210815216262;
									polyData[4] = 0.17805941033466;
									polyData[5] = 0.885604420679171;
									polyData[6] = 0.0205539630218842;
									polyData[7] = 0.0163771705655217;
									polyData[8] = -0.00878380469172516;
									polyData[9] = -0.00605555031148942;
									break;
								}
							case "030":
								{
									polyData[0] = 850.713679005858;
									polyData[1] = 61.4431785196803;
									polyData[2] = -6.61689182951856;
									polyData[3] = -0.488807076248259;
									polyData[4] = -0.296208265564437;
									polyData[5] = 0.159622503833815;
									polyData[6] = -0.0259144232804385;
									polyData[7] = 0.0156649801480712;
									polyData[8] = -0.00300588254403589;
									polyData[9] = -0.00194441286529942;
									break;
								}
							case "040":
								{
									polyData[0] = 948.952707785421;
									polyData[1] = 65.1495776001514;
									polyData[2] = -11.3564185115909;
									polyData[3] = -1.38259327413465;
									polyData[4] = 0.0668147902224842;
									polyData[5] = 0.167785963410373;
									polyData[6] = -0.00717935408144997;
									polyData[7] = 0.0143338800257182;
									polyData[8] = -0.00617960253103502;
									polyData[9] = -0.00146293681788308;
									break;
								}
							case "045":
								{
									if (unitConfig.IsValue("power_supply", "M"))
									{
										polyData[0] = 361.106620824324;
										polyData[1] = 83.8181789407065;
										polyData[2] = 16.4811268084115;
										polyData[3] = -2.25441991382248;
										polyData[4] = -0.14839414310001;
										polyData[5] = -0.318827995241551;
										polyData[6] = 0.0141138450920382;
										polyData[7] = 0.0090954481149729;
										polyData[8] = -0.00245307031529873;
										polyData[9] = 0.00125925925963491;
										break;
									}
									else
									{
										polyData[0] = 1216.20186543633;
										polyData[1] = 57.6406369070135;
										polyData[2] = -30.6721249513903;
										polyData[3] = -1.15809569571322;
										polyData[4] = 0.164070634033715;
										polyData[5] = 0.609867925720332;
										polyData[6] = -0.00560466089841331;
										polyData[7] = 0.0108700105796941;
										polyData[8] = -0.00650413508547579;
										polyData[9] = -0.00453702734625852;
										break;
									}
								}
							case "050":
								{
									polyData[0] = 1342.35753074481;
									polyData[1] = 85.87126671288;
									polyData[2] = -46.3563648009292;
									polyData[3] = -2.89423570575916;
									polyData[4] = 0.129532646888831;
									polyData[5] = 0.965585560373654;
									polyData[6] = 0.025763125763035;
									polyData[7] = 0.0105052128531622;
									polyData[8] = -0.00590757238316944;
									polyData[9] = -0.00727777777685392;
									break;
								}
							default:
								{
									polyData[0] = 1018.76109696956;
									polyData[1] = 93.8532985827913;
									polyData[2] = -28.393834289622;
									polyData[3] = -3.27522820531115;
									polyData[4] = -0.0247611855013778;
									polyData[5] = 0.602550464814988;
									polyData[6] = 0.0351150660934226;
									polyData[7] = 0.010109958512069;
									polyData[8] = -0.00435412026439781;
									polyData[9] = -0.00474074074057242;
									break;
								}
						}
					}
					else
					{
						// At 15.0 degrees and above the third set of the same size cases is used.
						switch (unitConfig.GetKey("size"))
						{
							case "020":
								{
									polyData[0] = 1417.05852826477;
									polyData[1] = 63.1808074357861;
									polyData[2] = -41.002096961383;
									polyData[3] = -1.88557267595206;
									polyData[4] = 0.256655331058016;
									polyData[5] = 0.794909083929872;
									polyData[6] = 0.0165989316302098;
									polyData[7] = 0.000779826448112329;
									polyData[8] = -0.00312855119486839;
									polyData[9] = -0.00618517990029651;
									break;
								}
							case "030":
								{
									polyData[0] = 973.018865046861;
									polyData[1] = 61.7792982789531;
									polyData[2] = -10.9540423812156;
									polyData[3] = -1.96660659801178;
									polyData[4] = 0.377938760301552;
									polyData[5] = 0.125525671267623;
									polyData[6] = 0.0196527618025237;
									polyData[7] = -0.00310752730780021;
									polyData[8] = -0.00193219674712901;
									polyData[9] = -0.00177777777841605;
									break;
								}
							case "040":
								{
									polyData[0] = 1127.68884736039;
									polyData[1] = 57.4926999759093;
									polyData[2] = -18.3978553060185;
									polyData[3] = -1.89413203266772;
									polyData[4] = 0.474083769221145;
									polyData[5] = 0.252304036830882;
									polyData[6] = 0.019161043376025;
									polyData[7] = -0.00373268651282454;
									polyData[8] = -0.0025465412503041;
									polyData[9] = -0.00251851851843918;
									break;
								}
							case "045":
								{
									if (unitConfig.IsValue("power_supply", "M"))
									{
										polyData[0] = 418.332779954046;
										polyData[1] = 80.642476079596;
										polyData[2] = 13.0287379338816;
										polyData[3] = -2.19190191564498;
										polyData[4] = -0.110098520308532;
										polyData[5] = -0.232292233857258;
										polyData[6] = 0.0192677583213403;
										polyData[7] = 0.00213710091385906;
										polyData[8] = -0.0001778339800994;
										polyData[9] = 0.00031483627694629;
										break;
									}
									else
									{
										polyData[0] = 1115.76344375629;
										polyData[1] = 50.8315846867192;
										polyData[2] = -21.304393535233;
										polyData[3] = -1.52179715216425;
										polyData[4] = 0.512590360809503;
										polyData[5] = 0.371141860074863;
										polyData[6] = 0.0145438740515245;
										polyData[7] = -0.00353045996708774;
										polyData[8] = -0.00407064926862133;
										polyData[9] = -0.00327781550764111;
										break;
									}
								}
							case "050":
								{
									polyData[0] = 1265.03463047196;
									polyData[1] = 77.6125534596217;
									polyData[2] = -41.1161503068759;
									polyData[3] = -2.11627145186013;
									polyData[4] = -0.0880538791311191;
									polyData[5] = 0.935264305212745;
									polyData[6] = 0.0185920047031046;
									polyData[7] = 0.00197750845775588;
									polyData[8] = -0.000279737408575014;
									polyData[9] = -0.00794444444388938;
									break;
								}
							default:
								{
									polyData[0] = 1253.27382361277;
									polyData[1] = 54.1988102517525;
									polyData[2] = -31.1956077002996;
									polyData[3] = -1.64266065666845;
									polyData[4] = 0.478091068830231;
									polyData[5] = 0.584848128484611;
									polyData[6] = 0.0160049715001481;
									polyData[7] = -0.00333936000989225;
									polyData[8] = -0.00386047423085429;
									polyData[9] = -0.00474074074027143;
									break;
								}
						}
					}
					break;
				case zentaVio.Generic.ePolyType.HeatingAbsorbed:
					// Heating absorbed splits at 7 degrees inclusive and lists 085 and 100 as
					// sizes of their own, unlike heating capacity.
					if (DS.Results.Heating.AirExchanger.Temperature <= 7)
					{
						switch (unitConfig.GetKey("size"))
						{
							case "020":
								{
									polyData[0] = -534.397468424501;
									polyData[1] = 1.43215344191809;
									polyData[2] = 71.0022611719042;
									polyData[3] = 0.469209890224878;
									polyData[4] = 0.0633050372425915;
									polyData[5] = -1.23818540872814;
									polyData[6] = 0.0102280104962571;
									polyData[7] = -0.00420103343219536;
									polyData[8] = -0.000691799365047389;
									polyData[9] = 0.00882716049418413;
									break;
								}
							case "030":
								{
									polyData[0] = -607.254033733539;
									polyData[1] = -3.81565296214847;
									polyData[2] = 77.569518341487;
									polyData[3] = 0.324317819476628;
									polyData[4] = 0.22547715609578;
									polyData[5] = -1.40832955159796;
									polyData[6] = 0.0091819651020188;
									polyData[7] = -0.00200751714512798;
									polyData[8] = -0.00194483961197401;
									polyData[9] = 0.0101728395060845;
									break;
								}
							case "040":
								{
									polyData[0] = -477.145958809492;
									polyData[1] = -9.27315975356287;
									polyData[2] = 65.1529113061827;
									polyData[3] = 0.407146183145962;
									polyData[4] = 0.384048903968164;
									polyData[5] = -1.08720093224687;
									polyData[6] = 0.0135892311625168;
									polyData[7] = -0.00245907837023984;
									polyData[8] = -0.00319397840094008;
									polyData[9] = 0.00765431111834352;
									break;
								}
							case "045":
								{
									if (unitConfig.IsValue("power_supply", "M"))
									{
										polyData[0] = -290.158647060158;
										polyData[1] = 3.73192062843919;
										polyData[2] = 52.8649166598794;
										polyData[3] = 0.281197914031803;
										polyData[4] = -0.0929365944661448;
										polyData[5] = -0.805536655507091;
										polyData[6] = 0.00932711473250472;
										polyData[7] = -0.000893208662854291;
										polyData[8] = 0.00136845486593022;
										polyData[9] = 0.00550617283975483;
										break;
									}
									else
									{
										polyData[0] = 1109.41788938115;
										polyData[1] = 7.44021532037907;
										polyData[2] = -42.5533665042242;
										polyData[3] = 0.504199900420101;
										polyData[4] = -0.174770251908306;
										polyData[5] = 1.28904565166728;
										polyData[6] = 0.0103337452125471;
										polyData[7] = -0.0053312490467789;
										polyData[8] = 0.0015205818908482;
										polyData[9] = -0.00919753086397593;
										break;
									}
								}
							case "050":
								{
									polyData[0] = -323.767671333215;
									polyData[1] = 4.96628973976287;
									polyData[2] = 57.6268617828326;
									polyData[3] = 0.521647594296386;
									polyData[4] = -0.0799263673431793;
									polyData[5] = -0.988256629523721;
									polyData[6] = 0.0131625772588087;
									polyData[7] = -0.00359989345190293;
									polyData[8] = 0.000848515962655849;
									polyData[9] = 0.00753085747846903;
									break;
								}
							case "085":
								{
									polyData[0] = -634.277002900427;
									polyData[1] = 12.1315083024639;
									polyData[2] = 82.457658513627;
									polyData[3] = 0.105375421877312;
									polyData[4] = -0.459794727999523;
									polyData[5] = -1.5782111793725;
									polyData[6] = 0.00644790950619175;
									polyData[7] = 0.00206210679478499;
									polyData[8] = 0.00563535404450227;
									polyData[9] = 0.0118765432082032;
									break;
								}
							case "100":
								{
									polyData[0] = -465.013702591489;
									polyData[1] = -6.47519573341253;
									polyData[2] = 63.5746888565338;
									polyData[3] = 0.18211217403661;
									polyData[4] = 0.264417428658033;
									polyData[5] = -1.04801373143025;
									polyData[6] = 0.0115692582215289;
									polyData[7] = 0.00330174902621578;
									polyData[8] = -0.00106282410122896;
									polyData[9] = 0.00748148148130438;
									break;
								}
							default:
								{
									polyData[0] = -549.481888838182;
									polyData[1] = 1.10507698008002;
									polyData[2] = 67.5431825731223;
									polyData[3] = 0.304621591797275;
									polyData[4] = -0.00549627055417936;
									polyData[5] = -1.09935796630299;
									polyData[6] = 0.0113522572648694;
									polyData[7] = 0.000467123285661419;
									polyData[8] = 0.00116378321701628;
									polyData[9] = 0.00762962962958268;
									break;
								}
						}
					}
					else
					{
						switch (unitConfig.GetKey("size"))
						{
							case "020":
								{
									polyData[0] = -115.169567322332;
									polyData[1] = 31.3363545858098;
									polyData[2] = 35.0971090632984;
									polyData[3] = -0.694724845988064;
									polyData[4] = -0.0763304335412453;
									polyData[5] = -0.464770478475697;
									polyData[6] = 0.00383342279481666;
									polyData[7] = 0.00260565269828711;
									polyData[8] = -0.000849010385599527;
									polyData[9] = 0.00346296296516133;
									break;
								}
							case "030":
								{
									polyData[0] = -340.913232038263;
									polyData[1] = 33.0792272051359;
									polyData[2] = 49.0240047051076;
									polyData[3] = -0.762719428147125;
									polyData[4] = -0.0720858800824579;
									polyData[5] = -0.765450225465979;
									polyData[6] = 0.00458394039309614;
									polyData[7] = 0.00266248535319237;
									polyData[8] = -0.000929845188575717;
									polyData[9] = 0.00559259259326057;
									break;
								}
							case "040":
								{
									polyData[0] = -562.38356932434;
									polyData[1] = 32.5726603542371;
									polyData[2] = 60.9754796898872;
									polyData[3] = -0.303689158141484;
									polyData[4] = -0.462967525294348;
									polyData[5] = -0.899918520568033;
									polyData[6] = -0.00307709593543226;
									polyData[7] = 0.00557504715978728;
									polyData[8] = 0.00146316208704736;
									polyData[9] = 0.00598758614777868;
									break;
								}
							case "045":
								{
									if (unitConfig.IsValue("power_supply", "M"))
									{
										polyData[0] = -231.488938574964;
										polyData[1] = 35.8969624616811;
										polyData[2] = 39.6127765711846;
										polyData[3] = -0.752602855505412;
										polyData[4] = -0.197675053071865;
										polyData[5] = -0.518199894635258;
										polyData[6] = 0.00429351044408924;
										polyData[7] = 0.00290347758917937;
										polyData[8] = 0.000220461228898381;
										polyData[9] = 0.00359261478200334;
										break;
									}
									else
									{
										polyData[0] = 317.867330447474;
										polyData[1] = 34.945944248182;
										polyData[2] = 3.67264118346145;
										polyData[3] = -0.634907443458329;
										polyData[4] = -0.252999866593624;
										polyData[5] = 0.262866941185927;
										polyData[6] = 0.00107289829514213;
										polyData[7] = 0.00616853938946153;
										polyData[8] = -0.00129727611223335;
										polyData[9] = -0.00155555555672272;
										break;
									}
								}
							case "050":
								{
									polyData[0] = 83.8087083205418;
									polyData[1] = 24.6807582419505;
									polyData[2] = 24.8951803959304;
									polyData[3] = -0.500735898655655;
									polyData[4] = 0.0146934391020648;
									polyData[5] = -0.280369391043731;
									polyData[6] = 0.000603225723929724;
									polyData[7] = 0.00430808129464816;
									polyData[8] = -0.00290221438189672;
									polyData[9] = 0.00266666666978066;
									break;
								}
							case "085":
								{
									polyData[0] = -71.3784667647029;
									polyData[1] = 37.9182739085179;
									polyData[2] = 33.0247128494575;
									polyData[3] = -0.916153391193708;
									polyData[4] = -0.175165889852461;
									polyData[5] = -0.453002645953336;
									polyData[6] = 0.00472707870056918;
									polyData[7] = 0.00812346573545597;
									polyData[8] = -0.00330687830639394;
									polyData[9] = 0.00400000000306313;
									break;
								}
							case "100":
								{
									polyData[0] = -54.6603137400462;
									polyData[1] = 58.0674201427487;
									polyData[2] = 18.099663152931;
									polyData[3] = -1.10950024324907;
									polyData[4] = -0.790411850557366;
									polyData[5] = 0.0854828049126323;
									polyData[6] = 0.00486734146142874;
									polyData[7] = 0.0119348575501996;
									polyData[8] = 0.000727513226326728;
									polyData[9] = -0.000796296300829904;
									break;
								}
							default:
								{
									polyData[0] = -6.7424109466949;
									polyData[1] = 52.5149979985722;
									polyData[2] = 18.6316199145638;
									polyData[3] = -1.06189217723466;
									polyData[4] = -0.619223691813471;
									polyData[5] = 0.0172704776590501;
									polyData[6] = 0.00493923012039184;
									polyData[7] = 0.0108983786088646;
									polyData[8] = -0.000420830883789748;
									polyData[9] = -5.55555521173854E-05;
									break;
								}
						}
					}
					break;
			}

			//translate W to kW
			for (int i = 0; i <= 9; i++)
			{
				// The only scaling step: a stored 928.288 becomes 0.928288.
				polyData[i] = polyData[i] / 1000.0;
			}

			return polyData;
		}

		/// <summary>
		/// Both modes start from one pump list read for size, model, version, plumbing and
		/// unitVolt, so the voltage must be chosen before this runs.
		/// </summary>
		private void loadPlumbingData()
		{
			DS.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
            // Heating receives a DeepCopy of the cooling list, not the same list reference.
            DS.Results.Heating.Pumps = DS.Results.Cooling.Pumps.DeepCopy();
        }

		/// <summary>
		/// Builds the operating envelopes for one mode as point polygons with a type; cooling
		/// envelopes are also split at the application valve's slicers.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
		{
			var ret = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
			Aldenex.ChillerSelector.Calculator.Envelope env;
			// The valve is looked up for both modes but is only used in the cooling branch.
			var tVale = tValves.Find(unitConfig.GetKey("application"));

			// Heating has two polygons, standard and high temperature; they share the points (10,
			// 60) and (30, 55) and the line at x 30.
			if (operationMode == zentaVio.Generic.eCalcWhere.Heating)
			{
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-20, 25);
                env.Add(-20, 50);
                env.Add(-10, 60);
                env.Add(10, 60);
                env.Add(30, 55);
                env.Add(30, 30);
                env.Add(0, 25);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                ret.Add(env, operationMode);
                
                // Neither heating envelope is split by the valve or hidden by size.
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(10, 60);
                env.Add(25, 60);
                env.Add(42, 56);
                env.Add(42, 30);
                env.Add(30, 30);
                env.Add(30, 55);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.HighTemperature;
                ret.Add(env, operationMode);
            }
            else
            {
                // The cooling standard polygon spans x from -8 to 18, the same -8 used as the
                // minimum for application "Y" in UpdateOptions.
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-8, 20);
                env.Add(-8, 40);
                env.Add(-4, 46);
                env.Add(10, 46);
                env.Add(18, 40);
                env.Add(18, 20);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                ret.Add(env, operationMode);

                // The low-temperature rectangle covers the same x range, from y -10 up to 20 where
                // the standard polygon begins.
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-8, -10);
                env.Add(-8, 20);
                env.Add(18, 20);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                // Sizes up to 085 hide this envelope, matching the size limit that clears DCPXon
                // in CalculateUnit.
                env.Hide = unitConfig.IsSizeEqualToOrLessThan("085");
                ret.Add(env, operationMode);

                foreach (Aldenex.ChillerSelector.Calculator.Envelope item in ret)
                {
                    // Every cooling envelope, hidden or not, is split at the chosen valve's
                    // slicers using its envelope index.
                    item.SplitFromXvalue(tVale.Slicers, tVale.EnvelopeIndex);
                }
            }
			

			return ret;
		}

		#endregion

		#region "   Variables   "
		// Matrix
		private zentaVio.Generic.ISDIAGRAMS[] DVC = new zentaVio.Generic.ISDIAGRAMS[3];
		/// <summary>
		/// Search version from the config, set in CalculateUnit and reused by FakeMyValues for its
		/// curve reads.
		/// </summary>
		private string unitVersion;
		/// <summary>
		/// unitVolt and nominalVolt are always set together to 400 or 230 in CalculateUnit.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		/// <summary>
		/// Always "ANK" after Init, whatever unit code was passed.
		/// </summary>
		private string unitCode;
		/// <summary>
		/// Stored in Init; no other member of this class reads it.
		/// </summary>
		private zentaVio.Generic.eSelectionType selType;
		/// <summary>
		/// Shared by every method; CalculateUnit, UpdateOptions and GetAvailableUnits each reset
		/// its commercial code or keys, so none may rely on the state another call left.
		/// </summary>
		private zentaVio.ConfigEngine unitConfig;
        /// <summary>
        /// Data set being filled: CalculateUnit sets it to its argument, while GetAvailableUnits
        /// overwrites it with each clone.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.sAWchiller DS;
        /// <summary>
        /// Reset at the start of every FakeMyValues call and set only when a table value is
        /// returned.
        /// </summary>
        bool isFakedValues = false;
		/// <summary>
		/// Filled once in Init with three valves keyed by application value.
		/// </summary>
		Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

		#endregion
	}

}
