// Stand-in for FlexCel, which no registry serves: reads workbooks through NPOI. Only the members
// this module calls; sheets, rows and columns are 1-based as in FlexCel.
namespace FlexCel.Core
{
    /// <summary>An open workbook with one active sheet.</summary>
    public abstract class ExcelFile
    {
        /// <summary>The path the workbook was opened from.</summary>
        public abstract string ActiveFileName { get; }

        /// <summary>Index of the active sheet, from 1.</summary>
        public abstract int ActiveSheet { get; set; }

        /// <summary>Name of the active sheet.</summary>
        public abstract string ActiveSheetByName { get; }

        /// <summary>Number of sheets.</summary>
        public abstract int SheetCount { get; }

        /// <summary>Last used row of the active sheet (0 when empty).</summary>
        public abstract int RowCount { get; }

        /// <summary>Last used column of the active sheet (0 when empty).</summary>
        public abstract int ColCount { get; }

        /// <summary>Value of a cell of the active sheet: null, double, string, bool, or a formula's last result.</summary>
        public object GetCellValue(int row, int col)
        {
            int xf = -1;
            return GetCellValue(ActiveSheet, row, col, ref xf);
        }

        /// <summary>Value of a cell of the active sheet; xf receives the cell's format index.</summary>
        public object GetCellValue(int row, int col, ref int xf)
        {
            return GetCellValue(ActiveSheet, row, col, ref xf);
        }

        /// <summary>Value of a cell of the given sheet; xf receives the cell's format index.</summary>
        public abstract object GetCellValue(int sheet, int row, int col, ref int xf);

        /// <summary>Format index of a cell of the active sheet.</summary>
        public int GetCellFormat(int row, int col)
        {
            int xf = -1;
            GetCellValue(ActiveSheet, row, col, ref xf);
            return xf;
        }

        /// <summary>The format with the given index.</summary>
        public abstract TFlxFormat GetFormat(int xf);

        /// <summary>Whether a row of the active sheet is hidden.</summary>
        public abstract bool GetRowHidden(int row);
    }

    /// <summary>A cell format: its number format and borders.</summary>
    public class TFlxFormat
    {
        /// <summary>Number format string, e.g. "dd-mmm-yy".</summary>
        public string Format;

        /// <summary>The four borders.</summary>
        public TFlxBorders Borders = new TFlxBorders();
    }

    /// <summary>The borders of a cell format.</summary>
    public class TFlxBorders
    {
        public TFlxOneBorder Left = new TFlxOneBorder();
        public TFlxOneBorder Right = new TFlxOneBorder();
        public TFlxOneBorder Top = new TFlxOneBorder();
        public TFlxOneBorder Bottom = new TFlxOneBorder();
    }

    /// <summary>One border of a cell format.</summary>
    public class TFlxOneBorder
    {
        public TFlxBorderStyle Style;
    }

    /// <summary>Border line styles, in the file formats' order.</summary>
    public enum TFlxBorderStyle
    {
        None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair,
        Medium_dashed, Dash_dot, Medium_dash_dot, Dash_dot_dot, Medium_dash_dot_dot, Slanted_dash_dot
    }
}
