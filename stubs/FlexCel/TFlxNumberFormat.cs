// Stand-in for FlexCel, which no registry serves: reads workbooks through NPOI. Only the members
// this module calls.
using NPOI.SS.UserModel;

namespace FlexCel.Core
{
    /// <summary>Renders cell values with number formats.</summary>
    public static class TFlxNumberFormat
    {
        /// <summary>The value as the sheet shows it with the given number format (a date serial with "dd-mmm-yy" gives that date).</summary>
        public static string FormatValue(object value, string format, ExcelFile xls)
        {
            if (value is double number)
                return new DataFormatter().FormatRawCellContents(number, -1, format ?? "General");
            return value == null ? string.Empty : value.ToString();
        }
    }
}
