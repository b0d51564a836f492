/*
 * Builds workbooks of four layouts in code, converts each with ProcessAssayFiles and imports it
 * with ProceedProcessXMLs. It then checks the case's single new assay through TestHost.Value and
 * two local readers. The first test covers a one-sheet layout with whole-crude, light-end,
 * distillation and cut-property blocks side by side. The other three share one template value and
 * differ in where cut bounds, residue cuts and distillation yields sit. Composition reads a
 * light-end mass fraction from the component table, and MassDistillation reads a distillation
 * temperature converted to C.
 */
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// A Total workbook through TotalLoadAndParse and total.xslt, and a BP workbook of each cut-table
    /// layout through BPLoadAndParse and bp.xslt, into the case.
    /// </summary>
    public class TotalBPTests
    {
        [Fact]
        public void ProcessAssayFiles_TotalWorkbook_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Whole-crude label and value pairs sit in columns 1 and 2, light ends in columns
                // 4 and 5, and a TBP block (temperature, % wt) in columns 8 and 9. The cut table
                // after "PROPERTIES OF CUTS" has a name row, a unit row and one row per cut, with
                // viscosity at 50 °C far out in column 26. The date cell is stored as a number
                // with a date format.
                string path = new WorkbookBuilder().Sheet("Assay")
                    .Set(1, 1, "Crude").Set(1, 2, "Arabian Light").Set(1, 8, "TBP")
                    .Set(2, 1, "Country").Set(2, 2, "Saudi Arabia").Set(2, 8, "DISTILLATION")
                    .Set(3, 1, "Assay Date").Set(3, 2, 43831, "dd-mmm-yy").Set(3, 8, "Temp °C").Set(3, 9, "% wt")
                    .Set(4, 8, 150).Set(4, 9, 20)
                    .Set(5, 8, 350).Set(5, 9, 50)
                    .Set(6, 1, "Density at 15 °C, kg/m3").Set(6, 2, 858).Set(6, 5, "% wt")
                    .Set(7, 1, "Mercury, µg/kg").Set(7, 2, "<5").Set(7, 4, "Ethane").Set(7, 5, 0.1)
                    .Set(8, 1, "Sulphur, % wt").Set(8, 2, 1.8).Set(8, 4, "Iso-Butane").Set(8, 5, 0.3)
                    .Set(9, 1, "Viscosity at 20 °C, cSt").Set(9, 2, 12.5)
                    .Set(10, 1, "PROPERTIES OF CUTS")
                    .Set(11, 1, "Cut").Set(11, 2, "Yield").Set(11, 3, "Sulphur").Set(11, 4, "Naphtalenes").Set(11, 26, "Viscosity cSt")
                    .Set(12, 1, "°C").Set(12, 2, "%wt").Set(12, 3, "%wt").Set(12, 4, "%vol").Set(12, 26, "50 °C")
                    .Set(13, 1, "IBP-150").Set(13, 2, 20).Set(13, 3, 0.02)
                    .Set(14, 1, "150-350").Set(14, 2, 30).Set(14, 3, 0.9).Set(14, 4, 5.5).Set(14, 26, 3.1)
                    .Set(15, 1, ">550").Set(15, 2, 40).Set(15, 3, 2.9).Set(15, 26, 900)
                    .Save(Path.Combine(host.Folder, "total.xls"));

                // Conversion comes first and import second; the assertions read the case, which
                // only the second call fills.
                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.Total);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                // The name comes from the value beside "Crude".
                Assert.Equal("Arabian Light", assay.Name);
                Assert.Equal(858, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3"));
                Assert.Equal(1.8, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // Whole-crude viscosity is the 20 °C row's 12.5, not the 50 °C cut column.
                Assert.Equal(12.5, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                // The cut ends take nothing from the last column (viscosity at 50 °C), so every cut keeps its values.
                Assert.Equal(20, host.Value(assay, "Cut1", "CutYieldByWt", "wt %"));
                // Cut2 is the "150-350" row: sulphur 0.9 from column 3, and 5.5 from the column
                // headed "Naphtalenes" with unit %vol.
                Assert.Equal(0.9, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                Assert.Equal(5.5, host.Value(assay, "Cut2", "NaphthalenesByVol", "vol %"));
                // The open-ended residue cut keeps its lower temperature and its values.
                IValvariaCutDescription residue = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Cut3");
                // ">550" yields a lower bound of 550; GetValueInUnits(null) reads the stored
                // number without conversion.
                Assert.Equal(550, residue.LowerTemperature.GetValueInUnits(null), 6);
                // The upper bound is the FBP marker value rather than a temperature.
                Assert.Equal(VALVARIAPreDefineValue.FBP, residue.UpperTemperature.GetValueInUnits(null), 6);
                Assert.Equal(2.9, host.Value(assay, "Cut3", "SulfurByWt", "wt %"));
                // The sheet's "Iso-Butane" becomes the ISOBUTANE parameter.
                Assert.Equal(0.3, Composition(assay, "ISOBUTANE"), 6);
                // TBP block row 5, 350 °C at 50 % wt, becomes the 50 % point of Dist1.
                Assert.Equal(350, MassDistillation(host, assay, "Dist1", 50), 6);
            }
        }

        [Fact]
        public void ProcessAssayFiles_BPWorkbookWithTbpCutPointTable_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Header cells in row 1 mark the sample, crude-data and summary blocks, and light
                // ends run in columns 4 to 6 with a unit column. A "Yield on Crude" block at
                // column 8 pairs each cut's end temperature with its wt and vol yields. The cut
                // table starts at the "TBP cut point (°C)" row, with total crude in column 3.
                string path = new WorkbookBuilder().Sheet("Summary")
                    .Set(1, 1, "SOURCE OF SAMPLE").Set(1, 4, "CRUDE DATA").Set(1, 8, "ASSAY SUMMARY")
                    .Set(2, 1, "Crude name").Set(2, 2, "Forties").Set(2, 4, "Ethane").Set(2, 5, "% wt").Set(2, 6, 0.1)
                    .Set(3, 1, "Origin").Set(3, 2, "UK").Set(3, 4, "Isobutane").Set(3, 5, "% wt").Set(3, 6, 0.3)
                    .Set(4, 4, "H2S").Set(4, 5, "ppm").Set(4, 6, 14)
                    .Set(5, 8, "Gravity").Set(5, 9, 37.5)
                    .Set(6, 8, "Yield on Crude")
                    .Set(7, 8, "C5 to 150°C").Set(7, 9, 20).Set(7, 10, 24)
                    .Set(8, 8, "150 to 350°C").Set(8, 9, 50).Set(8, 10, 55)
                    .Set(10, 1, "TBP cut point (°C)").Set(10, 3, "Total crude").Set(10, 4, "C5-150").Set(10, 5, "150+")
                    .Set(11, 1, "Yield on crude (% wt)").Set(11, 3, 100).Set(11, 4, 20).Set(11, 5, 30)
                    .Set(12, 1, "Density at 15°C (kg/litre)").Set(12, 3, 0.858).Set(12, 4, 0.72).Set(12, 5, 0.83)
                    .Set(13, 1, "Total Sulphur (% wt)").Set(13, 3, 1.8).Set(13, 4, 0.02).Set(13, 5, 0.9)
                    .Set(14, 1, "Nitrogen (wt %)").Set(14, 3, 0.12)
                    .Set(15, 1, "Kinematic viscosity 40°C (cSt)").Set(15, 3, 5.1)
                    .Set(16, 1, "Viscosity (cSt)").Set(16, 3, 4.2)
                    .Save(Path.Combine(host.Folder, "bp1.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.BP);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Forties", assay.Name);
                // 0.858 kg/litre × 1000 = 858 kg/m3, compared to six places.
                Assert.Equal(858, host.Value(assay, "Whole Crude", "StdLiquidDensity", "kg/m3").Value, 6);
                Assert.Equal(1.8, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // Cut2 is the "150+" column: yield 30 and sulphur 0.9.
                Assert.Equal(30, host.Value(assay, "Cut2", "CutYieldByWt", "wt %"));
                Assert.Equal(0.9, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                IValvariaCutDescription cut2 = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Cut2");
                // "150+" gives a lower bound of 150 and the FBP marker as the upper bound.
                Assert.Equal(150, cut2.LowerTemperature.GetValueInUnits(null), 6);
                Assert.Equal(VALVARIAPreDefineValue.FBP, cut2.UpperTemperature.GetValueInUnits(null), 6);
                Assert.Equal(0.3, Composition(assay, "ISOBUTANE"), 6);
                // Given in ppm, read as wt %.
                Assert.Equal(0.0014, Composition(assay, "HYDROGEN-SULFIDE"), 6);
                // The yield row "150 to 350°C" with 50 % wt gives 350 °C at 50 % of Dist1.
                Assert.Equal(350, MassDistillation(host, assay, "Dist1", 50), 6);
                Assert.Equal(0.12, host.Value(assay, "Whole Crude", "NitrogenByWt", "wt %"));
                // Whole-crude kinematic viscosity is the 4.2 of the plain "Viscosity (cSt)" row,
                // not the 5.1 of the 40 °C row.
                Assert.Equal(4.2, host.Value(assay, "Whole Crude", "KinematicViscosity", "cSt"));
                // No host property of that name, but read: the name ends before the temperature.
                Assert.Contains("Kinematicviscosity", host.Log);
            }
        }

        [Fact]
        public void ProcessAssayFiles_BPWorkbookWithStartEndRows_BecomesAssayWithSheetValues()
        {
            using (TestHost host = new TestHost())
            {
                // Labels move to column 2, and the cut table is set by "Start" and "End" rows (IBP
                // to FBP, C5 to 150, 150 to 350). A second sheet holds a TBP cut-point row with
                // total distillate rows in % wt and % vol.
                string path = new WorkbookBuilder().Sheet("Summary")
                    .Set(1, 2, "SOURCE OF SAMPLE").Set(1, 5, "CRUDE DATA").Set(1, 8, "ASSAY SUMMARY")
                    .Set(2, 2, "Crude name").Set(2, 3, "Brent").Set(2, 5, "Ethane").Set(2, 6, "% wt").Set(2, 7, 0.2)
                    .Set(3, 5, "API Gravity").Set(3, 7, 38.2)
                    .Set(6, 8, "Yield on Crude")
                    .Set(7, 8, "C5 to 150°C").Set(7, 9, 21).Set(7, 10, 25)
                    .Set(10, 2, "Start").Set(10, 3, "IBP").Set(10, 4, "C5").Set(10, 5, 150)
                    .Set(11, 2, "End").Set(11, 3, "FBP").Set(11, 4, 150).Set(11, 5, 350)
                    .Set(12, 2, "Total Sulphur (% wt)").Set(12, 3, 0.4).Set(12, 4, 0.01).Set(12, 5, 0.3)
                    .Sheet("Distillation")
                    .Set(1, 2, "TBP Cut point").Set(1, 3, 150).Set(1, 4, 350)
                    .Set(2, 2, "Total distillate (% wt)").Set(2, 3, 20).Set(2, 4, 50)
                    .Set(3, 2, "Total distillate (% vol)").Set(3, 3, 24).Set(3, 4, 55)
                    .Save(Path.Combine(host.Folder, "bp2.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.BP);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal("Brent", assay.Name);
                // Whole crude is the IBP-to-FBP column, 0.4.
                Assert.Equal(0.4, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // Taken from the light-ends columns and handed to the host, which logs it as ignored.
                Assert.Contains("API Gravity **", host.Log);
                Assert.Equal(0.3, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                IValvariaCutDescription cut2 = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Cut2");
                // The End row gives Cut2 an upper bound of 350, unlike the open "150+" of the
                // cut-point layout.
                Assert.Equal(350, cut2.UpperTemperature.GetValueInUnits(null), 6);
                // Distillation sheet column 4, 350 °C with 50 % wt distilled, is read from the
                // mass property of curve Dist3.
                Assert.Equal(350, MassDistillation(host, assay, "Dist3", 50), 6);
            }
        }

        /// <summary>
        /// Two sheets: the residue cuts and the distillation blocks share sheet 2, labels in column 2.
        /// </summary>
        [Fact]
        public void ProcessAssayFiles_BPWorkbookWithTwoSheets_ReadsResidueAndDistillationFromSheet2()
        {
            using (TestHost host = new TestHost())
            {
                // Sheet 1's cut table stops at C5-150, so the "350+" column on sheet 2 is the only
                // source of a second cut.
                string path = new WorkbookBuilder().Sheet("Summary")
                    .Set(1, 1, "SOURCE OF SAMPLE").Set(1, 4, "CRUDE DATA").Set(1, 8, "ASSAY SUMMARY")
                    .Set(2, 1, "Crude name").Set(2, 2, "Ekofisk").Set(6, 8, "Yield on Crude")
                    .Set(10, 1, "TBP cut point (°C)").Set(10, 3, "Total crude").Set(10, 4, "C5-150")
                    .Set(11, 1, "Total Sulphur (% wt)").Set(11, 3, 0.2).Set(11, 4, 0.01)
                    .Sheet("Residue")
                    .Set(1, 2, "TBP cut point (°C)").Set(1, 3, "350+")
                    .Set(2, 2, "Total Sulphur (% wt)").Set(2, 3, 0.6)
                    .Set(4, 2, "TBP Cut point").Set(4, 3, 150).Set(4, 4, 350)
                    .Set(5, 2, "Total distillate (% wt)").Set(5, 3, 20).Set(5, 4, 50)
                    .Set(6, 2, "Total distillate (% vol)").Set(6, 3, 24).Set(6, 4, 55)
                    .Save(Path.Combine(host.Folder, "bp3.xls"));

                host.Processor.ProcessAssayFiles(path, VALVARIAAssayTemplate.BP);
                host.Processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                // The residue's sulphur 0.6 lands in Cut2.
                Assert.Equal(0.6, host.Value(assay, "Cut2", "SulfurByWt", "wt %"));
                // Rows 4 to 6 of sheet 2 give 350 °C at 50 % wt in Dist3.
                Assert.Equal(350, MassDistillation(host, assay, "Dist3", 50), 6);
            }
        }

        /// <summary>The whole crude's mass composition of a light-end component.</summary>
        private static double Composition(IValvariaAssay assay, string component)
        {
            IValvariaPropertiesForCutsTable gc = assay.ComponentData;
            // The row is picked by the component's parameter text; Single throws when it is absent
            // or repeated.
            IValvariaPropertyInstance mass = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == component);
            // Reads the first cut of the component table as ValueSI, without unit conversion.
            return gc[gc.Cuts[0], mass].ValueSI;
        }

        /// <summary>The temperature (C) at a mass percent distilled, in the named distillation cut.</summary>
        private static double MassDistillation(TestHost host, IValvariaAssay assay, string cutName, double percent)
        {
            IValvariaPropertiesForCutsTable dist = assay.DistillationData;
            // Exact double match on the percent parameter; Single throws when there is no match or
            // more than one.
            IValvariaPropertyInstance at = dist.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct").Single(i => i.Parameter.ValueSI == percent);
            // Converts to C through the unit table, so the result does not depend on the unit the
            // value is stored in.
            return dist[dist.Cuts.Cuts.Single(c => c.Name == cutName), at].GetValueInUnits(host.UnitTable.FindDimension("Temperature").FindValue("C"));
        }
    }
}
