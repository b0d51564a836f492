/*
 * Builds a ChevronCrudesCrude from an opened workbook by reading fixed cell positions. Sheet 1
 * supplies the name, the assay date, the bulk property rows and the first cut table, and sheet 2
 * supplies the distillation input cuts. Each bulk row is handed to
 * ChevronCrudesCrudeBulkPropertyItem.Parse, which checks the row label in column 1 before reading
 * column 2. A label that does not match stops the whole parse with a ParsingException. The traded
 * name is not read from the sheet; it is derived from the crude name by text cleanup.
 */
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrude : CrudesCrude
    {
        /// <summary>
        /// Fills the object in a fixed order. Name is read first because getTradedName works on it;
        /// sheet 1 is read before sheet 2.
        /// </summary>
        internal static ChevronCrudesCrude Parse(XlsFile xls)
        {
            int dummy = -1;
            ChevronCrudesCrude crude = new ChevronCrudesCrude()
            {
                Name = xls.GetCellValue(1, 2, 1, ref dummy).ToString(),
            };

            // Example: "Foo (Bar) 2019A" becomes "Foo / Bar".
            crude.TradedName = getTradedName(crude.Name);

            //Bulk
            var dateVal = xls.GetCellValue(1, 74, 10, ref dummy);
            // Has to follow the date cell read directly, because dummy still holds that cell's
            // format index. Formatting with that format gives the date text as the workbook
            // displays it, not the raw stored number.
            crude.AssayDate = FlexCel.Core.TFlxNumberFormat.FormatValue(dateVal, xls.GetFormat(dummy).Format, xls);
            crude.BulkLightEndInfo = ChevronCrudesCrudeBulkLightEndInfo.Parse();

            // Sheet 1 serves both the bulk properties, read from column 2, and Cut1, read from
            // columns 3 to 11, over the same rows.
            int currentSheetIndex = 1;
            crude.BulkProperty = ParseCrudesCrudeBulkProperty(xls, currentSheetIndex);

            //Cut1
            crude.Cut = ChevronCrudesCrudeCut1.Parse(xls, currentSheetIndex);

            //Cut2
            currentSheetIndex = 2;
            // Sheet 2 holds the distillation input, read as nine cuts.
            crude.DistillationInput = ParseCrudesCrudeDistillationInput(xls, currentSheetIndex);

            return crude;
        }

        /// <summary>
        /// Trace for "Foo (Bar) 2019A": the trailing A is cut, ")" is dropped, and "(" becomes "/
        /// ", giving "Foo / Bar 2019". The digits are then removed, giving "Foo / Bar ", and Trim
        /// gives "Foo / Bar".
        /// </summary>
        private static string getTradedName(string TradedName)
        {
            // True only when the last character is an uppercase A or B. Only one such character is
            // removed.
            if (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1)
            {
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "/ ");
            // The digits stay only when the name contains B1NC41; otherwise every digit anywhere
            // in the name is removed.
            if (!TradedName.Contains("B1NC41"))
            {
                TradedName = TradedName.Replace("1", "");
                TradedName = TradedName.Replace("2", "");
                TradedName = TradedName.Replace("3", "");
                TradedName = TradedName.Replace("4", "");
                TradedName = TradedName.Replace("5", "");
                TradedName = TradedName.Replace("6", "");
                TradedName = TradedName.Replace("7", "");
                TradedName = TradedName.Replace("8", "");
                TradedName = TradedName.Replace("9", "");
                TradedName = TradedName.Replace("0", "");
            }
            // Removes every lowercase "from", including one inside a longer word.
            TradedName = TradedName.Replace("from", "");
            // A single pass, so a run of three spaces shrinks only to two.
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();
            return TradedName;
        }


        /// <summary>
        /// Labels must match column 1 of each row exactly, ignoring case. Rows read: 34, 35, 36,
        /// 38, 40 to 44, 46, 48, 49, 51, 53, 54, 61, 63, 65 to 70; the rows in between are never
        /// read or checked.
        /// </summary>
        private static ChevronCrudesCrudeBulkPropertyItem[] ParseCrudesCrudeBulkProperty(XlsFile xls, int sheetIndex)
        {
            List<ChevronCrudesCrudeBulkPropertyItem> list = new List<ChevronCrudesCrudeBulkPropertyItem>();
            var i = 34;  //Excel row no. starts with 1 instead of 0;

            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Gravity, °API", (ushort)(i++), "API_Gravity", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Specific Gravity", (ushort)(i++), "StdLiquidDensity", "g/cm3", "15", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Sulfur, wt%", (ushort)(i++), "SulfurByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Nitrogen, ppm", (ushort)(i++), "NitrogenByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Viscosity @ 40 °C (104 °F), cSt", (ushort)(i++), "KinematicViscosity", "cSt", "40", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Viscosity @ 50 °C (122 °F), cSt", (ushort)(i++), "KinematicViscosity", "cSt", "50", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Viscosity @ 100 °C (212 °F), cSt", (ushort)(i++), "KinematicViscosity", "cSt", "100", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Viscosity @ 135 °C (275 °F), cSt", (ushort)(i++), "KinematicViscosity", "cSt", "135", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Freeze Point, °C", (ushort)(i++), "FreezePoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Pour Point, °C", (ushort)(i++), "PourPoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Smoke Point, mm (ASTM)", (ushort)(i++), "SmokePt", "mm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Aniline Point, °C", (ushort)(i++), "AnilinePoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Total Acid Number, mg KOH/g", (ushort)(i++), "TotalAcidNumber", "mgKOH/g", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Diesel Index", (ushort)(i++), "DieselIndex", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Characterization Factor (K Factor)", (ushort)(i++), "Watson_K", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            // Skips rows 55 to 60, which Cut1 reads as the octane and hydrocarbon-type rows. The
            // next read is Molecular Weight at row 61.
            i++;
            i++;
            i++;
            i++;
            i++;
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Molecular Weight", (ushort)(i++), "MolecularWeight", "g/mol", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Gross Heating Value, kcal/kg", (ushort)(i++), "GrossHeatingValue", "kcal/kg", string.Empty, string.Empty, xls, sheetIndex));
            i++;
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Heptane Asphaltenes, wt%", (ushort)(i++), "AsphalteneByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Micro Carbon Residue, wt%", (ushort)(i++), "MicroCarbonResidueByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Ramsbottom Carbon, wt%", (ushort)(i++), "RamsCarbonResidueByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Vanadium, ppm", (ushort)(i++), "VanadiumByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Nickel, ppm", (ushort)(i++), "NickelByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeBulkPropertyItem.Parse("Iron, ppm", (ushort)(i++), "IronByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));

            return list.ToArray();
        }

        private static ChevronCrudesCrudeCut[] ParseCrudesCrudeDistillationInput(XlsFile xls, int sheetIndex)
        {
            List<ChevronCrudesCrudeCut> list = new List<ChevronCrudesCrudeCut>();
            // The loop passes 3 through 11 to ChevronCrudesCrudeCut.Parse, the same range
            // ChevronCrudesCrudeCutCutInfo reads as columns.
            ushort colNum = 9;
            for (ushort idx = 0; idx < colNum; idx++)
            {
                list.Add(ChevronCrudesCrudeCut.Parse(idx + 3, xls, sheetIndex));
            }
            return list.ToArray();
        }

    }
}
