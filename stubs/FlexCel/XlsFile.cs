// Stand-in for FlexCel, which no registry serves: reads workbooks through NPOI (.xls and .xlsx).
// Only the members this module calls; sheets, rows and columns are 1-based as in FlexCel.
using System.IO;
using FlexCel.Core;
using NPOI.SS.UserModel;

namespace FlexCel.XlsAdapter
{
    /// <summary>A workbook read from a .xls or .xlsx file.</summary>
    public class XlsFile : ExcelFile
    {
        private readonly IWorkbook workbook;
        private readonly string fileName;
        private int activeSheet = 1;

        /// <summary>Opens the workbook; a missing or unreadable file throws.</summary>
        public XlsFile(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                workbook = WorkbookFactory.Create(stream);
            this.fileName = fileName;
        }

        public override string ActiveFileName { get { return fileName; } }

        public override int ActiveSheet { get { return activeSheet; } set { activeSheet = value; } }

        public override string ActiveSheetByName { get { return Sheet.SheetName; } }

        public override int SheetCount { get { return workbook.NumberOfSheets; } }

        public override int RowCount { get { return Sheet.PhysicalNumberOfRows == 0 ? 0 : Sheet.LastRowNum + 1; } }

        public override int ColCount
        {
            get
            {
                int count = 0;
                foreach (IRow row in Sheet)
                    if (row.LastCellNum > count)
                        count = row.LastCellNum;
                return count;
            }
        }

        public override object GetCellValue(int sheet, int row, int col, ref int xf)
        {
            ICell cell = workbook.GetSheetAt(sheet - 1).GetRow(row - 1)?.GetCell(col - 1);
            xf = cell == null ? 0 : cell.CellStyle.Index;
            if (cell == null)
                return null;
            // Formula cells give their cached result here, where FlexCel returns a formula object
            // that holds the result.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                // Error cells give the error's text here, where FlexCel returns a
                // TFlxFormulaErrorValue.
                case CellType.Error: return FormulaError.ForInt(cell.ErrorCellValue).String;
                default: return null;
            }
        }

        public override TFlxFormat GetFormat(int xf)
        {
            ICellStyle style = workbook.GetCellStyleAt(xf);
            TFlxFormat format = new TFlxFormat { Format = style.GetDataFormatString() };
            format.Borders.Left.Style = (TFlxBorderStyle)style.BorderLeft;
            format.Borders.Right.Style = (TFlxBorderStyle)style.BorderRight;
            format.Borders.Top.Style = (TFlxBorderStyle)style.BorderTop;
            format.Borders.Bottom.Style = (TFlxBorderStyle)style.BorderBottom;
            return format;
        }

        public override bool GetRowHidden(int row)
        {
            IRow r = Sheet.GetRow(row - 1);
            return r != null && r.ZeroHeight;
        }

        private ISheet Sheet { get { return workbook.GetSheetAt(activeSheet - 1); } }
    }
}
