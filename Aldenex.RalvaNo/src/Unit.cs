/*
 * Plain data record for one unit: five item strings, a performance-user id, three dimensions,
 * family, size, version and two optional rates. The full constructor copies each argument into its
 * property. The parameterless one gives empty strings, zero dimensions and null rates.
 */
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class Unit
    {
        public string item { get; set; }
        public string item_2 { get; set; }
        public string item_3 { get; set; }
        public string item_4 { get; set; }
        public string item_5 { get; set; }
        public string idPerformanceUser { get; set; }
        public double height { get; set; }
        public double length { get; set; }
        public double depth { get; set; }
        public string family { get; set; }
        public string size { get; set; }
        public string version { get; set; }
        public double? rateItaly { get; set; }
        public double? rateForeign { get; set; }

        /// <summary>
        /// Arguments map one to one onto the properties in declaration order. drateita goes to
        /// rateItaly and dratefor to rateForeign.
        /// </summary>
        public Unit(string ditem, string ditem_2, string ditem_3, string ditem_4, string ditem_5, string did_performance_user, double dheight, double dlength, double ddepth, string dfamily, string dsize, string dversion, double? drateita, double? dratefor, bool showSoundFrequencies = true)
        {
            item = ditem;
            item_2 = ditem_2;
            item_3 = ditem_3;
            item_4 = ditem_4;
            item_5 = ditem_5;
            idPerformanceUser = did_performance_user;
            height = dheight;
            length = dlength;
            depth = ddepth;
            family = dfamily;
            size = dsize;
            version = dversion;
            rateItaly = drateita;
            rateForeign = dratefor;
        }
        
        /// <summary>
        /// The text fields get empty, non-null strings, so callers can read them without null
        /// checks. Both rates are nullable and stay null.
        /// </summary>
        public Unit()
        {
            item = "";
            item_2 = "";
            item_3 = "";
            item_4 = "";
            item_5 = "";
            idPerformanceUser = "";
            height = 0;
            length = 0;
            depth = 0;
            family = "";
            size = "";
            version = "";
            rateItaly = null;
            rateForeign = null;
        }
    }
}
