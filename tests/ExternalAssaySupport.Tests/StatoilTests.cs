/*
 * Builds small workbooks in code, runs each one through the processor's two steps, and checks the
 * assay that lands in the host's case. ProcessAssayFiles converts a workbook into an entry of
 * ReadAssayDataLst. ProceedProcessXMLs then imports it into the current case, so the asserts on
 * the case hold only after both calls. Three sheet layouts are covered, two of them passed with
 * the same template value. The tests also cover text numbers read under a comma-decimal culture
 * and workbooks no parser accepts. AssertDistillation reads one temperature from the assay's
 * distillation table by curve name and yield.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// Workbooks in the three layouts the Statoil cascade reads (StatoilLoadAndParse with
    /// Statoil.xslt, Statoil2LoadAndParse and Statoil3LoadAndParse with Statoil2.xslt) into the case.
    /// </summary>
    public class StatoilTests
    {
        [Fact]
        public void ProcessAssayFiles_StatoilWorkbook_BecomesAssayWithSheetValues()
        {
            // Each test gets its own TestHost with a fresh temp folder and case; disposing it
            // deletes the folder, so the saved workbook and the log exist only inside the using
            // block.
            using (TestHost host = new TestHost())
            {
                // Summary-sheet layout: header cells in row 1 mark the general, molecules and
                // whole-crude blocks, rows 9 and 10 give each cut column's start and end, and row
                // 11 holds a property per cut. Column 2 runs IBP to FBP, column 3 IBP to 150 and
                // column 4 150 to FBP, which the asserts below read as the whole crude, Cut1 and
                // Cut2.
                string path = new WorkbookBuilder().Sheet("Summary")
                    .Set(1, 1, "General Information").Set(1, 4, "Molecules (wt%)").Set(1, 7, "Whole Crude Properties")
                    .Set(2, 1, "Crude Name").Set(2, 2, "Testcrude 2020").Set(2, 4, "i-Butane").Set(2, 5, 0.3)
                    .Set(2, 7, "Density @ 15°C (g/cc)").Set(2, 8, 0.85)
                    .Set(3, 7, "Total Sulphur (% wt)").Set(3, 8, 1.2)
                    .Set(9, 1, "Start (°C)").Set(9, 2, "IBP").Set(9, 3, "IBP").Set(9, 4, 150)
                    .Set(10, 1, "End (°C)").Set(10, 2, "FBP").Set(10, 3, 150).Set(10, 4, "FBP")
                    .Set(11, 1, "Total Sulphur (% wt)").Set(11, 2, 1.2).Set(11, 3, 0.01).Set(11, 4, 2.1)
                    .Sheet("Distillation")
                    .Set(1, 1, "Boiling Point (°C)").Set(1, 2, "Wgt %")
                    .Set(2, 1, 100).Set(2, 2, 10)
                    .Set(3, 1, 350).Set(3, 2, 50)
                    .Save(Path.Combine(host.Folder, "statoil.xlsx"));

                // Only converts; the converted document waits in ReadAssayDataLst until
                // ProceedProcessXMLs imports it into the case, as a later test shows by reading
                // the list between the two calls.
                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                host.Processor.ProceedProcessXMLs(false);

                // Single fails unless the import added exactly one assay.
                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Statoil", assay.Description.SourceReference);
                // Density is given in g/cc and read back in kg/m3: 0.85 g/cc × 1000 = 850,
                // compared to six decimal places because the unit conversion is done in floating
                // point.
                Assert.Equal(850, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3").Value, 6);
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // Cut2 is the 150-to-FBP column, so its sulphur is the 2.1 from row 11 column 4,
                // not the 0.01 of the IBP-to-150 column.
                Assert.Equal(2.1, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                IValvariaPropertiesForCutsTable gc = assay.ComponentData;
                // The sheet's "i-Butane" cell becomes the component parameter ISOBUTANE; Single
                // fails if that instance is missing or repeated.
                IValvariaPropertyInstance isobutane = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == "ISOBUTANE");
                // The first cut of the component table carries the light-end mass composition, 0.3
                // here.
                Assert.Equal(0.3, gc[gc.Cuts[0], isobutane].ValueSI, 6);
                // The Distillation sheet's row of 350 °C at 50 wt % has to appear as the 50 %
                // point of the whole mass curve.
                AssertDistillation(assay, "Whole Distillation (Mass)", "Distillation Mass @ X Pct", 50, 350);
            }
        }

        [Fact]
        public void ProcessAssayFiles_EnglishTextValuesUnderGermanCulture_KeepTheirMagnitude()
        {
            // The current culture is saved here and restored in finally, so a failing assert
            // cannot leave later tests running under German number formats.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // In de-DE the comma is the decimal separator and the dot a group separator, so a
            // culture-bound parse of the text "0.85" would give 85 and the density would read
            // 85000 kg/m3 instead of 850.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The Distillation sheet is created without cells, so this test asserts no
                // distillation values.
                using (TestHost host = new TestHost())
                {
                    // Values typed as text, as an English sheet gives them, beside a number cell.
                    string path = new WorkbookBuilder().Sheet("Summary")
                        .Set(1, 1, "General Information").Set(1, 4, "Molecules (wt%)").Set(1, 7, "Whole Crude Properties")
                        .Set(2, 1, "Crude Name").Set(2, 2, "Testcrude 2020")
                        .Set(2, 7, "Density @ 15°C (g/cc)").Set(2, 8, "0.85")
                        .Set(3, 7, "Total Sulphur (% wt)").Set(3, 8, 1.2)
                        .Set(9, 1, "Start (°C)").Set(9, 2, "IBP").Set(9, 3, "IBP").Set(9, 4, 150)
                        .Set(10, 1, "End (°C)").Set(10, 2, "FBP").Set(10, 3, 150).Set(10, 4, "FBP")
                        .Set(11, 1, "Total Sulphur (% wt)").Set(11, 2, 1.2).Set(11, 3, 0.01).Set(11, 4, "2.1")
                        .Sheet("Distillation")
                        .Save(Path.Combine(host.Folder, "statoil.xlsx"));

                    host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                    host.Processor.ProceedProcessXMLs(false);

                    IValvariaAssay assay = host.Case.Assays.Single();
                    Assert.Equal(850, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3").Value, 6);
                    Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                    // The text "2.1" in a cut column has to keep its magnitude under de-DE just as
                    // the whole-crude density does.
                    Assert.Equal(2.1, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ProcessAssayFiles_Statoil2Workbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Table-numbered layout: a title and crude name, whole-crude rows with a unit
                // column, then blocks each followed by a "Table n" row for cut properties,
                // mass-yield distillation, volume-yield distillation, composition and tests. The
                // cut header "IBP - 150" / "150+" gives Cut1 and Cut2.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 1, "CRUDE OIL ASSAY")
                    .Set(2, 1, "Testcrude 2021")
                    .Set(3, 1, "Analysis of the whole crude:")
                    .Set(4, 1, "Density at 15 °C").Set(4, 2, "kg/m3").Set(4, 3, 850)
                    .Set(5, 1, "Sulphur").Set(5, 2, "mass%").Set(5, 3, 1.2)
                    .Set(6, 1, "Pour point").Set(6, 2, "°C")
                    .Set(7, 1, "ND = not detectable")
                    .Set(8, 1, "Table 1")
                    .Set(9, 1, "Fraction").Set(9, 3, "IBP - 150").Set(9, 4, "150+")
                    .Set(10, 1, "Sulphur").Set(10, 2, "mass%").Set(10, 3, 0.01).Set(10, 4, 2.1)
                    .Set(11, 1, "Nickel").Set(11, 2, "µg/kg").Set(11, 3, 50).Set(11, 4, 8000)
                    .Set(12, 1, "Table 2")
                    .Set(13, 1, "DISTILLATION")
                    .Set(14, 2, "Yield, mass %").Set(14, 6, "Temperature")
                    .Set(15, 6, "°C")
                    .Set(16, 1, "Gases").Set(16, 5, 2).Set(16, 6, 36)
                    .Set(17, 5, 50).Set(17, 6, 350)
                    .Set(19, 1, "Table 3")
                    .Set(20, 1, "DISTILLATION")
                    .Set(21, 2, "Yield, volume %").Set(21, 6, "Temperature")
                    .Set(23, 1, "Gases").Set(23, 5, 3).Set(23, 6, 36)
                    .Set(24, 5, 50).Set(24, 6, 340)
                    .Set(25, 1, "Table 4")
                    .Set(26, 1, "COMPOSITIONAL ANALYSIS")
                    .Set(27, 1, "Propane").Set(27, 4, 0.5)
                    .Set(28, 1, "Unidentified C7 paraffins").Set(28, 4, 0.3)
                    .Set(29, 4, 0.8)
                    .Set(30, 1, "TOTAL")
                    .Set(31, 1, "Table 5")
                    .Set(32, 1, "TEST")
                    .Set(33, 1, "Sulphur").Set(33, 2, "mass%").Set(33, 4, "ASTM D4294")
                    .Set(34, 1, "Table 6")
                    .Set(35, 1, "End of report")
                    .Save(Path.Combine(host.Folder, "statoil2.xls"));

                // Same template value as the summary-sheet test, yet a different layout is read,
                // and the same source reference is expected.
                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                // Reading ReadAssayDataLst before the import checks the converted XML itself;
                // Single fails unless exactly one document was produced.
                XmlDocument crudes = host.Processor.ReadAssayDataLst.Single().ConvertedXmlDoc;
                // Each distillation block has two data rows, and Dist2 is expected to carry both
                // as points.
                Assert.Equal(2, crudes.SelectNodes("//DistillationInput/Cut[@Name='Dist2']/DistPoint").Count);
                // The composition label is upper-cased with its spaces dropped, and the expected
                // value is the labelled row's text "0.3", not the unlabelled 0.8 row below it.
                Assert.Equal("0.3", crudes.SelectSingleNode("//Component[@Label='UNIDENTIFIEDC7PARAFFINS']/@Value").Value);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Statoil", assay.Description.SourceReference);
                // Given already in kg/m3, so 850 is compared exactly with no conversion.
                Assert.Equal(850, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3"));
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(2.1, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                // Nickel is given in µg/kg: 1 µg/kg is 1e-9 of the mass, or 1e-7 wt %, so 8000
                // µg/kg reads as 8000e-7 = 0.0008 wt %, compared to twelve places.
                Assert.Equal(8000e-7, host.Value(assay, "Cut2", "NickelByWt", "wt %").Value, 12);
                // Mass-yield table row 17, 50 % at 350 °C, is expected in curve Dist1.
                AssertDistillation(assay, "Dist1", "Distillation Mass @ X Pct", 50, 350);
            }
        }

        [Fact]
        public void ProcessAssayFiles_EquinorWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Paged layout: "Page n of 5" rows split the sheet, and a TEST/CRUDE block gives
                // whole-crude values in column 6. The block after page 4 has cut bounds in rows 12
                // and 13 (C5 to 150 in column 6, 150 to 150+ in column 7), with per-cut properties
                // and distillation rows beneath.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "CRUDE OIL ASSAY")
                    .Set(2, 2, "Testcrude 2022")
                    .Set(3, 1, "Page 1 of 5")
                    .Set(4, 1, "Page 2 of 5")
                    .Set(5, 1, "Page 3 of 5")
                    .Set(6, 1, "TEST").Set(6, 6, "CRUDE")
                    .Set(7, 1, "Sulphur").Set(7, 4, "ASTM D4294").Set(7, 5, "wt %").Set(7, 6, 1.5)
                    .Set(8, 1, "Composition")
                    .Set(9, 1, "  Saturates").Set(9, 4, "ASTM D2007").Set(9, 5, "wt %").Set(9, 6, 60)
                    .Set(11, 1, "Page 4 of 5")
                    .Set(12, 1, "TEST").Set(12, 6, "C5").Set(12, 7, 150)
                    .Set(13, 6, 150).Set(13, 7, "150+")
                    .Set(14, 1, "Sulphur").Set(14, 4, "ASTM D4294").Set(14, 5, "wt %").Set(14, 6, 0.02).Set(14, 7, 2.5)
                    .Set(15, 2, "IBP").Set(15, 4, "°C").Set(15, 6, 40).Set(15, 7, 160)
                    .Set(16, 2, "50%").Set(16, 6, 100).Set(16, 7, 250)
                    .Set(17, 2, "FBP").Set(17, 6, 150).Set(17, 7, 420)
                    .Set(18, 1, "Nitrogen").Set(18, 4, "ASTM D4629").Set(18, 5, "wt %").Set(18, 6, "<0.01").Set(18, 7, 0.2)
                    .Set(19, 1, "C.N.B.D")
                    .Set(20, 1, "Page 5 of 5")
                    .Set(21, 1, "Light hydrocarbons, mass%, ASTM D5134").Set(21, 5, "IBP")
                    .Set(22, 5, 65)
                    .Set(24, 1, "Propane").Set(24, 4, 0.5).Set(24, 5, 0.6)
                    .Set(26, 1, "C10+")
                    .Save(Path.Combine(host.Folder, "equinor.xlsx"));

                // This layout is passed with its own template value, not the one the other two
                // layouts share.
                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil3);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Equinor", assay.Description.SourceReference);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(2.5, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                Assert.Equal(0.2, host.Value(assay, "Cut2", "NitrogenByWt", "wt %"));
                // The "<0.01" text in column 6 is expected to arrive as 0.0099, just below the
                // bound, compared to nine places.
                Assert.Equal(0.0099, host.Value(assay, "Cut1", "NitrogenByWt", "wt %").Value, 9);
                // Rows 15 to 17 are Cut2's distillation, so the "50%" row's column 7 value of 250
                // must be the 50 % point of Dist2.
                AssertDistillation(assay, "Dist2", "Distillation Mass @ X Pct", 50, 250);

                // Under a comma-decimal culture the sheet's "<0.01" is still read with its dot.
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Emptied so the second pass imports only the document it converts; the first
                // assay stays in the case, which is why the check below skips it.
                host.Processor.ReadAssayDataLst.Clear();
                try
                {
                    // Set inside try so the finally restores the saved culture even when
                    // conversion or import throws.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil3);
                    host.Processor.ProceedProcessXMLs(false);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // Skip(1).Single() takes the assay from the second pass, the only one converted
                // under de-DE.
                Assert.Equal(0.0099, host.Value(host.Case.Assays.Skip(1).Single(), "Cut1", "NitrogenByWt", "wt %").Value, 9);
            }
        }

        [Fact]
        public void ProcessAssayFiles_WorkbookNoStatoilParserReads_IsLoggedAndAddsNothing()
        {
            using (TestHost host = new TestHost())
            {
                // A one-sheet workbook with a sulphur row but none of the header cells the three
                // tested layouts carry.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 1, "Crude assay").Set(2, 1, "Sulphur").Set(2, 2, 1.2)
                    .Save(Path.Combine(host.Folder, "other.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                host.Processor.ProceedProcessXMLs(false);

                // A failed conversion leaves both the read list and the case empty, and the log
                // gets a line naming the path and the template followed by "Error".
                Assert.Empty(host.Processor.ReadAssayDataLst);
                Assert.Empty(host.Case.Assays);
                Assert.Contains("Convert " + path + " (Statoil): Error", host.Log);

                // A summary sheet without the cut table is handed on like any other layout.
                string summary = new WorkbookBuilder().Sheet("Summary")
                    .Set(1, 1, "General Information").Set(1, 4, "Molecules (wt%)").Set(1, 7, "Whole Crude Properties")
                    .Set(2, 1, "Crude Name").Set(2, 2, "Testcrude 2020").Set(2, 7, "Total Sulphur (% wt)").Set(2, 8, 1.2)
                    .Save(Path.Combine(host.Folder, "summary.xlsx"));
                // Only conversion runs here; the expected outcome is no read entry and a log whose
                // last text is the invalid-format message.
                host.Processor.ProcessAssayFiles(summary, VALVARIAAssayTemplate.Statoil);
                Assert.Empty(host.Processor.ReadAssayDataLst);
                Assert.EndsWith("Invalid file format", host.Log.TrimEnd());
            }
        }

        /// <summary>
        /// The temperature at yield percent of the named curve in the assay's distillation table.
        /// </summary>
        private static void AssertDistillation(IValvariaAssay assay, string curve, string property, double yield, double temperature)
        {
            IValvariaPropertiesForCutsTable dist = assay.DistillationData;
            // Exact double match on the yield parameter, so the value passed must equal the stored
            // percent; Single throws when there is no match or more than one.
            IValvariaPropertyInstance at = dist.Properties.PropertyInstancesForProperty(property).Single(i => i.Parameter.ValueSI == yield);
            // The cut is picked by name among the distillation table's cuts, and the temperature
            // is compared as its raw ValueSI to six places, with no unit conversion.
            Assert.Equal(temperature, dist[dist.Cuts.Cuts.Single(c => c.Name == curve), at].ValueSI, 6);
        }
    }
}
