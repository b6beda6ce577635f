/*
 * Defines the shared values for glycol mixtures, operating season, product rate and unit
 * characteristics. Most enums add extra names that equal an earlier member, so several spellings
 * map to one value. Parsing by name accepts any of these spellings, while comparisons and stored
 * integers see only the shared value.
 */
using System;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Binary serialization stores these public fields by name, so renaming Type or Percentage
    /// breaks reading previously saved data.
    /// </summary>
    [Serializable]
    public class Glycol
    {
        public GlycolType Type;
        public double Percentage;
    }

    [Serializable]
    public enum EnvironmentType
    {
        Cool,
        Heat,
        /// <summary>
        /// These aliases add no values, so EnvironmentType still has two values: Cool (0) and Heat
        /// (1). When several names share a value, Enum.ToString does not promise which name it
        /// returns.
        /// </summary>
        Cooling = Cool, Heating = Heat, summer = Cool, winter = Heat
    }

    [Serializable]
    public enum GlycolType
    {
        /// <summary>
        /// Ethylene is the only glycol type defined here.
        /// </summary>
        Ethylene,
        /// <summary>
        /// Every alias equals Ethylene, so each of these names parses to value 0.
        /// </summary>
        ethylene = Ethylene, Mono = Ethylene, EthyleneGlycol = Ethylene, Ethylene_Glycol = Ethylene
    }

    [Serializable]
    public enum ProductRateType
    {
        Italy,
        Foreign,
        /// <summary>
        /// Estero is the same value as Foreign (1), so the enum still has two values.
        /// </summary>
        Estero = Foreign
    }

    [Serializable]
    public enum UnitEngineType
    {
        /// <summary>
        /// Members without an explicit value are numbered from 0 in declaration order, so inserting
        /// a member changes the stored numbers of every member after it.
        /// </summary>
        Multispeed,
        Inverter
    }

    [Serializable]
    public enum UnitFilterEfficiency
    {
        G1,
        G2,
        G3,
        G4,
        F6,
        Preloaded,
        NoFilter,
        Washable
    }

    [Serializable]
    public enum UnitInstallationType
    {
        Wall,
        Ducted,
        Concealed,
        FloorStanding,
        FloorCeiling,
        Cassette,
        NotDucted
    }

    [Serializable]
    public enum UnitPowerSupply
    {
        V220Hz60,
        V230Hz50,
        V230Hz60,
        V120Hz60,
        V208_230Hz50_60,
        V220_230Hz60,
        V110_240Hz50_60,
        V110_240Hz60,
        V120Hz50_60,
        V220Hz50_60,
        V400_III_50,
        /// <summary>
        /// These names add no new values: Standard, Frequency_50 and Supply_230_50_1 all resolve to
        /// V230Hz50, and ThreePhase resolves to V400_III_50.
        /// </summary>
        PS220V60Hz = V220Hz60, PS230V50Hz = V230Hz50, PS230V60Hz = V230Hz60, PS120V60Hz = V120Hz60, PS208_230V50_60Hz = V208_230Hz50_60,
        PS220_230V60Hz = V220_230Hz60, PS110_240V50_60Hz = V110_240Hz50_60, PS110_240V60Hz = V110_240Hz60, PS120V50_60Hz = V120Hz50_60,
        PS220V50_60Hz = V220Hz50_60, Supply_230_50_1 = V230Hz50, Standard = V230Hz50, Frequency_50 = V230Hz50, ThreePhase = V400_III_50
    }

    [Serializable]
    public enum UnitSystemPipesType
    {
        TwoPipe,
        TwoPipeResistance,
        FourPipe,
        FourPipeResistance,
        // database codes 2T, 2T_RX, 4T, 4T_RX; RX: heating by the electric resistance
        twoPipeSystem = TwoPipe, twoPipeSystemRX = TwoPipeResistance, fourPipeSystem = FourPipe, fourPipeSystemRX = FourPipeResistance,
        /// <summary>
        /// Each alias follows its assignment, not its spelling: fourPipes equals FourPipeResistance
        /// and _2_4Pipes equals FourPipe.
        /// </summary>
        TT = TwoPipe, _2PipesClosed = TwoPipe, twoPipesReversible = TwoPipeResistance, fourPipes = FourPipeResistance,
        TwoPipes = TwoPipe, _2Pipes = TwoPipe, direct = TwoPipe, PipeSystem2_Cooling = TwoPipe,
        TwoPipesWithElectricalResistance = TwoPipeResistance, _2_2Pipes = TwoPipeResistance, indirect = TwoPipeResistance, PipeSystem2 = TwoPipeResistance,
        FourPipes = FourPipe, _2_4Pipes = FourPipe, four_pipes = FourPipe, PipeSystem4 = FourPipe, FourPipesSplit = FourPipe,
        FourPipesWithElectricalResistance = FourPipeResistance, _4Pipes = FourPipeResistance, primary_secondary = FourPipeResistance, PipeSystem4_Separated = FourPipeResistance
    }
}
