using System;
using System.Data.SQLite;
using Aldenex.ChillerSelector;
using Aldenex.RalvaNo;
using static Aldenex.ChillerSelector.Calculator;

namespace zentaVio
{
    public static partial class Generic
    {
        /// <summary>
        /// Rates the capacity of each section to be calculated against the one asked: below the asked capacity less its
        /// tolerance (%) Bad, below the asked one Compliant, up to the asked one plus the tolerance Good, above Oversized.
        /// </summary>
        public static void CheckCapacity(sAWchiller unit)
        {
            foreach (var data in new[] { unit.Results.Cooling, unit.Results.Heating, unit.Results.FreeCooling, unit.Results.Recovery })
                data.Capacity_Status = CapacityStatus(data.ToDo, data.Capacity, data.Capacity_Asked, data.Capacity_Asked_Tolerance);
        }

        public static void CheckCapacity(sWWchiller unit)
        {
            foreach (var data in new[] { unit.Results.Cooling, unit.Results.Heating, unit.Results.Recovery })
                data.Capacity_Status = CapacityStatus(data.ToDo, data.Capacity, data.Capacity_Asked, data.Capacity_Asked_Tolerance);
        }

        static AttributeResult CapacityStatus(bool toDo, int capacity, int asked, int tolerance)
        {
            if (!toDo || asked <= 0) return AttributeResult.Default;
            if (capacity < asked * (1 - tolerance / 100.0)) return AttributeResult.Bad;
            if (capacity < asked) return AttributeResult.Compliant;
            return capacity <= asked * (1 + tolerance / 100.0) ? AttributeResult.Good : AttributeResult.Oversized;
        }

        /// <summary>
        /// Completes the general data read from the older database (nominal performances only) for the unit as it is
        /// sold: the weights of its commercial code, from the current chiller data.
        /// </summary>
        public static class SynthBox
        {
            public static void ConvertGeneralData(string unitCode, string dataCode, string commercialCode, AirToWaterGeneralData data)
            {
                SQLiteConnection connection = null;
                LoadWeights(unitCode, "°", commercialCode, ref data, ref connection);
            }

            public static void ConvertGeneralData(string unitCode, string dataCode, string commercialCode, WaterToWaterGeneralData data)
            {
                SQLiteConnection connection = null;
                LoadWeights(unitCode, "°", commercialCode, ref data, ref connection);
            }
        }
    }
}
