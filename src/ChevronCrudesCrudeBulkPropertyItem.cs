/*
 * Reads one bulk property row: it checks the label in column 1 against the expected text, then
 * takes the value from column 2. Name, unit and parameter come from the arguments, not from the
 * sheet.
 */
using FlexCel.XlsAdapter;
using System;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeBulkPropertyItem : CrudesCrudeBulkPropertyItem
    {
        internal static ChevronCrudesCrudeBulkPropertyItem Parse(string chevronName, ushort row, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls, int sheetIndex)
        {
            int dummy = -1;
            // An empty cell counts as an empty label, so it fails the check unless the expected
            // name is also empty.
            string curName = xls.GetCellValue(sheetIndex, row, 1, ref dummy) == null ? string.Empty : xls.GetCellValue(sheetIndex, row, 1, ref dummy).ToString();
            if (!chevronName.Equals(curName, StringComparison.CurrentCultureIgnoreCase))
                throw new ParsingException(String.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", curName, chevronName, row, 1));

            // An empty value cell gives an empty Value rather than null.
            return new ChevronCrudesCrudeBulkPropertyItem
            {
                Name = name,
                Value = xls.GetCellValue(sheetIndex, row, 2, ref dummy) == null ? string.Empty : xls.GetCellValue(sheetIndex, row, 2, ref dummy).ToString(),
                Unit = unit,
                ParameterValue = parameterValue,
                ParameterUnit = parameterUnit
            };
        }

    }
}
