/*
 * Reads the first sheet of an assay workbook and fills a caller-supplied XmlDocument with a Crudes
 * root that holds one Crude element per crude block. ProcessFile first scans the top rows for
 * known header labels to fix the label row, the unit row and the key columns. It then walks the
 * crude-name column to split the data into blocks, each separated by one empty row, with two empty
 * rows ending the data. For each block it writes name, country, region, date and tag attributes,
 * then GC light-end cuts, bulk light-end info, distillation points, whole-crude bulk properties
 * and a Cut element of per-cut properties, in that order. AppendAttr, tempFixUp, valueFixUp and
 * getTradedNameFromCrudeName are the helpers it calls to build elements and parse cell text, and
 * AppendAttr builds its nodes from the doc field that ProcessFile sets.
 */
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Each ProcessFile call points the shared doc field at the caller's document, so nodes made by
    /// AppendAttr during that call belong to it; a second call on the same instance sends every
    /// later AppendAttr call to the new document instead.
    /// </summary>
    public class OGJLoadAndParse
    {
        private ExternalAssayProcessor extAssayProc;
        /// <summary>
        /// Set by ProcessFile to the caller's document and read by AppendAttr to create nodes; it
        /// is null until ProcessFile has run, so AppendAttr cannot be used on a fresh instance.
        /// </summary>
        private XmlDocument doc;

        /// <summary>
        /// Constructor to create an instance of OGJLoadAndParser class.
        /// </summary>
        /// <param name="xAP">Instance of ExternalAssayProcessor class</param>
        public OGJLoadAndParse(ExternalAssayProcessor xAP)
        {
            extAssayProc = xAP;
        }

        /// <summary>
        /// Method to process the excel sheet
        /// </summary>
        /// <param name="ifName">Excel sheet</param>
        /// <param name="ofName">XMl file to be created</param>
        public void ProcessFile(string ifName, ref XmlDocument ofName)
        {
            // FlexCel row, column and sheet indexes start at 1, which is why the sheet is selected
            // as 1 and every scan below starts at row or column 1 or later.
            XlsFile theWorkbook = new XlsFile(ifName);
            theWorkbook.ActiveSheet = 1;
            // The caller's document object is reused rather than replaced, and LoadXml discards
            // whatever it held before, leaving only an empty Crudes root for the crudes appended
            // below.
            doc = ofName;
            doc.LoadXml("<Crudes></Crudes>");
            XmlElement myRoot = doc.DocumentElement;
            // Every header position starts at 0 and stays 0 until its label is found; 0 is never a
            // valid 1-based index, so the scan below treats any value of 0 or less as not yet
            // found.
            int propertyStartRow = 0;
            int propertyEndRow = 0;
            int regionColumn = 0;
            int crudeNamesColumn = 0;
            int cutPropHeaderColumn = 0;
            int countryColumn = 0;
            int rangeFColumn = 0;
            int rangeCColumn = 0;
            int sampleDateColumn = 0;
            int notesColumn = 0;
            int distIBPColumn = 0;
            int distFBPColumn = 0;
            int methaneColumn = 0;
            int nbutaneColumn = 0;
            int isopentaneColumn = 0;
            int starNpentaneColumn = 0;
            // get property headers
            for (int i = 1; i < 30 && (propertyStartRow <= 0 || propertyEndRow <= 0 || regionColumn <= 0 || crudeNamesColumn <= 0 || cutPropHeaderColumn <= 0 || countryColumn <= 0 || rangeFColumn <= 0 || rangeCColumn <= 0 || sampleDateColumn <= 0 || notesColumn <= 0 || distIBPColumn <= 0 || distFBPColumn <= 0 || methaneColumn <= 0 || nbutaneColumn <= 0 || isopentaneColumn <= 0 || starNpentaneColumn <= 0); i++)
            {
                // The header scan covers rows 1 to 29 and columns 1 to 256, and both loops stop as
                // soon as all sixteen positions are non-zero. Each match simply overwrites its
                // variable, so a label that occurs twice before the stop keeps the position of the
                // later occurrence.
                for (int j = 1; j < 257 && (propertyStartRow <= 0 || propertyEndRow <= 0 || regionColumn <= 0 || crudeNamesColumn <= 0 || cutPropHeaderColumn <= 0 || countryColumn <= 0 || rangeFColumn <= 0 || rangeCColumn <= 0 || sampleDateColumn <= 0 || notesColumn <= 0 || distIBPColumn <= 0 || distFBPColumn <= 0 || methaneColumn <= 0 || nbutaneColumn <= 0 || isopentaneColumn <= 0 || starNpentaneColumn <= 0); j++)
                {
                    if (theWorkbook.GetCellValue(i, j) != null)
                    {
                        // Most labels are matched as substrings, so any cell containing the text
                        // counts; only "Area" and "Product" must match the whole cell exactly,
                        // which keeps longer headers containing those words from being taken for
                        // them.
                        string searchVar = theWorkbook.GetCellValue(i, j).ToString();
                        if (searchVar.Contains("Range"))
                        {
                            // The row of a "Range" header becomes propertyStartRow, the label row
                            // later read for component names, property names and distillation
                            // yields. The cell just below it is taken as that header's unit, and
                            // its "Degrees F" or "Degrees C" text decides which range column this
                            // is.
                            propertyStartRow = i;
                            if (theWorkbook.GetCellValue(i + 1, j) != null)
                            {
                                string unitHeader = theWorkbook.GetCellValue(i + 1, j).ToString();
                                if (unitHeader.Contains("Degrees F"))
                                {
                                    rangeFColumn = j;
                                }
                                if (unitHeader.Contains("Degrees C"))
                                {
                                    rangeCColumn = j;
                                }
                            }
                        }
                        if (searchVar.Contains("Methane"))
                        {
                            methaneColumn = j;
                        }
                        // The light-end columns are told apart by the unit text in the row below
                        // the header: n-Butane and Iso-Pentane count only when that cell contains
                        // "wt %", and n-Pentane only when it contains "vol %". The light-end loops
                        // later walk every column from methaneColumn to nbutaneColumn and from
                        // isopentaneColumn to starNpentaneColumn as contiguous ranges.
                        if (searchVar.Contains("n-Butane") && theWorkbook.GetCellValue(i + 1, j) != null && theWorkbook.GetCellValue(i + 1, j).ToString().Contains("wt %"))
                        {
                            nbutaneColumn = j;
                        }
                        if (searchVar.Contains("Iso-Pentane") && theWorkbook.GetCellValue(i + 1, j) != null && theWorkbook.GetCellValue(i + 1, j).ToString().Contains("wt %"))
                        {
                            isopentaneColumn = j;
                        }
                        if (searchVar.Contains("n-Pentane") && theWorkbook.GetCellValue(i + 1, j) != null && theWorkbook.GetCellValue(i + 1, j).ToString().Contains("vol %"))
                        {
                            starNpentaneColumn = j;
                        }
                        if (searchVar.Contains("ASTM Distillation IBP"))
                        {
                            distIBPColumn = j;
                        }
                        if (searchVar.Contains("ASTM Distillation End point"))
                        {
                            distFBPColumn = j;
                        }
                        if (searchVar.Contains("Original Sort Order"))
                        {
                            // Both an "Original Sort Order" header and an exact "Area" cell set
                            // propertyEndRow, which the rest of the method reads as the unit row
                            // giving each column's basis or unit; "Area" also supplies the region
                            // column.
                            propertyEndRow = i;
                        }
                        if (searchVar == "Area")
                        {
                            propertyEndRow = i;
                            regionColumn = j;
                        }
                        if (searchVar.Contains("Official Crude Name"))
                        {
                            crudeNamesColumn = j;
                        }
                        if (searchVar == "Product")
                        {
                            cutPropHeaderColumn = j;
                        }
                        if (searchVar.Contains("Country of Origin"))
                        {
                            countryColumn = j;
                        }
                        if (searchVar.Contains("Sample Date"))
                        {
                            sampleDateColumn = j;
                        }
                        if (searchVar.Contains("Notes 2"))
                        {
                            notesColumn = j;
                        }
                    }
                }
            }
            int crudeColumn = crudeNamesColumn;
            int crudeCount = 0;
            int dataEndRow = 0;
            // These arrays hold at most 600 crudes. crudeStartRows holds the first row of each
            // block, which is the row carrying the crude name.
            string[] crudeNames = new string[600];
            int[] crudeStartRows = new int[600];
            // Blocks are found by scanning the name column from row 4 to row 6000. An empty cell
            // followed by a filled one starts a crude whose name row is i + 1, and an empty cell
            // followed by another empty one ends the data. For example, with names at rows 5 and 9
            // and rows 12 and 13 empty, row 4 starts the first crude at 5, row 8 starts the next
            // at 9, and row 12 becomes dataEndRow. Every row inside a block must therefore have a
            // value in this column, because one empty cell is read as a separator.
            for (int i = 4; i <= 6000; i++)
            {
                if (theWorkbook.GetCellValue(i, crudeColumn) == null )
                {
                    string newCrudeName = "";
                    if (theWorkbook.GetCellValue(i + 1, crudeColumn) != null)
                    {
                        newCrudeName = theWorkbook.GetCellValue(i + 1, crudeColumn).ToString();
                        crudeNames[crudeCount] = newCrudeName;
                        crudeStartRows[crudeCount] = i + 1;
                        crudeCount++;
                    }
                    else
                    {
                        // dataEndRow is the first of the two closing blank rows, so the last
                        // crude's block ends at dataEndRow - 1. If no such pair appears by row
                        // 6000, dataEndRow stays 0.
                        dataEndRow = i;
                        break;
                    }
                }
            }
            

            //load crudes
            for (int i = 0; i < crudeCount; i++)
            {
                // crudeName later gets the sample year and a duplicate suffix added, while
                // tradedName keeps the sheet text as read so that getTradedNameFromCrudeName works
                // from the unmodified name.
                string crudeName = crudeNames[i];
                string tradedName = crudeNames[i];
                // row and column are cursors shared by every section of this loop body; each
                // section sets them before reading, and several sections borrow one to read a
                // header row and then restore or reset it.
                int row = crudeStartRows[i];
                int column = countryColumn;
                string countryName = "";
                string licensorName = "";
                // Column 256 of the name row is read as an extra tag. A cell whose text is exactly
                // "0" skips the crude entirely, so no Crude element is written for it, and any
                // other text becomes the last attribute on the Crude element.
                if (theWorkbook.GetCellValue(row, 256) != null)
                {
                    if (theWorkbook.GetCellValue(row, 256).ToString().Equals("0"))
                        continue;
                    licensorName = theWorkbook.GetCellValue(row, 256).ToString();
                }
                if (theWorkbook.GetCellValue(row, column) != null)
                {
                    // The country text is trimmed before the exact comparisons below, so stray
                    // spaces in the cell do not stop a rename; only the five listed spellings are
                    // rewritten and every other country passes through as read.
                    countryName = theWorkbook.GetCellValue(row, column).ToString().Trim();
                }
                //Fix the country name Typo
                if (countryName == "U.S.")
                {
                    countryName = "United States of America";
                }
                else if (countryName == "U.A.E.")
                {
                    countryName = "United Arab Emirates";
                }
                else if (countryName == "Trinidad Tobago")
                {
                    countryName = "Trinidad and Tobago";
                }
                else if (countryName == "U.K.")
                {
                    countryName = "United Kingdom";
                }
                else if (countryName == "U.K., Norway")
                {
                    countryName = "United Kingdom & Norway";
                }

                // The region cell is read first, and any value containing "Asia-Pacific" becomes
                // "Asia"; the country checks that follow can still override it.
                column = regionColumn;
                string regionName = "";
                if (theWorkbook.GetCellValue(row, column) != null)
                {
                    regionName = theWorkbook.GetCellValue(row, column).ToString();
                    if (regionName.Contains("Asia-Pacific"))
                        regionName = "Asia";
                }

                // These region overrides run after the country renames, so they compare against
                // the renamed forms such as "United Kingdom". A combined value like "United
                // Kingdom & Norway" matches none of them and keeps the region read from the sheet.
                if (countryName == "United Kingdom" || countryName == "Norway")
                {
                    regionName = "North Sea";
                }
                else if (countryName == "Australia" || countryName == "Papua New Guinea")
                {
                    regionName = "Australia";
                }
                else if (countryName == "Azerbaijan")
                {
                    regionName = "Middle East";
                }
                else if (countryName == "Egypt")
                {
                    regionName = "Middle East";
                }
                else if (countryName == "Chad")
                {
                    regionName = "North Africa";
                }

                column = sampleDateColumn;
                string sampleDt = "";
                // The sample date is read from the last row of the block. For the final crude that
                // is dataEndRow - 1, and for any other crude it is two rows above the next crude's
                // first row, skipping the blank separator.
                if (crudeCount - 1 == i)
                {
                    row = dataEndRow - 1;
                }
                else
                {
                    row = crudeStartRows[i + 1] - 2;
                }
                if (theWorkbook.GetCellValue(row, column) != null)
                {
                    sampleDt = theWorkbook.GetCellValue(row, column).ToString();
                    //Convert OLE Date to a short date string
                    double oleDate;
                    // A date cell whose text parses as a number in the current culture is treated
                    // as an OLE Automation date serial and turned into a short date string in the
                    // current culture; other text, such as an already formatted date, is kept as
                    // read. For example, the serial 40252 gives 3/15/2010 under an en-US culture.
                    if(double.TryParse(sampleDt, out oleDate))
                        sampleDt = DateTime.FromOADate(oleDate).ToShortDateString();
                }

                // The last four characters of the sample date are appended to the crude name. For
                // example "Arab Light" sampled 3/15/2010 becomes "Arab Light-2010". A crude with no
                // sample date, or one shorter than four characters, keeps its name as it is.
                if (sampleDt.Length >= 4)
                    crudeName = crudeName + "-" + sampleDt.Substring(sampleDt.Length - 4, 4);

                // The duplicate check looks for an existing Crude with the same Name anywhere
                // under the root. It runs only once, so a third block with the same name also
                // becomes the same name with "(1)" appended.
                if (FindDescendantByName(myRoot, "Crude", crudeName) != null)
                {
                    crudeName += "(1)";
                }
                // Each Crude is created with three fixed children, InputOptionInfo, BulkProperty
                // and DistillationInput, which the later SelectSingleNode lookups for BulkProperty
                // and DistillationInput depend on. GCInputNode starts out as the crude node and is
                // then reused as a scratch variable for almost every new child element below.
                XmlNode crudeNode = doc.CreateNode("element", "Crude", "");
                XmlNode GCInputNode = crudeNode;
                crudeNode.InnerXml = "<InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo><BulkProperty></BulkProperty><DistillationInput></DistillationInput>";
                myRoot.AppendChild(crudeNode);

                // Set node Name as an attribute
                XmlAttribute attr = doc.CreateAttribute("Name");
                attr.Value = crudeName;
                crudeNode.Attributes.Append(attr);
                attr = doc.CreateAttribute("TradedName");
                // The TradedName attribute is built from the raw sheet name, without the year or
                // duplicate suffix added to crudeName.
                attr.Value = getTradedNameFromCrudeName(tradedName);
                crudeNode.Attributes.Append(attr);
                // Set country value as an attribute
                attr = doc.CreateAttribute("Country");
                attr.Value = countryName;
                crudeNode.Attributes.Append(attr);
                // Set Region value as an attribute
                attr = doc.CreateAttribute("Region");
                attr.Value = regionName;
                crudeNode.Attributes.Append(attr);
                // Set sample date as an attribute
                attr = doc.CreateAttribute("SampleDate");
                attr.Value = sampleDt;
                crudeNode.Attributes.Append(attr);
                // Set licensorName as an attribute
                attr = doc.CreateAttribute("PIMSTag");
                attr.Value = licensorName;
                crudeNode.Attributes.Append(attr);


                // The node was already appended above and nothing has been added to the root
                // since, so this second AppendChild moves it to the end of the root, where it
                // already is, and the order of crudes is unchanged.
                myRoot.AppendChild(crudeNode);
                bool isWholeCrude = false;
                //Select crude column
                row = crudeStartRows[i];
                column = cutPropHeaderColumn;
                string assayNameString = "";
                if (theWorkbook.GetCellValue(row, column) != null)
                {
                    assayNameString = theWorkbook.GetCellValue(row, column).ToString();
                }

                // A block counts as whole crude only when the trimmed product cell of its name row
                // equals one of these five labels exactly; the comparison is case-sensitive, so
                // "WHOLE CRUDE" does not match. For a whole-crude block the name row holds
                // crude-level data, and the cut rows start one row below it.
                if (assayNameString.Trim() == "Whole crude" || assayNameString.Trim() == "Whole Crude" || assayNameString.Trim() == "Crude" || assayNameString.Trim() == "Total Crude" || assayNameString.Trim() == "Crude Oil")
                {
                    isWholeCrude = true;
                }

                int loCrudeRowEndIndex = 0;
                int crudeRowIndex = 0;

                // loCrudeRowEndIndex is the last row of the block, found the same way as the
                // sample-date row above: dataEndRow - 1 for the final crude, and two rows above
                // the next crude's name row otherwise.
                if (crudeCount - 1 == i)
                {
                    loCrudeRowEndIndex = dataEndRow - 1;
                }
                else
                {
                    loCrudeRowEndIndex = crudeStartRows[i + 1] - 2;
                }

                // crudeRowIndex is the first cut row; it skips the name row only for whole crude,
                // since for other blocks the name row is itself the first cut.
                if (isWholeCrude == true)
                {
                    crudeRowIndex = crudeStartRows[i] + 1;
                }
                else
                {
                    crudeRowIndex = crudeStartRows[i];
                }
                bool hasFahrenheitRange = false;
                bool hasCelsiusRange = false;
                column = rangeCColumn;
                row = crudeRowIndex;
                // Whether a range exists is judged only from the first cut row and the row after
                // it. These two flags later decide whether cut temperatures come from the F or the
                // C range column, with C used whenever a C range is present.
                if (theWorkbook.GetCellValue(row, column) != null || theWorkbook.GetCellValue(row + 1, column) != null)
                {
                    hasCelsiusRange = true;
                }
                column = rangeFColumn;
                if (theWorkbook.GetCellValue(row, column) != null || theWorkbook.GetCellValue(row + 1, column) != null)
                {
                    hasFahrenheitRange = true;
                }
                bool HasMethane = false;

                // For whole crude, HasMethane is set when any cell from the methane column to the
                // n-butane column on the name row is filled; the break stops at the first filled
                // cell, so lightEndCount never exceeds 1.
                if (isWholeCrude == true)
                {
                    int lightEndCount = 0;
                    row = crudeStartRows[i];
                    for (column = methaneColumn; column <= nbutaneColumn; column++)
                    {
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            lightEndCount ++;
                            break;
                        }
                    }
                    if (lightEndCount > 0)
                    {
                        HasMethane = true;
                    }
                }

                //BulkLightEndInfo part2
                bool HasStarNpentane2 = false;

                // The same test over the iso-pentane to n-pentane columns sets HasStarNpentane2;
                // both flags stay false for any block that is not whole crude.
                if (isWholeCrude == true)
                {
                    int lightEndCount = 0;
                    row = crudeStartRows[i];
                    for (column = isopentaneColumn; column <= starNpentaneColumn; column++)
                    {
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            lightEndCount++;
                            break;
                        }
                    }
                    if (lightEndCount > 0)
                    {
                        HasStarNpentane2 = true;
                    }
                }


                //Cut name
                bool hasGCInput = false;
                int gsCount = 0;
                // hasGCInput is set when any row from crudeRowIndex to the block end has a filled
                // cell between methaneColumn and nbutaneColumn; the inner break ends the column
                // scan at the first hit and the outer break ends the row scan.
                for (row = crudeRowIndex; row <= loCrudeRowEndIndex; row++)
                {
                    for (column = methaneColumn; column <= nbutaneColumn; column++)
                    {
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            gsCount++;
                            break;
                        }
                    }
                    if (gsCount > 0)
                    {
                        hasGCInput = true;
                        break;
                    }

                }
                int cutsCount = 0;
                if (hasGCInput == true)
                {
                    // GCInput is created only when such a light-end value exists, and it is
                    // appended after the three fixed children, so it follows DistillationInput in
                    // document order.
                    GCInputNode = doc.CreateNode("element", "GCInput", "");
                    crudeNode.AppendChild(GCInputNode);
                    // GC cut rows run from the row after the name row to the block end. cutsCount
                    // grows once per row scanned, so a row without a product label is named by its
                    // position, for example "Cut3" for the third row scanned.
                    for (row = crudeStartRows[i] + 1; row <= loCrudeRowEndIndex; row++)
                    {
                        // needWtCut and needVolCut allow at most one wt % Cut and one vol % Cut
                        // per row. Each is created at the first filled cell of that basis, and
                        // later cells of the same basis on the row are added as Components under
                        // it.
                        bool needWtCut = true;
                        bool needVolCut = true;
                        string cutName = "";
                        XmlNode wtCutNode = GCInputNode;
                        XmlNode volCutNode = GCInputNode;
                        for (column = methaneColumn; column <= nbutaneColumn; column++)
                        {
                            string tempString = "";
                            string parsedVal = "";
                            string basis = "";
                            string label = "";
                            if (theWorkbook.GetCellValue(row, column) != null)
                            {
                                tempString = theWorkbook.GetCellValue(row, column).ToString();
                            }
                            if (tempString != "")
                            {
                                parsedVal = tempString;
                                // The basis is the unit-row text of the current column; a filled
                                // cell whose unit is neither exactly "wt %" nor exactly "vol %"
                                // adds nothing.
                                if (theWorkbook.GetCellValue(propertyEndRow, column) != null)
                                {
                                    basis = theWorkbook.GetCellValue(propertyEndRow, column).ToString();
                                }
                                if (basis != "")
                                {
                                    if (basis == "wt %")
                                    {
                                        if (needWtCut == true)
                                        {
                                            // The column cursor is borrowed here to read the
                                            // range column and is restored afterwards, so that the
                                            // outer column loop continues where it left off.
                                            int savedColumn = column;
                                            if (theWorkbook.GetCellValue(row, cutPropHeaderColumn) != null)
                                            {
                                                cutName = theWorkbook.GetCellValue(row, cutPropHeaderColumn).ToString();
                                            }
                                            else
                                            {
                                                cutName = "Cut" + (cutsCount + 1);
                                            }
                                            string ibp = "";
                                            string fbp = "";
                                            string tempUnit = "";
                                            // The F range column is used only when an F range was
                                            // found and no C range; otherwise C is used. When
                                            // neither flag is set, column still holds the
                                            // light-end column, so the check below switches it to
                                            // the C range column and tempUnit stays empty.
                                            if (hasCelsiusRange || hasFahrenheitRange)
                                            {
                                                if (hasFahrenheitRange && !hasCelsiusRange)
                                                {
                                                    column = rangeFColumn;
                                                    tempUnit = "F";
                                                }
                                                else
                                                {
                                                    column = rangeCColumn;
                                                    tempUnit = "C";
                                                }
                                            }
                                            if (column != rangeFColumn && column != rangeCColumn)
                                            {
                                                column = rangeCColumn;
                                            }

                                            string temp = "";
                                            if (theWorkbook.GetCellValue(row, column) != null)
                                            {
                                                //Fix up temperature
                                                temp = theWorkbook.GetCellValue(row, column).ToString();
                                                tempFixUp(temp, ref ibp, ref fbp);
                                            }

                                            // GCInputNode is fetched again from the crude because
                                            // it may still point at the last Component created.
                                            // The new Cut carries its attributes in the order
                                            // Name, IBP, FBP, CompBasis, TempUnit.
                                            GCInputNode = crudeNode.SelectSingleNode("GCInput");
                                            XmlNode valNode = AppendAttr("Cut", new string[] { "Name", "IBP", "FBP", "CompBasis", "TempUnit" }, new string[] { cutName, ibp, fbp, "wt %", tempUnit } );
                                            wtCutNode = GCInputNode.AppendChild(valNode);
                                            needWtCut = false;
                                            column = savedColumn;
                                        }
                                        // Each filled cell becomes a Component whose Value is the
                                        // raw cell text and whose Label is the label-row header. A
                                        // column with no header adds no Component, although its
                                        // cut may already have been created by then.
                                        if (theWorkbook.GetCellValue(propertyStartRow, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(propertyStartRow, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            wtCutNode.AppendChild(GCInputNode);

                                        }
                                    }
                                    // A cell matches at most one basis, but a row that has filled
                                    // columns of both bases gets two Cut elements with the same
                                    // name, one per basis.
                                    if (basis == "vol %")
                                    {
                                        if (needVolCut == true)
                                        {
                                            int savedColumn = column;
                                            if (theWorkbook.GetCellValue(row, cutPropHeaderColumn) != null)
                                            {
                                                cutName = theWorkbook.GetCellValue(row, cutPropHeaderColumn).ToString();
                                            }
                                            else
                                            {
                                                cutName = "Cut" + (cutsCount + 1);
                                            }
                                            string ibp = "";
                                            string fbp = "";
                                            string tempUnit = "";
                                            if (hasCelsiusRange || hasFahrenheitRange)
                                            {
                                                if (hasFahrenheitRange && !hasCelsiusRange)
                                                {
                                                    column = rangeFColumn;
                                                    tempUnit = "F";
                                                }
                                                else
                                                {
                                                    column = rangeCColumn;
                                                    tempUnit = "C";
                                                }
                                            }
                                            if (column != rangeFColumn && column != rangeCColumn)
                                            {
                                                column = rangeCColumn;
                                                ibp = "";
                                                fbp = "";
                                            }

                                            string temp = "";
                                            if (theWorkbook.GetCellValue(row, column) != null)
                                            {
                                                //Fix up temperature
                                                temp = theWorkbook.GetCellValue(row, column).ToString();
                                                tempFixUp(temp, ref ibp, ref fbp);
                                            }

                                            GCInputNode = crudeNode.SelectSingleNode("GCInput");
                                            // The vol % cut is written with the CompBasis text "vt
                                            // %", the same text the bulk light-end lookups below
                                            // search for.
                                            XmlNode valNode = AppendAttr("Cut", new string[] { "Name", "IBP", "FBP", "CompBasis", "TempUnit" }, new string[] { cutName, ibp, fbp, "vt %", tempUnit } );
                                            volCutNode = GCInputNode.AppendChild(valNode);
                                            needVolCut = false;
                                            column = savedColumn;
                                        }
                                        if (theWorkbook.GetCellValue(propertyStartRow, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(propertyStartRow, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            volCutNode.AppendChild(GCInputNode);

                                        }
                                    }
                                }
                            }
                        }

                        cutsCount++;
                    }
                }
                //BulkLightEndInfo part1
                if (HasMethane == true || HasStarNpentane2 == true)
                {
                    // This section runs only for whole-crude blocks, because both flags can only
                    // be set for them. needWtBulk and needVolBulk are shared by the
                    // methane-to-n-butane pass and the iso-pentane-to-n-pentane pass, so the crude
                    // gets at most one BulkLightEndInfo per basis, and values of the same basis
                    // from both passes land in the same element.
                    bool needWtBulk = true;
                    bool needVolBulk = true;
                    row = crudeStartRows[i];
                    if (HasMethane == true)
                    {
                        for (column = methaneColumn; column <= nbutaneColumn; column++)
                        {
                            row = crudeStartRows[i];
                            string tempString = "";
                            string parsedVal = "";
                            string basis = "";
                            string label = "";
                            if (theWorkbook.GetCellValue(row, column) != null)
                            {
                                tempString = theWorkbook.GetCellValue(row, column).ToString();
                            }
                            if (tempString != "")
                            {
                                parsedVal = tempString;
                                // The row cursor is reused to read the unit and label rows. It is
                                // reset to the crude row at the top of each column iteration.
                                row = propertyEndRow;
                                if (theWorkbook.GetCellValue(row, column) != null)
                                {
                                    basis = theWorkbook.GetCellValue(row, column).ToString();
                                }
                                if (basis != "")
                                {
                                    if (basis == "wt %")
                                    {
                                        if (needWtBulk == true)
                                        {
                                            // InputLightEnds is the bool true formatted with the
                                            // invariant number format, which gives "True";
                                            // LightEndPercentage is written empty.
                                            GCInputNode = AppendAttr("BulkLightEndInfo", new string[] { "CompBasis", "InputLightEnds", "LightEndPercentage" }, new string[] { "wt %", true.ToString( CultureInfo.InvariantCulture.NumberFormat), "" });
                                            crudeNode.AppendChild(GCInputNode);
                                            needWtBulk = false;
                                        }
                                        // This lookup only finds a node because the element was
                                        // created above with CompBasis equal to basis, which is
                                        // "wt %".
                                        XmlNode NodeCheck = crudeNode.SelectSingleNode("descendant::BulkLightEndInfo[@CompBasis='" + basis + "']");
                                        row = propertyStartRow;
                                        if (theWorkbook.GetCellValue(row, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(row, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            NodeCheck.AppendChild(GCInputNode);

                                        }

                                    }
                                    if (basis == "vol %")
                                    {
                                        if (needVolBulk == true)
                                        {
                                            GCInputNode = AppendAttr("BulkLightEndInfo", new string[] { "CompBasis", "InputLightEnds", "LightEndPercentage" }, new string[] { "vt %", true.ToString( CultureInfo.InvariantCulture.NumberFormat), "" });
                                            crudeNode.AppendChild(GCInputNode);
                                            needVolBulk = false;
                                        }
                                        // The vol % element is found by the fixed "vt %" text it
                                        // was created with, since basis here holds "vol %" and
                                        // would not match that attribute.
                                        XmlNode NodeCheck = crudeNode.SelectSingleNode("descendant::BulkLightEndInfo[@CompBasis='vt %']");
                                        row = propertyStartRow;
                                        if (theWorkbook.GetCellValue(row, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(row, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            NodeCheck.AppendChild(GCInputNode);

                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (HasStarNpentane2 == true)
                    {
                        // The second pass reads the iso-pentane to n-pentane columns of the name
                        // row and adds Components to the same per-basis BulkLightEndInfo elements,
                        // creating one only if the first pass did not.
                        row = crudeStartRows[i];
                        for (column = isopentaneColumn; column <= starNpentaneColumn; column++)
                        {
                            row = crudeStartRows[i];
                            string tempString = "";
                            string parsedVal = "";
                            string basis = "";
                            string label = "";
                            if (theWorkbook.GetCellValue(row, column) != null)
                            {
                                tempString = theWorkbook.GetCellValue(row, column).ToString();
                            }
                            if (tempString != "")
                            {
                                parsedVal = tempString;
                                row = propertyEndRow;
                                if (theWorkbook.GetCellValue(row, column) != null)
                                {
                                    basis = theWorkbook.GetCellValue(row, column).ToString();
                                }
                                if (basis != "")
                                {
                                    if (basis == "wt %")
                                    {
                                        if (needWtBulk == true)
                                        {
                                            GCInputNode = AppendAttr("BulkLightEndInfo", new string[] { "CompBasis", "InputLightEnds", "LightEndPercentage" }, new string[] { "wt %", true.ToString( CultureInfo.InvariantCulture.NumberFormat), "" });
                                            crudeNode.AppendChild(GCInputNode);
                                            needWtBulk = false;
                                        }
                                        XmlNode NodeCheck = crudeNode.SelectSingleNode("descendant::BulkLightEndInfo[@CompBasis='" + basis + "']");
                                        row = propertyStartRow;
                                        if (theWorkbook.GetCellValue(row, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(row, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            NodeCheck.AppendChild(GCInputNode);

                                        }


                                    }
                                    if (basis == "vol %")
                                    {
                                        if (needVolBulk == true)
                                        {
                                            GCInputNode = AppendAttr("BulkLightEndInfo", new string[] { "CompBasis", "InputLightEnds", "LightEndPercentage" }, new string[] { "vt %", true.ToString( CultureInfo.InvariantCulture.NumberFormat), "" });
                                            crudeNode.AppendChild(GCInputNode);
                                            needVolBulk = false;
                                        }
                                        XmlNode NodeCheck = crudeNode.SelectSingleNode("descendant::BulkLightEndInfo[@CompBasis='vt %']");
                                        row = propertyStartRow;
                                        if (theWorkbook.GetCellValue(row, column) != null)
                                        {
                                            label = theWorkbook.GetCellValue(row, column).ToString();
                                            GCInputNode = doc.CreateNode("element", "Component", "");
                                            attr = doc.CreateAttribute("Value");
                                            attr.Value = parsedVal;
                                            GCInputNode.Attributes.Append(attr);
                                            attr = doc.CreateAttribute("Label");
                                            attr.Value = label;
                                            GCInputNode.Attributes.Append(attr);
                                            NodeCheck.AppendChild(GCInputNode);

                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                //distillation input
                cutsCount = 0;
                // Distillation rows run from the name row to the block end for every block,
                // including the name row of whole crude. Each row gets a Cut under
                // DistillationInput whose IBP and FBP always come from the F range column.
                for (row = crudeStartRows[i]; row <= loCrudeRowEndIndex; row++)
                {
                    column = cutPropHeaderColumn;
                    string cutNameString = "";

                    if (theWorkbook.GetCellValue(row, column) != null)
                    {
                        cutNameString = theWorkbook.GetCellValue(row, column).ToString();
                    }
                    else
                    {
                        // This counter was reset just above, so default names here count from the
                        // name row: the first unlabeled row of the block is "Cut1".
                        cutNameString = "Cut" + (cutsCount + 1);
                    }
                    string distFBP = "";
                    string distIBP = "";

                    column = rangeFColumn;
                    string distTemperature = "";
                    if (theWorkbook.GetCellValue(row, column) != null)
                    {
                        distTemperature = theWorkbook.GetCellValue(row, column).ToString();
                        tempFixUp(distTemperature, ref distIBP, ref distFBP);
                    }
                    XmlNode distInputNode = crudeNode.SelectSingleNode("DistillationInput");
                    // The Cut gets a fixed vol % basis, unit "%", temperature unit F and method
                    // TBP, and its attribute order places FBP before IBP.
                    GCInputNode = AppendAttr("Cut", new string[] { "Name", "CompBasis", "Unit", "FBP", "IBP", "TempUnit", "Method" }, new string[] { cutNameString, "vol %", "%", distFBP, distIBP, "F", "TBP" });
                    XmlNode cutProperty = distInputNode.AppendChild(GCInputNode);

                    cutsCount++;
                    // Each filled column from distIBPColumn to distFBPColumn becomes a DistPoint
                    // whose Value is the cell text, with "End" written as "FBP". The Yield comes
                    // from the label-row header: 0 for the IBP header, 100 for the end-point
                    // header, and for a header such as "ASTM Distillation 50 %" the text after the
                    // first "n" up to the character before "%", which gives " 50" with its leading
                    // space kept.
                    for (column = distIBPColumn; column <= distFBPColumn; column++)
                    {
                        int thisRow = 0;
                        thisRow = row;
                        string name = "";
                        string yield = "";
                        string distTemp = "";
                        int firstIndex = 0;
                        int lastIndex = 0;
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            distTemp = theWorkbook.GetCellValue(row, column).ToString();
                            if (distTemp == "End")
                            {
                                distTemp = "FBP";
                            }
                            row = propertyStartRow;
                            if (theWorkbook.GetCellValue(row, column) != null)
                            {
                                name = theWorkbook.GetCellValue(row, column).ToString();
                                if (name.Contains("ASTM Distillation IBP"))
                                {
                                    yield = "0";
                                }
                                if (name.Contains("ASTM Distillation End point"))
                                {
                                    yield = "100";
                                }
                                if (name.Contains("ASTM Distillation") && name.Contains("%"))
                                {
                                    firstIndex = name.IndexOf("n");
                                    lastIndex = name.IndexOf("%");
                                    yield = name.Substring(firstIndex + 1, lastIndex - firstIndex - 2);
                                }
                            }
                            XmlNode distNode = doc.CreateNode("element", "DistPoint", "");
                            XmlAttribute distVal = doc.CreateAttribute("Value");
                            distVal.Value = distTemp;
                            distNode.Attributes.Append(distVal);
                            distVal = doc.CreateAttribute("Yield");
                            distVal.Value = yield;
                            distNode.Attributes.Append(distVal);
                            cutProperty.AppendChild(distNode);

                            // The cut row is restored because the cursor was borrowed to read the
                            // header row.
                            row = thisRow;
                        }
                    }
                    // A distillation Cut with no DistPoint is removed again, so rows without
                    // distillation data leave nothing behind; the counter has already advanced, so
                    // later default names still count that row.
                    if (cutProperty.HasChildNodes == false)
                        distInputNode.RemoveChild(cutProperty);
                }
                if (isWholeCrude == true)
                {
                    //bulk properties
                    for (column = countryColumn + 11; column < notesColumn - 12; column++)
                    {
                        // Bulk properties are written only for whole crude, from the name row,
                        // across columns starting at countryColumn + 11 and stopping before
                        // notesColumn - 12.
                        string value = "";
                        string name = "";
                        string unit = "";
                        string temp = "";
                        string specUnit = "";
                        string unitHolder = "";
                        row = crudeStartRows[i];
                        // Columns 139 to 151 are always skipped by absolute number, whatever
                        // headers the scan found; an empty cell on the name row also skips the
                        // column.
                        if (column != 139 && column != 140 && column != 141 && column != 142 && column != 143 && column != 144 && column != 145 && column != 146 && column != 147 && column != 148 && column != 149 && column != 150 && column != 151 && theWorkbook.GetCellValue(row, column) != null)
                        {
                            value = theWorkbook.GetCellValue(row, column).ToString();
                            value = value.Trim();
                            // Placeholder text ("-", text containing three spaces and a dash, "no
                            // flow", "not analyzed") counts as no value, so no property element is
                            // written for it.
                            if (value == "-" || value.Contains("   -")  || value.Contains("no flow")  || value == "not analyzed")
                            {
                                value = "";
                            }
                            if (value != "")
                            {
                                int ind = 0;
                                int len = 0;
                                int ind3 = 0;
                                int ind4 = 0;
                                row = propertyStartRow;
                                if (theWorkbook.GetCellValue(row, column) != null)
                                {
                                    // The header becomes an element name: spaces, slashes, opening
                                    // brackets and commas turn into underscores, closing brackets
                                    // are dropped, ">" becomes "lsthn" and "&" becomes "_and_".
                                    // For example, "Pour point (upper)" becomes
                                    // "Pour_point__upper". The digits of "2,2-Dimethylpropane" are
                                    // spelled out first, since an XML name cannot start with a
                                    // digit, giving "two_two-Dimethylpropane".
                                    name = theWorkbook.GetCellValue(row, column).ToString();
                                    if (name == "2,2-Dimethylpropane")
                                    {
                                        name = name.Replace("2", "two");
                                    }
                                    name = name.Replace(' ', '_');
                                    name = name.Replace('/', '_');
                                    name = name.Replace('(', '_');
                                    name = name.Replace(")", "");
                                    name = name.Replace(',', '_');
                                    name = name.Replace(">", "lsthn");
                                    name = name.Replace("&", "_and_");
                                }

                                row = propertyEndRow;
                                if (theWorkbook.GetCellValue(row, column) != null)
                                {
                                    // A unit containing "degrees" keeps only the text after its
                                    // first "s", so "degrees F" becomes "F". For "Degrees" the
                                    // last character is dropped as well, so "(Degrees C)" becomes
                                    // "C".
                                    unit = theWorkbook.GetCellValue(row, column).ToString();
                                    unitHolder = unit;
                                    if (unit.Contains("degrees"))
                                    {
                                        ind = unit.IndexOf('s');
                                        len = unit.Length;
                                        unit = unit.Substring(ind + 1, len - (ind + 1)).Trim();
                                    }
                                    if (unit.Contains("Degrees"))
                                    {
                                        ind = unit.IndexOf('s');
                                        len = unit.Length;
                                        unit = unit.Substring(ind + 1, len - 1 - (ind + 1)).Trim();
                                    }
                                    // For a unit such as "x @ 40 deg. F" or "(@ 40 deg. F)", the
                                    // number after "@" becomes specUnit (the ParameterValue) and the
                                    // text after "deg.", less a closing bracket, becomes temp (the
                                    // ParameterUnit). The unit itself is then cleared. With a comma,
                                    // the part after the comma is kept as the unit and the condition
                                    // is taken from the part before it.
                                    if (unit.Contains('@') && unit.Contains("deg."))
                                    {
                                        if (unit.Contains(','))//Handles the Saturate Value of Octane, particularly if Saturate Value mentioned properly in the stream
                                        {
                                            ind = unit.IndexOf(',');
                                            len = unit.Length;
                                            unit = unit.Substring(ind + 1, len - (ind + 1)).Trim();
                                            unitHolder = unitHolder.Substring(0, ind - 1).Trim();
                                            ind = unitHolder.IndexOf('@');
                                            len = unitHolder.IndexOf('d', ind);
                                            ind3 = unitHolder.IndexOf('g', ind);
                                            ind4 = unitHolder.Length;
                                            specUnit = unitHolder.Substring(ind + 2, len - ind - 3).Trim();
                                            temp = unitHolder.Substring(ind3 + 3, ind4 - (ind3 + 3)).Trim();
                                        }
                                        else
                                        {
                                            ind = unit.IndexOf('@');
                                            len = unit.IndexOf('d', ind);
                                            ind3 = unit.IndexOf('g', ind);
                                            ind4 = unit.Length;
                                            unit = unit.Substring(0, ind4).Trim();
                                            ind4 = unit.Length;
                                            specUnit = unit.Substring(ind + 2, len - ind - 3).Trim();
                                            temp = unit.Substring(ind3 + 3, ind4 - (ind3 + 3)).Trim(' ', ')');
                                            unit = "";
                                        }
                                    }
                                }

                                // The four separators cover both "deg." spellings and the
                                // degree-sign forms, and valueFixUp splits at whichever of them
                                // appears first in the value.
                                string[] stringSeparators = new string[] { "deg. F", "deg. C", "°C",  "°F" };
                                string[] spaceSeparators = new string[] { " " };
                                string[] conditionWords = null;
                                string[] valueWords = null;
                                value = value.Trim();
                                //Viscosity Handle
                                if (name == "Viscosity")
                                {
                                    // A viscosity value that names its own temperature is split by
                                    // valueFixUp: the last word before the separator becomes
                                    // ParameterValue and the last word after it becomes the value,
                                    // so "40 deg. C 5.3" gives 40, 5.3, ParameterUnit C and unit
                                    // cSt. Once one branch has replaced the value with the bare
                                    // number, the later Contains checks no longer match, so only
                                    // one branch applies.
                                    if (value.Contains("deg. F") || value.Contains("deg. C") || value.Contains("°C") || value.Contains("°F"))
                                    {
                                        unit = "cSt";
                                        if (value.Contains("deg. F"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            temp = "F";
                                        }
                                        if (value.Contains("deg. C"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            temp = "C";
                                        }
                                        if (value.Contains("°C"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            value = value.Replace("cSt", "");

                                            temp = "C";
                                        }
                                        if (value.Contains("°F"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            value = value.Replace("cSt", "");
                                            temp = "F";
                                        }
                                    }
                                }

                                //Refractive Index Handle
                                if (name == "Refractive_index")
                                {
                                    // The header "Refractive index" arrives here as
                                    // "Refractive_index" after the renaming above; its temperature
                                    // is split out the same way as for viscosity, but the unit is
                                    // left as read.
                                    if (value.Contains("deg. F") || value.Contains("deg. C"))
                                    {
                                        if (value.Contains("deg. F"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            temp = "F";
                                        }
                                        if (value.Contains("deg. C"))
                                        {
                                            valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                            specUnit = conditionWords[conditionWords.Length - 1];
                                            value = valueWords[valueWords.Length - 1];
                                            temp = "C";
                                        }
                                    }
                                }
                                //RVP Bulk Property handle
                                if (name == "Rvp")
                                {
                                    // For RVP, a value containing both "@" and ":" keeps only the
                                    // text after the first colon, and the units "psi" and "lb" are
                                    // both written as "psia".
                                    if (value.Contains("@") && value.Contains(":"))//Property 61-62 Special Case
                                    {
                                        ind = value.IndexOf(":");
                                        value = value.Substring(ind + 1);
                                    }
                                    if (unit == "psi" || unit == "lb")
                                    {
                                        unit = "psia";
                                    }
                                }

                                // Every "=" is removed before the bound handling, so "<=5" is read
                                // as "<5" and becomes 4.95.
                                if (value.Contains("="))
                                {
                                    value = value.Replace("=", "");
                                }
                                if (!value.Contains("@"))
                                {
                                    if (value.Contains(">"))
                                    {
                                        value = value.Replace(">", "").Trim();
                                        value = (Convert.ToDouble(value) * 1.01).ToString();
                                    }
                                    else if (value.Contains("<"))
                                    {
                                        if (value.Contains("<.0."))
                                        {
                                            value = value.Replace("<.", "").Trim();
                                        }
                                        else if (value.Contains("<."))
                                        {
                                            value = ("0" + value.Replace("<", "").Trim());
                                        }
                                        else
                                        {
                                            value = value.Replace("<", "").Trim();
                                        }
                                        value = (Convert.ToDouble(value) * 0.99).ToString();
                                    }
                                }


                                // Each bulk property becomes its own element under BulkProperty,
                                // named after the converted header and carrying Unit,
                                // ParameterValue, ParameterUnit and Value; a header that repeats
                                // produces repeated elements with the same name.
                                XmlNode bulkPropertyNode = crudeNode.SelectSingleNode("BulkProperty");
                                GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit", "Value" }, new string[] { unit, specUnit, temp, value });
                                bulkPropertyNode.AppendChild(GCInputNode);
                            }
                        }
                    }
                }
                // This is the only direct Cut child of the crude, since the other Cut elements sit
                // under GCInput and DistillationInput; every later SelectSingleNode("Cut") on the
                // crude therefore finds it.
                XmlNode cutNode = doc.CreateNode("element", "Cut", "");
                crudeNode.AppendChild(cutNode);
                //cut names
                cutsCount = 0;
                column = cutPropHeaderColumn;
                // Cut labels start at crudeRowIndex, so the name row of whole crude is not a cut.
                // Attribute numbers count from 0 while default names count from 1, so an unlabeled
                // first row gives P0 = "Cut1".
                for (row = crudeRowIndex; row <= loCrudeRowEndIndex; row++)
                {
                    string cutLabel = "";
                    if (theWorkbook.GetCellValue(row, column) != null)
                    {
                        cutLabel = theWorkbook.GetCellValue(row, column).ToString();
                    }
                    else
                    {
                        cutLabel = "Cut" + (cutsCount + 1);
                    }
                    cutNode = crudeNode.SelectSingleNode("Cut");
                    XmlAttribute crudeCutAttribute = doc.CreateAttribute("P" + cutsCount);
                    crudeCutAttribute.Value = cutLabel;
                    cutNode.Attributes.Append(crudeCutAttribute);
                    cutsCount++;
                }
                //cut IBP and FBP
                XmlNode ibpCutNode = crudeNode.SelectSingleNode("Cut");
                XmlNode ibpNode = doc.CreateNode("element", "IBP", "");
                XmlAttribute ibpNodeAttribute = doc.CreateAttribute("Unit");
                // This condition gives F only when an F range was found and no C range, and C in
                // every other case, including when no range was found; it agrees with the
                // range-column choice further down.
                if (hasCelsiusRange || (hasCelsiusRange && hasFahrenheitRange) || (hasCelsiusRange == false && hasFahrenheitRange == false))
                {
                    ibpNodeAttribute.Value = "C";
                }
                else
                {
                    ibpNodeAttribute.Value = "F";
                }
                ibpNode.Attributes.Append(ibpNodeAttribute);
                ibpNodeAttribute = doc.CreateAttribute("ParameterValue");
                // ParameterValue and ParameterUnit are appended without a value, so both appear as
                // empty attributes on IBP and FBP.
                ibpNode.Attributes.Append(ibpNodeAttribute);
                ibpNodeAttribute = doc.CreateAttribute("ParameterUnit");
                ibpNode.Attributes.Append(ibpNodeAttribute);
                ibpCutNode.AppendChild(ibpNode);
                XmlNode fbpCutNode = crudeNode.SelectSingleNode("Cut");
                XmlNode fbpNode = doc.CreateNode("element", "FBP", "");
                XmlAttribute fbpNodeAttribute = doc.CreateAttribute("Unit");
                if (hasCelsiusRange || (hasCelsiusRange && hasFahrenheitRange) || (hasCelsiusRange == false && hasFahrenheitRange == false))
                {
                    fbpNodeAttribute.Value = "C";
                }
                else
                {
                    fbpNodeAttribute.Value = "F";
                }
                fbpNode.Attributes.Append(fbpNodeAttribute);
                fbpNodeAttribute = doc.CreateAttribute("ParameterValue");
                fbpNode.Attributes.Append(fbpNodeAttribute);
                fbpNodeAttribute = doc.CreateAttribute("ParameterUnit");
                fbpNode.Attributes.Append(fbpNodeAttribute);
                fbpCutNode.AppendChild(fbpNode);
                // When neither range flag is set, IBP and FBP get no point children. Otherwise
                // each row from crudeRowIndex to the block end adds a P-numbered child to both,
                // holding the split range text; a row with no range cell still gets empty P
                // elements, so each number matches the P attribute of the same cut label.
                if (hasCelsiusRange || hasFahrenheitRange)
                {
                    int count = 0;
                    if (hasFahrenheitRange && !hasCelsiusRange)
                    {
                        column = rangeFColumn;
                    }
                    else
                    {
                        column = rangeCColumn;
                    }
                    for (row = crudeRowIndex; row <= loCrudeRowEndIndex; row++)
                    {
                        string fbpText = "";
                        string rangeText = "";
                        string pointName = "";
                        string ibpText = "";
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            rangeText = theWorkbook.GetCellValue(row, column).ToString();
                            tempFixUp(rangeText, ref ibpText, ref fbpText);
                        }
                        pointName = "P" + count;
                        XmlNode fbpNodeNew = crudeNode.SelectSingleNode("Cut").SelectSingleNode("FBP");
                        XmlNode fbpNodeTemp = doc.CreateNode("element", pointName, "");
                        fbpNodeNew.AppendChild(fbpNodeTemp);
                        fbpNodeNew.SelectSingleNode(pointName).InnerText = fbpText;

                        XmlNode ibpNodeNew = crudeNode.SelectSingleNode("Cut").SelectSingleNode("IBP");
                        XmlNode ibpNodeTemp = doc.CreateNode("element", pointName, "");
                        ibpNodeNew.AppendChild(ibpNodeTemp);
                        ibpNodeNew.SelectSingleNode(pointName).InnerText = ibpText;
                        count++;
                    }
                }

                //cut properties
                for (column = countryColumn + 7; column < notesColumn - 12; column++)
                {
                    // Cut properties are written for every block, not just whole crude, across
                    // columns starting at countryColumn + 7, four columns before the bulk range,
                    // up to but not including notesColumn - 12. Each column gets a header-based
                    // element with one P child per row value.
                    string name = "";
                    string unit = "";
                    string unitHolder = "";
                    string specUnit = "";
                    string temp = "";
                    int ind1 = 0;
                    int ind2 = 0;
                    int ind3 = 0;
                    int ind4 = 0;
                    row = propertyStartRow;
                    // The same absolute columns 139 to 151 are skipped here; all other columns in
                    // the range get a header-based element even when every row is empty, and that
                    // element is removed again at the end.
                    if (column != 139 && column != 140 && column != 141 && column != 142 && column != 143 && column != 144 && column != 145 && column != 146 && column != 147 && column != 148 && column != 149 && column != 150 && column != 151)
                    {
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            name = theWorkbook.GetCellValue(row, column).ToString();
                            if (name == "2,2-Dimethylpropane")
                            {
                                name = name.Replace("2", "two");
                            }
                            name = name.Replace(' ', '_');
                            name = name.Replace('/', '_');
                            name = name.Replace('(', '_');
                            name = name.Replace(")", "");
                            name = name.Replace(',', '_');
                            name = name.Replace(">", "lsthn");
                            name = name.Replace("&", "_and_");
                        }
                        row = propertyEndRow;
                        if (theWorkbook.GetCellValue(row, column) != null)
                        {
                            // The unit row is parsed exactly as for bulk properties, giving unit,
                            // specUnit as ParameterValue and temp as ParameterUnit for the
                            // header-based element.
                            unit = theWorkbook.GetCellValue(row, column).ToString();
                            unitHolder = unit;
                            if (unit.Contains("degrees"))
                            {
                                ind1 = unit.IndexOf('s');
                                ind2 = unit.Length;
                                unit = unit.Substring(ind1 + 1, ind2 - (ind1 + 1)).Trim();
                            }
                            if (unit.Contains("Degrees"))
                            {
                                ind1 = unit.IndexOf('s');
                                ind2 = unit.Length;
                                unit = unit.Substring(ind1 + 1, ind2 - 1 - (ind1 + 1)).Trim();
                            }
                            if (unit.Contains('@') && unit.Contains("deg."))
                            {
                                if (unit.Contains(','))//Handling the SaturateValue of Octane, particularly if Saturate value is mentioned properly in the stream
                                {
                                    ind1 = unit.IndexOf(',');
                                    ind2 = unit.Length;
                                    unit = unit.Substring(ind1 + 1, ind2 - (ind1 + 1)).Trim();
                                    unitHolder = unitHolder.Substring(0, ind1 - 1).Trim();
                                    ind1 = unitHolder.IndexOf('@');
                                    ind2 = unitHolder.IndexOf('d', ind1);
                                    ind3 = unitHolder.IndexOf('g', ind1);
                                    ind4 = unitHolder.Length;
                                    specUnit = unitHolder.Substring(ind1 + 2, ind2 - ind1 - 3).Trim();
                                    temp = unitHolder.Substring(ind3 + 3, ind4 - (ind3 + 3)).Trim();
                                }
                                else
                                {
                                    ind1 = unit.IndexOf('@');
                                    ind2 = unit.IndexOf('d', ind1);
                                    ind3 = unit.IndexOf('g', ind1);
                                    ind4 = unit.Length;
                                    unit = unit.Substring(0, ind4).Trim();
                                    ind4 = unit.Length;
                                    specUnit = unit.Substring(ind1 + 2, ind2 - ind1 - 3).Trim();
                                    temp = unit.Substring(ind3 + 3, ind4 - (ind3 + 3)).Trim(' ', ')');
                                    unit = "";
                                }
                            }
                        }

                        XmlNode cutPropertyNode = crudeNode.SelectSingleNode("Cut");
                        // Viscosity, too, gets this node from its headers. A value that names its
                        // test temperature goes to the node chosen or created for it below.
                        GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, specUnit, temp });
                        XmlNode propertyNode = cutPropertyNode.AppendChild(GCInputNode);
                        // firstPropertyNode keeps hold of the header-based element even when
                        // propertyNode is switched to a condition-specific element, so it can be
                        // removed at the end if no value was written into it.
                        XmlNode firstPropertyNode = propertyNode;
                        // pointCount advances exactly once for every row, whether the cell is
                        // empty, a placeholder or a real value. P numbers therefore follow row
                        // position from crudeRowIndex and match the P attributes of the cut
                        // labels.
                        int pointCount = 0;
                        for (row = crudeRowIndex; row <= loCrudeRowEndIndex; row++)
                        {
                            string pointName = "";
                            string value = "";
                            if (theWorkbook.GetCellValue(row, column) != null)
                            {
                                value = theWorkbook.GetCellValue(row, column).ToString();
                                value = value.Trim();
                                // Asterisks are removed before the placeholder test, so a flagged
                                // value like "12.5*" is kept as 12.5.
                                if (value.Contains("*"))
                                {
                                    value = value.Replace("*", "");
                                }
                                // Besides the bulk placeholders, empty text and "NES" also count
                                // as no value here; the row's number is used up without a point
                                // being written.
                                if (value == "-" || value.Contains("   -") || value.Contains("no flow") || value == "" || value == "NES" || value == "not analyzed")
                                {
                                    value = "";
                                    pointCount++;
                                }
                                if (value != "")
                                {
                                    string[] stringSeparators = new string[] { "deg. F", "deg. C", "°C", "°F" };
                                    string[] spaceSeparators = new string[] { " " };
                                    string[] parts = null;
                                    string[] conditionWords = null;
                                    string[] valueWords = null;
                                    string rating = "";
                                    XmlNode pointNode;

                                    //Viscosity Handle
                                    if (name == "Viscosity")
                                    {
                                        if (value.Contains("deg. F") || value.Contains("deg. C") || value.Contains("°C") || value.Contains("°F"))
                                        {
                                            // unit, specUnit and temp belong to the column, not
                                            // the row, so a change made while parsing one row's
                                            // value carries over to later rows of the same column,
                                            // and so does the element propertyNode last pointed
                                            // at.
                                            unit = "cSt";
                                            if (value.Contains("deg. F"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                temp = "F";
                                            }
                                            if (value.Contains("deg. C"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                temp = "C";
                                            }
                                            if (value.Contains("°C"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                value = value.Replace("cSt", "");

                                                temp = "C";
                                            }
                                            if (value.Contains("°F"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                value = value.Replace("cSt", "");
                                                temp = "F";
                                            }

                                            // An existing child of Cut with the same name and the
                                            // same second attribute, ParameterValue, is reused, so
                                            // all viscosity values at 40 share one element and
                                            // values at another temperature get their own. The
                                            // header-based element itself is chosen when its
                                            // ParameterValue equals the parsed temperature.
                                            bool found = false;
                                            if (cutPropertyNode.HasChildNodes)
                                            {
                                                for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                                {
                                                    XmlAttributeCollection ttAttributes;
                                                    ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                    if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[1].Value == specUnit)
                                                    {
                                                        propertyNode = cutPropertyNode.ChildNodes[yy];
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (found == false)
                                            {
                                                XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                                GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, specUnit, temp });
                                                propertyNode = cutNode1.AppendChild(GCInputNode);
                                            }
                                        }
                                    }

                                    //Refractive Index Handle
                                    if (name == "Refractive_index")
                                    {
                                        // Refractive index uses the same ParameterValue matching
                                        // as viscosity, so values at different temperatures end up
                                        // under separate Refractive_index elements.
                                        if (value.Contains("deg. F") || value.Contains("deg. C"))
                                        {
                                            if (value.Contains("deg. F"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                temp = "F";
                                            }
                                            if (value.Contains("deg. C"))
                                            {
                                                valueFixUp(value, stringSeparators, spaceSeparators, out conditionWords, out valueWords);
                                                specUnit = conditionWords[conditionWords.Length - 1];
                                                value = valueWords[valueWords.Length - 1];
                                                temp = "C";
                                            }
                                            bool found = false;
                                            if (cutPropertyNode.HasChildNodes)
                                            {
                                                for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                                {
                                                    XmlAttributeCollection ttAttributes;
                                                    ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                    if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[1].Value == specUnit)
                                                    {
                                                        propertyNode = cutPropertyNode.ChildNodes[yy];
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (found == false)
                                            {
                                                XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                                GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, specUnit, temp });
                                                propertyNode = cutNode1.AppendChild(GCInputNode);
                                            }
                                        }
                                    }

                                    //Penetration Handle
                                    if (name == "Penetration")
                                    {
                                        // Penetration splits on ":" instead of the temperature
                                        // separators. When the text mentions "deg. C", the value
                                        // is the part after the last colon, the condition is
                                        // always written as 25 C whatever temperature the text
                                        // names, and the unit is "mm/10" when the first part names
                                        // mm with 10 or 0.1, otherwise "mm". For example, "mm/10 @
                                        // 25 deg. C: 85" gives the value " 85" and the unit mm/10.
                                        stringSeparators = new string[] { ":" };
                                        if (value.Contains("deg. C"))
                                        {
                                            parts = value.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            value = parts[parts.Length - 1];
                                            specUnit = "25";
                                            temp = "C";
                                            if (parts[0].Contains("mm") && (parts[0].Contains("10") || parts[0].Contains("0.1")))
                                            {
                                                unit = "mm/10";
                                            }
                                            else
                                            {
                                                unit = "mm";
                                            }

                                        }
                                        // Unlike viscosity, this match-or-create step runs for
                                        // every penetration value, not only those naming a
                                        // temperature.
                                        bool found = false;
                                        if (cutPropertyNode.HasChildNodes)
                                        {
                                            for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                            {
                                                XmlAttributeCollection ttAttributes;
                                                ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[1].Value == specUnit)
                                                {
                                                    propertyNode = cutPropertyNode.ChildNodes[yy];
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (found == false)
                                        {
                                            XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                            GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, specUnit, temp });
                                            propertyNode = cutNode1.AppendChild(GCInputNode);
                                        }
                                    }


                                    //RVP insert
                                    if (name == "Rvp")
                                    {
                                        // In cuts, RVP values are grouped by the Unit attribute
                                        // instead of by ParameterValue. With a header unit of
                                        // "psi", the header-based element keeps "psi" while unit
                                        // becomes "psia", so the first value creates a second Rvp
                                        // element with Unit psia, later values reuse it, and the
                                        // unused header element is removed at the end.
                                        if (value.Contains("@") && value.Contains(":"))//Property 61-62 Special Case
                                        {
                                            ind1 = value.IndexOf(":");
                                            value = value.Substring(ind1 + 1);
                                        }
                                        if (unit == "psi" || unit == "lb")
                                        {
                                            unit = "psia";
                                        }

                                        bool found = false;

                                        if (cutPropertyNode.HasChildNodes)
                                        {
                                            for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                            {
                                                XmlAttributeCollection ttAttributes;
                                                ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[0].Value == unit)
                                                {
                                                    propertyNode = cutPropertyNode.ChildNodes[yy];
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (found == false)
                                        {
                                            XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                            GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, "", "" });
                                            propertyNode = cutNode1.AppendChild(GCInputNode);
                                        }
                                    }

                                    //Flash point
                                    if (name == "Flash_pt.")
                                    {
                                        // For flash point, text up to the first ")" is dropped and
                                        // then text up to the first ":", so "(PM) : 65" leaves
                                        // "65". Because unit is unchanged here, the header-based
                                        // element usually matches on Unit and is reused.
                                        if (value.Contains(")"))
                                        {
                                            ind1 = value.IndexOf(")");
                                            value = value.Substring(ind1 + 1).Trim();
                                        }
                                        if (value.Contains(":"))//Property 90-93 Special Case
                                        {
                                            ind1 = value.IndexOf(":");
                                            value = value.Substring(ind1 + 1).Trim();
                                        }

                                        bool found = false;

                                        if (cutPropertyNode.HasChildNodes)
                                        {
                                            for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                            {
                                                XmlAttributeCollection ttAttributes;
                                                ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[0].Value == unit)
                                                {
                                                    propertyNode = cutPropertyNode.ChildNodes[yy];
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (found == false)
                                        {
                                            XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                            GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, "", "" });
                                            propertyNode = cutNode1.AppendChild(GCInputNode);
                                        }
                                    }

                                    //RON OR MON
                                    if (name == "RON" || name == "MON")
                                    {
                                        // Only octane numbers with the unit "Other" are parsed.
                                        // They are expected to look like "RON: 0.15 g TEL/l + 98",
                                        // which splits on "+" and ":" into a label, a lead dose
                                        // and the rating. A value without a lead dose, such as
                                        // "RON: 98", gives the rating with an empty dose.
                                        if (unit == "Other")
                                        {
                                            // For "RON: 0.15 g TEL/l + 98", splitting on "+" and
                                            // ":" gives "RON", " 0.15 g TEL/l " and " 98". The
                                            // middle part, trimmed, is cut at its first space, so
                                            // specUnit becomes "0.15" and temp becomes "g TEL/l",
                                            // while the last part, "98", becomes the value.
                                            stringSeparators = new string[] { "+", ":" };
                                            spaceSeparators = new string[] { " " };
                                            if (value.Contains("RON") || value.Contains("MON"))
                                            {
                                                parts = value.Split(stringSeparators, StringSplitOptions.None);
                                                string spaceCheck = parts.Length > 2 ? parts[1].Trim() : "";
                                                rating = parts[parts.Length - 1].Trim();
                                                ind1 = Math.Max(spaceCheck.IndexOf(' '), 0);
                                                temp = spaceCheck.Substring(ind1).Trim();
                                                specUnit = spaceCheck.Substring(0, ind1).Trim();
                                                value = rating;
                                                // The dose is divided by a factor picked by the
                                                // first unit text that matches, tested in this
                                                // order: "g Pb/l" (with a different factor when
                                                // "TEL" also appears), "g TEL/gal", "g TEL per
                                                // liter" or "g TEL/l", any other "g TEL", then "ml
                                                // TEL/l". Since "g TEL/l" is tested before the
                                                // general "g TEL", the order of these checks decides
                                                // the factor, and a dose with none of these units is
                                                // kept as read.
                                                if (temp.Contains("g Pb/l") || temp.Contains("g Pb/l Pb"))
                                                {
                                                    if (temp.Contains("TEL"))
                                                    {
                                                        specUnit = (Convert.ToDouble(specUnit) / 0.436676316).ToString();
                                                    }
                                                    else
                                                    {
                                                        specUnit = (Convert.ToDouble(specUnit) / 2.81607352).ToString();
                                                    }
                                                }
                                                else if (temp.Contains("g TEL/gal"))
                                                {
                                                    specUnit = (Convert.ToDouble(specUnit) / 1.653).ToString();
                                                }
                                                else if (temp.Contains("g TEL per liter") || temp.Contains("g TEL/l"))
                                                {
                                                    specUnit = (Convert.ToDouble(specUnit) / 0.436676316).ToString();
                                                }
                                                else if (temp.Contains("g TEL"))
                                                {
                                                    specUnit = (Convert.ToDouble(specUnit) / 1.653).ToString();
                                                }
                                                else if (temp.Contains("ml TEL/l"))
                                                {
                                                    specUnit = (Convert.ToDouble(specUnit) / 0.264172).ToString();
                                                }
                                                // temp is cleared because the unit text has already
                                                // been used to pick the factor, so octane elements
                                                // are written with an empty ParameterUnit.
                                                temp = "";
                                            }

                                            bool found = false;

                                            if (cutPropertyNode.HasChildNodes)
                                            {
                                                for (int yy = 0; yy < cutPropertyNode.ChildNodes.Count; yy++)
                                                {
                                                    XmlAttributeCollection ttAttributes;
                                                    ttAttributes = cutPropertyNode.ChildNodes[yy].Attributes;
                                                    // Octane values are grouped by both Unit and
                                                    // ParameterValue, so each lead dose gets its own
                                                    // element; values without a dose have an empty
                                                    // ParameterValue and can reuse the header-based
                                                    // element when its ParameterValue is also empty.
                                                    if (cutPropertyNode.ChildNodes[yy].Name == name && ttAttributes[0].Value == unit && ttAttributes[1].Value == specUnit)
                                                    {
                                                        propertyNode = cutPropertyNode.ChildNodes[yy];
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (found == false)
                                            {
                                                XmlNode cutNode1 = crudeNode.SelectSingleNode("Cut");
                                                GCInputNode = AppendAttr(name, new string[] { "Unit", "ParameterValue", "ParameterUnit" }, new string[] { unit, specUnit, temp });
                                                propertyNode = cutNode1.AppendChild(GCInputNode);
                                            }
                                        }
                                    }

                                    // The same bound handling as for bulk values runs after the
                                    // special cases, so ">" and "<" values of any property,
                                    // including a bare octane rating, are turned into numbers
                                    // before being written.
                                    if (!value.Contains("@"))
                                    {
                                        if (value.Contains(">"))
                                        {
                                            value = value.Replace(">", "").Trim();
                                            value = (Convert.ToDouble(value) * 1.01).ToString();
                                        }
                                        else if (value.Contains("<"))
                                        {
                                            if (value.Contains("<.0."))
                                            {
                                                value = value.Replace("<.", "").Trim();
                                            }
                                            else if (value.Contains("<."))
                                            {
                                                value = ("0" + value.Replace("<", "").Trim());
                                            }
                                            else
                                            {
                                                value = value.Replace("<", "").Trim();
                                            }
                                            value = (Convert.ToDouble(value) * 0.99).ToString();
                                        }
                                    }
                                    // The point goes into whatever element propertyNode refers to
                                    // at this moment, which may be a condition-specific element
                                    // chosen for this or an earlier row. Because numbers follow
                                    // row position, an element can hold P0 and P3 with nothing in
                                    // between.
                                    pointName = "P" + pointCount;
                                    pointNode = doc.CreateNode("element", pointName, "");
                                    propertyNode.AppendChild(pointNode);
                                    propertyNode.SelectSingleNode(pointName).InnerText = value;

                                    pointCount++;
                                }
                            }
                            else
                            {
                                pointCount++;
                            }
                        }
                        // Only the header-based element is removed when empty; condition-specific
                        // elements are created only together with a value, so they always have at
                        // least one point.
                        if (firstPropertyNode.HasChildNodes == false)
                            cutPropertyNode.RemoveChild(firstPropertyNode);
                    }
                }
            }
            // The declaration is added after all crudes, and InsertBefore the root puts it first
            // in the document; it names WINDOWS-1252 as the encoding and marks the document
            // standalone.
            XmlDeclaration newNode = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");
            doc.InsertBefore(newNode, myRoot);
        }

        /// <summary>
        /// Finds the first descendant element with the given name whose Name attribute has the given value
        /// </summary>
        /// <param name="parent">Node to search under</param>
        /// <param name="elementName">Name of the element</param>
        /// <param name="nameValue">Value of the Name attribute</param>
        /// <returns>Matching node or null</returns>
        private static XmlNode FindDescendantByName(XmlNode parent, string elementName, string nameValue)
        {
            // The XPath descendant axis searches every depth below parent, and the first element
            // whose Name attribute equals nameValue exactly, case included, is returned; null is
            // returned when none matches. elementName is placed into the XPath text as is, so it
            // must be a valid element name.
            foreach (XmlNode node in parent.SelectNodes("descendant::" + elementName))
            {
                XmlAttribute nameAttr = node.Attributes["Name"];
                if (nameAttr != null && nameAttr.Value == nameValue)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Method to append attributes to an XML node
        /// </summary>
        /// <param name="nodeName">Nmae of the node</param>
        /// <param name="attrName">Name of the attributes</param>
        /// <param name="attrVal">Value of the attributes</param>
        /// <returns>Updated XML node</returns>
        public XmlNode AppendAttr(string nodeName, string[] attrName, string[] attrVal)
        {
            // The element is created from doc but left detached, so the caller has to append it.
            // Attributes are added in array order, and the cut-property lookups depend on that
            // order because they read Attributes[0] as Unit and Attributes[1] as ParameterValue.
            // attrVal must be at least as long as attrName.
            XmlNode returnNode = doc.CreateNode("element", nodeName, "");
            int i = 0;
            for (; i < attrName.Length; i++)
            {
                XmlAttribute tempAttr = doc.CreateAttribute(attrName[i]);
                tempAttr.Value = attrVal[i];
                returnNode.Attributes.Append(tempAttr);
            }
            return returnNode;
        }


        /// <summary>
        /// Fix up function for temperature values
        /// </summary>
        /// <param name="temps"></param>
        /// <param name="IBP"></param>
        /// <param name="FBP"></param>
        public void tempFixUp(String temps, ref String IBP, ref String FBP)
        {
            int firstIndex;
            int lastIndex;
            // A bracketed part is removed first, so "300-400 (C)" becomes "300-400". If the text
            // has a comma but no ")", everything up to and including the first comma is dropped
            // instead, so "C, 300-400" also becomes "300-400".
            if (temps.Contains("(") && temps.Contains(")") || temps.Contains(","))
            {
                firstIndex = temps.IndexOf("(");
                lastIndex = temps.IndexOf(")");
                if (lastIndex > 0)
                {
                    temps = temps.Remove(firstIndex, lastIndex - firstIndex + 1).Trim();
                }
                else
                {
                    firstIndex = temps.IndexOf(",");
                    temps = temps.Remove(0, firstIndex + 1).Trim();
                }
            }
            // The range is split at the first "-" after position 0, so a leading minus sign is
            // never taken as the separator: "100-200" gives 100 and 200, and "-10-50" gives -10
            // and 50. The parts are not trimmed, so "100 - 200" gives "100 " and " 200".
            if (temps.Contains("-") && temps.IndexOf("-", 1) > 0)
            {
                firstIndex = temps.IndexOf("-", 1);
                lastIndex = temps.Length;
                IBP = temps.Substring(0, firstIndex);
                FBP = temps.Substring((firstIndex + 1), (lastIndex - firstIndex - 1));
            }
            else
            {
                // A single value with no range separator is used as both IBP and FBP, so "350"
                // yields 350 for each, and "-10" yields -10.
                IBP = temps;
                FBP = temps;
            }
        }

        /// <summary>
        /// Fix up function for unit and value string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="stringSeparators"></param>
        /// <param name="spaceSeparators"></param>
        /// <param name="conditionWords"></param>
        /// <param name="valueWords"></param>
        public void valueFixUp(String value, string[] stringSeparators, string[] spaceSeparators, out string[] conditionWords, out string[] valueWords)
        {
            string tempResult = "";
            string temp = "";
            // Only the text on either side of the first matching unit separator is used. The last
            // word before it becomes the condition and the last word after it becomes the value.
            // For example "at 40 deg. C 5.3" gives conditionWords ending in "40" and valueWords ending in
            // "5.3". The value must contain one of the separators, otherwise p[1] does not exist.
            string[] p = value.Split(stringSeparators, StringSplitOptions.None);
            tempResult = p[0].Trim();
            temp = p[1].Trim();
            // Both parts are trimmed before the split, so the last word is never an empty trailing
            // entry unless the part itself is empty; a value such as "deg. C 5.3" gives an empty
            // condition.
            conditionWords = tempResult.Split(spaceSeparators, StringSplitOptions.None);
            valueWords = temp.Split(spaceSeparators, StringSplitOptions.None);
        }


        /// <summary>
        /// Method to generate the traded name from crude name 
        /// </summary>
        /// <param name="crudeName"></param>
        /// <returns></returns>
        public string getTradedNameFromCrudeName(string crudeName)
        {
            // The en-US TextInfo is created with user overrides turned off, so the title casing
            // does not depend on the culture settings of the machine.
            TextInfo usTextInfo = new CultureInfo("en-US", false).TextInfo;

            // One trailing "A" or "B" on the sheet name is dropped before the name is cased, so
            // "ARAB LIGHT B" becomes "Arab Light". A letter that ends a longer word, as in
            // "CABINDA", is part of the name and stays.
            if ((crudeName.LastIndexOf("A") == crudeName.Length - 1 || crudeName.LastIndexOf("B") == crudeName.Length - 1) && crudeName.Length > 1 && !char.IsLetter(crudeName[crudeName.Length - 2]))
            {
                crudeName = crudeName.Substring(0, crudeName.Length - 1);

            }
            // The name is lower-cased first because ToTitleCase leaves words that are entirely
            // upper case unchanged; without this step "ARAB LIGHT" would stay as it is instead of
            // becoming "Arab Light".
            string tradedName = crudeName.ToLowerInvariant();
            // A bracketed part becomes a slash-separated part, and "from", "upgrader", commas and
            // closing brackets are removed wherever they occur. For example, "Light Blend (from
            // Field)" becomes "light blend / field" and then "Light Blend / Field". The single
            // double-space replacement shortens runs of spaces once, so four spaces become two.
            tradedName = tradedName.Replace("/", " / ");
            tradedName = tradedName.Replace("(", "/ ");
            tradedName = tradedName.Replace(")", "");
            tradedName = tradedName.Replace(",", "");
            tradedName = tradedName.Replace("from", "");
            tradedName = tradedName.Replace("upgrader", "");
            tradedName = tradedName.Replace("&", "and");
            tradedName = tradedName.Replace("  ", " ");
            tradedName = usTextInfo.ToTitleCase(tradedName);
            // After casing, a few fixed letter groups are restored to upper or mixed case; Replace
            // finds them anywhere, including inside a longer word.
            tradedName = tradedName.Replace("Coco", "CoCo");
            tradedName = tradedName.Replace("Cpc", "CPC");
            tradedName = tradedName.Replace("Sco", "SCO");
            // The final Trim removes spaces left at either end by the removals above, for example
            // when a name ends in "from".
            tradedName = tradedName.Trim();
            return tradedName;
        }
    }
}
