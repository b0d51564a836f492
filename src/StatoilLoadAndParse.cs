/*
 * Reads a crude assay workbook through FlexCel and fills a caller-supplied XmlDocument with a
 * single Crudes/Crude tree. ProcessFile opens the file, retrying on COM errors, then finds anchor
 * labels on sheet 1 and walks four blocks in a fixed order: general information, light-end
 * components, whole crude properties, and a cut table. Each cut-table row adds a per-cut property
 * and can also add a whole-crude value. It then switches to sheet 2 for the weight and volume
 * distillation curves. Progress and log lines go to the processor passed to the constructor, and
 * getTradedName turns the crude name into a cleaned traded name.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Threading;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Globalization;


namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Stateless between calls apart from the processor reference, so one instance can parse
    /// several files one after another.
    /// </summary>
    public class StatoilLoadAndParse
    {
        /// <summary>
        /// Receives the progress percentages and log lines that ProcessFile emits after each block;
        /// it must be non-null before ProcessFile runs.
        /// </summary>
        private ExternalAssayProcessor extAssayProc;

        public StatoilLoadAndParse(ExternalAssayProcessor xAP)
        {
            extAssayProc = xAP;


        }

        /// <summary>
        /// Fills doc with one Crude element. If any of the four sheet-1 anchor labels is missing,
        /// doc is emptied and the method returns with no progress or log output. If the cut header
        /// rows are missing, doc is emptied after the 45 step. Progress steps run 10, 25, 45, 60,
        /// 80, 100.
        /// </summary>
        public void ProcessFile(string ifName, ref XmlDocument doc)
        {
            // Counts failed reopen attempts after the first COMException.
            int retryn;
            XlsFile xf = null;
            try
            {
                // The first open is attempted outside the retry loop. Only a COMException leads to
                // retries; any other exception propagates to the caller unchanged.
                xf = new XlsFile(ifName);
                xf.ActiveSheet = 1;

            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The retry loop throws when retryn reaches 4. Together with the first failure,
                // that allows five open attempts in total before giving up.
                retryn = 0;

                while (true)
                {
                    // Gives other threads a chance to run, for example one still holding the file,
                    // before the next attempt.
                    Thread.Yield();
                    try
                    {
                        xf = new XlsFile(ifName);
                        xf.ActiveSheet = 1;

                        break;
                    }
                    catch (System.Runtime.InteropServices.COMException e2)
                    {
                        retryn++;
                        if (retryn > 3)
                        {
                            // The message is reported through the message service before being
                            // rethrown, so the user sees it even if the caller catches the
                            // exception.
                            BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(e2.Message);
                            throw new System.Runtime.InteropServices.COMException(e2.Message);
                        }
                    }
                }


            }
            //try to parse the general_information page
            doc.LoadXml(@"<Crudes><Crude Region=""""" +
                                "  Country=\"\"" +
                                "  AssayID=\"\"" +
                                "  Name=\"\"" +
                                "  TradedName=\"\"" +
                                "  SampleDate=\"\"" +
                                "  AssayDate=\"\">" +
                                @"<InputOptionInfo AssayType=""BulkAndDistillation""> </InputOptionInfo>" +
                                @"<BulkLightEndInfo LightEndPercentage="""" InputLightEnds=""True"" CompBasis=""""></BulkLightEndInfo>" +
                                @"<BulkProperty></BulkProperty>" +
                                @"<DistillationInput></DistillationInput>" +
                                "</Crude>" +
                                "</Crudes>");
            // root is the Crudes element. Crude and its four child containers all exist from this
            // template, so the SelectSingleNode calls below find them.
            XmlElement root = doc.DocumentElement;

            // GenInfoRow and GenInfoCol are set together from the same cell. GenInfoCol is also
            // the label column reused by the general-info, cut-header and cut-property scans.
            int GenInfoRow = 0; //row with general_information title in xls, indicates the row of the most top left element of the general information
            int GenInfoCol = 0;
            int MoleculeCol = 0; //colume of the molecule (light ends) data
            int WholeProperitesCol = 0; //colume of the whole crude properties
            // Stays empty unless the Molecules label carries a bracketed basis. It is written to
            // CompBasis in either case.
            string lightEndBasis = "";

            // Scans rows 1 to 49 and columns 1 to 24, stopping as soon as all four anchors are
            // known. If a label repeats before that point, the later cell overwrites the earlier
            // position.
            for (int r = 1; r < 50 && (GenInfoRow <= 0 || GenInfoCol <= 0 || MoleculeCol <= 0 || WholeProperitesCol <= 0); r++)
            {
                for (int c = 1; c < 25 && (GenInfoRow <= 0 || GenInfoCol <= 0 || MoleculeCol <= 0 || WholeProperitesCol <= 0); c++)
                {
                    string currString = "";
                    if (xf.GetCellValue(r, c) != null)
                    {
                        currString = xf.GetCellValue(r, c).ToString();
                        if (currString.Contains("General Information"))
                        {
                            GenInfoRow = r;
                            GenInfoCol = c;
                        }
                        if (currString.Contains("Molecules"))
                        {
                            MoleculeCol = c;
                            //the composition basis of the light ends is given in brackets in the label
                            int tempstartIndex = currString.IndexOf('(');
                            int tempendIndex = currString.IndexOf(')');
                            if (tempstartIndex >= 0 && tempendIndex >= 0)
                            {
                                // For example, "Molecules (wt %)" gives the basis "wt %". When the
                                // bracket text contains both "wt" and "vol", the "vol" check runs
                                // second and wins.
                                string basis = currString.Substring(tempstartIndex + 1, tempendIndex - tempstartIndex - 1).Trim();
                                if (basis.Contains("wt"))
                                {
                                    lightEndBasis = "wt %";
                                }
                                if (basis.Contains("vol"))
                                {
                                    lightEndBasis = "vol %";
                                }
                            }
                        }

                        if (currString.Contains("Whole Crude Properties"))
                        {
                            WholeProperitesCol = c;
                        }
                    }

                }
            }
            // All four anchors are required because every later block is positioned relative to
            // them.
            if (GenInfoRow == 0 || GenInfoCol == 0 || MoleculeCol == 0 || WholeProperitesCol == 0)
            {
                //no general information cell in xls file
                doc.RemoveAll();
                return;

            }
            //try to parse the general information
            int nBlankRow = 0;
            int GeneralInfoRowCounter = 0;
            XmlNode Crude = root.SelectSingleNode("Crude");
            XmlAttributeCollection attColl = Crude.Attributes;
            // Reads label/value pairs in GenInfoCol and GenInfoCol+1 starting just below the
            // title. A row missing either cell counts as blank, and four consecutive blank rows,
            // or row 100, end the block.
            for (int r = GenInfoRow + 1; r < 100 && nBlankRow <= 3; r++)
            {
                int c = GenInfoCol;
                String column_name = "";
                String column_content = "";
                if (xf.GetCellValue(r, c) != null && xf.GetCellValue(r, c + 1) != null)
                {
                    nBlankRow = 0;
                    column_name = xf.GetCellValue(r, c).ToString();
                    column_content = xf.GetCellValue(r, c + 1).ToString();

                    // The branches are tested in this order, so a label containing both
                    // "Reference" and "Name" sets only AssayID.
                    if (column_name.Contains("Reference"))
                    {
                        attColl["AssayID"].Value = column_content;

                    }
                    else if (column_name.Contains("Name"))
                    {
                        attColl["Name"].Value = column_content;
                        // Both this branch and the Traded Crude branch write TradedName. Rows are
                        // read top-down, so whichever of the two rows sits lower in the sheet
                        // decides the final value.
                        attColl["TradedName"].Value = getTradedName(column_content);
                    }
                    else if (column_name.Contains("Origin"))
                    {
                        attColl["Country"].Value = column_content;
                    }
                    else if (column_name.Contains("Traded Crude"))
                    {
                        attColl["TradedName"].Value = column_content;
                    }
                    else if (column_name.Contains("Sample Date"))
                    {
                        attColl["SampleDate"].Value = column_content;
                    }
                    else if (column_name.Contains("Assay Date"))
                    {
                        attColl["AssayDate"].Value = column_content;
                    }

                }
                else
                {
                    nBlankRow++;
                }
                // GeneralInfoRowCounter tracks the lowest row reached by the three upper blocks.
                // The cut-header search starts below it so it does not match cells inside those
                // blocks.
                if (r > GeneralInfoRowCounter)
                {
                    GeneralInfoRowCounter = r;

                }

            }
            extAssayProc.UpdateParsingProgress(10);
            extAssayProc.LogFile.AddLine("converted assay general info...");

            //try to parse the light ends
            nBlankRow = 0;
            XmlNode BulkLightEndInfo = Crude.SelectSingleNode("BulkLightEndInfo");
            // Set once from the basis found during the anchor scan, before any Component children
            // are added.
            BulkLightEndInfo.Attributes.GetNamedItem("CompBasis").Value = lightEndBasis;

            // All three upper blocks start at the row below the General Information title and
            // share the same four-blank-rows stopping rule, each on its own columns.
            for (int r = GenInfoRow + 1; r < 100 && nBlankRow <= 3; r++)
            {
                bool found = false;
                String column_name = "";
                String column_content = "";
                // The MoleculeCol cell supplies the component label. The value is the first
                // non-empty cell to its right, stopping before the whole-crude column, so the two
                // side-by-side tables do not mix.
                for (int c = MoleculeCol; c < WholeProperitesCol && !found; c++)
                {
                    if (c == MoleculeCol && xf.GetCellValue(r, c) != null)
                    {
                        column_name = xf.GetCellValue(r, c).ToString();
                    }
                    else if (xf.GetCellValue(r, c) != null)
                    {
                        column_content = xf.GetCellValue(r, c).ToString();
                        if (column_content != "")
                        {
                            found = true;
                        }
                    }
                }
                // A row needs both a label and a value to produce a Component. Otherwise it counts
                // toward the blank-row limit.
                if (column_name != "" && column_content != "")
                {
                    nBlankRow = 0;
                    //create light end node

                    XmlNode LightendNode = doc.CreateNode(XmlNodeType.Element, "Component", "");
                    XmlAttribute valueAttribute = doc.CreateAttribute("Value");
                    valueAttribute.Value = column_content;
                    LightendNode.Attributes.Append(valueAttribute);
                    valueAttribute = doc.CreateAttribute("Label");
                    valueAttribute.Value = column_name;
                    LightendNode.Attributes.Append(valueAttribute);

                    BulkLightEndInfo.AppendChild(LightendNode);

                }
                else
                {
                    nBlankRow++;
                }
                if (r > GeneralInfoRowCounter)
                {
                    GeneralInfoRowCounter = r;

                }

            }
            extAssayProc.UpdateParsingProgress(25);
            extAssayProc.LogFile.AddLine("converted light ends info...");

            //Try to parse the whole crude properties
            XmlNode BulkProperty = root.SelectSingleNode("Crude/BulkProperty");
            nBlankRow = 0;
            for (int r = GenInfoRow + 1; r < 100 && nBlankRow <= 3; r++)
            {
                bool found = false;
                string column_name = "";
                string column_content = "";
                // Same label-then-first-value pattern as the light ends, but running to column 24.
                // A "-" is treated as no value, so the scan continues past it.
                for (int c = WholeProperitesCol; c < 25 && !found; c++)
                {
                    if (c == WholeProperitesCol && xf.GetCellValue(r, c) != null)
                    {
                        column_name = xf.GetCellValue(r, c).ToString();
                    }
                    else if (xf.GetCellValue(r, c) != null)
                    {
                        column_content = xf.GetCellValue(r, c).ToString();
                        if (column_content != "" && column_content != "-")
                        {
                            found = true;
                        }
                    }
                }
                if (column_name != "" && column_content != "" && column_content != "-")
                {
                    nBlankRow = 0;
                    //create whole crude property node
                    column_name = column_name.Replace('°', ' ');

                    String unitName = "";
                    String propertyName = column_name;
                    String parameterValue = "";
                    String parameterUnit = "";
                    int startIndex = column_name.IndexOf('(');
                    int endIndex = column_name.IndexOf(')');
                    // Splits a label of the form "name @ value unit (unit)". For example, "Density
                    // @ 15 C (kg/m3)" gives Unit "kg/m3", property "Density", ParameterValue "15"
                    // and ParameterUnit "C".
                    int atIndex = column_name.IndexOf('@');

                    if (startIndex >= 0 && endIndex >= 0)
                    {
                        unitName = column_name.Substring(startIndex + 1, endIndex - startIndex - 1).Trim();
                        propertyName = column_name.Substring(0, startIndex).Trim();
                        if (atIndex >= 0)
                        {
                            propertyName = column_name.Substring(0, atIndex).Trim();
                            // Walks from just after '@' towards '('. Digits and spaces are
                            // skipped, and the first other character marks where the parameter
                            // unit begins. If no such character exists, both parameter strings
                            // stay empty.
                            for (int i = atIndex + 1; i < startIndex; i++)
                            {
                                if (column_name[i] < '0' || column_name[i] > '9')
                                {
                                    if (column_name[i] != ' ')
                                    {
                                        parameterValue = column_name.Substring(atIndex + 1, i - atIndex - 1).Trim();
                                        parameterUnit = column_name.Substring(i, startIndex - i).Trim();
                                        break;
                                    }

                                }

                            }
                        }
                    }
                    // Spaces become underscores so the label can serve as an XML element name. The
                    // same name is later used as an XPath query against BulkProperty.
                    propertyName = propertyName.Replace(' ', '_');
                    XmlNode CrudePropertyNode = doc.CreateNode(XmlNodeType.Element, propertyName, "");
                    XmlAttribute coreAttribute = doc.CreateAttribute("Value");
                    coreAttribute.Value = column_content;
                    CrudePropertyNode.Attributes.Append(coreAttribute);
                    coreAttribute = doc.CreateAttribute("Unit");
                    coreAttribute.Value = unitName;
                    CrudePropertyNode.Attributes.Append(coreAttribute);
                    //corrected v 5.2
                    coreAttribute = doc.CreateAttribute("ParameterValue");
                    coreAttribute.Value = parameterValue;
                    CrudePropertyNode.Attributes.Append(coreAttribute);
                    coreAttribute = doc.CreateAttribute("ParameterUnit");
                    coreAttribute.Value = parameterUnit;
                    CrudePropertyNode.Attributes.Append(coreAttribute);
                    BulkProperty.AppendChild(CrudePropertyNode);
                }
                else
                {
                    nBlankRow++;
                }
                if (r > GeneralInfoRowCounter)
                {
                    GeneralInfoRowCounter = r;
                }
            }


            extAssayProc.UpdateParsingProgress(45);
            extAssayProc.LogFile.AddLine("converted whole crude properties info...");
            nBlankRow = 0;



            int cutRow = 0; //row with the start temperatures (IBP) of the cuts
            int cutEndRow = 0; //row with the end temperatures (FBP) of the cuts
            XmlNode TempCutPropertyNode = null;
            string cutStartUnit = "";
            string cutEndUnit = "";

            // Searches from below the upper blocks up to row 199 for the two header rows. A Start
            // label paired with an IBP cell marks the start row, and an End label paired with an
            // FBP cell marks the end row. The loop ends in the same iteration that finds the
            // second of them.
            for (int r = GeneralInfoRowCounter + 1; r < 200 && (cutRow <= 0 || cutEndRow <= 0); r++)
            {
                int c = GenInfoCol;
                String column_name = "";
                String column_content = "";
                if (xf.GetCellValue(r, c) != null && xf.GetCellValue(r, c + 1) != null)
                {
                    nBlankRow = 0;
                    column_name = xf.GetCellValue(r, c).ToString();
                    column_content = xf.GetCellValue(r, c + 1).ToString();
                    if (column_name.Contains("Start") && column_content.Contains("IBP"))
                    {

                        cutRow = r;
                        int startIndex = column_name.IndexOf('(');
                        int endIndex = column_name.IndexOf(')');
                        // The unit is the bracketed text of the label. For example, "Start (°C)"
                        // yields "°C", which becomes "C" after the degree sign is replaced and
                        // trimmed below.
                        cutStartUnit = column_name.Substring(startIndex + 1, endIndex - startIndex - 1);
                    }
                    if (column_name.Contains("End") && column_content.Contains("FBP"))
                    {
                        cutEndRow = r;
                        int startIndex = column_name.IndexOf('(');
                        int endIndex = column_name.IndexOf(')');
                        cutEndUnit = column_name.Substring(startIndex + 1, endIndex - startIndex - 1);
                    }
                }
                // Runs once, as soon as both header rows are known, building a single Cut element
                // under Crude with IBP and FBP children.
                if (cutRow > 0 && cutEndRow > 0)
                {
                    //create pseudo pure component for the cut properties 
                    TempCutPropertyNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
                    XmlNode CutPseudoPureNode = doc.CreateNode(XmlNodeType.Element, "IBP", "");
                    XmlNode CutPseudoPureEndNode = doc.CreateNode(XmlNodeType.Element, "FBP", "");
                    XmlAttribute coreAttribute = doc.CreateAttribute("Unit");
                    coreAttribute.Value = cutStartUnit.Replace('°', ' ').Trim();
                    CutPseudoPureNode.Attributes.Append(coreAttribute);
                    //corrected v 5.2
                    coreAttribute = doc.CreateAttribute("ParameterUnit");
                    coreAttribute.Value = "";
                    CutPseudoPureNode.Attributes.Append(coreAttribute);
                    coreAttribute = doc.CreateAttribute("ParameterValue");
                    coreAttribute.Value = "";
                    CutPseudoPureNode.Attributes.Append(coreAttribute);

                    coreAttribute = doc.CreateAttribute("Unit");
                    coreAttribute.Value = cutEndUnit.Replace('°', ' ').Trim();
                    CutPseudoPureEndNode.Attributes.Append(coreAttribute);
                    //corrected v 5.2
                    coreAttribute = doc.CreateAttribute("ParameterUnit");
                    coreAttribute.Value = "";
                    CutPseudoPureEndNode.Attributes.Append(coreAttribute);
                    coreAttribute = doc.CreateAttribute("ParameterValue");
                    coreAttribute.Value = "";
                    CutPseudoPureEndNode.Attributes.Append(coreAttribute);

                    TempCutPropertyNode.AppendChild(CutPseudoPureNode);
                    TempCutPropertyNode.AppendChild(CutPseudoPureEndNode);

                    Crude.AppendChild(TempCutPropertyNode);

                    //start to parse the cut
                    int nCol = 0;
                    // Cut columns start two columns right of the label column. nBlankCol counts
                    // consecutive empty columns, is reset to zero by any filled cell, and ends the
                    // scan after a short run of gaps.
                    for (int nBlankCol = 0, cx = GenInfoCol + 2; cx < 25 && nBlankCol <= 3; cx++, nBlankCol++)
                    {
                        column_name = "";
                        column_content = "";
                        if (xf.GetCellValue(cutRow, cx) != null)
                        {
                            nBlankCol = 0;
                            column_name = xf.GetCellValue(cutRow, cx).ToString().Trim();
                            if (column_name != "")
                            {
                                // The Pn elements under IBP and FBP share the same index n for a
                                // given column, pairing each cut's start and end temperatures.
                                XmlNode CutNode = doc.CreateNode(XmlNodeType.Element, "P" + Convert.ToString(nCol), "");
                                CutNode.InnerText = column_name;
                                CutPseudoPureNode.AppendChild(CutNode);
                            }
                        }
                        if (xf.GetCellValue(cutEndRow, cx) != null)
                        {
                            nBlankCol = 0;
                            column_content = xf.GetCellValue(cutEndRow, cx).ToString().Trim();
                            if (column_content != "")
                            {
                                XmlNode CutNodeEnd = doc.CreateNode(XmlNodeType.Element, "P" + Convert.ToString(nCol), "");
                                CutNodeEnd.InnerText = column_content;
                                CutPseudoPureEndNode.AppendChild(CutNodeEnd);
                            }
                        }
                        if (column_name == "" && column_content == "")
                        {
                            nBlankCol++;

                        }
                        else
                        {
                            //add p1 attribute to the cut elements
                            XmlAttribute cutNameAttribute = doc.CreateAttribute("P" + Convert.ToString(nCol));
                            cutNameAttribute.Value = "Cut" + Convert.ToString(nCol+1);
                            TempCutPropertyNode.Attributes.Append(cutNameAttribute);
                            nCol++;
                        }

                    }
                }

            }
            // Without both cut header rows there is no cut table, which the document needs, so
            // the sheet is not in this layout either.
            if (cutRow == 0 || cutEndRow == 0)
            {
                // Emptying doc here also discards the general, light-end and bulk data already
                // added, so callers see either a complete tree or an empty one.
                doc.RemoveAll();
                return;
            }
            extAssayProc.UpdateParsingProgress(60);

            nBlankRow = 0;

            // Each row below the FBP row is one property: its label is in GenInfoCol, an optional
            // whole-crude value is in GenInfoCol+1, and per-cut values start at GenInfoCol+2.
            for (int r = cutEndRow + 1; r < 200 && nBlankRow <= 3; r++)
            {
                int c = GenInfoCol;

                String column_name = "";
                String column_content = "";
                String unitName = "";
                // propertyName keeps the raw label when there are no brackets, so such rows get an
                // empty Unit.
                String propertyName = column_name;
                String parameterValue = "";
                String parameterUnit = "";

                XmlNode propertyNode = null;

                // A missing label cell counts as a blank row and skips the row entirely, so
                // per-cut values without a label are ignored.
                if (xf.GetCellValue(r, c) != null)
                {
                    column_name = xf.GetCellValue(r, c).ToString().Trim();
                    if (column_name == "")
                    {
                        nBlankRow++;
                        continue;

                    }

                    nBlankRow = 0;
                    column_name = column_name.Replace('°', ' ');

                    propertyName = column_name;
                    int startIndex = column_name.IndexOf('(');
                    int endIndex = column_name.IndexOf(')');
                    int atIndex = column_name.IndexOf('@');
                    // Same label splitting as for the whole crude properties, so both blocks
                    // produce matching element names and ParameterValue strings for the lookup
                    // below.
                    if (startIndex >= 0 && endIndex >= 0)
                    {
                        unitName = column_name.Substring(startIndex + 1, endIndex - startIndex - 1).Trim();
                        propertyName = column_name.Substring(0, startIndex).Trim();
                        if (atIndex >= 0)
                        {
                            propertyName = column_name.Substring(0, atIndex).Trim();
                            for (int i = atIndex + 1; i < startIndex; i++)
                            {
                                if (column_name[i] < '0' || column_name[i] > '9')
                                {
                                    if (column_name[i] != ' ')
                                    {
                                        parameterValue = column_name.Substring(atIndex + 1, i - atIndex - 1).Trim();
                                        parameterUnit = column_name.Substring(i, startIndex - i).Trim();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    propertyName = propertyName.Replace(' ', '_');

                    // A disclaimer label ends the cut table immediately, regardless of the
                    // blank-row count.
                    if (propertyName.ToLowerInvariant().Contains("disclaimer"))
                    {
                        break;

                    }
                    propertyNode = doc.CreateNode(XmlNodeType.Element, propertyName, "");
                    XmlAttribute coreAttribute = doc.CreateAttribute("Unit");
                    coreAttribute.Value = unitName.Replace('°', ' ').Trim();
                    propertyNode.Attributes.Append(coreAttribute);
                    //corrected v 5.2
                    coreAttribute = doc.CreateAttribute("ParameterUnit");
                    coreAttribute.Value = parameterUnit;
                    propertyNode.Attributes.Append(coreAttribute);
                    coreAttribute = doc.CreateAttribute("ParameterValue");
                    coreAttribute.Value = parameterValue;
                    propertyNode.Attributes.Append(coreAttribute);
                    // The property element is attached to the Cut built from the header rows
                    // before its per-cut values are added to it.
                    TempCutPropertyNode.AppendChild(propertyNode);
                }
                else
                {
                    nBlankRow++;
                    continue;
                }

                // A value in the column next to the label is a whole-crude figure for this
                // property and is merged into BulkProperty.
                if (xf.GetCellValue(r, c + 1) != null)
                {

                    nBlankRow = 0;
                    column_content = xf.GetCellValue(r, c + 1).ToString().Trim();

                    XmlNode foundNode = null;

                    if (column_content != "")
                    {
                        // Looks for a BulkProperty element with the same name and ParameterValue,
                        // for example one already read from the Whole Crude Properties block. If
                        // one exists, no second copy is added. When the value is empty, the lookup
                        // is skipped and an element with an empty Value is appended.
                        foreach (XmlNode e in BulkProperty.SelectNodes(propertyName))
                        {
                            if (e != null && e.Attributes["ParameterValue"].Value == parameterValue)
                            {
                                foundNode = e;
                                break;
                            }
                        }
                    }

                    if (foundNode == null)
                    {
                        XmlNode CrudePropertyNode = doc.CreateNode(XmlNodeType.Element, propertyName, "");
                        XmlAttribute coreAttribute = doc.CreateAttribute("Value");
                        coreAttribute.Value = column_content;
                        CrudePropertyNode.Attributes.Append(coreAttribute);
                        coreAttribute = doc.CreateAttribute("Unit");
                        coreAttribute.Value = unitName;
                        CrudePropertyNode.Attributes.Append(coreAttribute);
                        //corrected v 5.2
                        coreAttribute = doc.CreateAttribute("ParameterValue");
                        coreAttribute.Value = parameterValue;
                        CrudePropertyNode.Attributes.Append(coreAttribute);
                        coreAttribute = doc.CreateAttribute("ParameterUnit");
                        coreAttribute.Value = parameterUnit;
                        CrudePropertyNode.Attributes.Append(coreAttribute);
                        BulkProperty.AppendChild(CrudePropertyNode);
                    }
                }

                int nBlankCut = 0;
                int nCol = 0;
                // Scans columns GenInfoCol+2 through 24. nCol advances for every column, including
                // empty ones and "-" cells, so Pn always names the column offset from GenInfoCol+2
                // rather than a count of filled cells.
                for (int cx = GenInfoCol + 2; cx <25 && nBlankCut <= 3; cx++)
                {
                    String cutValue = "";
                    if (xf.GetCellValue(r, cx) != null)
                    {
                        nBlankCut = 0;
                        cutValue = xf.GetCellValue(r, cx).ToString().Trim();
                        if (cutValue != "" && cutValue != "-")
                        {
                            XmlNode CutPropertyNode = doc.CreateNode(XmlNodeType.Element, "P" + Convert.ToString(nCol), "");
                            CutPropertyNode.InnerText = cutValue;
                            propertyNode.AppendChild(CutPropertyNode);
                        }
                    }
                    nCol++;
                }


            }



            // The cut table ends at a disclaimer row, after four blank rows, or at row 199,
            // whichever comes first.
            extAssayProc.UpdateParsingProgress(80);
            extAssayProc.LogFile.AddLine("converted cut properties info...");

            //parse the distillation weight / volume
            // need to set active sheet manully to the second one
            xf.ActiveSheet = 2;

            // bptCol holds the column of the boiling-point data, and distRow is the
            // header row below which curve points start.
            int distRow = 0; //row with Wgt/Weight Fraction boiling point titile
            int bptCol = 0; //colume of the boiling point data
            int distaCol = 0; //colume for the distillations weight fraction 
            int distaVCol = 0; //colume for the distillation (volume)
            XmlNode distillationInput = Crude.SelectSingleNode("DistillationInput");

            // Searches only columns 1 to 4 of rows 1 to 99. The loop stops early only when the
            // boiling-point, Wgt and Vol columns have all been found, so a sheet with only one
            // curve is scanned to row 99.
            for (int r = 1; r < 100 && (distRow <= 0 || bptCol <= 0 || distaCol <= 0 || distaVCol <= 0); r++)
            {
                for (int c = 1; c < 5 && (distRow <= 0 || bptCol <= 0 || distaCol <= 0 || distaVCol <= 0); c++)
                {
                    String cellText;
                    if (xf.GetCellValue(r, c) != null)
                    {
                        cellText = xf.GetCellValue(r, c).ToString();
                        if (cellText.Contains("Boiling Point"))
                        {
                            distRow = r;
                            bptCol = c;
                        }
                        if (cellText.Contains("Wgt"))
                        {
                            distaCol = c;
                        }

                        if (cellText.Contains("Vol"))
                        {
                            distaVCol = c;
                        }

                    }
                }
            }
            // Without a boiling-point header, neither curve is written and DistillationInput stays
            // empty, but the document is still kept.
            if (distRow > 0 && bptCol > 0)
            {
                if (distaCol > 0)
                {
                    // The mass curve is a Cut whose fixed attributes declare weight-percent yields
                    // against boiling points in C by TBP.
                    XmlNode DistPropertyNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
                    XmlAttribute cutAttribute = doc.CreateAttribute("Name");
                    cutAttribute.Value = "Whole Distillation (Mass)";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("CompBasis");
                    cutAttribute.Value = "wt %";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("Unit");
                    cutAttribute.Value = "%";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("IBP");
                    cutAttribute.Value = "IBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("FBP");
                    cutAttribute.Value = "FBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("TempUnit");
                    cutAttribute.Value = "C";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("Method");
                    cutAttribute.Value = "TBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);

                    distillationInput.AppendChild(DistPropertyNode);

                    nBlankRow = 0;
                    // Each row below the header with both a boiling point and a weight value
                    // becomes one DistPoint. Four consecutive incomplete rows, or row 249, end the
                    // curve.
                    for (int r = distRow + 1; r < 250 && nBlankRow <= 3; r++)
                    {
                        String boilingPoint;
                        String yieldValue;
                        if (xf.GetCellValue(r, bptCol) != null && xf.GetCellValue(r, distaCol) != null)
                        {
                            boilingPoint = xf.GetCellValue(r, bptCol).ToString();
                            yieldValue = xf.GetCellValue(r, distaCol).ToString();

                            XmlNode CutNode = doc.CreateNode(XmlNodeType.Element, "DistPoint", "");
                            XmlAttribute coreAttribute = doc.CreateAttribute("Value");
                            coreAttribute.Value = boilingPoint;
                            CutNode.Attributes.Append(coreAttribute);
                            coreAttribute = doc.CreateAttribute("Yield");
                            coreAttribute.Value = yieldValue;
                            CutNode.Attributes.Append(coreAttribute);
                            DistPropertyNode.AppendChild(CutNode);
                            nBlankRow = 0;

                        }
                        else
                        {
                            nBlankRow++;
                        }

                    }
                }

                if (distaVCol > 0)
                {
                    // The volume curve mirrors the mass curve, differing only in its name, its
                    // basis and the column it reads yields from.
                    XmlNode DistPropertyNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
                    XmlAttribute cutAttribute = doc.CreateAttribute("Name");
                    cutAttribute.Value = "Whole Distillation (Volume)";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("CompBasis");
                    cutAttribute.Value = "vol %";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("Unit");
                    cutAttribute.Value = "%";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("IBP");
                    cutAttribute.Value = "IBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("FBP");
                    cutAttribute.Value = "FBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("TempUnit");
                    cutAttribute.Value = "C";
                    DistPropertyNode.Attributes.Append(cutAttribute);
                    cutAttribute = doc.CreateAttribute("Method");
                    cutAttribute.Value = "TBP";
                    DistPropertyNode.Attributes.Append(cutAttribute);

                    distillationInput.AppendChild(DistPropertyNode);

                    nBlankRow = 0;
                    for (int r = distRow + 1; r < 250 && nBlankRow <= 3; r++)
                    {
                        String boilingPoint;
                        String yieldValue;
                        if (xf.GetCellValue(r, bptCol) != null && xf.GetCellValue(r, distaVCol) != null)
                        {
                            boilingPoint = xf.GetCellValue(r, bptCol).ToString();
                            yieldValue = xf.GetCellValue(r, distaVCol).ToString();

                            XmlNode CutNode = doc.CreateNode(XmlNodeType.Element, "DistPoint", "");
                            XmlAttribute coreAttribute = doc.CreateAttribute("Value");
                            coreAttribute.Value = boilingPoint;
                            CutNode.Attributes.Append(coreAttribute);
                            coreAttribute = doc.CreateAttribute("Yield");
                            coreAttribute.Value = yieldValue;
                            CutNode.Attributes.Append(coreAttribute);
                            DistPropertyNode.AppendChild(CutNode);
                            nBlankRow = 0;

                        }
                        else
                        {
                            nBlankRow++;
                        }
                    }
                }
            }
            extAssayProc.UpdateParsingProgress(100);
            extAssayProc.LogFile.AddLine("converted distillation info...");


            XmlDeclaration xmldecl;
            // Inserted before root so the declaration becomes the first node in the document. It
            // is added only on the successful path, since both early returns clear doc.
            xmldecl = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");
            doc.InsertBefore(xmldecl, root);

        }

        /// <summary>
        /// Derives a traded name from the crude name. For example, "alpha blend (12) B" loses the
        /// trailing B, then the brackets, then the digits, leaving "alpha blend  ". The double
        /// space is collapsed, the result is trimmed, and title case gives "Alpha Blend".
        /// </summary>
        string getTradedName(string TradedName)
        {
            //delete A or B in the end if it is
            if (TradedName != "" && (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1))
            {
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }
            //remove the braceket as standard PD practice
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "");
            //delete the digits
            if (!TradedName.Contains("B1NC41") )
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

            TradedName = TradedName.Replace("from", "");

            // A single pass collapses each pair of spaces left by the removals. Runs of three or
            // more spaces can still leave doubles inside the name.
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();
            // A fixed en-US culture keeps the casing independent of the machine's regional
            // settings.
            TradedName = new CultureInfo("en-US", false).TextInfo.ToTitleCase(TradedName);
            return TradedName;
        }

    }
}
