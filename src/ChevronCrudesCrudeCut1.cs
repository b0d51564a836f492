/*
 * Builds the first cut table from sheet 1 as one ChevronCrudesCrudeCutCutInfo per property row,
 * starting at row 26. Each row's label in column 1 must match the expected text, or parsing stops
 * with a ParsingException. The per-cut values are taken from columns 3 to 11. These are the same
 * rows that ChevronCrudesCrude reads for bulk properties, where column 2 is used instead. This
 * table also covers rows the bulk pass skips: Mercaptan Sulfur, Hydrogen, Cetane Index and the
 * octane and hydrocarbon-type rows.
 */
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeCut1 : CrudesCrudeCut1
    {
        /// <summary>
        /// Entries keep sheet order. Each label, key and unit passed here is tied to one row
        /// number, so inserting or removing a call shifts every later row.
        /// </summary>
        internal static ChevronCrudesCrudeCut1 Parse(XlsFile xls, int sheetIndex)
        {
            ChevronCrudesCrudeCut1 cut = new ChevronCrudesCrudeCut1();

            // TBP start and end sit at rows 26 and 27; rows 28 to 30 are skipped.
            var row = 26; //Excel row no. starts with 1 instead of 0;

            List<ChevronCrudesCrudeCutCutInfo> list = new List<ChevronCrudesCrudeCutCutInfo>();

            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("TBP Temp At Start, °C", (ushort)(row++), "IBP", "C", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("TBP Temp At End, °C", (ushort)(row++), "FBP", "C", string.Empty, string.Empty, xls, sheetIndex));
            row++;
            row++;
            row++;
            // Row 31. Rows 31 to 44 are read without gaps, Yield at End through Freeze Point.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Yield at End, vol%", (ushort)(row++), "CumulativeYieldByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Yield of Cut (wt% of Crude)", (ushort)(row++), "CutYieldByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Yield of Cut (vol% of Crude)", (ushort)(row++), "CutYieldByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Gravity, °API", (ushort)(row++), "API_Gravity", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            // This row (35) is also the bulk Specific Gravity row; here it is given the unit
            // SG_60/60 and no parameter.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Specific Gravity", (ushort)(row++), "StdLiquidDensity", "SG_60/60", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Sulfur, wt%", (ushort)(row++), "SulfurByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Mercaptan Sulfur, ppm", (ushort)(row++), "MercaptanSulfurByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Nitrogen, ppm", (ushort)(row++), "NitrogenByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Hydrogen, wt%", (ushort)(row++), "HydrogenByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            // The four viscosity rows (40 to 43) share the key KinematicViscosity. Only
            // ParameterValue, the temperature, tells them apart.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Viscosity @ 40 °C (104 °F), cSt", (ushort)(row++), "KinematicViscosity", "cSt", "40", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Viscosity @ 50 °C (122 °F), cSt", (ushort)(row++), "KinematicViscosity", "cSt", "50", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Viscosity @ 100 °C (212 °F), cSt", (ushort)(row++), "KinematicViscosity", "cSt", "100", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Viscosity @ 135 °C (275 °F), cSt", (ushort)(row++), "KinematicViscosity", "cSt", "135", "C", xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Freeze Point, °C", (ushort)(row++), "FreezePoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            // Row 45 is skipped, Pour Point is row 46, and row 47 is skipped.
            row++;
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Pour Point, °C", (ushort)(row++), "PourPoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            row++;
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Smoke Point, mm (ASTM)", (ushort)(row++), "SmokePt", "mm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Aniline Point, °C", (ushort)(row++), "AnilinePoint", "C", string.Empty, string.Empty, xls, sheetIndex));
            row++;
            // Row 51. Cetane Index follows at row 52, a row the bulk pass does not read.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Total Acid Number, mg KOH/g", (ushort)(row++), "TotalAcidNumber", "mgKOH/g", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Cetane Index, ASTM D4737", (ushort)(row++), "CetaneIndex", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Diesel Index", (ushort)(row++), "DieselIndex", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Characterization Factor (K Factor)", (ushort)(row++), "Watson_K", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            // Rows 55 to 60, RON through Molecular Weight, are read here but skipped by the bulk
            // pass.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Research Octane Number, Clear", (ushort)(row++), "RONClear", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Motor Octane Number, Clear", (ushort)(row++), "MONClear", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Paraffins, vol%", (ushort)(row++), "ParaffinsByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Naphthenes, vol%", (ushort)(row++), "NaphthenesByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Aromatics, vol%", (ushort)(row++), "AromByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Thiophenes, vol%", (ushort)(row++), "ThiophenesByVol", "vol %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Molecular Weight", (ushort)(row++), "MolecularWeight", string.Empty, string.Empty, string.Empty, xls, sheetIndex));
            // Row 62 is skipped, Gross Heating Value is row 63, and row 64 is skipped.
            row++;
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Gross Heating Value, kcal/kg", (ushort)(row++), "GrossHeatingValue", "kcal/kg", string.Empty, string.Empty, xls, sheetIndex));
            row++;
            // Rows 65 to 70 close the table, the same rows as the end of the bulk list.
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Heptane Asphaltenes, wt%", (ushort)(row++), "AsphalteneByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Micro Carbon Residue, wt%", (ushort)(row++), "MicroCarbonResidueByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Ramsbottom Carbon, wt%", (ushort)(row++), "RamsCarbonResidueByWt", "wt %", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Vanadium, ppm", (ushort)(row++), "VanadiumByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Nickel, ppm", (ushort)(row++), "NickelByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));
            list.Add(ChevronCrudesCrudeCutCutInfo.Parse("Iron, ppm", (ushort)(row++), "IronByWt", "ppm", string.Empty, string.Empty, xls, sheetIndex));

            // The cut holds only the per-row entries; nothing else on the sheet is stored.
            cut.CutInfo = list.ToArray();

            return cut;
        }
    }
}
