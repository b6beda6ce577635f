/*
 * Selects and rates ANL air-to-water chiller units. Init binds a ConfigEngine to the unit code and
 * registers three thermostatic valve applications. CalculateUnit parses a commercial code, loads
 * stored unit data, picks voltage, drawing and pumps, runs the AirToWater calculator over the
 * operating envelopes, and builds the technical document and ESEER. UpdateOptions limits a water
 * outlet control to the range the chosen application allows, and GetAvailableUnits walks every
 * size and plumbing code to list matching units. The methods share the DS, unitConfig and DVC
 * fields, so each step depends on what earlier calls left there.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;
using System;
using System.Collections.Generic;

namespace Selection.air_to_water {
  internal class ANL_1_CO : _Base {

    /// <summary>
    /// Curve slots filled by wLetturaCurva. Slot 1 is read for ESEER, slot 2 feeds CalcKcoeff in
    /// calcWorkingModes, and slot 3 is reread by FakeMyValues on each call.
    /// </summary>
    private ISDIAGRAMS[] DVC = new ISDIAGRAMS[13];
    private string unitVersion;
    private int unitVolt;
    private int nominalVolt;
    private string unitCode;
    private Generic.eSelectionType selType;
    private ConfigEngine unitConfig;
    private sAWchiller DS;
    /// <summary>
    /// Maps application codes to valves whose slicers cut the envelopes and bound the water outlet
    /// control. It is filled only in Init, so Init must run before any lookup by application code.
    /// </summary>
    private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

    public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code) {
      // Store inputs
      unitCode = "ANL";
      selType = sel_type;
      // Load class for code parsing and decoding
      unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
      unitConfig.CommercialCode = commercial_code;

      // Clear data structure
      Generic.StructureInit(ref DVC);

      // Set operating boundaries
      COOLING_AIR_MIN = -10;
      COOLING_AIR_MAX = 46;

      // Configure application (thermostatic valve code with related operating boundaries)
      tValves.Add(new ThermostaticValve("°", 4, 1));
      // Y and Z are the codes UpdateOptions reacts to. Z passes its two slicer values as an array,
      // and loadEnvelopes splits envelopes at the slicers of whichever code is configured.
      tValves.Add(new ThermostaticValve("Y", 0, 0));
      tValves.Add(new ThermostaticValve("Z", new double[] { 0, 4 }, 1));
    }

    /// <summary>
    /// Returns false early when the commercial code fails to parse, or when stored data cannot load
    /// (adding a DataLoading message); otherwise true unless the calculator left errors. The
    /// voltage must be set before loadPlumbingData, because the pump list depends on it. DVC[2] and
    /// the pumps must be in place before calcWorkingModes picks a K coefficient, and
    /// calcWorkingModes must run before the technical document and the note, because it sets
    /// DCPXon.
    /// </summary>
    public override bool CalculateUnit(sAWchiller unitDS) {
      // Reset DS
      DS = unitDS;

      // Set code
      unitConfig.CommercialCode = DS.CommercialCode;
      DS.UnitSize = unitConfig.GetKey("size");
      // A parsing message marks the code as invalid; DS.UnitSize has already been written, but
      // nothing else has been touched yet.
      if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode) { return false; }

      // Read data searching version from XML file
      unitVersion = unitConfig.ReadDbSearchVersion();

      // Clear calculation results
      DS.ClearData();

      // Power supply code M runs the unit at 230 V while nominal ratings stay at 400 V; any other
      // code uses 400 V for both.
      switch (unitConfig.GetKey("power_supply")) {
        // Set limits
        case "M":
          unitVolt = 230;
          nominalVolt = 400; break;

        default:
          unitVolt = 400;
          nominalVolt = 400; break;
      }

      // ERP information
      Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[2], nvcolStrX: "2", nvcolStrY: string.Empty);

      // Read old selection data
      if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null)) {
        // Without stored data nothing else can be computed, so the method stops before reference
        // values, drawing or pumps are set.
        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
        return false;
      }

      // Load reference values
      DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;
      // The inlet reference is the outlet plus the design thermal step; with an outlet of 7 and a
      // step of 5 it would be 12.
      DS.GeneralData.CoolingData.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
      DS.GeneralData.CoolingData.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

      // Set unit drawing
      switch (true) {
        // The guarded switch takes the first case that matches. Sizes up to 040 use the first
        // drawing, sizes above 040 and below 102 (for example 080) use the second, and 102 and
        // above use the third.
        case bool _ when unitConfig.IsSizeEqualToOrLessThan("040"):
          DS.GeneralData.Dimensions.DrawingName = "ANL1_1.jpg"; break;

        case bool _ when unitConfig.IsSizeLessThan("102"):
          DS.GeneralData.Dimensions.DrawingName = "ANL1_2.jpg"; break;

        default:
          DS.GeneralData.Dimensions.DrawingName = "ANL1_3.jpg"; break;
      }

      // Load plumbing data by changing DS.Results values
      loadPlumbingData();

      // Calculate all the different operating modes on envelope border points
      calcWorkingModes();

      // Load technical document
      TechnicalDocument = Generic.GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), DCPXon | unitConfig.IsValue("heat_recovery", "D"), DCPXon & !unitConfig.IsValue("heat_recovery", "D"), DS.GeneralData.CoolingData.Capacity, DS.GeneralData.CoolingData.referenceAirTemperatureDB,
                                                  DS.GeneralData.CoolingData.referenceWaterTemperatureIN, DS.GeneralData.CoolingData.referenceWaterTemperatureOUT, DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.FanGroup.Number,
                                                  DS.GeneralData.WaterExchanger.Connections, (unitConfig.IsValue("plumbing", "°") ? null : unitConfig.GetKeyDescription("plumbing")), DS.Results.Cooling.Pumps.Count, DS.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                  DS.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, DS.GeneralData.WaterExchanger.HydroKit.TankNumber, DS.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);

      // Calculate ESEER
      if (DS.CalculationRule == CalculationRules.EN_14511_2013) {
        // ESEER is set only under the EN 14511-2013 rule and is zeroed first, so a failed curve
        // read, or a plumbing code outside the listed ones, leaves it at 0.
        DS.GeneralData.CoolingData.ESEER = 0;
        if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[1], nvcolStrX: "1", nvcolStrY: string.Empty)) {
          // Row 2 of curve 1 holds one value per plumbing group: column 1 for °, column 2 for P
          // and A, and column 3 for N and Q.
          switch (unitConfig.GetKey("plumbing")) {
            case "°":
              DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 1]; break;

            case "P":
            case "A":
              DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 2]; break;

            case "N":
            case "Q":
              DS.GeneralData.CoolingData.ESEER = DVC[1].Curv.C[1, 2, 3]; break;
          }
        }
      }

      // DCPXon here is the flag calcWorkingModes took from the calculator.
      if (DCPXon) {
        DS.Notes.Add((new Paragraph(String.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX"))));
      }

      unitDS = DS;
      // Success depends on the calculator's messages, which calcWorkingModes put into DS.Messages.
      return !(DS.Messages.HasErrors());
    }

    /// <summary>
    /// Adjusts the first control in ctrls, so the list must not be empty. By default the bounds are
    /// the global outlet limits. Application Z takes both bounds from its valve slicers (registered
    /// as 0 and 4), and Y runs from -10 to its first slicer. A value outside the range is reset to
    /// halfBoundary, which is the standard outlet setpoint by default and the upper bound for Y and
    /// Z; under Z a value of 6 becomes 4.
    /// </summary>
    public override void UpdateOptions(string commercial_code, List<control_item> ctrls) {
      double lowBoundary = COOLING_WATER_OUT_MIN;
      double upBoundary = COOLING_WATER_OUT_MAX;
      double halfBoundary = COOLING_WATER_OUT;
      control_item ctrl = ctrls[0];

      // Setting the code re-parses it, so the IsValue and GetKey calls below reflect this code and
      // not the one from the last calculation.
      unitConfig.CommercialCode = commercial_code;

      if (unitConfig.IsValue("application", "Z")) {
        lowBoundary = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
        upBoundary = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
        halfBoundary = upBoundary;
      }

      if (unitConfig.IsValue("application", "Y")) {
        lowBoundary = -10;
        upBoundary = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
        halfBoundary = upBoundary;
      }

      // Check current value
      if (ctrl.value < lowBoundary | ctrl.value > upBoundary) { ctrl.value = halfBoundary; }

      ctrl.minimum_value = new double?(lowBoundary);
      ctrl.maximum_value = new double?(upBoundary);
    }

    /// <summary>
    /// Returns an empty list unless air_chiller is requested and none of air_heatpump,
    /// air_freecooling or air_multifunction is. It also returns an empty list when total recovery
    /// or high efficiency is requested. Otherwise it tries every size with each allowed plumbing
    /// code, clones referenceDS for each accepted combination and loads its stored data. It leaves
    /// unitConfig and DS on the last combination tried, which is why CalculateUnit sets the
    /// commercial code again before using them.
    /// </summary>
    public override List<sAWchiller> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS) {
      List<sAWchiller> availableUnits = new List<sAWchiller>();
      int maxSoundPower = 0;
      if (!searchedKeys.Contains("air_chiller") | searchedKeys.Contains("air_heatpump") | searchedKeys.Contains("air_freecooling") | searchedKeys.Contains("air_multifunction")) { return availableUnits; }

      List<string> plumbingCodeList = new List<string>();
      bool disableExpansionVessel = searchedKeys.Contains("water-pump");
      bool disableHydroKit = searchedKeys.Contains("water-tank");
      bool enablePartialRecovery = searchedKeys.Contains("partial-recovery");
      bool totalRecoveryRequested = searchedKeys.Contains("total-recovery");

      // Check tank configuration
      if (totalRecoveryRequested) { return availableUnits; }

      // water-pump alone allows P and N, water-pump with water-tank allows A and Q, and without
      // water-pump only ° is used; water-tank alone changes nothing.
      if (disableExpansionVessel) {
        if (disableHydroKit) { plumbingCodeList.Add("A"); plumbingCodeList.Add("Q"); } else { plumbingCodeList.Add("P"); plumbingCodeList.Add("N"); }
      } else {
        plumbingCodeList.Add("°");
      }

      // High efficiency request
      if (searchedKeys.Contains("version-highefficiency")) { return availableUnits; }

      // A key such as sound-check:85 sets a limit of 85. int.Parse throws if the text after the
      // prefix is not an integer, and a limit of zero leaves the sound filter off.
      if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1) { maxSoundPower = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", "")); }

      foreach (string size in unitConfig.ReadSizeList()) {
        unitConfig.ForceKey("size", size);

        // When partial recovery is requested, sizes that reject heat_recovery D are skipped;
        // otherwise the current heat_recovery value is kept.
        if (!enablePartialRecovery || unitConfig.SetKey("heat_recovery", "D")) {
          foreach (string plumbing in plumbingCodeList) {
            // Plumbing codes that the current size does not accept are skipped.
            if (unitConfig.SetKey("plumbing", plumbing)) {
              // Each candidate gets its own copy of the reference data, so later candidates do not
              // overwrite the ones already in the list.
              DS = Clone<sAWchiller>(referenceDS);
              DS.UnitCode = unitConfig.UnitCode;
              DS.UnitSize = size;
              DS.CommercialCode = unitConfig.CommercialCode;

              if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery"), null)) {
                // Keeps units whose stored capacity lies between 70% and 130% of the requested
                // capacity; a request of 100 allows 70 to 130. A request of 0 skips this check.
                if (referenceDS.Results.Cooling.Capacity_Asked != 0 && (DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked * 0.7 | DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked * 1.3)) { continue; }
                // Units louder than maxSoundPower are dropped only when a limit was given.
                if (maxSoundPower > 0 & DS.GeneralData.SoundData.Power > maxSoundPower) { continue; }
                availableUnits.Add(DS);
              }
            }
          }
        }
      }
      return availableUnits;
    }

    /// <summary>
    /// Builds the cooling inputs, and the partial recovery inputs when requested, from stored data,
    /// polynomial coefficients and envelopes. It then runs AirToWater on DS and takes back the DCP
    /// flag and messages. It relies on DVC[2], the pump list and unitVersion having been set by
    /// CalculateUnit.
    /// </summary>
    private void calcWorkingModes() {
      AirToWater UnitMaster;
      AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
      AirToWater.UnitInfo partialRecovery = new AirToWater.UnitInfo();
      string plumbingCode = unitConfig.GetKey("plumbing");

      // The setpoint is InterpolazioneLineare over the points (4, 30) and (5, 20), evaluated at
      // the current outlet temperature.
      cooling.DCPsetpoint = InterpolazioneLineare(new double[] { 4, 5 }, new double[] { 30, 20 }, DS.Results.Cooling.WaterExchanger.OutletTemperature);
      cooling.WaterOut_temperature = COOLING_WATER_OUT;
      cooling.DT = COOLING_WATER_DT;
      cooling.DT_min = COOLING_WATER_DT_MIN;
      cooling.DT_max = COOLING_WATER_DT_MAX;
      // With pumps fitted, the K coefficient comes from curve 2: column 2 for N and Q plumbing,
      // column 1 otherwise. Without pumps, the exchanger's stored K is used.
      if (DS.Results.Cooling.Pumps.Count > 0) {
        // with external pump
        if (plumbingCode == "N" | plumbingCode == "Q") {
          cooling.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 2], DVC[2].Curv.C[1, 2, 2]);
        } else {
          cooling.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 1], DVC[2].Curv.C[1, 2, 1]);
        }

      } else {
        cooling.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
      }
      cooling.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
      cooling.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;
      cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
      cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
      // FakeMyValues may replace the stored capacity with a value taken from curve 3.
      cooling.Capacity = FakeMyValues(DS.Results.Cooling, DS.GeneralData.CoolingData.Capacity);
      cooling.Power = DS.GeneralData.CoolingData.Power;
      cooling.Current = DS.GeneralData.CoolingData.Current;
      cooling.Voltage = nominalVolt;
      cooling.Air_temperature = COOLING_AIR;
      cooling.envelopes = loadEnvelopes();

      // Partial recovery info
      if (DS.Results.Recovery.ToDo) {
        partialRecovery.Capacity = DS.GeneralData.RecoveryData.Capacity;
        partialRecovery.Voltage = nominalVolt;
        partialRecovery.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
        partialRecovery.WaterOut_temperature = RECOVERY_WATER_OUT;
        partialRecovery.DT = RECOVERY_WATER_DT;
        partialRecovery.DT_min = RECOVERY_WATER_DT_MIN;
        partialRecovery.DT_max = RECOVERY_WATER_DT_MAX;
        partialRecovery.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
        partialRecovery.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
        partialRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
      }

      UnitMaster = new AirToWater(cooling, null, null, partialRecovery, unitVolt, DS.CalculationRule);
      UnitMaster.Run(DS);
      // These are read only after Run, and DS.Messages is replaced by the calculator's list rather
      // than appended to.
      DCPXon = UnitMaster.isDCPactive;
      DS.Messages = UnitMaster.Messages;
    }

    /// <summary>
    /// Returns the negated curve-3 value, truncated to int, when all of these hold: the results sit
    /// at the design thermal step, the air temperature is exactly 35, the outlet equals the curve's
    /// first X value, and the curve value differs from 999999. Otherwise it returns realData. A
    /// curve value of -52.7 yields 52.
    /// </summary>
    private int FakeMyValues(AirToWaterResults.Data exchanger, int realData) {
      // read current water temperature step on 35°C with current outlet temperature
      // and write back read max capacity
      Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[3], nvcolStrX: "3", nvcolStrY: string.Empty);
      if (exchanger.WaterExchanger.ThermalStep == COOLING_WATER_DT & exchanger.AirExchanger.Temperature == 35 & DVC[3].Curv.C[1, 1, 1] == exchanger.WaterExchanger.OutletTemperature & DVC[3].Curv.C[1, 2, 1] != 999999) {
        return (int)(DVC[3].Curv.C[1, 2, 1] * -1);
      } else {
        return realData;
      }
    }

    /// <summary>
    /// Returns ten coefficients for the requested polynomial, and any type not handled below gives
    /// ten zeros. The coefficients depend on the current air temperature and, for partial recovery,
    /// also on the recovery outlet temperature in DS.
    /// </summary>
    private double[] loadPolyData(Generic.ePolyType unitType) {
      double[] poli = new double[10];
      switch (unitType) {
        case Generic.ePolyType.CoolingCapacity:
          poli[0] = 1252.43548077932;
          poli[1] = 31.0699951621247;
          poli[2] = -8.85667322904338;
          poli[3] = -0.19824872375303;
          poli[4] = -0.35205879177376;
          poli[5] = -0.0974576636170789;
          poli[6] = 0.0016265023336687;
          poli[7] = 0.00263503188507623;
          poli[8] = 0.00156749052751294;
          poli[9] = 0.000910232992727909;
          break;

        case Generic.ePolyType.CoolingAbsorbed:
          // Air strictly above 7 uses the first set; 7 and below uses the second.
          if (DS.Results.Cooling.AirExchanger.Temperature > 7)
          {
            poli[0] = 409.514393549862;
            poli[1] = 10.8748251068973;
            poli[2] = -0.106343357483464;
            poli[3] = -0.890171436240162;
            poli[4] = 0.300128208547016;
            poli[5] = 0.749174913974007;
            poli[6] = 0.021732204955676;
            poli[7] = 0.000395575862471514;
            poli[8] = -0.00543858830299491;
            poli[9] = -0.00923539667987321;
          }
          else
          {
            poli[0] = 441.907359129358;
            poli[1] = 3.79470367525345;
            poli[2] = 0.713020741738075;
            poli[3] = -0.285434920731287;
            poli[4] = -0.169088197934298;
            poli[5] = 0.772391391416205;
            poli[6] = 0.00448083257671642;
            poli[7] = 0.0104639181628406;
            poli[8] = 0.00311542005873586;
            poli[9] = -0.0101518880468821;
          }
          break;

        // Air at or below 25 has its own set. Above that, the same two sets are reused in the
        // bands 25 to 30, 30 to 40 and above 40, switching at a recovery outlet of 50, 55 and 60.
        // Air at 32 with an outlet of 52 falls in the middle band and, being below 55, takes the
        // first set.
        case Generic.ePolyType.PartialRecoveryCapacity:
          if (DS.Results.Cooling.AirExchanger.Temperature <= 25)
          {
            poli[0] = 1.00728786614532;
            poli[1] = 1.18211051362441;
            poli[2] = 1.10885273495018;
            poli[3] = -1.09110256404907;
            poli[4] = 3.00067607917845;
            poli[5] = 2.18879980362129;
            poli[6] = 0.0034179487175861;
            poli[7] = 0.0292811721611867;
            poli[8] = -0.142568251494932;
            poli[9] = 0.0139188557397273;
          }
          else if (DS.Results.Cooling.AirExchanger.Temperature > 25 & DS.Results.Cooling.AirExchanger.Temperature <= 30)
          {
            if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 50)
            {
              poli[0] = -21215.3696728709;
              poli[1] = -82.6397286258045;
              poli[2] = 2041.67238254446;
              poli[3] = -0.601446988836921;
              poli[4] = 1.82658983736496;
              poli[5] = -55.1830142363669;
              poli[6] = 0.0101676527281531;
              poli[7] = -0.0188017115745979;
              poli[8] = -0.00301884992632408;
              poli[9] = 0.498186062134991;
            }
            else
            {
              poli[0] = 6588.37042263536;
              poli[1] = -224.412946828187;
              poli[2] = -127.400931268006;
              poli[3] = 1.80229083905925;
              poli[4] = 5.71062671594763;
              poli[5] = -0.263318549121893;
              poli[6] = -0.00767575145611005;
              poli[7] = -0.00988266704800146;
              poli[8] = -0.0745511111415674;
              poli[9] = 0.0488982718992829;
            }
          }
          else if (DS.Results.Cooling.AirExchanger.Temperature > 30 & DS.Results.Cooling.AirExchanger.Temperature <= 40)
          {
            if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 55)
            {
              poli[0] = -21215.3696728709;
              poli[1] = -82.6397286258045;
              poli[2] = 2041.67238254446;
              poli[3] = -0.601446988836921;
              poli[4] = 1.82658983736496;
              poli[5] = -55.1830142363669;
              poli[6] = 0.0101676527281531;
              poli[7] = -0.0188017115745979;
              poli[8] = -0.00301884992632408;
              poli[9] = 0.498186062134991;
            }
            else
            {
              poli[0] = 6588.37042263536;
              poli[1] = -224.412946828187;
              poli[2] = -127.400931268006;
              poli[3] = 1.80229083905925;
              poli[4] = 5.71062671594763;
              poli[5] = -0.263318549121893;
              poli[6] = -0.00767575145611005;
              poli[7] = -0.00988266704800146;
              poli[8] = -0.0745511111415674;
              poli[9] = 0.0488982718992829;
            }
          }
          else
          {
            if (DS.Results.Recovery.WaterExchanger.OutletTemperature < 60)
            {
              poli[0] = -21215.3696728709;
              poli[1] = -82.6397286258045;
              poli[2] = 2041.67238254446;
              poli[3] = -0.601446988836921;
              poli[4] = 1.82658983736496;
              poli[5] = -55.1830142363669;
              poli[6] = 0.0101676527281531;
              poli[7] = -0.0188017115745979;
              poli[8] = -0.00301884992632408;
              poli[9] = 0.498186062134991;
            }
            else
            {
              poli[0] = 6588.37042263536;
              poli[1] = -224.412946828187;
              poli[2] = -127.400931268006;
              poli[3] = 1.80229083905925;
              poli[4] = 5.71062671594763;
              poli[5] = -0.263318549121893;
              poli[6] = -0.00767575145611005;
              poli[7] = -0.00988266704800146;
              poli[8] = -0.0745511111415674;
              poli[9] = 0.0488982718992829;
            }
          }
          break;
      }

      // Scaling happens after the switch, so every set is divided by 1000; 1252.43548077932
      // becomes 1.25243548077932.
      for (int ind = 0; ind <= poli.GetUpperBound(0); ind++) {
        poli[ind] /= 1000;
      }

      return poli;
    }

    /// <summary>
    /// Fetches pumps for the current size, model, version, plumbing and unitVolt, so the voltage
    /// must already be chosen; calcWorkingModes counts these pumps to choose its K coefficient.
    /// </summary>
    private void loadPlumbingData() {
      // Pumps
      DS.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
      // No weight for empty unit on N version
      if (unitConfig.IsValue("plumbing", "N") | unitConfig.IsValue("plumbing", "Q")) { DS.GeneralData.Weight_empty = 0; }
    }

    /// <summary>
    /// Builds two cooling polygons with X as liquid out: a standard zone and a low temperature zone
    /// below it. They share the edge from (-10, 30) through (4, 30) and (5, 20) to (18, 20). Both
    /// are split at the configured valve's slicers. With heat recovery D, the low zone is merged
    /// into the standard one and removed, leaving one envelope.
    /// </summary>
    private List<Envelope> loadEnvelopes() {
      List<Envelope> ret = new List<Envelope>();
      Envelope newCurve;
      ThermostaticValve thermostaticValve = tValves.Find(unitConfig.GetKey("application"));

      // OPERATING LIMITS (EN14511 ed. 2013)
      // ZONA 1 x = liquid out
      newCurve = new Envelope();
      newCurve.Add(-10, 30);
      newCurve.Add(0, 42);
      newCurve.Add(4, 46);
      newCurve.Add(9, 46);
      newCurve.Add(18, 40);
      newCurve.Add(18, 20);
      newCurve.Add(5, 20);
      newCurve.Add(4, 30);
      newCurve.Type = Envelope.EnvelopeType.Standard;
      ret.Add(newCurve, Generic.eCalcWhere.Cooling);

      // ZONA 2
      newCurve = new Envelope();
      newCurve.Add(-10, -10);
      newCurve.Add(-10, 30);
      newCurve.Add(4, 30);
      newCurve.Add(5, 20);
      newCurve.Add(18, 20);
      newCurve.Add(18, -10);
      newCurve.Type = Envelope.EnvelopeType.LowTemperature;
      ret.Add(newCurve, Generic.eCalcWhere.Cooling);

      // sagomo area limitata delle unità
      foreach (Envelope current in ret) {
        // TAKE IN ACCOUNT THERMOSTATIC VALVE SETTINGS
        current.SplitFromXvalue(thermostaticValve.Slicers, thermostaticValve.EnvelopeIndex);
      }

      // Hide envelopes
      if (unitConfig.IsValue("heat_recovery", "D")) {
        // The merge must happen before Remove, while ret[1] is still in the list.
        ret[0].MergeWith(ret[1]);
        ret.Remove(ret[1]);
      }
      return ret;
    }

  }
}
