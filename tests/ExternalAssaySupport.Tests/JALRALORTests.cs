/*
 * Builds a JALRALOR workbook cell by cell, imports it with the JALRALOR template and checks the
 * resulting assay's bulk, cut, component and distillation values. Workbook supplies the sheets and
 * the processor parses them into the case. At reads the component and distillation tables by cut
 * name and parameter text. A second test sends the same workbook into a newly made case, which
 * shows that the assay goes to the case passed in.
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
    /// A JALRALOR workbook through the parser and jalralor.xslt into the case: an overview sheet, a
    /// crude sheet, the TBP distillation sheet, two cut sheets, a component GC sheet and a GC summary
    /// sheet, at the cells the parser reads.
    /// </summary>
    public class JALRALORTests
    {
        /// <summary>
        /// The distillation sheet's n-butane row also makes the cut IBP-8.8889 (Cut1); the cut sheet's
        /// ranges become Cut2 (150-250) and Cut3 (250+, up to FBP), the residue sheet's ranges, an empty
        /// column apart, Cut4 (350-550) and Cut5 (550+); the GC sheet's cut column becomes GCData0, the
        /// GC summary's GCData1 and the cut sheet's hydrogen sulphide rows GCData2. The overview's year
        /// is written as a full date.
        /// </summary>
        private static string Workbook(TestHost host)
        {
            // The row and column numbers are the cells the parser reads, and Save writes the file
            // into the host folder and returns its path. The ditto mark in the crude sheet repeats
            // the viscosity row above it, with 50 as its temperature. Text cells such as "0,05"
            // and "< 0,01" keep a comma decimal and a less-than sign.
            return new WorkbookBuilder()
                .Sheet("Overview")
                    .Set(1, 2, "Brent Blend")
                    .Set(3, 2, "12-03-1998")
                    .Set(5, 2, "Origine")
                .Sheet("Crude")
                    .Set(1, 1, "Tab 1: CRUDE CHARACTERISTICS")
                    .Set(3, 1, "DENSITY @ 15°C").Set(3, 3, 0.8541).Set(3, 4, "Kg/l")
                    .Set(4, 1, "SULPHUR").Set(4, 3, 1.25).Set(4, 4, "% m/m")
                    .Set(5, 1, "KINEMATIC VISCOSITY").Set(5, 2, "20 °C").Set(5, 3, 12.3).Set(5, 4, "cSt")
                    .Set(6, 1, "\"").Set(6, 2, 50).Set(6, 3, 6.1).Set(6, 4, "cSt")
                    .Set(7, 1, "ASH").Set(7, 3, 0.01).Set(7, 4, "% m/m")
                .Sheet("Distillation")
                    .Set(1, 1, "Tab 2: TBP distillation elaboration")
                    .Set(2, 2, "DISTILLATE").Set(2, 4, "CUMULATIVE").Set(2, 6, "DENSITY")
                    .Set(3, 1, "CUT POINT").Set(3, 2, "% ON CRUDE").Set(3, 4, "% ON CRUDE").Set(3, 6, "@ 15°C")
                    .Set(5, 1, "NC4").Set(5, 2, 1.0).Set(5, 3, 1.5).Set(5, 4, 1.0).Set(5, 5, 1.5).Set(5, 6, 0.584)
                    .Set(6, 1, 150).Set(6, 2, 19).Set(6, 3, 21).Set(6, 4, 20).Set(6, 5, 22.5).Set(6, 6, 0.75)
                .Sheet("Gasoils")
                    .Set(1, 1, "Tab 5: GASOILS")
                    .Set(3, 2, "TBP RANGE").Set(3, 5, "°C").Set(3, 6, "150-250").Set(3, 7, "250+")
                    .Set(4, 2, "YIELD % ON CRUDE").Set(4, 5, "% m/m").Set(4, 6, 12).Set(4, 7, 13)
                    .Set(5, 5, "% v/v").Set(5, 6, 13.5).Set(5, 7, 13.9)
                    .Set(6, 3, "DENSITY @ 15°C").Set(6, 5, "Kg/l").Set(6, 6, 0.79).Set(6, 7, 0.84)
                    .Set(7, 3, "SULPHUR").Set(7, 5, "% m/m").Set(7, 6, 0.1).Set(7, 7, 0.6)
                    .Set(8, 3, "HYDROGEN SULPHIDE").Set(8, 5, "% m/m").Set(8, 6, "0,05")
                    .Set(9, 3, "HYDROGEN SULPHIDE Dissolved").Set(9, 5, "% m/m").Set(9, 6, "< 0,01")
                .Sheet("Residues")
                    .Set(1, 1, "Tab 6: VACUUM RESIDUES")
                    .Set(3, 2, "TBP RANGE").Set(3, 5, "°C").Set(3, 6, "350-550").Set(3, 8, "550+")
                    .Set(4, 2, "YIELD % ON CRUDE").Set(4, 5, "% m/m").Set(4, 6, 25).Set(4, 8, 20)
                    .Set(6, 3, "DENSITY @ 15°C").Set(6, 5, "Kg/l").Set(6, 6, 0.95).Set(6, 7, "(1)").Set(6, 8, 1.01)
                .Sheet("GC")
                    .Set(1, 2, "Gaschromatographic composition")
                    .Set(3, 1, "TBP RANGE").Set(3, 3, "15-150")
                    .Set(4, 1, "Gas Chromatography").Set(4, 3, "Cut").Set(4, 4, "Crude")
                    .Set(5, 3, "% m/m").Set(5, 4, "% m/m")
                    .Set(6, 1, "Propano").Set(6, 3, 1.5).Set(6, 4, 0.2)
                .Sheet("GC summary")
                    .Set(1, 2, "Tab 2b: Gaschromatographic analysis")
                    .Set(3, 2, "TBP RANGE").Set(3, 4, "15-80")
                    .Set(4, 3, "cut")
                    .Set(5, 2, "Carbon number").Set(5, 3, "Normal Paraffins").Set(5, 4, "Total")
                    .Set(6, 2, 6).Set(6, 3, 2.0).Set(6, 4, 2.5)
                .Save(Path.Combine(host.Folder, "Jalralor.xls"));
        }

        /// <summary>The value at the named cut of the first instance that matches, in base units.</summary>
        private static double? At(IValvariaPropertiesForCutsTable table, string cut, string property, string parameter)
        {
            // First throws when no cut has the name, so a wrong cut name fails the test rather
            // than giving null.
            IValvariaCutDescription c = table.Cuts.Cuts.First(x => x.Name == cut);
            // An instance matches when either its parameter text or its parameter in current units
            // equals the given text. This lets component names such as PROPANE and percentages
            // such as "20" both select an instance.
            IValvariaPropertyInstance ins = table.Properties.PropertyInstancesForProperty(property)
                .First(x => x.Parameter.StringValue == parameter || x.Parameter.ValueInCurrentUnitsString == parameter);
            // The null-conditional gives null for an empty cell; otherwise GetValueInUnits(null)
            // gives the base-unit value.
            return table[c, ins]?.GetValueInUnits(null);
        }

        [Fact]
        public void WorkbookBecomesAssayWithBulkCutLightEndGcAndDistillationValues()
        {
            using (var host = new TestHost())
            {
                // Both steps, processing and then ProceedProcessXMLs(false), must run before the
                // case holds the assay.
                host.Processor.ProcessAssayFiles(Workbook(host), VALVARIAAssayTemplate.JALRALOR);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay a = host.Case.Assays.Single();
                // The name joins the overview's crude name with the year of its date cell,
                // 12-03-1998.
                Assert.Equal("Brent Blend-1998", a.Name);
                // 0.8541 Kg/l becomes 854.1 kg/m3; in the same way, 0.84 and 1.01 below become 840
                // and 1010.
                Assert.Equal(854.1, host.Value(a, "Whole Crude", "StdLiquidDensity", "kg/m3").Value, 6);
                Assert.Equal(1.25, host.Value(a, "Whole Crude", "SulfurByWt", "wt %"));
                // The 20 °C row and the ditto row at 50 give two viscosity instances, with
                // parameters 20 and 50 in that order.
                Assert.Equal(new[] { 20.0, 50.0 }, a.namedRawDataCuts["Input"].Properties.PropertyInstancesForProperty("KinematicViscosity")
                    .Select(x => x.Parameter.GetValueInUnits(null)));
                Assert.Equal(12.0, host.Value(a, "Cut2", "CutYieldByWt", "wt %"));
                Assert.Equal(13.9, host.Value(a, "Cut3", "CutYieldByVol", "vol %"));
                // The open range 250+ ends at the predefined FBP value.
                Assert.Equal(VALVARIAPreDefineValue.FBP, a.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Cut3").UpperTemperature.GetValueInUnits(null));
                Assert.Equal(840, host.Value(a, "Cut3", "StdLiquidDensity", "kg/m3").Value, 6);
                Assert.Equal(0.1, host.Value(a, "Cut2", "SulfurByWt", "wt %"));
                Assert.Equal(20.0, host.Value(a, "Cut5", "CutYieldByWt", "wt %"));
                Assert.Equal(1010, host.Value(a, "Cut5", "StdLiquidDensity", "kg/m3").Value, 6);
                // Cut1's volume yield is the NC4 row's 1.5, and the same row's 1.0 becomes the
                // crude's N-BUTANE.
                Assert.Equal(1.5, host.Value(a, "Cut1", "CutYieldByVol", "vol %"));
                Assert.Equal(1.0, At(a.ComponentData, "Whole Crude", "MassComposition", "N-BUTANE"));
                // The GC sheet's Propano row splits by column: 0.2 under Crude goes to the whole
                // crude and 1.5 under Cut goes to GCData0.
                Assert.Equal(0.2, At(a.ComponentData, "Whole Crude", "MassComposition", "PROPANE"));
                Assert.Equal(1.5, At(a.ComponentData, "GCData0", "MassComposition", "PROPANE"));
                // Carbon number 6 under Normal Paraffins becomes N-HEXANE in GCData1.
                Assert.Equal(2.0, At(a.ComponentData, "GCData1", "MassComposition", "N-HEXANE"));
                // 0.06 is the sum of the cut sheet's two hydrogen sulphide rows, 0,05 and < 0,01,
                // read with the comma as a decimal point.
                Assert.Equal(0.06, At(a.ComponentData, "GCData2", "MassComposition", "HYDROGEN-SULFIDE").Value, 6);
                // On the TBP sheet, a cumulative 20 % on crude is reached at cut point 150.
                Assert.Equal(150.0, At(a.DistillationData, "Whole Crude", "Distillation Mass @ X Pct", "20"));
                // The ash row is expected in the log with the † mark.
                Assert.Contains("ASH †", host.Log);
            }
        }

        [Fact]
        public void ImportAssayAddsTheAssayToTheCaseItIsGiven()
        {
            using (var host = new TestHost())
            {
                // This is a second case from the case manager, separate from host.Case.
                IValvariaCase other = host.Container.Resolve<IValvariaCaseManager>().NewCase();

                host.Processor.JALRALORImportAssay(Workbook(host), other);

                Assert.Empty(host.Case.Assays);
                // 0.6 is Cut3's sulphur, taken from the cut sheet's 250+ column.
                Assert.Equal(0.6, host.Value(other.Assays.Single(), "Cut3", "SulfurByWt", "wt %"));
            }
        }
    }
}
