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
        Heat
    }

    [Serializable]
    public enum GlycolType
    {
        /// <summary>
        /// Ethylene is the only glycol type defined here.
        /// </summary>
        Ethylene
    }

    [Serializable]
    public enum ProductRateType
    {
        Italy,
        Foreign
    }

    [Serializable]
    public enum UnitEngineType
    {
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
        V220Hz50_60
    }

    [Serializable]
    public enum UnitSystemPipesType
    {
        TwoPipe,
        TwoPipeResistance,
        FourPipe,
        FourPipeResistance
    }
}
