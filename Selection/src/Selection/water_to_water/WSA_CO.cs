/*
 * Selects and rates one water-to-water chiller model: it sets input limits and defaults, loads the
 * unit's stored data set for a commercial code, and runs cooling, heating and recovery performance
 * through a WaterToWater calculator. Init must run first, and both overloads end in Setup, which
 * fills the limit fields and the two thermostatic valve entries. GetUnitData is the main path: it
 * reloads stored data only when the commercial code changes, then calls calcWorkingModes, which
 * builds parameter sets from the data set, from loadPolyData coefficients and from loadEnvelopes
 * polygons. loadEnvelopes can raise showValveChange, which GetNotes reads afterwards, so notes
 * reflect the last calculation. UpdateOptions clamps three temperature controls to limits that
 * depend on size, application and recovery options.
 */
namespace Selection.water_to_water
{
  using System;
  using System.Collections.Generic;
  using Aldenex.Configurator;
  using ConfigEngine = Aldenex.Configurator.ConfigEngine;
  using Aldenex.ChillerSelector;
  using static Aldenex.ChillerSelector.Calculator;
  using zentaVio;
  using PageDocument.Charting;
  using static PageDocument.Document;

  /// <summary>
  /// Classe specifica per la gestione del chiller WSA
  /// </summary>
  internal class WSA_CO : _Base
  {
    /// <summary>
    /// Search version read from the configuration on each reload and passed to LoadOldValues.
    /// </summary>
    private string unitVersion;
    /// <summary>
    /// Unit and nominal supply voltages chosen from the power_supply key in GetUnitData and handed
    /// to the WaterToWater calculator.
    /// </summary>
    private int unitVolt;
    private int nominalVolt;
    /// <summary>
    /// Checking when the engine binds to matches, Catalog otherwise; set in both Init overloads.
    /// </summary>
    private Generic.eSelectionType selType;
    /// <summary>
    /// Whether the loaded data carried the EUROVENT certification; kept only if cooling is also
    /// calculated.
    /// </summary>
    private bool isEuroventCertified;
    /// <summary>
    /// Set by loadEnvelopes when the X valve runs below its first slicer; reset at the start of
    /// each calculation and read by GetNotes.
    /// </summary>
    private bool showValveChange;
    /// <summary>
    /// Commercial code of the data set currently cached in DS; empty means nothing valid is cached
    /// and the next call must reload.
    /// </summary>
    private string oldComCode = string.Empty;
    /// <summary>
    /// Looked up by the application key in loadEnvelopes; Setup adds one entry for "°" and one for
    /// "X".
    /// </summary>
    private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

    #region "Generic subs"
    /// <summary>
    /// Creates a private engine, so isEngineLinked is false and later calls push the commercial
    /// code into it themselves.
    /// </summary>
    public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
    {
      this.unitCode = "WSA";
      this.selType = sel_type;
      this.unitConfig = new ConfigEngine(unit_code);
      // Matches are bound only in Checking mode; the other overload reads this same flag back to
      // recover the selection type.
      this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
      this.unitConfig.CommercialCode = commercial_code;
      this.isEngineLinked = false;
      this.Setup();
    }

    /// <summary>
    /// Uses a shared engine whose commercial code is set elsewhere, so isEngineLinked stops this
    /// class from overwriting it.
    /// </summary>
    public override void Init(ConfigEngine engine)
    {
      this.unitCode = "WSA";
      this.selType = (engine.BindToMatches) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Catalog;
      this.unitConfig = engine;
      this.isEngineLinked = true;
      this.Setup();
    }

