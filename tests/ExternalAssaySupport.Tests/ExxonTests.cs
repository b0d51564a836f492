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
        [Fact]
        public void ProcessAssayFiles_ExxonWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 2, "Whole crude").Set(1, 3, "Lt. Naphtha 90 to 160").Set(1, 4, "Kerosene 300 to 450").Set(1, 5, "Vacuum Residue 1050+")
                    .Set(2, 1, "Cut volume, %").Set(2, 2, 100).Set(2, 3, 10).Set(2, 4, 20).Set(2, 5, 30)
                    .Set(3, 1, "Sulfur, wt%").Set(3, 2, 1.2).Set(3, 3, 0.01).Set(3, 4, 0.2).Set(3, 5, 3.5)
                    .Set(4, 1, "Viscosity at 40C/104F, cSt").Set(4, 2, 5.1)
                    .Set(5, 1, "Propane, vol%").Set(5, 2, 0.5)
                    .Set(6, 1, "Distillation type")
                    .Set(7, 1, "ASTM IBP, F").Set(7, 2, 100)
                    .Set(8, 1, "50 vol%, F").Set(8, 2, 500)
                    .Set(9, 1, "ASTM EP, F").Set(9, 2, 900)
                    .Save(Path.Combine(host.Folder, "exxon.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Exxon);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("ExxonMobil", assay.Description.SourceReference);
                Assert.Equal(1.2, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                Assert.Equal(5.1, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                Assert.Equal(0.2, host.Value(assay, "Kerosene", "SulfurByWt", "wt %"));
                Assert.Equal(30, host.Value(assay, "Vacuum Residue", "CutYieldByVol", "vol %"));
                IValvariaCutDescription kerosene = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Kerosene");
                IValvariaUnitValue f = host.UnitTable.FindDimension("Temperature").FindValue("F");
                Assert.Equal(300, kerosene.LowerTemperature.GetValueInUnits(f), 6);

                IValvariaPropertiesForCutsTable gc = assay.ComponentData;
                IValvariaPropertyInstance propane = gc.Properties.PropertyInstancesForProperty("VolumeComposition").Single(i => i.Parameter.StringValue == "PROPANE");
                Assert.Equal(0.5, gc[gc.Cuts[0], propane].ValueSI, 6);

                IValvariaPropertiesForCutsTable dist = assay.DistillationData;
                IValvariaPropertyInstance at50 = dist.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct").Single(i => i.Parameter.ValueSI == 50);
                Assert.Equal(500, dist[dist.Cuts.Cuts.Single(c => c.Name == "Whole crude"), at50].GetValueInUnits(f), 6);
            }
        }
    }
}
