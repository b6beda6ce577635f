/*
 * Rates ANL_2 units around an evaporating temperature. Init binds the ConfigEngine and the air
 * limits. CalculateUnit parses the commercial code, loads stored data at a fixed 400 V, picks a
 * drawing, runs AirToWater through calcWorkingModes and builds the technical document.
 * calcWorkingModes combines the stored ratings with two fixed polynomials and two envelopes, and
 * fan group J turns off the DCP accessory and hides the lower envelope.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;
using System.Collections.Generic;

namespace Selection.air_to_water {
  internal class ANL_2_EL : _Base {
    private string unitVersion;
    private int unitVolt;
    private int nominalVolt;
    private string unitCode;
    private Generic.eSelectionType selType;
    private ConfigEngine unitConfig;
    private sAWchiller DS;

    public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code) {
      // Store inputs
      unitCode = "ANL_2";
      selType = sel_type;
      // Load class for code parsing and decoding
      unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
      unitConfig.CommercialCode = commercial_code;

      // Set operating boundaries
      COOLING_AIR_MIN = -10;
      COOLING_AIR_MAX = 44;
    }

    /// <summary>
    /// Returns false if the code fails to parse or stored data cannot load; otherwise true unless
    /// the calculator's messages contain errors. calcWorkingModes must run before the technical
    /// document, because it sets DCPXon.
    /// </summary>
    public override bool CalculateUnit(sAWchiller unitDS) {
      DS = unitDS;

      // Set code
      unitConfig.CommercialCode = DS.CommercialCode;
      DS.UnitSize = unitConfig.GetKey("size");
      if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode) { return false; }

      // Read data searching version from XML file
      unitVersion = unitConfig.ReadDbSearchVersion();

      // Clear calculation results
      DS.ClearData();

      // Set limits
      unitVolt = 400;
      nominalVolt = 400;

      // Read old selection data
      if (!DS.LoadOldValues(unitCode, unitVersion, string.Empty, null)) {
        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
        return false;
      }

      // Load reference values evap. temp and air temp
      DS.GeneralData.CoolingData.referenceCondensingTemperature = COOLING_EVAPORATING;
      DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;

      // Set unit drawing
      if (unitConfig.IsSizeEqualToOrLessThan("340")) {
        DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_1.jpg";
      } else if (unitConfig.IsSizeEqualTo("400")) {
        DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_2.jpg";
      } else {
        DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_3.jpg";
      }

      // Calculate all the different operating modes on envelope border points
      calcWorkingModes();

      // Load technical document
      TechnicalDocument = Generic.GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), (DCPXon & !unitConfig.IsValue("fan_group", "J")), (DCPXon & !unitConfig.IsValue("fan_group", "J")), DS.GeneralData.CoolingData.Capacity,
                                                       DS.GeneralData.CoolingData.referenceCondensingTemperature, DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                       DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.FanGroup.Number, DS.GeneralData.WaterExchanger.Connections, mSystem_converter);

      // NO DCP ON "J" FAN GROUP
      if (unitConfig.IsValue("fan_group", "J")) { DCPXon = false; }

      // DCPXon was cleared for fan group J just above, so the DCPX note appears only for other fan
      // groups.
      if (DCPXon) {
        DS.Notes.Add((new Paragraph(string.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX"))));
      }

      unitDS = DS;
      return !(DS.Messages.HasErrors());
    }

    /// <summary>
    /// Sets the calculation rule to none before the calculator is built. It passes a fixed
    /// evaporating temperature, a DCP setpoint of 10, the stored ratings, both polynomials and the
    /// envelopes. After Run it reads the DCP flag and replaces DS.Messages with the calculator's
    /// messages.
    /// </summary>
    private void calcWorkingModes() {
      AirToWater UnitMaster;
      AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
      ISDIAGRAMS DVCPx;

      Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVCPx, nvcolStrX: "2", nvcolStrY: string.Empty);

      // No rule was followed
      DS.CalculationRule = CalculationRules.none;
      cooling.Evaporating_temperature = COOLING_EVAPORATING;
      cooling.coeff_capacity = loadPolyData(Generic.ePolyType.EvaporatingCapacity);
      cooling.coeff_power = loadPolyData(Generic.ePolyType.EvaporatingAbsorbed);
      cooling.Capacity = DS.GeneralData.CoolingData.Capacity;
      cooling.Power = DS.GeneralData.CoolingData.Power;
      cooling.Current = DS.GeneralData.CoolingData.Current;
      cooling.Voltage = nominalVolt;
      cooling.Air_temperature = COOLING_AIR;
      cooling.DCPsetpoint = 10;
      cooling.envelopes = loadEnvelopes();

      UnitMaster = new AirToWater(cooling, null, null, null, GlycolFreeSidePercentage, 0, unitVolt, DS.CalculationRule);
      UnitMaster.Run(DS);
      DCPXon = UnitMaster.isDCPactive;
      DS.Messages = UnitMaster.Messages;
    }

    /// <summary>
    /// Each of the ten coefficients is divided by 1000 before return; types other than the two
    /// evaporating ones return zeros.
    /// </summary>
    private double[] loadPolyData(Generic.ePolyType unitType) {
      double[] poli = new double[10];
      switch (unitType) {
        case Generic.ePolyType.EvaporatingCapacity:
          poli[0] = 1219.43233729232;
          poli[1] = 29.4793914485309;
          poli[2] = -1.18095266368338;
          poli[3] = 0.349415982634425;
          poli[4] = 0.00379855123825788;
          poli[5] = -0.377262012418073;
          poli[6] = -0.0157740921965156;
          poli[7] = 0.000126825596081893;
          poli[8] = -0.000083793412496621;
          poli[9] = 0.00304807660300394;
          break;

        case Generic.ePolyType.EvaporatingAbsorbed:
          poli[0] = 641.172582503385;
          poli[1] = 8.97239040502671;
          poli[2] = -1.99346388424979;
          poli[3] = 0.00209034261390823;
          poli[4] = 0.0016483602400824;
          poli[5] = 0.379685767268821;
          poli[6] = 0.000146961813498912;
          poli[7] = -0.000102820459626578;
          poli[8] = -0.0000265820819017226;
          poli[9] = -0.00189411588013523;
          break;
      }

      for (int ind = 0; ind <= poli.Length - 1; ind++)
        poli[ind] /= 1000;
      return poli;
    }

    /// <summary>
    /// The standard envelope is the hexagon A to F. The derived zone spans X from -6 to 15 and Y
    /// from -10 to 10, sharing the edge at Y = 10. For fan group J it is still returned but marked
    /// hidden.
    /// </summary>
    private List<Envelope> loadEnvelopes() {
      List<Envelope> ret = new List<Envelope>();
      Envelope newCurve = new Envelope();
      // OPERATING LIMITS (EN14511 ed. 2014)
      newCurve.Add(-6, 10);                 //A
      newCurve.Add(-6, 38);                 //B
      newCurve.Add(3, 42);                  //C
      newCurve.Add(4, 42);                  //D
      newCurve.Add(15, 38);                //E
      newCurve.Add(15, 10);                 //F
      newCurve.Type = Envelope.EnvelopeType.Standard;
      ret.Add(newCurve, Generic.eCalcWhere.Cooling);
      // ZONA DERIVATA
      newCurve = new Envelope();
      newCurve.Add(-6, -10);
      newCurve.Add(-6, 10);
      newCurve.Add(15, 10);
      newCurve.Add(15, -10);
      newCurve.Type = Envelope.EnvelopeType.LowTemperature;
      newCurve.Hide = unitConfig.IsValue("fan_group", "J");
      ret.Add(newCurve, Generic.eCalcWhere.Cooling);

      return ret;
    }
  }
}