    private void Setup()
    {
      // Impostazione dei limiti per i valori di dafault e dei limiti dei campi di input
      this.COOLING_GEO_WATER_OUT_MIN = 25d; this.COOLING_GEO_WATER_OUT_MAX = 60d; this.COOLING_GEO_WATER_OUT = 35d;
      // Heating limits below mirror the cooling ones with the sides swapped, so the heating source
      // side takes the cooling user range (-6 to 16) and the heating user side takes the cooling
      // source range (25 to 60).
      this.COOLING_GEO_WATER_DT_MIN = 3d; this.COOLING_GEO_WATER_DT_MAX = 20d; this.COOLING_GEO_WATER_DT = 5d;
      this.COOLING_USR_WATER_OUT_MIN = -6d; this.COOLING_USR_WATER_OUT_MAX = 16d; this.COOLING_USR_WATER_OUT = 7d;
      this.COOLING_USR_WATER_DT_MIN = 3d; this.COOLING_USR_WATER_DT_MAX = 10d; this.COOLING_USR_WATER_DT = 5d;

      this.HEATING_GEO_WATER_OUT_MIN = this.COOLING_USR_WATER_OUT_MIN; this.HEATING_GEO_WATER_OUT_MAX = this.COOLING_USR_WATER_OUT_MAX; this.HEATING_GEO_WATER_OUT = 7d;
      this.HEATING_GEO_WATER_DT_MIN = this.COOLING_USR_WATER_DT_MIN; this.HEATING_GEO_WATER_DT_MAX = this.COOLING_USR_WATER_DT_MAX; this.HEATING_GEO_WATER_DT = 3d;
      this.HEATING_USR_WATER_OUT_MIN = this.COOLING_GEO_WATER_OUT_MIN; this.HEATING_USR_WATER_OUT_MAX = this.COOLING_GEO_WATER_OUT_MAX; this.HEATING_USR_WATER_OUT = 45d;
      this.HEATING_USR_WATER_DT_MIN = this.COOLING_GEO_WATER_DT_MIN; this.HEATING_USR_WATER_DT_MAX = this.COOLING_GEO_WATER_DT_MAX; this.HEATING_USR_WATER_DT = 5d;

      this.RECOVERY_WATER_OUT_MIN = 40d; this.RECOVERY_WATER_OUT_MAX = 60d; this.RECOVERY_WATER_OUT = 45d;
      this.RECOVERY_WATER_DT_MIN = 3d; this.RECOVERY_WATER_DT_MAX = 15d; this.RECOVERY_WATER_DT = 5d;

      // Impostazione dei tipi d'unità
      this.UnitInfo.Family = UnitInfos.Families.WaterCondensed;
      this.UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
      this.UnitInfo.IsGasReversible = false;
      this.showValveChange = false;
      this.tValves.Add(new ThermostaticValve("°", 4, 1));
      this.tValves.Add(new ThermostaticValve("X", 4, 1));
    }

