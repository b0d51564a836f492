using System.Xml;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// A "Crudes" document holding one crude, written by WriteToXml in the form ParseToAssayManager
    /// reads, so the templates built on these classes need no style sheet.
    /// </summary>
    public class Crudes
    {
        public CrudesCrude Crude { get; set; }

        /// <summary>
        /// Writes the crude's attributes, the whole-crude properties, the first cut table, the
        /// light ends and the distillation cuts.
        /// </summary>
        public void WriteToXml(XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("Crudes");
            writer.WriteStartElement("Crude");
            writer.WriteAttributeString("Name", Crude.Name);
            writer.WriteAttributeString("TradedName", Crude.TradedName);
            writer.WriteAttributeString("AssayDate", Crude.AssayDate);

            // Required by the reader even when empty, as when no sheet holds whole-crude properties.
            writer.WriteStartElement("BulkProperty");
            foreach (CrudesCrudeBulkPropertyItem item in Crude.BulkProperty ?? new CrudesCrudeBulkPropertyItem[0])
            {
                writer.WriteStartElement(ElementName(item.Name));
                writer.WriteAttributeString("Value", item.Value);
                writer.WriteAttributeString("Unit", item.Unit);
                writer.WriteAttributeString("ParameterUnit", item.ParameterUnit);
                writer.WriteAttributeString("ParameterValue", item.ParameterValue);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            if (Crude.Cut != null)
            {
                writer.WriteStartElement("Cut");
                // Cut ids are P0 to P8, then P9 when it is named, unless PNumber lists them; the
                // cut with id n is named "Cut" n+1, or P9 for the tenth.
                int count = Crude.Cut.PNumber != null ? Crude.Cut.PNumber.Length : (Crude.Cut.P9 != null ? 10 : 9);
                for (int i = 0; i < count; i++)
                {
                    writer.WriteAttributeString(Crude.Cut.PNumber != null ? Crude.Cut.PNumber[i] : "P" + i,
                        i == 9 && Crude.Cut.P9 != null ? Crude.Cut.P9 : "Cut" + (i + 1));
                }
                foreach (CrudesCrudeCutCutInfo info in Crude.Cut.CutInfo)
                {
                    writer.WriteStartElement(ElementName(info.Name));
                    writer.WriteAttributeString("Unit", info.Unit);
                    writer.WriteAttributeString("ParameterUnit", info.ParameterUnit);
                    writer.WriteAttributeString("ParameterValue", info.ParameterValue);
                    foreach (CrudesCrudeCutCutInfoP p in info.P)
                    {
                        writer.WriteElementString(p.N, p.V);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // No parser fills in components, so the light ends carry only their basis.
            if (Crude.BulkLightEndInfo != null)
            {
                writer.WriteStartElement("BulkLightEndInfo");
                writer.WriteAttributeString("CompBasis", "wt %");
                writer.WriteAttributeString("InputLightEnds", "True");
                writer.WriteAttributeString("LightEndPercentage", string.Empty);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("DistillationInput");
            foreach (CrudesCrudeCut cut in Crude.DistillationInput)
            {
                writer.WriteStartElement("Cut");
                writer.WriteAttributeString("Name", cut.Name);
                writer.WriteAttributeString("CompBasis", cut.CompBasis);
                writer.WriteAttributeString("IBP", cut.IBP);
                writer.WriteAttributeString("FBP", cut.FBP);
                writer.WriteAttributeString("Method", cut.Method);
                writer.WriteAttributeString("TempUnit", cut.TempUnit);
                writer.WriteAttributeString("Unit", cut.Unit);
                foreach (CrudesCrudeCutDistPoint point in cut.DistPoint)
                {
                    writer.WriteStartElement("DistPoint");
                    writer.WriteAttributeString("Value", point.Value);
                    writer.WriteAttributeString("Yield", point.Yield);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// A host property name as an element name: "_" for a space and "NPlus" for "N+", which
        /// ParseToAssayManager maps back.
        /// </summary>
        private static string ElementName(string propertyName)
        {
            return propertyName.Replace(" ", "_").Replace("N+", "NPlus");
        }
    }

    /// <summary>
    /// One crude: its names and assay date, whole-crude properties, first cut table, light ends and
    /// distillation cuts.
    /// </summary>
    public class CrudesCrude
    {
        public string Name { get; set; }
        public string TradedName { get; set; }
        public string AssayDate { get; set; }
        public CrudesCrudeBulkPropertyItem[] BulkProperty { get; set; }
        public CrudesCrudeCut1 Cut { get; set; }
        public CrudesCrudeBulkLightEndInfo BulkLightEndInfo { get; set; }
        public CrudesCrudeCut[] DistillationInput { get; set; }
    }

    /// <summary>
    /// A whole-crude property under the host's property name, with its measuring condition.
    /// </summary>
    public class CrudesCrudeBulkPropertyItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string ParameterValue { get; set; }
        public string ParameterUnit { get; set; }
    }

    /// <summary>
    /// The crude's light ends; no template reads any components.
    /// </summary>
    public class CrudesCrudeBulkLightEndInfo
    {
    }

    /// <summary>
    /// The first cut table: one row per property, each with a value per cut id.
    /// </summary>
    public class CrudesCrudeCut1
    {
        public CrudesCrudeCutCutInfo[] CutInfo { get; set; }

        /// <summary>
        /// Name of a tenth cut; without it the table has the nine cuts P0 to P8.
        /// </summary>
        public string P9 { get; set; }

        /// <summary>
        /// The cut ids, when the table has another number of cuts than nine or ten.
        /// </summary>
        public string[] PNumber { get; set; }
    }

    /// <summary>
    /// One row of the first cut table.
    /// </summary>
    public class CrudesCrudeCutCutInfo
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public string ParameterValue { get; set; }
        public string ParameterUnit { get; set; }
        public CrudesCrudeCutCutInfoP[] P { get; set; }
    }

    /// <summary>
    /// The value V of a cut-table row for the cut id N (P0, P1, ...).
    /// </summary>
    public class CrudesCrudeCutCutInfoP
    {
        public string N { get; set; }
        public string V { get; set; }
    }

    /// <summary>
    /// A distillation cut: its boiling range and the temperature at each yield.
    /// </summary>
    public class CrudesCrudeCut
    {
        public string Name { get; set; }
        public string CompBasis { get; set; }
        public string Unit { get; set; }
        public string IBP { get; set; }
        public string FBP { get; set; }
        public string TempUnit { get; set; }
        public string Method { get; set; }
        public CrudesCrudeCutDistPoint[] DistPoint { get; set; }
    }

    /// <summary>
    /// The temperature Value at which Yield percent has distilled.
    /// </summary>
    public class CrudesCrudeCutDistPoint
    {
        public string Value { get; set; }
        public string Yield { get; set; }
    }

    /// <summary>
    /// A whole-crude property value as read from a workbook, with its unit and condition.
    /// </summary>
    public class BulkCrudeProperties
    {
        public string Value { get; set; }
        public string Units { get; set; }
        public string ParamVal { get; set; }
        public string ParamUnits { get; set; }
    }
}
