/*
 * Builds one distillation cut from a single column of an assay sheet. The data comes either from a
 * preloaded object[,] grid or straight from a FlexCel XlsFile sheet. Both overloads read the same
 * rows: 4 and 5 for the name, 7 and 8 for the boundary temperatures, and 15 through 23 for nine
 * distribution points. Each point is passed to ChevronCrudesCrudeCutDistPoint.Parse with the same
 * column. Basis, units and method are fixed constants, not read from the sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeCut : CrudesCrudeCut
    {
        internal static ChevronCrudesCrudeCut Parse(object[,] page2, Int32 infoColumn)
        {
            ChevronCrudesCrudeCut retVal = new ChevronCrudesCrudeCut();

            // The cells are cast straight to string, so a non-text cell throws
            // InvalidCastException. A null cell just adds nothing before the trim.
            retVal.Name = ((string)page2[4, infoColumn] + " " + (string)page2[5, infoColumn]).Trim();
            retVal.CompBasis = "vol %";
            retVal.Unit = "%";

            retVal.IBP = page2[7, infoColumn].ToString();
            retVal.FBP = page2[8, infoColumn].ToString();
            // An FBP cell that reads "End" is stored as the placeholder "FBP", as the
            // distribution-point parser does.
            if (retVal.FBP.Equals("End"))
            {
                retVal.FBP = "FBP";
            }
            retVal.TempUnit = "C";
            retVal.Method = "TBP";
            UInt16 itemCount = 9;

            List<ChevronCrudesCrudeCutDistPoint> cutDist = new List<ChevronCrudesCrudeCutDistPoint>(itemCount);
            for (UInt16 i = 0; i < itemCount; i++)
            {
                // i + 15 maps loop index 0..8 onto rows 15..23.
                cutDist.Add(ChevronCrudesCrudeCutDistPoint.Parse(page2, infoColumn, i + 15));
            }

            retVal.DistPoint = cutDist.ToArray();
            return retVal;
        }

        internal static ChevronCrudesCrudeCut Parse(Int32 infoColumn, XlsFile xls, int sheetIndex)
        {
            // GetCellValue writes the cell's format index here; this method never reads it.
            int r = -1;

            ChevronCrudesCrudeCut retVal = new ChevronCrudesCrudeCut();

            // Row 5 is optional: when it is empty, the name is row 4 alone. Only the row 5 text is
            // trimmed. A null row 4 cell throws on ToString.
            if (xls.GetCellValue(sheetIndex, 5, infoColumn, ref r) != null)
            {
                retVal.Name = xls.GetCellValue(sheetIndex, 4, infoColumn, ref r).ToString() + " " + xls.GetCellValue(sheetIndex, 5, infoColumn, ref r).ToString().Trim();
            }
            else
            {
                retVal.Name = xls.GetCellValue(sheetIndex, 4, infoColumn, ref r).ToString();
            }

            retVal.CompBasis = "vol %";
            retVal.Unit = "%";

            retVal.IBP = xls.GetCellValue(sheetIndex, 7, infoColumn, ref r).ToString();
            retVal.FBP = xls.GetCellValue(sheetIndex, 8, infoColumn, ref r).ToString();
            if (retVal.FBP.Equals("End"))
            {
                retVal.FBP = "FBP";
            }
            retVal.TempUnit = "C";
            retVal.Method = "TBP";
            UInt16 itemCount = 9;

            List<ChevronCrudesCrudeCutDistPoint> cutDist = new List<ChevronCrudesCrudeCutDistPoint>(itemCount);
            for (UInt16 i = 0; i < itemCount; i++)
            {
                cutDist.Add(ChevronCrudesCrudeCutDistPoint.Parse(infoColumn, i + 15, xls, sheetIndex));
            }

            retVal.DistPoint = cutDist.ToArray();
            return retVal;
        }
    }
}
