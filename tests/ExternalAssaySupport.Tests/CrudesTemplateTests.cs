/*
 * Builds small .xls workbooks in the Chevron, USDOE and Noise layouts with WorkbookBuilder, saves
 * them in the TestHost's folder and runs each through the host's processor. Each test first calls
 * ProcessAssayFiles to parse the file against a template, then ProceedProcessXMLs(false) to move
 * what was read into the host's case. The Noise test also inspects the converted XML between those
 * two calls. The assertions read the single resulting assay back through host.Value, the input
 * cuts and the distillation table, and each expected number can be traced to a cell the builder
 * wrote. ChevronWorkbook serves both a success test and a refusal test that moves one label.
 */
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// The templates without a style sheet (Chevron, USDOE, Noise1, Noise2): workbook, parser and
    /// Crudes.WriteToXml into the case.
    /// </summary>
    public class CrudesTemplateTests
    {
        /// <summary>Column 1 labels of the Chevron sheet 1 from row 26; null rows are not read.</summary>
        private static readonly string[] ChevronLabels =
        {
            "TBP Temp At Start, °C", "TBP Temp At End, °C", null, null, null, "Yield at End, vol%",
            "Yield of Cut (wt% of Crude)", "Yield of Cut (vol% of Crude)", "Gravity, °API", "Specific Gravity",
            "Sulfur, wt%", "Mercaptan Sulfur, ppm", "Nitrogen, ppm", "Hydrogen, wt%",
            "Viscosity @ 40 °C (104 °F), cSt", "Viscosity @ 50 °C (122 °F), cSt", "Viscosity @ 100 °C (212 °F), cSt",
            "Viscosity @ 135 °C (275 °F), cSt", "Freeze Point, °C", null, "Pour Point, °C", null, "Smoke Point, mm (ASTM)",
            "Aniline Point, °C", null, "Total Acid Number, mg KOH/g", "Cetane Index, ASTM D4737", "Diesel Index",
            "Characterization Factor (K Factor)", "Research Octane Number, Clear", "Motor Octane Number, Clear",
            "Paraffins, vol%", "Naphthenes, vol%", "Aromatics, vol%", "Thiophenes, vol%", "Molecular Weight", null,
            "Gross Heating Value, kcal/kg", null, "Heptane Asphaltenes, wt%", "Micro Carbon Residue, wt%",
            "Ramsbottom Carbon, wt%", "Vanadium, ppm", "Nickel, ppm", "Iron, ppm"
        };

        /// <summary>
        /// Sheet 1: name, date, labels in column 1, whole crude in column 2, nine cuts in columns 3
        /// to 11 (sulfur 0.1 to 0.9). Sheet 2: nine distillation cuts in columns 3 to 11.
        /// </summary>
        internal static string ChevronWorkbook(string folder, int sulfurRow)
        {
            // Eight boundaries split the nine cuts: cut c runs from bounds[c - 1] to bounds[c],
            // and the open ends are the texts "Start" and "End". Cut3 (c = 2), for example, runs
            // from 100 to 150 °C.
            double[] bounds = { 65, 100, 150, 200, 250, 350, 450, 550 };
            // The date goes in as a number with a date format. The first test expects it back only
            // as the formatted string on the assay description.
            WorkbookBuilder b = new WorkbookBuilder().Sheet("Page 1").Set(2, 1, "Sample Crude 2A").Set(74, 10, 43831, "dd-mmm-yy");
            // Labels fill column 1 downward from row 26, one row per array entry, and null entries
            // leave their row blank. Entry 10 is the sulfur label and goes to sulfurRow. At 37 it
            // is written and then overwritten by entry 11 ("Mercaptan Sulfur, ppm"), so row 36 has
            // no label.
            for (int i = 0; i < ChevronLabels.Length; i++)
                if (ChevronLabels[i] != null)
                    b.Set(i == 10 ? sulfurRow : 26 + i, 1, ChevronLabels[i]);
            // Whole-crude values sit beside their labels: row 36 is sulfur (1.5), row 38 nitrogen
            // (1200) and row 40 the 40 °C viscosity (7.3). "Start" and "End" close the first and
            // last cuts.
            b.Set(36, 2, 1.5).Set(38, 2, 1200).Set(40, 2, 7.3).Set(26, 3, "Start").Set(27, 11, "End");
            // For each cut column, the start is skipped for the first cut and the end for the
            // last, so the texts written above stay in place.
            for (int c = 0; c < 9; c++)
            {
                if (c > 0) b.Set(26, 3 + c, bounds[c - 1]);
                if (c < 8) b.Set(27, 3 + c, bounds[c]);
                // Cut sulfur is (c + 1) / 10, so Cut3 in column 5 carries 0.3.
                b.Set(36, 3 + c, (c + 1) / 10.0);
            }
            // The second sheet holds the distillation cuts that the parser turns into
            // DistillationData.
            b.Sheet("Page 2");
            // Nine yield points, one label row each from row 15, with the open ends written as
            // "Start" and "End".
            string[] yields = { "Start", "10%", "20%", "30%", "50%", "70%", "80%", "90%", "End" };
            for (int j = 0; j < yields.Length; j++)
                b.Set(15 + j, 1, "TBP °C, " + yields[j]);
            for (int c = 0; c < 9; c++)
            {
                // Row 4 names the cut "Dist c", and rows 7 and 8 give its range as 40c to 40c +
                // 100.
                b.Set(4, 3 + c, "Dist " + c).Set(7, 3 + c, 40 * c).Set(8, 3 + c, 40 * c + 100);
                // Cell value is 40c + 10j. For Dist 2 at 50% (j = 4) that is 80 + 40 = 120, the
                // value the first test asserts.
                for (int j = 0; j < yields.Length; j++)
                    b.Set(15 + j, 3 + c, 40 * c + 10 * j);
            }
            // Save returns the path of the file it wrote, which goes straight to
            // ProcessAssayFiles.
            return b.Save(Path.Combine(folder, "chevron-assay.xls"));
        }

        [Fact]
        public void ProcessAssayFiles_ChevronWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Sulfur row 36 keeps every label in its expected place.
                host.Processor.ProcessAssayFiles(ChevronWorkbook(host.Folder, 36), VALVARIAAssayTemplate.Chevron);
                // This second step moves parsed data into the case. Without it, Case.Assays stays
                // empty even after a successful parse.
                host.Processor.ProceedProcessXMLs(false);

                // Single() also fails the test if the workbook produced more than one assay.
                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Sample Crude 2A", assay.Name);
                // The test expects the well to be the crude name without its trailing token.
                Assert.Equal("Sample Crude", assay.Description.Well);
                Assert.Equal("01-Jan-20", assay.Description.AssayDateAsString);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // Nitrogen passes through a ppm conversion, so it is compared to six decimals
                // rather than exactly.
                Assert.Equal(1200, host.Value(assay, "Whole Crude", "NitrogenByWt", "ppm").Value, 6);
                Assert.Equal(7.3, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                Assert.Equal(0.3, host.Value(assay, "Cut3", "SulfurByWt", "wt %"));
                IValvariaUnitValue c = host.UnitTable.FindDimension("Temperature").FindValue("C");
                // Cut temperatures come from the "Input" raw-data cuts, and are read back in °C.
                IValvariaCutDescription cut3 = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(x => x.Name == "Cut3");
                Assert.Equal(100, cut3.LowerTemperature.GetValueInUnits(c), 6);
                Assert.Equal(150, cut3.UpperTemperature.GetValueInUnits(c), 6);

                IValvariaPropertiesForCutsTable dist = assay.DistillationData;
                // Of all the "Distillation Vol @ X Pct" instances, only the one whose parameter is
                // 50 is taken.
                IValvariaPropertyInstance at50 = dist.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct").Single(i => i.Parameter.ValueSI == 50);
                Assert.Equal(120, dist[dist.Cuts.Cuts.Single(x => x.Name == "Dist 2"), at50].GetValueInUnits(c), 6);
            }
        }

        /// <summary>
        /// A label out of place must reject the whole file rather than let a value be read into the
        /// wrong property.
        /// </summary>
        [Fact]
        public void ProcessAssayFiles_ChevronLabelOutOfPlace_IsRefusedAndNothingAdded()
        {
            using (TestHost host = new TestHost())
            {
                // With sulfurRow 37, row 36 of column 1 is blank, as traced in ChevronWorkbook.
                host.Processor.ProcessAssayFiles(ChevronWorkbook(host.Folder, 37), VALVARIAAssayTemplate.Chevron);
                host.Processor.ProceedProcessXMLs(false);

                // Neither the parsed list nor the case gains an entry, so a rejected file is
                // dropped at the parse step.
                Assert.Empty(host.Processor.ReadAssayDataLst);
                Assert.Empty(host.Case.Assays);
                // The log names the template, the expected label and the cell, but not the success
                // message.
                Assert.Contains("(Chevron): Error", host.Log);
                Assert.Contains("expected \"Sulfur, wt%\" at row 36, column 1", host.Log);
                Assert.DoesNotContain("parsed all data", host.Log);
            }
        }

        /// <summary>A workbook without a crude name is named after its file.</summary>
        [Theory]
        [InlineData("Doe Crude", "Doe Crude")]
        [InlineData(null, "doe-assay")]
        public void ProcessAssayFiles_DoeWorkbook_BecomesAssayWithSheetValues(string crudeName, string assayName)
        {
            using (TestHost host = new TestHost())
            {
                // Everything is on one "Assay" sheet. The row 16 viscosity at 77° F (12.5) is the
                // one the whole-crude viscosity assertion expects.
                WorkbookBuilder b = new WorkbookBuilder().Sheet("Assay").Set(6, 13, 43831, "dd-mmm-yy")
                    .Set(9, 3, "Sediment by Extraction, mass %").Set(9, 4, 0.01).Set(9, 9, "Water, mass %").Set(9, 12, "Salt, mass %")
                    .Set(16, 9, "Viscosity:  77° F").Set(16, 11, 12.5).Set(17, 10, "100° F").Set(22, 2, "Cut Temp.");
                // Three columns of whole-crude labels, each starting at row 12 in the column at
                // the same index in bulkColumns.
                string[][] bulk =
                {
                    new[] { "Relative Density, 60/60° F", "API Gravity", "Sulfur, mass %", "Nitrogen, mass %", "Micro Car. Res., mass %", "Pour Point, °C", "Wax, mass %" },
                    new[] { "Ni, ppm", "V, ppm", "Fe, ppm", "Cu, ppm", "Org. Cl, ppm", "UOP \"K\" Factor", "Asphaltenes, mass %" },
                    new[] { "RVP, psi @ 100° F", "Acid number, mg KOH/g", "Mercaptan Sulfur, ppm", "H2S Sulfur, ppm" }
                };
                int[] bulkColumns = { 2, 5, 9 };
                for (int t = 0; t < bulk.Length; t++)
                    for (int i = 0; i < bulk[t].Length; i++)
                        b.Set(12 + i, bulkColumns[t], bulk[t][i]);
                // Row 14 of column 2 is "Sulfur, mass %", so 0.45 in column 4 is the whole-crude
                // sulfur.
                b.Set(14, 4, 0.45);
                // Cut labels run down column 2 from row 24, so sulfur (entry 6) is row 30. The six
                // nulls leave rows 46 to 51 free for the viscosity temperatures written in column
                // 3.
                string[] cutLabels =
                {
                    "Vol. %", "Vol. Sum %", "mass %", "mass Sum  %", "Relative Density, 60/60° F", "API Gravity", "Sulfur, mass %",
                    "Mercaptan Sulfur, ppm", "H2S Sulfur, ppm", "Organic Cl, ppm", "Research Octane Number", "Motor Octane Number",
                    "Acid Number, mg KOH/g", "Cetane Index", "Aromatics, Vol. %", "Naphthalenes, Vol. %", "Wax, mass %", "UOP \"K\" Factor",
                    "Hydrogen, mass %", "Carbon, mass %", "Nitrogen, mass %", "Refractive Index, 60° C", null, null, null, null, null, null,
                    "Aniline Point, ° C", "Smoke point, mm", "Freezing Point, °C", "Cloud Point, °C", "Pour Point, °C", "Ni, ppm", "V, ppm",
                    "Fe, ppm", "Cu, ppm", "Micro Car. Res., mass %", "Asphaltenes, mass %"
                };
                for (int i = 0; i < cutLabels.Length; i++)
                    if (cutLabels[i] != null)
                        b.Set(24 + i, 2, cutLabels[i]);
                string[] viscosityLabels = { "77° F", "100° F", "130° F", "180° F", "210° F", "275° F" };
                for (int i = 0; i < viscosityLabels.Length; i++)
                    b.Set(46 + i, 3, viscosityLabels[i]);
                // Ten cuts in columns 3 to 11 and 13; the last two start where the sheet leaves
                // them empty, at 650 and 1050 F.
                double[] bounds = { 60, 100, 200, 300, 400, 500, 550, 600, 650 };
                // Cuts 1 to 8 get both bounds from the array: Cut3 (p = 2) runs 200 to 300 F. The
                // last two get only an upper bound of 1200.
                for (int p = 0; p < 10; p++)
                {
                    // Column 12 is skipped, so the tenth cut sits in column 13.
                    int column = p == 9 ? 13 : 3 + p;
                    if (p < 8) b.Set(21, column, bounds[p]);
                    b.Set(22, column, p < 8 ? bounds[p + 1] : 1200);
                    // Sulfur row 30 gets (p + 1) / 10, so Cut3 is 0.3 and Cut10 is 1.0.
                    b.Set(30, column, (p + 1) / 10.0);
                }
                // Without a crude name in row 4, column 3, the assay takes the file name without
                // its extension.
                if (crudeName != null)
                    b.Set(4, 3, crudeName);
                string path = b.Save(Path.Combine(host.Folder, "doe-assay.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.USDOE);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal(assayName, assay.Name);
                Assert.Equal("USDOE", assay.Description.SourceReference);
                Assert.Equal(0.45, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(12.5, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                Assert.Equal(0.3, host.Value(assay, "Cut3", "SulfurByWt", "wt %"));
                Assert.Equal(1.0, host.Value(assay, "Cut10", "SulfurByWt", "wt %"));
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                IValvariaCutDescription[] cuts = assay.namedRawDataCuts["Input"].Cuts.Cuts.ToArray();
                Assert.Equal(200, cuts.Single(x => x.Name == "Cut3").LowerTemperature.GetValueInUnits(f), 6);
                Assert.Equal(300, cuts.Single(x => x.Name == "Cut3").UpperTemperature.GetValueInUnits(f), 6);
                Assert.Equal(1050, cuts.Single(x => x.Name == "Cut10").LowerTemperature.GetValueInUnits(f), 6);
            }
        }

        /// <summary>
        /// One workbook for both Noise templates: bulk values in column 3 for the IBP - 950 F part
        /// and column 4 for the 950 F+ part; the SimDis sheet feeds Noise1, SimDis Full Noise2.
        /// SimDis Full is the last sheet, sulfur the last row of its sheet, and each SimDis sheet
        /// gives its weight percents again in a second table in °C.
        /// </summary>
        [Theory]
        [InlineData(VALVARIAAssayTemplate.Noise1, "noise-sample (IBP - 950 F)", 0.8, 200, 500)]
        [InlineData(VALVARIAAssayTemplate.Noise2, "noise-sample (+950 F)", 2.1, 1000, 1100)]
        public void ProcessAssayFiles_NoiseWorkbook_BecomesAssayWithSheetValues(VALVARIAAssayTemplate template, string name, double sulfur, double cut3Start, double cut3End)
        {
            // One workbook feeds both templates, and the template chosen decides which column and
            // SimDis sheet are read.
            using (TestHost host = new TestHost())
            {
                // Columns 3 and 4 hold the two parts' values, so sulfur is 0.8 for Noise1 and 2.1
                // for Noise2, matching the inline data.
                WorkbookBuilder b = new WorkbookBuilder().Sheet("Bulk Properties").Set(6, 13, 43831, "dd-mmm-yy")
                    .Set(5, 1, "Viscosity @ 210F (D445), cst").Set(5, 3, 3.2).Set(5, 4, 150)
                    .Set(6, 1, "Specific Gravity 60/60").Set(6, 3, 0.86).Set(6, 4, 0.98)
                    .Set(7, 1, "Total Sulfur, (D4294), wt.%").Set(7, 3, 0.8).Set(7, 4, 2.1)
                    .Sheet("HPLC");
                // Five weight percents with boiling points in °F per sheet. The expected Cut3
                // range is the second and third points of the sheet the template reads: 200 to 500
                // or 1000 to 1100.
                double[] wt = { 0, 10, 50, 90, 100 };
                double[][] bp = { new double[] { 100, 200, 500, 800, 950 }, new double[] { 950, 1000, 1100, 1250, 1400 } };
                string[] sheets = { "SimDis", "SimDis Full" };
                for (int s = 0; s < 2; s++)
                {
                    b.Sheet(sheets[s]).Set(1, 1, "Simulated distillation").Set(3, 1, "Wt%").Set(3, 3, "BP, °F").Set(3, 5, "Wt%").Set(3, 7, "BP, °C");
                    for (int r = 0; r < wt.Length; r++)
                        b.Set(4 + r, 1, wt[r]).Set(4 + r, 3, bp[s][r]).Set(4 + r, 5, wt[r]).Set(4 + r, 7, (bp[s][r] - 32) / 1.8);
                }
                string path = b.Save(Path.Combine(host.Folder, "noise-sample.xls"));

                host.Processor.ProcessAssayFiles(path, template);
                // The converted XML is checked before ProceedProcessXMLs moves the entry into the
                // case.
                System.Xml.XmlNode sg = host.Processor.ReadAssayDataLst.Single().ConvertedXmlDoc.SelectSingleNode("//BulkProperty/StdLiquidDensity");
                // 60/60 is measured at 60 F.
                Assert.Equal("15.5556 C", sg.Attributes["ParameterValue"].Value + " " + sg.Attributes["ParameterUnit"].Value);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                // The test expects the name to be the file name followed by the part of the crude
                // in brackets.
                Assert.Equal(name, assay.Name);
                Assert.Equal(sulfur, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                IValvariaCutDescription cut3 = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(x => x.Name == "Cut3");
                Assert.Equal(cut3Start, cut3.LowerTemperature.GetValueInUnits(f), 6);
                Assert.Equal(cut3End, cut3.UpperTemperature.GetValueInUnits(f), 6);
            }
        }
    }
}