    /// <summary>
    /// Fills unitDS with stored data and results; returns false on a parse failure, a data loading
    /// failure or any error message, and on success hands the internal data set back through the
    /// ref parameter.
    /// </summary>
    public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
    {
      // Il primo blocco serve per evitare di ricaricare i dati se è già stato caricato un DataSet uguale
      if (this.oldComCode == unitDS.CommercialCode)
      {
        if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
        if (CalculateToo)
        {
          // Same code as the cached set: the caller's pump data is kept while the rest comes from
          // the cache, and any cached messages make the call fail early.
          unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);
          if (this.DS.Messages.Count > 0)
          {
            unitDS.Messages = this.DS.Messages;
            return false;
          }
        }
      }
      else
      {
        this.DS = unitDS;
        // Cleared before loading so that a failed load leaves no cache and the next call retries
        // instead of reusing half-loaded data.
        this.oldComCode = string.Empty;

        if (!this.isEngineLinked)
        {
          this.unitConfig.CommercialCode = this.DS.CommercialCode;
        }
        this.DS.UnitSize = this.unitConfig.GetKey("size");
        // A code that does not parse stops here, before the data set is cleared or loaded.
        if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
        {
          return false;
        }

        this.unitVersion = this.unitConfig.ReadDbSearchVersion();

        this.DS.ClearData();

        // Impostazione della tensione dell'unità e della tensione nominale
        switch (this.unitConfig.GetKey("power_supply"))
        {
          // Example: power_supply "4" gives unitVolt 230 against nominalVolt 400; any code not
          // listed falls back to 400/400.
          case "2":
          case "4":
            this.unitVolt = 230; this.nominalVolt = 400;
            break;
          case "5":
          case "9":
            this.unitVolt = 500; this.nominalVolt = 400;
            break;
          default:
            this.unitVolt = 400; this.nominalVolt = 400;
            break;
        }

        // Caricamento dei dati nominali relativi ad unitcode, version e size
        if (!this.DS.LoadOldValues(this.unitCode, this.unitVersion, this.unitConfig.GetKey("heat_recovery"), null, null))
        {
          this.DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.DataLoading, Clearable = false });
          return false;
        }
        this.isEuroventCertified = Generic.CheckCertification(DS.Certifications, "EUROVENT");
        // The "_SP" drawing variant is chosen when the technical space is not empty.
        this.DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
        // Stored only after a successful load, which turns on the cached branch above for the same
        // code.
        this.oldComCode = unitDS.CommercialCode;
      }
      // Calcolo dei vari modi di funzionamento
      if (CalculateToo)
      {
        this.calcWorkingModes();
      }

      // ESEER is zeroed first, so if the curve cannot be read it stays 0 rather than keeping an
      // older value.
      if (DS.CalculationRule == CalculationRules.EN14511_2013)
      {
        // Calcolo dell'ESEER
        this.DS.GeneralData.Cooling.ESEER = 0;
        if (Generic.wLetturaCurva(this.unitCode, this.unitConfig.GetKey("size"), string.Empty, out Generic.ISDIAGRAMS curv, "1", string.Empty))
        {
          this.DS.GeneralData.Cooling.ESEER = curv.Curv.C[1, 2, 1];
        }
      }

      // Se il funzionamento in cooling non è fattibile non si potrà avere nemmeno la certificazione Eurovent

      if (this.DS.Results.Cooling.ToDo && isEuroventCertified)
      {
        // EUROVENT is kept only when cooling is both requested and certified in the stored data;
        // otherwise it is removed from the list.
        this.DS.Certifications = Generic.AddCertification(this.DS.Certifications, "EUROVENT");
      }
      else
      {
        this.DS.Certifications = Generic.RemoveCertification(this.DS.Certifications, "EUROVENT");
      }

      // Scambio del dataset
      unitDS = this.DS;

      // Success means the calculator and loader left no error messages in the data set.
      return !this.DS.Messages.HasErrors();
    }

    public override bool CanPartload()
    {
      return false;
    }

    /// <summary>
    /// Expects at least three controls, in this order: cooling source outlet, cooling user outlet,
    /// recovery outlet.
    /// </summary>
    public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
    {
      if (!this.isEngineLinked)
      {
        this.unitConfig.CommercialCode = commercial_code;
      }

      // Chiamata alle funzioni di specializzazione per ogni controllo
      this.UpdateCoolGeoTwout(ctrls[0]);
      this.UpdateCoolUsrTwout(ctrls[1]);
      this.UpdateRecoveryTwout(ctrls[2]);
    }

    /// <summary>
    /// parameters[0] is the outlet temperature passed to loadEnvelopes and must be present; when
    /// the engine's code differs from the one asked for, the base implementation answers instead.
    /// </summary>
    public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
    {
      if (!this.isEngineLinked)
      {
        this.unitConfig.CommercialCode = commercialCode;
      }

      if (unitConfig.CommercialCode == commercialCode)
      {
        return this.loadEnvelopes(mode, parameters[0]);
      }
      return base.GetEnvelopes(commercialCode, mode);
    }

    public override List<baseElement> GetNotes(bool warningOnly, string language = null)
    {
      List<baseElement> elements = new List<baseElement>();
      // No data set loaded yet means no notes, even if an earlier calculation set showValveChange.
      if (DS == null)
      {
        return elements;
      }

      if (warningOnly && this.showValveChange)
      {
        elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
      }

      return elements;
    }
    #endregion

    #region "Specialization subs (user interface)"
    /// <summary>
    /// Aggiorno gli estremi del controllo inerente la temperatura uscita acqua sorgente in cooling
    /// </summary>
    /// <param name="tbox"></param>
    private void UpdateCoolGeoTwout(control_item tbox)
    {
      double min = this.COOLING_GEO_WATER_OUT_MIN;
      double max = this.COOLING_GEO_WATER_OUT_MAX;
      double def = this.COOLING_GEO_WATER_OUT;
      // Rounding to five decimals keeps floating-point noise at a limit from resetting a valid
      // value.
      double val = System.Math.Round(tbox.value, 5);

      // Size 2802 lowers the maximum to 55, matching the upper edge of its envelope in
      // loadEnvelopes.
      if (this.unitConfig.IsSizeEqualTo("2802"))
      {
        max = 55;
      }

      // Se i valori non sono corretti nel caso in input ci fossero altri valori
      if (val < min | val > max)
      {
        // Example: size 2802 with 58 entered gives 58 > 55, so the control falls back to the
        // default of 35.
        tbox.value = def;
      }

      // Imposto i limiti di scelta
      tbox.minimum_value = min;
      tbox.maximum_value = max;
    }

    /// <summary>
    /// Aggiorno gli estremi del controllo inerente la temperatura uscita acqua impianto in cooling
    /// </summary>
    /// <param name="tbox"></param>
    private void UpdateCoolUsrTwout(control_item tbox)
    {
      double min = this.COOLING_USR_WATER_OUT_MIN;
      double max = this.COOLING_USR_WATER_OUT_MAX;
      double def = this.COOLING_USR_WATER_OUT;
      double val = System.Math.Round(tbox.value, 5);

      // With application "°" the lower limit goes from -6 to 4, so a value of 0 is reset to the
      // default of 7.
      if (this.unitConfig.IsValue("application", "°"))
      {
        min = 4;
      }

      // Se i valori non sono corretti nel caso in input ci fossero altri valori
      if (val < min | val > max)
      {
        tbox.value = def;
      }

      // Imposto i limiti di scelta
      tbox.minimum_value = min;
      tbox.maximum_value = max;
    }

    /// <summary>
    /// Aggiorno gli estremi del controllo inerente la temperatura uscita acqua recupero
    /// </summary>
    /// <param name="tbox"></param>
    private void UpdateRecoveryTwout(control_item tbox)
    {
      double min = this.RECOVERY_WATER_OUT_MIN;
      double max = this.RECOVERY_WATER_OUT_MAX;
      double def = this.RECOVERY_WATER_OUT;
      double val = System.Math.Round(tbox.value, 5);

      // Recovery option "D" lowers the maximum from 60 to 50; a value of 55 then resets to 45.
      if (this.unitConfig.IsValue("heat_recovery", "D"))
      {
        max = 50;
      }

      // Se i valori non sono corretti nel caso in input ci fossero altri valori
      if (val < min | val > max)
      {
        tbox.value = def;
      }

      // Imposto i limiti di scelta
      tbox.minimum_value = min;
      tbox.maximum_value = max;
    }
    #endregion

    #region "Internal utility subs"
    /// <summary>
    /// Effettua il calcolo del raffreddamento e riscaldamento
    /// </summary>
    private void calcWorkingModes()
    {
      // Dichiarazioni
      WaterToWater WWcalculator;
      WaterToWater.UnitInfo coolingParameters = new WaterToWater.UnitInfo();
      WaterToWater.UnitInfo heatingParameters = new WaterToWater.UnitInfo();
      WaterToWater.UnitInfo recoveryParameters = new WaterToWater.UnitInfo();

      this.showValveChange = false;

      // Impostazione dei dati per il calcolo in raffreddamento

      coolingParameters.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
      coolingParameters.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
      coolingParameters.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
      coolingParameters.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
      coolingParameters.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
      coolingParameters.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
      coolingParameters.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;

      coolingParameters.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
      coolingParameters.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
      coolingParameters.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
      coolingParameters.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
      coolingParameters.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
      coolingParameters.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
      coolingParameters.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;

      coolingParameters.Capacity = this.DS.GeneralData.Cooling.Capacity;
      coolingParameters.Power = this.DS.GeneralData.Cooling.Power;
      coolingParameters.Current = this.DS.GeneralData.Cooling.Current;
      coolingParameters.hasReversedPolinomial = false;
      coolingParameters.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
      coolingParameters.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);
      // The envelope is chosen with the outlet temperature already in the results, which is what
      // decides the X valve modulation case.
      coolingParameters.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling, this.DS.Results.Cooling.InnerExchanger.OutletTemperature);

      // Impostazione dei dati per il calcolo in riscaldamento

      if (this.DS.Results.Heating.ToDo)
      {
        // Deep copy keeps heating's exchanger data and limits separate from cooling's, so
        // replacing coefficients and envelopes here leaves the cooling set unchanged.
        heatingParameters = coolingParameters.DeepCopy();
        heatingParameters.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
        heatingParameters.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);
        heatingParameters.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating, this.DS.Results.Heating.InnerExchanger.OutletTemperature);
      }

      // Impostazione dei dati per il calcolo in recupero

      if (this.DS.Results.Recovery.ToDo)
      {
        // Option "D" selects the partial-recovery polynomial and sets Power to -1; any other
        // recovery option uses the total-recovery polynomial.
        if (this.unitConfig.IsValue("heat_recovery", "D"))
        {
          recoveryParameters.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
          recoveryParameters.Power = -1;
        }
        else
        {
          recoveryParameters.coeff_capacity = this.loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
        }
        recoveryParameters.Capacity = this.DS.GeneralData.Recovery.Capacity;
        recoveryParameters.hasReversedPolinomial = false;
        recoveryParameters.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
        recoveryParameters.inner_exchanger.DT = this.RECOVERY_WATER_DT;
        recoveryParameters.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
        recoveryParameters.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
        recoveryParameters.inner_exchanger.Kcoefficient = this.DS.GeneralData.RecoveryExchanger.Kcoefficient;
        recoveryParameters.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
        recoveryParameters.inner_exchanger.Qmax = this.DS.GeneralData.RecoveryExchanger.MaximumFlow;
      }

      // Calcolo dei dati di prestazione
      WWcalculator = new WaterToWater(coolingParameters, null, heatingParameters, recoveryParameters, null, this.nominalVolt, this.unitVolt, DS.CalculationRule);
      WWcalculator.IsWaterReversible = true;
      WWcalculator.SkipStatusOnErrors = this.SkipStatusOnErrors;
      WWcalculator.Run(DS);
      // Calculator messages join the data set's list, where GetUnitData checks them for errors.
      this.DS.Messages.AddRange(WWcalculator.Messages);
    }

    /// <summary>
    /// Restituisce un vettore di double contenente i coefficienti dei polinomi richiesti
    /// </summary>
    /// <param name="unitType"></param>
    /// <returns></returns>
    private double[] loadPolyData(Generic.ePolyType unitType)
    {
      // A ten-term array of coefficients labelled constant, first-order, squared, mixed and cubic
      // terms in A and B; a type not handled for the chosen size returns all zeros.
      double[] poly = new double[10];

      // Size 2802 has its own cooling coefficients and does not list the heating types; the two
      // recovery sets are the same for every size.
      if (unitConfig.IsSizeEqualTo("2802"))
      {
        switch (unitType)
        {
          case Generic.ePolyType.CoolingCapacity:
            poly[0] = 1122.12724021093;									// A
            poly[1] = 30.4430199032883;							    // B
            poly[2] = -11.4866214972548;				   							  // C
            poly[3] = -0.0632180061636596;							      // A^2
            poly[4] = 0.0576273417232579;					    				// AB
            poly[5] = 0.0888507728263906;						    			// B^2
            poly[6] = -0.0319834863699998;      						      // A^2B
            poly[7] = 0.0107580135810115;				     					  // AB^2
            poly[8] = -0.00179243024041306;				    					// A^3
            poly[9] = -0.00105388246346315; 					    			// B^3
            break;

          case Generic.ePolyType.CoolingAbsorbed:
            poly[0] = 1278.08195526553;								  	// A
            poly[1] = 0.796992337937647;							    // B
            poly[2] = -53.0018645312314;											// C
            poly[3] = -0.164834923044841;											// A^2
            poly[4] = 0.185529045362295;											// AB
            poly[5] = 1.7019639748078;											  // B^2
            poly[6] = -0.0153408038089366;									  // A^2B
            poly[7] = 0.0110956624122097;									  // AB^2
            poly[8] = 0.000983774934126547;									// A^3
            poly[9] = -0.0133616923612484;									  // B^3
            break;

          case Generic.ePolyType.PartialRecoveryCapacity:
            poly[0] = -7.01275942679062;					          // A
            poly[1] = -118.766887726732;					            // B
            poly[2] = 280.090872535553;									        // C
            poly[3] = 1.64032602389366;									        // A^2
            poly[4] = -1.13660256572599;									      // AB
            poly[5] = -5.69220778536306;									      // B^2
            poly[6] = -0.0116692803811514;									    // A^2B
            poly[7] = -0.00239168862592778;							        // AB^2
            poly[8] = 0.0151376622909189;							          // A^3
            poly[9] = 0.0558289561878017;							      	  // B^3
            break;

          case Generic.ePolyType.TotalRecoveryCapacity:
            poly[0] = 983.295724140746;								  	// A
            poly[1] = 26.9885545133876;									// B
            poly[2] = -2.49769859423242;			              				// C
            poly[3] = -0.071153498771146;									// A^2
            poly[4] = 0.369526274852493;									// AB
            poly[5] = -0.00569527510328714;			              	  		// B^2
            poly[6] = -0.00302891842740928;						// A^2B
            poly[7] = 0.000520989433745105;			              	  		// AB^2
            poly[8] = -0.00826269761496981;					// A^3
            poly[9] = -0.000546631290980654;			              	  	// B^3
            break;
        }
      }
      else
      {
        switch (unitType)
        {
          case Generic.ePolyType.CoolingCapacity:
          case Generic.ePolyType.HeatingCapacity:
            poly[0] = 1050.73669672186;											// A
            poly[1] = 5.69661582523699;											// B
            poly[2] = -8.94670162729975;											// C
            poly[3] = 0.884373238801402;											// A^2
            poly[4] = 1.32801426240898;											      // AB
            poly[5] = 0.101446675129231;											  // B^2
            poly[6] = -0.00342381675735888;									  // A^2B
            poly[7] = -0.0226048792703361;									  // AB^2
            poly[8] = -0.0184891397256896;									  // A^3
            poly[9] = -0.00167557858136562;										// B^3
            break;

          case Generic.ePolyType.CoolingAbsorbed:
          case Generic.ePolyType.HeatingAbsorbed:
            poly[0] = 714.6787133921;									        // A
            poly[1] = -30.893669991164;								  	// B
            poly[2] = -4.66304344251198;											// C
            poly[3] = 0.937574967375583;											// A^2
            poly[4] = 1.76745153095122;													// AB
            poly[5] = 0.347183724809446;						 		// B^2
            poly[6] = 0.00884853712299431;									  // A^2B
            poly[7] = -0.0266234767900023;									  // AB^2
            poly[8] = -0.0187185988076299;									  // A^3
            poly[9] = -0.000839994060430532;									// B^3
            break;

          case Generic.ePolyType.PartialRecoveryCapacity:
            poly[0] = -7.01275942679062;					          // A
            poly[1] = -118.766887726732;					            // B
            poly[2] = 280.090872535553;									        // C
            poly[3] = 1.64032602389366;									        // A^2
            poly[4] = -1.13660256572599;									      // AB
            poly[5] = -5.69220778536306;									      // B^2
            poly[6] = -0.0116692803811514;									    // A^2B
            poly[7] = -0.00239168862592778;							        // AB^2
            poly[8] = 0.0151376622909189;							          // A^3
            poly[9] = 0.0558289561878017;							      	  // B^3
            break;

          case Generic.ePolyType.TotalRecoveryCapacity:
            poly[0] = 983.295724140746;								  	// A
            poly[1] = 26.9885545133876;									// B
            poly[2] = -2.49769859423242;			              				// C
            poly[3] = -0.071153498771146;									// A^2
            poly[4] = 0.369526274852493;									// AB
            poly[5] = -0.00569527510328714;			              	  		// B^2
            poly[6] = -0.00302891842740928;						// A^2B
            poly[7] = 0.000520989433745105;			              	  		// AB^2
            poly[8] = -0.00826269761496981;					// A^3
            poly[9] = -0.000546631290980654;			              	  	// B^3
            break;
        }
      }

      // All coefficients are divided by 1000; for example 1050.73669672186 becomes
      // 1.05073669672186.
      for (int i = 0; i <= 9; i++)
      {
        poly[i] = poly[i] / 1000;
      }

      return poly;
    }

    /// <summary>
    /// Carica le serie degli inviluppi, se viene passata la temperatura di uscita dell'acqua funzionamento ad X termostatico aumenta la modulazione
    /// </summary>
    /// <param name="useAs"></param>
    /// <param name="outletTemperature"></param>
    /// <returns></returns>
    private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs, double outletTemperature)
    {
      // Returns a one-element list holding a five-point polygon of allowed temperatures, tagged
      // with the requested mode.
      var envelopes = new List<Envelope>();
      Envelope envelope;
      ThermostaticValve tValve = this.tValves.Find(this.unitConfig.GetKey("application"));

      envelope = new Envelope();
      // Size 2802 caps the upper side at 55 instead of 60; the other four points are the same for
      // every size.
      if (unitConfig.IsSizeEqualTo("2802"))
      {
        envelope.Add(-6, 25);
        envelope.Add(-6, 55);
        envelope.Add(16, 55);
        envelope.Add(16, 32);
        envelope.Add(6, 25);
      }
      else
      {
        envelope.Add(-6, 25);
        envelope.Add(-6, 60);
        envelope.Add(16, 60);
        envelope.Add(16, 32);
        envelope.Add(6, 25);
      }

      envelope.Type = Envelope.EnvelopeType.Standard;
      // Only the X valve, with a data set present, can switch to modulation: an outlet below the
      // first slicer draws the envelope dashed and unfilled and raises the valve warning flag.
      if (tValve.Name == "X" && this.DS != null)
      {
        if (outletTemperature < tValve.Slicers[0])       // Modulazione
        {
          envelope.BorderDashStyle = DashStyleType.Dash;
          envelope.Fill = false;
          this.showValveChange = true;
        }
        else                                                                          // Normale
        {
          envelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
        }
      }
      else
      {
        // Every other case splits the envelope at the valve's slicer values, using the valve's
        // envelope index.
        envelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
      }
      envelopes.Add(envelope, useAs);

      return envelopes;
    }
    #endregion
  }
}
