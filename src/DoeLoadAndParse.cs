/*
 * Reads a crude assay from the first worksheet of a spreadsheet and loads it into an XmlDocument.
 * ProcessFile opens the workbook, calls DoeCrudes.Parse, serializes the result with WriteToXml and
 * loads the text into the caller's document, reporting progress and log lines to the processor
 * along the way. The parsing is split across nested classes, one per XML node. Each reads fixed
 * cell positions, checks the label cell at each position against the expected text, and throws
 * ParsingException on any mismatch. Every column index is shifted by the shared static
 * formatOffset.
 */
using FlexCel.Core;

using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Holds the processor reference and the open workbook between the steps of ProcessFile. The
    /// nested classes are static parsers that receive the workbook as an argument rather than
    /// reading these fields.
    /// </summary>
    internal class DoeLoadAndParse
    {
        /// <summary>
        /// Receives log lines and progress percentages while a file is processed.
        /// </summary>
        private ExternalAssayProcessor _xAP;
        /// <summary>
        /// Set by ProcessFile from the parsed workbook and then serialized from there; it holds the
        /// last parsed file.
        /// </summary>
        private DoeCrudes _crudes;
        /// <summary>
        /// Reset to null at the start of each ProcessFile call and kept afterwards.
        /// </summary>
        private XlsFile xls;


        /// <summary>
        /// Added to most hard-coded column numbers in the parsers; with 0 the columns are used as
        /// written. It is static, so every instance and all nested parsers share one value.
        /// </summary>
        private static int formatOffset = 0;

        /// <param name="xAP">reference to the processor's instance</param>
        public DoeLoadAndParse(ExternalAssayProcessor xAP)
        {
            _xAP = xAP;
        }

        /// <summary>
        /// doc must already exist, because its content is replaced through LoadXml rather than by
        /// assigning a new document. Any exception from opening, parsing or serializing is passed
        /// on to the caller.
        /// </summary>
        public void ProcessFile(string ifName, ref XmlDocument doc)
        {
            xls = null;
            try
            {
                int parseTryCount = 0;
                _xAP.LogFile.AddLine(string.Format("opening input data file \"{0}\"...", ifName));
                _xAP.UpdateParsingProgress(5);

                // Tries to open the file up to three times. A COMException raises the counter, the
                // first two failures yield the thread and retry, and the third is rethrown. Any
                // other exception leaves the loop at once.
                while (true)
                {
                    try
                    {
                        xls = new XlsFile(ifName);
                        // All cell reads in the parsers go to the active sheet, so only sheet 1 of
                        // the workbook is ever read.
                        xls.ActiveSheet = 1;
                        break;
                    }
                    catch (System.Runtime.InteropServices.COMException exc)
                    {
                        if (++parseTryCount < 3)
                        {
                            System.Threading.Thread.Yield();
                            continue;
                        }
                        else
                            throw exc;
                    }
                }
                _xAP.LogFile.AddLine(string.Format("opened input data file {0}...", ifName));
                _xAP.UpdateParsingProgress(30);

                _xAP.LogFile.AddLine(string.Format("copied all data from worksheet..."));
                _xAP.UpdateParsingProgress(40);

                // This throws ParsingException as soon as an expected label is missing, so no
                // partial document reaches doc.
                _crudes = DoeCrudes.Parse(xls);
                _xAP.LogFile.AddLine(string.Format("parsed all data..."));
                _xAP.UpdateParsingProgress(60);

                string xmlString;
                // The XML is built in memory as a string so that it can be loaded with LoadXml. A
                // StringWriter is UTF-16, which is why the writer declares that encoding.
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                    {
                        _crudes.WriteToXml(xmlWriter);
                        xmlWriter.Flush();
                        xmlString = stringWriter.ToString();
                    }
                }
                // Removing the utf-16 encoding attribute leaves the loaded document's XML
                // declaration without an encoding.
                doc.LoadXml(xmlString.Replace("encoding=\"utf-16\"", string.Empty));
                _xAP.LogFile.AddLine(string.Format("serialized all data..."));
                _xAP.UpdateParsingProgress(80);

                _xAP.LogFile.AddLine(string.Format("closed input worksheet."));
                _xAP.UpdateParsingProgress(100);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        // DoeCrudes holds ArrayOfCrude, there should only be one Crude
        private class DoeCrudes : Crudes
        {
            /// <summary>
            /// Wraps the single crude read from the sheet in the root object that WriteToXml
            /// serializes.
            /// </summary>
            internal static DoeCrudes Parse(XlsFile xls)
            {
                return new DoeCrudes
                {
                    Crude = DoeCrudesCrude.Parse(xls)
                };
            }
        }
  
        private class DoeCrudesCrude : CrudesCrude
        {
            /// <summary>
            /// Fills a crude from fixed cells. The name, trade name and assay date come from the
            /// header, the bulk properties from rows 8 to 18, and the cuts from rows 21 to 62.
            /// Light-end info and distillation input are left empty.
            /// </summary>
            internal static new CrudesCrude Parse(XlsFile xls)
            {
                DoeCrudesCrude doeCrudesCrude = new DoeCrudesCrude();

                // The name comes from row 4, column 3, or from row 3 if row 4 is empty. If both
                // are empty, Name keeps its default and getTradedName passes it through unchanged.
                if (xls.GetCellValue(4, 3 + formatOffset) != null)
                {
                    doeCrudesCrude.Name = xls.GetCellValue(4, 3 + formatOffset).ToString();
                }
                else if (xls.GetCellValue(3, 3 + formatOffset) != null)
                {
                    doeCrudesCrude.Name = xls.GetCellValue(3, 3 + formatOffset).ToString();
                }

                doeCrudesCrude.TradedName = getTradedName(doeCrudesCrude.Name);

                int format = -1;
                // The ref argument returns the cell's format index. The date is then stored as the
                // text the sheet would display under that format, not as a raw serial number.
                object dateCell = xls.GetCellValue(6, 13 + formatOffset, ref format);
                doeCrudesCrude.AssayDate = TFlxNumberFormat.FormatValue(dateCell, xls.GetFormat(format).Format, xls);
                doeCrudesCrude.BulkLightEndInfo = DoeCrudesCrudeBulkLightEndInfo.Parse();
                doeCrudesCrude.BulkProperty = ParseCrudesCrudeBulkProperty(xls);
                doeCrudesCrude.Cut = DoeCrudesCrudeCut1.Parse(xls);
                doeCrudesCrude.DistillationInput = ParseCrudesCrudeDistillationInput();
                return doeCrudesCrude;
            }

            /// <summary>
            /// This strips one trailing A or B, removes brackets, and removes the word "from".
            /// Digits are also removed unless the name contains B1NC41. Double spaces are then
            /// collapsed once and the ends trimmed. For example, "Sample (12) A" becomes "Sample".
            /// A missing or empty name is returned as it is.
            /// </summary>
            public static string getTradedName(string TradedName)
            {
                if (string.IsNullOrEmpty(TradedName))
                {
                    return TradedName;
                }

                // Only an uppercase final A or B is removed, and only one of them. For example,
                // "NameAB" becomes "NameA".
                if (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1)
                {
                    TradedName = TradedName.Substring(0, TradedName.Length - 1);
                }

                TradedName = TradedName.Replace(")", "");
                TradedName = TradedName.Replace("(", "");
                // When B1NC41 appears anywhere in the name, every digit in the name is kept, not
                // only those inside that token.
                if (TradedName.Contains("B1NC41")==false)
                {
                    TradedName = TradedName.Replace("1", "");
                    TradedName = TradedName.Replace("2", "");
                    TradedName = TradedName.Replace("3", "");
                    TradedName = TradedName.Replace("4", "");
                    TradedName = TradedName.Replace("5", "");
                    TradedName = TradedName.Replace("6", "");
                    TradedName = TradedName.Replace("7", "");
                    TradedName = TradedName.Replace("8", "");
                    TradedName = TradedName.Replace("9", "");
                    TradedName = TradedName.Replace("0", "");

                }
                // The match is case-sensitive and also hits "from" inside a longer word. For
                // example, "fromage" becomes "age".
                TradedName = TradedName.Replace("from", "");


                TradedName = TradedName.Replace("  ", " ");
                TradedName = TradedName.Trim();
                return TradedName;
            }

            /// <summary>
            /// Always returns an empty array, so the distillation input node has no cuts.
            /// </summary>
            private static CrudesCrudeCut[] ParseCrudesCrudeDistillationInput()
            {
                List<CrudesCrudeCut> cut = new List<CrudesCrudeCut>(10);

                return cut.ToArray();
            }
         
            /// <summary>
            /// Builds 22 bulk items in a fixed order from four label/value blocks. The value of
            /// each item sits valueOffset columns to the right of its label. A label that does not
            /// match its cell stops the whole parse.
            /// </summary>
            private static DoeCrudesCrudeBulkPropertyItem[] ParseCrudesCrudeBulkProperty(XlsFile xls)
            {
                List<DoeCrudesCrudeBulkPropertyItem> bulk = new List<DoeCrudesCrudeBulkPropertyItem>();

                ushort row = 9;
                ushort column = (ushort)(3 + formatOffset);

                bool ok = true;

                // Looks for the sediment label in rows 8 to 9 and columns 1 to 3, ignoring
                // formatOffset. The first exact match sets row and column. Clearing ok ends the
                // outer loop, and break ends the inner one. With no match, the defaults of row 9
                // and column 3 plus the offset stay in place.
                for (int r = 8; r <= 9 && ok; r++)
                {
                    for (int c = 1; c <= 3; c++)
                    {
                        var labelCell = xls.GetCellValue(r, c);
                        if (labelCell != null && labelCell.ToString().Equals("Sediment by Extraction, mass %"))
                        {
                            row = (ushort)r;
                            column = (ushort)c;
                            ok = false;
                            break;
                        }

                    }

                }

                ushort valueOffset = 1;

                // Water and Salt below reuse the row found for sediment, so the three items always
                // share one row. For example, a sediment label found at (8, 2) puts Water at (8,
                // 9) and Salt at (8, 12).
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Sediment by Extraction, mass %", "MudByWt", row, column, valueOffset, "wt %", string.Empty, string.Empty, xls));

                column = (ushort)(9 + formatOffset);
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Water, mass %", "WaterByWt", row, column, valueOffset, "wt %", string.Empty, string.Empty, xls));

                column = (ushort)(12 + formatOffset);
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Salt, mass %", "SaltByWt", row, column, valueOffset, "wt %", string.Empty, string.Empty, xls));

                // Each block below starts again at row 12 and moves down one row per item through
                // row++. Inserting or removing a call shifts every later item in that block. This
                // block covers rows 12 to 18, with labels in column 2 and values in column 4.
                row = 12;
                column = (ushort)(2 + formatOffset);

                valueOffset = 2;
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Relative Density, 60/60° F", "StdLiquidDensity", row++, column, valueOffset, "SG_60/60", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("API Gravity", "API_Gravity", row++, column, valueOffset, string.Empty, string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Sulfur, mass %", "SulfurByWt", row++, column, valueOffset, "wt %", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Nitrogen, mass %", "NitrogenByWt", row++, column, valueOffset, "wt %", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Micro Car. Res., mass %", "MicroCarbonResidueByWt", row++, column, valueOffset, "wt %", string.Empty, string.Empty, xls));

                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Pour Point, °C", "PourPoint", row++, column, valueOffset, "C", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Wax, mass %", "WaxContent", row++, column, valueOffset, "wt %", string.Empty, string.Empty, xls));
   
                // Labels in column 5 and values in column 7 for rows 12 to 18. For example, Ni is
                // read at (12, 5) with its value at (12, 7).
                row = 12;
                column = (ushort)(5 + formatOffset);

                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Ni, ppm", "NickelByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("V, ppm", "VanadiumByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Fe, ppm", "IronByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Cu, ppm", "CopperByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Org. Cl, ppm", "ChloridesByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("UOP \"K\" Factor", "Watson_K", row++, column, valueOffset, string.Empty, string.Empty, string.Empty, xls));

                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Asphaltenes, mass %", "AsphalteneByWt", row++, column, valueOffset, "wt %", string.Empty, string.Empty, xls));

                row = 12;
                column = (ushort)(9 + formatOffset);
                // RVP through H2S are on rows 12 to 15, with labels in column 9 and values 4
                // columns to the right in column 13.
                valueOffset = 4;
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("RVP, psi @ 100° F", "RVP", row++, column, valueOffset, "psia", "100", "F", xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Acid number, mg KOH/g", "TotalAcidNumber", row++, column, valueOffset, "mgKOH/g", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Mercaptan Sulfur, ppm", "MercaptanSulfurByWt", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("H2S Sulfur, ppm", "HydrogenSulfide", row++, column, valueOffset, "ppm", string.Empty, string.Empty, xls));

                // On row 16, the 77 °F viscosity label is in column 9 and its value is 2 columns
                // to the right in column 11.
                valueOffset = 2;
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("Viscosity:  77° F", "KinematicViscosity", row++, column, valueOffset, "cSt", "77", "F", xls));

                // On row 17, the 100 °F label is in column 10 and its value is 1 column to the
                // right, also in column 11. Both viscosity items share the name KinematicViscosity
                // and differ only in ParameterValue.
                column = (ushort)(10 + formatOffset);
                valueOffset = 1;
                bulk.Add(DoeCrudesCrudeBulkPropertyItem.Parse("100° F", "KinematicViscosity", row++, column, valueOffset, "cSt", "100", "F", xls));

                return bulk.ToArray();
            }
        }

        private class DoeCrudesCrudeBulkPropertyItem : CrudesCrudeBulkPropertyItem
        {
            /// <summary>
            /// Reads the label at (row, column), trimmed, with an empty cell read as an empty
            /// string. The value is read from (row, column + valueOffset) as the cell's text,
            /// untrimmed, with an empty cell giving an empty string.
            /// </summary>
            internal static DoeCrudesCrudeBulkPropertyItem Parse(string doeName, string name, ushort row, ushort column, ushort valueOffset, string unit, string parameterValue
                , string parameterUnit, XlsFile xls)
            {
                string label = (xls.GetCellValue(row, column) == null) ? string.Empty : xls.GetCellValue(row, column).ToString().Trim();

                // The comparison ignores case under the current culture. The abbreviated label
                // "Sed. by Extraction, mass %" is also accepted, with exact case, whatever doeName
                // is expected. The exception reports the found and expected text with the cell
                // position.
                if (!doeName.Equals(label, StringComparison.CurrentCultureIgnoreCase ) && !label.Equals("Sed. by Extraction, mass %"))
                    throw new ParsingException(string.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", label, doeName, row, column));
                return new DoeCrudesCrudeBulkPropertyItem
                {
                    Name = name,// name
                    Value = (xls.GetCellValue(row, column + valueOffset) == null) ? string.Empty : xls.GetCellValue(row, column + valueOffset).ToString(),
                    Unit = unit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit,
                   
                };
            }
        }

        private class DoeCrudesCrudeBulkLightEndInfo : CrudesCrudeBulkLightEndInfo
        {
            /// <summary>
            /// Returns an object with no properties set.
            /// </summary>
            internal static DoeCrudesCrudeBulkLightEndInfo Parse()
            {
                return new DoeCrudesCrudeBulkLightEndInfo { };
            }
        }

        private class DoeCrudesCrudeCut1 : CrudesCrudeCut1
        {
            /// <summary>
            /// Every cut node built by Parse starts with this P9 value before its CutInfo is
            /// filled.
            /// </summary>
            public DoeCrudesCrudeCut1()
            {
                P9 = "Cut10";
            }

            internal static DoeCrudesCrudeCut1 Parse(XlsFile xls)
            {
                DoeCrudesCrudeCut1 cut = new DoeCrudesCrudeCut1();
                List<CrudesCrudeCutCutInfo> nodes = new List<CrudesCrudeCutCutInfo>(100);

                // Rows 21 and 22 hold the cut boundary temperatures and are read by Parse3. Row 21
                // expects an empty label and row 22 expects "Cut Temp.".
                ushort row = 21;
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse3(string.Empty, row++, "IBP", "F", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse3("Cut Temp.", row++, "FBP", "F", string.Empty, string.Empty, xls));

                // Row 23 is skipped without any check. The property rows then run from 24 to 62,
                // one per call, in the order written here.
                row++;

                // Each call checks its label in column 2 of its row. Moving a line changes the row
                // it is expected on. For example, "API Gravity" is checked on row 29.
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Vol. %", row++, "CutYieldByVol", "vol %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Vol. Sum %", row++, "CumulativeYieldByVol", "vol %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("mass %", row++, "CutYieldByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("mass Sum  %", row++, "CumulativeYieldByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Relative Density, 60/60° F", row++, "StdLiquidDensity", "SG_60/60", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("API Gravity", row++, "API_Gravity", string.Empty, string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Sulfur, mass %", row++, "SulfurByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Mercaptan Sulfur, ppm", row++, "MercaptanSulfurByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("H2S Sulfur, ppm", row++, "HydrogenSulfideByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Organic Cl, ppm", row++, "ChloridesByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Research Octane Number", row++, "RONClear", string.Empty, string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Motor Octane Number", row++, "MONClear", string.Empty, string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Acid Number, mg KOH/g", row++, "TotalAcidNumber", "mgKOH/g", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Cetane Index", row++, "CetaneIndex", string.Empty, string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Aromatics, Vol. %", row++, "AromByVol", "vol %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Naphthalenes, Vol. %", row++, "NaphthalenesByVol", "vol %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Wax, mass %", row++, "WaxContent", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("UOP \"K\" Factor", row++, "Watson_K", string.Empty, string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Hydrogen, mass %", row++, "HydrogenByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Carbon, mass %", row++, "CarbonByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Nitrogen, mass %", row++, "NitrogenByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Refractive Index, 60° C", row++, "RefractIdx", string.Empty, "60", "C", xls));
                // The viscosity rows 46 to 51 are checked by their temperature text in column 3.
                // Only the first of them has a column 2 label.
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2("Viscosity, cSt", "77° F", row++, "KinematicViscosity", "cSt", "77", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2(string.Empty, "100° F", row++, "KinematicViscosity", "cSt", "100", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2(string.Empty, "130° F", row++, "KinematicViscosity", "cSt", "130", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2(string.Empty, "180° F", row++, "KinematicViscosity", "cSt", "180", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2(string.Empty, "210° F", row++, "KinematicViscosity", "cSt", "210", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse2(string.Empty, "275° F", row++, "KinematicViscosity", "cSt", "275", "F", xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Aniline Point, ° C", row++, "AnilinePoint", "C", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Smoke point, mm", row++, "SmokePt", "mm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Freezing Point, °C", row++, "FreezePoint", "C", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Cloud Point, °C", row++, "CloudPoint", "C", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Pour Point, °C", row++, "PourPoint", "C", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Ni, ppm", row++, "NickelByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("V, ppm", row++, "VanadiumByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Fe, ppm", row++, "IronByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Cu, ppm", row++, "CopperByWt", "ppm", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Micro Car. Res., mass %", row++, "MicroCarbonResidueByWt", "wt %", string.Empty, string.Empty, xls));
                nodes.Add(DoeCrudesCrudeCutCutInfo.Parse("Asphaltenes, mass %", row++, "AsphalteneByWt", "wt %", string.Empty, string.Empty, xls));

                cut.CutInfo = nodes.ToArray();
                return cut;
            }
        }

        /// <summary>
        /// Three variants read one property row into named P values. Parse checks the label in
        /// column 2 and reads columns 3 to 13. Parse2 checks the temperature in column 3 and reads
        /// from column 4 onward. Parse3 handles the two boundary rows, with defaults and fixed
        /// values.
        /// </summary>
        private class DoeCrudesCrudeCutCutInfo : CrudesCrudeCutCutInfo
        {
            internal static DoeCrudesCrudeCutCutInfo Parse(string doeName, ushort row, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls)
            {
                ushort column = (ushort)(2 + formatOffset);

                string label = (xls.GetCellValue(row, column) == null) ? string.Empty : xls.GetCellValue(row, column).ToString().Trim();
                
                if (!doeName.Equals(label, StringComparison.CurrentCultureIgnoreCase))
                    throw new ParsingException(string.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", label, doeName, row, column));

                DoeCrudesCrudeCutCutInfo cutInfo = new DoeCrudesCrudeCutCutInfo
                {
                    Name = name,
                    Unit = unit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit,
                };

                List<CrudesCrudeCutCutInfoP> ps = new List<CrudesCrudeCutCutInfoP>(10);

                ushort i;
                int offset;
                for (i = 0; i < 10; i++)
                {
                    // Indexes 0 to 8 map to columns 3 to 11, and index 9 maps to column 13, so
                    // column 12 is never read. With offset 0, i = 9 gives 10 + 3 = 13.
                    offset = i == 9 ? i + 1 + formatOffset : i + formatOffset;
                    // Empty cells add nothing, but every value keeps the name of its own index.
                    // For example, values only in columns 3 and 13 give P0 and P9, so P is not
                    // contiguous.
                    if (xls.GetCellValue(row, offset + 3) != null && xls.GetCellValue(row, offset + 3).ToString().Length > 0)
                    {
                        // The values are read through Parse, which only trims whitespace.
                        ps.Add(DoeCrudesCrudeCutCutInfoP.Parse(row, i, xls));
                    }
                }

                cutInfo.P = ps.ToArray();

                return cutInfo;
            }

            /// <summary>
            /// doeName only appears in the error message. The check is done on doeParam against
            /// column 3.
            /// </summary>
            internal static DoeCrudesCrudeCutCutInfo Parse2(string doeName, string doeParam, ushort row, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls)
            {
                ushort column = (ushort)(3 + formatOffset);

                string label = (xls.GetCellValue(row, column) == null) ? string.Empty : xls.GetCellValue(row, column).ToString().Trim();

                // Comparing the temperature text in column 3 lets the continuation rows, which
                // have no column 2 label, still be checked.
                if (!doeParam.Equals(label, StringComparison.CurrentCultureIgnoreCase))
                    throw new ParsingException(string.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", label, doeName, row, column));

                DoeCrudesCrudeCutCutInfo cutInfo = new DoeCrudesCrudeCutCutInfo
                {
                    Name = name,
                    Unit = unit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit,
                };

                List<CrudesCrudeCutCutInfoP> ps = new List<CrudesCrudeCutCutInfoP>(10);

                ushort i;
                int offset;
                // Starting at 1 skips column 3, which holds the temperature label, so the values
                // come from columns 4 to 11 and 13. Values go through Parse2, which strips spaces,
                // dashes, degree signs and F.
                for (i = 1; i < 10; i++)
                {
                    offset = i == 9 ? i + 1 + formatOffset : i + formatOffset;
                    if (xls.GetCellValue(row, offset + 3) != null && xls.GetCellValue(row, offset + 3).ToString().Length > 0)
                    {
                        ps.Add(DoeCrudesCrudeCutCutInfoP.Parse(row, i, xls));
                    }
                }

                cutInfo.P = ps.ToArray();

                return cutInfo;
            }

            /// <summary>
            /// On row 21, empty cells at index 8 or 9 are filled with fixed values. On row 22,
            /// non-empty cells at those indexes are replaced by "FBP". All other non-empty cells
            /// are read through Parse2.
            /// </summary>
            internal static DoeCrudesCrudeCutCutInfo Parse3(string doeName, ushort row, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls)
            {
                ushort column = (ushort)(2 + formatOffset);

                string label = (xls.GetCellValue(row, column) == null) ? string.Empty : xls.GetCellValue(row, column).ToString().Trim(); 

                if (!doeName.Equals(label, StringComparison.CurrentCultureIgnoreCase))
                    throw new ParsingException(string.Format("Assay parsing found \"{0}\"; expected \"{1}\" at row {2}, column {3}", label, doeName, row, column));

                DoeCrudesCrudeCutCutInfo cutInfo = new DoeCrudesCrudeCutCutInfo
                {
                    Name = name,
                    Unit = unit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit,
                };

                List<CrudesCrudeCutCutInfoP> ps = new List<CrudesCrudeCutCutInfoP>(10);

                ushort i;
                int offset;
                for (i = 0; i < 10; i++)
                {
                    offset = i == 9 ? i + 1 + formatOffset : i + formatOffset;

                    // Most empty cells are skipped. The exceptions are columns 11 and 13 on row
                    // 21, which get P8 = "650" and P9 = "1050".
                    if (xls.GetCellValue(row, offset + 3) == null || xls.GetCellValue(row, offset + 3).ToString().Length == 0)
                    {
                        if (row == 21 && i == 8)
                        {
                            ps.Add(new DoeCrudesCrudeCutCutInfoP { N = string.Format("P{0}", i), V = "650" });
                        }
                        else if (row == 21 && i == 9)
                        {
                            ps.Add(new DoeCrudesCrudeCutCutInfoP { N = string.Format("P{0}", i), V = "1050" });
                        }

                        continue;
                    }

                    // On row 21, this branch gives the same result as the general Parse2 call
                    // below.
                    if (i == 8 || i == 9)
                    {
                        if (row == 21)
                        {
                            ps.Add(DoeCrudesCrudeCutCutInfoP.Parse2(row, i, xls));
                            continue;
                        }

                        // Any non-empty cell at index 8 or 9 on row 22 becomes "FBP" whatever it
                        // contains. If that cell is empty, it is skipped instead.
                        if (row == 22)
                        {
                            ps.Add(new DoeCrudesCrudeCutCutInfoP { N = string.Format("P{0}", i), V = "FBP" });
                            continue;
                        }
                    }

                    ps.Add(DoeCrudesCrudeCutCutInfoP.Parse2(row, i, xls));
                }

                cutInfo.P = ps.ToArray();

                return cutInfo;
            }
        }

        private class DoeCrudesCrudeCutCutInfoP : CrudesCrudeCutCutInfoP
        {
            /// <summary>
            /// Uses the same index-to-column mapping as the callers, index 9 being column 13. The
            /// cell must be non-empty, which the callers check first, because ToString is called on
            /// it directly.
            /// </summary>
            internal static DoeCrudesCrudeCutCutInfoP Parse(ushort row, ushort idx, XlsFile xls)
            {
                DoeCrudesCrudeCutCutInfoP cutValue = new DoeCrudesCrudeCutCutInfoP { N = string.Format("P{0}", idx) };
                int offset = idx == 9 ? idx + 1 + formatOffset : idx + formatOffset;
                cutValue.V = xls.GetCellValue(row, offset + 3).ToString().Trim();
                return cutValue;
            }

            /// <summary>
            /// Like Parse, but it strips unit characters from the text and renames two labels. The
            /// cell must be non-empty.
            /// </summary>
            internal static DoeCrudesCrudeCutCutInfoP Parse2(ushort row, ushort idx, XlsFile xls)
            {

                DoeCrudesCrudeCutCutInfoP cutValue = new DoeCrudesCrudeCutCutInfoP();
                cutValue.N = string.Format("P{0}", idx);
                int offset = idx == 9 ? idx + 1 + formatOffset : idx + formatOffset;
                // Trim removes only the listed characters from both ends. For example, "350 °F"
                // becomes "350" and "- 650 F" becomes "650". Characters between the ends are kept.
                cutValue.V = xls.GetCellValue(row, offset + 3).ToString().Trim(new char[] { ' ', '-', '°', 'F' });

                // The mapping is applied after trimming, so a cell reading "C2" or "C2 F" becomes
                // "IBP". Any other value passes through unchanged.
                switch (cutValue.V)
                {
                    case "C2": { cutValue.V = "IBP"; break; }
                    case "C4": { cutValue.V = "C5"; break; }
                }

                return cutValue;
            }
        }
    }
}
