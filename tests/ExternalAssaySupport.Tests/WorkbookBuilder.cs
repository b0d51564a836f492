using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>Lays out a workbook cell by cell (1-based rows and columns) and saves it as .xls or .xlsx.</summary>
    internal sealed class WorkbookBuilder
    {
        private readonly List<(string Name, List<(int Row, int Col, object Value, string Format)> Cells)> sheets =
            new List<(string, List<(int, int, object, string)>)>();

        /// <summary>Adds a sheet; the cells set after it go to it.</summary>
        public WorkbookBuilder Sheet(string name)
        {
            sheets.Add((name, new List<(int, int, object, string)>()));
            return this;
        }

        /// <summary>Sets a text cell on the last sheet added.</summary>
        public WorkbookBuilder Set(int row, int col, string value)
        {
            sheets[sheets.Count - 1].Cells.Add((row, col, value, null));
            return this;
        }

        /// <summary>Sets a number cell on the last sheet added, with an optional number format such as "dd-mmm-yy".</summary>
        public WorkbookBuilder Set(int row, int col, double value, string format = null)
        {
            sheets[sheets.Count - 1].Cells.Add((row, col, value, format));
            return this;
        }

        /// <summary>
        /// Writes the workbook to path: .xls as BIFF8, anything else as .xlsx. Returns path with
        /// backslashes, as the host hands paths to the module (the processor names its temp file
        /// after the part behind the last backslash; MONO_IOMAP maps them here).
        /// </summary>
        public string Save(string path)
        {
            IWorkbook workbook = Path.GetExtension(path).ToLowerInvariant() == ".xls" ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            foreach (var sheet in sheets)
            {
                ISheet s = workbook.CreateSheet(sheet.Name);
                foreach (var c in sheet.Cells)
                {
                    IRow row = s.GetRow(c.Row - 1) ?? s.CreateRow(c.Row - 1);
                    ICell cell = row.CreateCell(c.Col - 1);
                    if (c.Value is string text)
                        cell.SetCellValue(text);
                    else
                        cell.SetCellValue((double)c.Value);
                    if (c.Format != null)
                    {
                        ICellStyle style = workbook.CreateCellStyle();
                        style.DataFormat = workbook.CreateDataFormat().GetFormat(c.Format);
                        cell.CellStyle = style;
                    }
                }
            }
            using (FileStream stream = File.Create(path))
                workbook.Write(stream);
            return path.Replace('/', '\\');
        }
    }
}
