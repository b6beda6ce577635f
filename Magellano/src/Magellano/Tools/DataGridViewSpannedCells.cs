using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>
    /// Text cell of BasicGrid that may cover ColumnSpan columns and RowSpan rows: it paints its
    /// value over the whole block, the cells it covers paint nothing.
    /// </summary>
    public class DataGridViewTextBoxCellEx : DataGridViewTextBoxCell, ISpannedCell
    {
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public DataGridViewCell OwnerCell => SpannedCells.Owner(this);

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            var clip = graphics.Save();
            if (SpannedCells.PaintArea(this, ref cellBounds, graphics))
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            graphics.Restore(clip);
        }
    }

    public class DataGridViewTextBoxColumnEx : DataGridViewTextBoxColumn
    {
        public DataGridViewTextBoxColumnEx() { CellTemplate = new DataGridViewTextBoxCellEx(); }
    }

    /// <summary>
    /// Image cell of BasicGrid with the same spans as DataGridViewTextBoxCellEx.
    /// </summary>
    public class DataGridViewImageCellEx : DataGridViewImageCell, ISpannedCell
    {
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public DataGridViewCell OwnerCell => SpannedCells.Owner(this);

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            var clip = graphics.Save();
            if (SpannedCells.PaintArea(this, ref cellBounds, graphics))
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            graphics.Restore(clip);
        }
    }

    public class DataGridViewImageColumnEx : DataGridViewImageColumn
    {
        public DataGridViewImageColumnEx() { CellTemplate = new DataGridViewImageCellEx(); }
    }

    static class SpannedCells
    {
        /// <summary>
        /// The cell whose span covers this one (itself when none does).
        /// </summary>
        public static DataGridViewCell Owner(DataGridViewCell cell)
        {
            var grid = cell.DataGridView;
            if (grid == null || cell.RowIndex < 0) return cell;
            for (int r = cell.RowIndex; r >= 0; r--)
                for (int c = cell.ColumnIndex; c >= 0; c--)
                    if (grid.Rows[r].Cells[c] is ISpannedCell s && (r != cell.RowIndex || c != cell.ColumnIndex)
                        && r + s.RowSpan > cell.RowIndex && c + s.ColumnSpan > cell.ColumnIndex)
                        return grid.Rows[r].Cells[c];
            return cell;
        }

        /// <summary>
        /// False for a covered cell; for an owner, widens cellBounds to its block and clips to it.
        /// </summary>
        public static bool PaintArea(DataGridViewCell cell, ref Rectangle cellBounds, Graphics graphics)
        {
            if (Owner(cell) != cell) return false;
            var s = (ISpannedCell)cell;
            var grid = cell.DataGridView;
            for (int c = 1; c < s.ColumnSpan && cell.ColumnIndex + c < grid.ColumnCount; c++)
                cellBounds.Width += grid.Columns[cell.ColumnIndex + c].Width;
            for (int r = 1; r < s.RowSpan && cell.RowIndex + r < grid.RowCount; r++)
                cellBounds.Height += grid.Rows[cell.RowIndex + r].Height;
            graphics.SetClip(cellBounds);
            return true;
        }
    }
}
