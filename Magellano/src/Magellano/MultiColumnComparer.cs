/*
 * Orders DataGridView rows by a list of column keys taken in list order. The first key whose
 * converted cell values differ decides the result, and later keys only break ties. When a row
 * index is locked, any comparison that involves that row reports the two rows as equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Magellano
{
    public class MultiColumnComparer : IComparer
    {
        private List<ColumnSortInfo> _sortingColumns;
        private int _lockedRow = -1;

        public MultiColumnComparer(List<ColumnSortInfo> sortingColumns, int lockedRow)
        {
            _lockedRow = lockedRow;
            _sortingColumns = sortingColumns;
        }

        public int Compare(object x,
                           object y)
        {
            // Any exception, such as a failed cast or an unknown column name, makes the pair
            // compare as equal instead of stopping the sort.
            try
            {
                DataGridViewRow dgRow1 = (DataGridViewRow)x;
                DataGridViewRow dgRow2 = (DataGridViewRow)y;

                foreach (ColumnSortInfo sortInfo in _sortingColumns)
                {
                    // Both rows' indices are checked against the locked row; when either is the
                    // locked row every key is skipped and the result is 0.
                    if ((_lockedRow == -1) || ((dgRow1.Index != _lockedRow) && (dgRow2.Index != _lockedRow)))
                    {
                        // Null cell values become empty strings and surrounding whitespace is
                        // dropped, so " a" and "a" tie.
                        string val1 = dgRow1.Cells[sortInfo.ColumnName].Value?.ToString().Trim() ?? "";
                        string val2 = dgRow2.Cells[sortInfo.ColumnName].Value?.ToString().Trim() ?? "";
                        int result = 0;

                        switch (sortInfo.MyValueConversion)
                        {
                            case ColumnSortInfo.ValueConversion.ToString:
                                // This overload is culture-sensitive and case-sensitive.
                                result = string.Compare(val1, val2);
                                break;

                            case ColumnSortInfo.ValueConversion.ToNumber:
                                double dVal1 = ColumnSortInfo.StringToDouble(val1);
                                double dVal2 = ColumnSortInfo.StringToDouble(val2);
                                // Example: cells "10" and "9" give 10 > 9, so the result is 1,
                                // whereas a text comparison would put "10" first.
                                result = dVal1 == dVal2 ? 0 : dVal1 > dVal2 ? 1 : -1;
                                break;

                            case ColumnSortInfo.ValueConversion.ToDate:
                                DateTime xDate = ColumnSortInfo.StringToDateTime(val1);
                                DateTime yDate = ColumnSortInfo.StringToDateTime(val2);
                                result = xDate == yDate ? 0 : xDate > yDate ? 1 : -1;
                                break;
                        }

                        // Invert the comparison result if we're sorting descending.
                        result = sortInfo.SortOrderMultiplier * result;

                        // Return the value if we aren't graduating to the next column.
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                }
                // Reached when every key ties, when the key list is empty, or when a locked row is
                // involved.
                return 0;

            }
            catch
            {
                // Rows don't have a value (empty row).
                return 0;
            }
        }

    }
}
