using System.Globalization;
using System.IO;
using System.Linq;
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
            using (TestHost host = new TestHost())
            {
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

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Statoil", assay.Description.SourceReference);
                Assert.Equal(850, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3").Value, 6);
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(2.1, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                IValvariaPropertiesForCutsTable gc = assay.ComponentData;
                IValvariaPropertyInstance isobutane = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == "ISOBUTANE");
                Assert.Equal(0.3, gc[gc.Cuts[0], isobutane].ValueSI, 6);
                AssertDistillation(assay, "Whole Distillation (Mass)", "Distillation Mass @ X Pct", 50, 350);
            }
        }

        [Fact]
        public void ProcessAssayFiles_EnglishTextValuesUnderGermanCulture_KeepTheirMagnitude()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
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
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 1, "CRUDE OIL ASSAY")
                    .Set(2, 1, "Testcrude 2021")
                    .Set(3, 1, "Analysis of the whole crude:")
                    .Set(4, 1, "Density at 15 °C").Set(4, 2, "kg/m3").Set(4, 3, 850)
                    .Set(5, 1, "Sulphur").Set(5, 2, "mass%").Set(5, 3, 1.2)
                    .Set(6, 1, "ND = not detectable")
                    .Set(7, 1, "Table 1")
                    .Set(8, 1, "Fraction").Set(8, 3, "IBP - 150").Set(8, 4, "150+")
                    .Set(9, 1, "Sulphur").Set(9, 2, "mass%").Set(9, 3, 0.01).Set(9, 4, 2.1)
                    .Set(10, 1, "Table 2")
                    .Set(11, 1, "DISTILLATION")
                    .Set(12, 2, "Yield, mass %").Set(12, 6, "Temperature")
                    .Set(13, 6, "°C")
                    .Set(14, 1, "Gases").Set(14, 5, 2).Set(14, 6, 36)
                    .Set(15, 5, 50).Set(15, 6, 350)
                    .Set(17, 1, "Table 3")
                    .Set(18, 1, "COMPOSITIONAL ANALYSIS, MASS %")
                    .Set(19, 1, "Propane").Set(19, 4, 0.5)
                    .Set(20, 1, "TOTAL")
                    .Set(21, 1, "Table 4")
                    .Set(22, 1, "TEST")
                    .Set(23, 1, "Sulphur").Set(23, 2, "mass%").Set(23, 4, "ASTM D4294")
                    .Set(24, 1, "End of report")
                    .Save(Path.Combine(host.Folder, "statoil2.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Statoil", assay.Description.SourceReference);
                Assert.Equal(850, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3"));
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(2.1, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                AssertDistillation(assay, "Dist1", "Distillation Mass @ X Pct", 50, 350);
            }
        }

        [Fact]
        public void ProcessAssayFiles_EquinorWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "CRUDE OIL ASSAY")
                    .Set(2, 2, "Testcrude 2022")
                    .Set(3, 1, "Page 1 of 3")
                    .Set(4, 1, "TEST").Set(4, 6, "CRUDE")
                    .Set(5, 1, "Sulphur").Set(5, 4, "ASTM D4294").Set(5, 5, "wt %").Set(5, 6, 1.5)
                    .Set(6, 1, "Page 2 of 3")
                    .Set(7, 1, "TEST").Set(7, 6, "C5").Set(7, 7, 150)
                    .Set(8, 6, 150).Set(8, 7, "150+")
                    .Set(9, 1, "Sulphur").Set(9, 4, "ASTM D4294").Set(9, 5, "wt %").Set(9, 6, 0.02).Set(9, 7, 2.5)
                    .Set(10, 2, "IBP").Set(10, 4, "°C").Set(10, 6, 40).Set(10, 7, 160)
                    .Set(11, 2, "50%").Set(11, 6, 100).Set(11, 7, 250)
                    .Set(12, 2, "FBP").Set(12, 6, 150).Set(12, 7, 420)
                    .Set(14, 1, "C.N.B.D")
                    .Set(15, 1, "Page 3 of 3")
                    .Set(16, 1, "Light hydrocarbons, mass%, ASTM D5134").Set(16, 5, "IBP")
                    .Set(17, 5, 65)
                    .Set(19, 1, "Propane").Set(19, 4, 0.5).Set(19, 5, 0.6)
                    .Set(21, 1, "C10+")
                    .Save(Path.Combine(host.Folder, "equinor.xlsx"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil3);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Equinor", assay.Description.SourceReference);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(2.5, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                AssertDistillation(assay, "Dist2", "Distillation Mass @ X Pct", 50, 250);
            }
        }

        [Fact]
        public void ProcessAssayFiles_WorkbookNoStatoilParserReads_IsLoggedAndAddsNothing()
        {
            using (TestHost host = new TestHost())
            {
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 1, "Crude assay").Set(2, 1, "Sulphur").Set(2, 2, 1.2)
                    .Save(Path.Combine(host.Folder, "other.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Statoil);
                host.Processor.ProceedProcessXMLs(false);

                Assert.Empty(host.Processor.ReadAssayDataLst);
                Assert.Empty(host.Case.Assays);
                Assert.Contains("Convert " + path + " (Statoil): Error", host.Log);
            }
        }

        /// <summary>
        /// The temperature at yield percent of the named curve in the assay's distillation table.
        /// </summary>
        private static void AssertDistillation(IValvariaAssay assay, string curve, string property, double yield, double temperature)
        {
            IValvariaPropertiesForCutsTable dist = assay.DistillationData;
            IValvariaPropertyInstance at = dist.Properties.PropertyInstancesForProperty(property).Single(i => i.Parameter.ValueSI == yield);
            Assert.Equal(temperature, dist[dist.Cuts.Cuts.Single(c => c.Name == curve), at].ValueSI, 6);
        }
    }
}
