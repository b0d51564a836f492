/*
 * Reads one property row of a cut table. It checks the row label in column 1, copies the caller's
 * name, unit and parameter, then collects the per-cut values from columns 3 to 11. Empty cells
 * produce no entry.
 */
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeCutCutInfo : CrudesCrudeCutCutInfo
    {
        internal static ChevronCrudesCrudeCutCutInfo Parse(string chevronName, ushort row, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls, int sheetIndex)
        {
            int dummy = -1;
            // An empty label cell is treated as an empty string, so it fails the check unless the
            // expected name is empty.
            string curName = xls.GetCellValue(sheetIndex, row, 1, ref dummy) == null ? string.Empty : xls.GetCellValue(sheetIndex, row, 1, ref dummy).ToString();
            if (!chevronName.Equals(curName, StringComparison.CurrentCultureIgnoreCase))
                throw new ParsingException(String.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", curName, chevronName, row, 1));

            var cutInfo = new ChevronCrudesCrudeCutCutInfo();
            cutInfo.Name = name;
            cutInfo.Unit = unit;
            cutInfo.ParameterValue = parameterValue;
            cutInfo.ParameterUnit = parameterUnit;
            List<ChevronCrudesCrudeCutCutInfoP> list = new List<ChevronCrudesCrudeCutCutInfoP>(9);
            // idx 0 to 8 maps to columns 3 to 11. A cell that is null or has empty text is
            // skipped, so P can hold fewer than nine entries. Each entry keeps its own idx, so a
            // gap shows as, for example, P0 followed by P2.
            for (ushort idx = 0; idx < 9; idx++)
            {
                if (xls.GetCellValue(sheetIndex, row, idx + 3, ref dummy) != null && xls.GetCellValue(sheetIndex, row, idx + 3, ref dummy).ToString().Length > 0)
                    list.Add(ChevronCrudesCrudeCutCutInfoP.Parse(row, idx, xls, sheetIndex));
            }
            cutInfo.P = list.ToArray();
            return cutInfo;
        }
    }
}
