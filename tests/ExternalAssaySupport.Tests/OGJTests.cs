/*
 * Builds OGJ workbooks with one Crudes sheet, where row 2 labels each column, row 3 gives units,
 * and each crude takes a block of rows, one per product. The processor imports them with the OGJ
 * template and makes one assay per crude name. The tests check descriptions, bulk and cut values,
 * light ends and distillation points, and that OGJImportAssay writes into the case passed to it.
 */
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// OGJ workbooks through OGJLoadAndParse and ogj.xslt: each crude on the sheet becomes an assay.
    /// </summary>
    public class OGJTests
    {
        /// <summary>
        /// Two crudes: Alpha (whole crude with light ends and a distillation, Naphtha, Residue) and
        /// Beta (whole crude, Residue). Labels in row 2, units in row 3, one block of rows per crude.
        /// </summary>
        private static string Workbook(string folder)
        {
            // Saves the sheet from Crudes unchanged to ogj.xls in the given folder and returns the
            // path.
            return Crudes().Save(Path.Combine(folder, "ogj.xls"));
        }

        /// <summary>The sheet of <see cref="Workbook"/>, to add rows to.</summary>
        private static WorkbookBuilder Crudes()
        {
            // Columns 139 to 143 hold the light-end components. The two Range columns give each
            // product's cut in degrees F and in degrees C, for example IBP-392 and IBP-200. A
            // row's Sample Date supplies the year that the tests expect after the crude's name.
            return new WorkbookBuilder().Sheet("Crudes")
                .Set(2, 1, "Official Crude Name").Set(3, 2, "Area").Set(2, 3, "Country of Origin").Set(2, 4, "Product")
                .Set(2, 5, "Range").Set(3, 5, "Degrees F").Set(2, 6, "Range").Set(3, 6, "Degrees C")
                .Set(2, 7, "ASTM Distillation IBP").Set(2, 8, "ASTM Distillation 50 %").Set(2, 9, "ASTM Distillation End point")
                .Set(2, 10, "Yield").Set(3, 10, "vol %").Set(2, 11, "Specific gravity").Set(2, 12, "Nickel").Set(3, 12, "ppm")
                .Set(2, 13, "Aromatics").Set(3, 13, "vol %").Set(2, 14, "API gravity").Set(2, 15, "Sulfur").Set(3, 15, "wt %")
                .Set(2, 16, "Pour pt.").Set(3, 16, "degrees F").Set(2, 17, "Viscosity").Set(3, 17, "cSt")
                .Set(2, 18, "Refractive index").Set(3, 18, "nD @ 20 deg. C").Set(2, 19, "RON").Set(3, 19, "Other")
                .Set(2, 20, "Sample Date").Set(2, 32, "Notes 2")
                .Set(2, 139, "Methane").Set(3, 139, "wt %").Set(2, 140, "Propane").Set(3, 140, "wt %").Set(2, 141, "n-Butane").Set(3, 141, "wt %")
                .Set(2, 142, "Iso-Pentane").Set(3, 142, "wt %").Set(2, 143, "n-Pentane").Set(3, 143, "vol %")
                .Set(5, 1, "Alpha").Set(5, 2, "Europe").Set(5, 3, "Norway").Set(5, 4, "Whole crude")
                .Set(5, 7, 90).Set(5, 8, 500).Set(5, 9, 1000).Set(5, 14, 35.2).Set(5, 15, 1.2).Set(5, 16, -10)
                .Set(5, 18, 1.48).Set(5, 139, 0.1).Set(5, 140, 0.5).Set(5, 141, 1.0).Set(5, 142, 0.8).Set(5, 143, 1.2)
                .Set(6, 1, "Alpha").Set(6, 4, "Naphtha").Set(6, 5, "IBP-392").Set(6, 6, "IBP-200")
                .Set(6, 10, 20).Set(6, 11, 0.75).Set(6, 13, 10).Set(6, 15, 0.01).Set(6, 140, 2.0)
                .Set(6, 17, 0.8).Set(6, 18, 1.415).Set(6, 19, "RON: 62")
                .Set(7, 1, "Alpha").Set(7, 4, "Residue").Set(7, 5, "392-FBP").Set(7, 6, "200-FBP")
                .Set(7, 10, 80).Set(7, 12, 15).Set(7, 15, 2.0).Set(7, 20, "3/15/2010")
                .Set(9, 1, "Beta").Set(9, 2, "North America").Set(9, 3, "U.S.").Set(9, 4, "Whole crude").Set(9, 15, 2.5)
                .Set(10, 1, "Beta").Set(10, 4, "Residue").Set(10, 5, "650-FBP").Set(10, 6, "343-FBP").Set(10, 15, 4.0).Set(10, 20, "6/1/2011");
        }

        [Fact]
        public void ProcessAssayFiles_OGJWorkbook_EachCrudeBecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // A third crude, CABINDA, with no sample date and a Butanes cut at a single
                // temperature.
                string file = Crudes()
                    .Set(12, 1, "CABINDA").Set(12, 2, "Africa").Set(12, 3, "Angola").Set(12, 4, "Whole crude").Set(12, 15, 0.15)
                    .Set(13, 1, "CABINDA").Set(13, 4, "Butanes").Set(13, 5, "31").Set(13, 6, "-1").Set(13, 10, 2.5)
                    .Save(Path.Combine(host.Folder, "ogj.xls"));
                // The extended sheet is saved to the same ogj.xls path that Workbook uses.
                // Processing and then ProceedProcessXMLs(false) add one assay per crude to
                // host.Case.
                host.Processor.ProcessAssayFiles(file, VALVARIAAssayTemplate.OGJ);
                host.Processor.ProceedProcessXMLs(false);

                // Alpha's name takes its year from the Residue row's sample date, 3/15/2010.
                IValvariaAssay alpha = host.Case.Assays.Single(a => a.Name == "Alpha-2010");
                Assert.Equal("PennEnergy research", alpha.Description.SourceReference);
                // The expected region, North Sea, is not the text of any cell; the sheet gives
                // Europe and Norway.
                Assert.Equal("North Sea", alpha.Description.Region);
                Assert.Equal(1.2, host.Value(alpha, "Whole Crude", "SulfurByWt", "wt %"));
                // The pour point of -10 is read in degrees F, the unit given in row 3.
                Assert.Equal(-10, host.Value(alpha, "Whole Crude", "PourPoint", "F").Value, 6);
                // The Specific gravity column is stored as SG_60/60, here 0.75.
                Assert.Equal(0.75, host.Value(alpha, "Naphtha", "StdLiquidDensity", "SG_60/60").Value, 6);
                Assert.Equal(20, host.Value(alpha, "Naphtha", "CutYieldByVol", "vol %"));
                Assert.Equal(15, host.Value(alpha, "Residue", "NickelByWt", "ppm"));
                Assert.Equal(0.8, host.Value(alpha, "Naphtha", "KinematicViscosity", "cSt"));
                // The text RON: 62 yields the number 62.
                Assert.Equal(62, host.Value(alpha, "Naphtha", "RONClear", null));
                IValvariaPropertyInstance refract = alpha.namedRawDataCuts["Input"].Properties.PropertyInstancesForProperty("RefractIdx").Single();
                // The refractive index instance takes its 20 C parameter from the unit text nD @
                // 20 deg. C. That one instance holds both the whole crude's 1.48 and the naphtha's
                // 1.415.
                Assert.Equal(20, refract.Parameter.GetValueInUnits(host.UnitTable.FindDimension("Temperature").FindValue("C")), 6);
                Assert.Equal(1.48, host.Value(alpha, "Whole Crude", "RefractIdx", null));
                Assert.Equal(1.415, host.Value(alpha, "Naphtha", "RefractIdx", null));

                IValvariaPropertiesForCutsTable gc = alpha.ComponentData;
                IValvariaPropertyInstance isopentane = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == "ISOPENTANE");
                // The first component cut holds the whole-crude row's Iso-Pentane value, 0.8,
                // under the name ISOPENTANE.
                Assert.Equal(0.8, gc[gc.Cuts[0], isopentane].ValueSI, 6);
                IValvariaPropertyInstance propane = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == "PROPANE");
                // The Naphtha row's Propane value, 2.0, goes to a cut named Naphtha in the
                // component table.
                Assert.Equal(2.0, gc[gc.Cuts.Cuts.Single(c => c.Name == "Naphtha"), propane].ValueSI, 6);

                IValvariaPropertiesForCutsTable dist = alpha.DistillationData;
                IValvariaPropertyInstance at50 = dist.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct").Single(i => i.Parameter.ValueSI == 50);
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                // The ASTM Distillation 50 % cell, 500, is expected in degrees F at the 50 %
                // volume point of the cut named Whole crude, spelled as on the sheet.
                Assert.Equal(500, dist[dist.Cuts.Cuts.Single(c => c.Name == "Whole crude"), at50].GetValueInUnits(f), 6);

                IValvariaAssay beta = host.Case.Assays.Single(a => a.Name == "Beta-2011");
                // The country text U.S. is expanded to the full name.
                Assert.Equal("United States of America", beta.Description.Country);
                Assert.Equal(2.5, host.Value(beta, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(4.0, host.Value(beta, "Residue", "SulfurByWt", "wt %"));

                IValvariaAssay cabinda = host.Case.Assays.Single(a => a.Name == "CABINDA");
                // CABINDA keeps its name without a year because it has no sample date, and its
                // well is that name in title case.
                Assert.Equal("Cabinda", cabinda.Description.Well);
                // The Butanes cut is given only by the single temperatures 31 and -1, and it still
                // receives its 2.5 vol % yield.
                Assert.Equal(2.5, host.Value(cabinda, "Butanes", "CutYieldByVol", "vol %"));
            }
        }

        [Fact]
        public void OGJImportAssay_ImportsIntoTheCaseItIsGiven()
        {
            using (TestHost host = new TestHost())
            {
                IValvariaCase target = host.Container.Resolve<IValvariaCaseManager>().NewCase();

                // Only the passed case receives the assays; host.Case stays empty.
                host.Processor.OGJImportAssay(Workbook(host.Folder), target);

                // The names are sorted before the comparison, so the order of import is not
                // checked.
                Assert.Equal(new[] { "Alpha-2010", "Beta-2011" }, target.Assays.Select(a => a.Name).OrderBy(n => n));
                Assert.Equal(2.5, host.Value(target.FindAssay("Beta-2011"), "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Empty(host.Case.Assays);
            }
        }
    }
}
