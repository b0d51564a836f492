/*
 * Builds small ExxonMobil-layout workbooks on an "Assay" sheet: row 1 holds cut headers, column 1
 * holds property labels, and a "Distillation type" row precedes the distillation rows. Each test
 * parses the workbook with the Exxon template, moves it into the host's case with
 * ProceedProcessXMLs(false) and reads the single assay back. Together the tests pin how cut names
 * and temperature ranges come from headers or a separate "Cuts" row, and how blank columns,
 * capitalised whole-crude headers, component rows and distillation rows are handled.
 */
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// An ExxonMobil workbook through ExxonLoadAndParse and Exxon.xslt into the case.
    /// </summary>
    public class ExxonTests
    {
        /// <summary>
        /// Cut ranges here are written inside the headers themselves, such as "Kerosene 300 to
        /// 450".
        /// </summary>
        [Fact]
        public void ProcessAssayFiles_ExxonWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Columns 5 and 6 are blank; "Gas Oil" is not one of the usual cut names.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "Whole crude").Set(1, 3, "Lt. Naphtha 90 to 160").Set(1, 4, "Kerosene 300 to 450").Set(1, 7, "Gas Oil 450 to 650").Set(1, 8, "Vacuum Residue 1050+")
                    .Set(2, 1, "Cut volume, %").Set(2, 2, 100).Set(2, 3, 10).Set(2, 4, 20).Set(2, 7, 25).Set(2, 8, 30)
                    .Set(3, 1, "Sulfur, wt%").Set(3, 2, 1.2).Set(3, 3, 0.01).Set(3, 4, 0.2).Set(3, 7, 1.1).Set(3, 8, 3.5)
                    .Set(4, 1, "Viscosity at 40C/104F, cSt").Set(4, 2, 5.1)
                    .Set(5, 1, "Propane, vol%").Set(5, 2, 0.5)
                    .Set(6, 1, "Distillation type")
                    .Set(7, 1, "ASTM IBP, F").Set(7, 2, 100)
                    .Set(8, 1, "50 vol%, F").Set(8, 2, 500)
                    .Set(9, 1, "ASTM EP, F").Set(9, 2, 900)
                    .Set(10, 1, "Specific Gravity 60/60F").Set(10, 2, 0.85).Set(10, 4, 0.8)
                    .Save(Path.Combine(host.Folder, "exxon.xls"));

                // Parse with the Exxon template, then move the result into the case.
                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Exxon);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("ExxonMobil", assay.Description.SourceReference);
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(5.1, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                // Known names lose their range text ("Kerosene 300 to 450" becomes "Kerosene"),
                // while the unusual "Gas Oil 450 to 650" keeps its whole header as the name.
                Assert.Equal(0.2, host.Value(assay, "Kerosene", "SulfurByWt", "wt %"));
                Assert.Equal(30, host.Value(assay, "Vacuum Residue", "CutYieldByVol", "vol %"));
                Assert.Equal(1.1, host.Value(assay, "Gas Oil 450 to 650", "SulfurByWt", "wt %"));
                // Specific gravity is asserted both for the whole crude and for a cut; columns
                // without a value in that row are not checked.
                Assert.Equal(0.85, host.Value(assay, "Whole Crude", "StdLiquidDensity", "SG_60/60").Value, 6);
                Assert.Equal(0.8, host.Value(assay, "Kerosene", "StdLiquidDensity", "SG_60/60").Value, 6);
                IValvariaCutDescription kerosene = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Kerosene");
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                Assert.Equal(300, kerosene.LowerTemperature.GetValueInUnits(f), 6);
                IValvariaCutDescription gasOil = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Gas Oil 450 to 650");
                // The gas-oil range is still read from its header even though the name keeps the
                // range text.
                Assert.Equal(450, gasOil.LowerTemperature.GetValueInUnits(f), 6);

                IValvariaPropertiesForCutsTable gc = assay.ComponentData;
                // The "Propane, vol%" row becomes a VolumeComposition instance whose string
                // parameter is PROPANE. It is read in the first component cut and compared in SI.
                IValvariaPropertyInstance propane = gc.Properties.PropertyInstancesForProperty("VolumeComposition").Single(i => i.Parameter.StringValue == "PROPANE");
                Assert.Equal(0.5, gc[gc.Cuts[0], propane].ValueSI, 6);

                IValvariaPropertiesForCutsTable dist = assay.DistillationData;
                IValvariaPropertyInstance at50 = dist.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct").Single(i => i.Parameter.ValueSI == 50);
                // The rows after "Distillation type" make a whole-crude distillation cut that
                // keeps the header text "Whole crude". The 50 vol% row gives 500 F.
                Assert.Equal(500, dist[dist.Cuts.Cuts.Single(c => c.Name == "Whole crude"), at50].GetValueInUnits(f), 6);
            }
        }

        /// <summary>
        /// Here the ranges come from a separate "Cuts" row, and the headers carry names only.
        /// </summary>
        [Fact]
        public void ProcessAssayFiles_ExxonWorkbookWithCutsRow_TakesEachCutsRange()
        {
            using (TestHost host = new TestHost())
            {
                // The whole-crude and butane columns have no range in the Cuts row.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "Whole crude").Set(1, 3, "Butane and Lighter").Set(1, 4, "Lt. Naphtha").Set(1, 5, "Kerosene").Set(1, 6, "Vacuum Residue")
                    .Set(2, 1, "Cuts").Set(2, 4, "90 to 160").Set(2, 5, "300 to 450").Set(2, 6, "1050 to FBP")
                    .Set(3, 1, "Cut volume, %").Set(3, 2, 100).Set(3, 3, 2).Set(3, 4, 10).Set(3, 5, 20).Set(3, 6, 30)
                    .Set(4, 1, "Sulfur, wt%").Set(4, 2, 1.2).Set(4, 4, 0.01).Set(4, 5, 0.2).Set(4, 6, 3.5)
                    .Set(5, 1, "Distillation type")
                    .Set(6, 1, "ASTM IBP, F").Set(6, 2, 100)
                    .Set(7, 1, "50 vol%, F").Set(7, 2, 500)
                    .Set(8, 1, "ASTM EP, F").Set(8, 2, 900)
                    .Save(Path.Combine(host.Folder, "exxon.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Exxon);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal(0.2, host.Value(assay, "Kerosene", "SulfurByWt", "wt %"));
                IValvariaCutDescription kerosene = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Kerosene");
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                Assert.Equal(300, kerosene.LowerTemperature.GetValueInUnits(f), 6);
                // Both bounds of Kerosene come from "300 to 450" in the Cuts row.
                Assert.Equal(450, kerosene.UpperTemperature.GetValueInUnits(f), 6);
            }
        }

        /// <summary>
        /// A capitalised "Whole Crude" header must still be treated as the whole crude.
        /// </summary>
        [Fact]
        public void ProcessAssayFiles_ExxonWorkbookWithWholeCrudeCapitalised_BecomesAssay()
        {
            using (TestHost host = new TestHost())
            {
                // A minimal sheet: two columns, and one distillation row after "Distillation
                // type".
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "Whole Crude").Set(1, 3, "Vacuum Residue 1050+")
                    .Set(2, 1, "Cut volume, %").Set(2, 2, 100).Set(2, 3, 30)
                    .Set(3, 1, "Sulfur, wt%").Set(3, 2, 1.2).Set(3, 3, 3.5)
                    .Set(4, 1, "Distillation type")
                    .Set(5, 1, "ASTM EP, F").Set(5, 2, 900)
                    .Save(Path.Combine(host.Folder, "exxon.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Exxon);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // The residue header "Vacuum Residue 1050+" becomes the cut name "Vacuum Residue".
                Assert.Equal(3.5, host.Value(assay, "Vacuum Residue", "SulfurByWt", "wt %"));
            }
        }
    }
}
