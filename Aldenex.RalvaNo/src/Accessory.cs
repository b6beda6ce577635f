/*
 * Holds an accessory's id and family plus optional Italy and foreign rates, where null stands for
 * no price. The three constructors differ only in which of these they fill.
 */
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class Accessory
    {
        public string id { get; set; }
        public string family { get; set; }
        public double? rateItaly { get; set; }
        public double? rateForeign { get; set; }

        /// <summary>
        /// Leaves family null, and id ends as an empty string.
        /// </summary>
        public Accessory()
        {
            id = "Accessory";
            id = ""; // default value
            rateItaly = null; // no prices values
            rateForeign = null; // no prices values
        }
        public Accessory(string item, string inFamily = "")
        {
            id = item;
            family = inFamily;
            rateItaly = null; // no prices values
            rateForeign = null; // no prices values
        }
        /// <summary>
        /// Rates are stored as given, so a null argument still means no price.
        /// </summary>
        public Accessory(string item, double? rateIta, double? rateFor, string inFamily = "")
        {
            id = item;
            family = inFamily;
            rateItaly = rateIta;
            rateForeign = rateFor;
        }

    }
}
