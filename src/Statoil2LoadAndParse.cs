/*
 * Reads a crude oil assay workbook with FlexCel and fills an XmlDocument, built from a fixed
 * Crudes/Crude template, with the crude's name, whole-crude properties, cut properties,
 * distillation points and light-end components. ProcessFile opens the sheet into the shared xls
 * field and walks down column 1 one section after another. Each scan starts at endPos, the row
 * where the previous scan stopped, and records the key rows that bound its section. Each Load
 * method reads the cells between those rows into small model objects, and a static Write method
 * turns them into nodes under Crude. Bulk properties are gathered in one dictionary over two
 * steps: LoadBulkProperty sets values, then LoadAnalyticalMethod adds method text and writes the
 * whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using FlexCel.XlsAdapter;
using System.Xml;
using System.Globalization;
using System.Linq;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// All Load methods read from xls, and only ProcessFile sets it, so they work only during or
    /// after a ProcessFile call on the same instance.
    /// </summary>
    public class Statoil2LoadAndParse
    {
        /// <summary>
        /// Workbook opened by ProcessFile. Rows and columns passed to GetCellValue start at 1, and
        /// column 1 holds the labels that every section scan searches.
        /// </summary>
        private FlexCel.XlsAdapter.XlsFile xls;

        /// <summary>
        /// Receives the log lines and the progress percentages 15, 30, 45, 60, 80 and 100, reported
        /// as each section is converted.
        /// </summary>
        private ExternalAssayProcessor _extAssayProc;

        /// <summary>
        /// Stores the processor only; no file is opened until ProcessFile runs.
        /// </summary>
        public Statoil2LoadAndParse(ExternalAssayProcessor xAP)
        {
            _extAssayProc = xAP;
        }

        /// <summary>
        ///          Load the Excel file and get the data then write to XML 
        /// </summary>
        /// <param name="ifname"></FileName>
        /// <returns></XMLdoc>
        public void ProcessFile(string ifName, ref XmlDocument XMLdoc)
        {
            // Reset first, so a failed open leaves xls null rather than holding a workbook from an
            // earlier call.
            xls = null;

            try
            {
                // Only a COMException starts the retry loop below; any other exception from
                // opening goes straight to the caller.
                xls = new FlexCel.XlsAdapter.XlsFile(ifName);
                xls.ActiveSheet = 1;     // get second sheet
            }
            catch (COMException)
            {
                // A COMException on the first open starts a retry loop. It yields the thread
                // between attempts and gives up on the fourth failure in the loop, after showing
                // the message and rethrowing.
                int failedRetries = 0;
                bool retry = true;
                while (retry)
                {
                    // Gives up the rest of the time slice to another ready thread before each new
                    // attempt. There is no fixed delay, so attempts can follow each other quickly.
                    Thread.Yield();
                    try
                    {
                        xls = new FlexCel.XlsAdapter.XlsFile(ifName);
                        xls.ActiveSheet = 1;     // get second sheet
                        retry = false;
                    }
                    catch (COMException ex_sub)
                    {
                        retry = true;
                        failedRetries++;
                        // Only failed retries count. The first failure, outside this loop, is
                        // not counted, so the file is opened at most five times in all.
                        if (failedRetries > 3)
                        {
                            // The message service shows the text first. The caller then receives a
                            // new COMException that carries the same message.
                            BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(ex_sub.Message);
                            throw new COMException(ex_sub.Message);
                        }
                    }
                }
            }

            //create new xmldocument
            if (XMLdoc == null)
            {
                // A caller may pass null and get the new document back through the ref parameter.
                // A document that is passed in is reused, and LoadXml below discards whatever it
                // held.
                XMLdoc = new XmlDocument();
            }
            // The template supplies every node the writers later look up by path: Crude for the
            // name attributes and the Cut node, BulkLightEndInfo for light ends, BulkProperty for
            // whole-crude properties and DistillationInput for distillation cuts. All of its
            // attributes start empty except AssayType and InputLightEnds.
            XMLdoc.LoadXml("<Crudes><Crude Region=\"\" Country=\"\" AssayID=\"\" Name=\"\" TradedName=\"\">"
                + "<InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo>"
                + "<BulkLightEndInfo LightEndPercentage=\"\" InputLightEnds=\"True\" CompBasis=\"\"></BulkLightEndInfo>"
                + "<BulkProperty></BulkProperty><DistillationInput></DistillationInput></Crude></Crudes>");

            XmlElement root;
            // root is the Crudes element. Every writer receives it and selects Crude or a child of
            // Crude from it.
            root = XMLdoc.DocumentElement;

            int i = 0;

            //the integer used to control the restart point of 'for' loop
            int restartPos = 0;
            //the integer is used to indicate when to stop reading this file and parser other area
            int endPos = 1;
            string cellValue = "";
            // Collects the boundary rows of the cut, distillation and analytical sections in turn,
            // and is cleared between them. Loaders read it in pairs starting at index 1:
            // keyPosBreaks[j] is a zone's heading row and keyPosBreaks[j + 1] the row that closes
            // it. Index 0 only opens the first zone.
            List<int> keyPosBreaks = new List<int>();

            // To indicate whether the some region has found
            bool foundArea = false;

            // Stops at the first column-1 cell containing the case-sensitive marker, so endPos
            // becomes the row just below it. Every later section is searched only from there down.
            for (i = endPos; i < xls.RowCount; i++)
            {
                //find the key to start
                if (xls.GetCellValue(i, 1) != null && xls.GetCellValue(i, 1).ToString().Contains("CRUDE OIL ASSAY"))
                {
                    i = i + 1;
                    endPos = i;
                    foundArea = true;
                    break;
                }
            }

            // No this type area, remove it
            if (!foundArea)
            {
                // Without the marker the document is emptied instead of being left as the
                // template, and no XML declaration is added, so the caller gets a document with no
                // nodes.
                XMLdoc.RemoveAll();
                return;
            }


            // The first non-empty column-1 cell below the marker is the crude name. Å and ø are
            // replaced before the text is stored as Name and passed to getTradedName, so both
            // attributes carry the replaced text. If no such cell exists, both attributes stay
            // empty and endPos does not move.
            for (i = endPos; i < xls.RowCount; i++)
            {
                if (xls.GetCellValue(i, 1) != null)
                {
                    XmlAttributeCollection crudeAttributes = root.SelectSingleNode("Crude").Attributes;
                    crudeAttributes["Name"].Value = xls.GetCellValue(i, 1).ToString().Replace('Å', 'A').Replace('ø','o');
                    crudeAttributes["TradedName"].Value = getTradedName(xls.GetCellValue(i, 1).ToString().Replace('Å', 'A').Replace('ø', 'o'));
                    i = i + 1;
                    endPos = i;
                    break;
                }
            }

            _extAssayProc.LogFile.AddLine("converted assay general info...");
            _extAssayProc.UpdateParsingProgress(15);

            // Load bulk properties
            restartPos = 0;
            // The dictionary is written to XML only by LoadAnalyticalMethod. If that step does not
            // run, the bulk properties read here never reach the document.
            int sectionEndPos = 0;
            Dictionary<BulkProperty, string> dicBulkProperty = new Dictionary<BulkProperty, string>();
            // when to stop reading this file and parser other area
            for (i = endPos; i < xls.RowCount; i++)
            {
                cellValue = null;
                if (xls.GetCellValue(i, 1) != null)
                {
                    cellValue = xls.GetCellValue(i, 1).ToString();
                }
                if (cellValue != null && !cellValue.Equals(""))
                {
                    // Only the last such header before the stop row counts, because restartPos is
                    // overwritten on every match.
                    if (cellValue.Contains("Analysis of the whole crude:"))
                    {
                        restartPos = i;
                    }
                    // The bulk section ends at the first row whose upper-cased text contains both
                    // ND and DETECTABLE. That row also becomes endPos, where the cut-table scan
                    // starts.
                    if (cellValue.ToString().ToUpperInvariant().Contains("ND") && cellValue.ToString().ToUpperInvariant().Contains("DETECTABLE"))
                    {
                        sectionEndPos = endPos = i;
                        break;
                    }
                }
            }

            // Both rows are required, and the header has to come before the stop row because the
            // scan breaks there. Otherwise the document is emptied and the run ends, as when the
            // assay marker is missing.
            if (restartPos > 0 && sectionEndPos > 0)
            {
                // LoadBulkProperty reads the rows strictly between the header and the stop row.
                LoadBulkProperty(restartPos, sectionEndPos, dicBulkProperty);
            }
            else
            {
                XMLdoc.RemoveAll();
                return;
            }

            _extAssayProc.UpdateParsingProgress(30);

            
            restartPos = 0;
            sectionEndPos = 0;
            // bTableFound records that a Fraction row has appeared since the last Table row, and
            // bHeadFound that a Metals Analysis row has. Every Table row resets both.
            bool bTableFound = false;
            bool bHeadFound = false;

            for (i = endPos; i < xls.RowCount; i++)
            {
                cellValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();

                if (cellValue != null)
                {
                    if (cellValue.Contains("Table")) // find "Table (Yates/Chu...)" / "Table 2.5Metals Analysis"
                    {
                        // A Table row with no Fraction row since the previous Table row ends the
                        // cut section, but only once more than two breaks exist. The last break,
                        // the Table row that closed the final cut table, becomes endPos for the
                        // distillation scan. Before that count is reached, such a row is simply
                        // recorded.
                        if (!bTableFound && keyPosBreaks.Count > 2) // has found table before
                        {
                            endPos = keyPosBreaks.Last();
                            break;
                        }

                        // When a Metals Analysis row has appeared since the previous Table row,
                        // this Table row replaces the last recorded break instead of adding a new
                        // one, so the break count stays the same.
                        if (bHeadFound)
                        {
                            keyPosBreaks.RemoveAt(keyPosBreaks.Count - 1);
                            keyPosBreaks.Add(i);
                        }
                        else
                        {
                            keyPosBreaks.Add(i);
                        }
                        bTableFound = false;
                        bHeadFound = false;
                    }

                    // This test runs after the Table handling, so a single row such as "Table
                    // 2.5Metals Analysis" both records a break and sets bHeadFound for the next
                    // Table row.
                    if (cellValue.Contains("Metals Analysis"))
                    {
                        bHeadFound = true;
                    }

                    // Only the first Fraction row after a Table row is recorded. It is that cut
                    // table's heading row, and LoadCuts reads the cut boundaries from its columns.
                    if (cellValue.Contains("Fraction"))
                    {
                        if (bTableFound == false)
                        {
                            keyPosBreaks.Add(i);
                            bTableFound = true;
                        }
                    }

                }

            }

            // LoadCuts needs at least one full Table, Fraction, Table triple. If the scan reaches
            // the end of the sheet without breaking, endPos keeps the value it had after the bulk
            // section.
            if (keyPosBreaks.Count > 2)
                LoadCuts(keyPosBreaks, XMLdoc, root);
            

            _extAssayProc.UpdateParsingProgress(45);
            _extAssayProc.LogFile.AddLine("converted cut properties info...");

            keyPosBreaks.Clear();
            // The same pairing is used for distillation. foundZone starts true, so the first Table
            // row, normally the endPos row where the cut scan stopped, is recorded as index 0.
            // Each DISTILLATION row opens a zone and the next Table row closes it. A Table row
            // with no DISTILLATION row since the previous one ends the scan at the last recorded
            // break.
            bool foundZone = true;
            for (i = endPos; i < xls.RowCount; i++)
            {
                cellValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();

                if (cellValue != null && !cellValue.Equals(""))
                {
                    if (cellValue.Contains("Table")) // find "Table (Yates/Chu...)"
                    {
                        if (foundZone == false)
                        {
                            endPos = keyPosBreaks.Last();
                            break;
                        }
                        keyPosBreaks.Add(i);
                        foundZone = false;
                    }

                    // A row that holds both Table and DISTILLATION closes the previous zone and
                    // opens a new one, so it is recorded twice.
                    if (cellValue.Contains("DISTILLATION"))
                    {
                        keyPosBreaks.Add(i);
                        foundZone = true;
                    }
                }
            }
            
            // With two or fewer breaks there is no complete zone, and DistillationInput stays
            // empty.
            if (keyPosBreaks.Count > 2)
            {
                loadDistillationYeild(keyPosBreaks, XMLdoc, root);
            }
            else
            {
                i = endPos;
            }
            _extAssayProc.UpdateParsingProgress(60);
            _extAssayProc.LogFile.AddLine("converted distillation info...");


            // Load light ends
            restartPos = 0;
            sectionEndPos = 0;
            // As in the bulk section, the header is the last COMPOSITIONAL ANALYSIS row before the
            // first TOTAL row. The TOTAL row becomes both the section end and endPos for the
            // analytical scan, even when no header was found.
            for (i = endPos; i < xls.RowCount; i++)
            {
                cellValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();

                if (cellValue != null && !cellValue.Equals(""))
                {
                    if (cellValue.Contains("COMPOSITIONAL ANALYSIS"))
                    {
                        restartPos = i;
                    }
                    if (cellValue.Contains("TOTAL"))
                    {
                        sectionEndPos = endPos = i;
                        break;
                    }
                }
            }

            // LoadBulkLightEndInfo reads from the row after the header down to the TOTAL row.
            // Without both rows, BulkLightEndInfo keeps only its template attributes.
            if (restartPos > 0 && sectionEndPos > 0)
            {
                LoadBulkLightEndInfo(restartPos, sectionEndPos, XMLdoc, root);
            }
            else
            {
                i = endPos;
            }
            _extAssayProc.UpdateParsingProgress(80);
            _extAssayProc.LogFile.AddLine("converted light ends info...");

            // Bulk And Distillation data is ready, then load Analytical property
            keyPosBreaks.Clear();
            // Same pairing as the distillation scan, with TEST rows opening the zones that hold
            // the method rows.
            foundZone = true;
            for (i = endPos; i < xls.RowCount; i++)
            {
                cellValue = xls.GetCellValue(i, 1) == null ? null : xls.GetCellValue(i, 1).ToString();

                if (cellValue != null && !cellValue.Equals(""))
                {
                    if (cellValue.Contains("Table")) // find "Table (Yates/Chu...)"
                    {
                        if (foundZone == false)
                        {
                            endPos = keyPosBreaks.Last();
                            break;
                        }
                        keyPosBreaks.Add(i);
                        foundZone = false;
                    }

                    if (cellValue.Contains("TEST"))
                    {
                        keyPosBreaks.Add(i);
                        foundZone = true;
                    }
                }
            }
            
            // If the sheet runs out while a TEST zone is still open, the loop ends with i equal to
            // RowCount, and that value closes the last zone. Example: breaks [40, 42], where row
            // 40 is a Table row and row 42 a TEST row with no Table row after it, become [40, 42,
            // RowCount].
            if (i >= xls.RowCount && foundZone)
            {
                keyPosBreaks.Add(i);
            }

            if (keyPosBreaks.Count > 2)
            {
                // This call also writes dicBulkProperty, including the values LoadBulkProperty
                // gathered.
                LoadAnalyticalMethod(keyPosBreaks, dicBulkProperty, XMLdoc, root);
            }
            else
            {
                i = endPos;
            }
            _extAssayProc.UpdateParsingProgress(100);
            _extAssayProc.LogFile.AddLine("converted whole crude properties info...");

            // add declaration
            XmlDeclaration xmldec = XMLdoc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");

            // The declaration goes before the Crudes element, so it becomes the first node. The
            // early returns that empty the document never reach this point.
            XMLdoc.InsertBefore(xmldec, root);            
        }

        /// <summary>
        /// Original traded name might "DEBA - Egina 3", it will be "Egina" after convert
        /// </summary>
        /// <param name="TradedName" origianl>Origianl traded name</param>
        /// <returns>String tradedname</returns>
        private string getTradedName(string TradedName)
        {
            // Remove 'A' in the traded name
            if (TradedName != "" && (TradedName.LastIndexOf("A") == (TradedName.Length - 1) || TradedName.LastIndexOf("B") == (TradedName.Length -1)))
            {
                // Only the final character is tested, so any name ending in A or B loses it,
                // whatever comes before it. A name ending in a space keeps its letter, because
                // trimming happens later.
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }

            // Before the numbers and the string'from' is the traded name.
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "");
            // Names containing the literal checked here keep all their digits. Every other name
            // loses each digit 0 to 9 wherever it stands.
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
            // "from" is removed case-sensitively wherever it occurs, even inside a longer word.
            // The double-space pass runs once, so three spaces become two.
            TradedName = TradedName.Replace("from", "");
            TradedName = TradedName.Replace("  ", " ");
            
            // Trim the space at the end
            TradedName = TradedName.Trim();
            // Set the first character to captial
            TradedName = new System.Globalization.CultureInfo("en-US", false).TextInfo.ToTitleCase(TradedName);

            // Example: "heavy blend (2)B" drops the final B, loses its parentheses and digit to
            // become "heavy blend ", then is trimmed and title-cased to "Heavy Blend". ToTitleCase
            // leaves words written fully in capitals unchanged, so an all-capitals name stays that
            // way.
            return TradedName;
        }

        /// <summary>
        /// Decides whether a cut-table row holds data. The label cell must be present and not
        /// exactly "Fraction", and at least one later cell, unit or value, must hold non-blank
        /// text. A list with only a label returns false.
        /// </summary>
        private bool isValidProperty(List<Object> lst)
        {
            if (lst[0] == null || lst[0].ToString() == "Fraction")
            {
                return false;
            }

            for (int i = 1; i < lst.Count; i++)
            {
                if (lst[i] != null && (!(lst[i]).ToString().Trim().Equals("")))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects per-cut property values from every cut table marked in keyPosBreaks and writes
        /// them all with a single call at the end. Boundaries from every table go into one IBP list
        /// and one FBP list, so cut numbers continue across tables. Each value is stored under a
        /// key P&lt;n&gt; that gives its overall cut index.
        /// </summary>
        private void LoadCuts(List<int> keyPosBreaks, XmlDocument doc, XmlElement root)
        {
            int row;
            string cellText;
            int atIndex, degreeIndex, operatorIndex, separatorIndex;
            int cutCount = 0;

            // Keyed by BulkProperty, so two rows share one entry only if BulkProperty's own
            // equality treats them as equal. The inner dictionary maps a P key to the value text.
            Dictionary<BulkProperty, Dictionary<string, string>> cutInfo = new Dictionary<BulkProperty, Dictionary<string, string>>();
            List<String> lstFBP = new List<string>();
            List<String> lstIBP = new List<string>();

            // Pairs start at index 1: keyPosBreaks[j] is the Fraction heading row and
            // keyPosBreaks[j + 1] the Table row that follows the table.
            for (int j = 1; j < keyPosBreaks.Count; j = j + 2)
            {
                cutCount = 0;
                // Reads cut headings from column 3 rightwards until the first blank cell. Every
                // non-blank heading counts as a cut, even one with neither '-' nor '+', which adds
                // no boundary to the lists.
                for (int colIndex = 3; ; colIndex++)
                {
                    cellText = xls.GetCellValue(keyPosBreaks[j], colIndex) == null ? null : xls.GetCellValue(keyPosBreaks[j], colIndex).ToString();
                    if (cellText == null || cellText.Trim().Equals(""))
                    {
                        break;
                    }
                    cutCount++;
                    if (cellText.Contains('-')) // 53.9 - 82.2
                    {
                        // The text on each side of the first dash becomes IBP and FBP without
                        // trimming, so "53.9 - 82.2" stores "53.9 " and " 82.2". The dash test
                        // runs first, so a heading with both signs is read as a range.
                        separatorIndex = cellText.IndexOf('-');
                        lstIBP.Add(cellText.Substring(0, separatorIndex));
                        lstFBP.Add(cellText.Substring(separatorIndex + 1, cellText.Length - separatorIndex - 1));
                        continue;
                    }
                    if (cellText.Contains('+')) // 771.1+
                    {
                        // An open-ended last cut such as "771.1+" stores 771.1 as its IBP and the
                        // literal FBP as its end.
                        separatorIndex = cellText.IndexOf('+');
                        lstIBP.Add(cellText.Substring(0, separatorIndex));
                        lstFBP.Add("FBP");
                        continue;
                    }
                }
                //First row key position is headline in excel,next is the real data position.
                for (row = keyPosBreaks[j] + 1; row < keyPosBreaks[j + 1]; row++)
                {
                    // Data rows lie strictly between the heading row and the closing Table row.
                    List<object> rowCells = new List<object>();
                    // The row is read from column 1 up to the last cut column. rowCells[0] is
                    // the name, rowCells[1] the unit and rowCells[2..] the cut values.
                    for (int i = 1; i < cutCount + 3; i++)
                    {
                        rowCells.Add(xls.GetCellValue(row, i));
                    }

                    if (isValidProperty(rowCells))
                    {
                        cellText = rowCells[0].ToString().Trim(); // get property name
                        // Dont get the the  cut Density info
                        if (cellText.Contains("D445")) continue;
  
                        BulkProperty cutProperty = new BulkProperty();
                        atIndex = -1;
                        degreeIndex = -1;
                        operatorIndex = -1;
                        // Example: "Viscosity at 50°C" has "at " at index 10 and '°' at 15. That
                        // gives ParameterValue "50", ParameterUnit "C" and Name "Viscosity". The
                        // name stops one character before "at ", which drops the space, and the
                        // unit takes only the single character after the degree sign.
                        atIndex = cellText.IndexOf("at ");
                        // exist parameter
                        if (atIndex > -1)
                        {
                            degreeIndex = cellText.IndexOf("°");
                            if (degreeIndex > -1)
                            {
                                // UPM-12164 Not read "Iodine Number/ Penetration" xml correctly
                                if (cellText.Contains("Penetration") == false)
                                {
                                    // Rows naming Penetration still have their name cut at "at "
                                    // but get no parameter, even when a degree sign follows.
                                    cutProperty.ParameterValue = cellText.Substring(atIndex + 3, degreeIndex - atIndex - 3);
                                    cutProperty.ParameterUnit = cellText.Substring(degreeIndex + 1, 1);
                                }
                            }

                            cutProperty.Name = cellText.Substring(0, atIndex - 1).Trim();
                        }
                        else
                        {
                            // Stars count only after the first character. The double star is
                            // tested first because "**" also contains "*". Each suffix gives the
                            // starred row a name different from the plain one.
                            if (cellText.IndexOf("**") > 0)
                            {
                                cellText = cellText.Replace("**", "").Trim();
                                cellText += "_NewMethod";
                            }
                            else if (cellText.IndexOf("*") > 0)
                            {
                                cellText = cellText.Replace("*", "").Trim();
                                cellText += "_EN228";
                            }
                            // A mass% or volume% note sets the unit, but the unit column below
                            // replaces it whenever column 2 has text. The note itself stays in the
                            // name.
                            if (cellText.Contains("mass%"))
                            {
                                int unitIndex = cellText.IndexOf("mass%");
                                cutProperty.Unit = "wt %";
                                string temp = cellText.Substring(0, unitIndex - 1);
                            }
                            if (cellText.Contains("volume%"))
                            {
                                int unitIndex = cellText.IndexOf("volume%");
                                cutProperty.Unit = "vol %";
                                string temp = cellText.Substring(0, unitIndex - 1);
                            }
                            // Commas are removed from the name only in this branch; names split at
                            // "at " keep theirs.
                            cutProperty.Name = cellText.Replace(",","").Trim();
                        }

                        // convert 2nd column - unit
                        double unitFactor = 1;
                        if (rowCells[1] != null)
                        {
                            // Values in µg/kg become wt %: 1 µg/kg is 1e-9 of the mass, which is
                            // 1e-7 percent, so 250 µg/kg is stored as 2.5E-05.
                            if (rowCells[1].ToString().Contains("µg/kg"))
                            {
                                cutProperty.Unit = "wt %";
                                unitFactor = Math.Pow(10, -7);
                            }
                            else if (rowCells[1].ToString().Contains("0.1mm") || rowCells[1].ToString().Contains("0,1mm"))
                            {
                                // Tenths of a millimetre become millimetres, so 85 is stored as
                                // 8.5.
                                cutProperty.Unit = "mm";
                                unitFactor = Math.Pow(10, -1);
                            }
                           else
                                cutProperty.Unit = rowCells[1].ToString().Trim();
                        }
                        
                        // write info in the correct array position
                        for (int i = 2; i < cutCount + 2; i++)
                        {
                            // rowCells[i] is the value for the cut whose heading is in column i +
                            // 1.
                            if (rowCells[i] != null)
                            {
                                cellText = rowCells[i].ToString();
                                if (!cellText.Trim().Equals("") && !cellText.Trim().Equals("1)") && !cellText.Trim().Equals("(1)") && !cellText.Trim().Equals("NES") && !cellText.Trim().Equals("SD")) // not logged
                                {
                                    cellText = cellText.Replace("*", "");
                                    // The decimal separator is changed to the current culture's,
                                    // because Double.Parse below uses that culture. Under a
                                    // culture whose separator is neither '.' nor ',', the text is
                                    // left as it is.
                                    NumberFormatInfo f = CultureInfo.CurrentCulture.NumberFormat;
                                    if (f.NumberDecimalSeparator == ".")
                                    {
                                        cellText = cellText.Replace(",", ".");
                                    }
                                    else if (f.NumberDecimalSeparator == ",")
                                    {
                                        cellText = cellText.Replace(".", ",");
                                    }
                                    // Remove the mass fraction of UOP K in the value
                                    if (cellText.Contains("("))
                                    {
                                        cellText = cellText.Substring(0, cellText.IndexOf("("));
                                    }
                                    // "<=" and ">=" are tested before '<' and '>' because they
                                    // contain them. The operator is dropped and the bound itself
                                    // is stored, scaled only when a unit factor applies.
                                    if(cellText.Contains("<="))
                                    {
                                        operatorIndex = cellText.IndexOf("<=");
                                        // Dont convert the value if unit is °F
                                        if (unitFactor == 1)
                                            cellText = Double.Parse(cellText.Substring(operatorIndex+2, cellText.Length - operatorIndex - 2)).ToString();
                                        else
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 2, cellText.Length - operatorIndex - 2)) * unitFactor).ToString();
                                    }
                                    else if (cellText.Contains(">="))
                                    {
                                        operatorIndex = cellText.IndexOf(">=");
                                        // Dont convert the value if unit is °F
                                        if (unitFactor == 1)
                                            cellText = Double.Parse(cellText.Substring(operatorIndex + 2, cellText.Length - operatorIndex - 2)).ToString();
                                        else
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 2, cellText.Length - operatorIndex - 2)) * unitFactor).ToString();
                                    }
                                    else if (cellText.Contains("<"))
                                    {
                                        // A strict bound is moved just inside the limit, and any
                                        // unit factor is applied as well: "<0.5" becomes 0.495 and
                                        // ">10" becomes 10.1.
                                        operatorIndex = cellText.IndexOf("<");
                                        if (unitFactor == 1)
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 1, cellText.Length - operatorIndex - 1)) * 0.99).ToString();
                                        else
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 1, cellText.Length - operatorIndex - 1)) * 0.99 * unitFactor).ToString();
                                    }
                                    else if (cellText.Contains(">"))
                                    {
                                        operatorIndex = cellText.IndexOf(">");
                                        if (unitFactor == 1)
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 1, cellText.Length - operatorIndex - 1)) * 1.01).ToString();
                                        else
                                            cellText = (Double.Parse(cellText.Substring(operatorIndex + 1, cellText.Length - operatorIndex - 1)) * 1.01 * unitFactor).ToString();
                                    }
                                    else if (cellText.Replace(" ", "").Equals("N.A.") || cellText.Replace(" ", "").Equals("ND") || cellText.Replace(" ", "").Equals("N.E.S."))
                                    {
                                        // These markers clear the value, and an empty value is not
                                        // stored below.
                                        cellText = "";
                                    }
                                    else if (!cellText.Equals("") && unitFactor != 1)
                                    {
                                        // Plain numbers are parsed only when a factor applies.
                                        // With factor 1 the text is kept as written, apart from
                                        // the separator and star changes above.
                                        cellText = (Double.Parse(cellText.Substring(0, cellText.Length)) * unitFactor).ToString(); // cut yield
                                    }

                                    // Value range. A number written with an exponent, such as
                                    // "5E-06", is not a range.
                                    if (cellText.IndexOf("-") > 0 && !cellText.Contains("E-"))
                                    {
                                        // A value range is stored as its width, upper minus lower,
                                        // so "10-12" gives 2. A leading minus sign sits at index 0
                                        // and is not treated as a range.
                                        int dashIndex = cellText.IndexOf("-");

                                        if (unitFactor == 1)
                                            cellText = (Double.Parse(cellText.Substring(dashIndex + 1, cellText.Length - dashIndex - 1)) - Double.Parse(cellText.Substring(0, dashIndex))).ToString();
                                        else
                                            cellText = ((Double.Parse(cellText.Substring(dashIndex + 1, cellText.Length - dashIndex - 1)) - Double.Parse(cellText.Substring(0, dashIndex))) * unitFactor).ToString();
                                    }

                                    if (!cellText.Equals(""))
                                    {
                                        // write into XML
                                        if (cutInfo.ContainsKey(cutProperty))
                                        {
                                            try
                                            {
                                                // The P index is global. When every heading held a
                                                // boundary: a first table of 3 cuts makes
                                                // lstFBP.Count 3, and i from 2 to 4 gives P0 to P2.
                                                // A second table of 4 cuts raises the count to 7, so
                                                // i = 2 gives 7 - 4 + 0 = P3. A repeated key throws
                                                // here and the first value is kept.
                                                cutInfo[cutProperty].Add("P" + (lstFBP.Count - cutCount + i - 2), cellText);
                                            }
                                            catch (ArgumentException)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            Dictionary<string, string> dicProValue = new Dictionary<string, string>();
                                            dicProValue.Add("P" + (lstFBP.Count - cutCount + i - 2), cellText);
                                            cutInfo.Add(cutProperty, dicProValue);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every table is written at once, after the last pair has been read.
            WritePropertyOfCutsIntoXML(cutInfo, lstIBP, lstFBP, doc, root);
        }

        /**
         * This function is used to write property of cuts into XML file.
         * 
         * parameter: cutProperties cut properties list,
         *            IBP list,
         *            FBP list,
         *            XMLDocument object,
         *            XML Element object
         * 
         * */
        public static void WritePropertyOfCutsIntoXML(Dictionary<BulkProperty, Dictionary<string, string>> cutInfo, List<String>IBP, List<String> FBP, XmlDocument doc, XmlElement root)
        {
            // The cut count comes from FBP, and IBP is read at the same index. LoadCuts always
            // adds to the two lists together, so they have equal length.
            int cutNumber = FBP.Count;
            XmlNode oilminerNode = root.SelectSingleNode("Crude");

            // One Cut element holds everything. Its attributes P0..Pn-1 name the cuts Cut1..Cutn.
            // It has IBP and FBP children whose P children give each cut's boundaries with unit C,
            // followed by one element per property.
            XmlNode cutParentNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");

            XmlAttribute paramUnitAttr = doc.CreateAttribute("ParameterUnit");
            paramUnitAttr.Value = "";
            XmlAttribute paramValueAttr = doc.CreateAttribute("ParameterValue");
            paramValueAttr.Value = "";
            XmlAttribute unitAttr = doc.CreateAttribute("Unit");
            unitAttr.Value = "C";
            
            XmlNode IBPNode = doc.CreateNode(XmlNodeType.Element, "IBP", "");
            IBPNode.Attributes.Append(paramUnitAttr);
            IBPNode.Attributes.Append(paramValueAttr);
            IBPNode.Attributes.Append(unitAttr); 
            
            // New attribute objects are made for FBP, because each XmlAttribute belongs to the
            // single element it was appended to.
            paramUnitAttr = doc.CreateAttribute("ParameterUnit");
            paramUnitAttr.Value = "";
            paramValueAttr = doc.CreateAttribute("ParameterValue");
            paramValueAttr.Value = "";
            unitAttr = doc.CreateAttribute("Unit");
            unitAttr.Value = "C";

            XmlNode FBPNode = doc.CreateNode(XmlNodeType.Element, "FBP", "");
            FBPNode.Attributes.Append(paramUnitAttr);
            FBPNode.Attributes.Append(paramValueAttr);
            FBPNode.Attributes.Append(unitAttr);
            
            // Example: with FBP ["82.2", "FBP"], the Cut node gets P0="Cut1" and P1="Cut2". IBP/P1
            // holds the second cut's start and FBP/P1 the literal FBP.
            for (int i = 1; i <= cutNumber; i++)
            { 
                XmlAttribute cutName = doc.CreateAttribute("P"+(i-1));
                cutName.Value = "Cut" + i;

                cutParentNode.Attributes.Append(cutName);

                XmlNode ibpValueNode = doc.CreateNode(XmlNodeType.Element, "P" + (i - 1), "");
                ibpValueNode.InnerText = IBP[i - 1];
                IBPNode.AppendChild(ibpValueNode);

                XmlNode fbpValueNode = doc.CreateNode(XmlNodeType.Element, "P" + (i - 1), "");
                fbpValueNode.InnerText = FBP[i - 1];
                FBPNode.AppendChild(fbpValueNode);
            }

            // Cut is appended after the template's children, so it follows DistillationInput
            // inside Crude. IBP, FBP and the property nodes added after this still show up in the
            // document, because the node is already attached.
            oilminerNode.AppendChild(cutParentNode);
            cutParentNode.AppendChild(IBPNode);
            cutParentNode.AppendChild(FBPNode);

            
            foreach (BulkProperty cutPropertyKey in cutInfo.Keys)
            {
                // The property name becomes the element name: spaces turn into underscores, and
                // parentheses, stars and percent signs are dropped. For example, "Sulphur (total)
                // %" becomes "Sulphur_total_". Any other character passes to CreateNode unchanged.
                string cutPropertyName = cutPropertyKey.Name;
                if (cutPropertyName.Contains(" "))
                {
                    cutPropertyName = cutPropertyName.Replace(" ", "_");
                }
                if (cutPropertyName.Contains(")"))
                {
                    cutPropertyName = cutPropertyName.Replace(")", "");
                }
                if (cutPropertyName.Contains("("))
                {
                    cutPropertyName = cutPropertyName.Replace("(", "");
                }
                if (cutPropertyName.Contains("*"))
                {
                    cutPropertyName = cutPropertyName.Replace("*", "");
                }
                if (cutPropertyName.Contains("%"))
                {
                    cutPropertyName = cutPropertyName.Replace("%", "");
                }

                XmlNode cutPropertyNode = doc.CreateNode(XmlNodeType.Element, cutPropertyName, "");
                // write extra attribute
                paramUnitAttr = doc.CreateAttribute("ParameterUnit");
                paramUnitAttr.Value = cutPropertyKey.ParameterUnit;
                paramValueAttr = doc.CreateAttribute("ParameterValue");
                paramValueAttr.Value = cutPropertyKey.ParameterValue;
                unitAttr = doc.CreateAttribute("Unit");
                // The degree sign is stripped from the unit here, so "°C" taken from the unit
                // column is written as "C".
                unitAttr.Value = cutPropertyKey.Unit.Replace("°", "");

                cutPropertyNode.Attributes.Append(paramUnitAttr);
                cutPropertyNode.Attributes.Append(paramValueAttr);
                cutPropertyNode.Attributes.Append(unitAttr);

                // P children appear in the order their values were added, which follows table and
                // column order. A cut with no value for this property gets no child.
                foreach (KeyValuePair<string, string> cutValueKey in cutInfo[cutPropertyKey])
                {
                    XmlNode pNode = doc.CreateNode(XmlNodeType.Element, cutValueKey.Key, "");
                    pNode.InnerText = cutValueKey.Value;
                    cutPropertyNode.AppendChild(pNode);
                }

                cutParentNode.AppendChild(cutPropertyNode);
            }
        }

        /// <summary>
        /// Builds one DistCut per DISTILLATION zone in keyPos and passes the list to
        /// WriteDistillationInputIntoXML. Within a zone it searches for the basis row, the
        /// temperature-unit row and the Gases row, in that order, each search starting where the
        /// previous one left tempPos. It then reads points down to a blank row. IBP, FBP and Method
        /// are never set, so they keep whatever a new DistCut holds.
        /// </summary>
        private void loadDistillationYeild(List<int> keyPos, XmlDocument doc, XmlElement root)
        {
            List<DistCut> lstDistCut = new List<DistCut>();
            // tempPos is shared by the three searches and is not reset between zones, so a search
            // that finds nothing leaves it where the last match put it.
            int tempPos = 0;
            for (int i = 1; i < keyPos.Count; i = i+2)
            {
                DistCut distCut = new DistCut();
                // Dist Basis & basis unit
                for (int j = keyPos[i]; j < keyPos[i + 1]; j++)
                {
                    // The basis row is the first column-2 cell that contains "yield" in any case
                    // and also a '%'. A yield cell without '%' moves tempPos, but the search goes
                    // on. Example: "Yield, mass %" gives Unit "Percentage" and CompBasis "mass%".
                    object cell = xls.GetCellValue(j,2);
                    if (cell != null && cell.ToString().ToLowerInvariant().Contains("yield"))
                    {
                        tempPos = j;
                        if (cell.ToString().Contains('%'))
                        {
                            distCut.Unit = "Percentage";
                            if (cell.ToString().ToLowerInvariant().Contains("mass"))
                            {
                                distCut.CompBasis = "mass%";
                                break;
                            }
                            else if (cell.ToString().ToLowerInvariant().Contains("vol"))
                            {
                                distCut.CompBasis = "vol%";
                                break;
                            }
                            break;
                        }
                    }
                }

                // Temperature unit
                for (int j = tempPos; j < keyPos[i + 1]; j++)
                {
                    object cell = xls.GetCellValue(j,6);
                    if (cell != null)
                    {
                        if (cell.ToString().Contains("Temperature") || cell.ToString().Contains("Degrees"))
                        {
                            tempPos = j+1;
                            // The unit is read from column 6 of the row below the label. Any text
                            // containing C counts as Celsius, and F is tested only otherwise, so
                            // text holding both letters gives C.
                            if (Convert.ToString(xls.GetCellValue(tempPos, 6)).Contains("Celsius") || Convert.ToString(xls.GetCellValue(tempPos, 6)).Contains("C"))
                            {
                                distCut.TempUnit = "C";
                                break;
                            }
                            else if (Convert.ToString(xls.GetCellValue(tempPos, 6)).Contains('F'))
                            {
                                distCut.TempUnit = "F";
                                break;
                            }
                            break;
                        }
                    }
                }

                // Yield start position
                for (int j = tempPos; j < keyPos[i + 1]; j++)
                {
                    // Points start at the Gases row. If there is none, tempPos stays where the
                    // temperature search left it.
                    if (xls.GetCellValue(j,1) != null && xls.GetCellValue(j, 1).ToString().Equals("Gases"))
                    {
                        tempPos = j;
                        break;
                    }
                }

                // Each row gives a point with its temperature from column 6 and its yield from
                // column 5. A row with '+' in column 6 is skipped. The points end at a blank row
                // or at the next break.
                lstDistCut.Add(distCut);
                for (int j = tempPos; j < keyPos[i + 1]; j++)
                {
                    object temperatureCell = xls.GetCellValue(j, 6);
                    object yieldCell = xls.GetCellValue(j, 5);
                    // A row counts as blank only when both cells are null. If only one of the two
                    // is missing, it is stored as an empty string.
                    if (temperatureCell != null || yieldCell != null)
                    {
                        if (temperatureCell == null)
                            temperatureCell = "";
                        if (yieldCell == null)
                            yieldCell = "";

                        DistPoint distPoint = new DistPoint();
                        if (!temperatureCell.ToString().Contains('+'))
                        {
                            // Both cells are copied as text without conversion, so temperature 150
                            // and yield 12.3 become Value "150" and Yield "12.3".
                            distPoint.Value = temperatureCell.ToString();
                            distPoint.Yield = yieldCell.ToString();
                            distCut.lstOfDistPoint.Add(distPoint);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            //write info
            WriteDistillationInputIntoXML(lstDistCut, doc, root);
        }

        /**
         * Write the dislillation infomation
         * 
         * @param distillationInputs
         * @param doc
         * @param root
         */
        public static void WriteDistillationInputIntoXML(List<DistCut> distillationInputs, XmlDocument doc, XmlElement root)
        {
            // Each DistCut becomes a Cut element under the template's DistillationInput, named
            // Dist1, Dist2 and so on in list order. Each point becomes a DistPoint child carrying
            // Value and Yield.
            XmlNode distInput = root.SelectSingleNode("Crude/DistillationInput");

            for (int i = 0; i < distillationInputs.Count; i++)
            {
                XmlNode distTestNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
                XmlAttribute nameAttr = doc.CreateAttribute("Name");
                nameAttr.Value = "Dist" + (i+1);
                XmlAttribute compBasisAttr = doc.CreateAttribute("CompBasis");
                compBasisAttr.Value = distillationInputs[i].CompBasis;
                XmlAttribute unitAttr = doc.CreateAttribute("Unit");
                unitAttr.Value = distillationInputs[i].Unit;
                XmlAttribute fbpAttr = doc.CreateAttribute("FBP");
                // FBP, IBP and Method are copied exactly as the DistCut holds them.
                fbpAttr.Value = distillationInputs[i].FBP;

                XmlAttribute ibpAttr = doc.CreateAttribute("IBP");
                ibpAttr.Value = distillationInputs[i].IBP;
                XmlAttribute tempUnitAttr = doc.CreateAttribute("TempUnit");
                tempUnitAttr.Value = distillationInputs[i].TempUnit;
                XmlAttribute methodAttr = doc.CreateAttribute("Method");
                methodAttr.Value = distillationInputs[i].Method;

                distTestNode.Attributes.Append(nameAttr);
                distTestNode.Attributes.Append(compBasisAttr);
                distTestNode.Attributes.Append(unitAttr);
                distTestNode.Attributes.Append(fbpAttr);

                distTestNode.Attributes.Append(ibpAttr);
                distTestNode.Attributes.Append(tempUnitAttr);
                distTestNode.Attributes.Append(methodAttr);

                List<DistPoint> distPointList = distillationInputs[i].lstOfDistPoint;
                for (int p = 0; p < distPointList.Count; p++)
                {
                    XmlNode distPointNode = doc.CreateNode(XmlNodeType.Element, "DistPoint", "");
                    XmlAttribute valueAttr = doc.CreateAttribute("Value");
                    valueAttr.Value = distPointList[p].Value;
                    XmlAttribute yieldAttr = doc.CreateAttribute("Yield");
                    yieldAttr.Value = distPointList[p].Yield;
                    distPointNode.Attributes.Append(valueAttr);
                    distPointNode.Attributes.Append(yieldAttr);

                    distTestNode.AppendChild(distPointNode);
                }

                distInput.AppendChild(distTestNode);
            }
        }

        /// <summary>
        /// Reads the light-end components between the header and the TOTAL row into a
        /// BulkLightEndInfo and writes it to the template's BulkLightEndInfo node. Each accepted
        /// row gives a Component with its column-1 label and column-4 value. A run of unidentified
        /// paraffins or naphthenes becomes one component, named from the group's sum row.
        /// </summary>
        private void LoadBulkLightEndInfo(int startIndex, int endIndex, XmlDocument doc, XmlElement root)
        {
            int idx;
            BulkLightEndInfo bleInfo = new BulkLightEndInfo();

            // The composition basis comes from the header text, or failing that from column 2 of
            // the next row. MASS and VOLUME are matched case-sensitively, and if neither is found
            // CompBasis keeps its default.
            string cellVal = xls.GetCellValue(startIndex, 1) == null ? null : xls.GetCellValue(startIndex, 1).ToString();
            if (cellVal != null)
            {
                if (cellVal.Contains("MASS"))
                {
                    bleInfo.CompBasis = "wt %";
                }
                else if (cellVal.Contains("VOLUME"))
                {
                    bleInfo.CompBasis = "vol %";
                }
                else
                {
                    cellVal = xls.GetCellValue(startIndex + 1, 2) == null ? "" : xls.GetCellValue(startIndex + 1, 2).ToString();
                    if (cellVal.Contains("MASS"))
                    {
                        bleInfo.CompBasis = "wt %";
                    }
                    else if (cellVal.Contains("VOLUME"))
                    {
                        bleInfo.CompBasis = "vol %";
                    }
                }
            }

            // Processing starts at the row after the header. The first row is handled before the
            // end test, so at least one row is read even when it is the TOTAL row itself.
            startIndex = startIndex + 1;
            while (true)
            {
                idx = -1;
                //some wrongly values at last three lines
                if (xls.GetCellValue(startIndex, 4) != null)
                {
                    // A row needs a column-4 value and a label that is not blank, not a "SUM "
                    // line in any case and not a "Table " line, so sum lines are never stored as
                    // ordinary components.
                    string rowLabel = xls.GetCellValue(startIndex, 1) == null ? "" : xls.GetCellValue(startIndex, 1).ToString();
                    if (!rowLabel.ToUpperInvariant().Contains("SUM ") && !rowLabel.Contains("Table ") && !rowLabel.TrimEnd().Equals(""))
                    {
                        Component component = new Component();
                        string name = xls.GetCellValue(startIndex, 1).ToString().Trim();
                        // The first unidentified paraffin row of a group supplies the value. The
                        // rows after it, up to and including the next row containing SUM, are then
                        // skipped, because startIndex ends on that sum row.
                        if (name.ToUpperInvariant().Contains("UNIDENTIFIED") && name.ToUpperInvariant().Contains("PARAFFIN"))
                        {
                            string value = xls.GetCellValue(startIndex, 4).ToString();
                            NumberFormatInfo f = CultureInfo.CurrentCulture.NumberFormat;
                            if (f.NumberDecimalSeparator == ".")
                            {
                                value = value.Replace(",", ".");
                            }
                            else if (f.NumberDecimalSeparator == ",")
                            {
                                value = value.Replace(".", ",");
                            }
                            // "<0.5" is stored as 0.495. Other values are kept as text after the
                            // separator change.
                            idx = value.IndexOf("<");
                            if (idx > -1) // <0.5
                            {
                                component.Value = (Double.Parse(value.Substring(idx + 1, value.Length - idx - 1)) * 0.99).ToString();
                            }
                            else
                            {
                                component.Value = value;
                            }

                            int groupRow = startIndex;
                            // This search is bounded by the sheet's row count, not by endIndex, so
                            // the sum row it finds may lie below the TOTAL row.
                            while (true) // find Sum of Unidentified C7 Paraffins
                            {
                                startIndex = startIndex + 1;
                                // With no sum row before the sheet ends, the group is its own
                                // row alone and names itself.
                                if (startIndex > xls.RowCount)
                                {
                                    startIndex = groupRow;
                                    break;
                                }
                                // Example: for the sum row "Sum of Unidentified C7 Paraffins", the
                                // first capital C is the one before 7, so the label becomes
                                // UNIDENTIFIEDC7PARAFFINS. Only the single character after that C
                                // is taken.
                                if (xls.GetCellValue(startIndex, 1) != null && xls.GetCellValue(startIndex, 1).ToString().ToUpperInvariant().Contains("SUM"))
                                {
                                    break;
                                }
                            }
                            //Sum of Unidentified C7 Paraffins
                            //UnidentifiedC7Paraffins
                            component.Label = "UNIDENTIFIED" + "C" + xls.GetCellValue(startIndex, 1).ToString()[xls.GetCellValue(startIndex, 1).ToString().IndexOf("C") + 1] + "PARAFFINS";
                        }
                        else if (name.ToUpperInvariant().Contains("UNIDENTIFIED") && name.ToUpperInvariant().Contains("NAPHTHENES"))
                        {
                            // Handled the same way as the paraffin group, with the label ending in
                            // NAPHTHENES.
                            string value = xls.GetCellValue(startIndex, 4).ToString();
                            NumberFormatInfo f = CultureInfo.CurrentCulture.NumberFormat;
                            if (f.NumberDecimalSeparator == ".")
                            {
                                value = value.Replace(",", ".");
                            }
                            else if (f.NumberDecimalSeparator == ",")
                            {
                                value = value.Replace(".", ",");
                            }
                            idx = value.IndexOf("<");
                            if (idx > -1)// <0.5
                            {
                                component.Value = (Double.Parse(value.Substring(idx + 1, value.Length - idx - 1))*0.99).ToString();
                            }
                            else
                            {
                                component.Value = value;
                            }

                            int groupRow = startIndex;
                            while (true) // find Sum of Unidentified C7 NAPHTHENES
                            {
                                startIndex = startIndex + 1;
                                // With no sum row before the sheet ends, the group is its own
                                // row alone and names itself.
                                if (startIndex > xls.RowCount)
                                {
                                    startIndex = groupRow;
                                    break;
                                }
                                if (xls.GetCellValue(startIndex, 1) != null && xls.GetCellValue(startIndex, 1).ToString().ToUpperInvariant().Contains("SUM"))
                                {
                                    break;
                                }
                            }
                            //Sum of Unidentified C7 Naphthenes
                            //UnidentifiedC7Naphthenes
                            component.Label = "UNIDENTIFIED" + "C" + xls.GetCellValue(startIndex, 1).ToString()[xls.GetCellValue(startIndex, 1).ToString().IndexOf("C") + 1] + "NAPHTHENES";
                        }
                        else
                        {
                            // Ordinary rows keep their trimmed label. Stars are removed only when
                            // the label is written.
                            component.Label = xls.GetCellValue(startIndex, 1).ToString().Trim();
                            string value = xls.GetCellValue(startIndex, 4).ToString();
                            NumberFormatInfo f = CultureInfo.CurrentCulture.NumberFormat;
                            if (f.NumberDecimalSeparator == ".")
                            {
                                value = value.Replace(",", ".");
                            }
                            else if (f.NumberDecimalSeparator == ",")
                            {
                                value = value.Replace(".", ",");
                            }
                            idx = value.IndexOf("<");
                            if (idx > -1) // <0.5
                            {
                                component.Value = (Double.Parse(value.Substring(idx + 1, value.Length - idx - 1)) * 0.99).ToString();
                            }
                            else
                            {
                                component.Value = value;
                            }
                        }
                        bleInfo.lstOfComponents.Add(component);
                    }
                }
                // Moves one row past the current row, or past the sum row after a group. The loop
                // ends on reaching endIndex.
                startIndex++;

                if (startIndex >= endIndex)
                    break;
            }

            //write info
            WriteBulkLightEndInfoIntoXML(bleInfo, doc, root);
        }

        /// <summary>
        /// Sets the three attributes of the template's BulkLightEndInfo node and adds one Component
        /// child per component. The template already holds attributes with these names, and
        /// appending an attribute with the same name replaces the old one. So InputLightEnds,
        /// LightEndPercentage and CompBasis end up with the values the object holds.
        /// </summary>
        public static void WriteBulkLightEndInfoIntoXML(BulkLightEndInfo bulkLightEndInfo, XmlDocument doc, XmlElement root)
        {
            XmlNode bulkLightEndInfoNode = root.SelectSingleNode("Crude/BulkLightEndInfo");

            XmlAttribute inputLightEndsAttr = doc.CreateAttribute("InputLightEnds");
            inputLightEndsAttr.Value = bulkLightEndInfo.InputLightEnds;
            XmlAttribute lightEndPercentageAttr = doc.CreateAttribute("LightEndPercentage");
            lightEndPercentageAttr.Value = bulkLightEndInfo.LightEndPercentage;
            XmlAttribute compBasisAttr = doc.CreateAttribute("CompBasis");
            compBasisAttr.Value = bulkLightEndInfo.CompBasis;

            bulkLightEndInfoNode.Attributes.Append(inputLightEndsAttr);
            bulkLightEndInfoNode.Attributes.Append(lightEndPercentageAttr);
            bulkLightEndInfoNode.Attributes.Append(compBasisAttr);

            foreach (Component component in bulkLightEndInfo.lstOfComponents)
            {
                XmlNode componentNode = doc.CreateNode(XmlNodeType.Element, "Component", "");
                XmlAttribute valueAttr = doc.CreateAttribute("Value");
                valueAttr.Value = component.Value;
                XmlAttribute labelAttr = doc.CreateAttribute("Label");
                // Stars are stripped from labels here, not while reading.
                labelAttr.Value = component.Label.Replace("*","");

                componentNode.Attributes.Append(valueAttr);
                componentNode.Attributes.Append(labelAttr);

                bulkLightEndInfoNode.AppendChild(componentNode);
            }
        }

        /**
         *  Load bulk property in the file
         *  
         * */
        private void LoadBulkProperty(int startIndex, int endIndex, Dictionary<BulkProperty, string> dicBulkProperty)
        {
            // Skips the header row. Rows are then read up to endIndex - 1, with the first one read
            // before the end test, so at least one row is handled.
            startIndex++;
            while (true)
            {
                int idxOfat = -1;
                int idxOfDegree = -1;
                int idxOfLess = -1;
                int idxOfGreat = -1;
                int idx = -1;

                string label;
                if (xls.GetCellValue(startIndex, 1) != null)
                {
                    label = xls.GetCellValue(startIndex, 1).ToString();
                }
                else
                {
                    label = null;
                }

                // Rows mentioning "New method" are notes and produce no property, and so do rows
                // with no value in column 3.
                if (label != null && !label.Trim().Equals("") && !label.Contains("New method") && xls.GetCellValue(startIndex, 3) != null)
                {
                    // write result to BulkProperty class
                    BulkProperty bp = new BulkProperty();

                    // Example: "Crude oil density at 15°C" gives Name "Crude Oil Density",
                    // ParameterValue "15" and ParameterUnit "C". The lower-case "oil density" is
                    // capitalised after the name is cut one character before "at ".
                    idxOfat = label.IndexOf("at ");
                    if (idxOfat > -1) // this one exist parameter
                    {
                        string name = label.Substring(0, idxOfat - 1);
                        if (name.Contains("oil density"))
                        {
                            name = name.Replace("oil density", "Oil Density");
                        }

                        bp.Name = name.Trim();
                        idxOfDegree = label.IndexOf("°");
                        if (idxOfDegree > -1)
                        {
                            bp.ParameterValue = label.Substring(idxOfat + 3, idxOfDegree - idxOfat - 3).Trim();
                            bp.ParameterUnit = label.Substring(idxOfDegree + 1, 1).Trim();
                        }
                    }
                    else
                    {
                        // A star after the first character is removed and _NewMethod is appended.
                        // Only the exact label "Mercaptan S" is renamed, to "Mercaptan sulphur",
                        // by replacing its capital S.
                        if (label.IndexOf("*") > 0)
                        {
                            label = label.Replace("*", "").Trim();
                            label = label + "_NewMethod";
                            bp.Name = label;
                        }
                        else
                        {
                            if (label.Equals("Mercaptan S"))
                            {
                                label = label.Replace("S", "sulphur");
                            }
                            bp.Name = label.Trim();
                        }
                    }

                    // convert 2nd column - unit
                    double unitFactor = 1;
                    if (xls.GetCellValue(startIndex, 2) != null)
                    {
                        // Same unit factors as for cut tables. Any other unit loses degree signs
                        // and all spaces, so "° C" becomes "C".
                        if (xls.GetCellValue(startIndex, 2).ToString().Contains("µg/kg"))
                        {
                            bp.Unit = "wt %";
                            unitFactor = Math.Pow(10, -7);
                        }
                        else if (xls.GetCellValue(startIndex, 2).ToString().Contains("0.1mm") || xls.GetCellValue(startIndex, 2).ToString().Contains("0,1mm"))
                        {
                            bp.Unit = "mm";
                            unitFactor = Math.Pow(10, -1);
                        }
                        else
                            bp.Unit = xls.GetCellValue(startIndex, 2).ToString().Replace("°", "").Replace(" ","").Trim();
                    }

                    // convert 3rd column
                    string strValue = xls.GetCellValue(startIndex, 3).ToString();
                    // The separator is changed to the current culture's, as for cut values, before
                    // any parse.
                    NumberFormatInfo f = CultureInfo.CurrentCulture.NumberFormat;

                    if (f.NumberDecimalSeparator == ".")
                    {
                        strValue = strValue.Replace(",", ".");
                    }
                    else if (f.NumberDecimalSeparator == ",")
                    {
                        strValue = strValue.Replace(".", ",");
                    }
                    // Operator order matters, with "<=" and ">=" tested before '<' and '>'. The
                    // '≤' sign keeps its bound unchanged, like "<=", while '<' and '>' shift it by
                    // 1 percent. No branch handles '≥', so such text goes to the plain cases.
                    if (strValue.Contains("<="))
                    {
                        idx = strValue.IndexOf("<=");
                        // Dont convert the value if unit is °F
                        if (unitFactor == 1)
                            bp.Value = Double.Parse(strValue.Substring(idx + 2, strValue.Length - idx - 2)).ToString();
                        else
                            bp.Value = (Double.Parse(strValue.Substring(idx + 2, strValue.Length - idx - 2)) * unitFactor).ToString();
                    }
                    else if (strValue.Contains(">="))
                    {
                        idx = strValue.IndexOf(">=");
                        // Dont convert the value if unit is °F
                        if (unitFactor == 1)
                            bp.Value = Double.Parse(strValue.Substring(idx + 2, strValue.Length - idx - 2)).ToString();
                        else
                            bp.Value = (Double.Parse(strValue.Substring(idx + 2, strValue.Length - idx - 2)) * unitFactor).ToString();
                    }
                    else if (strValue.Contains("≤"))
                    {
                        idxOfLess = strValue.IndexOf("≤");
                        // Dont convert the value if unit is °F
                        if (unitFactor == 1)
                            bp.Value = Double.Parse(strValue.Substring(idxOfLess + 1, strValue.Length - idxOfLess - 1)).ToString();
                        else
                            bp.Value = (Double.Parse(strValue.Substring(idxOfLess + 1, strValue.Length - idxOfLess - 1)) * unitFactor).ToString();
                    }
                    else if (strValue.Contains("<"))
                    {
                        idxOfLess = strValue.IndexOf("<");
                        if (unitFactor == 1)
                            bp.Value = (Double.Parse(strValue.Substring(idxOfLess + 1, strValue.Length - idxOfLess - 1)) * 0.99).ToString();
                        else
                            bp.Value = (Double.Parse(strValue.Substring(idxOfLess + 1, strValue.Length - idxOfLess - 1)) * 0.99 * unitFactor).ToString();

                    }

                    else if (strValue.Contains(">"))
                    {
                        idxOfGreat = strValue.IndexOf(">");
                        if (unitFactor == 1)
                            bp.Value = (Double.Parse(strValue.Substring(idxOfGreat + 1, strValue.Length - idxOfGreat - 1)) * 1.01).ToString();
                        else
                            bp.Value = (Double.Parse(strValue.Substring(idxOfGreat + 1, strValue.Length - idxOfGreat - 1)) * 1.01 * unitFactor).ToString();
                    }
                    else if (unitFactor == 1)
                    {
                        // Without a factor the value stays as text, so entries such as "N.A." pass
                        // through unchanged.
                        bp.Value = strValue;
                    }
                    else
                    {
                        bp.Value = (Double.Parse(strValue) * unitFactor).ToString();
                    }

                    // Each property is added with an empty method, which LoadAnalyticalMethod may
                    // fill later. Add throws ArgumentException if BulkProperty's equality finds
                    // the key already present, and nothing here catches it, so ProcessFile ends
                    // with that exception.
                    dicBulkProperty.Add(bp, "");
                }
                startIndex++;

                if (startIndex >= endIndex)
                    break;

            }
        }

        /// <summary>
        /// Load the Analytical Props
        /// </summary>
        /// <param name="keyPosBreaks"></param>
        /// <param name="dicBulkProperty"></param>
        /// <param name="doc"></param>
        /// <param name="root"></param>
        private void LoadAnalyticalMethod(List<int> keyPosBreaks, Dictionary<BulkProperty, string> dicBulkProperty, XmlDocument doc, XmlElement root)
        {
            // Walks each TEST zone and turns every non-blank column-1 row into a BulkProperty key,
            // splitting the name and parameter at "at " as LoadBulkProperty does. Column 4 holds
            // the method text. A key matching an existing entry gets that text as its method;
            // otherwise a new entry is added without a Value being set. The whole dictionary is
            // then written.
            int idxOfat = -1;
            int idxOfDegree = -1;
            int row = 0;
            for (int j = 1; j < keyPosBreaks.Count; j = j + 2)
            {
                // Method rows lie strictly between a TEST row and the next break, which may be
                // RowCount itself.
                for (row = keyPosBreaks[j] + 1; row < keyPosBreaks[j + 1]; row++)
                {
                    string cellVal = xls.GetCellValue(row, 1) == null ? null : xls.GetCellValue(row, 1).ToString();

                    if (cellVal != null && !cellVal.Trim().Equals(""))
                    {
                        BulkProperty bp = new BulkProperty();

                        idxOfat = -1;
                        idxOfDegree = -1;
                        idxOfat = cellVal.IndexOf("at ");
                        if (idxOfat > -1) // this one exist parameter
                        {
                            bp.Name = cellVal.Substring(0, idxOfat - 1).Trim();
                            idxOfDegree = cellVal.IndexOf("°");
                            if (idxOfDegree > -1)
                            {
                                bp.ParameterValue = cellVal.Substring(idxOfat + 3, idxOfDegree - idxOfat - 3).Trim();
                                bp.ParameterUnit = cellVal.Substring(idxOfDegree + 1, 1).Trim();
                            }
                        }
                        else
                        {
                            // UPM-12177 ASTM D93 flash point of EGINA 
                            if (cellVal.Contains("Pensky") && cellVal.Contains("Martens"))
                            {
                                // Labels naming both Pensky and Martens are renamed to Flash point
                                // before the key is built.
                                cellVal = "Flash point";
                            }
                            bp.Name = cellVal.Trim();
                        }

                        if (xls.GetCellValue(row, 2) != null)
                        {
                            if (xls.GetCellValue(row, 2).ToString().Contains("µg/kg"))
                            {
                                bp.Unit = "wt %";
                            }
                            // Unit is the column-2 text without degree signs or spaces, the same
                            // form LoadBulkProperty gives units that have no factor.
                            bp.Unit = xls.GetCellValue(row, 2).ToString().Replace("°", "").Replace(" ", "").Trim();
                        }

                        if (xls.GetCellValue(row, 4) != null)
                        {
                            // Rows with an empty column 4 add nothing, not even a new key.
                            if (dicBulkProperty.ContainsKey(bp))
                            {
                                dicBulkProperty[bp] = xls.GetCellValue(row, 4).ToString();
                            }
                            else
                            {
                                dicBulkProperty.Add(bp, xls.GetCellValue(row, 4).ToString());
                            }
                        }
                    }
                }
            }

            WriteBulkPropertiesIntoXML(dicBulkProperty, doc, root);
        }

        /// <summary>
        /// Writes one element per dictionary entry under the template's BulkProperty node, with
        /// Value, ParameterUnit, ParameterValue, Unit and Method attributes. The dictionary value
        /// becomes Method, so an entry from LoadBulkProperty that matched no method row gets an
        /// empty Method.
        /// </summary>
        public static void WriteBulkPropertiesIntoXML(Dictionary<BulkProperty, string> dicBulkProperties, XmlDocument doc, XmlElement root)
        {
            XmlNode bulkPropertyNode = root.SelectSingleNode("Crude/BulkProperty");

            foreach (KeyValuePair<BulkProperty, string> dicBulkProperty in dicBulkProperties)
            {
                // Element names drop parentheses, degree signs and plus signs, and spaces turn
                // into underscores, so "Pour point (upper)" becomes "Pour_point_upper". Stars and
                // percent signs, which are removed for cut properties, are kept here.
                string nodeName = dicBulkProperty.Key.Name;
                string nodeMethod = dicBulkProperty.Value;

                if (nodeName.Contains(")"))
                {
                    nodeName = nodeName.Replace(")", "");
                }
                if (nodeName.Contains("("))
                {
                    nodeName = nodeName.Replace("(", "");
                }
                if (nodeName.Contains(" "))
                {
                    nodeName = nodeName.Replace(" ", "_");
                }
                if (nodeName.Contains("°"))
                {
                    nodeName = nodeName.Replace("°", "");
                }
                // UPM-12180 incomplete Kinematic Viscosity @40*C of EGINA
                if (nodeName.Contains("+"))
                {
                    nodeName = nodeName.Replace("+", "");
                }

                XmlNode bulkPropertyValueNode = doc.CreateNode(XmlNodeType.Element, nodeName, "");
                XmlAttribute valueAttr = doc.CreateAttribute("Value");
                valueAttr.Value = dicBulkProperty.Key.Value;
                XmlAttribute paramUnitAttr = doc.CreateAttribute("ParameterUnit");
                paramUnitAttr.Value = dicBulkProperty.Key.ParameterUnit;
                XmlAttribute paramValueAttr = doc.CreateAttribute("ParameterValue");
                paramValueAttr.Value = dicBulkProperty.Key.ParameterValue;
                XmlAttribute unitAttr = doc.CreateAttribute("Unit");
                // The unit also loses its degree sign when written.
                unitAttr.Value = dicBulkProperty.Key.Unit.Replace("°", "");
                XmlAttribute methodAttr = doc.CreateAttribute("Method");
                methodAttr.Value = nodeMethod;

                bulkPropertyValueNode.Attributes.Append(valueAttr);
                bulkPropertyValueNode.Attributes.Append(paramUnitAttr);
                bulkPropertyValueNode.Attributes.Append(paramValueAttr);
                bulkPropertyValueNode.Attributes.Append(unitAttr);
                bulkPropertyValueNode.Attributes.Append(methodAttr);

                bulkPropertyNode.AppendChild(bulkPropertyValueNode);
            }
        }
    }
}
