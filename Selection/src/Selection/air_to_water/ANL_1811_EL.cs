/*
 * Adapts an evaporator-less air-condensed unit to the selection engine. It parses the commercial
 * code, loads technical data, adjusts weights and charges for remote-coil versions, and runs a
 * cooling-only calculation. Unlike the heat pump classes it has no water side, pumps or part load,
 * and its capacity and power polynomials are fixed in code rather than loaded. Init must run
 * before GetUnitData, which fills and caches the shared ke dataset by commercial code.
 * calcWorkingModes then sets DCPXon, which TechnicalDocument and GetNotes read.
 */
using System;
using System.Collections.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using PageDocument;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    class ANL_1811_EL : _Base
    {
        /// <summary>
        /// Commercial code of the last dataset loaded without error. It is emptied on failure so
        /// that the next GetUnitData call reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        #region Init & I/O Validations
        /// <summary>
        /// Set from the power_supply key ("M" gives 230, any other value 400), and both values go
        /// to AirToWater.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        eSelectionType selType;
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Only the ".UE" suffix is stripped, and only from unitCode; the engine gets the
            // untouched unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // The rating point is 35 air and 5 evaporating, with evaporating accepted from -8 to
            // 15. There are no water limits because the unit has no water exchanger.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 46.0;
            COOLING_AIR = 35.0;

            COOLING_EVAPORATING_MIN = -8.0;
            COOLING_EVAPORATING_MAX = 15.0;
            COOLING_EVAPORATING = 5.0;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.EvaporatorLess;
            UnitInfo.DisableEN14511 = true;
        }


        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // A repeat call with the same code skips the load, copies data back and recalculates
            // if asked. Messages left in ke abort the call with false.
            if (oldComCode == unitDS.CommercialCode)
            {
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
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                { unitConfig.CommercialCode = ke.CommercialCode; }
                ke.UnitSize = unitConfig.GetKey("size");

                // A parse error returns false and clears oldComCode, so the code is parsed again
                // next time.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }
                ke.ClearData();

                // Rates are copied from the engine after ClearData, so the clear does not wipe
                // them.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Define nominal values of volts
                if (unitConfig.GetKey("power_supply") == "M")
                { unitVolt = 230; nominalVolt = 230; }
                else
                { unitVolt = 400; nominalVolt = 400; }

                // Search unit's dimensions and technical data by its 3 main parameters
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), 
                                    @"" /* plumbing */, @"" /* pressure_loss */, 
                                    @"" /* no_silenced */, @"" /* technological_package */, 
                                    @"" /* anti_vibrational_mounts */, unitConfig.GetKey("power_supply"), 
                                    @"" /* accessories_hydraulics */, @"" /* allowance */, @"" /* anti_condensation */))
                {
                    // A failed lookup forgets the code, so the next call does not reuse a partly
                    // filled ke.
                    oldComCode = string.Empty;
                    return false;
                }

                // Add air working parameters of the unit
                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                // Chose drawing to show
                if (unitConfig.IsSizeEqualToOrLessThan("040"))
                { ke.GeneralData.Dimensions.DrawingName = $"FrontFans_One{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                else if (unitConfig.IsSizeLessThan("102"))
                { ke.GeneralData.Dimensions.DrawingName = $"FrontFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }
                else
                { ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; }

                // Removes weight and charges if there's a remote coil (so the compressor is missing)
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Coil "R" or "S" zeroes both weights for every size. From size "102" up, coil
                    // "V" does the same, and for those three coils the gas and oil charges are
                    // also set to null. For example, size "060" with coil "V" keeps its weights,
                    // while size "102" with "V" loses weights and charges.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // from xxx0 - 102 gets compressors under the frame
                if (unitConfig.IsSizeEqualToOrGreaterThan("102"))
                {
                    // Removes weight and charges if there's a remote coil (so the compressor is missing)
                    if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V") )
                    {
                        ke.GeneralData.Weight_empty = 0;
                        ke.GeneralData.Weight_working = 0;
                        ke.GeneralData.CoolingCircuit.GasCharge = null;
                        ke.GeneralData.CoolingCircuit.OilCharge = null;
                    }
                }
            }

            // Do calculation
            if (CalculateToo)
            { calcWorkingModes(); }

            unitDS = ke;
            // Warnings alone still give true; only error messages make it false.
            return !ke.Messages.HasErrors();
        }


        /// <summary>
        /// Always false, so callers treat this unit as having no part-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }


        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            { unitConfig.CommercialCode = commercialCode; }

            // The unit's own envelopes are returned only when the engine holds the requested code;
            // otherwise the base result is used.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        #endregion


        #region Documentation & Matches

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has loaded ke. The document reports cooling capacity
            // with evaporating and dry air temperatures only, and no water temperatures.
            if (ke == null || unitConfig == null) { return null; }

            return GetTechnicalDocument(
                    language,
                    unitConfig,

                    "model",
                    DCPXon,
                    DCPXon,
                    false,

                    ke.Results.Cooling.Capacity,
                    ke.Results.Cooling.AirExchanger.EvaporatingTemperature,
                    ke.Results.Cooling.AirExchanger.DryTemperature,

                    ke.GeneralData.CoolingCircuit.CircuitNumber, 
                    ke.GeneralData.CoolingCircuit.CompressorNumber,
                    ke.GeneralData.Cooling.AirExchanger.Number,

                    ke.GeneralData.WaterExchanger.Connections(),

                    mSystem_converter
                    );
        }
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var toRet = new List<Document.baseElement>();
            if (ke == null) { return toRet; }

            if (warningOnly)
            {
                // The DCPX accessory note appears only in the warnings list, and only after a
                // calculation that set DCPXon.
                if (DCPXon)
                { toRet.Add(new Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX"))); }
            }


            return toRet;
        }
        #endregion


        #region calculation methods

        void calcWorkingModes()
        {
            var cooling = new AirToWater.UnitInfo();

            // The calculation rule on ke is forced to none before AirToWater is built, overriding
            // whatever the caller's dataset carried.
            ke.CalculationRule = CalculationRules.none;

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;

            cooling.Air_temperature = COOLING_AIR;
            cooling.Evaporating_temperature = COOLING_EVAPORATING;

            // Evaporating-type coefficients take the place of water-side data, and no K
            // coefficient or flow limits are set.
            cooling.coeff_capacity = loadPolyData(ePolyType.EvaporatingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.EvaporatingAbsorbed);
            cooling.envelopes = loadEnvelopes();

            // Null is passed for heating and the other two slots, so AirToWater runs only the
            // cooling side, and no part-load step follows.
            var awe = new AirToWater(cooling, null, null, null, nominalVolt, unitVolt, ke.CalculationRule);

            awe.SkipStatusOnErrors = SkipStatusOnErrors;
            awe.Run(ke);

            DCPXon = awe.IsDCPactive;

            ke.Messages.AddRange(awe.Messages);

            return;
        }


        double[] loadPolyData(ePolyType unitType)
        {
            // Ten coefficients are hard-coded for the two evaporating types, and any other type
            // leaves all ten at zero.
            double[] poly = new double[10];

            switch (unitType)
            {
                case ePolyType.EvaporatingCapacity:
                    poly[0] = 1053.13780635871;
                    poly[1] = 46.1070775609968;
                    poly[2] = 3.01101386820443;
                    poly[3] = 0.40973179639844;
                    poly[4] = -0.103236376876322;
                    poly[5] = -0.460947033334594;
                    poly[6] = -0.0227587035650266;
                    poly[7] = -0.000869043458237534;
                    poly[8] = -0.00226349539805551;
                    poly[9] = 0.00466613046563644;
                    break;
                case ePolyType.EvaporatingAbsorbed:
                    poly[0] = 554.416569372854;
                    poly[1] = -1.97595790515315;
                    poly[2] = 3.45498482476125;
                    poly[3] = 0.233893168668659;
                    poly[4] = 0.567851624957471;
                    poly[5] = 0.238201026724941;
                    poly[6] = -0.0164841804002368;
                    poly[7] = 0.000650986843782964;
                    poly[8] = -0.00721208789473327;
                    poly[9] = -0.000386971783809599;
                    break;
            }

            // Every coefficient is divided by 1000 before it is returned, so a stored 500.0
            // becomes 0.5.
            for(int i = 0; i <= 9; i++)
            { poly[i] = poly[i] / 1000; }


            return poly;
        }

        private List<Envelope> loadEnvelopes()
        {
            // Envelopes use the application option as the third key and cooling as the only mode,
            // whatever mode GetEnvelopes was asked for.
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), eCalcWhere.Cooling, eCalcWhere.None);
        }

        #endregion
    }
}
