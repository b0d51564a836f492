/*
 * Reads a crude assay from the first sheet of a spreadsheet with FlexCel and turns it into an XML
 * crude document. ProcessFile opens the workbook and scans the top-left block for label text that
 * marks where several things sit: the whole-crude column, the cut columns, the distillation rows
 * and the property labels. It then fills a fixed XML template in passes: distillation cuts with
 * their points, cut names as P-numbered attributes, cut IBP/FBP bounds, per-cut property values,
 * and whole-crude properties. The P index given to each cut in the cut-name pass links the later
 * bound and property values back to that cut. Progress and log lines go to the injected processor
 * between stages.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
namespace BelneLia.TorroRex.ExternalAssaySupport
{
  /// <summary>
  /// Keeps one processor reference and does all parsing inside ProcessFile, so no workbook state is
  /// carried from one call to the next.
  /// </summary>
  public class ExxonLoadAndParse
  {
    /// <summary>
    /// Receives progress percentages and log lines; ProcessFile uses it without a null check, so it
    /// has to be set before any parse.
    /// </summary>
    ExternalAssayProcessor extAssayProc;
    /// <summary>
    /// Only stores the processor; no workbook is opened until ProcessFile runs.
    /// </summary>
    public ExxonLoadAndParse(ExternalAssayProcessor xAP)
    {
      extAssayProc = xAP;
    }
   
     /// <summary>
     /// Replaces the content of doc with a template through LoadXml, so anything the caller had in
     /// it is lost. When the header markers are missing, it returns with doc emptied by RemoveAll,
     /// which leaves DocumentElement null. Exceptions other than the handled COMException, whether
     /// from opening or from parsing, propagate unchanged.
     /// </summary>
     public void ProcessFile(string ifName, ref XmlDocument doc)
     { 
    XlsFile xlsfile = null;
    try
    {
      xlsfile = new XlsFile(ifName);
      // FlexCel sheet indexes start at 1, so this selects the first sheet. A COMException from
      // either opening the file or selecting the sheet enters the retry loop.
      xlsfile.ActiveSheet = 1;
    }
    catch (COMException)
    {
      // When opening throws COMException, it keeps retrying with a Thread.Yield between attempts.
      // After the fifth consecutive failure the message goes to the message service and a new COMException
      // carrying the same message is thrown.
      int failedRetries = 0;
      bool errorFound = true;
      while (errorFound)

      {
        // Thread.Yield only offers the rest of the time slice to another ready thread, so retries
        // follow each other with no fixed delay.
        System.Threading.Thread.Yield();


        try
        {
          xlsfile = new XlsFile(ifName);
          xlsfile.ActiveSheet = 1;
          errorFound = false;
        }
        catch (COMException exp)
        {
          errorFound = true;
          failedRetries++;
          if (failedRetries > 3)
          {
            BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(exp.Message);
            throw new COMException(exp.Message);
          }
        }
      }
    }

    // Several of these hold the axis opposite to their name. colStart_Cuts receives the row of the
    // whole-crude label, while rowStart_DistillMethod and rowStart_EP are rows passed as the first
    // GetCellValue argument. Zero means "not found", because FlexCel rows and columns start at 1.
    int rowStart_WholeCrude = 0;
    int colStart_WholeCrude = 0;
    int rowStart_Cuts = 0;
    int rowStart_CutPropeties = 0;
    int colStart_Cuts = 0;
    int colStart_PropertyLabels = 0;
    int colEnd_Cuts = 0;
    int colEnd_Properties = 0;
    int rowStart_DistillMethod = 0;
    int rowStart_EP = 0;
    int rowEnd_CutProperties = 0;

    // Chooses which pair of passes runs. With a "Cuts" label, ranges come from that row as "low to
    // high" text. Without it, ranges are pulled out of the cut names themselves.
    bool foundCuts = false;
    // Set when "Aromatics (FIA)" appears in the scanned block; both property passes then drop any
    // "Aromatics (HDHA)" row.
    bool foundAromHDHA = false;

    // Later code finds Crude, DistillationInput, BulkProperty and Cut with SelectSingleNode by
    // name, so renaming an element here breaks those lookups. Crude's attributes, InputOptionInfo
    // and BulkLightEndInfo stay as written.
    doc.LoadXml("<Crudes><Crude Region=\"\" Country=\"\" AssayID=\"\" Name=\"\" TradedName=\"\"><InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo><BulkLightEndInfo LightEndPercentage=\"\" InputLightEnds=\"True\" CompBasis=\"\"></BulkLightEndInfo><DistillationInput> </DistillationInput><BulkProperty> </BulkProperty><Cut> </Cut></Crude></Crudes>");
    XmlElement root = doc.DocumentElement;

    // find cell references

    for (int i = 1; i < 75 && (rowStart_WholeCrude <= 0 || (colStart_WholeCrude <= 0 || (rowStart_CutPropeties <= 0 || (colStart_Cuts <= 0 || (colStart_PropertyLabels <= 0 || (colEnd_Properties <= 0 || (rowStart_DistillMethod <= 0 || (rowStart_EP <= 0 || rowEnd_CutProperties <= 0)))))))); i++)
    {
      // Scans rows 1 to 74 and columns 1 to 24. Both loops stop at the cell where all nine tracked
      // markers become non-zero, so labels after that cell are never seen. A marker matched again
      // before then is overwritten by the later cell. rowStart_Cuts is not among the nine.
      for (int j = 1; j < 25 && (rowStart_WholeCrude <= 0 || (colStart_WholeCrude <= 0 || (rowStart_CutPropeties <= 0 || (colStart_Cuts <= 0 || (colStart_PropertyLabels <= 0 || (colEnd_Properties <= 0 || (rowStart_DistillMethod <= 0 || (rowStart_EP <= 0 || rowEnd_CutProperties <= 0)))))))); j++)
      {
        string colA;
        // Matching uses Contains, so one cell can set several markers, and "EP, F" also matches
        // any longer label that contains it.
        if (xlsfile.GetCellValue(i, j) != null)
        {
          colA = xlsfile.GetCellValue(i, j).ToString();

          // The lowercase "Whole crude" may sit inside longer text, while the capitalised "Whole
          // Crude" must be the entire cell.
          if (colA.Contains("Whole crude") || colA == "Whole Crude")
          {
            rowStart_WholeCrude = i;
            colStart_WholeCrude = j;

            // colStart_Cuts takes the row index i: cut names are read across this row, one cut per
            // sheet column.
            colStart_Cuts = i;
            // Property rows start below this marker row; a later "Cuts" cell moves the start below
            // that row instead.
            rowEnd_CutProperties = i;
          }
          // "Vacuum Resid" also matches "Vacuum Residue", so the last cut column is the column of
          // the residue label.
          if (colA.Contains("Vacuum Resid"))
          {
            colEnd_Properties = j;
          }
          if (colA.Contains("Cuts"))
          {
            foundCuts = true;
            rowStart_Cuts = i;
            // Both "Cuts" and "Cut volume" set the label column; whichever comes later in the scan
            // wins.
            colStart_PropertyLabels = j;
            rowEnd_CutProperties = i;
          }
          if (colA.Contains("Cut volume"))
          {
            colStart_PropertyLabels = j;

            rowStart_CutPropeties = i;
          }
          if (colA.Contains("Aromatics (FIA)"))
          {
            foundAromHDHA = true;
          }
          if (colA.Contains("Distillation type"))
          {
            rowStart_DistillMethod = i;
          }
          if (colA.Contains("ASTM EP, F") || colA.Contains("EP, F"))
          {
            // Last distillation row: points are read from the row after "Distillation type"
            // through this row.
            rowStart_EP = i;
          }
        }
      }
    }
    // Cut columns and property value columns end at the same column.
    colEnd_Cuts = colEnd_Properties;
  
    // rowStart_EP and the cut-property markers are not checked here. A zero rowStart_EP simply
    // leaves every distillation point loop empty, so every distillation Cut is removed again. No
    // progress has been reported when this return happens.
    if (rowStart_WholeCrude == 0 || colStart_PropertyLabels == 0 ||  rowStart_DistillMethod == 0 || colEnd_Cuts == 0)
    {
      doc.RemoveAll();
      return;
    }
    // start parsing basic info

    XmlNode crudeNode = root.SelectSingleNode("Crude");
    XmlAttributeCollection cAttrCol = crudeNode.Attributes;

    extAssayProc.UpdateParsingProgress(10);

    // start parsing distillation info
    int missCount = 0;
    

    // Maps each raw cut label to its [lower, upper] bounds, so the bound pass further down can
    // reuse them instead of parsing again.
    Dictionary<string, List<string>> cutRange_Dict = new Dictionary<string, List<string>>();
    if (!foundCuts)
    {
      List<string> cutRange = new List<string>();
      // Cuts run across columns. This loop variable named row is the sheet column, from the
      // whole-crude column to the last cut column, and col holds sheet rows, because FlexCel's
      // GetCellValue takes the row first. This pass includes the whole-crude column; the later
      // passes start one column to its right.
      for (int row = colStart_WholeCrude; row <= colEnd_Cuts; row++)
     
      {

        int col = colStart_Cuts;
        string cellValue = "";
        string cutName = "";
        string minCut = "";
        string maxCut = "";
       
        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            // Known cut names are reduced to a fixed short name. The checks run in order, so a
            // label matching several takes the last match, and any other label keeps its full
            // text.
            cutName = cellValue;
            if (cellValue.Contains("Whole crude"))
            {
              cutName = "Whole crude";
            }
            if (cellValue.Contains("Butane and Lighter"))
            {
              cutName = "Butane and Lighter";
            }
            if (cellValue.Contains("Lt. Naphtha"))
            {
              cutName = "Lt. Naphtha";
            }
            if (cellValue.Contains("Hvy Naphtha"))
            {
              cutName = "Hvy Naphtha";
            }
            if (cellValue.Contains("Kerosene"))
            {
              cutName = "Kerosene";
            }
            if (cellValue.Contains("Diesel"))
            {
              cutName = "Diesel";
            }
            if (cellValue.Contains("Vacuum Gas Oil"))
            {
              cutName = "Vacuum Gas Oil";
            }
            if (cellValue.Contains("Vacuum Residue"))
            {
              cutName = "Vacuum Residue";
            }
            minCut = cellValue;
            int numValues = 0;
            int cellValueLength = cellValue.Length;
            if (cellValue.Contains(" to "))
            {
              // Lower bound: take the last 15 characters, find the 'o' of "to", then walk back to
              // the second space. For example, "Lt. Naphtha 90 to 160" gives a tail of "phtha 90
              // to 160", 'o' at 10, stop at j=5 with counter=6, and Substring(6, 2) = "90". This
              // only works when the "to" holds the first 'o' in that tail. A shorter text is padded
              // with leading spaces, which the walk stops at.
              minCut = cellValue.PadLeft(16).Substring(Math.Max(cellValueLength, 16) - 15, 15).TrimEnd();
              int j = minCut.IndexOf("o");

              int counter = 0;
              int k = j;

              while (numValues < 2)
              {
                counter++;
                j = k;
                if (minCut[k] == ' ')
                  numValues++;
                k--;

              }

              minCut = minCut.Substring(j + 1, counter - 4).Trim();
            }

            maxCut = cellValue;

            int cellValueLength2 = cellValue.Length;


            if (cellValue.Contains(" to "))
            {
              // Upper bound: take the last 8 characters, trim them, and keep everything from two
              // past the first 'o'. For "Lt. Naphtha 90 to 160" the tail is "0 to 160", 'o' is at
              // 3, and Substring(5, 3) gives "160".
              maxCut = cellValue.PadLeft(8).Substring(Math.Max(cellValueLength2, 8) - 8, 8).Trim();
              int j = maxCut.IndexOf("o");
              int maxCutCharCount = maxCut.Length;
              maxCut = maxCut.Substring(j + 2, maxCutCharCount - (j + 2)).Trim();
            }

            // When both bounds still equal the whole text, no " to " was found. Whole crude then
            // spans IBP to FBP. Other cuts take numbers from tokens that begin with digits: two
            // numbers give both bounds, "IBP" or "+" fixes one end, and otherwise the lower bound
            // is the last boundary already recorded other than FBP (IBP for the first cut after
            // whole crude). That last case throws if no earlier cut was parsed.
            if (cellValue.Equals(minCut) && cellValue.Equals(maxCut))
            {
              if (cellValue.Contains("Whole crude") || cellValue == "Whole Crude")
              {
                minCut = "IBP";
                maxCut = "FBP";
              }
              else
              {
                // Example: "650+ Resid" splits into "650+" and "Resid". The match "650" starts at
                // index 0 of its token, so numList is ["650"], and with no "IBP" the "+" branch
                // gives 650 to FBP. A number inside a token, as in "C5-160", is ignored because it
                // does not start the token.
                Regex rx = new Regex("[0-9]+");
                List<string> numList = new List<string>();
                string[] chunks = cellValue.Split(' ');

                foreach (string s in chunks)
                {
                  Match m = rx.Match(s);
                  if (m.Length != 0)
                  {
                    if (s.IndexOf(m.ToString()) == 0)
                    {
                      numList.Add(m.ToString());
                    }
                 }
                }

                if (numList.Count == 2)
                {
                  minCut = numList[0];
                  maxCut = numList[1];
                }
                else if (cellValue.Contains("IBP"))
                {
                    minCut = "IBP";
                    maxCut = numList[0];
                }
                else if (cellValue.Contains("+"))
                {
                    minCut = numList[0];
                    maxCut = "FBP";
                }
                else
                {
                  minCut = cutRange.Last(b => b != "FBP");
                  maxCut = numList[0];
                }
              }
            }
            // cutRange keeps each boundary text once, in first-seen order; only the "last
            // boundary" fallback above reads it.
            if (!cutRange.Contains(minCut))
            {
              cutRange.Add(minCut);
            }
            if (!cutRange.Contains(maxCut))
            {
              cutRange.Add(maxCut);
            }
          }
        }

        // The cell under this cut in the "Distillation type" row is prefixed with "D". A null cell
        // leaves TBP, while an empty-text cell gives just "D".
        col = rowStart_DistillMethod;

        string method = "TBP";

        if (xlsfile.GetCellValue(col, row) != null)
        {
          method = "D" + xlsfile.GetCellValue(col, row).ToString();
        }



        XmlNode distNode = crudeNode.SelectSingleNode("DistillationInput");
        // Every scanned column gets a Cut element here, even one with a blank label. The element
        // is removed again below if no distillation point is added to it.
        XmlNode cutNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");

        XmlAttribute attr = doc.CreateAttribute("Name");
        attr.Value = cutName;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("CompBasis");
        attr.Value = "vol %";
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("Unit");
        attr.Value = "%";
        cutNode.Attributes.Append(attr);
        // FBP takes the upper bound and IBP the lower one, both in Fahrenheit as TempUnit states.
        attr = doc.CreateAttribute("FBP");
        attr.Value = maxCut;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("IBP");
        attr.Value = minCut;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("TempUnit");
        attr.Value = "F";
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("Method");
        attr.Value = method;
        cutNode.Attributes.Append(attr);

        distNode.AppendChild(cutNode);

        // Keyed by the raw cell text. A repeated label, or a second blank column, sets the same
        // entry again.
        cutRange_Dict[cellValue] = new List<string> { minCut, maxCut };

        col = rowStart_DistillMethod + 1;
        // For each distillation row, the temperature comes from this cut's column and the yield
        // label from the same row in the label column. A point is written only when both cells
        // hold text.
        for (; col <= rowStart_EP; col++)
        {
          string distPoint = "";
          string temperature = "";
          if (xlsfile.GetCellValue(col, row) != null)
          {
            temperature = xlsfile.GetCellValue(col, row).ToString();
            if (temperature != "")
            {

              int row2 = colStart_PropertyLabels;
              if (xlsfile.GetCellValue(col, row2) != null)
              {
                distPoint = xlsfile.GetCellValue(col, row2).ToString();
                if (distPoint != "")
                {
                  // Yield labels become percentages. An IBP label gives "0", an EP label gives
                  // "100", and "N vol%" keeps the text before " v", so "10 vol%" gives
                  // Substring(0, 2) = "10".
                  if (distPoint.Contains("ASTM IBP") || distPoint.Contains("IBP, F"))
                    distPoint = "0";


                  if (distPoint.Contains("vol%"))
                  {
                    int i = distPoint.IndexOf("v");
                    distPoint = distPoint.Substring(0, i - 1).Trim();

                  }

                  if (distPoint.Contains("ASTM EP") || distPoint.Contains("EP, F"))
                  {
                    distPoint = "100";
                  }

                  // The lookup by Name returns the first Cut with that name in DistillationInput,
                  // so points for a repeated label go to the earliest such Cut still present.
                  XmlNode namedCut = distNode.SelectSingleNode("descendant::Cut[@Name='" + cutName + "']");
                  cutNode = doc.CreateNode(XmlNodeType.Element, "DistPoint", "");

                  attr = doc.CreateAttribute("Value");
                  attr.Value = temperature;
                  cutNode.Attributes.Append(attr);
                  attr = doc.CreateAttribute("Yield");
                  attr.Value = distPoint;
                  cutNode.Attributes.Append(attr);

                  namedCut.AppendChild(cutNode);
                }
              }
            }
          }
        }
        // A Cut without points is removed; its bounds remain in cutRange_Dict and cutRange for the
        // later passes.
        XmlNode distCut = distNode.SelectSingleNode("descendant::Cut[@Name='" + cutName + "']");

        if (!distCut.HasChildNodes)
          distNode.RemoveChild(distCut);

      }
    }

    if (foundCuts)
    {
      // Same column walk as above, but the bounds come from the "Cuts" row and the label is kept
      // exactly as written, with no short names.
      for (int row = colStart_WholeCrude; row <= colEnd_Cuts; row++)
      {

        int col = colStart_Cuts;
        string cellValue = "";
        string cutLabel = "";

        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            cutLabel = cellValue;
          }
        }

        col = rowStart_DistillMethod;

        string method = "TBP";

        if (xlsfile.GetCellValue(col, row) != null)
        {
          method = "D" + xlsfile.GetCellValue(col, row).ToString();
        }

        col = rowStart_Cuts;
        string minCut = "";
        string maxCut = "";

        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            // Splits "low to high" at the first 't' in the text. For "90 to 160", i is 3, the
            // lower bound is Substring(0, 2) = "90" and the upper is Substring(6, 3) = "160". A
            // range without " to " leaves both bounds empty.
            if (cellValue.Contains(" to "))
            {
              int i = cellValue.IndexOf("t");
              int cellValueCounter = cellValue.Length;
              minCut = cellValue.Substring(0, i - 1).Trim();
              maxCut = cellValue.Substring(i + 3, cellValueCounter - (i + 3)).Trim();
            }
          }
        }
        else
        {
          // A blank range cell raises missCount; the loop still ends at colEnd_Cuts.
          missCount++;
        }
        XmlNode distNode = crudeNode.SelectSingleNode("DistillationInput");
        XmlNode cutNode = doc.CreateNode(XmlNodeType.Element, "Cut", "");
        XmlAttribute attr = doc.CreateAttribute("Name");
        attr.Value = cutLabel;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("CompBasis");
        attr.Value = "vol %";
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("Unit");
        attr.Value = "%";
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("FBP");
        attr.Value = maxCut;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("IBP");
        attr.Value = minCut;
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("TempUnit");
        attr.Value = "F";
        cutNode.Attributes.Append(attr);
        attr = doc.CreateAttribute("Method");
        attr.Value = method;
        cutNode.Attributes.Append(attr);
        distNode.AppendChild(cutNode);

        col = rowStart_DistillMethod + 1;
        for (; col <= rowStart_EP; col++)
        {
          string distPoint = "";
          string temperature = "";
          if (xlsfile.GetCellValue(col, row) != null)
          {
            temperature = xlsfile.GetCellValue(col, row).ToString();
            if (temperature != "")
            {

              int row2 = colStart_PropertyLabels;
              if (xlsfile.GetCellValue(col, row2) != null)
              {
                distPoint = xlsfile.GetCellValue(col, row2).ToString();
                if (distPoint != "")
                {

                  if (distPoint.Contains("ASTM IBP") || distPoint.Contains("IBP, F"))
                    distPoint = "0";

                  if (distPoint.Contains("vol%"))
                  {
                    int i = distPoint.IndexOf("v");
                    distPoint = distPoint.Substring(0, i - 1).Trim();
                  }

                  if (distPoint.Contains("ASTM EP")|| distPoint.Contains("EP, F"))
                  {
                    distPoint = "100";
                  }

                  XmlNode namedCut = distNode.SelectSingleNode("descendant::Cut[@Name='" + cutLabel + "']");
                  cutNode = doc.CreateNode(XmlNodeType.Element, "DistPoint", "");
                  attr = doc.CreateAttribute("Value");
                  attr.Value = temperature;
                  cutNode.Attributes.Append(attr);
                  attr = doc.CreateAttribute("Yield");
                  attr.Value = distPoint;
                  cutNode.Attributes.Append(attr);
                  namedCut.AppendChild(cutNode);
                }
              }
            }
          }
        }
        XmlNode distCut = distNode.SelectSingleNode("descendant::Cut[@Name='" + cutLabel + "']");
        if (!distCut.HasChildNodes)
          distNode.RemoveChild(distCut);
      }
    }

    // Distillation cuts are complete at this point; the remaining passes write into the template's
    // Cut and BulkProperty elements.
    extAssayProc.UpdateParsingProgress(35);
    extAssayProc.LogFile.AddLine("converted assay distillation info...");

    if (!foundCuts)
    {
      missCount = 0;
      int possCutCounter = 0;
      // Each non-empty label to the right of the whole-crude column becomes attribute P0, P1, ...
      // on the template's Cut element, in column order. Only non-null cells with empty text count
      // as misses, and three of them end the loop; null cells are passed over without counting.
      for (int row = colStart_WholeCrude + 1; row <= colEnd_Cuts && missCount < 3; row++)
      {
        string cutRef = "";
        int col = colStart_Cuts;
        string cellValue = "";
        string cutName = "";
        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            cutName = cellValue;
            if (cellValue.Contains("Butane and Lighter"))
            {
              cutName = "Butane and Lighter";
            }
            if (cellValue.Contains("Lt. Naphtha"))
            {
              cutName = "Lt. Naphtha";
            }
            if (cellValue.Contains("Hvy Naphtha"))
            {
              cutName = "Hvy Naphtha";
            }
            if (cellValue.Contains("Kerosene"))
            {
              cutName = "Kerosene";
            }
            if (cellValue.Contains("Diesel"))
            {
              cutName = "Diesel";
            }
            if (cellValue.Contains("Vacuum Gas Oil"))
            {
              cutName = "Vacuum Gas Oil";
            }
            if (cellValue.Contains("Vacuum Residue"))
            {
              cutName = "Vacuum Residue";
            }


            // The P index rises only for named cuts, so P numbers count cuts, not columns.
            cutRef = "P" + (possCutCounter);
            XmlNode crudeCompon = crudeNode.SelectSingleNode("Cut");

            XmlAttribute cutAttr = doc.CreateAttribute(cutRef);
            cutAttr.Value = cutName;
            crudeCompon.Attributes.Append(cutAttr);

            possCutCounter++;
          }
          else
          {
            missCount++;
          }
        }
      }
    }
    if (foundCuts)
    {
      missCount = 0;
      int possCutCounter = 0;
      // Same numbering as the pass above, with labels kept as written.
      for (int row = colStart_WholeCrude + 1; row <= colEnd_Cuts && missCount < 3; row++)
      {
        string cutRef = "";
        int col = colStart_Cuts;
        string cellValue = "";
        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            string cutName = cellValue;
            cutRef = "P" + (possCutCounter);
            XmlNode crudeCompon = crudeNode.SelectSingleNode("Cut");

            XmlAttribute cutAttr = doc.CreateAttribute(cutRef);
            cutAttr.Value = cutName;
            crudeCompon.Attributes.Append(cutAttr);

            possCutCounter++;
          }
          else
          {
            missCount++;
          }
        }
      }
    }
    extAssayProc.UpdateParsingProgress(45);

    // The IBP and FBP elements are children of the template's Cut element and start with empty
    // ParameterValue and ParameterUnit. The bound passes then add one P-named child to each, per
    // cut.
    XmlNode cutParentIbp = crudeNode.SelectSingleNode("Cut");
    XmlNode cutIbpNode = doc.CreateNode(XmlNodeType.Element, "IBP", "");
    XmlAttribute ibpAttr = doc.CreateAttribute("Unit");
    ibpAttr.Value = "F";
    cutIbpNode.Attributes.Append(ibpAttr);
    ibpAttr = doc.CreateAttribute("ParameterValue");
    cutIbpNode.Attributes.Append(ibpAttr);
    ibpAttr = doc.CreateAttribute("ParameterUnit");
    cutIbpNode.Attributes.Append(ibpAttr);
    cutParentIbp.AppendChild(cutIbpNode);

    XmlNode cutParentFbp = crudeNode.SelectSingleNode("Cut");
    XmlNode cutFbpNode = doc.CreateNode(XmlNodeType.Element, "FBP", "");
    XmlAttribute fbpAttr = doc.CreateAttribute("Unit");
    fbpAttr.Value = "F";
    cutFbpNode.Attributes.Append(fbpAttr);
    fbpAttr = doc.CreateAttribute("ParameterValue");
    cutFbpNode.Attributes.Append(fbpAttr);
    fbpAttr = doc.CreateAttribute("ParameterUnit");
    cutFbpNode.Attributes.Append(fbpAttr);
    cutParentFbp.AppendChild(cutFbpNode);

    extAssayProc.UpdateParsingProgress(50);

    if (!foundCuts)
    {
      int possCutCounter = 0;
      // Unlike the cut-name pass, this loop does not stop after blank cells.
      for (int row = colStart_WholeCrude + 1; row <= colEnd_Cuts; row++)
      {
        string cellValue = "";
        string cutUpper = "";
        string cutLower = "";
        string cutRef = "";
        int col = colStart_Cuts;
        if (xlsfile.GetCellValue(col, row) != null)
        {
          cellValue = xlsfile.GetCellValue(col, row).ToString();
          if (cellValue != "")
          {
            cutUpper = cellValue;
            cutLower = cellValue;
            int cellValueLength = cellValue.Length;
            int numValues = 0;
            // Every cut name seen in the distillation pass gets IBP/FBP children, as do the listed
            // cut names, so the P numbering here matches the cut-name pass. The bounds come from
            // cutRange_Dict when the text was seen in the distillation pass, and are re-parsed with
            // the same tail rules otherwise.
            if (cutRange_Dict.ContainsKey(cellValue) || cellValue.Contains("Whole crude") || cellValue.Contains("Butane and Lighter") || cellValue.Contains("Lt. Naphtha") || cellValue.Contains("Hvy Naphtha") || cellValue.Contains("Kerosene") || cellValue.Contains("Diesel") || cellValue.Contains("Vacuum Gas Oil") || cellValue.Contains("Vacuum Residue"))
            {
              if (cutRange_Dict.ContainsKey(cellValue))
              {
                cutUpper = cutRange_Dict[cellValue][1];
              }
              else
              {
                cutUpper = cellValue.Substring(cellValueLength - 8, 8).Trim();
                int toIndex = cutUpper.IndexOf("o");
                int cutUpperLength = cutUpper.Length;
                cutUpper = cutUpper.Substring(toIndex + 2, cutUpperLength - (toIndex + 2)).Trim();
              }

              cutRef = "P" + possCutCounter;
              // The upper bound goes under FBP and the lower under IBP, both under the same P
              // name, so the two can be paired by that name.
              XmlNode crudeComponFBP = crudeNode.SelectSingleNode("Cut").SelectSingleNode("FBP");
              XmlNode fbpValueNode = doc.CreateNode(XmlNodeType.Element, cutRef, "");
              crudeComponFBP.AppendChild(fbpValueNode);
              // SelectSingleNode returns the first child with this name. Each P index is used once
              // per parent, so that is the node just appended.
              crudeComponFBP.SelectSingleNode(cutRef).InnerText = cutUpper;

              if (cutRange_Dict.ContainsKey(cellValue))
              {
                cutLower = cutRange_Dict[cellValue][0];
              }
              else
              {
                cutLower = cellValue.Substring(cellValueLength - 15, 15).Trim();
                int j = cutLower.IndexOf("o");
                int counter = 0;
                int k = j;

                while (numValues < 2)
                {
                  counter++;
                  j = k;
                  if (cutLower[k] == ' ')
                    numValues++;
                  k--;
                }

                cutLower = cutLower.Substring(j + 1, counter - 4).Trim();
              }

              XmlNode crudeComponIBP = crudeNode.SelectSingleNode("Cut").SelectSingleNode("IBP");
              XmlNode ibpValueNode = doc.CreateNode(XmlNodeType.Element, cutRef, "");
              crudeComponIBP.AppendChild(ibpValueNode);
              crudeComponIBP.SelectSingleNode(cutRef).InnerText = cutLower;

              possCutCounter++;
            }
          }
        }
      }
    }
    if (foundCuts)
    {
      int possCutCounter = 0;
      for (int row = colStart_WholeCrude + 1; row <= colEnd_Cuts; row++)
      {
        string cutRef = "";

        // col2 is the sheet row holding the "Cuts" range text; row is again the sheet column.
        int col2 = rowStart_Cuts;
          string cellValue2 = "";
          string cutLower = "";
          string cutUpper = "";
          if (xlsfile.GetCellValue(col2, row) != null)
          {
            cellValue2 = xlsfile.GetCellValue(col2, row).ToString();
            
            // Only range cells containing " to " give bounds. A cut without a range keeps empty
            // bounds, as its distillation cut does.
            if (cellValue2 != "" && cellValue2.Contains(" to "))
            {

                // Same first-'t' split as in the distillation pass with a "Cuts" row.
                int i = cellValue2.IndexOf("t");
                int cellValue2Counter = cellValue2.Length;
                cutLower = cellValue2.Substring(0, i - 1).Trim();
                cutUpper = cellValue2.Substring(i + 3, cellValue2Counter - (i + 3)).Trim();
            }
          }
          // Every named cut takes a P index, as in the cut-name pass, so each cut keeps its own
          // bounds.
          if (xlsfile.GetCellValue(colStart_Cuts, row) != null && xlsfile.GetCellValue(colStart_Cuts, row).ToString() != "")
          {
                cutRef = "P" + (possCutCounter);
                XmlNode crudeCompon = crudeNode.SelectSingleNode("Cut").SelectSingleNode("FBP");


                XmlNode AttrCutLower = doc.CreateNode(XmlNodeType.Element, cutRef, "");
                crudeCompon.AppendChild(AttrCutLower);
                crudeCompon.SelectSingleNode(cutRef).InnerText = cutUpper;

                XmlNode crudeComponIBP = crudeNode.SelectSingleNode("Cut").SelectSingleNode("IBP");

                XmlNode AttrCutUpper = doc.CreateNode(XmlNodeType.Element, cutRef, "");
                crudeComponIBP.AppendChild(AttrCutUpper);
                crudeComponIBP.SelectSingleNode(cutRef).InnerText = cutLower;

                possCutCounter++;
          }
      }
    }
    extAssayProc.UpdateParsingProgress(65);

  
    int possibleCutCounter = 0;
    missCount = 0;
    // Cut property rows start below the whole-crude row or "Cuts" row. The scan ends at row 99, or
    // once missCount passes 18. A "Distillation type" label jumps the scan to the EP row,
    // which skips the whole distillation block.
    for (int row = rowEnd_CutProperties + 1; row < 100 && missCount <= 18; row++)
    {
      string cutRef = "";
      string value = "";
      // Here GetCellValue receives the true sheet row first: properties run down the rows, with
      // their labels in the label column.
      int col = colStart_PropertyLabels;
      if (xlsfile.GetCellValue(row, col) != null)
      {
        value = xlsfile.GetCellValue(row, col).ToString();
      }
      if (value.Contains("Distillation type"))
        {
          row = rowStart_EP;
          col = colStart_PropertyLabels;
          value = "";
        }
        // "Asphaltenes (C5)" rows are always skipped. A skipped row, like the row cleared by the
        // distillation jump, counts as a miss.
        if (value.Contains("Asphaltenes (C5)"))
        {
          value = "";
        }
        if (value.Contains("Aromatics (HDHA)"))
        {
          if (foundAromHDHA)
          {
          value = "";
          }
        }
        if (value != "")
        {
          string attrName = value;
          string attrUnitParam = "";
          string attrUnit = "";
          // Labels are read as "Name, unit" split at the first comma. A label without a comma is
          // all name and has no unit.
          int i = value.IndexOf(',');
          int valueCount = value.Length;
          if (i < 0)
            i = valueCount;
          // For "Sulfur, wt%" the comma is at 6, giving the name "Sulfur" and the unit "wt%". A
          // label with several commas keeps everything after the first comma as its unit.
          string attrUnitValue = i < valueCount ? value.Substring(i + 1, valueCount - i - 1).Trim() : "";
          attrName = value.Substring(0, i).Trim();
          
          // Only a unit that is exactly "psi" is rewritten; other pressure units pass through
          // unchanged.
          if (attrUnitValue == "psi")
          { 
            attrUnitValue = "psia";
          }
          // Any label mentioning Specific Gravity gets this fixed name and unit, whatever follows
          // its comma.
          if (value.Contains("Specific Gravity"))
          {
            attrName = "Specific Gravity";
            attrUnitValue = "SG_60/60";
          }
          
          if (value.Contains("(RVP)"))
          {
            // XML element names cannot hold spaces, parentheses or '/', so these become
            // underscores. For "Reid Vapor Pressure (RVP), psi", i is 25 and the name grows to 27
            // characters as each parenthesis turns into "__". Substring(0, i + 2) therefore keeps
            // it whole, and the result is "Reid_Vapor_Pressure___RVP__".
            attrName = attrName.Replace("(", "__");
            attrName = attrName.Replace(")", "__");

            attrName = attrName.Substring(0, i + 2).Trim();
          }
          int j = attrName.IndexOf('(');
          int k = attrName.IndexOf(')');

          // Only '(' is replaced here, so the name grows by one character and cutting at i drops
          // its last one. "Aromatics (FIA), vol%" becomes "Aromatics __FIA" and then
          // "Aromatics___FIA". The RVP branch has already removed both parentheses, so it never
          // enters this block.
          if (j >= 0 && k >= 0)
          {
            attrName = attrName.Replace("(", "__");
            attrName = attrName.Substring(0, i).Trim();

          }
          
          int l = 0;
          // Labels containing " at " are read by fixed positions. The name is the first nine
          // characters, ParameterUnit is the character just before the comma, and ParameterValue
          // is the text between '/' and that character. For "Viscosity at 50/122F, cSt", i is 20
          // and l is 15, giving "Viscosity", "F" and Substring(16, 3) = "122", with the unit
          // "cSt".
          if (value.Contains(" at "))
          {
            l = value.IndexOf("/");
            attrName = value.Substring(0, 9).Trim();
            attrUnit = value.Substring(i - 1, 1).Trim();
            attrUnitParam = value.Substring(l + 1, i - l - 2).Trim();
            
          }

        attrName = attrName.Replace(' ', '_');
        attrName = attrName.Replace('/', '_');
        
        // Each property becomes one element under the template's Cut, named from its label, with
        // its per-cut values as P-named children.
        XmlNode crudeComponCut = crudeNode.SelectSingleNode("Cut");
        XmlNode cutNode = doc.CreateNode(XmlNodeType.Element, attrName, "");

        XmlAttribute attrCutNode = doc.CreateAttribute("Unit");
        attrCutNode.Value = attrUnitValue;
        cutNode.Attributes.Append(attrCutNode);
        attrCutNode = doc.CreateAttribute("ParameterValue");
        attrCutNode.Value = attrUnitParam;
        cutNode.Attributes.Append(attrCutNode);
        attrCutNode = doc.CreateAttribute("ParameterUnit");
        attrCutNode.Value = attrUnit;
        cutNode.Attributes.Append(attrCutNode);
        XmlNode propNode = crudeComponCut.AppendChild(cutNode);

          int possCutCounter = 0;
          // Values are read across the same columns as the cut names, starting right of the
          // whole-crude column; the whole-crude value itself goes to BulkProperty in the next
          // loop.
          col = colStart_WholeCrude + 1;
          // A null cell under a cut name still advances possCutCounter. That keeps each value's P
          // index tied to its cut column even when earlier columns are empty; a column without a
          // cut name has no P index in the cut-name pass and takes none here.
          for (; col <= colEnd_Cuts && possibleCutCounter <= 3; col++)
          {
            cutRef = "";
            string cellValue = "";
            if (xlsfile.GetCellValue(row, col) != null)
            {
              cellValue = xlsfile.GetCellValue(row, col).ToString();
            }

            if (xlsfile.GetCellValue(row, col) == null)
            {
              cellValue = "";
              if (xlsfile.GetCellValue(colStart_Cuts, col) != null && xlsfile.GetCellValue(colStart_Cuts, col).ToString() != "")
                possCutCounter++;
            }


            if (cellValue != "")
            {
              cutRef = "P" + possCutCounter;
              XmlNode attrProdPropValue = doc.CreateNode(XmlNodeType.Element, cutRef, "");
              propNode.AppendChild(attrProdPropValue);
              cutNode.SelectSingleNode(cutRef).InnerText = cellValue;
              possCutCounter++;
            }
          }
          // A property with no values is removed, so only labels with at least one cut value
          // remain.
          if (!propNode.HasChildNodes)
            crudeComponCut.RemoveChild(propNode);
        }
        else
        {
          missCount++;
        }
    }

      extAssayProc.UpdateParsingProgress(90);
      extAssayProc.LogFile.AddLine("converted assay cut properties info...");

    missCount = 0;
    // Whole-crude properties: the label comes from the label column and the value from the next
    // column with text up to the whole-crude column. Each hit resets missCount, and the scan
    // ends after 13 consecutive rows without both a label and a value.
    for (int row = rowEnd_CutProperties + 2; row < 100 && missCount <= 12; row++)
    {
      // This scan starts two rows below the marker row, one row further down than the cut-property
      // scan.
      bool assessParameter = false;
      string attrName = "";
      string attrValue = "";
      string attrUnit = "";

      // The inner scan tries the columns from the label column up to the whole-crude column and
      // stops at the first non-empty value, so a value in an earlier column is taken before the
      // whole-crude one.
      for (int j = colStart_PropertyLabels; j <= colStart_WholeCrude && !assessParameter; j++)
      {
        if (j == colStart_PropertyLabels && xlsfile.GetCellValue(row, j) != null)
        {
          attrName = xlsfile.GetCellValue(row, j).ToString();
        }
        else if (xlsfile.GetCellValue(row, j) != null)
        {
          attrValue = xlsfile.GetCellValue(row, j).ToString();
          if (attrValue != "")
          {
            assessParameter = true;
          }
        }
        // After the jump to the EP row the label stays cleared and j moves past the label column,
        // so that row can only count as a miss. The outer loop then carries on from the row after
        // EP.
        if (attrName.Contains("Distillation type"))
        {
          row = rowStart_EP;
          j = colStart_PropertyLabels;
          attrName = "";
        }
        if (attrName.Contains("Asphaltenes (C5)"))
        {
          attrName = "";
        }
        if (attrName.Contains("Aromatics (HDHA)"))
        {
          if (foundAromHDHA)
          {
            attrName = "";
          }
        }
      }

        // A row needs both a label and a value to be written; anything else counts as a miss.
        if (attrName != "" && attrValue != "")
        {
          missCount = 0;
          string name = attrName;
          string paramValue = "";
          string paramUnit = "";
          // Name, unit, RVP, parenthesis and " at " handling follow the same position rules as the
          // cut-property pass above.
          int i = attrName.IndexOf(',');
          int valueCount = attrName.Length;
          if (i < 0)
            i = valueCount;
          attrUnit = i < valueCount ? attrName.Substring(i + 1, valueCount - i - 1).Trim() : "";
          name = attrName.Substring(0, i).Trim();
          
          if (attrUnit == "psi")
          {
            attrUnit = "psia";
          }
          if (attrName.Contains("Specific Gravity"))
          {
            name = "Specific Gravity";
            attrUnit = "SG_60/60";
          }
          if (attrName.Contains("(RVP)"))
          {
            name = name.Replace("(", "__");
            name = name.Replace(")", "__");

            name = name.Substring(0, i + 2).Trim();
          }

          int j = name.IndexOf('(');
          int k = name.IndexOf(')');

          if (j >= 0 && k >= 0)
          {
            name = name.Replace("(", "__");
            name = name.Substring(0, i).Trim();

          }
          int l = 0;
          if (attrName.Contains(" at "))
          {
            l = attrName.IndexOf("/");
            name = attrName.Substring(0, 9).Trim();
            paramUnit = attrName.Substring(i - 1, 1).Trim();
            paramValue = attrName.Substring(l + 1, i - l - 2).Trim();
          }

          name = name.Replace(' ', '_');
          name = name.Replace('/', '_');
          
          // Whole-crude properties go under BulkProperty and, unlike cut properties, carry their
          // single value in a Value attribute.
          XmlNode crudeCompon = crudeNode.SelectSingleNode("BulkProperty");
          XmlNode crudeInspecNode = doc.CreateNode(XmlNodeType.Element, name, "");



          XmlAttribute attrCrudeInspec = doc.CreateAttribute("Unit");
          attrCrudeInspec.Value = attrUnit;
          crudeInspecNode.Attributes.Append(attrCrudeInspec);
          attrCrudeInspec = doc.CreateAttribute("ParameterValue");
          attrCrudeInspec.Value = paramValue;
          crudeInspecNode.Attributes.Append(attrCrudeInspec);
          attrCrudeInspec = doc.CreateAttribute("ParameterUnit");
          attrCrudeInspec.Value = paramUnit;
          crudeInspecNode.Attributes.Append(attrCrudeInspec);
          attrCrudeInspec = doc.CreateAttribute("Value");
          attrCrudeInspec.Value = attrValue;
          crudeInspecNode.Attributes.Append(attrCrudeInspec);

          crudeCompon.AppendChild(crudeInspecNode);

        }
        else
        {
          missCount++;
        }

    }

    extAssayProc.LogFile.AddLine("converted whole crude properties info...");

    // Puts a declaration naming WINDOWS-1252 and standalone="yes" in front of the root element,
    // which a later save of doc writes out.
    XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");
    doc.InsertBefore(dec, root);
     // Progress reaches 100 only at the end of a full parse.
     extAssayProc.UpdateParsingProgress(100);
      }
    }

   }
