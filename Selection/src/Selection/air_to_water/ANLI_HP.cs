/*
 * Selects and rates one family of reversible air-to-water heat pumps. It sets default and limit
 * temperatures, then loads the rated data, pumps, fitted curve coefficients and operating
 * envelopes for a chosen size, and runs the AirToWater calculation for cooling and heating. Either
 * Init overload must run first, because it creates or attaches the configuration engine and calls
 * Setup. GetUnitData is the main path: it reads the engine for the commercial code, fills ke,
 * calls loadPlumbingData and then calcWorkingModes, which gathers loadPolyData and loadEnvelopes
 * into two UnitInfo objects. The calculation leaves ACSon and DCPXon set, and GetNotes and
 * TechnicalDocument read those flags together with the results held in ke. The engine's commercial
 * code is shared state: UpdateOptions, GetEnvelopes and GetUnitData each rewrite it when the
 * engine is not linked.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Fields such as ke, unitConfig, isEngineLinked, ACSon, DCPXon and the temperature constants
    /// are not declared in this class, but several of its methods read and write them. Their values
    /// stay on the instance between calls. So the results of one GetUnitData call decide what
    /// GetNotes, TechnicalDocument and the next GetUnitData see, and one instance serves one unit
    /// at a time.
    /// </summary>
    class ANLI_HP : _Base
    {

        #region Private variables
        /// <summary>
        /// Holds the commercial code whose data ke currently has. GetUnitData compares the incoming
        /// code with it to choose between the cached path and the fresh path. It sets it back to
        /// empty whenever a load fails, so the next request for the same code reloads from scratch
        /// instead of reusing partly loaded data.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Voltage passed to the pump lookup and to the AirToWater calculation as the unit voltage.
        /// Only the fresh path of GetUnitData writes it, so cached calls keep the value from the
        /// last full load: 400 by default, or 230 when the power supply is M.
        /// </summary>
        int unitVolt; // local basing on field [power_supply]
        /// <summary>
        /// Nominal voltage handed to AirToWater alongside unitVolt. Every load gives both fields
        /// the same value, 400 or 230. Both stay at zero until the first fresh load runs.
        /// </summary>
        int nominalVolt; // local basing on field [power_supply]
        /// <summary>
        /// Selection type chosen at Init. UpdateOptions reads it to choose between the fixed limits
        /// of a normal selection and the size-based limits of a checking selection.
        /// </summary>
        zentaVio.Generic.eSelectionType selType;
        #endregion

        /// <summary>
        /// Builds a new engine that this class owns. The unit_code argument goes only to the
        /// ConfigEngine constructor, while base.unitCode is always set to ANLI. Because
        /// isEngineLinked ends up false, later calls may overwrite the engine's commercial code
        /// with whatever code they are asked about.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Both Init overloads fix the unit code to "ANLI". The curve, pump and rated-data
            // lookups all use this code.
            base.unitCode = "ANLI";
            selType = sel_type;

            // A new engine replaces any engine set by an earlier Init on the same instance. The
            // commercial code given here is written into it only after BindToMatches is set.
            base.unitConfig = new ConfigEngine(unit_code);
            // Checking selections bind the engine to matches. The engine-based Init below reads
            // the same flag back to recover the selection type.
            base.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            base.unitConfig.CommercialCode = commercial_code;
            // False marks the engine as owned by this class. GetUnitData, UpdateOptions and
            // GetEnvelopes test this flag before writing a commercial code into the engine.
            base.isEngineLinked = false;

            // Setup runs last in both overloads, so the temperature defaults and unit flags are
            // the same however the engine was supplied.
            Setup();
        }

        /// <summary>
        /// Attaches an engine that the caller has already configured. No commercial code is written
        /// here: the engine keeps whatever code its owner set. GetEnvelopes then falls back to the
        /// base envelopes whenever that code differs from the one it is asked for.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            base.unitCode = "ANLI";
            // This mapping yields only Checking or Normal. BindToMatches true gives Checking and
            // false gives Normal, which mirrors how the other overload sets the flag from the
            // selection type.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            
            base.unitConfig = engine;
            base.isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Writes the default, minimum and maximum temperatures and the unit flags. GetUnitData
        /// uses the defaults for its reference points, and calcWorkingModes copies them into both
        /// UnitInfo objects. UpdateOptions does not read these values; it writes its own limits
        /// onto the controls.
        /// </summary>
        private void Setup()
        {
            // Cooling air runs from -10 to 46, with 35 as the default. That default becomes the
            // cooling reference dry-bulb temperature in GetUnitData.
            base.COOLING_AIR_MIN = -10d;
            base.COOLING_AIR_MAX = 46;
            base.COOLING_AIR = 35;

            // Cooling water outlet runs from -6 to 20 with default 7. The temperature difference
            // runs from 3 to 10 with default 5. DT_MIN and DT_MAX reach the calculation as
            // cInfo.DT_min and cInfo.DT_max.
            base.COOLING_WATER_OUT_MIN = -6d;
            base.COOLING_WATER_OUT_MAX = 20d;
            base.COOLING_WATER_OUT = 7;
            base.COOLING_WATER_DT_MIN = 3d;
            base.COOLING_WATER_DT_MAX = 10d;
            base.COOLING_WATER_DT = 5;

            // Heating air runs from -20 to 42, default 7. calcWorkingModes copies the default into
            // hInfo.Air_temperature.
            base.HEATING_AIR_MIN = -20d;
            base.HEATING_AIR_MAX = 42d;
            base.HEATING_AIR = 7;

            // Heating water outlet runs from 20 to 60 with default 45. The difference keeps the
            // same 3 to 10 range and default of 5 as cooling, and all of these reach hInfo in
            // calcWorkingModes.
            base.HEATING_WATER_OUT_MIN = 20d;
            base.HEATING_WATER_OUT_MAX = 60d;
            base.HEATING_WATER_OUT = 45;
            base.HEATING_WATER_DT_MIN = 3d;
            base.HEATING_WATER_DT_MAX = 10d;
            base.HEATING_WATER_DT = 5;

            // UnitInfo is not declared here. These three values mark the family as air condensed,
            // serving both cooling and heating, and reversible on the gas side.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }
        /// <summary>
        /// Loads the unit for unitDS.CommercialCode and rates it when CalculateToo is true. With
        /// CalculateToo false the data is loaded or reused but not calculated, although the DCPX
        /// and ESEER steps below still run. It returns false on a size parse error, a failed
        /// rated-data load, leftover messages on the cached path, or any error message at the end.
        /// Warnings alone keep the result true.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Results are cached by commercial code. The same code skips reloading and only copies
            // the cached data back into unitDS, keeping the pumps already there. A new code
            // reloads everything.
            if (oldComCode == unitDS.CommercialCode)
            {
                // UpdateOptions and GetEnvelopes may have pointed the engine at another code since
                // the last load. So the cached path writes this code back before the calculation
                // reads engine keys such as size and plumbing.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Messages left in the cached data make the repeat call fail with those same
                    // messages, without recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message counts here, warnings included, unlike the final return, which
                    // looks only at errors. A cached unit that finished with only warnings
                    // therefore fails on its next calculated call.
                    if (ke.Messages.Count > 0)
                    {
                        // The caller's message list is replaced by ke's, so it carries the same
                        // messages the cached data held.
                        unitDS.Messages = ke.Messages;
                        // Returning here skips the DCPX adjustment, the ESEER step and the final
                        // assignment of ke to unitDS. The caller gets only the messages just
                        // assigned.
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke refers to the caller's data. The cache key is updated before
                // loading and cleared again when the size check or the load below fails.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                // A linked engine is driven by its owner, so its code is never overwritten here.
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size key is stored as UnitSize first. A parse problem shows only afterwards,
                // through the engine's Message tuple, whose third item holds the message type.
                ke.UnitSize = unitConfig.GetKey("size");
                // A size that cannot be parsed ends the load before ClearData. No calculation
                // message is added.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Data is cleared only after the size key is read, so a parse failure leaves the
                // earlier data untouched.
                ke.ClearData();

                // Both rate values come straight from the engine for this code, before the rated
                // data is loaded.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // power supply
                unitVolt = 400;
                nominalVolt = 400;
                // Power supply "M" selects 230 V for both the unit and the nominal voltage. Any
                // other value keeps 400 V.
                if (unitConfig.IsValue("power_supply", "M"))
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }

                // Rated data must load. Otherwise a non-clearable DataLoading message is added and
                // nothing else is set.
                if (!ke.LoadOldValues(unitCode, string.Empty, string.Empty))
                {
                    // The message goes into ke, which at this point holds the caller's data. The
                    // caller therefore sees why the load stopped, even though false is returned at
                    // once.
                    ke.Messages.Add(new Generic.CalculationMessage
                    {
                        message = Generic.eCalcMessages.DataLoading,
                        Clearable = false,
                    });
                    oldComCode = string.Empty;
                    // This exit leaves ke's data cleared and no results computed. The cache key is
                    // empty, so a retry with the same code reloads.
                    return false;
                }

                // Reference points come from the Setup defaults. Cooling inlet = 7 + 5 = 12 with
                // outlet 7. Heating inlet = 45 - 5 = 40 with outlet 45. Heating wet bulb = 7 - 1 =
                // 6.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;


                // drawing file
                if (unitConfig.IsSizeEqualToOrLessThan("026"))
                {
                    // Drawing file names depend on the size and on whether the technical-space
                    // dimensions hold data. Size 045 fails the first test and passes the second,
                    // so it gets FrontFans_Two.jpg, or FrontFans_Two_SP.jpg when
                    // IsTechnicalSpaceEmpty returns false. Size 101 passes neither test and gets
                    // the Square_InlineFans_Two name.
                    ke.GeneralData.Dimensions.DrawingName = $"FrontFans_One{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("080"))
                {
                    ke.GeneralData.Dimensions.DrawingName = $"FrontFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }

                // Pumps are loaded before calcWorkingModes runs, because the pump count decides
                // which K coefficient is used.
                loadPlumbingData();

                // resistance versions
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Coil values R and S set both weights to zero after the rated data and pumps
                    // have been loaded. These two versions therefore report no empty weight and no
                    // working weight.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // The calculation runs on both the cached and the fresh path whenever CalculateToo is
            // set.
            if (CalculateToo) calcWorkingModes();

            // DCPX is switched off for sizes 040 to 080 after the calculation. This matches the
            // cooling DCP envelope being hidden for those sizes.
            if ((DCPXon) && (unitConfig.IsSizeEqualToOrGreaterThan("040") && unitConfig.IsSizeEqualToOrLessThan("080")))
            {
                // This runs even when CalculateToo is false, so a DCPXon left over from an earlier
                // calculation is also cleared for those sizes.
                DCPXon = false;
            }

            // ESEER per ErP
            if (ke.CalculationRule == CalculationRules.EN14511_2013)
            {
                // ESEER is zeroed first. It stays zero if the curve file cannot be read or the
                // plumbing is not one of °, P or X.
                ke.GeneralData.Cooling.ESEER = 0;
                // Curve table 1 holds the ESEER values. calcWorkingModes reads table 2 for the K
                // coefficient.
                Generic.ISDIAGRAMS Diagrams;
                if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out Diagrams, "1", string.Empty))
                {
                    // The plumbing key picks the last index of the curve array: ° uses the NoPump
                    // column, P uses WithLowerPump and X uses WithHigherPump. The first two
                    // indices are EN14511 and Eurovent in every branch, so only the pump column
                    // changes.
                    var plumbing = unitConfig.GetKey("plumbing");
                    if (plumbing == "°")
                    {
                        ke.GeneralData.Cooling.ESEER = Diagrams.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eESEER.Eurovent, (int)Generic.ePlumbingRegulation.NoPump];
                    }
                    else if (plumbing == "P")
                    {
                        ke.GeneralData.Cooling.ESEER = Diagrams.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eESEER.Eurovent, (int)Generic.ePlumbingRegulation.WithLowerPump];
                    }
                    else if (plumbing == "X")
                    {
                        ke.GeneralData.Cooling.ESEER = Diagrams.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eESEER.Eurovent, (int)Generic.ePlumbingRegulation.WithHigherPump];
                    }
                }
            }

            // Whichever path ran, unitDS is assigned from ke, so the caller receives the data this
            // instance loaded and calculated.
            unitDS = ke;
            // Success depends only on error messages. Warnings alone still return true.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            // This family never offers part-load calculation.
            return false;
        }

        /// <summary>
        /// Writes limits onto three controls and resets any value outside the new limits to 0. For
        /// a checking selection of size 075, T_AIN gets -8 to 20, T_LWTOUT gets -17 to 42 and
        /// T_HLWT gets 30 to 60, so a T_HLWT value of 25 becomes 0. The checking branch also
        /// changes the engine's commercial code when the engine is not linked.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Each pair of variables feeds one control: the AIR pair goes to T_AIN, the HOT_WATER
            // pair to T_LWTOUT and the WATER pair to T_HLWT. def is the value written when a
            // current value falls outside its range.
            double MIN_AIR_TEMP = 0, MAX_AIR_TEMP = 0, MIN_WATER_TEMP = 0, MAX_WATER_TEMP = 0, MIN_HOT_WATER_TEMP = 0, MAX_HOT_WATER_TEMP = 0, def = 0;

            // Normal selection uses fixed limits for every size. Checking selection takes limits
            // from the size of the given commercial code.
            if (selType == Generic.eSelectionType.Normal)  // dual
            {
                // A normal selection gives T_AIN -8 to 20, T_LWTOUT -20 to 42 and T_HLWT 20 to 60,
                // whatever the size.
                MIN_AIR_TEMP = -8; MAX_AIR_TEMP = 20;
                MIN_HOT_WATER_TEMP = -20; MAX_HOT_WATER_TEMP = 42;
                MIN_WATER_TEMP = 20; MAX_WATER_TEMP = 60;
            }
            else
            {
                // Only a checking selection needs the size, so only this branch points an unlinked
                // engine at the given code before reading it.
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = commercial_code;
                }

                // Size is matched as an exact string. Any size not listed takes the default
                // limits.
                switch (unitConfig.GetKey("size"))
                {
                    // Sizes 025 and 101 share a narrower range. The hot-water maximum is 55
                    // instead of 60.
                    case "025": // with/without DCPX
                    case "101":
                        MIN_HOT_WATER_TEMP = -15; MAX_HOT_WATER_TEMP = 42;
                        MIN_WATER_TEMP = 20; MAX_WATER_TEMP = 55;
                        MIN_AIR_TEMP = -6; MAX_AIR_TEMP = 20;
                        break;

                    // Size 075 differs from the default only in the T_LWTOUT minimum, -17 instead
                    // of -20. That is the same lower air limit the 075 heating envelopes start
                    // from.
                    case "075": // with/without DCPX
                        MIN_HOT_WATER_TEMP = -17; MAX_HOT_WATER_TEMP = 42;
                        MIN_WATER_TEMP = 30; MAX_WATER_TEMP = 60;
                        MIN_AIR_TEMP = -8; MAX_AIR_TEMP = 20;
                        break;

                    // The default differs from the normal selection only in the T_HLWT minimum,
                    // which is 30 here instead of 20.
                    default:
                        MIN_HOT_WATER_TEMP = -20; MAX_HOT_WATER_TEMP = 42;
                        MIN_WATER_TEMP = 30; MAX_WATER_TEMP = 60;
                        MIN_AIR_TEMP = -8; MAX_AIR_TEMP = 20;
                        break;
                }
            }

            // The controls are indexed by eMinMaxValues, so the list must hold at least as many
            // entries as that enum's highest used index.
            control_item item = ctrls[(int)Generic.eMinMaxValues.T_AIN];

            //if X.9999 and more is shown, 5 decimals prevents this issue
            var valueToRound = Math.Round(item.value, 5);

            // An out-of-range value is replaced by def, which is 0, before the new limits are
            // written.
            if (item.value < MIN_AIR_TEMP || item.value > MAX_AIR_TEMP)
            {
                // Bounds are inclusive, so a value equal to the new minimum or maximum is kept.
                // The value is tested against the limits about to be written, not against the
                // control's old ones.
                item.value = def;
            }

            item.minimum_value = MIN_AIR_TEMP;
            item.maximum_value = MAX_AIR_TEMP;

            // The second control takes the HOT_WATER pair and follows the same order as the first:
            // check the value, then write the limits.
            item = ctrls[(int)Generic.eMinMaxValues.T_LWTOUT]; // HOT TEMP

            valueToRound = Math.Round(item.value, 5);

            if (item.value < MIN_HOT_WATER_TEMP || item.value > MAX_HOT_WATER_TEMP)
            {
                item.value = def;
            }

            item.minimum_value = MIN_HOT_WATER_TEMP;
            item.maximum_value = MAX_HOT_WATER_TEMP;

            // The third control takes the WATER pair. Its limits run from 20 or 30 up to 55 or 60,
            // depending on the selection type and the size.
            item = ctrls[(int)Generic.eMinMaxValues.T_HLWT]; // HOT TEMP

            valueToRound = Math.Round(item.value, 5);

            if (item.value < MIN_WATER_TEMP || item.value > MAX_WATER_TEMP)
            {
                item.value = def;
            }

            item.minimum_value = MIN_WATER_TEMP;
            item.maximum_value = MAX_WATER_TEMP;
        }


        /// <summary>
        /// Returns this unit's own envelopes for the requested mode. The DCP set point that
        /// loadEnvelopes also produces is discarded. An unlinked engine always takes the requested
        /// code first, so it always reaches the own-envelope branch.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // When an engine is linked, its code can differ from the one asked for. In that case
            // the base class supplies the envelopes instead of this unit's own.
            if (unitConfig.CommercialCode == commercialCode)
            {
                double NotUsed;
                return loadEnvelopes(mode, out NotUsed);
            }
            else
            {
                // The base lookup receives only the code and the mode.
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists every size and plumbing pair that the engine accepts, as tuples of the engine's
        /// unit code and a display string. Two search keys gate the list. The outer loop tries each
        /// size from the engine's size list and the inner loop tries each plumbing option, so with
        /// three plumbing options a size adds at most three entries.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retVal = new List<Tuple<string, string>>();
            // Both the heat-pump key and the standard-version key must be searched, or no units
            // are listed.
            if (!searchedKeys.Contains("air_heatpump"))
            {
                return retVal;
            }
            if (!searchedKeys.Contains("version-standard"))
            {
                return retVal;
            }

            // curCode is edited in place for each size and plumbing pair. Every other position
            // keeps the currently chosen options.
            var curCode = unitConfig.GetChosenOptions();
            var opts = unitConfig.ReadSizeList();
            foreach (var opt in opts)
            {
                // GetKeyIndex gives the position of the size within the option list. Only this
                // position and the plumbing position change between iterations.
                curCode[unitConfig.GetKeyIndex("size")] = opt;
                var lstPlumbing = unitConfig.GetKeyOptionList("plumbing");
                foreach (var plum in lstPlumbing)
                {
                    curCode[unitConfig.GetKeyIndex("plumbing")] = plum;

                    // CheckConfiguration judges the whole option list. A pair can therefore be
                    // rejected because of another position that still holds the currently chosen
                    // option.
                    if (unitConfig.CheckConfiguration(curCode))
                    {
                        // The listed name is the unit name followed by all code positions joined
                        // without separators.
                        var cCode = string.Join("", curCode.ToArray());
                        // Item1 is the engine's UnitCode, not the fixed unitCode field. Item2
                        // starts with the engine's UnitName.
                        retVal.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + cCode));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds the technical document from the last results in ke, so it reflects whatever
        /// GetUnitData last calculated. DCPXon fills two flag arguments and the third flag is
        /// always false. The connections, circuit and compressor counts, air exchanger number, pump
        /// count and hydro-kit figures all come from ke. The language and mSystem_converter are
        /// passed on as given.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // A null is returned before any calculation has loaded data or before Init has run.
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // A null plumbing key tells the document there is no hydraulic kit, which is the case
            // for the "°" option.
            return Generic.GetTechnicalDocument(
                language, unitConfig,
                "model",
                DCPXon, DCPXon, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature,
                ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Returns notes as FormattedText elements: the ACS note first when ACSon is set, then the
        /// accessory note when DCPXon is set. Both flags come from the latest calculation, after
        /// GetUnitData may have cleared DCPXon for sizes 040 to 080.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var retval = new List<baseElement>();
            if (ke == null)
            {
                // Unlike TechnicalDocument, a missing ke gives an empty list rather than null.
                return retval;
            }

            // Both notes appear only in the warning-only list. The full list returns empty for
            // this unit.
            if (warningOnly)
            {
                if (ACSon)
                {
                    retval.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "ACS_only", language)));
                }

                if (DCPXon)
                {
                    // The localized text is formatted with DCPX as its first argument, so any {0}
                    // placeholder in it receives that name.
                    retval.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return retval;
        }

        #region Calculations

        /// <summary>
        /// Builds one UnitInfo for cooling and one for heating from ke's rated data and the Setup
        /// defaults. It then checks the heating point against the ACS envelopes, runs AirToWater on
        /// ke, and copies back DCPXon and the messages. It reads data that the fresh path of
        /// GetUnitData loads, pumps included, so it depends on a successful earlier load.
        /// </summary>
        private void calcWorkingModes()
        {
            // D is filled from curve table 2 and read only when pumps are present.
            Generic.ISDIAGRAMS D;
            AirToWater.UnitInfo cInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo hInfo = new AirToWater.UnitInfo();

            Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out D, "2", string.Empty); // coeff K
            // Rated capacity, power and current come from ke.GeneralData as loaded by
            // LoadOldValues. The temperatures and DT limits come from the Setup defaults, not from
            // ke.
            cInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            cInfo.Power = ke.GeneralData.Cooling.Power;
            cInfo.Current = ke.GeneralData.Cooling.Current;
            cInfo.Air_temperature = COOLING_AIR;
            cInfo.WaterOut_temperature = COOLING_WATER_OUT;
            cInfo.DT = COOLING_WATER_DT;
            cInfo.DT_min = COOLING_WATER_DT_MIN;
            cInfo.DT_max = COOLING_WATER_DT_MAX;
            // With pumps present, the K coefficient comes from the standard no-pump curve values
            // instead of the exchanger's rated one.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {    // in presence of pump, we use the standard curve Kcoeff with user's CoolingDT (DB12538)
                // CalcKcoeff receives the standard capacity cast to int and the cooling K value,
                // both from the EN14511 no-pump column. The cast drops the fraction, so a capacity
                // of 12.8 is passed as 12.
                cInfo.Kcoefficient = Calculator.CalcKcoeff((int)D.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eCapacity.Standard, (int)Generic.ePlumbingRegulation.NoPump], D.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eKcoefficient.Cooling, (int)Generic.ePlumbingRegulation.NoPump]);
            }
            else
            {
                // Without pumps, cooling uses the exchanger's own Kcoefficient. Heating uses
                // Kcoefficient2 instead.
                cInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            // Both modes share the exchanger's minimum and maximum flow.
            cInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Cooling coefficients depend only on size. The heating ones below also depend on the
            // dry air temperature in ke.Results.
            cInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // loadEnvelopes also returns the DCP set point through its out parameter, so each mode
            // gets its own value.
            cInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, out cInfo.DCPsetpoint);

            hInfo.Capacity = ke.GeneralData.Heating.Capacity;
            hInfo.Power = ke.GeneralData.Heating.Power;
            hInfo.Current = ke.GeneralData.Heating.Current;
            hInfo.Air_temperature = HEATING_AIR;
            hInfo.WaterOut_temperature = HEATING_WATER_OUT;
            hInfo.DT = HEATING_WATER_DT;
            hInfo.DT_min = HEATING_WATER_DT_MIN;
            hInfo.DT_max = HEATING_WATER_DT_MAX;
            if (ke.Results.Heating.Pumps.Count > 0)
            {    // in presence of pump, we use the standard curve Kcoeff with user's HeatingDT (DB12538)
                // Built the same way as for cooling, with the heating K value taken from the same
                // no-pump column and the capacity again truncated to int.
                hInfo.Kcoefficient = Calculator.CalcKcoeff((int)D.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eCapacity.Standard, (int)Generic.ePlumbingRegulation.NoPump], D.Curv.C[(int)Generic.eStandardRegulation.EN14511, (int)Generic.eKcoefficient.Heating, (int)Generic.ePlumbingRegulation.NoPump]);
            }
            else
            {
                hInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            }
            hInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            hInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            hInfo.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            hInfo.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            hInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, out hInfo.DCPsetpoint);

            // Only envelopes tagged with "acs" are checked, including "acs dcp". ACSon is only
            // ever set to true here, never reset, so it stays true once any point falls inside.
            foreach (Envelope env in hInfo.envelopes)
            {
                // This test runs before c.Run(ke), so it uses the heating temperatures ke.Results
                // holds at that moment. These are the same values loadPolyData used to choose its
                // heating band.
                if (env.Tag.Contains("acs"))
                {
                    // The heating envelopes are tested with the point (air dry temperature, water
                    // outlet temperature). Heating points are therefore stored as (air, water).
                    ACSon |= env.Contains(new PointF((float)ke.Results.Heating.AirExchanger.DryTemperature, (float)ke.Results.Heating.WaterExchanger.OutletTemperature));
                }
            }

            // No second cooling or heating data set is passed, only the two mode descriptions with
            // both voltages.
            AirToWater c = new AirToWater(cInfo, null, hInfo, null, nominalVolt, unitVolt, ke.CalculationRule);
            // The calculator follows the same SkipStatusOnErrors setting as this object.
            c.SkipStatusOnErrors = this.SkipStatusOnErrors;
            // Run writes its results into ke. GetNotes and TechnicalDocument later read those
            // results.
            c.Run(ke);

            // DCPXon follows the run's result. GetUnitData may then clear it for sizes 040 to 080.
            DCPXon = c.IsDCPactive;
            // Calculation messages are appended after any message already in ke, such as the
            // PumpMissedMatch message added by loadPlumbingData.
            ke.Messages.AddRange(c.Messages);
        }

        /// <summary>
        /// Picks ten curve coefficients by size and curve type, then scales them by 1/1000. Cooling
        /// curves have one table per size. Heating curves for most sizes have three bands by dry
        /// air temperature; 040 heating capacity has four bands, and 101 has two, split at 2. Sizes
        /// 021, 026, 040, 045, 071, 075, 080 and 101 have tables.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Ten zeros stay in place when the size or the poly type matches nothing below. The
            // curve then evaluates to zero instead of failing.
            double[] defVals = new double[10]; // max polyCoeff length
            string size = unitConfig.GetKey("size");

            // Size is compared as an exact string taken from the engine.
            if (size == "021")
            {
                switch (unitType)
                {
                    // Cooling curves use a single table for the size, with no temperature band.
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1506.95370422157, 32.2039555433708, -21.0389500207241, -0.00704124008022408,
                                                    0.0103151940167557, 0.00269511067385499, 0.000272411422619673, 7.57627581653619e-05,
                                                    -0.000163457188835401, -1.90951825336901e-05
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    494.673823896617, 4.73113304739074, 13.3715267369626, -0.00303501150136744,
                                                    -0.000832301507289461, 0.00556943947120793, 0.000151651940604921, -1.34074748028877e-05,
                                                    1.56852864529317e-05, -6.42056744175811e-05
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        // The heating tables are chosen by the dry air temperature that ke.Results
                        // already holds when this runs. calcWorkingModes loads them before
                        // c.Run(ke), so the band comes from the values present before the run. The
                        // bands are: below -7, from -7 up to below 7, and 7 or above.
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    1381.49083773566, -20.7629655918171, -39.0464411702559, -3.12998778921925,
                                                    -0.00137436572568071, 0.748202421986781, -0.0754985754986683, -0.000835164851413078,
                                                    -0.000231958735497742, -0.00498148148024966
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    1198.6758994741, 4.07681191990889, -26.3982248679305, 4.51544973544855,
                                                    0.135876010773716, 0.495396825401162, 0.38293650793663, -0.037206349206325,
                                                    -0.00401617250665299, -0.00331481481484485
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    803.126984829338, 60.1428583160102, 0.556084289037077, -1.58367350551056,
                                                    -1.14162980025678e-08, -0.121269834009211, 0.0163265306122469, 7.60481039783803e-10,
                                                    -2.70864031920284e-10, 0.000740740739220095
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        // The absorbed-power tables use the same three bands as capacity. At a dry
                        // temperature of -7 both curves take the middle table, because -7 is not
                        // below -7.
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    783.090593184515, -4.96012790856821, -14.8745321854985, -0.781117232002822,
                                                    0.0111630969221675, 0.535462610164887, -0.0181623932729385, 0.000263736513301203,
                                                    -5.89108784476966e-05, -0.00314814479273971
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    765.19013228883, -11.7860237578186, -13.1820026463855, -0.849417989423075,
                                                    0.321084905581316, 0.499801587320252, 0.122089947090361, 0.0366349206350218,
                                                    -0.00107142857059295, -0.00292592592605545
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    603.291835917686, 7.60994959328924, -7.15012022656792, -0.236519258720617,
                                                    0.00550290649877778, 0.454808507841597, 0.00249670963955271, -0.000116153182567708,
                                                    5.83884061448106e-06, -0.00268518518683896
                                                };
                        }
                        break;
                }
            }
            else if (size == "026")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1516.22135689275, 30.32644878434, -20.6210174120906, 0.00449839484599302, -0.00309202428396122,
                                                    -0.00847985512047545, -0.000259125431817524, -1.75971229807818e-05, 5.83224803823849e-05, 7.60446985877199e-05
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    464.548582287243, 9.4975347893778, 13.0331923270423, -0.000122117287779345, 0.00744360275268493,
                                                    0.0138213637386035, -5.38300357432944e-05, 1.91914085807937e-05, -0.000111215468184097, -0.000126761531676278
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    1114.69422962648, -17.1769385371465, -25.3370706373977, -2.73496947514407, -0.00381058041845652,
                                                    0.499075437636916, -0.0678062678062447, -0.00224175823806647, -0.000589101627059916, -0.0034074074072612
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    943.16613591387, 9.37148847095431, -13.101984292918, 4.44031748100436, -0.0871630728347472,
                                                    0.243252901133798, 0.411507936507922, -0.031492063913961, -0.00171832884035841, -0.0016481407084034
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    896.251455650698, 48.4159748415927, -0.151084210092681, -1.53581136611139, 0.324295414574495,
                                                    -0.211904350751047, 0.0150138662747619, -0.000800136060999247, -0.00293365951463853, 0.00217178117510932
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    570.192242614631, -14.7038269165725, -5.15172219299215, -1.00876984126582, 0.304875608966333,
                                                    0.392639502633533, -0.0100071225072254, 0.0123956043954508, 0.000449189984821796, -0.00224074074145204
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    631.420105807096, -3.15472945901406, -9.37624338539176, 1.30370370370454, 0.078928571389982,
                                                    0.485317460299232, 0.051322751322603, -0.0177777777777955, 0.00173180593032094, -0.00285185185172414
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    637.294761498387, 8.48818061132011, -9.29092070007114, -0.244594458214346, 0.00110495926227245,
                                                    0.489378919835902, 0.00255220969506554, -4.42964492887021e-05, 1.16776922721373e-05, -0.00281481481587813
                                                };
                        }
                        break;
                }
            }
            else if (size == "040")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1076.90721232431, 45.139701178113, -18.2955435544323, 0.00357636798023738, -0.383265704688696,
                                                    0.582828209054623, -0.0001764067222312, -1.59854557123344e-05, 0.00453087462150764, -0.00989094353494647
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    692.340422548459, -5.82168146962627, 8.73003399735688, -0.00225822345002897, 0.519608214410052,
                                                    -0.126072015595848, 5.52740961227163e-05, 4.44694527105992e-05, -0.00616933119905197, 0.002948588103109
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        // Size 040 splits heating capacity into four bands: below -7, below 7,
                        // below 20, and 20 or above. A dry temperature of 15 therefore takes the
                        // third table.
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    888.022157741305, -4.35156319586321, -4.34434010533238, -2.16219780218347, -0.138322589791307,
                                                    -0.00482736045675496, -0.0512820512820325, 0.000175824175536312, 0.00149116347573755, 9.25925923108746e-05
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    937.468412733958, 16.4095163206943, -6.65054497586724, 3.51841269841373, -0.140660377290624,
                                                    0.0486507937003632, 0.29484126984126, -0.0256507936508161, -0.000121293801254049, -0.000296296296642431
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 20)
                        {
                            defVals = new double[] {
                                                    1266.44676358162, 12.2920597652404, -10.4998087380134, -1.17313138359378, 0.289058256702108,
                                                    0.0828551894695801, 0.0298104673104458, -0.00137642326139731, -0.00262000163558121, -0.000592592593097582
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    1812.51075733739, -94.0663663259641, -1.24699543204407, 4.22923410742153, 0.0511943369706699,
                                                    -0.073334562661748, -0.0526322336666031, 0.00291280148433156, -0.00219043151922409, 0.000500000006073881
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        // The absorbed-power curve for 040 keeps three bands. At 25, capacity
                        // takes its fourth table while power takes its third, the one for 7 or
                        // above.
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    521.523187833692, -17.9508052548334, -0.51517136599102, -1.40707876583938, 0.364892541408925,
                                                    0.302549563571771, -0.0193376069157587, 0.0125714287484831, -0.000132548369505807, -0.00179629391981315
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    508.717618926677, -4.96564340723059, 0.288158738068526, 0.934285714288257, 0.227998652334323,
                                                    0.292738095069031, -0.00965608465544784, -0.0180317460318003, 0.000235849056148379, -0.00172222222103981
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    1191.46052659719, -6.05980033766366, -42.4082719573308, -0.0888714428493498, 0.40922005637252,
                                                    1.18372721928482, 0.00202657188857943, -0.0013881425778317, -0.00378910107301773, -0.00779326562341649
                                                };
                        }
                        break;
                }
            }
            else if (size == "045")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1330.69851907548, 10.8478276304704, -29.8717946775025, 0.00749144510291644, 0.938695263309572,
                                                    0.782362804027407, -0.000389596749107635, -2.54739858723254e-05, -0.0110861874113285, -0.0109011861913642
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    753.725393368804, -8.69803239138436, 6.87589274865166, -0.000539931740339142, 0.793883333292968,
                                                    -0.180786209891988, -5.77773577001451e-05, 3.47321957107743e-05, -0.00941267218934681, 0.00418174041247759
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    1095.85503660741, -3.25499593016989, -17.0998329081103, -2.08023504273832, -0.135534723003081,
                                                    0.241663802948217, -0.0531695156695134, -0.00307692307685284, 0.000522827687731246, -0.00140740740720167
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    901.957460057711, -12.3921408605669, -4.81191003588947, 1.89079365080017, 0.974609164421774,
                                                    0.0182936504291345, 0.291931216931226, 0.00838095238081598, -0.010673854447453, -0.000129629627075333
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    678.639719053844, 22.3547715999134, 16.2969977978685, -0.686771653300701, -0.246145186664828,
                                                    -0.314609986016298, 0.0110889110888663, -0.00134198941499014, 0.00342059166937832, 0.00135185184793258
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    287.040357643283, -16.6039356679679, 14.5963016931839, -0.801742999602392, 0.537914901535822,
                                                    0.000485380116147377, 0.00274216510072631, 0.0192967036167436, 4.41817099726822e-05, 4.31344701445152e-09
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    263.904605166283, -6.87920534569249, 15.1012345206278, 1.26910052747437, 0.340849056375764,
                                                    0.00142864751184071, -0.0399470899463826, -0.027809523776364, 0.000471698115606512, -5.30066977922877e-10
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    267.705192265808, 1.20293498810803, 15.7946472461446, -0.0661635923782765, 0.00919738630884122,
                                                    0.00758098706948823, 0.0010675832104457, -0.000147722077045074, -3.21136627224219e-05, -1.8518519163466e-05
                                                };
                        }
                        break;
                }
            }
            else if (size == "071")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1452.95988939048, 39.7589723053077, -20.8612669203318, -0.00859763865768198, -0.00103388343423589,
                                                    -0.000951036963090556, 0.000328058662305829, 6.02701565490467e-05, 1.10543970417097e-05, 2.00117796944281e-06
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    477.306395552542, 5.78911221595421, 14.2675056671457, 0.00243882769456708, -0.00291169677872323,
                                                    -0.0211652600793391, -8.64794461296652e-05, -6.20515821900305e-05, 3.87986582086161e-05, 0.000203661692052167
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    968.796128959137, -7.2818385623043, -7.24513534565755, -2.10827533526507, 0.0479431288707468,
                                                    0.047825233114999, -0.0486823361824205, -4.39560547602786e-05, -0.00192930780635586, -0.000277777777340524
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    637.375959494942, 18.9818813197844, 14.4539991198593, 3.57657919149712, 0.0051543023985581,
                                                    -0.404107513240185, 0.137929601780222, -0.0264061812127787, -0.00239036549526286, 0.00286063169177958
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    872.701776782841, 53.7902289034116, -0.0682519905460651, -1.48940332887199, 0.142289829188355,
                                                    -0.14897063493035, 0.016718995290433, -0.0027860887221015, 0.00033281432601052, 0.000851851866778556
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    -46.265079618385, -41.4002283282767, 26.3241425350228, -1.74862026906908, 1.17969179808211,
                                                    -0.0903518244526998, -0.0475783475783408, 8.79120973675938e-05, -0.0112260677464915, -0.000203703704566669
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    213.394735435117, 14.7997803739329, 15.1543624348322, -0.639259259272302, -0.783584905685542,
                                                    0.058134920614086, 0.0947089947092876, 0.028000000000267, 0.0100000000002637, -0.000703703703558309
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    749.738241971994, 10.9309797461411, -18.8749827949661, -0.264207665460681, -0.0974956934153859,
                                                    0.737828921280884, 0.00196034124604179, 0.00156208136291665, -1.26508286766499e-05, -0.00466666666482089
                                                };
                        }
                        break;
                }
            }
            else if (size == "075")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1481.42621873829, 35.6075062849649, -20.8615856072101, -0.00163122348632817, 0.000704175543890077,
                                                    -0.000531662444121447, 9.78219060375097e-05, -3.85369677838297e-05, -8.72912939535844e-06, -3.42184687182513e-06
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    469.660582581411, 7.66589217071146, 13.6923341252282, -0.000154420241492538, 0.00521919921736682,
                                                    -0.00463071379681236, 8.43493380672998e-05, -4.59501752544759e-05, -7.11885436029963e-05, 4.9326703558518e-05
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    1011.99129971572, -21.832538445859, -16.317877586079, -2.85726800981297, 0.275886937830352,
                                                    0.317969235780754, -0.068981481481529, -0.000483516482603526, -0.00413843888076715, -0.00253703703687791
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    768.123041575091, 8.02743844263848, 0.292378356098998, 4.50306878307256, -0.000943400024564061,
                                                    -0.0325793661308084, 0.370105820105772, -0.0383492063492869, -0.00245283014893429, -3.70370296881217e-05
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    858.199407783753, 37.5801711611253, 4.73724405549487, -0.897804913311841, 0.0357441802794513,
                                                    -0.206348017012679, 0.00970140970141474, -0.003016925848367, 0.00161930712354848, 0.00101851851889891
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    250.282894078245, -6.89195653753262, 17.6459646717299, -1.39100122098204, -0.204772516200853,
                                                    -0.144336442420205, -0.0411680911679588, -0.00382417582447949, 0.00262886597990851, 0.00181481481443351
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    -117.002962930477, -5.1474618123829, 42.6478359767132, -0.311957671953122, 0.109420485066539,
                                                    -0.672658730113458, 0.0988095238091163, 0.0214603174602211, 0.000256064691164457, 0.00542592592561035
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    504.066753644814, 9.8378337513465, -1.47469560149143, -0.290194860187426, -0.00685365629918735,
                                                    0.325357034727484, 0.00252406323837121, 0.00097622793844133, -0.000569287659725548, -0.00157407407421221
                                                };
                        }
                        break;
                }
            }
            else if (size == "080")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1501.48578902459, 31.705630254751, -20.1062651645955, -0.00484357576915057, -0.00392076841960342,
                                                    -0.0241122295050914, 0.000168698669436532, 3.98139560697634e-05, 6.49829196238049e-05, 0.000232197551485912
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    459.65164701667, 8.01886403223425, 14.4721133087965, -0.00363476127099476, -0.00190189022592647,
                                                    -0.0273500068644848, 0.000253048003513322, -4.57322467888783e-05, 2.07751566503666e-05, 0.000262856793443637
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    915.158266597127, -15.7169831614956, -10.0971192223339, -3.00586385836127, -0.0804898040281245,
                                                    0.16001595480132, -0.0786680911680918, -0.0042197802198358, -0.000821060382742645, -0.00111111111085944
                                                };

                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    659.200291068508, 5.46283068749532, 7.15975925513865, 4.66232804232075, 0.204737196779545,
                                                    -0.189841269753404, 0.368518518518639, -0.0427936507934986, -0.0060444743936761, 0.00124074074012711
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    809.953127409479, 19.0239894838757, 12.4098217094727, -0.262688675082419, -0.0291749930096119,
                                                    -0.321064184105395, 0.0033038390181291, -0.00541791177353957, 0.00385655897166441, 0.00129629629663224
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        if (ke.Results.Heating.AirExchanger.DryTemperature < -7)
                        {
                            defVals = new double[] {
                                                    323.534136791981, -20.8935265131264, 7.11474011398047, -0.834877899960241, 0.731576866462619,
                                                    0.260674603256195, -0.00519943020152171, 0.0122637362640133, -0.00500000000025279, -0.00251851851910735
                                                };
                        }
                        else if (ke.Results.Heating.AirExchanger.DryTemperature < 7)
                        {
                            defVals = new double[] {
                                                    -171.680608428789, 4.56357192541636, 40.4373465584594, 1.11291005290056, -0.220370619848097,
                                                    -0.481150793600088, 0.0220899470905889, -0.0172698412696458, 0.00480458220922137, 0.00296296296260974
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    381.450471386597, 8.65161095712052, 6.34788115736673, -0.205538185156019, -0.0678401649063968,
                                                    0.199832511229266, 0.0039650825365387, -0.00375176884256558, 0.00317341378029021, -0.0015740740718113
                                                };
                        }
                        break;
                }
            }
            else if (size == "101")
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        defVals = new double[] {
                                                    1175.04458672504, 39.5615098371522, -12.2044983187683, -0.181768930751792, 0.0148549125258165,
                                                    -0.0272673656347324, 0.0130191080848988, -2.6538550892939e-05, -0.000213998544373999, 0.000258075258179496
                                                };
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                        defVals = new double[] {
                                                    589.661495290522, -19.7650678019035, 0.994650270542884, -0.0448071833592791, 1.62164726381144,
                                                    0.291928862302805, 0.00037188688740118, 0.00121432505573972, -0.0195913408225915, -0.00168997669520615
                                                };
                        break;

                    case Generic.ePolyType.HeatingCapacity:
                        // Size 101 uses only two heating bands, split at a dry temperature above 2
                        // versus 2 or below, unlike the -7/7 split of the other sizes.
                        if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
                        {
                            defVals = new double[] {
                                                    899.460484560276, 81.3554151152973, -8.89160357550189, -4.99497698833206, 0.441748228805226,
                                                    0.030559883470977, 0.0991666666669915, -0.0027964819186708, -0.00363162939660666, 6.99617476453044e-05
                                                };

                        }
                        else
                        {
                            defVals = new double[] {
                                                    881.246175293353, 51.5744876259718, -3.74806574895046, 3.64966845539455, -0.679827724962796,
                                                    -0.0339579138846452, 0.0858010725669241, -0.0268931025670295, 0.00100247249361608, 0.000408059867151971
                                                };
                        }
                        break;
                    case Generic.ePolyType.HeatingAbsorbed:
                        // Same split as capacity. A dry temperature of exactly 2 takes the second
                        // table, because the test is strictly above 2.
                        if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
                        {
                            defVals = new double[] {
                                                    405.954811703511, 6.68582267287115, 5.17490299115434, -0.673795057860599, 0.248591514014821,
                                                    0.25345735966727, 0.0159686609701357, -0.00330318749055099, -0.00114810182265414, -0.00252774981398515
                                                };
                        }
                        else
                        {
                            defVals = new double[] {
                                                    361.463212877125, 7.32402437270083, 8.70632406858629, 0.733310468981981, -0.0528287185667414,
                                                    0.184998938817329, 0.00950854700824677, -0.0110904918621792, -0.00134378796432877, -0.00200939534366119
                                                };
                        }
                        break;
                }
            }

            // Every table holds ten fitted coefficients, and all ten are divided by 1000 before
            // use (1506.95370422157 becomes 1.50695370422157). A size with no table returns the
            // ten zeros from the default array. Any new table must have at least ten entries, or
            // this loop throws IndexOutOfRangeException.
            for (int idx = 0; idx <= 9; idx++)
            {
                defVals[idx] = defVals[idx] / 1000;
            }

            return defVals;
        }

        /// <summary>
        /// Each call builds new Envelope objects, so callers may change them freely. A heating size
        /// not listed below returns an empty list.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, out double DCPsetpoint)
        {
            var retval = new List<Envelope>();
            // This first Envelope is replaced before anything is added, so each returned envelope
            // is a fresh object.
            var env = new Envelope();
            if (operationMode == Generic.eCalcWhere.Cooling)
            {
                // The cooling set point is 20 for every size. Only the heating branch changes it.
                DCPsetpoint = 20;
                // Size 101 gets its own cooling shapes. Every other size gets the second pair,
                // including sizes that have no heating envelopes.
                if (unitConfig.IsSizeEqualTo("101"))
                {
                    //								std: minAIN, Tamb,		425,		max,		Therm,		minW
                    env = new Envelope();
                    // Six-point standard shape for 101. Taking each pair as (first, second), the
                    // point (0, 30) lies inside: at 0 the lower edge is at 20, and the upper edge,
                    // from (-6, 35) to (4, 46), is at 35 + 11 × 0.6 = 41.6.
                    env.Add(-6f, 20f);
                    env.Add(-6f, 35f);
                    env.Add(4f, 46f);
                    env.Add(9f, 46f);
                    env.Add(20f, 37f);
                    env.Add(20f, 20f);
                    env.LocalizationTag = "std";
                    env.Type = Envelope.EnvelopeType.Standard;
                    retval.Add(env, operationMode);
                    //								DCP env minW,1				minW,1					MW2				min
                    env = new Envelope();
                    // Rectangle from -6 to 20 in the first coordinate and -10 to 20 in the second.
                    // It meets the standard shape along the line at 20.
                    env.Add(-6f, -10f);
                    env.Add(-6f, 20f);
                    env.Add(20f, 20f);
                    env.Add(20f, -10f);
                    env.LocalizationTag = "dcp";
                    env.Type = Envelope.EnvelopeType.LowTemperature;
                    retval.Add(env, operationMode);
                }
                else
                {
                    //								std: minAIN, Tamb,		425,		max,		Therm,		minW
                    env = new Envelope();
                    // Standard shape for the other sizes. It starts from -8 instead of -6, with
                    // its top corners at (-8, 42), (-4, 46), (10, 46) and (20, 42).
                    env.Add(-8f, 20f);
                    env.Add(-8f, 42f);
                    env.Add(-4f, 46f);
                    env.Add(10f, 46f);
                    env.Add(20f, 42f);
                    env.Add(20f, 20f);
                    env.LocalizationTag = "std";
                    env.Type = Envelope.EnvelopeType.Standard;
                    retval.Add(env, operationMode);
                    //								DCP env minW,1				minW,1					MW2				min
                    env = new Envelope();
                    // Rectangle from -8 to 20 and -10 to 20, joined to the standard shape along
                    // the line at 20.
                    env.Add(-8f, -10f);
                    env.Add(-8f, 20f);
                    env.Add(20f, 20f);
                    env.Add(20f, -10f);
                    env.LocalizationTag = "dcp";
                    env.Type = Envelope.EnvelopeType.LowTemperature;
                    // For sizes 040 to 080 the cooling DCP envelope is still added, but it is
                    // hidden.
                    if (unitConfig.IsSizeEqualToOrGreaterThan("040") && unitConfig.IsSizeEqualToOrLessThan("080"))
                    {
                        // Hide is set before the envelope is added, so it goes into the list
                        // already marked hidden. It is hidden, not left out.
                        env.Hide = true;
                    }
                    retval.Add(env, operationMode);
                }
            }
            else
            {
                // The heating set point is 20 unless a size below lowers it to 15 (045 and 080).
                DCPsetpoint = 20;
                // A size with no case here leaves the heating list empty. calcWorkingModes then
                // finds no acs envelope and leaves ACSon as it was.
                switch (unitConfig.GetKey("size"))
                {
                    case "021":
                    case "026":
                        // Standard heating shape for 021 and 026: eight points, air from -20 to 42
                        // and water from 30 to 60. At -20 air it covers water 35 to 48, and the
                        // ACS shape sits directly above that, from 48.
                        env = new Envelope();
                        env.Add(-20f, 35f);
                        env.Add(-20f, 48f);
                        env.Add(0f, 60f);
                        env.Add(20f, 60f);
                        env.Add(35f, 55f);
                        env.Add(42f, 55f);
                        env.Add(42f, 30f);
                        env.Add(-10f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //							Post trattamento
                        env = new Envelope();
                        // Four-point DCP shape between air 20 and 42 and water 55 to 60. It lies
                        // above the standard shape's sloping edge from (20, 60) through (35, 55).
                        // It has no Tag, so it never sets ACSon.
                        env.Add(20f, 60f);
                        env.Add(35f, 60f);
                        env.Add(42f, 55f);
                        env.Add(35f, 55f);
                        env.LocalizationTag = "dcp";
                        env.Type = Envelope.EnvelopeType.HighTemperature;
                        retval.Add(env, operationMode);
                        //							ACS
                        env = new Envelope();
                        // ACS shape above the standard left edge from (-20, 48) to (0, 60). The
                        // point (-20, 50) lies on its left side, between 48 and 54 and above the
                        // standard limit of 48, so a heating point there sets ACSon.
                        env.Add(-20f, 48f);
                        env.Add(-20f, 54f);
                        env.Add(-10f, 60f);
                        env.Add(0f, 60f);
                        // Tag is what calcWorkingModes matches on. LocalizationTag only selects
                        // the displayed text.
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        //							ACS + Post trattamento
                        env = new Envelope();
                        // Triangle in the top-right corner, air 35 to 42 and water 55 to 60, next
                        // to the DCP shape.
                        env.Add(35f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 55f);
                        // "acs dcp" contains "acs", so this area also turns ACSon on.
                        env.Tag = "acs dcp";
                        env.LocalizationTag = "acs dcp";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    case "040":
                        // Size 040 has no DCP heating shape. The standard top runs flat at 60 from
                        // air 0 to 42.
                        env = new Envelope();
                        env.Add(-20f, 35f);
                        env.Add(-20f, 48f);
                        env.Add(0f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 30f);
                        env.Add(-10f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //							ACS
                        env = new Envelope();
                        // ACS shape fitted above the standard edge from (-20, 48) to (0, 60),
                        // reaching up to 50 at -20 air.
                        env.Add(-20f, 48f);
                        env.Add(-20f, 50f);
                        env.Add(-5f, 60f);
                        env.Add(0f, 60f);
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    case "045":
                        DCPsetpoint = 15;
                        //							Std
                        env = new Envelope();
                        // The standard left slope starts lower, at (-20, 45), and reaches 60 only
                        // at air 5. The ACS shape below covers the area just above that slope.
                        env.Add(-20f, 35f);
                        env.Add(-20f, 45f);
                        env.Add(5f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 30f);
                        env.Add(-10f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //							ACS
                        env = new Envelope();
                        env.Add(-20f, 45f);
                        env.Add(-20f, 50f);
                        env.Add(-4f, 60f);
                        env.Add(5f, 60f);
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    case "071":
                        //							Std
                        env = new Envelope();
                        // Standard shape for 071. It starts at water 40 at -20 air and climbs
                        // through (-12, 55) to (-5, 60).
                        env.Add(-20f, 40f);
                        env.Add(-20f, 45f);
                        env.Add(-12f, 55f);
                        env.Add(-5f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 30f);
                        env.Add(-10f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //							ACS
                        env = new Envelope();
                        // Five-point ACS shape that closes back on the standard shape at (-12,
                        // 55), covering the area above its upper left slope.
                        env.Add(-20f, 45f);
                        env.Add(-20f, 50f);
                        env.Add(-10f, 60f);
                        env.Add(-5f, 60f);
                        env.Add(-12f, 55f);
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    case "075":
                        //							Std
                        env = new Envelope();
                        // Air starts at -17, the same minimum UpdateOptions sets on T_LWTOUT for
                        // size 075 in a checking selection.
                        env.Add(-17f, 35f);
                        env.Add(-17f, 42f);
                        env.Add(-10f, 53f);
                        env.Add(-2f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 30f);
                        env.Add(-7f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //								DCP
                        env = new Envelope();
                        // Triangle in the top-right corner, from air 20 to 42 and water 55 to 60.
                        env.Add(20f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 55f);
                        // This DCP envelope stays in the list for checking but is hidden from
                        // display.
                        env.Hide = true;
                        env.LocalizationTag = "dcp";
                        env.Type = Envelope.EnvelopeType.HighTemperature;
                        retval.Add(env, operationMode);
                        //							Acs
                        env = new Envelope();
                        env.Add(-17f, 42f);
                        env.Add(-17f, 50f);
                        env.Add(-7f, 60f);
                        env.Add(-2f, 60f);
                        env.Add(-10f, 53f);
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    case "080":
                        DCPsetpoint = 15;
                        //							Std
                        env = new Envelope();
                        // Standard shape for 080 starts at air -15. Its bottom edge at water 30
                        // runs from air -5 to 42.
                        env.Add(-15f, 35f);
                        env.Add(-15f, 40f);
                        env.Add(-10f, 50f);
                        env.Add(0f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 30f);
                        env.Add(-5f, 30f);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //							DCP
                        env = new Envelope();
                        // Hidden triangle from air 15 to 42 and water 53 to 60.
                        env.Add(15f, 60f);
                        env.Add(42f, 60f);
                        env.Add(42f, 53f);
                        env.Hide = true;
                        env.LocalizationTag = "dcp";
                        env.Type = Envelope.EnvelopeType.HighTemperature;
                        retval.Add(env, operationMode);
                        //							ACS
                        env = new Envelope();
                        // Eight-point ACS shape that reaches down to air -20, left of the standard
                        // shape's -15 limit. The point (-18, 42) lies inside it: at -18 the lower
                        // edge from (-15, 35) to (-20, 40) is at 38, and the upper edge from (-20,
                        // 45) to (-12, 55) is at 47.5.
                        env.Add(-20f, 40f);
                        env.Add(-20f, 45f);
                        env.Add(-12f, 55f);
                        env.Add(-5f, 60f);
                        env.Add(0f, 60f);
                        env.Add(-10f, 50f);
                        env.Add(-15f, 40f);
                        env.Add(-15f, 35f);
                        env.Tag = "acs";
                        env.LocalizationTag = "acs";
                        env.Type = Envelope.EnvelopeType.HighTemperature;//change DB12521 from Standard
                        retval.Add(env, operationMode);
                        break;

                    // Size 101 has no ACS envelope, so ACSon is never set for it.
                    case "101":
                        // LW
                        env = new Envelope();
                        // Air runs from -15, matching the T_LWTOUT minimum that UpdateOptions
                        // gives size 101 in a checking selection.
                        env.Add(-15, 20);
                        env.Add(-15, 40);
                        env.Add(-10, 55);
                        env.Add(20, 55);
                        env.Add(20, 30);
                        env.Add(10, 20);
                        env.LocalizationTag = "std";
                        env.Type = Envelope.EnvelopeType.Standard;
                        retval.Add(env, operationMode);
                        //								DCP
                        env = new Envelope();
                        // Rectangle from air 20 to 42 and water 30 to 55, next to the standard
                        // shape along air 20. Unlike the 075 and 080 DCP shapes, it is not hidden.
                        env.Add(20, 30);
                        env.Add(20, 55);
                        env.Add(42, 55);
                        env.Add(42, 30);
                        env.LocalizationTag = "dcp";
                        env.Type = Envelope.EnvelopeType.HighTemperature;
                        retval.Add(env, operationMode);
                        break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Loads pumps for the current plumbing option into both modes and raises FLA and LRA by
        /// each pump's maximum input current. It runs on the fresh path of GetUnitData after
        /// unitVolt is set, because the voltage is part of the pump lookup. It runs before
        /// calcWorkingModes, which counts the pumps.
        /// </summary>
        private void loadPlumbingData()
        {
            // The "°" plumbing loads no pumps and adds no missing-pump message.
            if (unitConfig.IsValue("plumbing", "°")) // noPlum
            {
                return;
            }

            // Pumps are looked up by unit code, size, plumbing option and voltage. The two middle
            // arguments are passed as null.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own deep copy, so changes to one mode's pumps do not alter the
            // other's.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // since on ANLIs HP there's a possibility of pump also for heating pumping, the load data should be recalculated! (evit. pump is included in heating pump!)
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to ratings that are already above zero. A zero FLA or
                // LRA stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    // For example, an FLA of 30 with two pumps of 2.5 each becomes 35, and LRA
                    // grows the same way. Only the cooling list is walked, so each pump is counted
                    // once.
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }
            // A pumped plumbing option that yields no pumps adds a non-clearable PumpMissedMatch
            // message. That message can make GetUnitData return false.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false,
                });
            }
        }


        #endregion

    }
}
