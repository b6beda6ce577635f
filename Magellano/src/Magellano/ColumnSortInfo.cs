/*
 * Describes one sort key for grid rows: which column to read, which direction to sort, and how
 * cell text is converted before the values are compared.
 */
using System;
using System.Windows.Forms;

namespace Magellano
{
    public class ColumnSortInfo
    {
        public ColumnSortInfo(string columnName, SortOrder sortOrder, ValueConversion valueConversion = ValueConversion.ToString)
        {
            ColumnName = columnName;
            SortOrder = sortOrder;
            MyValueConversion = valueConversion;
            // Computed once here, so setting SortOrder later leaves it unchanged; any order other
            // than Ascending, including None, gives -1.
            SortOrderMultiplier = SortOrder == SortOrder.Ascending ? 1 : -1;
        }

        public static double StringToDouble(string sVal)
        {
            if (double.TryParse(sVal, out double Dval))
            {
                return Dval;
            }
            // Text that fails to parse becomes 0.0, so "abc" and "0" compare as equal numbers.
            return 0.0;
        }

        public static DateTime StringToDateTime(string sVal)
        {
            if (DateTime.TryParse(sVal, out DateTime dVal))
            {
                return dVal;
            }
            // Unparsable text maps to DateTime.MinValue, so in ascending order it sorts before
            // every real date.
            return DateTime.MinValue;
        }

        public string ColumnName { get; set; }
        public SortOrder SortOrder { get; set; }
        public int SortOrderMultiplier { get; }
        public ValueConversion MyValueConversion { get; set; }

        public enum ValueConversion
        {
            ToString,
            ToNumber,
            ToDate
        }
    }
}
