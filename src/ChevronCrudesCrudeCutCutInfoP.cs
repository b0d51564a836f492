/*
 * Turns one non-empty cut cell into a named value. The name is built from the cut's position, and
 * the cell text becomes the value, with Start and End mapped to IBP and FBP.
 */
using FlexCel.XlsAdapter;
using System;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeCutCutInfoP : CrudesCrudeCutCutInfoP
    {
        internal static ChevronCrudesCrudeCutCutInfoP Parse(ushort row, ushort idx, XlsFile xls, int sheetIndex)
        {
            int dummy = -1;

            var cutValue = new ChevronCrudesCrudeCutCutInfoP();
            // Column 3 gives P0 and column 11 gives P8.
            cutValue.N = "P" + idx.ToString();
            // Expects a non-null cell; ChevronCrudesCrudeCutCutInfo only calls this after checking
            // that.
            cutValue.V = xls.GetCellValue(sheetIndex, row, idx + 3, ref dummy).ToString();

            // The match ignores case under the current culture, so "start" also becomes IBP. Any
            // other text is kept as it is.
            if (cutValue.V.Equals("Start", StringComparison.CurrentCultureIgnoreCase))
            {
                cutValue.V = "IBP";
            }
            else if (cutValue.V.Equals("End", StringComparison.CurrentCultureIgnoreCase))
            {
                cutValue.V = "FBP";
            }
            return cutValue;
        }
    }
}
