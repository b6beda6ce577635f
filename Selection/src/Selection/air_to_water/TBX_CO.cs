/*
 * Handles one air-cooled, cooling-only chiller family with fixed coefficient tables. Either Init
 * overload must run first: it stores the configuration engine and runs Setup, which narrows the
 * base-class operating limits. GetUnitData loads the unit record for a commercial code into the
 * shared ke field, or reuses it when the code has not changed, then optionally runs
 * calcWorkingModes. calcWorkingModes feeds AirToWater with nominal data, the loadPolyData
 * coefficients and the loadEnvelopes envelope. GetAvailableUnits, GetEnvelopes, TechnicalDocument
 * and hasFanSpeedControl read the same engine, and TechnicalDocument needs ke to be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static Aldenex.Configurator.ConfigHelpers;
using static zentaVio.Generic;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    class TBX_CO : _Base
    {
        /// <summary>
        /// Database search version read from the engine on each fresh load; LoadOldValues uses it
        /// to find the stored data.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are reset to 400 on every fresh load and passed to AirToWater as the
        /// nominal and unit voltage.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In the engine overload this is derived from BindToMatches, so Checking means the engine
        /// binds to matches.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Standalone setup: the class owns a new engine for unit_code, so later calls push
        /// commercial codes into it.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "TBX";
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches; any other selection type
            // leaves binding off.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means GetUnitData and GetEnvelopes may overwrite the engine's
            // CommercialCode with whatever code they receive.
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Linked setup: the caller owns the engine and its commercial code, so this class never
        /// assigns CommercialCode on it.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "TBX";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Full;

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Overwrites the base defaults with this family's limits. For example, the lowest air
        /// temperature falls from -15 to -10 and the lowest water outlet temperature rises from -10
        /// to 5. These are the values loadEnvelopes repeats as its rectangle.
        /// </summary>
        private void Setup()
        {
            // setup operating limits
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 42;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 5.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingOnly;
        }

        /// <summary>
        /// Commercial code of the data now held in ke. It starts empty and is reset to empty on
        /// parse or load failure, so the next call loads again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Returns true when ke ends with no error messages. On success, and whenever the
        /// fresh-load branch runs past the parse check, unitDS is replaced by ke. The two early
        /// failure returns in the load branch leave unitDS unchanged. The parse-error return also
        /// adds no message.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last load: the stored unit data is reused, and only the engine's
            // code is refreshed when the engine is not linked.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Before recalculating, data is copied between unitDS and the cached ke with
                    // the pumps kept. Any message present afterwards stops the call with false and
                    // hands those messages back on unitDS.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message counts here, not only errors, unlike the final HasErrors check.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new code makes the incoming structure the cached unit data for all later calls
                // and for TechnicalDocument.
                ke = unitDS;
                // The code is remembered before loading starts, so a later call with the same code
                // takes the reuse branch above unless the code could not be parsed or loaded.
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                ke.UnitSize = unitConfig.GetKey("size");
                // The size key is read first so that a code that does not parse is detected before
                // any data is cleared or loaded.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                unitVersion = unitConfig.ReadDbSearchVersion();
                // Data is cleared only after the version is known and the code has parsed.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = nominalVolt = 400;

                // A failed load adds a non-clearable DataLoading message. It also forgets the code
                // so that a retry reloads.
                if (!ke.LoadOldValues(unitCode, unitVersion, String.Empty))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference inlet is outlet plus DT: with Setup values, 7 + 5 = 12 against 35 air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // The image name gains the "_SP" suffix only when the technical space dimensions
                // are not empty.
                ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "I"))
                {
                    ke.GeneralData.Weight_empty = ke.GeneralData.Weight_working = 0;
                }
            }

            // Calculation runs on both branches when requested, after the data is in ke.
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            unitDS = ke;

            // Warnings alone do not fail the call; only messages counted by HasErrors do.
            return !(ke.Messages.HasErrors());
        }

        /// <summary>
        /// This family never offers part-load data, whatever the base partLoad lookup would say.
        /// </summary>
        public override bool CanPartload()
        {
            return (false);
        }

        /// <summary>
        /// When the engine is not linked, the requested code is written into it, so the comparison
        /// below always succeeds and the fixed envelope is returned. A linked engine holding
        /// another code falls back to the base, which returns an empty list.
        /// </summary>
        public override System.Collections.Generic.List<Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                { unitConfig.CommercialCode = commercialCode; }

            if (unitConfig.CommercialCode == commercialCode)
                { return loadEnvelopes(); }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Builds every valid code that matches the searched tags. Without the "air_chiller" tag,
        /// or without any version tag, the result is empty.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> buildable_codes = new List<Tuple<string, string>>();

            List<string> version_codes = new List<string>();

            // Check if tags have key
            if (!searchedKeys.Contains("air_chiller"))
                { return buildable_codes; }

            // Add used chiller versions
            if (searchedKeys.Contains("version-standard")) { version_codes.Add("°"); }
            // Each version tag maps to one version option code; several tags add several versions
            // to the search.
            if (searchedKeys.Contains("version-highefficiency")) { version_codes.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-standard")) { version_codes.Add("L"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { version_codes.Add("E"); }

            // Create combinations
            var current_opt = unitConfig.GetChosenOptions();
            // Every size, selected version and fan-group option is tried. For example, 4 sizes, 2
            // versions and 3 fan groups make 24 CheckConfiguration calls.
            foreach (var chiller_size in unitConfig.ReadSizeList())
            {
                // The option list is reused and edited in place; index 0 holds the size, and the
                // other slots keep the engine's currently chosen options.
                current_opt[0] = chiller_size;

                foreach (var chiller_version in version_codes)
                {
                    // The key indices are looked up on every pass; only version and fan group
                    // vary, and all other options stay as chosen.
                    current_opt[unitConfig.GetKeyIndex("version")] = chiller_version;
                    foreach (var fan_group in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        current_opt[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                        if (unitConfig.CheckConfiguration(current_opt))
                        {
                            // The pair holds the engine's unit code and a code made of the unit
                            // name followed by all option values joined with no separator.
                            buildable_codes.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", current_opt.ToArray())));
                        }
                    }
                }
            }

            return (buildable_codes);
        }

        public override bool hasFanSpeedControl() { return (unitConfig.IsValue("fan_group", "I")); }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Null until GetUnitData has loaded ke and an Init has set the engine.
            if (ke == null || unitConfig == null)
                { return null; }


            // The flag passed is the inverse of hasFanSpeedControl. Capacity and temperatures come
            // from the last calculated Results, so call it after a GetUnitData run with
            // calculation.
            return (GetTechnicalDocument(language, unitConfig, "model",
                !unitConfig.IsValue("fan_group", "I"), false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), null,
                0, 0, 0, 0, 0, mSystem_converter));
        }

        #region internal implementation
        /// <summary>
        /// Runs the air-to-water calculation on ke and appends its messages to ke.Messages. Those
        /// messages decide the result of GetUnitData.
        /// </summary>
        private void calcWorkingModes()
        {
            // Nominal capacity, power and current come from the loaded data, while the rating
            // point and DT limits come from the Setup fields. Coefficients are chosen by the air
            // dry-bulb temperature already held in ke.Results.
            AirToWater awat = new AirToWater(
                new AirToWater.UnitInfo()
                {
                    Capacity = ke.GeneralData.Cooling.Capacity,
                    Power = ke.GeneralData.Cooling.Power,
                    Current = ke.GeneralData.Cooling.Current,

                    Air_temperature = COOLING_AIR,
                    WaterOut_temperature = COOLING_WATER_OUT,
                    DT = COOLING_WATER_DT,

                    DT_min = COOLING_WATER_DT_MIN,
                    DT_max = COOLING_WATER_DT_MAX,

                    Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                    coeff_capacity = loadPolyData(ePolyType.CoolingCapacity, ke.Results.Cooling.AirExchanger.DryTemperature),
                    coeff_power = loadPolyData(ePolyType.CoolingAbsorbed, ke.Results.Cooling.AirExchanger.DryTemperature),

                    envelopes = loadEnvelopes(),  //evaluate each time

                    Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                    Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                },
                null, null, null, //TES, CALIDUSSA, and MAS must be null
                nominalVolt, unitVolt,
                ke.CalculationRule);

            // The caller's choice on status handling is passed on unchanged to the calculation.
            awat.SkipStatusOnErrors = this.SkipStatusOnErrors;

            awat.Run(ke);
            ke.Messages.AddRange(awat.Messages);
        }

        /// <summary>
        /// Returns the 10 coefficients for the requested quantity, chosen by the engine's version
        /// key and by air temperature. A poly type other than the two handled returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType, double AirTemperature)
        {
            const int DEFAULT_COEFF_NR = 10;
            double[] retValues = new double[DEFAULT_COEFF_NR];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    // Versions L and E share one pair of tables, and A and the default share
                    // another. Editing one case does not change its twin.
                    switch (unitConfig.GetKey("version"))
                    {
                        case "L": // LOWNOISE VERSION
                            // The split is inclusive: air at exactly 10 uses the first table, and
                            // 10.1 uses the second.
                            if (AirTemperature <= 10) { retValues = (new double[] { 5.17772251897474E-01, 4.03928093911059E-02, 1.52935082771561E-02, -2.85704360099565E-03, 3.73034254975339E-04, 1.43661842727501E-03, 7.76255689280790E-05, -5.33113555177467E-06, 1.80671790603088E-05, 4.08400590355336E-05 }); }
                            else { retValues = (new double[] { 3.72256319072572E-01, 6.36806489722219E-02, 6.74250048620958E-02, -4.88978842981954E-03, 6.49559793165807E-04, -2.77076396150426E-03, 1.59047052308872E-04, -2.53479802162139E-05, 2.15456536288573E-06, 2.96073470736480E-05 }); }
                            break;

                        case "A": // HIGH EFFICIENCY VERSION
                            if (AirTemperature <= 10) { retValues = (new double[] { 4.79337419011416E-01, 3.71630817346221E-02, 1.50974436759765E-02, -2.62276222157144E-03, 3.76855475447604E-04, 1.34218744442225E-03, 7.12123835365401E-05, -5.41187655604712E-06, 1.67086887524858E-05, 4.51121486866936E-05 }); }
                            else { retValues = new double[] { 5.98789313650097E-01, 5.76628065408304E-02, 3.03075953186603E-02, -4.73726197312938E-03, 9.50157169798324E-04, -1.15775562954398E-03, 1.53656828857668E-04, -2.40354032081819E-05, -3.79933724378738E-06, 8.63153763736086E-06 }; }
                            break;

                        case "E": // LOWNOISE + HIGHEFFICIENCY
                            if (AirTemperature <= 10) { retValues = (new double[] { 5.17772251897474E-01, 4.03928093911059E-02, 1.52935082771561E-02, -2.85704360099565E-03, 3.73034254975339E-04, 1.43661842727501E-03, 7.76255689280790E-05, -5.33113555177467E-06, 1.80671790603088E-05, 4.08400590355336E-05 }); }
                            else { retValues = (new double[] { 3.72256319072572E-01, 6.36806489722219E-02, 6.74250048620958E-02, -4.88978842981954E-03, 6.49559793165807E-04, -2.77076396150426E-03, 1.59047052308872E-04, -2.53479802162139E-05, 2.15456536288573E-06, 2.96073470736480E-05 }); }
                            break;

                        default: // STANDARD VERSION
                            // Any version value other than L, A or E, including the "°" standard
                            // code, lands here.
                            if (AirTemperature <= 10) { retValues = (new double[] { 4.79337419011416E-01, 3.71630817346221E-02, 1.50974436759765E-02, -2.62276222157144E-03, 3.76855475447604E-04, 1.34218744442225E-03, 7.12123835365401E-05, -5.41187655604712E-06, 1.67086887524858E-05, 4.51121486866936E-05 }); }
                            else { retValues = new double[] { 5.98789313650097E-01, 5.76628065408304E-02, 3.03075953186603E-02, -4.73726197312938E-03, 9.50157169798324E-04, -1.15775562954398E-03, 1.53656828857668E-04, -2.40354032081819E-05, -3.79933724378738E-06, 8.63153763736086E-06 }; }
                            break;
                    }
                break;

                case ePolyType.CoolingAbsorbed:
                    switch (unitConfig.GetKey("version"))
                    {
                        case "L": // LOWNOISE VERSION
                            if (AirTemperature <= 10) { retValues = (new double[] { 3.86628769294890E-01, -2.31122323618740E-02, 1.10062046660448E-02, 1.44538195282886E-03, -2.51019849513841E-04, 1.18038440646977E-03, -3.66050156221193E-05, 1.75372210629793E-06, -1.70202434698521E-05, 3.89020906757319E-05 }); }
                            else { retValues = (new double[] { 3.48702040946976E-01, -4.97930362306446E-02, 4.39204006490272E-02, 3.04819635345285E-03, 3.17470005619780E-04, -6.67581099118333E-04, -7.20330767971521E-05, -1.16710589556282E-05, 1.43440966546171E-06, 2.02623571994280E-06 }); }
                            break;

                        case "A": // HIGH EFFICIENCY VERSION
                            if (AirTemperature <= 10) { retValues = (new double[] { 3.80804880439707E-01, -2.26785066515409E-02, 1.12138790398950E-02, 1.41549905003762E-03, -2.57409916508886E-04, 1.13924427816118E-03, -3.58312294574909E-05, 1.92250716378051E-06, -1.63538335571886E-05, 3.79831466715504E-05 }); }
                            else { retValues = new double[] { 4.03875238853236E-01, -4.94552792447630E-02, 3.60426899344863E-02, 3.03354521676467E-03, 3.03448591485841E-04, -3.26841452901353E-04, -7.16264571389327E-05, -1.16827147506397E-05, 1.74016762939685E-06, -2.68078367566870E-06 }; }
                            break;

                        case "E": // LOWNOISE + HIGHEFFICIENCY
                            if (AirTemperature <= 10) { retValues = (new double[] { 3.86628769294890E-01, -2.31122323618740E-02, 1.10062046660448E-02, 1.44538195282886E-03, -2.51019849513841E-04, 1.18038440646977E-03, -3.66050156221193E-05, 1.75372210629793E-06, -1.70202434698521E-05, 3.89020906757319E-05 }); }
                            else { retValues = (new double[] { 3.48702040946976E-01, -4.97930362306446E-02, 4.39204006490272E-02, 3.04819635345285E-03, 3.17470005619780E-04, -6.67581099118333E-04, -7.20330767971521E-05, -1.16710589556282E-05, 1.43440966546171E-06, 2.02623571994280E-06 }); }
                            break;

                        default: // STANDARD VERSION
                            if (AirTemperature <= 10) { retValues = (new double[] { 3.80804880439707E-01, -2.26785066515409E-02, 1.12138790398950E-02, 1.41549905003762E-03, -2.57409916508886E-04, 1.13924427816118E-03, -3.58312294574909E-05, 1.92250716378051E-06, -1.63538335571886E-05, 3.79831466715504E-05 }); }
                            else { retValues = new double[] { 4.03875238853236E-01, -4.94552792447630E-02, 3.60426899344863E-02, 3.03354521676467E-03, 3.03448591485841E-04, -3.26841452901353E-04, -7.16264571389327E-05, -1.16827147506397E-05, 1.74016762939685E-06, -2.68078367566870E-06 }; }
                            break;
                    }
                break;
            }

            // The returned array is a new array on each call, so callers may modify it.
            return retValues;
        }

        /// <summary>
        /// Returns a single standard cooling envelope. Its corners pair the water outlet limits 5
        /// and 18 with the air limits -10 and 42, the same bounds Setup sets.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes()
        {
            List<Calculator.Envelope> retValues = new List<Calculator.Envelope>();
            Calculator.Envelope env = new Calculator.Envelope();

            env.Add(5.0f, -10.0f);
            env.Add(5.0f, 42.0f);
            env.Add(18.0f, 42.0f);
            env.Add(18.0f, -10.0f);
            // Standard type; the four corners are added in order around the rectangle.
            env.Type = Calculator.Envelope.EnvelopeType.Standard;

            retValues.Add(env, eCalcWhere.Cooling);
            return (retValues);
        }
        #endregion
    }
}
