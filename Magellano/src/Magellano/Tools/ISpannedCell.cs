/*
 * Interface exposing a cell's column and row span counts and the DataGridViewCell that owns it.
 */
using System.Windows.Forms;
using Utilities;

namespace Magellano.Tools {
    interface ISpannedCell {
        int ColumnSpan { get; }
        int RowSpan { get; }
        DataGridViewCell OwnerCell { get; }
    }
}
