/*
 * Reads one distribution point. The yield percentage comes from the row's label in column 1 and
 * the temperature from the cut's column, in either a preloaded grid or a FlexCel sheet. The label
 * words Start and End become yields 0 and 100.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeCutDistPoint : CrudesCrudeCutDistPoint
    {
        internal static ChevronCrudesCrudeCutDistPoint Parse(object[,] page2, Int32 infoColumn, int infoRow)
        {
            ChevronCrudesCrudeCutDistPoint retVal = new ChevronCrudesCrudeCutDistPoint();
            string header = ((string)page2[infoRow, 1]);
            // Skips "°C" plus one more character, then strips spaces and percent signs. For
            // example, "TBP °C 50%" has IndexOf 4, so Substring(7) gives "50%" and Yield becomes
            // "50". Without "°C" the substring starts at index 2.
            retVal.Yield = header.Substring(header.IndexOf("°C") + 3).Trim(' ', '%');

            if (retVal.Yield.Equals("Start"))
            {
                retVal.Yield = "0";
            }
            else if (retVal.Yield.Equals("End"))
            {
                retVal.Yield = "100";
            }


            retVal.Value = page2[infoRow, infoColumn].ToString();
            // An "End" cell becomes the "FBP" placeholder, as the cut parser does for its FBP.
            if (retVal.Value.Equals("End"))
            {
                retVal.Value = "FBP";
            }
            return retVal;
        }

        internal static ChevronCrudesCrudeCutDistPoint Parse(Int32 infoColumn, int infoRow, XlsFile xls, int sheetIndex)
        {
            int r = -1;

            ChevronCrudesCrudeCutDistPoint retVal = new ChevronCrudesCrudeCutDistPoint();

            string header = xls.GetCellValue(sheetIndex, infoRow, 1, ref r).ToString();
            retVal.Yield = header.Substring(header.IndexOf("°C") + 3).Trim(' ', '%');

            if (retVal.Yield.Equals("Start"))
            {
                retVal.Yield = "0";
            }
            else if (retVal.Yield.Equals("End"))
            {
                retVal.Yield = "100";
            }

            retVal.Value = xls.GetCellValue(sheetIndex, infoRow, infoColumn, ref r).ToString();
            if (retVal.Value.Equals("End"))
            {
                retVal.Value = "FBP";
            }
            return retVal;
        }
    }
}
