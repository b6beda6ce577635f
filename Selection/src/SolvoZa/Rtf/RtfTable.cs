using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolvoZa.Rtf
{
    public class RtfTableCellStyle
    {
        public RtfTableCellStyle(RtfBorderSetting borders, RtfParagraphFormatting formatting)
            : this(borders, formatting, RtfTableCellVerticalAlign.Top) { }

        public RtfTableCellStyle(RtfBorderSetting borders, RtfParagraphFormatting formatting, RtfTableCellVerticalAlign verticalAlign)
        {
            Borders = borders;
            DefaultParagraphFormatting = formatting;
            VerticalAlign = verticalAlign;
        }

        internal RtfBorderSetting Borders { get; private set; }
        internal RtfParagraphFormatting DefaultParagraphFormatting { get; }
        public RtfTableCellVerticalAlign VerticalAlign { get; set; }

        public void SetBorders(RtfBorderSetting borders)
        {
            Borders = borders;
        }

        internal RtfTableCellStyle Clone() { return (RtfTableCellStyle)MemberwiseClone(); }
    }

    public class RtfTableCellDefinition
    {
        public RtfTableCellStyle Style { get; set; } = new RtfTableCellStyle(RtfBorderSetting.None, new RtfParagraphFormatting());
        // 1 = first cell of a merge, 2 = a cell merged into the previous one.
        internal int MergeHorizontal, MergeVertical;
    }

    public class RtfTableCell : RtfFormattedParagraph
    {
        public RtfTableCellDefinition Definition { get; } = new RtfTableCellDefinition();
    }

    public class RtfTableColumn
    {
        /// <summary>Twips; zero shares the table width equally.</summary>
        public int Width { get; set; }
    }

    public class RtfTableRow
    {
        /// <summary>Minimum height in twips; zero lets the content decide.</summary>
        public int Height { get; set; }
    }

    /// <summary>
    /// A grid of cells addressed as [column, row].
    /// </summary>
    public class RtfTable : RtfDocumentContentBase
    {
        private readonly RtfTableCell[,] cells;
        private readonly RtfTableAlign align;
        private RtfTableCellStyle defaultCellStyle;

        public RtfTable(RtfTableAlign align, int columns, int rows)
        {
            this.align = align;
            // Cells are indexed [column, row], not [row, column].
            cells = new RtfTableCell[columns, rows];
            for (int c = 0; c < columns; c++)
                for (int r = 0; r < rows; r++)
                    cells[c, r] = new RtfTableCell();
            Columns = Enumerable.Range(0, columns).Select(i => new RtfTableColumn()).ToList();
            Rows = Enumerable.Range(0, rows).Select(i => new RtfTableRow()).ToList();
        }

        public int Width { get; set; }
        public List<RtfTableColumn> Columns { get; }
        public List<RtfTableRow> Rows { get; }

        public RtfTableCell this[int column, int row]
        {
            get { return cells[column, row]; }
        }

        /// <summary>
        /// Setting it gives every cell a copy of the style and of its paragraph formatting.
        /// </summary>
        public RtfTableCellStyle DefaultCellStyle
        {
            get { return defaultCellStyle; }
            set
            {
                // The value must not be null: each cell clones it.
                defaultCellStyle = value;
                foreach (var cell in cells)
                {
                    // Each cell gets its own copy, so SetBorders on one cell leaves the others
                    // unchanged.
                    cell.Definition.Style = value.Clone();
                    // Any per-cell formatting set earlier is replaced, so set this before changing
                    // single cells.
                    cell.Formatting = value.DefaultParagraphFormatting.Clone();
                }
            }
        }

        public void MergeCellsHorizontally(int column, int row, int count)
        {
            // Cells past the last column are skipped. The first cell is marked 1 and the rest 2.
            for (int i = 0; i < count && column + i < Columns.Count; i++)
                cells[column + i, row].Definition.MergeHorizontal = i == 0 ? 1 : 2;
        }

        public void MergeCellsVertically(int column, int row, int count)
        {
            // Cells past the last row are skipped.
            for (int i = 0; i < count && row + i < Rows.Count; i++)
                cells[column, row + i].Definition.MergeVertical = i == 0 ? 1 : 2;
        }

        internal override void Write(StringBuilder sb)
        {
            for (int r = 0; r < Rows.Count; r++)
            {
                // RTF has no table-wide definition, so each row writes its full row and cell
                // definitions again.
                sb.Append(@"\trowd\trgaph70").Append(RtfDocumentInfo.EnumControlWord(align));
                if (Rows[r].Height > 0) sb.Append(@"\trrh").Append(Rows[r].Height);
                int right = 0;
                for (int c = 0; c < Columns.Count; c++)
                {
                    var definition = cells[c, r].Definition;
                    if (definition.MergeHorizontal > 0) sb.Append(definition.MergeHorizontal == 1 ? @"\clmgf" : @"\clmrg");
                    if (definition.MergeVertical > 0) sb.Append(definition.MergeVertical == 1 ? @"\clvmgf" : @"\clvmrg");
                    sb.Append(RtfDocumentInfo.EnumControlWord(definition.Style.VerticalAlign));
                    foreach (var side in new[] { RtfBorderSetting.Top, RtfBorderSetting.Left, RtfBorderSetting.Bottom, RtfBorderSetting.Right })
                        if (definition.Style.Borders.HasFlag(side))
                            sb.Append(@"\clbrdr").Append(side.ToString().ToLower()[0]).Append(@"\brdrs\brdrw10");
                    // Cell shading comes from the cell's paragraph BackgroundColorIndex, a
                    // colour-table index.
                    if (cells[c, r].Formatting != null && cells[c, r].Formatting.BackgroundColorIndex >= 0)
                        sb.Append(@"\clcbpat").Append(cells[c, r].Formatting.BackgroundColorIndex);
                    // \cellx is the absolute right edge, so widths add up. Width 9000 over three
                    // zero-width columns gives 3000, 6000, 9000. With Width 10000 each share is
                    // 3333 and the table ends at 9999.
                    right += Columns[c].Width > 0 ? Columns[c].Width : Width / Columns.Count;
                    sb.Append(@"\cellx").Append(right);
                }
                sb.AppendLine();
                for (int c = 0; c < Columns.Count; c++)
                    RtfParagraphBase.WriteParagraph(sb, @"\pard\plain\intbl", cells[c, r].Formatting, cells[c, r].Tabs, cells[c, r].Contents, "\\cell\r\n");
                sb.Append("\\row\r\n");
            }
        }
    }
}
