/*
 * Converts a crude-assay worksheet, read with FlexCel from the workbook's first sheet, into a
 * Crudes/Crude XML tree inside the caller's XmlDocument. ProcessFile finds the layout by scanning
 * for a bordered corner cell and for label text such as "Density", "Ethane", "Crude",
 * "DISTILLATION" and "PROPERTIES ". If a required anchor is missing it empties the document and
 * returns; otherwise it fills general info, light ends, bulk properties, distillation points and
 * cut properties, in that order, through the helper methods. The helpers share the open workbook,
 * the document, the Crude element in ParentNode and the row and column bounds held in fields, so
 * CutPropTitleRow must be found before they run, and most row scans stop just above it. Cut
 * properties go into one Cut element under Crude, with one child per property and P0, P1, ...
 * grandchildren per cut, which the cut helpers reach through ParentNode.SelectSingleNode("Cut").
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Windows;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Parse state lives in fields rather than parameters; ProcessFile resets LastCol,
    /// CutPropTitleRow and numDistNodes at its start before any helper reads them.
    /// </summary>
    public class TotalLoadAndParse
    {
        // variables
        XlsFile xls;
        /// <summary>
        /// Receives the progress percentages and log lines written during ProcessFile and
        /// WriteCutPropData.
        /// </summary>
        ExternalAssayProcessor extAssayProc;
        XmlDocument doc;
        /// <summary>
        /// The single Crude element created from the template in ProcessFile; every section the
        /// helpers write is appended under it.
        /// </summary>
        XmlNode ParentNode;
        /// <summary>
        /// Row of the "PROPERTIES " header. Most row loops use it as an exclusive upper bound, and
        /// zero after the label scan makes ProcessFile abort.
        /// </summary>
        int CutPropTitleRow = 0;
        /// <summary>
        /// Counts distillation Cut elements so that RecordDistillData can name them Dist1, Dist2
        /// and so on.
        /// </summary>
        int numDistNodes = 0;
        /// <summary>
        /// LeftCol and StartAllRow mark the first bordered cell found by ProcessFile; the label
        /// scan and the cut-column search start from them.
        /// </summary>
        private int LeftCol = 1;
        /// <summary>
        /// Rightmost column scanned, 26 by default. CheckForDistillData can lower it to the second
        /// distillation header containing "vol", and WriteCutPropData and GetandPutCutPropData then
        /// read no further right.
        /// </summary>
        int LastCol = 26;
        private int StartAllRow = 1;
        /// <summary>
        /// Current-culture number format, used to swap a comma in a condition or octane text for
        /// the local decimal separator before the text is stored.
        /// </summary>
        NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
        public TotalLoadAndParse(ExternalAssayProcessor xAP)
        {
            extAssayProc = xAP;
        }
        /// <summary>
        /// Replaces the content of XMLdoc with the parsed assay. When a required label is not
        /// found, the document is left empty through RemoveAll and no exception is raised.
        /// </summary>
        public void ProcessFile(string ifName, ref XmlDocument XMLdoc)
        {
            xls = null;
            
            // Try to open workbook sheet for modification
            try
            {
                // The first open attempt; a COMException here falls through to the retry loop
                // below.
                xls = new XlsFile(ifName);
                xls.ActiveSheet = 1;
            }
            catch (COMException)
            {
                // Retries the open after Thread.Yield. ExCounter counts failed retries, so the
                // fourth failed retry reports the message and rethrows, giving five attempts in
                // all with no other delay between them.
                int ExCounter = 0;
                bool excepLoop = true;
                while (excepLoop == true)
                {
                    System.Threading.Thread.Yield();
                    try
                    {
                        // Cleared before each attempt so that a successful open ends the loop,
                        // while the catch sets it again.
                        excepLoop = false;
                        xls = new XlsFile(ifName);
                        xls.ActiveSheet = 1;
                    }
                    catch (COMException Ex)
                    {
                        excepLoop = true;
                        ExCounter++;
                        if (ExCounter > 3)
                        {
                            BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(Ex.Message);
                            // The new exception carries only the message text, not the original
                            // exception or its stack.
                            throw new COMException(Ex.Message);
                        }
                    }
                }
            }

            XmlNode crude, Element;
            XmlNodeList crudelist;
            XmlAttribute attr;
            // intialize XML 
            doc = XMLdoc;
            // The template declares Name, TradedName, Country and AssayDate as empty attributes,
            // so the indexers used later, such as Attributes["Name"], find an attribute to set
            // instead of returning null.
            doc.LoadXml("<Crudes><Crude AssayDate=\"\" Country=\"\" Name=\"\" TradedName=\"\"><InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo></Crude></Crudes>");
            XmlElement rootElement = doc.DocumentElement;
            crudelist = rootElement.SelectNodes("Crude");
            // crude and ParentNode refer to the same Crude element; both names are used below.
            ParentNode = crudelist[0];
            crude = crudelist[0];

            //Save rows of interest in Export Data
            int TopDensityRow = 0, TopDensityCol = 0;
            int TopethaneRow = 0, TopethaneCol = 0;

            int crudenameRow = 0, crudenameCol = 0;
            int distillRow = 0, distillCol = 0;

            //Find layout of template
            int wtData = 0, volData = 0, lastInfoLabelCol = 0;

            // Reset here because CheckForDistillData and the cut-property code change these fields
            // during a run.
            LastCol = 26;
            CutPropTitleRow = 0;
            numDistNodes = 0;

            bool found = false;
           
            int InputBoxIndex;
            TFlxFormat curFormat = null;
            // Looks at rows 1 to 99 and columns 1 to 25 for the first cell with both top and left
            // borders, or a left border with neither bottom nor right. Rows are checked top to
            // bottom and each row left to right, so the first match in that order sets LeftCol and
            // StartAllRow. If nothing matches, both keep their earlier values.
            for(int rowCheck  = 1;rowCheck < 100 && !found; rowCheck++)
            {
                for (int colCheck = 1; colCheck < 26 && !found; colCheck++)
                {
                    InputBoxIndex = xls.GetCellFormat(rowCheck, colCheck);
                    curFormat = xls.GetFormat(InputBoxIndex);
                    if ((curFormat.Borders.Top.Style != 0 && curFormat.Borders.Left.Style != 0) ||
                        (curFormat.Borders.Left.Style != 0 && curFormat.Borders.Bottom.Style == 0 && curFormat.Borders.Right.Style == 0))
                    {
                        LeftCol = colCheck;
                        StartAllRow = rowCheck;
                        found = true;
                    }
                }
            }

            // Forumula to Read in the textbox of bulk and cut properties
            for (int rows = StartAllRow; rows < 100; rows++)
            {
                // Label matching uses case-sensitive Contains, so a cell such as "Crude Oil" also
                // counts as the "Crude" label. When a label appears more than once, each later
                // match overwrites the stored row and column.
                for (int cols = LeftCol; cols < LastCol + 1; cols++)
                {
                    String value = "";
                    if (xls.GetCellValue(rows, cols) != null)
                    {
                        value = xls.GetCellValue(rows, cols).ToString();
                        if (value.Contains("Density"))
                        {
                            // have to find density before ethane
                            TopDensityRow = rows;
                            TopDensityCol = cols;
                        }
                        if (value.Contains("Ethane"))
                        {
                            TopethaneRow = rows;
                            TopethaneCol = cols;
                        }
                        if (value.Contains("Crude"))
                        {
                            crudenameRow = rows;
                            crudenameCol = cols;
                        }
                        if (value.Contains("DISTILLATION"))
                        {
                            // distillCol holds the column of the DISTILLATION
                            // header. distillRow holds its row. Later loops use distillCol as a
                            // column bound.
                            distillCol = cols;
                            distillRow = rows;
                        }
                        if (value.Contains("PROPERTIES "))
                        {
                            CutPropTitleRow = rows;
                        }
                        // Remembers the column of the last "Country" or "Assay" label; the
                        // crude-name fallback below uses it as the column where the info block
                        // starts.
                        if (value.Contains("Country") || value.Contains("Assay"))
                        {
                            lastInfoLabelCol = cols;
                        }              
                    }
                }
                // Stops after the row that holds the "PROPERTIES " header, so cells in the
                // cut-property table below cannot replace the anchors; each anchor is the last
                // matching cell in row order up to that row.
                if (CutPropTitleRow != 0) break;
            }

            if (crudenameCol == 0)
            {
                // Used when no cell contains "Crude". Rows from StartAllRow through distillRow are
                // searched between four columns right of the density label and the distillation
                // column. The break leaves only the inner loop, so the last row holding any value
                // sets Name, and crudenameRow becomes the row below it.
                for (int rows = StartAllRow; rows < distillRow+1; rows++)
                {
                    for (int cols = TopDensityCol + 4; cols < distillCol; cols++)
                    {
                        String crudetitle = "";
                        if (xls.GetCellValue(rows, cols) != null)
                        {
                            crudetitle = xls.GetCellValue(rows, cols).ToString();
                            crudetitle = crudetitle.Trim();
                            crudenameRow = rows + 1;
                            crude.Attributes["Name"].Value = crudetitle;
                            break;
                        }
                    }
                }
                crudenameCol = lastInfoLabelCol;
            }

            int TopMercaptanRow = 0, TopMercaptanCol = 0, TopC1MercaptanCol = 0, TopC1MercaptanRow = 0;

            //search for input Mass flows, volume flows
            for (int cols = TopethaneCol + 1; cols < distillCol; cols++)
            {
                // Columns are scanned one at a time, top to bottom, between the ethane label
                // column and the distillation column, from the crude-name row to just above the
                // properties header. A later column whose header matches replaces wtData or
                // volData.
                for (int rows = crudenameRow; rows < CutPropTitleRow; rows++)
                {
                    String value = "";
                    if (xls.GetCellValue(rows, cols) != null)
                    {
                        value = xls.GetCellValue(rows, cols).ToString();

                        if (value.Contains("wt") || value.Contains("Wt") || value.Contains("WT") ||
                            value.Contains("pds") || value.Contains("Pds") || value.Contains("PDS") && rows < TopethaneRow)
                        {
                            wtData = cols;
                        }
                        if (value.Contains("vol") || value.Contains("Vol") || value.Contains("VOL") && rows < TopethaneRow)
                        {
                            volData = cols;
                        }
                        // The mercaptan block must lie below the ethane row. Once it is found, the
                        // first "ppm" cell at or below it, in this column-major order, becomes the
                        // mercaptan value column, and the first later cell containing "C" below
                        // the header row marks the C1 label.
                        if (value.Contains("Mercaptan") && rows > TopethaneRow)
                        {
                            TopMercaptanRow = rows;
                        }
                        if (TopMercaptanRow != 0 && TopMercaptanCol == 0 && rows >= TopMercaptanRow && value.Contains("ppm"))
                        {
                            TopMercaptanCol = cols;
                        }
                        if (TopC1MercaptanCol == 0 && TopC1MercaptanRow == 0 && TopMercaptanRow != 0 && rows > TopMercaptanRow && value.Contains("C"))
                        {
                            TopC1MercaptanCol = cols;
                            TopC1MercaptanRow = rows;
                        }
                    }
                }
            }       
            extAssayProc.UpdateParsingProgress(5);
            // Every anchor except the wt, vol and mercaptan columns is required; missing any of
            // them leaves an empty document instead of a partial tree.
            if (TopDensityRow == 0 || TopDensityCol == 0 || TopethaneRow == 0 || TopethaneCol == 0 || crudenameRow == 0
                || crudenameCol == 0 || distillCol == 0 || CutPropTitleRow == 0)
            {
                doc.RemoveAll();
                return;
            }

            //Record crude Name, AssayDate, etc.
            bool donedate = false, doneName = false, donecountry = false;
            // Any non-empty cell in the info block counts as a label, and every non-empty cell to
            // its right, up to the distillation column, becomes a value for it. Scanning ends once
            // name, country and date have all been set. A value cell is also visited as a label
            // when the outer loop reaches its column.
            for (int labelCol = crudenameCol; labelCol < distillCol && (!donedate || !doneName || !donecountry); labelCol++)
            {
                for (int infoRow = crudenameRow; infoRow < TopethaneRow - 2 && (!donedate || !doneName || !donecountry); infoRow++)
                {
                    if (xls.GetCellValue(infoRow, labelCol) != null && xls.GetCellValue(infoRow, labelCol).ToString() != "")
                    {
                        for (int valueCol = labelCol + 1; valueCol < distillCol; valueCol++)
                        {
                            if (xls.GetCellValue(infoRow, valueCol) != null && xls.GetCellValue(infoRow, valueCol).ToString() != "")
                            {
                                String propVal = "";
                                String val = "";
                                propVal = xls.GetCellValue(infoRow, labelCol).ToString().Trim();
                                // Spaces become underscores because the label is used as an XML
                                // attribute name in the last branch, and such names cannot contain
                                // spaces.
                                propVal = propVal.Replace(" ", "_");
                                val = xls.GetCellValue(infoRow, valueCol).ToString().Trim();

                                if (propVal == "Crude")
                                {
                                    XmlAttributeCollection attrlist = ParentNode.Attributes;
                                    attrlist["Name"].Value = val;
                                    // TradedName is derived from the same cell text through
                                    // getTradedName.
                                    attrlist["TradedName"].Value = getTradedName(val);
                                    doneName = true;
                                }
                                else if (propVal == "Country")
                                {
                                    ParentNode.Attributes["Country"].Value = val;
                                    donecountry = true;
                                }
                                else if (propVal == "Assay" || propVal.Contains("Assay")&&propVal.Contains("Date"))
                                {
                                    int index = -1;
                                    // The ref overload returns the cell's format index, and
                                    // FormatValue applies that format, so a date stored as a
                                    // serial number is written as the text the sheet displays.
                                    val = TFlxNumberFormat.FormatValue(xls.GetCellValue(infoRow, valueCol,ref index), xls.GetFormat(index).Format, xls);
                                    ParentNode.Attributes["AssayDate"].Value = val;
                                    donedate = true;
                                }
                                else
                                {
                                    XmlAttributeCollection attrlist = ParentNode.Attributes;
                                    attr = doc.CreateAttribute(propVal);
                                    attr.Value = val;
                                    // Labels that are not recognized become extra attributes
                                    // placed before the first existing one, so they come ahead of
                                    // the template attributes.
                                    ParentNode.Attributes.InsertBefore(attr, attrlist[0]);
                                }
                            }
                        }
                    }
                }
            }

            extAssayProc.UpdateParsingProgress(15);
            extAssayProc.LogFile.AddLine("converted general info...");

            // The weight and volume passes each add their own BulkLightEndInfo element, and only
            // when CheckForBulkData finds at least one visible label and value pair in that
            // column.
            if (CheckForBulkData(TopethaneRow, TopethaneCol, wtData))
            {
                RecordBulkData(TopethaneRow, TopethaneCol, TypeIndex.Weight, wtData);
            }

            extAssayProc.UpdateParsingProgress(20);

            if (CheckForBulkData(TopethaneRow, TopethaneCol, volData))
            {
                RecordBulkData(TopethaneRow, TopethaneCol, TypeIndex.Volume, volData);
            }

            extAssayProc.UpdateParsingProgress(25);
            extAssayProc.LogFile.AddLine("converted light ends info...");

            //read in bulk properties
            int PropValCol = 0;
            // The value column for bulk properties is the first non-empty cell to the right of the
            // density label on the same row, before the ethane column; it stays 0 when none is
            // found.
            for (int valueCol = TopDensityCol + 1; valueCol < TopethaneCol;valueCol ++)
            {
                if (xls.GetCellValue(TopDensityRow, valueCol) != null && xls.GetCellValue(TopDensityRow, valueCol).ToString() != "")
                {
                    PropValCol = valueCol;
                    break;
                }
            }
            Element = doc.CreateNode("element", "BulkProperty", "");
            ParentNode.AppendChild(Element);
            WriteBulkPropNodes(TopDensityRow, TopDensityCol, PropValCol, Element);
            // Mercaptan values are appended to the same BulkProperty element, with the C1 label
            // cell as the label and the "ppm" column as the values.
            if (TopMercaptanRow != 0)
            {
                WriteBulkPropNodes(TopC1MercaptanRow, TopC1MercaptanCol, TopMercaptanCol, Element);
            }

            extAssayProc.UpdateParsingProgress(35);
            extAssayProc.LogFile.AddLine("converted bulk property info...");

            // Check for Distillation
            int[] arrDataIndex = new int[11];

            if (distillCol > 0)
            {
                arrDataIndex = CheckForDistillData(distillRow, distillCol);
            }
            //index0 = Dist data?, index1 = target row, index2 = wt yield col, index3 = wt yield calc col, index4 = vol yield col,index5 = vol yield calc col, 
            //index6 = temperature col, index7 = calc temperature col, index8 = startrow, index9 = start col, index10 = top row
            if (arrDataIndex[0] == 1)
            {
                // A column index of -1 means CheckForDistillData found no matching header with
                // data in the start row. Each basis found gets its own Cut element under
                // DistillationInput.
                if (arrDataIndex[2] != -1)
                {
                    RecordDistillData(arrDataIndex, TypeIndex.Weight);
                }
                if (arrDataIndex[4] != -1)
                {
                    RecordDistillData(arrDataIndex, TypeIndex.Volume);
                }
            }

            extAssayProc.UpdateParsingProgress(50);
            extAssayProc.LogFile.AddLine("converted distillation info...");

            // WriteCutPropData also drives the progress bar from 60 up to 100.
            WriteCutPropData(CutPropTitleRow);
            extAssayProc.LogFile.AddLine("converted cut property info...");
            // Inserted before the root element, so the declaration becomes the first node of the
            // document.
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");

            doc.InsertBefore(xmldecl, rootElement);
        }

        //translates crude name into traded name
        string getTradedName(string TradedName)
        {
            // gets rid of 'A' or 'B' at the end of the crude name for TradedName
            if (TradedName.LastIndexOf("A") == (TradedName.Length -1) || TradedName.LastIndexOf("B") == (TradedName.Length - 1))
            {
                // The check compares the last index of the letter with the final position, so only
                // an uppercase A or B in the final character is dropped.
                TradedName = TradedName.Substring(0, (TradedName.Length- 1));
            }
            // Example: "Brent 2B" drops the B, then the digit, and the trailing space is trimmed,
            // leaving "Brent". Parentheses are removed as characters, so their contents remain.
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "");
            // cases where numbers shouldn't be removed
            if (!TradedName.Contains("B1NC41"))
            {
                // Every digit anywhere in the name is removed unless the name contains the token
                // checked above.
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
            // Case-sensitive, and removed wherever it occurs, including inside a longer word.
            TradedName = TradedName.Replace("from", ""); // some traded names contain 'from'
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();
            // ToTitleCase capitalizes lowercase words but leaves words already entirely in
            // uppercase as they are.
            TradedName = new CultureInfo("en-US", false).TextInfo.ToTitleCase(TradedName);
            return TradedName;
        }
        // Writs properties to nodes
        public void WriteBulkPropNodes(int PropStartRow, int PropCol, int ValCol, XmlNode BulkPropNode)
        {
            // Reads one bulk property per row, from PropStartRow down to just above the properties
            // header. The label is in PropCol, the value in ValCol and, when the columns are more
            // than one apart, a condition such as "40 °C" in the cell right of the label. A row is
            // written only when its value cell is non-empty and FixVal keeps the value.
            for (int propRow = PropStartRow; propRow < CutPropTitleRow; propRow++)
            {
                String PropTitle = "", val = "", proptemp = "", paramValue="";

                if (xls.GetCellValue(propRow, ValCol) != null && xls.GetCellValue(propRow, ValCol).ToString() != "")
                {
                    if (xls.GetCellValue(propRow, PropCol) != null)
                    {
                        PropTitle = xls.GetCellValue(propRow, PropCol).ToString();
                    }
                    val = xls.GetCellValue(propRow, ValCol).ToString();
                    string title = "", proptempunit = "", unit = "";
                    // The label is split at its first comma: the part before it is the title and
                    // the rest is the unit. Example: "Sulphur, wt %" gives title "Sulphur" and
                    // unit " wt %", which the later steps turn into "wt %".
                    int i = PropTitle.IndexOf(",");
                    
                    if (i > 0)
                    {                       
                        title = PropTitle.Substring(0, i).Trim();
                        unit = PropTitle.Substring((i + 1), PropTitle.Length-i-1);
                    }
                    else
                    {
                        title = PropTitle;
                    }
                    object proptempo = null;
                    // A condition cell exists only when there is at least one column between label
                    // and value.
                    if ((ValCol - PropCol) > 1)
                    {
                         proptempo = xls.GetCellValue(propRow, PropCol+1);
                    }
                    if ((proptempo) != null && (proptempo).ToString() != "")
                    {
                        proptemp = (proptempo).ToString();
                        i = proptemp.IndexOf("°");

                        // Example: "50 °C" gives parameter value "50" and parameter unit "C",
                        // since only the single character after the degree sign is kept. A degree
                        // sign in the first position is ignored.
                        if (i > 0)
                        {                           
                            paramValue = proptemp.Substring(0, i).Trim();
                            proptempunit = proptemp.Substring((i + 1), 1);                          
                        }

                        if (paramValue.Contains(","))
                        {
                            paramValue = paramValue.Replace(",", nfi.NumberDecimalSeparator);
                        }
                        // A condition with an empty title is taken to be a viscosity in cSt.
                        if (title == "")
                        {
                            title = "Viscosity";
                            unit = "cSt";
                        }
                    }

                    // FixUnit runs first so a condition written in the unit text is pulled out;
                    // FixPropTitle may then override unit and condition from the title text
                    // itself.
                    FixUnit(ref unit, ref paramValue, ref proptempunit, ref val);
                    FixPropTitle(ref title, ref paramValue, ref proptempunit, ref unit, ref val);

                    if (FixVal(ref val))
                    {
                        // The element name is the cleaned title, so two rows that clean to the
                        // same title become two sibling elements with that name.
                        XmlNode BulkPropValNode = doc.CreateNode("element", title, "");
                        XmlAttribute childAttr = doc.CreateAttribute("ParameterUnit");
                        childAttr.Value = proptempunit;
                        BulkPropValNode.Attributes.Append(childAttr);
                        childAttr = doc.CreateAttribute("ParameterValue");
                        childAttr.Value = paramValue;
                        BulkPropValNode.Attributes.Append(childAttr);
                        childAttr = doc.CreateAttribute("Unit");
                        childAttr.Value = unit;
                        BulkPropValNode.Attributes.Append(childAttr);
                        childAttr = doc.CreateAttribute("Value");
                        childAttr.Value = val;
                        BulkPropValNode.Attributes.Append(childAttr);
                        BulkPropNode.AppendChild(BulkPropValNode);
                    }
                }
            }
        }
        /// <summary>
        /// Normalizes a bulk property label by ref. The rules run in order and a later match
        /// overwrites the unit set by an earlier one. The title ends up containing only ASCII
        /// letters and digits, so WriteBulkPropNodes can use it as an element name.
        /// </summary>
        public void FixPropTitle(ref string PropTitle, ref string proptemp, ref string proptempunit, ref string unit, ref string val)
        {
            int i;
            if (PropTitle.Contains("BTU"))
            {
                i = PropTitle.IndexOf("BTU");
                unit = PropTitle.Substring(i, PropTitle.Length - i);
                PropTitle = PropTitle.Substring(0, i).Trim();
            }
            if (val.Contains("/") && (PropTitle.Contains("Pour")))
            {
                val = val.Replace("+", "");
                i = val.IndexOf("/");
                Double firstPour = Convert.ToDouble(val.Substring(0, i));
                Double secondPour = Convert.ToDouble(val.Substring((i + 1), (val.Length - i - 1)));
                if (firstPour >= secondPour)
                {
                    val = Convert.ToString(firstPour);
                }
                else if (secondPour > firstPour)
                {
                    val = Convert.ToString(secondPour);
                }
            }
            // Moves any words before "Mercury" to the end of the title and takes a parenthesized
            // unit from the title when no unit was given. Example: "Total Mercury (ppb)" gives
            // unit "ppb" and, after the spaces are removed below, the title "MercuryTotal".
            if (PropTitle.Contains("Mercury"))
            {
                if (unit == "" && PropTitle.Contains("("))
                {
                    i = PropTitle.IndexOf("(");
                    unit = PropTitle.Substring((i + 1), (PropTitle.Length - i - 1));
                    PropTitle = PropTitle.Substring(0, i);
                }
                i = PropTitle.IndexOf("Mercury");
                String prefix = PropTitle.Substring(0, i);
                PropTitle = PropTitle.Substring(i, (PropTitle.Length - prefix.Length));
                PropTitle = PropTitle + prefix;

                unit = unit.Replace("(", "");
                unit = unit.Replace(")", "");
            }
            // Example: "Density at 15 °C" gives condition "15", condition unit "C" and title
            // "Density"; the density rule further down then turns it into "StdLiquidDensity".
            if (PropTitle.Contains(" at "))
            {
                i = PropTitle.IndexOf(" at ");
                int degreeIndex = PropTitle.IndexOf("°");
                proptemp = PropTitle.Substring(i + 4, degreeIndex - i - 4).Trim();
                proptempunit = PropTitle.Substring((degreeIndex + 1), (PropTitle.Length - degreeIndex - 1));
                PropTitle = PropTitle.Substring(0, i).Trim();
            }
            if (PropTitle.Contains(" cst"))
            {
                unit = "cSt";
                PropTitle = "Viscosity";
            }
            if (PropTitle.Contains("Bbl/mt"))
            {
                unit = PropTitle;
                PropTitle = "SpecificVolume";
            }
            if (PropTitle.Contains("%vol") || PropTitle.Contains("% vol"))
            {
                i = PropTitle.IndexOf("%");
                PropTitle = PropTitle.Substring(0, i).Trim();
                unit = "vol %";
            }
            if (PropTitle.Contains("vol %") || PropTitle.Contains("vol%"))
            {
                i = PropTitle.IndexOf("vol");
                PropTitle = PropTitle.Substring(0, i).Trim();
                unit = "vol %";
            }
            if (PropTitle.Contains("%wt") || PropTitle.Contains("% wt"))
            {
                i = PropTitle.IndexOf("%");
                PropTitle = PropTitle.Substring(0, i).Trim();
                unit = "wt %";
            }
            if (PropTitle.Contains("wt %") || PropTitle.Contains("wt%"))
            {
                i = PropTitle.IndexOf("wt");
                PropTitle = PropTitle.Substring(0, i).Trim();
                unit = "wt %";
            }
            // A trailing degree unit moves into the unit. Example: "Pour Point °C" gives unit "C"
            // and title "Pour Point". Titles containing "API" are left alone because there the
            // degree sign is part of the name.
            if (PropTitle.Contains("°") && !PropTitle.Contains(" at ") && !PropTitle.Contains("API"))
            {
                i = PropTitle.IndexOf("°");
                unit = PropTitle.Substring((i + 1), PropTitle.Length - i - 1).Trim();
                PropTitle = PropTitle.Substring(0, i).Trim();
            }
            if (PropTitle.Contains("mg"))
            {
                i = PropTitle.IndexOf("mg");
                unit = PropTitle.Substring(i, PropTitle.Length - i).Trim();
                PropTitle = PropTitle.Substring(0, i);
            }
            if (PropTitle.Contains("µ"))
            {
                i = PropTitle.IndexOf("µ");
                unit = PropTitle.Substring(i, PropTitle.Length - i).Trim();
                PropTitle = PropTitle.Substring(0, i);
            }
            // Such values are relabelled "wt %" and divided by 1e9. Example: "5" becomes "5E-09".
            // The value is scaled only when FixVal keeps it.
            if (unit.Contains("mg/t") || unit.Contains("µg/kg"))
            {
                unit = "wt %";
                if (FixVal(ref val))
                {
                    Double number = Convert.ToDouble(val);
                    number = number / 1000000000;
                    val = Convert.ToString(number);
                }
            }

            // Spaces and degree signs are removed from every field, so the spaced forms "wt %" and
            // "vol %" are restored just below.
            PropTitle = PropTitle.Replace(" ", "");
            PropTitle = PropTitle.Replace("°", "");
            unit = unit.Replace("°", "");
            proptempunit = proptempunit.Replace(" ", "");
            proptemp = proptemp.Replace(" ", "");
            unit = unit.Replace(" ", "");

            if (PropTitle == "SmokePoint")
            {
                unit = "mm";
            }
            if (unit == "wt%")
            {
                unit = "wt %";
            }
            if (unit == "vol%")
            {
                unit = "vol %";
            }
            // Any title containing "Den" becomes a density; it counts as standard density only
            // when the condition is exactly "15".
            if (PropTitle.Contains("Den"))
            {
                if (proptemp == "15")
                {
                    PropTitle = "StdLiquidDensity";
                }
                else
                {
                    PropTitle = "LiquidDensity";
                }
            }
            // Keeps only ASCII letters and digits, so symbols such as "%", "/" or "(" cannot reach
            // the element name.
            PropTitle = Regex.Replace(PropTitle, "[^a-zA-Z0-9]", "");

            // two-character titles starting with 'C' are mercaptans
            if (PropTitle.Length == 2 && PropTitle.IndexOf("C") == 0)
            {
                // Example: a cleaned title "C1" becomes "C1_Mercaptans". The underscore survives
                // because the regex has already run.
                PropTitle = PropTitle + "_Mercaptans";
                unit = "ppm";
                // default unit
            }

        }
        // fixes less than, greater than; -,+
        public bool FixVal(ref string val)
        {
            // Normalizes a value by ref and reports whether it should be stored. A value after "<"
            // is lowered by 1% and one after ">" raised by 1%; for example "<0.5" becomes 0.495
            // and ">10" becomes 10.1. Any text before the sign is dropped, and the number is
            // parsed and printed with the current culture.
            val = val.Replace("*", "");
            if (val.Contains("<"))
            {
                int i = val.IndexOf("<");
                val = val.Substring(i + 1, val.Length - i - 1);
                Double number = Convert.ToDouble(val);
                number = number - number / 100;
                val = number.ToString();
            }
            if (val.Contains(">"))
            {
                int i = val.IndexOf(">");
                val = val.Substring(i + 1, val.Length - i - 1);
                Double number = Convert.ToDouble(val);
                number = number + number / 100;
                val = number.ToString();
            }
            val = val.Replace("+", "");
            // These markers mean no usable value, so callers skip the entry. The ref value has
            // already been edited by the time false is returned.
            if (val == "" || val == "trace" || val == "ND" || val == "nil" || val == "Nil" || val == "-")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Normalizes the unit text taken from after the comma in a bulk label. Example: " cSt at
        /// 50 °C" gives condition "50", condition unit "C" and unit "cSt". Without a degree sign,
        /// only the part before " at " is kept.
        /// </summary>
        public void FixUnit(ref string unit, ref string proptemp, ref string proptempunit, ref string val)
        {
            if (unit.Contains(" at ") && unit.Contains("°"))
            {
                int i = unit.IndexOf(" at ");
                int degreeIndex = unit.IndexOf("°");
                proptemp = unit.Substring(i + 4, degreeIndex - i - 4).Trim();
                proptempunit = unit.Substring(degreeIndex + 1, (unit.Length - degreeIndex - 1));
                unit = unit.Substring(0, i);
            }
            if (unit.Contains(" at ") && (!unit.Contains("°")))
            {
                int i = unit.IndexOf(" at ");
                unit = unit.Substring(0, i);
            }
            // Any unit containing "µ" becomes "mg/kg" and the value is divided by 1000. Example:
            // "250" becomes "0.25".
            if (unit.Contains("µ"))
            {
                unit = "mg/kg";
                if (val != "-" && val != "ND" && val != "nil" && val != "Nil" && FixVal(ref val))
                {
                    Double number = Convert.ToDouble(val);
                    number = number / 1000;
                    val = Convert.ToString(number);
                }
            }
            unit = unit.Trim();
        }
        //Check for input bulk properties
        public bool CheckForBulkData(int StartRow, int StartCol, int DataCol)
        {
            // Returns true on the first visible row, from StartRow to just above the properties
            // header, that has both a label in StartCol and a value in DataCol. With no such row
            // it returns false, and RecordBulkData is then not called.
            for (int i = StartRow; i < CutPropTitleRow; i++)
            {
                if (((xls.GetCellValue(i, StartCol) != null) && ((xls.GetCellValue(i, StartCol)).ToString() != ""))
                    && ((xls.GetCellValue(i, DataCol) != null) && ((xls.GetCellValue(i, DataCol)).ToString() != ""))
                    && !(xls.GetRowHidden(i)))
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Writes one BulkLightEndInfo element for the given basis, with CompBasis "wt %" or "vol
        /// %" and InputLightEnds "True", followed by one Component child per row that has a label
        /// and a value.
        /// </summary>
        public void RecordBulkData(int StartRow, int StartCol, TypeIndex typeindex, int DataCol)
        {
            XmlNode Input;
            XmlAttribute attr;
            String PropTitle = "", val = "";

            // The element is appended before any row is read, so it remains even if no row yields
            // a component.
            Input = doc.CreateNode("element", "BulkLightEndInfo", "");
            ParentNode.AppendChild(Input);

            attr = doc.CreateAttribute("CompBasis");
            if (typeindex == TypeIndex.Weight)
            {
                attr.Value = "wt %";
            }
            if (typeindex == TypeIndex.Volume)
            {
                attr.Value = "vol %";
            }
            Input.Attributes.Append(attr);
            attr = doc.CreateAttribute("InputLightEnds");
            attr.Value = "True";
            Input.Attributes.Append(attr);

            for (int i = StartRow; i < CutPropTitleRow; i++)
            {
                if (xls.GetCellValue(i, StartCol) != null && xls.GetCellValue(i, StartCol).ToString() != ""
                    && xls.GetCellValue(i, DataCol) != null && xls.GetCellValue(i, DataCol).ToString() != "")
                {
                    //Convert label and whitespace
                    PropTitle = xls.GetCellValue(i, StartCol).ToString().Trim();
                    // Only this exact spelling is renamed; other labels are stored as trimmed in
                    // the sheet.
                    if (PropTitle == "Iso-Butane") PropTitle = "isobutane";
                    val = xls.GetCellValue(i, DataCol).ToString().Trim();

                    double num;
                    // fixes extra symbols in value cell
                    if (FixVal(ref val) && double.TryParse(val, out num))
                    {
                        // A component is written only when FixVal keeps the value and the cleaned
                        // text parses as a double in the current culture.
                        XmlNode lightEndNode = doc.CreateNode("element", "Component", "");
                        attr = doc.CreateAttribute("Value");
                        attr.Value = val;
                        lightEndNode.Attributes.Append(attr);
                        attr = doc.CreateAttribute("Label");
                        attr.Value = PropTitle;
                        lightEndNode.Attributes.Append(attr);
                        Input.AppendChild(lightEndNode);

                    }

                }
            }
        }

        /// <summary>
        /// Locates the distillation table and returns the 11-slot array described where ProcessFile
        /// calls it. Slot 0 becomes 1 only when both a unit row and a data start row are found; a
        /// returned 0 tells ProcessFile to skip distillation.
        /// </summary>
        public int[] CheckForDistillData(int toprow, int DistCol)
        {
            // Slots 1 to 8 start at -1, meaning not found; slot 9 keeps the distillation column
            // and slot 10 the header row passed in.
            int[] arrLabels = new int[11]{0,-1,-1,-1,-1,-1,-1,-1,-1,DistCol,toprow};
            
            // The unit row is the first visible row, from the header down to row 9, whose
            // distillation-column cell contains a degree sign.
            for (int i = toprow; i < 10; i++)
            {
                if (xls.GetCellValue(i, DistCol) != null && xls.GetCellValue(i, DistCol).ToString().Contains("°") && !(xls.GetRowHidden(i)))
                {
                    arrLabels[1] = i;
                    break;
                }
            }
            if (arrLabels[1] == -1) return arrLabels;
            // The data start row is the first visible, non-empty cell in the distillation column
            // below the unit row.
            for (int i = arrLabels[1] + 1; i < CutPropTitleRow; i++)
            {
                if (xls.GetCellValue(i, DistCol) != null && xls.GetCellValue(i, DistCol).ToString() != "" && !(xls.GetRowHidden(i)))
                {
                    arrLabels[8] = i;
                    arrLabels[0] = 1;
                    break;
                }
            }
            if (arrLabels[0] == 0) return arrLabels;

            XmlNode distillinput;
            // Created here, before the column scan, so that RecordDistillData can find it with
            // SelectSingleNode; it is added whenever a start row exists, even if no yield column
            // turns up.
            distillinput = doc.CreateNode("element", "DistillationInput", "");
            ParentNode.AppendChild(distillinput);

            bool foundVol = false;

            // Finds the width of bulk yield and calc yield columns
            for (int i = DistCol; i < (LastCol + 1); i++)
            {
                if (!xls.GetRowHidden(arrLabels[8]))
                {
                    // The second "vol" header sets LastCol to its own column, so the loop
                    // condition ends the scan right after that column and later cut-property reads
                    // stop there as well.
                    if (xls.GetCellValue(arrLabels[1], i) != null && xls.GetCellValue(arrLabels[1], i).ToString().Contains("vol"))
                    {
                        if (foundVol)
                        {
                            LastCol = i;
                        }
                        if (!foundVol)
                        {
                            foundVol = true;
                        }
                    }
                    // The first matching header with data in the start row becomes the measured
                    // column, and each later match overwrites the calculated column. The same
                    // pattern holds for "vol" and for degree headers.
                    if ((xls.GetCellValue(arrLabels[1], i) != null && xls.GetCellValue(arrLabels[1], i).ToString().Contains("wt"))
                        && (xls.GetCellValue(arrLabels[8], i) != null && xls.GetCellValue(arrLabels[8], i).ToString() != ""))
                    {
                        if (arrLabels[2] == -1)
                        {
                            arrLabels[2] = i;
                        }
                        else
                        {
                            arrLabels[3] = i;
                        }
                    }
                    if ((xls.GetCellValue(arrLabels[1], i) != null && xls.GetCellValue(arrLabels[1], i).ToString().Contains("vol"))
                        && (xls.GetCellValue(arrLabels[8], i) != null && xls.GetCellValue(arrLabels[8], i).ToString() != ""))
                    {
                        if (arrLabels[4] == -1)
                        {
                            arrLabels[4] = i;
                        }
                        else
                        {
                            arrLabels[5] = i;
                        }
                    }
                    // The distillation column itself has a degree sign in the unit row and data in
                    // the start row, so it becomes the first temperature column.
                    if ((xls.GetCellValue(arrLabels[1], i) != null && xls.GetCellValue(arrLabels[1], i).ToString().Contains("°"))
                        && (xls.GetCellValue(arrLabels[8], i) != null && xls.GetCellValue(arrLabels[8], i).ToString() != ""))
                    {
                        if (arrLabels[6] == -1)
                        {
                            arrLabels[6] = i;
                        }
                        else
                        {
                            arrLabels[7] = i;
                        }
                    }
                    // The scan stops early once all six measured and calculated columns are known.
                    if (arrLabels[2] != -1 && arrLabels[3] != -1 && arrLabels[4] != -1 && arrLabels[5] != -1 && arrLabels[6] != -1 && arrLabels[7] != -1)
                    {
                        break;
                    }
                }
            }
            return arrLabels;
        }

        /// <summary>
        /// Adds one Cut element under DistillationInput for the chosen basis and fills it with
        /// DistPoint children from the measured columns and, when one was found, the calculated
        /// columns. CheckForDistillData must already have created DistillationInput.
        /// </summary>
        public void RecordDistillData(int[] arrDataIndex, TypeIndex typeindex)
        {
            int yieldIndex;
            string compBasis;
            if (typeindex == TypeIndex.Weight)
            {
                yieldIndex = 2;
                compBasis = "wt %";
            }
            else
            {
                yieldIndex = 4;
                compBasis = "vol %";
            }
            var GrandParentNode = ParentNode.SelectSingleNode("DistillationInput");
            XmlNode CutYieldNode = doc.CreateNode("element", "Cut", "");
            GrandParentNode.AppendChild(CutYieldNode);

            XmlAttribute att;
            // The Method attribute is the cell just above the distillation header, in the
            // distillation column.
            string MethodVal = (xls.GetCellValue(arrDataIndex[10] - 1, arrDataIndex[9])).ToString();
            att = doc.CreateAttribute("Method");
            att.Value = MethodVal;
            CutYieldNode.Attributes.Append(att);

            string Unit = (xls.GetCellValue(arrDataIndex[1], arrDataIndex[9])).ToString();
            int j = Unit.IndexOf("°");
            // Keeps the single character after the degree sign in the unit-row header. Example:
            // "Temp °C" gives "C".
            Unit = Unit.Substring(j + 1, 1);

            att = doc.CreateAttribute("TempUnit");
            att.Value = Unit;
            CutYieldNode.Attributes.Append(att);

            att = doc.CreateAttribute("Unit");
            att.Value = "%";
            CutYieldNode.Attributes.Append(att);

            att = doc.CreateAttribute("CompBasis");
            att.Value = compBasis;
            CutYieldNode.Attributes.Append(att);

            att = doc.CreateAttribute("Name");
            // Pre-increment, so the first distillation cut is named "Dist1" and a second basis
            // gives "Dist2".
            att.Value = "Dist" + Convert.ToString(++numDistNodes);
            CutYieldNode.Attributes.Append(att);

            att = doc.CreateAttribute("FBP");
            att.Value = "FBP";
            CutYieldNode.Attributes.Append(att);

            att = doc.CreateAttribute("IBP");
            att.Value = "IBP";
            CutYieldNode.Attributes.Append(att);

            WriteDataNodes(arrDataIndex, yieldIndex, 0, CutYieldNode);
            // Slot yieldIndex + 1 is the calculated yield column. Calculated points go into the
            // same Cut element, paired with the calculated temperature column.
            if (arrDataIndex[(yieldIndex + 1)] != -1)
            {
                WriteDataNodes(arrDataIndex, yieldIndex, 1, CutYieldNode);
            }
        }

        /// <summary>
        /// Offset 0 pairs the temperature column in slot 6 with the yield column in slot idxNum;
        /// offset 1 uses slots 7 and idxNum + 1. Example: weight with offset 1 reads slots 7 and 3.
        /// </summary>
        public void WriteDataNodes(int[] arrDataIndex, int idxNum, int offset, XmlNode yieldNode)
        {
            XmlAttribute attr;
            XmlNode DistPointNode;
            String yieldVal, tempVal;

            for (int i = arrDataIndex[8]; i < CutPropTitleRow; i++)
            {
                // A DistPoint is written only for a visible row between the start row and the
                // properties header where both cells are non-empty and FixVal keeps both values.
                if (xls.GetCellValue(i, arrDataIndex[(6 + offset)]) != null && xls.GetCellValue(i, arrDataIndex[(6 + offset)]).ToString() != ""
                    && xls.GetCellValue(i, arrDataIndex[idxNum + offset]) != null && xls.GetCellValue(i, arrDataIndex[idxNum + offset]).ToString() != "" 
                    && !(xls.GetRowHidden(i)))
                {
                    tempVal = (xls.GetCellValue(i, arrDataIndex[6 + offset])).ToString();
                    yieldVal = (xls.GetCellValue(i, arrDataIndex[idxNum + offset])).ToString();

                    if (FixVal(ref yieldVal) && FixVal(ref tempVal))
                    {
                        DistPointNode = doc.CreateNode("element", "DistPoint", "");
                        attr = doc.CreateAttribute("Yield");
                        attr.Value = yieldVal;
                        DistPointNode.Attributes.Append(attr);
                        attr = doc.CreateAttribute("Value");
                        attr.Value = tempVal;
                        DistPointNode.Attributes.Append(attr);
                        yieldNode.AppendChild(DistPointNode);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the cut-name column, groups the cut rows under each title row, writes one P
        /// attribute per cut on a new Cut element, and then fills each cut through
        /// GetandPutCutPropData, removing cuts that return false.
        /// </summary>
        public void WriteCutPropData(int StartRow)
        {
            int PropCol = -1;
            int[] PropTitleRows = new int[100];
            Array.Clear(PropTitleRows, 0, 100);
            int numPropTitleRows = 0;

            // Columns are searched left to right, and every visible row whose cell is exactly
            // "Cut", "Cuts", "cut" or "cuts" is recorded; the search stops after the first column
            // with any match. With no match, PropCol stays -1 and no cuts are found.
            for (int i = LeftCol; i < (LastCol + 1); i++)
            {
                for (int j = StartRow; j < 100; j++)
                {
                    if (xls.GetCellValue(j, i) != null && !(xls.GetRowHidden(j)))
                        if (((xls.GetCellValue(j, i)).ToString() == "Cut") ||
                             ((xls.GetCellValue(j, i)).ToString() == "Cuts") ||
                             ((xls.GetCellValue(j, i)).ToString() == "cut") ||
                             ((xls.GetCellValue(j, i)).ToString() == "cuts"))
                    {
                        PropTitleRows[numPropTitleRows++] = j;
                        PropCol = i;
                    }
                }
                if (PropCol != -1)
                {
                    break;
                }
            }
            // The sentinel 100 closes the last block, so its data rows run to row 99.
            PropTitleRows[numPropTitleRows] = 100;

            int numCuts = 0;
            int[,] PropUnitRows = new int[4, 100];
            for (int k = 0; k < numPropTitleRows; k++)
            {
                int propTitleRow = PropTitleRows[k];
                // Each title row has its unit row directly below it, and data rows start one row
                // further down and run to the next title row.
                int propUnitRow = propTitleRow + 1;
                //cut properties
                for (int dataRow = (propUnitRow + 1); dataRow < PropTitleRows[(k + 1)]; dataRow++)
                {
                    // Each visible row with a non-empty cut name is one cut. PropUnitRows keeps
                    // its 1-based number, data row, title row and unit row in rows 0 to 3, with
                    // room for 100 cuts.
                    if (((xls.GetCellValue(dataRow, PropCol) != null) && ((xls.GetCellValue(dataRow, PropCol)).ToString() != ""))
                        && !(xls.GetRowHidden(dataRow)))
                    {
                        numCuts++;
                        PropUnitRows[0, numCuts - 1] = numCuts;
                        PropUnitRows[1, numCuts - 1] = dataRow;
                        PropUnitRows[2, numCuts - 1] = propTitleRow;
                        PropUnitRows[3, numCuts - 1] = propUnitRow;
                    }
                }
            }
            if (numCuts != 0)
            {
                XmlNode CutPropNode = doc.CreateNode("element", "Cut", "");

                XmlAttribute attr;
                for (int k = 0; k < numCuts; k++)
                {
                    // Attributes P0, P1, ... are named by the zero-based index and carry the
                    // 1-based label, so P0 holds "Cut1". RemoveCut matches them by LocalName, so
                    // the "element" prefix does not affect removal.
                    attr = doc.CreateAttribute("element", "P" + Convert.ToString(k), "");
                    attr.Value = "Cut" + Convert.ToString(k + 1);
                    CutPropNode.Attributes.Append(attr);
                }
                ParentNode.AppendChild(CutPropNode);
                extAssayProc.UpdateParsingProgress(60);
                // Integer division spreads the remaining 40 points over the cuts. Example: five
                // cuts give a step of 10 and report 60, 70, 80, 90 and 100; one cut reports 100;
                // seven cuts give a step of 6 and start at 64.
                int progressStep = numCuts > 1 ? 40 / (numCuts - 1) : 40;
                double topTempCalc = 0;
                for (int i = 0; i < numCuts; i++)
                {//write cut props in
                    // topTempCalc is overwritten on each pass, so only the last cut's value is
                    // used below. It is nonzero only for a kept last cut whose numeric FBP is
                    // under 200.
                    bool AddCut =  GetandPutCutPropData(PropUnitRows[1, i], PropUnitRows[2, i], PropUnitRows[3, i], PropCol, PropUnitRows[0, i], numCuts, out topTempCalc);
                    int progBarPerc = 100 - progressStep * (numCuts - i - 1);
                    extAssayProc.UpdateParsingProgress(progBarPerc);
                    if (!AddCut)
                    {
                        // The cut number is i + 1, so its values sit under P{i}, the same name
                        // RemoveCut deletes.
                        RemoveCut(i, CutPropNode);
                    }
                }
                // A nonzero value adds one extra cut just above the last FBP through
                // AddArbitraryCut.
                if (topTempCalc != 0)
                {
                    AddArbitraryCut(numCuts, topTempCalc);
                }
            }
            else
            {
                extAssayProc.UpdateParsingProgress(100);
            }
        }
        /// <summary>
        /// Appends cut CutNum + 1 after the read cuts, spanning toptemp to toptemp + 10 with yields
        /// of "0.001" in both the "wt %" and "vol %" CutYield nodes. Example: six cuts with a last
        /// FBP of 180 add P6 "Cut7" with IBP 180 and FBP 190.
        /// </summary>
        public void AddArbitraryCut(int CutNum, double toptemp)
        {
            string ibp = Convert.ToString(toptemp);
            string fbp = Convert.ToString(toptemp+10);
            XmlAttribute attr = doc.CreateAttribute("element", "P" + Convert.ToString(CutNum), "");
            attr.Value = "Cut" + Convert.ToString(CutNum + 1);
            XmlNode node = ParentNode.SelectSingleNode("Cut");
            node.Attributes.Append(attr);
            XmlNode propNode = node.SelectSingleNode("IBP");
            putSubNode(ibp, CutNum + 1, propNode);
            propNode = node.SelectSingleNode("FBP");
            putSubNode(fbp, CutNum + 1, propNode);
            propNode = node.SelectSingleNode("CutYield[@Unit = 'wt %']");
            putSubNode("0.001", CutNum + 1, propNode);
            propNode = node.SelectSingleNode("CutYield[@Unit = 'vol %']");
            putSubNode("0.001", CutNum + 1, propNode);
        }

        /// <summary>
        /// Removes the P attribute for the zero-based cut index from the Cut element and the
        /// matching P child from each property node, which undoes what putSubNode wrote for that
        /// cut.
        /// </summary>
        public void RemoveCut(int cut, XmlNode cutNode)
        {
            string del = "P" + cut.ToString();
            XmlAttribute attr;
            foreach (XmlAttribute a in cutNode.Attributes)
            {
                if(a.LocalName == del)
                {
                    attr = a;
                    cutNode.Attributes.Remove(attr);
                    // Leaving the loop right after Remove avoids continuing to enumerate a
                    // collection that has just changed.
                    break;
                }
            }
            // Removing a grandchild changes only that property node's children, not
            // cutNode.ChildNodes, so this enumeration is not disturbed.
            foreach (XmlNode n in cutNode.ChildNodes)
            {
                XmlNode x = n.SelectSingleNode(del);
                if(x != null) n.RemoveChild(x);
            }
        }

        /// <summary>
        /// Writes one cut's values under P{CutNum - 1} and its range as IBP and FBP nodes. Returns
        /// false when the row has no usable property, when the FBP text is not numeric, or when it
        /// duplicates an earlier cut; WriteCutPropData then removes the cut again. TopTemp is
        /// nonzero only for the last cut whose numeric FBP is below 200.
        /// </summary>
        public bool GetandPutCutPropData(int DataRow, int TitleRow, int UnitRow, int StartCol, int CutNum, int TotalCutNum, out double TopTemp)
        {
            string title = "";
            string temp = "";
            string tempunit = "";
            string unit = "";
            XmlNode propNode;
            string val;
            int numParameters = 0;
            int i;
            for (i = (StartCol + 1); i < (LastCol + 1); i++)
            {
                title = "";
                temp = "";
                tempunit = "";
                unit = "";
                val = "";

                // Reads each column right of the cut-name column up to LastCol. A column counts
                // only when the data cell and the title cell are both non-empty; the unit comes
                // from the unit row, and may be empty.
                if ((xls.GetCellValue(DataRow, i) != null) && (xls.GetCellValue(DataRow, i)).ToString() != "" && !xls.GetRowHidden(DataRow))
                {
                    if ((xls.GetCellValue(TitleRow, i) != null) && ((xls.GetCellValue(TitleRow, i)).ToString() != ""))
                    {
                        title = (xls.GetCellValue(TitleRow, i)).ToString();
                    }
                    if (!string.IsNullOrEmpty(title))
                    {
                        if ((xls.GetCellValue(UnitRow, i) != null) && ((xls.GetCellValue(UnitRow, i)).ToString() != ""))
                        {
                            unit = (xls.GetCellValue(UnitRow, i)).ToString();
                        }
                        val = (xls.GetCellValue(DataRow, i)).ToString();
                        // Fixes the title, unit, or data if improperly formatted
                        TitleUnitFixUp(ref title, ref unit, ref temp, ref tempunit, ref val);
                        bool skipCut = false;
                        // Colour entries, including titles built from a "Color" unit in
                        // TitleUnitFixUp, are not stored.
                        if (title.Contains("Color"))
                        {
                            skipCut = true;
                        }
                        if (!skipCut && FixVal(ref val))
                        {
                            // Properties with the same title but different unit or condition go to
                            // separate nodes, so each cut's value lands beside the others measured
                            // the same way.
                            propNode = CreateOrFindPropNodes(title, unit, temp, tempunit);
                            putSubNode(val, CutNum, propNode);
                            numParameters++;
                        }
                    }

                }
            }
            // A row with no stored property is dropped before its range is read.
            if (numParameters == 0)
            {
                TopTemp = 0;
                return false;
            }
            // The unit row and data row in the cut-name column give the temperature unit and the
            // range text, such as "80-150". TitleUnitFixUp is then used only for its unit cleanup,
            // for example "°C" becoming "C".
            unit = (xls.GetCellValue(UnitRow, StartCol)).ToString();
            val = (xls.GetCellValue(DataRow, StartCol)).ToString();
            val = val.Replace(" ", "");
            val = val.Replace("*", "");
            // The title and condition are cleared first, so nothing is left over from the last
            // column in the loop above.
            title = "";
            temp = "";
            tempunit = "";
            TitleUnitFixUp(ref title, ref unit, ref temp, ref tempunit, ref val);

            string ibpText, fbpText;
            // Range forms: "<80" gives IBP "IBP" and FBP "80"; ">350" and "350+" give IBP "350"
            // and FBP "FBP"; "80-150" splits at the first dash into "80" and "150".
            if (val.Contains("<"))
            {
                ibpText = "IBP";
                i = val.IndexOf("<");
                fbpText = val.Substring((i + 1), (val.Length - i - 1));
            }
            else if (val.Contains(">"))
            {
                fbpText = "FBP";
                i = val.IndexOf(">");
                ibpText = val.Substring((i + 1), (val.Length - i - 1));
            }
            else if (val.Contains("+"))
            {
                fbpText = "FBP";
                ibpText = val.Replace("+", "").Trim();
            }
            else
            {
                int dashIndex = val.IndexOf("-");
                ibpText = val.Substring(0, dashIndex);
                fbpText = val.Substring((dashIndex + 1), (val.Length - dashIndex - 1));
            }
            // IBP and FBP are written before the checks below, so a rejected cut already has these
            // nodes; RemoveCut deletes them when false is returned.
            propNode = CreateOrFindPropNodes("IBP", unit, temp, tempunit);
            putSubNode(ibpText, CutNum, propNode);
            propNode = CreateOrFindPropNodes("FBP", unit, temp, tempunit);
            putSubNode(fbpText, CutNum, propNode);
            double num;
            // A ">" or "+" range leaves fbpText as "FBP", an open-ended residue cut that is kept;
            // any other end point must be numeric.
            bool isDbl = fbpText == "FBP" || double.TryParse(fbpText, out num);
            if (!isDbl)
            {
                TopTemp = 0;
                return false;
            }
            // Only the last cut can report a top temperature, and only when its end point is
            // numeric and below 200.
            if (CutNum == TotalCutNum && fbpText != "FBP" && Convert.ToDouble(fbpText) < 200)
            {
                TopTemp = Convert.ToDouble(fbpText);
            }
            else
            {
                TopTemp = 0;
            }
            // The first cut is never checked, since it has nothing before it to compare with.
            if (CutNum > 1 && IsDuplicateCut(CutNum))
            {
                TopTemp = 0;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the cut's wt % yield, IBP and FBP texts, stored under P{CutNum - 1}, with every
        /// earlier cut. It returns true when an earlier cut has the same yield text and the same
        /// IBP or the same FBP.
        /// </summary>
        public bool IsDuplicateCut(int CutNum)
        {
            XmlNode node = ParentNode.SelectSingleNode("Cut");
            // The "empty" defaults differ from the "" defaults used for earlier cuts, so a missing
            // yield or bound does not match a missing one.
            String yield = "empty";
            String ibp = "empty";
            String fbp = "empty";
            XmlNode yieldNode = node.SelectSingleNode("CutYield[@Unit = 'wt %']");
            // A null yieldNode would throw here, so this method expects a CutYield node with Unit "wt %"
            // under Cut.
            XmlNode yieldValNode = yieldNode.SelectSingleNode("P" + System.Convert.ToString(CutNum - 1));
            if (yieldValNode != null)
            {
                yield = yieldValNode.InnerText.ToString();
            }
            XmlNode ibpNode = node.SelectSingleNode("IBP");
            XmlNode ibpValNode = ibpNode.SelectSingleNode("P" + System.Convert.ToString(CutNum - 1));
            if (ibpValNode != null)
            {
                ibp = ibpValNode.InnerText.ToString();
            }
            XmlNode fbpNode = node.SelectSingleNode("FBP");
            XmlNode fbpValNode = fbpNode.SelectSingleNode("P" + System.Convert.ToString(CutNum - 1));
            if (fbpValNode != null)
            {
                fbp = fbpValNode.InnerText.ToString();
            }
            string prevYield = "";
            string prevIbp = "";
            string prevFbp = "";
            // The previous values are not reset for each earlier cut, so a cut without a node, for
            // example one already removed, is compared using the text of the last earlier cut that
            // had one.
            for (int i = 0; i < CutNum - 1; i++)
            {
                yieldValNode = yieldNode.SelectSingleNode("P" + System.Convert.ToString(i));
                if (yieldValNode != null)
                {
                    prevYield = yieldValNode.InnerText.ToString();
                }
                ibpValNode = ibpNode.SelectSingleNode("P" + System.Convert.ToString(i));
                if (ibpValNode != null)
                {
                    prevIbp = ibpValNode.InnerText.ToString();
                }
                fbpValNode = fbpNode.SelectSingleNode("P" + System.Convert.ToString(i));
                if (fbpValNode != null)
                {
                    prevFbp = fbpValNode.InnerText.ToString();
                }
                if (prevYield == yield)
                {
                    if (prevIbp == ibp || prevFbp == fbp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the value as a child named P{CutNum - 1}, with CutNum counted from 1, after FixVal
        /// cleans it; a value FixVal rejects is not added. Example: "&lt;5" is stored as "4.95",
        /// and the text "FBP" passes unchanged.
        /// </summary>
        public void putSubNode(string data, int CutNum, XmlNode propNode)
        {
            XmlNode valNode = doc.CreateNode("element", "P" + Convert.ToString(CutNum - 1), "");
            if (FixVal(ref data))
            {
                valNode.InnerText = data;
                propNode.AppendChild(valNode);
            }
        }

        /// <summary>
        /// Returns the property node under the Cut element whose Unit, ParameterValue and
        /// ParameterUnit all match, appending a new one when none does. Example: viscosities at 40
        /// and at 100 become two Viscosity nodes. The title is used as an XPath step, which is why
        /// TitleUnitFixUp reduces it to letters and digits.
        /// </summary>
        public XmlNode CreateOrFindPropNodes(string title, string unit, string paramval, string paramunit)
        {
            XmlNode node = ParentNode.SelectSingleNode("Cut");
            if (node.SelectSingleNode(title) == null)
            {
                XmlNode xn = doc.CreateNode("element", title, "");
                XmlAttribute attr = doc.CreateAttribute("Unit");
                attr.Value = unit;
                xn.Attributes.Append(attr);
                attr = doc.CreateAttribute("ParameterValue");
                attr.Value = paramval;
                xn.Attributes.Append(attr);
                attr = doc.CreateAttribute("ParameterUnit");
                attr.Value = paramunit;
                xn.Attributes.Append(attr);
                node.AppendChild(xn);
                return xn;
            }
            // The text comparison is exact, so "C" and "c" as parameter units give separate nodes.
            XmlNodeList titleNodelist = node.SelectNodes(title);
            foreach (XmlNode c in titleNodelist)
            {
                XmlAttributeCollection attrlist = c.Attributes;
                if (attrlist["Unit"].Value == unit && attrlist["ParameterValue"].Value == paramval && attrlist["ParameterUnit"].Value == paramunit)
                {
                    return c;
                }
            }
            XmlNode xn2 = doc.CreateNode("element", title, "");
            XmlAttribute attr2 = doc.CreateAttribute("Unit");
            attr2.Value = unit;
            xn2.Attributes.Append(attr2);
            attr2 = doc.CreateAttribute("ParameterValue");
            attr2.Value = paramval;
            xn2.Attributes.Append(attr2);
            attr2 = doc.CreateAttribute("ParameterUnit");
            attr2.Value = paramunit;
            xn2.Attributes.Append(attr2);

            node.AppendChild(xn2);
            return xn2;
        }

        /// <summary>
        /// Normalizes a cut-property title, unit, condition and value by ref. The rules apply in
        /// order and can chain, so one rule's new title may be matched again by a later rule. The
        /// final title contains only ASCII letters and digits.
        /// </summary>
        public void TitleUnitFixUp(ref string title, ref string unit, ref string paramval, ref string paramunit, ref string data)
        {
            int i;
            if (unit.Contains("v/v")) { unit = "vol%"; }
            // Example: "Density @ 15°C" takes the digits between "Den" and the degree sign, "15",
            // and becomes "StdLiquidDensity" with no condition. "Density @ 20°C" becomes
            // "LiquidDensity" with condition "20" and unit "C". A density title without a degree
            // sign is taken as standard density.
            if (title.Contains("Den"))
            {
                if (title.Contains("°"))
                {
                    i = title.IndexOf("Den");
                    int degreeIndex = title.IndexOf("°");
                    paramunit = title.Substring(degreeIndex + 1);
                    paramval = title.Substring(i + 3, degreeIndex - i - 3);
                    paramval = Regex.Replace(paramval, "[^0-9]", "");
                    if (paramval.Trim() == "15")
                    {
                        title = "StdLiquidDensity";
                        paramval = "";
                        paramunit = "";
                    }
                    else
                    {
                        title = "LiquidDensity";
                    }
                }
                else
                {
                    title = "StdLiquidDensity";
                }
            }
            // The condition comes from the unit cell and the viscosity unit from the title text.
            // Example: title "Visc cSt" with unit "50°C" gives unit "cSt", condition "50" and
            // condition unit "C". A title without a space gives the whole title as the unit.
            if (title.Contains("Visc"))
            {
                i = unit.IndexOf("°");
                paramval = unit.Substring(0, i);
                paramunit = unit.Substring(i + 1);
                title = title.Trim();
                i = title.IndexOf(" ");
                unit = title.Substring(i + 1);
                title = "Viscosity";               
            }
            // The unit cell decides between index and number, and the unit is then cleared.
            if (title.Contains("Cetane"))
            {
                if (unit.Contains("Calc") || unit.Contains("calc") || unit.Contains("Index"))
                {
                    title = "CetaneIndex";
                    unit = "";
                }
                else
                {
                    title = "CetaneNumber";
                    unit = "";
                }
            }
            if (title.Contains("Acid"))
            {
                title = "Acidity";
            }
            if (title.Contains("Aro"))
            {
                title = "Arom";
            }
            if (title.Contains("Naphtal") || title.Contains("Naphthal"))
            {
                title = "Naphthalenes";
            }
            // Both naphthalene spellings also contain "Napht", so this check runs only when the
            // one above did not match.
            else if (title.Contains("Napht"))
            {
                title = "Naphthenes";
            }
            if (title.Contains("MON"))
            {
                if (unit.Contains("clear") || unit.Contains("Clear"))
                {
                    title = "MONClear";
                    unit = "";
                }
                else if (unit.Contains("/"))
                {
                    // The condition is the unit text up to the first non-digit after the decimal
                    // separator. Example: "0,15 g/l" with "." as separator becomes "0.15 g/l", and
                    // the space ends the scan, giving "0.15". IndexOf(c) finds a character's first
                    // occurrence, not the loop position.
                    title = "MONLeaded";
                    unit = unit.Replace(",", nfi.NumberDecimalSeparator);
                    i = unit.IndexOf(nfi.NumberDecimalSeparator);

                    foreach (char c in unit)
                    {
                        if (unit.IndexOf(c) > i && !char.IsDigit(c))
                        {
                            int j = unit.IndexOf(c);
                            paramval = unit.Substring(0, j);
                            paramunit = "";
                            unit = "";
                            break;
                        }
                    }

                }
            }
            if (title.Contains("RON"))
            {
                if (unit.Contains("clear") || unit.Contains("Clear"))
                {
                    title = "RONClear";
                    unit = "";
                }
                else if (unit.Contains("/"))
                {
                    title = "RONLeaded";
                    unit = unit.Replace(",", nfi.NumberDecimalSeparator);
                    i = unit.IndexOf(nfi.NumberDecimalSeparator);
                    foreach (char c in unit)
                    {
                        if (unit.IndexOf(c) > i && !char.IsDigit(c))
                        {
                            int j = unit.IndexOf(c);
                            paramval = unit.Substring(0, j);
                            paramunit = "";
                            unit = "";
                            break;
                        }
                    }
                }
            }
            // Point units either name a known property or are joined to the title. Example: title
            // "Pour" with unit "Point" becomes "PourPoint" with no unit, and an aniline unit
            // "Point °C" becomes "C".
            if (unit.Contains("Point") || unit.Contains("point") || unit.Contains("Pt"))
            {
                if (title.Contains("Anili"))
                {
                    title = "AnilinePoint";
                    i = unit.IndexOf("°");
                    unit = unit.Substring((i + 1), unit.Length - i - 1).Trim();
                }
                else if (title.Contains("Smoke"))
                {
                    unit = "mm";
                    title = "SmokePt";
                }
                else
                {
                    title = title.Trim() + unit.Trim();
                    unit = "";
                }
            }
            if (unit.Contains("%Vol") || unit.Contains("%vol"))
            {
                unit = "vol %";
            }
            if (unit.Contains("%Wt") || unit.Contains("%wt"))
            {
                unit = "wt %";
            }
            if (unit.Contains("Color"))
            {
                title = title + unit;
                unit = "";
            }
            // Removing spaces turns "vol %" back into "vol%", so the exact-match rules below
            // restore the spaced forms.
            unit = unit.Replace("°", "");
            title = title.Replace("°", "");
            unit = unit.Replace(" ", "");
            title = title.Replace(" ", "");
            title = title.Trim();
            unit = unit.Trim();
            paramval = paramval.Trim();
            paramunit = paramunit.Trim();

            // The name "CutYield" matters because IsDuplicateCut and AddArbitraryCut look up
            // CutYield nodes by their "wt %" and "vol %" Unit values.
            if (title == "Yield")
            {
                title = "CutYield";
            }
            if (unit == "cst")
            {
                unit = "cSt";
            }
            if (title == "SmokePoint")
            {
                unit = "mm";
            }
            if (unit == "wt%")
            {
                unit = "wt %";
            }
            if (unit == "vol%")
            {
                unit = "vol %";
            }
            if (unit == "mg/g")
            {
                unit = "mgKOH/g";
            }
            // A penetration in mm/10 is stored in mm, with the value divided by 10 when it parses.
            // Example: "35" becomes "3.5".
            if (string.Equals("Pene", title) && string.Equals("mm/10",unit))
            {
                unit = "mm";
                double dt;
                if (double.TryParse(data, out dt))
                {
                    unit = "mm";
                    data = (dt / 10).ToString();
                }
                
            }
            title = Regex.Replace(title, "[^a-zA-Z0-9]", "");
        }

        /// <summary>
        /// Selects the weight or volume basis for light ends and distillation cuts, which sets the
        /// "wt %" or "vol %" CompBasis and, for distillation, the yield column slots.
        /// </summary>
        public enum TypeIndex
        {
            Weight,
            Volume
        }
    }
}
