/*
 * Reads an assay spreadsheet through FlexCel and rebuilds it as an XML crude document. ProcessFile
 * opens the workbook into the shared xls field and loads a fixed XML template. It then walks the
 * first sheet in four scans, each collecting the row positions of page markers and section headers
 * into a list and passing it to a loader that reads the rows between pairs of those positions. The
 * loaders fill in-memory collections of bulk properties, per-cut properties with boiling ranges,
 * light-end and chromatography components, and distillation curves, which the last step writes
 * into the template. Each scan starts where the previous one stopped, so the steps must run in
 * this order. If the title row or enough whole-crude blocks are missing, the document is emptied
 * and returned.
 */
using BelneLia.TorroRex.Services;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// process the file provided by Statoil
    /// </summary>
    public class Statoil3LoadAndParse
    {
        /// <summary>
        /// Workbook opened by ProcessFile and read by every loader below; the loaders only work
        /// after ProcessFile has set it, and a later ProcessFile call on the same instance replaces
        /// it.
        /// </summary>
        XlsFile xls = null; //The instance variable of FlexCel Excel control.
        /// <summary>
        /// Receives progress percentages and log lines while parsing runs.
        /// </summary>
        ExternalAssayProcessor _extAssayProc;

        /// <summary>
        /// The processor passed in is kept for progress and log output only; no parsing happens
        /// until ProcessFile is called.
        /// </summary>
        public Statoil3LoadAndParse(ExternalAssayProcessor xAP)
        {
            _extAssayProc = xAP;
        }

        /// <summary>
        /// process the file and convert the data into XML format
        /// </summary>
        /// <param name="ifName">the file need to be processed</param>
        /// <param name="XMLdoc">the XmlDocument this function writes data into</param>
        public void ProcessFile(string ifName, ref XmlDocument XMLdoc)
        {
            // Clears any workbook left over from an earlier call before opening the new file.
            xls = null;
            int i;
            try
            {
                // Sheet 1 is selected explicitly because every row and column index below refers
                // to the first sheet.
                xls = new XlsFile(ifName);
                xls.ActiveSheet = 1;
            }
            catch (COMException)
            {
                // After the first COMException, each retry that fails with another COMException
                // increments this counter; the fourth failed retry (the fifth attempt overall)
                // reports the message and rethrows, so opening gives up after five attempts in
                // total.
                int failedRetries = 0;
                bool retry = true;
                while (retry)
                {
                    // Gives up the time slice between attempts; there is no fixed delay, so the
                    // retries follow each other quickly.
                    Thread.Yield();
                    try
                    {
                        xls = new XlsFile(ifName);
                        xls.ActiveSheet = 1;
                        retry = false;
                    }
                    catch (COMException ex)
                    {
                        retry = true;
                        failedRetries++;
                        if (failedRetries > 3)
                        {
                            // The message is passed to the message service before the exception is
                            // thrown again, so the user sees it even if the caller does not handle
                            // it.
                            BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(ex.Message);
                            throw new COMException(ex.Message);
                        }
                    }
                }
            }

            // XMLdoc is passed by ref, so a document created here is the one the caller receives.
            if (XMLdoc == null)
            {
                XMLdoc = new XmlDocument();
            }

            // LoadXml replaces whatever the document held with this empty skeleton; only Name and
            // TradedName are filled in later, while Region, Country, AssayID and
            // LightEndPercentage stay empty, and the writers append into the BulkProperty, GCInput
            // and DistillationInput nodes.
            XMLdoc.LoadXml("<Crudes><Crude Region=\"\" Country=\"\" AssayID=\"\" Name=\"\" TradedName=\"\"><InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo><BulkLightEndInfo LightEndPercentage=\"\" InputLightEnds=\"True\" CompBasis=\"\"></BulkLightEndInfo><BulkProperty></BulkProperty><GCInput></GCInput><DistillationInput></DistillationInput></Crude></Crudes>");
            // Root of the skeleton; the writers and the XML declaration step locate their nodes
            // from here.
            XmlElement root = XMLdoc.DocumentElement;

            // Sheet row where the next scan starts; each scan moves it forward to the row where it
            // stopped.
            int beginPos = 1; //line number
            string currentValue; //current cell value

            BulkLightEndInfo bulkLightEndInfo = new BulkLightEndInfo();
            List<DistCut> distillationInputCuts = new List<DistCut>();
            Dictionary<BulkProperty, string> dicBulkProperty = new Dictionary<BulkProperty, string>();
            CutInfo allCutInfo = new CutInfo();
            List<GCInputCut> gcInputCuts = new List<GCInputCut>();

            // Set only when the title row is found; without it nothing after the title can be
            // located.
            bool findBeginPos = false;

            //obtain some information of the crude assays 
            for (i = beginPos; i < xls.RowCount; i++)
            {
                // The title row is found by text in column 2; the scan moves on to the row that
                // follows it.
                if (xls.GetCellValue(i, 2) != null && (xls.GetCellValue(i, 2)).ToString().Contains("CRUDE OIL ASSAY"))
                {
                    // Both i and beginPos move past the title row, so the name search below starts
                    // on the next row.
                    beginPos = i = i + 1;
                    findBeginPos = true;
                    break;
                }
            }
            // No title row means the sheet has an unexpected layout; RemoveAll leaves the caller
            // an empty document with no root.
            if (!findBeginPos)
            {
                XMLdoc.RemoveAll();
                return;
            }

            // The first non-empty column-2 cell below the title is taken as the crude name.
            for (i = beginPos; i < xls.RowCount; i++)
            {
                if (xls.GetCellValue(i, 2) != null)
                {
                    XmlAttributeCollection xmlAttributeCollection = root.SelectSingleNode("Crude").Attributes;
                    xmlAttributeCollection["Name"].Value = xls.GetCellValue(i, 2).ToString();
                    // The same cell text is cleaned into a traded name; for example "Crude blend
                    // 12B" becomes "Crude Blend".
                    xmlAttributeCollection["TradedName"].Value = getTradedName(xls.GetCellValue(i, 2).ToString());
                    // The whole-crude scan starts on the row after the name.
                    beginPos = i = i + 1;
                    break;
                }
            }
            _extAssayProc.UpdateParsingProgress(20);
            _extAssayProc.LogFile.AddLine("converted assay general info...");

            // Collects rows in the order page marker, header row, page marker, header row and so
            // on; loaders treat each odd index k as a header and k+1 as the end of that block.
            List<int> lstKeyPos = new List<int>(); //the updating position of the key
            // Set once the first whole-crude header is seen, so the page-marker trimming below
            // happens only one time.
            bool firstTimeFindCRUDElineFlag = false; //deal with the data of which is for two crude assays

            for (i = beginPos; i < xls.RowCount; i++)
            {
                // Section markers are all in column 1; an empty cell yields null and matches
                // nothing.
                currentValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();
                if (currentValue != null)
                {
                    // Any column-1 text containing both "Page" and "of" counts as a page marker,
                    // which ends the previous block.
                    if (currentValue.Contains("Page") && currentValue.Contains("of"))
                    {
                        lstKeyPos.Add(i);
                    }
                    // A TEST row is a table header; column 6 of that row tells whether the table
                    // is for the whole crude or for cuts.
                    if (currentValue.Contains("TEST"))
                    {
                        string sampleHeader = xls.GetCellValue(i, 6) == null ? null : xls.GetCellValue(i, 6).ToString();
                        if (sampleHeader != null)
                        {
                            if (sampleHeader.Contains("CRUDE"))
                            {
                                // On the first whole-crude header, every page marker collected so
                                // far except the latest is dropped, so the list begins with the
                                // marker of the page that holds that header and pairs line up from
                                // index 1.
                                if (firstTimeFindCRUDElineFlag == false)
                                {
                                    // Walks backwards from the second-to-last entry to index 0,
                                    // removing everything but the last element without shifting
                                    // indexes still to be visited.
                                    for (int index = lstKeyPos.Count - 2; index >= 0; index--)
                                    {
                                        lstKeyPos.RemoveAt(index);
                                    }
                                    firstTimeFindCRUDElineFlag = true;
                                }

                                // Header row added after its page marker keeps the page, header,
                                // page, header order the loaders expect.
                                lstKeyPos.Add(i);
                            }
                            else //encounter other cut information, try to parse down
                            {
                                // The first header that is not for the whole crude starts the cut
                                // tables; the next scan resumes from the last recorded position,
                                // normally the page marker of that page.
                                beginPos = lstKeyPos.Last();
                                break;
                            }
                        }
                    }
                }
            }
            //bulk property at bottom
            if (lstKeyPos.Count > 2)
            {
                // More than two positions means at least one header with a following end row,
                // which LoadBulkProperty needs to read a block.
                LoadBulkProperty(lstKeyPos, dicBulkProperty);
            }
            else
            {
                // Without a complete whole-crude block the result would lack its bulk properties,
                // so the document is emptied instead.
                XMLdoc.RemoveAll();
                return;
            }
            _extAssayProc.UpdateParsingProgress(40);

            // The list is reused for each scan and must be empty before the next one collects
            // positions.
            lstKeyPos.Clear();

            //handle cut properties and bulk properties (but include Water) at this time, and distillation input data
            for (i = beginPos; i < xls.RowCount; i++)
            {
                // Second scan: cut tables, each opened by a TEST header and closed by the next
                // page marker, up to the C.N.B.D row.
                currentValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();
                if (currentValue != null)
                {
                    if (currentValue.Contains("Page") && currentValue.Contains("of"))
                    {
                        lstKeyPos.Add(i);
                    }
                    if (currentValue.Contains("TEST"))
                    {
                        lstKeyPos.Add(i);
                    }
                    // The C.N.B.D row is added as the final end row so the last cut table has a
                    // closing bound, and the scan stops there.
                    if (currentValue.Contains("C.N.B.D"))
                    {
                        lstKeyPos.Add(i);
                        // The chromatography scan starts from the C.N.B.D row.
                        beginPos = lstKeyPos.Last();
                        break;
                    }
                }
            }
            // Fills allCutInfo, adds whole-crude values found in the cut tables to dicBulkProperty
            // and collects distillation curves read from those tables.
            LoadCutsAndPartialBulkPropertyAndPartialDistillationInput(lstKeyPos, allCutInfo, dicBulkProperty, distillationInputCuts);
            _extAssayProc.UpdateParsingProgress(60);

            _extAssayProc.LogFile.AddLine("converted cut properties info...");
            _extAssayProc.LogFile.AddLine("converted whole crude properties info...");

            lstKeyPos.Clear();

            //Load The properties of cuts by gas chromatography
            for (i = beginPos; i < xls.RowCount; i++)
            {
                // Third scan: chromatography tables opened by ASTM header rows, ending at the C10+
                // row.
                currentValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();
                if (currentValue != null)
                {
                    if (currentValue.Contains("Page") && currentValue.Contains("of"))
                    {
                        lstKeyPos.Add(i);
                    }
                    if (currentValue.Contains("ASTM"))
                    {
                        lstKeyPos.Add(i);
                    }
                    // The row before C10+ closes the last table; beginPos is set two rows on,
                    // which is the row after C10+.
                    if (currentValue.Contains("C10+"))
                    {
                        lstKeyPos.Add(i - 1);
                        beginPos = lstKeyPos.Last() + 2;
                        break;
                    }
                }
            }
            // Reads the light-end components and one chromatography cut per boiling range column
            // of the first table.
            LoadBulkLightEndInfoAndGCInput(lstKeyPos, bulkLightEndInfo, gcInputCuts);
            _extAssayProc.UpdateParsingProgress(80);

            _extAssayProc.LogFile.AddLine("converted GCInput cut properties info...");
            _extAssayProc.LogFile.AddLine("converted light ends info...");

            lstKeyPos.Clear();

            //distillation input from cut5 to final boiling point
            for (i = beginPos; i < xls.RowCount; i++)
            {
                // Fourth scan: simulated distillation blocks up to the final boiling point row.
                currentValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();
                if (currentValue != null)
                {
                    if (currentValue.Contains("Page") && currentValue.Contains("of"))
                    {
                        lstKeyPos.Add(i);
                    }
                    // A PNA row drops the most recently added position, so a page marker that
                    // comes before PNA data does not start a distillation block.
                    if (currentValue.Contains("PNA"))
                    {
                        lstKeyPos.RemoveAt(lstKeyPos.Count - 1);
                    }
                    // Each Simulated Distillation row becomes a block header at an odd index,
                    // paired with the next recorded row as its end.
                    if (currentValue.Contains("Simulated Distillation"))
                    {
                        lstKeyPos.Add(i);
                    }
                    // The final boiling point row closes the last block and is itself read as a
                    // point, since LoadDistillationInput includes the end row.
                    if (currentValue.Contains("Final boiling point"))
                    {
                        lstKeyPos.Add(i);
                        beginPos = lstKeyPos.Last();
                        break;
                    }
                }
            }
            // These curves are appended after the ones taken from the cut tables.
            LoadDistillationInput(lstKeyPos, distillationInputCuts);
            _extAssayProc.UpdateParsingProgress(90);
            _extAssayProc.LogFile.AddLine("converted distillation info...");

            // Only now is anything written into the skeleton; every loader above fills in-memory
            // collections only.
            WriteCrudeIntoXML(XMLdoc, bulkLightEndInfo, gcInputCuts, distillationInputCuts, dicBulkProperty, allCutInfo, root);
            _extAssayProc.UpdateParsingProgress(100);

            // The declaration is added last and placed before the root, because LoadXml replaced
            // the document with a skeleton that has none.
            XmlDeclaration dec = XMLdoc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");
            XMLdoc.InsertBefore(dec, root);
        }

        /// <summary>
        /// Cleans a crude name by dropping one trailing A or B, all parentheses, all digits (unless
        /// a marker text is present), the word "from" and doubled spaces, then title-cases the
        /// rest.
        /// </summary>
        private string getTradedName(string TradedName)
        {
            // LastIndexOf equal to Length-1 means the last character is that letter; the empty
            // check is needed because for "" both sides are -1 and Substring(0, -1) would throw.
            if (TradedName != "" && (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1))
            {
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }
            // Only the bracket characters are removed; the text inside them stays.
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "");
            // Names containing this marker text keep their digits; all other names lose every
            // digit.
            if (!TradedName.Contains("B1NC41"))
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
            // Removes "from" wherever it occurs, including inside longer words.
            TradedName = TradedName.Replace("from", "");
            // Each pair of spaces becomes one in a single pass, so a run of three spaces becomes
            // two.
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();
            // en-US title-casing capitalises the first letter of each word and leaves words
            // written entirely in capitals unchanged.
            CultureInfo cultureInfo = new CultureInfo("en-US", false);
            TradedName = cultureInfo.TextInfo.ToTitleCase(TradedName);
            return TradedName;
        }

        /// <summary>
        /// load the bulk properties of the assay
        /// </summary>
        /// <param name="lstKeyPos">the updating position of the key in the file</param>
        /// <param name="dicBulkProperty">the Dictionary this function is writing the properties into</param>
        private void LoadBulkProperty(List<int> lstKeyPos, Dictionary<BulkProperty, string> dicBulkProperty)
        {
            // Column 1 holds the label, column 4 the whole-crude value, column 5 the unit and
            // column 6 a second value used for density and some others.
            string label = "";
            int atIndex, lessIndex, degreeIndex;
            BulkProperty bulkProperty;
            // Each odd index k is a whole-crude header row and k+1 the row that ends its block, so
            // rows strictly between them are read.
            for (int k = 1; k < lstKeyPos.Count; k += 2)
            {
                for (int i = lstKeyPos[k] + 1; i < lstKeyPos[k + 1]; i++)
                {
                    if (xls.GetCellValue(i, 1) != null)
                    {
                        label = xls.GetCellValue(i, 1).ToString();
                        // Actual temperature rows carry the temperature of the density row above
                        // them and are read together with it, so they are skipped here.
                        if (!label.Contains("Actual temperature"))
                        {
                            // The simulated distillation part of a block is read by the fourth
                            // scan, so reading this block stops here and moves to the next k.
                            if (label.Contains("Simulated distillation"))
                            {
                                break;
                            }
                            // A Composition heading is followed by indented sub-rows, which this
                            // loop steps over.
                            if (label.Contains("Composition"))
                            {
                                int beginPos;
                                string curLineText;
                                // Keeps advancing while the next label has leading spaces; it
                                // stops at a non-indented label or an empty cell. With the heading
                                // at row 10 and rows 11 and 12 indented, it stops at row 13.
                                do
                                {
                                    beginPos = i = i + 1;
                                    if (xls.GetCellValue(beginPos, 1) != null)
                                    {
                                        label = curLineText = xls.GetCellValue(beginPos, 1).ToString();
                                    }
                                    else
                                    {
                                        label = curLineText = null;
                                    }
                                } while (label != null && !(label.TrimStart().Equals(curLineText)));
                                // Steps back one row so the loop increment lands on the stopping
                                // row and it is processed normally, row 13 in the example above.
                                i--;
                                continue;
                            }

                            bulkProperty = new BulkProperty();
                            // The only density row recorded is the one measured at actual
                            // temperature; other density labels are skipped entirely.
                            if (label.Contains("Density"))
                            {
                                // The temperature for this density is read from the row below: its
                                // unit from column 5 with the degree sign removed, its value from
                                // column 6.
                                if (label.Contains("actual temperature"))
                                {
                                    bulkProperty.Name = "Density";
                                    bulkProperty.Unit = xls.GetCellValue(i, 5).ToString();
                                    bulkProperty.ParameterUnit = xls.GetCellValue(i + 1, 5).ToString().Replace("°", "");
                                    bulkProperty.ParameterValue = xls.GetCellValue(i + 1, 6).ToString().Trim();
                                    bulkProperty.Value = xls.GetCellValue(i, 6).ToString();
                                    // Dictionary.Add throws if an equal key is already present.
                                    dicBulkProperty.Add(bulkProperty, xls.GetCellValue(i, 4).ToString());
                                }
                                // Density rows never go through the generic label parsing below.
                                continue;
                            }
                            atIndex = lessIndex = degreeIndex = -1;
                            // A label such as "Viscosity at 20°C" gives Name "Viscosity",
                            // ParameterValue "20" and ParameterUnit "C"; the first "at " in the
                            // label is the one used.
                            atIndex = label.IndexOf("at ");
                            if (atIndex > -1)
                            {
                                // atIndex - 1 also drops the space before "at".
                                bulkProperty.Name = label.Substring(0, atIndex - 1).Trim();
                                degreeIndex = label.IndexOf("°");
                                if (degreeIndex > -1)
                                {
                                    // Takes the text between "at " and the degree sign as the
                                    // condition value.
                                    bulkProperty.ParameterValue = label.Substring(atIndex + 3, degreeIndex - atIndex - 3).Trim();
                                    bulkProperty.ParameterUnit = label.Substring(degreeIndex + 1, 1).Trim();
                                }
                            }
                            else
                            {
                                bulkProperty.Name = label.Trim();
                            }
                            if (xls.GetCellValue(i, 5) != null)
                            {
                                // Units are normalised by removing the degree sign and spaces and
                                // writing micro as "u".
                                bulkProperty.Unit = xls.GetCellValue(i, 5).ToString().Replace("°", "")
                                                                                     .Replace("µ", "u")
                                                                                     .Replace(" ", "");
                            }
                            if (xls.GetCellValue(i, 6) != null)
                            {
                                string bpValueStr = xls.GetCellValue(i, 6).ToString();
                                // A page footer in the value column means the row is not a
                                // property, so it is not stored.
                                if (bpValueStr.Contains("Page"))
                                {
                                    bulkProperty = null;
                                }
                                else if (bpValueStr.Contains("<"))
                                {
                                    // A value below the limit such as "<0.5" is stored as 0.5 *
                                    // 0.99 = 0.495.
                                    lessIndex = bpValueStr.IndexOf("<");
                                    bulkProperty.Value = (double.Parse(bpValueStr.Substring(lessIndex + 1, bpValueStr.Length - lessIndex - 1), CultureInfo.InvariantCulture) * 0.99).ToString();
                                }
                                else
                                {
                                    bulkProperty.Value = bpValueStr;
                                }
                            }
                            // Properties with no value cell are still stored, with Value unset.
                            if (bulkProperty != null)
                            {
                                if (xls.GetCellValue(i, 4) != null)
                                {
                                    // The whole-crude value from column 4 is the dictionary value;
                                    // an empty cell stores "".
                                    dicBulkProperty.Add(bulkProperty, xls.GetCellValue(i, 4).ToString());
                                }
                                else
                                {
                                    dicBulkProperty.Add(bulkProperty, "");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// verifying that a List is the contents of a valid cut property
        /// </summary>
        /// <param name="lst">a List<object> type data</param>
        /// <returns>True or False</returns>
        private bool isValidProperty(List<object> lst)
        {
            // Index 0 is column 1 and index 1 is column 2; an IBP label in column 2 marks the
            // first row of a distillation block inside a cut table.
            if (lst[1] != null && lst[1].ToString().Contains("IBP")) //verifying that the list is a distillation list
            {
                return true;
            }
            // Rows with no label, table headers, column sub-headers, and report header or footer
            // texts are not properties.
            if (lst[0] == null || lst[0].ToString() == "TEST" || lst[0].ToString().Contains("Actual temperature") ||
                lst[0].ToString().Contains("Composition") || lst[0].ToString().Contains("Statoil ASA") ||
                lst[0].ToString().Contains("Report") || lst[0].ToString().Contains("Gullfaks") ||
                lst[0].ToString().Contains("Page "))
            {
                return false;
            }
            // Decided by the first non-blank cell after column 1: Recovery or Loss rejects the
            // row, any other text accepts it; a row with nothing after its label is rejected.
            for (int i = 1; i < lst.Count; i++)
            {
                if (lst[i] != null)
                {
                    if (lst[i].ToString().Contains("Recovery") || lst[i].ToString().Contains("Loss"))
                    {
                        return false;
                    }
                    if (!lst[i].ToString().TrimEnd().Equals(""))
                    {
                        return true;
                    }
                }
            }
            // Every cell after the label was empty or blank.
            return false;
        }

        /// <summary>
        /// adding current line into cut library
        /// </summary>
        /// <param name="curLineValues">the valid properties of current line</param>
        /// <param name="startCol">the starting column number</param>
        /// <param name="numberOfCuts">cut number of this assay</param>
        /// <param name="numberOfAllCuts">cut number of this assay</param>
        /// <param name="currentBulkProperty">the bulk property of this line</param>
        /// <param name="propertyOfCuts">the result which stores whole of the data</param>
        private void AddCurrentLineIntoCutsLibrary(List<object> curLineValues, int startCol, int numberOfCuts, int numberOfAllCuts, 
                                                   BulkProperty currentBulkProperty, Dictionary<BulkProperty, Dictionary<string, string>> propertyOfCuts)
        {
            // Stores the row's cut values under currentBulkProperty, keyed "P" plus the cut's
            // position in the IBP/FBP lists kept across all cut tables.
            int lessIndex, greaterIndex;
            string cellText;
            // List index j is column j + 1, so this covers the numberOfCuts cut columns starting
            // at startCol.
            for (int j = startCol - 1; j < numberOfCuts + startCol - 1; j++)
            {
                if (curLineValues[j] != null)
                {
                    cellText = curLineValues[j].ToString();
                    if (cellText.Trim().Equals(""))
                    {
                        continue;
                    }
                    lessIndex = cellText.IndexOf("<");
                    greaterIndex = cellText.IndexOf(">");
                    if (lessIndex > -1)
                    {
                        // A "below detection" value such as "<0.5" is stored as 1% under the
                        // limit: 0.5 * 0.99 = 0.495. A value such as ">300" is stored as 1% over:
                        // 300 * 1.01 = 303. The sheet writes the limit with a dot; the result is
                        // written in the current culture like the other cell values, which the
                        // processor then makes culture independent.
                        cellText = (double.Parse(cellText.Substring(lessIndex + 1, cellText.Length - lessIndex - 1), CultureInfo.InvariantCulture) * 0.99).ToString();
                    }
                    if (greaterIndex > -1)
                    {
                        cellText = (double.Parse(cellText.Substring(greaterIndex + 1, cellText.Length - greaterIndex - 1), CultureInfo.InvariantCulture) * 1.01).ToString();
                    }
                    // Equality of BulkProperty keys decides whether rows with the same label, unit
                    // and conditions share one cut dictionary.
                    if (propertyOfCuts.ContainsKey(currentBulkProperty))
                    {
                        try
                        {
                            // Both branches give a zero-based offset from the first cut column (j
                            // - 5 when starting at column 6, j - 6 at column 7), added to the cuts
                            // of earlier tables. With 4 earlier cuts and 3 here, numberOfAllCuts
                            // is 7 and the keys are P4, P5 and P6.
                            if (startCol == 6)
                            {
                                // A key that already exists throws ArgumentException, which is
                                // ignored, so the first value stored for a cut is kept.
                                propertyOfCuts[currentBulkProperty].Add("P" + (numberOfAllCuts - numberOfCuts + (j - 6 + 1)), cellText);
                            }
                            else
                            {
                                propertyOfCuts[currentBulkProperty].Add("P" + (numberOfAllCuts - numberOfCuts + (j - 6)), cellText);
                            }
                        }
                        catch (ArgumentException)
                        { }
                    }
                    else
                    {
                        // First value for this property: a new dictionary of cut values is created
                        // under it.
                        Dictionary<string, string> cutValues = new Dictionary<string, string>();
                        if (startCol == 6)
                        {
                            cutValues.Add("P" + (numberOfAllCuts - numberOfCuts + (j - 6 + 1)), cellText);
                        }
                        else
                        {
                            cutValues.Add("P" + (numberOfAllCuts - numberOfCuts + (j - 6)), cellText);
                        }
                        propertyOfCuts.Add(currentBulkProperty, cutValues);
                    }
                }
            }
        }

        /// <summary>
        ///  load cuts and partial BulkProperty and partial distillation info of assays
        /// </summary>
        /// <param name="lstKeyPos">the updating position of the key in the file</param>
        /// <param name="allCutInfo">the cut classification in the file</param>
        /// <param name="bulkPropertyBelow">the bulk properties in the bottom of file</param>
        /// <param name="distillationInputCuts">the distillation data in the file</param>
        private void LoadCutsAndPartialBulkPropertyAndPartialDistillationInput(List<int> lstKeyPos, CutInfo allCutInfo, Dictionary<BulkProperty, string> bulkPropertyBelow,
                                                                               List<DistCut> distillationInputCuts)
        {
            // Reads each cut table: its cut boundaries, the whole-crude and per-cut values of each
            // property row, and any distillation block inside it.
            int numberOfCuts;
            List<string> FBP = new List<string>();
            List<string> IBP = new List<string>();
            Dictionary<BulkProperty, Dictionary<string, string>> propertyOfCuts = new Dictionary<BulkProperty, Dictionary<string, string>>();
            // True when column 6 is not a cut (empty or a C4 column), so cut data starts at column
            // 7.
            bool startCountingFromSix = true;
            BulkProperty bulkProperty;
            int atIndex, degreeIndex;
            // Odd indexes are TEST header rows and k+1 is the next page marker or the C.N.B.D row
            // that ends the table.
            for (int k = 1; k < lstKeyPos.Count; k += 2)
            {
                numberOfCuts = 0;
                startCountingFromSix = true;
                // The header row holds each cut's initial boiling point and the row below its
                // final boiling point; column 6 counts as a cut only when it is filled and is not
                // C4.
                if (xls.GetCellValue(lstKeyPos[k], 6) != null && !xls.GetCellValue(lstKeyPos[k], 6).ToString().Contains("C4"))
                {
                    numberOfCuts++;
                    IBP.Add(xls.GetCellValue(lstKeyPos[k], 6).ToString());
                    // An end value with "+" is an open-ended cut and is recorded as the literal
                    // "FBP".
                    if (xls.GetCellValue(lstKeyPos[k] + 1, 6).ToString().Contains("+"))
                    {
                        FBP.Add("FBP");
                    }
                    else
                    {
                        FBP.Add(xls.GetCellValue(lstKeyPos[k] + 1, 6).ToString());
                    }
                    startCountingFromSix = false;
                }
                // Further cuts are read from column 7 rightwards until the first empty header
                // cell. For example, 150, 200, 250 over 200, 250, 350+ give three cuts with FBP
                // values 200, 250 and FBP.
                for (int j = 7; xls.GetCellValue(lstKeyPos[k], j) != null; j++)
                {
                    numberOfCuts++;
                    IBP.Add(xls.GetCellValue(lstKeyPos[k], j).ToString());
                    if (xls.GetCellValue(lstKeyPos[k] + 1, j).ToString().Contains("+"))
                    {
                        FBP.Add("FBP");
                    }
                    else
                    {
                        FBP.Add(xls.GetCellValue(lstKeyPos[k] + 1, j).ToString());
                    }
                }
                
                // IBP and FBP grow across tables, so the last numberOfCuts entries belong to this
                // table.
                for (int i = lstKeyPos[k] + 1; i < lstKeyPos[k + 1]; i++)
                {
                    List<object> properties = new List<object>();
                    int startCol = 6;
                    if (startCountingFromSix)
                        startCol = 7;
                    // Reads columns 1 up to the last cut column, so properties[3] is the
                    // whole-crude column 4 and properties[4] the unit column 5.
                    for (int j = 1; j < numberOfCuts + startCol; j++)
                    {
                        properties.Add(xls.GetCellValue(i, j));
                    }
                    if (this.isValidProperty(properties))
                    {
                        //Distillation
                        if (properties[1] != null && properties[1].ToString().Contains("IBP"))
                        {
                            int beginDistillationPos = i;
                            for (int j = startCol; j < startCol + numberOfCuts; j++)
                            {
                                if (xls.GetCellValue(i, j) != null)
                                {
                                    DistCut dCut = new DistCut();

                                    // The temperature unit is the character after the degree sign
                                    // in the column 4 header of the distillation block.
                                    int tempIndex = properties[3].ToString().IndexOf("°");
                                    dCut.TempUnit = properties[3].ToString().Substring(tempIndex + 1, 1);
                                    dCut.Unit = "%";
                                    dCut.CompBasis = "wt %";
                                    dCut.Method = "TBP";
                                    // Column j maps to its entry among this table's cuts at the
                                    // end of the IBP and FBP lists.
                                    dCut.IBP = IBP[IBP.Count - numberOfCuts + (j - startCol)];
                                    dCut.FBP = FBP[FBP.Count - numberOfCuts + (j - startCol)];
                                    // Collects a point for each row from the IBP row down to the
                                    // row whose column 2 has FBP; every row in between needs
                                    // column 2 text and a value in this cut's column.
                                    for (beginDistillationPos = i; !xls.GetCellValue(beginDistillationPos, 2).ToString().Contains("FBP"); beginDistillationPos++)
                                    {
                                        DistPoint distPoint = new DistPoint();
                                        distPoint.Value = xls.GetCellValue(beginDistillationPos, j).ToString();
                                        // The IBP row is 0% yield; other rows take the text before
                                        // "%" in column 2 as the yield.
                                        if (xls.GetCellValue(beginDistillationPos, 2).ToString().Contains("IBP"))
                                        {
                                            distPoint.Yield = "0";
                                        }
                                        else
                                        {
                                            int indexOfPercentChar = xls.GetCellValue(beginDistillationPos, 2).ToString().IndexOf("%");
                                            distPoint.Yield = xls.GetCellValue(beginDistillationPos, 2).ToString().Substring(0, indexOfPercentChar);
                                        }
                                        dCut.lstOfDistPoint.Add(distPoint);
                                    }
                                    //FBP
                                    DistPoint fbpPoint = new DistPoint();
                                    // The loop stops on the FBP row, which becomes the 100% yield
                                    // point.
                                    fbpPoint.Value = xls.GetCellValue(beginDistillationPos, j).ToString();
                                    fbpPoint.Yield = "100";
                                    dCut.lstOfDistPoint.Add(fbpPoint);
                                    distillationInputCuts.Add(dCut);
                                }
                            }
                            // The scan carries on after the FBP row of the distillation block; the
                            // loop's increment moves past it.
                            i = beginDistillationPos;
                        }
                        //Cut property
                        else
                        {
                            bulkProperty = new BulkProperty();
                            string label = properties[0].ToString().Trim();
                            // A PNA or Aromatics heading starts a run of sub-rows named in column
                            // 2, starting with the heading row itself; each becomes its own
                            // property.
                            if (label.Contains("PNA") || label.Contains("Aromatics"))
                            {
                                // Every sub-row is stored in the bulk dictionary with the
                                // whole-crude value of the heading row.
                                string wholeCrudeValue = properties[3].ToString().Trim();
                                while (true)
                                {
                                    bulkProperty = new BulkProperty();
                                    // The run ends at the first row with an empty column 2.
                                    string subRowName = (xls.GetCellValue(i, 2) == null ? null : xls.GetCellValue(i, 2).ToString());
                                    if (subRowName == null)
                                    {
                                        break;
                                    }
                                    else if (subRowName.Contains("Poly") || subRowName.Contains("200") || subRowName.Contains("250"))
                                    {
                                        i++;
                                        continue;
                                    }
                                    bulkProperty.Name = subRowName.Trim();
                                    bulkProperty.Unit = xls.GetCellValue(i, 5).ToString();
                                    // A sub-row already present in the bulk dictionary keeps its
                                    // first value; the catch also ignores a failed Add.
                                    if (!bulkPropertyBelow.ContainsKey(bulkProperty))
                                    {
                                        try
                                        {
                                            bulkPropertyBelow.Add(bulkProperty, wholeCrudeValue);
                                        }
                                        catch (Exception)
                                        { }

                                    }
                                    // The list is refilled from the current sub-row so that row's
                                    // cut values are stored.
                                    properties.Clear();
                                    for (int j = 1; j < numberOfCuts + startCol; j++)
                                    {
                                        properties.Add(xls.GetCellValue(i, j));
                                    }
                                    AddCurrentLineIntoCutsLibrary(properties, startCol, numberOfCuts, FBP.Count, bulkProperty, propertyOfCuts);
                                    i++;
                                }
                                // Steps back to the row with an empty column 2 so the outer loop
                                // increment resumes just after it.
                                i--;
                            }
                            //other cut properties
                            else
                            {
                                string rawLabel = properties[0].ToString();
                                // Density at actual temperature takes its temperature unit from
                                // column 5 of the row below and its value from the first filled
                                // cut column of that row.
                                if (rawLabel.Contains("Density") && rawLabel.Contains("actual temperature"))
                                {
                                    bulkProperty.Name = "Density";
                                    bulkProperty.Unit = xls.GetCellValue(i, 5).ToString();
                                    bulkProperty.ParameterUnit = xls.GetCellValue(i + 1, 5).ToString().Replace("°", "");
                                    for (int j = startCol; j < startCol + numberOfCuts; j++)
                                    {
                                        if (xls.GetCellValue(i + 1, j) != null)
                                        {
                                            bulkProperty.ParameterValue = xls.GetCellValue(i + 1, j).ToString().Trim();
                                            break;
                                        }
                                    }
                                    // Stored in the bulk dictionary only when it is new and the
                                    // whole-crude cell has a value.
                                    if (!bulkPropertyBelow.ContainsKey(bulkProperty) && xls.GetCellValue(i, 4) != null)
                                    {
                                        bulkPropertyBelow.Add(bulkProperty, xls.GetCellValue(i, 4).ToString());
                                    }
                                }
                                else if (rawLabel.Contains("Density") && rawLabel.Contains("25/25"))
                                {
                                    bulkProperty.Name = "Density";
                                    bulkProperty.Unit = xls.GetCellValue(i, 5).ToString();
                                    // Density 25/25 is recorded with the fixed parameter value 25
                                    // and the whole-crude value from column 4.
                                    bulkProperty.ParameterValue = "25";
                                    if (!bulkPropertyBelow.ContainsKey(bulkProperty))
                                    {
                                        string wholeCrudeValue = properties[3].ToString().Trim();
                                        try
                                        {
                                            bulkPropertyBelow.Add(bulkProperty, wholeCrudeValue);
                                        }
                                        catch (Exception)
                                        { }
                                    }
                                }
                                else
                                {
                                    // Label parsing here works as in LoadBulkProperty, except that
                                    // "at " counts only when a degree sign is also present.
                                    atIndex = -1;
                                    degreeIndex = -1;
                                    atIndex = label.IndexOf("at ");
                                    degreeIndex = label.IndexOf("°");
                                    if (atIndex > -1 && degreeIndex > -1)
                                    {
                                        bulkProperty.ParameterValue = label.Substring(atIndex + 3, degreeIndex - atIndex - 3).Trim();
                                        bulkProperty.ParameterUnit = label.Substring(degreeIndex + 1, 1);
                                        bulkProperty.Name = label.Substring(0, atIndex - 1).Trim();
                                    }
                                    else if (degreeIndex > -1)
                                    {
                                        bulkProperty.ParameterUnit = label.Substring(degreeIndex + 1, 1);
                                        if (label.Contains("Nd"))
                                        {
                                            bulkProperty.Name = "Nd";
                                            bulkProperty.ParameterValue = "67";
                                        }
                                        else if (label.Contains("Ash"))
                                        {
                                            bulkProperty.Name = "Ash";
                                            bulkProperty.ParameterValue = "550";
                                        }
                                    }
                                    else
                                    {
                                        bulkProperty.Name = label.Trim();
                                    }
                                    // Unit comes from column 5 with the degree sign removed and
                                    // trimmed.
                                    if (properties[4] != null)
                                    {
                                        bulkProperty.Unit = properties[4].ToString().Replace("°", "").Trim();
                                    }
                                }

                                // Properties not already recorded from the whole-crude tables take
                                // their value from column 4 of this row; an existing entry is left
                                // unchanged.
                                if (!bulkPropertyBelow.ContainsKey(bulkProperty))
                                {
                                    string wholeCrudeValue = properties[3].ToString().Trim();
                                    try
                                    {
                                        bulkPropertyBelow.Add(bulkProperty, wholeCrudeValue);
                                    }
                                    catch (Exception)
                                    {}
                                }
                                // The row's per-cut values are stored whether or not the
                                // whole-crude value was new.
                                AddCurrentLineIntoCutsLibrary(properties, startCol, numberOfCuts, FBP.Count, bulkProperty, propertyOfCuts);
                            }
                        }
                    }
                }
            }
            // The boundary lists hold every table's cuts in order, matching the P indexes used as
            // cut keys.
            allCutInfo.propertyOfCuts = propertyOfCuts;
            allCutInfo.IBP = IBP;
            allCutInfo.FBP = FBP;
        }

        /// <summary>
        /// load light comps and GCInput cut properties
        /// </summary>
        /// <param name="lstKeyPos">the updating position of the key in the file</param>
        /// <param name="bulkLightEndInfo">light comps info</param>
        /// <param name="gcInputCuts">GCInput cut properties</param>
        private void LoadBulkLightEndInfoAndGCInput(List<int> lstKeyPos, BulkLightEndInfo bulkLightEndInfo, List<GCInputCut> gcInputCuts)
        {
            // Cut boundaries come from the first chromatography header row only: initial points on
            // that row and final points on the row below, from column 5 rightwards.
            List<string> FBP = new List<string>();
            List<string> IBP = new List<string>();
            string compBasis = "";
            string unit = "";

            // Stops at the first empty header cell, which sets the number of chromatography cuts.
            for (int j = 5; xls.GetCellValue(lstKeyPos[1], j) != null; j++)
            {
                IBP.Add(xls.GetCellValue(lstKeyPos[1], j).ToString());
                FBP.Add(xls.GetCellValue(lstKeyPos[1] + 1, j).ToString());
            }
            // A header mentioning mass% sets a weight-percent basis; otherwise basis and unit stay
            // empty.
            if (xls.GetCellValue(lstKeyPos[1], 1).ToString().Contains("mass%"))
            {
                compBasis = "wt %";
                unit = "%";
            }
            bulkLightEndInfo.CompBasis = compBasis;

            // Light-end components are read from column 4 of every table, starting three rows
            // below each header and ending at the first empty column-1 cell.
            for (int k = 1; k < lstKeyPos.Count; k += 2)
            {
                for (int i = lstKeyPos[k] + 3; xls.GetCellValue(i, 1) != null; i++)
                {
                    Component comp = new Component();
                    comp.Label = xls.GetCellValue(i, 1).ToString();
                    // A dash in the cell is read as zero; any other text is stored unchanged.
                    if (!xls.GetCellValue(i, 4).ToString().Contains('-'))
                    {
                        comp.Value = xls.GetCellValue(i, 4).ToString();
                    }
                    else
                    {
                        comp.Value = "0";
                    }
                    bulkLightEndInfo.lstOfComponents.Add(comp);
                }
            }

            // Each cut takes its component values from the same column as its boundaries, so the
            // cut from column 5 reads column 5 of every table.
            int cutIndex = 0;
            // Cut cutIndex is read from column cutIndex + 5, the same column its bounds came from.
            int cutColumn = 5;
            while (cutIndex < FBP.Count)
            {
                GCInputCut gcInputCut = new GCInputCut();
                gcInputCut.IBP = IBP[cutIndex];
                gcInputCut.FBP = FBP[cutIndex];
                gcInputCut.CompBasis = compBasis;
                gcInputCut.Unit = unit;

                // Every cut repeats the full component list of all tables, so all cuts list the
                // same labels in the same order.
                for (int k = 1; k < lstKeyPos.Count; k += 2)
                {
                    for (int i = lstKeyPos[k] + 3; xls.GetCellValue(i, 1) != null; i++)
                    {
                        Component comp = new Component();
                        comp.Label = xls.GetCellValue(i, 1).ToString();
                        // A dash is stored as "0" here too.
                        if (!xls.GetCellValue(i, cutColumn).ToString().Contains('-'))
                        {
                            comp.Value = xls.GetCellValue(i, cutColumn).ToString();
                        }
                        else
                        {
                            comp.Value = "0";
                        }
                        gcInputCut.lstOfComponent.Add(comp);
                    }
                }

                // Cuts are added in column order, which fixes the test1, test2 names given when
                // they are written.
                gcInputCuts.Add(gcInputCut);
                cutIndex++;
                cutColumn++;
            }

        }

        /// <summary>
        /// load the distillation data and write into distillationInputCuts
        /// </summary>
        /// <param name="lstKeyPos">the updating position of the key in the file</param>
        private void LoadDistillationInput(List<int> lstKeyPos, List<DistCut> distillationInputCuts)
        {
            // Each block runs from its Simulated Distillation header to the next recorded row
            // inclusive; column 1 holds the yield label and column 5 the temperature.
            string label = "";
            string valueText = "";
            for (int k = 1; k < lstKeyPos.Count; k += 2)
            {
                DistCut distCut = new DistCut();
                // The unit is set to C only when the header mentions °C; otherwise TempUnit keeps
                // its default.
                if ((xls.GetCellValue(lstKeyPos[k], 1)).ToString().Contains("°C"))
                {
                    distCut.TempUnit = "C";
                }
                distCut.CompBasis = "wt %";
                distCut.Unit = "%";
                distCut.Method = "TBP";

                // The end row is included so the final boiling point row becomes the last point.
                for (int i = lstKeyPos[k] + 1; i <= lstKeyPos[k + 1]; i++)
                {
                    int index = -1;
                    // Only text cells are read as labels; empty or numeric column 1 cells give
                    // null and the row is skipped.
                    label = xls.GetCellValue(i, 1) as string;
                    if (label != null)
                    {
                        DistPoint distPoint = new DistPoint();
                        // Initial and final boiling rows give yields 0 and 100; other labels give
                        // the text before "%", and a label without "%" leaves Yield unset.
                        if (label.Contains("Initial"))
                        {
                            distPoint.Yield = "0";
                        }
                        else if (label.Contains("Final"))
                        {
                            distPoint.Yield = "100";
                        }
                        else
                        {
                            index = label.IndexOf("%");
                            if (index > -1)
                            {
                                distPoint.Yield = label.Substring(0, index);
                            }
                        }
                        // A temperature such as "<36" is stored as 36 * 0.99 = 35.64.
                        valueText = xls.GetCellValue(i, 5).ToString();
                        if (valueText.IndexOf("<") > -1)
                        {
                            valueText = valueText.Replace("<", "");
                            distPoint.Value = (double.Parse(valueText, CultureInfo.InvariantCulture) * 0.99).ToString();
                        }
                        else
                        {
                            distPoint.Value = valueText;
                        }
                        distCut.lstOfDistPoint.Add(distPoint);
                    }
                }
                // The first five points collected for each block are dropped, so each block needs
                // at least five labelled rows before its curve data.
                distCut.lstOfDistPoint.RemoveAt(0);
                distCut.lstOfDistPoint.RemoveAt(0);
                distCut.lstOfDistPoint.RemoveAt(0);
                distCut.lstOfDistPoint.RemoveAt(0);
                distCut.lstOfDistPoint.RemoveAt(0);
                // Blocks are appended after the curves taken from the cut tables.
                distillationInputCuts.Add(distCut);
            }
        }


        /// <summary>
        /// write crude data into the XmlDocument
        /// </summary>
        /// <param name="doc">the XmlDocument this function writes data into</param>
        /// <param name="bulkLightEndInfo">light comps info</param>
        /// <param name="gcInputCuts">GCInput cut properties</param>
        /// <param name="distillationInputCuts">the distillation data</param>
        /// <param name="dicBulkProperty">the bulk properties</param>
        /// <param name="allCutInfo">the cuts information</param>
        /// <param name="root">the root node</param>
        private void WriteCrudeIntoXML(XmlDocument doc, BulkLightEndInfo bulkLightEndInfo, List<GCInputCut> gcInputCuts,
                                       List<DistCut> distillationInputCuts, Dictionary<BulkProperty, string> dicBulkProperty,
                                       CutInfo allCutInfo, XmlElement root)
        {
            // Light ends, distillation, bulk properties and cut properties use the shared static
            // writers of the other parser class; only the chromatography section is written here.
            Statoil2LoadAndParse.WriteBulkLightEndInfoIntoXML(bulkLightEndInfo, doc, root);
            // Chromatography cuts use a local writer with cut names and a fixed temperature unit.
            WriteGCInputIntoXML(doc, root, gcInputCuts);
            Statoil2LoadAndParse.WriteDistillationInputIntoXML(distillationInputCuts, doc, root);
            Statoil2LoadAndParse.WriteBulkPropertiesIntoXML(dicBulkProperty, doc, root);
            Statoil2LoadAndParse.WritePropertyOfCutsIntoXML(allCutInfo.propertyOfCuts, allCutInfo.IBP, allCutInfo.FBP, doc, root);
        }

        /// <summary>
        /// write GCInput cut data into the XmlDocument
        /// </summary>
        /// <param name="doc">the XmlDocument this function writes data into</param>
        /// <param name="root">the root node</param>
        /// <param name="gcInputCuts">the GCInput cut properties</param>
        private void WriteGCInputIntoXML(XmlDocument doc, XmlElement root, List<GCInputCut> gcInputCuts)
        {
            // Cuts are appended under the GCInput node of the skeleton, which must already exist.
            XmlNode gcInputNode = root.SelectSingleNode("Crude/GCInput");
            for (int i = 0; i < gcInputCuts.Count; i++)
            {
                XmlNode cutNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
                XmlAttribute attrName = doc.CreateAttribute("Name");
                // Cuts are named by position from 1, so the list order decides each cut's name.
                attrName.Value = "test" + (i + 1).ToString();
                XmlAttribute attrCompBasis = doc.CreateAttribute("CompBasis");
                attrCompBasis.Value = gcInputCuts[i].CompBasis;
                XmlAttribute attrUnit = doc.CreateAttribute("Unit");
                attrUnit.Value = gcInputCuts[i].Unit;
                XmlAttribute attrFBP = doc.CreateAttribute("FBP");
                attrFBP.Value = gcInputCuts[i].FBP;
                XmlAttribute attrIBP = doc.CreateAttribute("IBP");
                attrIBP.Value = gcInputCuts[i].IBP;
                // The temperature unit is always written as C; the cuts carry no unit of their
                // own.
                XmlAttribute attrTempUnit = doc.CreateAttribute("TempUnit");
                attrTempUnit.Value = "C";
                cutNode.Attributes.Append(attrTempUnit);
                cutNode.Attributes.Append(attrName);
                cutNode.Attributes.Append(attrCompBasis);
                cutNode.Attributes.Append(attrUnit);
                cutNode.Attributes.Append(attrFBP);
                cutNode.Attributes.Append(attrIBP);
                // Each component becomes a child element with Value and Label attributes, in the
                // order read.
                foreach (Component comp in gcInputCuts[i].lstOfComponent)
                {
                    XmlNode componentNode = doc.CreateNode(XmlNodeType.Element, "Component", "");
                    XmlAttribute attrValue = doc.CreateAttribute("Value");
                    attrValue.Value = comp.Value;
                    XmlAttribute attrLabel = doc.CreateAttribute("Label");
                    attrLabel.Value = comp.Label;
                    componentNode.Attributes.Append(attrValue);
                    componentNode.Attributes.Append(attrLabel);
                    cutNode.AppendChild(componentNode);
                }
                // Each cut is appended after the ones before it, keeping the column order of the
                // sheet.
                gcInputNode.AppendChild(cutNode);
            }
        }

    }
}
