/*
 * Builds Crudes XML strings in memory, imports them through
 * ParseToAssayManager.CreateAssayFromXmlstring or host.Import, and checks the assays in the host
 * case. Crudes, Bulk and CutProperty compose the document. Bulk writes one whole-crude property
 * with its value and unit, and CutProperty writes one value per cut as P0, P1 and so on. Crudes
 * wraps them in a crude whose two cuts are Naphtha (IBP to 150 C) and Kerosene (150 to 250 C).
 */
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// ParseToAssayManager: a RefSYS document into a new assay, and the rules ConvertXMLToAssay
    /// applies to a "Crudes" document imported through the processor.
    /// </summary>
    public class ParseToAssayManagerTests
    {
        /// <summary>A Crudes document with one crude, its bulk properties and a two-cut table.</summary>
        private static string Crudes(string name, string bulk, string cutProperties)
        {
            // The cut element's P0 and P1 children line up with CutProperty's values, so the first
            // value belongs to Naphtha and the second to Kerosene.
            return "<Crudes><Crude Name=\"" + name + "\"><BulkProperty>" + bulk + "</BulkProperty>"
                + "<Cut P0=\"Naphtha\" P1=\"Kerosene\"><IBP Unit=\"C\"><P0>IBP</P0><P1>150</P1></IBP>"
                + "<FBP Unit=\"C\"><P0>150</P0><P1>250</P1></FBP>" + cutProperties + "</Cut></Crude></Crudes>";
        }

        private static string Bulk(string property, string value, string unit)
        {
            // The value and unit are attributes, and the parameter attributes are left empty.
            return "<" + property + " Value=\"" + value + "\" Unit=\"" + unit + "\" ParameterUnit=\"\" ParameterValue=\"\"/>";
        }

        /// <summary>A property of the cut table with one value per cut, P0, P1, ...</summary>
        private static string CutProperty(string property, string unit, params string[] values)
        {
            // For example, ("SulfurByWt", "wt %", "1", "-") gives <SulfurByWt Unit="wt %"
            // ParameterUnit="" ParameterValue=""><P0>1</P0><P1>-</P1></SulfurByWt>.
            return "<" + property + " Unit=\"" + unit + "\" ParameterUnit=\"\" ParameterValue=\"\">"
                + string.Concat(values.Select((v, i) => "<P" + i + ">" + v + "</P" + i + ">")) + "</" + property + ">";
        }

        [Fact]
        public void CreateAssayFromXmlstring_PutsRefSysValuesIntoTheNewAssay()
        {
            using (TestHost host = new TestHost())
            {
                string xml = "<Crudes><Crude Name=\"Ref Crude\"><BulkProperty>" + Bulk("SulfurByWt", "1.5", "wt%") + "</BulkProperty>"
                    + "<Cut P0=\"Naphtha\"><IBP Unit=\"C\"><P0>IBP</P0></IBP><FBP Unit=\"C\"><P0>150</P0></FBP>"
                    + CutProperty("Std_Liquid_Density", "kg/m3", "720")
                    + CutProperty("Blend_Index", "", "42") + "</Cut>"
                    + "<BulkLightEndInfo CompBasis=\"wt%\" InputLightEnds=\"Yes\" LightEndPercentage=\"2\">"
                    + "<Component Label=\"PROPANE\" Value=\"50\"/></BulkLightEndInfo></Crude></Crudes>";

                // The returned id is the new assay's id, and the test uses it to find that assay
                // in host.Case.
                Guid id = new ParseToAssayManager(host.Container, host.EventAggregator).CreateAssayFromXmlstring(xml);

                IValvariaAssay assay = host.Case.Assays.Single(a => a.uuid == id);
                Assert.Equal("Converted from RefSYS", assay.Description.FromSource);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
                // 720 kg/m3 is read back as 0.72 g/cm3.
                Assert.Equal(0.72, host.Value(assay, "Naphtha", "StdLiquidDensity", "g/cm3").Value, 6);
                // The unrecognized Blend_Index is added as a user property named Blend Index, with
                // the underscore replaced by a space.
                Assert.Equal(42, host.Value(assay, "Naphtha", "Blend Index", ""));
                Assert.Equal("User Properties", host.PropertyList.Find("Blend Index").GroupName);
                IValvariaPropertiesForCutsTable gc = assay.ComponentData;
                IValvariaPropertyInstance propane = gc.Properties.PropertyInstancesForProperty("MassComposition").Single(i => i.Parameter.StringValue == "PROPANE");
                // For the light ends, PROPANE at 50 % of a 2 % light-end fraction gives 1.0 in the
                // first component cut.
                Assert.Equal(1.0, gc[gc.Cuts[0], propane].ValueSI, 6);
            }
        }

        [Fact]
        public void ValueTexts_LessThanIsItsNumber_DashIsNoValue_IbpIsTheCrudeStart()
        {
            using (TestHost host = new TestHost())
            {
                // The value &lt;0.01 arrives as <0.01 after XML parsing, and the second cut's
                // value is a dash.
                IValvariaAssay assay = host.Import(Crudes("Texts", "", CutProperty("SulfurByWt", "wt %", "&lt;0.01", "-"))).Single();

                Assert.Equal(0.01, host.Value(assay, "Naphtha", "SulfurByWt", "wt %"));
                Assert.Null(host.Value(assay, "Kerosene", "SulfurByWt", "wt %"));
                IValvariaCutDescription naphtha = assay.namedRawDataCuts["Input"].Cuts.Cuts.Single(c => c.Name == "Naphtha");
                // Naphtha's IBP lower limit becomes the predefined IBP value.
                Assert.Equal(VALVARIAPreDefineValue.IBP, naphtha.LowerTemperature.ValueSI);
            }
        }

        [Fact]
        public void SaltInMgPerLitre_IsConvertedByTheCutsDensity()
        {
            using (TestHost host = new TestHost())
            {
                // For Naphtha, 85 mg/l at 0.85 g/cm3 (850 g per litre) is 0.085 g in 850 g, which
                // is 0.01 wt %; Kerosene's salt value is empty.
                string cut = CutProperty("StdLiquidDensity", "g/cm3", "0.85", "0.8") + CutProperty("SaltByWt", "mg/l", "85", "");
                IValvariaAssay assay = host.Import(Crudes("Salty", "", cut)).Single();

                Assert.Equal(0.01, host.Value(assay, "Naphtha", "SaltByWt", "wt %").Value, 9);
            }
        }

        [Fact]
        public void NameAlreadyInTheCase_GetsANumber()
        {
            using (TestHost host = new TestHost())
            {
                // An assay with the same name exists before the import.
                VALVARIACreateAssayService.CreateAssay(host.Case, "Arab Light");

                IValvariaAssay assay = host.Import(Crudes("Arab Light", Bulk("SulfurByWt", "2", "wt %"), "")).Single();

                // The import gets the suffix " - 1" instead of replacing the existing assay, so
                // the case holds two assays.
                Assert.Equal("Arab Light - 1", assay.Name);
                Assert.Equal(2, host.Case.Assays.Count());
            }
        }

        [Fact]
        public void TwoCrudeElements_BecomeTwoAssays()
        {
            using (TestHost host = new TestHost())
            {
                string first = Crudes("First", Bulk("SulfurByWt", "1", "wt %"), "");
                string second = Crudes("Second", Bulk("SulfurByWt", "3", "wt %"), "");
                // Removing the first string's closing Crudes tag and the second string's opening
                // Crudes tag joins both Crude elements under one root.
                string xml = first.Replace("</Crudes>", "") + second.Replace("<Crudes>", "");

                var assays = host.Import(xml);

                // The assays come back in document order.
                Assert.Equal(new[] { "First", "Second" }, assays.Select(a => a.Name));
                Assert.Equal(3, host.Value(assays[1], "Whole Crude", "SulfurByWt", "wt %"));
            }
        }

        [Fact]
        public void CalculatedAndUnknownProperties_AreLoggedNotStored()
        {
            using (TestHost host = new TestHost())
            {
                string bulk = Bulk("CumulativeYieldByWt", "10", "wt %") + Bulk("API_Gravity", "33", "") + Bulk("Foo_Number", "7", "");

                IValvariaAssay assay = host.Import(Crudes("Logged", bulk, "")).Single();

                // None of the three bulk properties becomes a property instance.
                Assert.Empty(assay.namedRawDataCuts["Input"].Properties.PropertyInstances);
                string log = host.Log;
                Assert.Contains("Adding Logged", log);
                // Each skipped name is logged on its own tab-indented line with a mark, and
                // underscores are shown as spaces. The marks are * for CumulativeYieldByWt, ** for
                // API Gravity and † for Foo Number, and the log also explains what † means.
                Assert.Contains("\tCumulativeYieldByWt *" + Environment.NewLine, log);
                Assert.Contains("\tAPI Gravity **" + Environment.NewLine, log);
                Assert.Contains("\tFoo Number †" + Environment.NewLine, log);
                Assert.Contains("† the property is not recognized in assay manager.", log);
            }
        }
    }
}
