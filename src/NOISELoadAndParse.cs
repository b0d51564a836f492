/*
 * Reads an assay workbook with FlexCel and turns it into an XML document describing one crude: its
 * name, traded name, assay date, one distillation cut built from a weight-percent to boiling-point
 * table, and bulk property values. ProcessFile opens the workbook with up to three tries and picks
 * the parse mode from dataType. It serialises the resulting Crudes object into a string, loads
 * that into the caller's XmlDocument and reports log lines and progress through the
 * ExternalAssayProcessor. The nested Parse helpers pick sheets by their cleaned names. Four static
 * tables, all keyed by the same cleaned row labels, supply each bulk property's output name, unit,
 * condition value and condition unit, and the shared static formatOffset shifts the columns that
 * are read.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
namespace BelneLia.TorroRex.ExternalAssaySupport
{
    using FlexCel.Core;
    using FlexCel.XlsAdapter;

    internal class NOISELoadAndParse
    {
        #region members
        /// <summary>
        /// Supplies the log and the progress reporting; it is set once by the constructor, and
        /// ProcessFile calls it from its first step, so it must not be null.
        /// </summary>
        ExternalAssayProcessor _xAP;
        /// <summary>
        /// Holds the workbook opened by the most recent ProcessFile call; each call resets it to
        /// null before opening, and the nested parsers receive it as a parameter rather than
        /// reading this field.
        /// </summary>
        XlsFile xls = null;

        /// <summary>
        /// Internal member of parsed CRUDES schemas
        /// </summary>
        NOISECrudes _crudes;

        /// <summary>
        /// Maps a row label, with its spaces removed, to the property name written into the XML.
        /// Several labels share one target: both "API@60F" and "SpecificGravity60/60" become
        /// StdLiquidDensity, and the wt.%, ppm and ppmwt. nitrogen rows all become NitrogenByWt, so
        /// a sheet holding more than one of these yields several items with the same name.
        /// </summary>
        public static Dictionary<string, string> _VALVARIAPropertyNamesTable = new Dictionary<string, string>() 
            {
                { "PrepDistillationYieldLV%", "CutYieldByVol" }, 
                { "PredDistillationYieldWt.%", "CutYieldByWt" }, 
                { "API@60F", "StdLiquidDensity" }, 
                { "SpecificGravity60/60", "StdLiquidDensity" }, 
                { "AnilinePoint(D611),degF", "AnilinePoint" }, 
                { "Bromine#(D1159),mg/gm", "BromineNumber" }, 
                { "TotalNitrogen(D4629),wt.%", "NitrogenByWt" }, 
                { "BasicNitrogen(UOP-269),wt.%", "BasicNitrogenByWt" }, 
                { "CarbonResidue(D4530),wt.%", "ConradsonCarbonByWt" }, 
                { "TotalSulfur,(D4294),wt.%", "SulfurByWt" }, 
                { "Carbon(D5291),wt.%", "CarbonByWt" }, 
                { "Hydrogen(D5291),wt.%", "HydrogenByWt" }, 
                { "Viscosity@210F(D445),cst", "KinematicViscosity" }, 
                { "RefractiveIndex@20degC(D1747)", "RefractIdx" }, 
                { "Copper(ICP),ppm/wt", "CopperByWt" }, 
                { "Iron(ICP),ppm/wt", "IronByWt" }, 
                { "Sodium(ICP),ppm/wt", "SodiumByWt" }, 
                { "Nickel(ICP),ppm/wt", "NickelByWt" }, 
                { "Vanadium(ICP),ppm/wt", "VanadiumByWt" }, 
                { "Saturates", "SaturatesByWt" }, 
                { "Aromatics", "AromByWt" }, 
                { "Polars", "ResinsByWt" }, 
                { "HeptaneInsolubles", "AsphalteneByWt" }, 
                { "CloudPoint(D2500),degF", "CloudPoint" }, 
                { "PourPoint(D97),degF", "PourPoint" }, 
                { "TotalNitrogen(D4629),ppm", "NitrogenByWt" }, 
                { "BasicNitrogen(UOP-269),ppm", "BasicNitrogenByWt" }, 
                { "REFRACTIVEINDEX(@175F)", "RefractIdx" }, 
                { "TotalNitrogen(D4629),ppmwt.", "NitrogenByWt" }, 
                { "BasicNitrogen(UOP-269),ppmwt.", "BasicNitrogenByWt" } 
            };

        /// <summary>
        /// Unit for each label, keyed exactly like the names table. ParseCrudesCrudeBulkProperty
        /// checks only the names table and then indexes this table and the two below directly, so a
        /// label added there but missing here throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> _VALVARIAPropertyUnitTable = new Dictionary<string, string>() {
        { "PrepDistillationYieldLV%", "%" }, 
        { "PredDistillationYieldWt.%", "%" }, 
        { "API@60F", "API" }, 
        { "SpecificGravity60/60", "g/cm3" }, 
        { "AnilinePoint(D611),degF", "F" }, 
        { "Bromine#(D1159),mg/gm", "mg/gm" }, 
        { "TotalNitrogen(D4629),wt.%", "%" }, 
        { "BasicNitrogen(UOP-269),wt.%", "%" }, 
        { "CarbonResidue(D4530),wt.%", "%" }, 
        { "TotalSulfur,(D4294),wt.%", "%" }, 
        { "Carbon(D5291),wt.%", "%" }, 
        { "Hydrogen(D5291),wt.%", "%" }, 
        { "Viscosity@210F(D445),cst", "cSt" }, 
        { "RefractiveIndex@20degC(D1747)", "" }, 
        { "Copper(ICP),ppm/wt", "ppm" }, 
        { "Iron(ICP),ppm/wt", "ppm" }, 
        { "Sodium(ICP),ppm/wt", "ppm" }, 
        { "Nickel(ICP),ppm/wt", "ppm" }, 
        { "Vanadium(ICP),ppm/wt", "ppm" }, 
        { "Saturates", "%" }, 
        { "Aromatics", "%" }, 
        { "Polars", "%" }, 
        { "HeptaneInsolubles", "%" }, 
        { "CloudPoint(D2500),degF", "F" }, 
        { "PourPoint(D97),degF", "F" }, 
        { "TotalNitrogen(D4629),ppm", "ppm" }, 
        { "BasicNitrogen(UOP-269),ppm", "ppm" }, 
        { "REFRACTIVEINDEX(@175F)", "" },
        { "TotalNitrogen(D4629),ppmwt.", "ppm" }, 
        { "BasicNitrogen(UOP-269),ppmwt.", "ppm" }

        };

        /// <summary>
        /// Condition value attached to each property, as text; it is empty where the property has
        /// no condition.
        /// </summary>
        public static Dictionary<string, string> _VALVARIAParameterValueTable = new Dictionary<string, string>() 
            {
                { "PrepDistillationYieldLV%", "" }, 
                { "PredDistillationYieldWt.%", "" }, 
                { "API@60F", "" }, 
                { "SpecificGravity60/60", "15.5556" }, 
                { "AnilinePoint(D611),degF", "" }, 
                { "Bromine#(D1159),mg/gm", "" }, 
                { "TotalNitrogen(D4629),wt.%", "" }, 
                { "BasicNitrogen(UOP-269),wt.%", "" }, 
                { "CarbonResidue(D4530),wt.%", "" }, 
                { "TotalSulfur,(D4294),wt.%", "" }, 
                { "Carbon(D5291),wt.%", "" }, 
                { "Hydrogen(D5291),wt.%", "" }, 
                { "Viscosity@210F(D445),cst", "98.8889" }, 
                { "RefractiveIndex@20degC(D1747)", "20" }, 
                { "Copper(ICP),ppm/wt", "" }, 
                { "Iron(ICP),ppm/wt", "" }, 
                { "Sodium(ICP),ppm/wt", "" }, 
                { "Nickel(ICP),ppm/wt", "" }, 
                { "Vanadium(ICP),ppm/wt", "" }, 
                { "Saturates", "" }, 
                { "Aromatics", "" }, 
                { "Polars", "" }, 
                { "HeptaneInsolubles", "" }, 
                { "CloudPoint(D2500),degF", "" }, 
                { "PourPoint(D97),degF", "" }, 
                { "TotalNitrogen(D4629),ppm", "" }, 
                { "BasicNitrogen(UOP-269),ppm", "" }, 
                { "REFRACTIVEINDEX(@175F)", "175" },
                { "TotalNitrogen(D4629),ppmwt.", "" }, 
                { "BasicNitrogen(UOP-269),ppmwt.", "" }
            };

        public static Dictionary<string, string> _VALVARIAParameterUnitTable = new Dictionary<string, string>() 
            {
                { "PrepDistillationYieldLV%", "" }, 
                { "PredDistillationYieldWt.%", "" }, 
                { "API@60F", "" }, 
                { "SpecificGravity60/60", "C" }, 
                { "AnilinePoint(D611),degF", "" }, 
                { "Bromine#(D1159),mg/gm", "" }, 
                { "TotalNitrogen(D4629),wt.%", "" }, 
                { "BasicNitrogen(UOP-269),wt.%", "" }, 
                { "CarbonResidue(D4530),wt.%", "" }, 
                { "TotalSulfur,(D4294),wt.%", "" }, 
                { "Carbon(D5291),wt.%", "" }, 
                { "Hydrogen(D5291),wt.%", "" }, 
                { "Viscosity@210F(D445),cst", "C" }, 
                { "RefractiveIndex@20degC(D1747)", "C" }, 
                { "Copper(ICP),ppm/wt", "" }, 
                { "Iron(ICP),ppm/wt", "" }, 
                { "Sodium(ICP),ppm/wt", "" }, 
                { "Nickel(ICP),ppm/wt", "" }, 
                { "Vanadium(ICP),ppm/wt", "" }, 
                { "Saturates", "" }, 
                { "Aromatics", "" }, 
                { "Polars", "" }, 
                { "HeptaneInsolubles", "" }, 
                { "CloudPoint(D2500),degF", "" }, 
                { "PourPoint(D97),degF", "" }, 
                { "TotalNitrogen(D4629),ppm", "" }, 
                { "BasicNitrogen(UOP-269),ppm", "" }, 
                { "REFRACTIVEINDEX(@175F)", "F" },
                { "TotalNitrogen(D4629),ppmwt.", "" }, 
                { "BasicNitrogen(UOP-269),ppmwt.", "" }
            };

        #endregion

        #region .ctor

        public NOISELoadAndParse(ExternalAssayProcessor xAP)
        {
            _xAP = xAP;
        }
        /// <summary>
        /// Fills doc by LoadXml, which replaces any content doc already had. dataType 1 reads the
        /// plain SIMDIS sheet and dataType 2 reads the SIMDISFULL or SIMDIS950 sheet. Any other
        /// value leaves _crudes as the previous call left it, and on a first call it is still null,
        /// so WriteToXml throws NullReferenceException.
        /// </summary>
        public void ProcessFile(string ifName, ref XmlDocument doc, int dataType)
        {
            xls = null;
            try
            {


                int i = 0;
                _xAP.LogFile.AddLine(string.Format("opening input data file \"{0}\"...", ifName));
                _xAP.UpdateParsingProgress(5);
                // Only a COMException is retried: i counts failures and the third one is rethrown,
                // while any other exception leaves the loop at once. Thread.Yield only gives up
                // the rest of the time slice, so the tries follow each other with no fixed delay.
                while (true)
                {
                    try
                    {
                        xls = new XlsFile(ifName);

                        // Sheet 1 must be active here because NOISECrudesCrude.Parse reads the
                        // assay date from row 6 of the active sheet before it starts walking the
                        // sheets.
                        xls.ActiveSheet = 1;

                        break;
                    }
                    catch (System.Runtime.InteropServices.COMException exc)
                    {
                        if (++i >= 3)
                            throw exc;
                        System.Threading.Thread.Yield();
                    }
                }

                _xAP.LogFile.AddLine(string.Format("opened input data file {0}...", ifName));
                _xAP.UpdateParsingProgress(30);

                _xAP.LogFile.AddLine("copied all data from worksheet...");
                _xAP.UpdateParsingProgress(40);

                if (dataType == 1)
                    _crudes = NOISECrudes.ParseSimDis(xls);

                if (dataType == 2)
                    _crudes = NOISECrudes.ParseResidue(xls);

                _xAP.LogFile.AddLine("parsed all data...");
                _xAP.UpdateParsingProgress(60);


                string output;
                // A StringWriter holds UTF-16 text, so XmlWriter writes encoding="utf-16" into the
                // declaration; that attribute is removed before LoadXml, so the loaded document
                // does not declare UTF-16.
                using (StringWriter writer = new System.IO.StringWriter())
                {
                    using (XmlWriter w = System.Xml.XmlWriter.Create(writer))
                    {
                        _crudes.WriteToXml(w);
                        w.Flush();
                        // The text is taken after Flush and inside the inner using, so everything
                        // WriteToXml produced is already in the StringWriter.
                        output = writer.ToString();
                    }
                }
                doc.LoadXml(output.Replace("encoding=\"utf-16\"", string.Empty));

                _xAP.LogFile.AddLine("serialized all data...");
                _xAP.UpdateParsingProgress(80);

                _xAP.LogFile.AddLine("closed input worksheet.");
                _xAP.UpdateParsingProgress(100);
            }
            catch (System.Exception exc)
            {
                throw exc;
            }
        }


        /// <summary>
        /// Each factory wraps a single crude parsed in one mode; the number passed to
        /// NOISECrudesCrude.Parse is the same mode value as dataType in ProcessFile.
        /// </summary>
        class NOISECrudes : Crudes
        {
            internal static NOISECrudes ParseSimDis(XlsFile xls)
            {
                return new NOISECrudes() 
                { 
                    Crude = NOISECrudesCrude.Parse(xls, 1) 
                };
            }
            internal static NOISECrudes ParseResidue(XlsFile xls)
            {
                return new NOISECrudes() 
                { 
                    Crude = NOISECrudesCrude.Parse(xls, 2) 
                };
            }
        }

        /// <summary>
        /// Static, so every instance shares it. It is added to the assay-date column, the
        /// bulk-property label column and the P column index, so changing it moves all of these
        /// together.
        /// </summary>
        static int formatOffset = 0;


        class NOISECrudesCrude : CrudesCrude
        {
            internal static CrudesCrude Parse(XlsFile xls, int parseData)
            {
                /// Level 1
                NOISECrudesCrude crude = new NOISECrudesCrude();
                // The name comes from the file name without folder or extension, for example a
                // file "Sample12A.xls" gives "Sample12A". TradedName is derived next, before any
                // sheet suffix is added to Name, so it never contains the suffix.
                crude.Name = Path.GetFileNameWithoutExtension(xls.ActiveFileName);

                crude.TradedName = getTradedName(crude.Name);

                int style = -1;
                object value;
                // The ref style returns the cell's format index, which lets FormatValue render the
                // date as text using the cell's own number format instead of the raw stored value.
                value = xls.GetCellValue(6, 13 + formatOffset, ref style);
                crude.AssayDate = TFlxNumberFormat.FormatValue(value, xls.GetFormat(style).Format, xls);

                // Light-end info is an empty object and the distillation input is an empty array,
                // so these parts of the XML carry no data.
                crude.BulkLightEndInfo = DoeCrudesCrudeBulkLightEndInfo.Parse();
                crude.DistillationInput = ParseCrudesCrudeDistillationInput();

                // Sheets in FlexCel are 1-based, so this loop runs up to and including SheetCount.
                for (int sheet = 1; sheet <= xls.SheetCount; sheet++)
                {
                    xls.ActiveSheet = sheet;
                    // Names are upper-cased and stripped of spaces before matching, so "Sim Dis
                    // Full" matches SIMDISFULL. The full and 950 checks must come before the plain
                    // SIMDIS check because those names also contain SIMDIS. GC-MS and HPLC sheets
                    // are recognised and skipped. When several sheets match the same mode, each
                    // later one replaces Cut and appends the suffix to Name again.
                    string currentSheetName = xls.ActiveSheetByName.ToUpperInvariant().Replace(" ", "");
                    if (currentSheetName.Contains("GC-MS"))
                    {
                    }
                    else if (currentSheetName.Contains("SIMDISFULL") || currentSheetName.Contains("SIMDIS950"))
                    {
                        if (parseData == 2)
                        {
                            crude.Cut = NOISECrudesCrudeCut1.Parse(xls);
                            crude.Name = crude.Name + " (+950 F)";
                        }
                    }
                    else if (currentSheetName.Contains("SIMDIS"))
                    {
                        if (parseData == 1)
                        {
                            crude.Cut = NOISECrudesCrudeCut1.Parse(xls);
                            crude.Name = crude.Name + " (IBP - 950 F)";
                        }
                    }
                    else if (currentSheetName.Contains("BULKPROPERTIES"))
                    {
                        if (parseData == 1)
                        {
                            // The value sits two columns right of the label in mode 1 and three in
                            // mode 2; with formatOffset 0 that is column 3 or column 4.
                            ushort columnValueOffsett = 2;
                            crude.BulkProperty = ParseCrudesCrudeBulkProperty(xls, columnValueOffsett);
                        }
                        else if (parseData == 2)
                        {
                            ushort columnValueOffsett = 3;
                            crude.BulkProperty = ParseCrudesCrudeBulkProperty(xls, columnValueOffsett);
                        }
                    }
                    else if (currentSheetName.Contains("HPLC"))
                    {
                    }
                }
                return crude;
            }
            /// <summary>
            /// Removes one trailing upper-case "A" or "B", the parentheses, every digit unless the
            /// name contains "B1NC41", and every "from". It then replaces double spaces and trims.
            /// Example: "Field (12)A" becomes "Field (12)", then "Field 12", then "Field ", and
            /// finally "Field". The space replacement runs in a single pass, so three spaces in a
            /// row still leave two.
            /// </summary>
            public static string getTradedName(string TradedName)
            {
                if (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1)
                {
                    TradedName = TradedName.Substring(0, TradedName.Length - 1);
                }
                TradedName = TradedName.Replace(")", "");
                TradedName = TradedName.Replace("(", "");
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
                TradedName = TradedName.Replace("from", "");
                TradedName = TradedName.Replace("  ", " ");
                TradedName = TradedName.Trim();
                return TradedName;
            }
            private static CrudesCrudeCut[] ParseCrudesCrudeDistillationInput()
            {
                // An empty array rather than null, so DistillationInput always has a value.
                return new CrudesCrudeCut[0];
            }
            /// <summary>
            /// Scans the label column from row 5 through RowCount and skips empty cells. Labels are
            /// compared with all spaces removed, so "API @ 60F" matches "API@60F". Every case label
            /// is also a key of the names table, so each matched row adds one item, and rows with
            /// any other label add nothing.
            /// </summary>
            private static NOISECrudesCrudeBulkPropertyItem[] ParseCrudesCrudeBulkProperty(XlsFile xls, ushort columnValueOffsett)
            {
                List<NOISECrudesCrudeBulkPropertyItem> items = new List<NOISECrudesCrudeBulkPropertyItem>();
                ushort columnIndex = (ushort)(1 + formatOffset);

                // Rows are scanned from row 5 up to and including the last used row, RowCount.
                for (ushort i = 5; i <= xls.RowCount; i++)
                {
                    string header = string.Empty;
                    if (xls.GetCellValue(i, columnIndex) == null)
                        continue;
                    // header is assigned inside the switch expression so the cleaned label is
                    // available for the table lookups in the case body.
                    switch (header = xls.GetCellValue(i, columnIndex).ToString().Replace(" ", ""))
                    {
                        case ("PrepDistillationYieldLV%"):
                        case ("PredDistillationYieldWt.%"):
                        case ("API@60F"):
                        case ("SpecificGravity60/60"):

                        case ("AnilinePoint(D611),degF"):
                        case ("Bromine#(D1159),mg/gm"):
                        case ("TotalNitrogen(D4629),wt.%"):
                        case ("BasicNitrogen(UOP-269),wt.%"):
                        case ("CarbonResidue(D4530),wt.%"):
                        case ("TotalSulfur,(D4294),wt.%"):
                        case ("Carbon(D5291),wt.%"):
                        case ("Hydrogen(D5291),wt.%"):
                        case ("Viscosity@210F(D445),cst"):
                        case ("RefractiveIndex@20degC(D1747)"):
                        case ("Copper(ICP),ppm/wt"):
                        case ("Iron(ICP),ppm/wt"):
                        case ("Sodium(ICP),ppm/wt"):
                        case ("Nickel(ICP),ppm/wt"):
                        case ("Vanadium(ICP),ppm/wt"):
                        case ("Saturates"):
                        case ("Aromatics"):
                        case ("Polars"):
                        case ("HeptaneInsolubles"):
                        case ("TotalNitrogen(D4629),ppm"):
                        case ("BasicNitrogen(UOP-269),ppm"):
                        case ("CloudPoint(D2500),degF"):
                        case ("PourPoint(D97),degF"):
                        case ("REFRACTIVEINDEX(@175F)"):
                        case ("TotalNitrogen(D4629),ppmwt."):
                        case ("BasicNitrogen(UOP-269),ppmwt."):
                            if (NOISELoadAndParse._VALVARIAPropertyNamesTable.ContainsKey(header))
                                items.Add(NOISECrudesCrudeBulkPropertyItem.Parse(header, NOISELoadAndParse._VALVARIAPropertyNamesTable[header], i, columnIndex, columnValueOffsett, NOISELoadAndParse._VALVARIAPropertyUnitTable[header], NOISELoadAndParse._VALVARIAParameterValueTable[header], NOISELoadAndParse._VALVARIAParameterUnitTable[header], xls));
                            break;
                    }
                }
                return items.ToArray();
            }
        }

        class NOISECrudesCrudeBulkPropertyItem : CrudesCrudeBulkPropertyItem
        {
            internal static NOISECrudesCrudeBulkPropertyItem Parse(string header, string name, ushort row, ushort column, ushort valueOffset, string unit, string parameterValue, string parameterUnit, XlsFile xls)
            {
                // The value comes from the same row at column plus valueOffset; it becomes the raw
                // cell value's ToString, not its displayed format, or an empty string when the
                // cell is empty.
                return new NOISECrudesCrudeBulkPropertyItem() 
                { 
                    Name = name,
                    Value = xls.GetCellValue(row, column + valueOffset) == null ? string.Empty : xls.GetCellValue(row, column + valueOffset).ToString(),
                    Unit = unit,
                    ParameterValue = parameterValue,
                    ParameterUnit = parameterUnit
                };
            }
        }

        class DoeCrudesCrudeBulkLightEndInfo : CrudesCrudeBulkLightEndInfo
        {
            internal static DoeCrudesCrudeBulkLightEndInfo Parse()
            {
                return new DoeCrudesCrudeBulkLightEndInfo();
            }
        }

        class NOISECrudesCrudeCut1 : CrudesCrudeCut1
        {
            public NOISECrudesCrudeCut1()
            {
                P9 = "Cut10";
            }

            /// <summary>
            /// Finds the first row, from 1 up to but not including RowCount, whose column-1 text
            /// contains "WT" in any case. On that header row, every column whose text contains
            /// "WT%" and whose cell two columns to the right is filled is read as a weight column,
            /// with boiling points two columns to its right, down to RowCount. If no header row is
            /// found, the dictionary stays empty, every CutInfo has an empty P array and PNumber is
            /// just "P0".
            /// </summary>
            internal static NOISECrudesCrudeCut1 Parse(XlsFile xls)
            {
                NOISECrudesCrudeCut1 cut = new NOISECrudesCrudeCut1();
                List<NOISECrudesCrudeCutCutInfo> cutTemperatures = new List<NOISECrudesCrudeCutCutInfo>();

                // Level 4 - 1
                int wtHeaderRow = 0;
                int rowCount = xls.RowCount;
                int columnCount = xls.ColCount;

                ushort row;
                for (row = 1; row < rowCount; row++)
                {
                    if (xls.GetCellValue(row, 1) != null && xls.GetCellValue(row, 1).ToString().ToUpperInvariant().Contains("WT"))
                    {
                        wtHeaderRow = row;
                        break;
                    }
                }

                // Level 4 - 2
                System.Collections.Generic.Dictionary<string, string> wtBPDictionary = new System.Collections.Generic.Dictionary<string, string>();
                 
                if (wtHeaderRow != 0)
                {
                    ushort column;
                    for (column = 1; column < columnCount; column++)
                    {
                        if (xls.GetCellValue(wtHeaderRow, column) != null && xls.GetCellValue(wtHeaderRow, column + 2) != null)
                        {
                            string columnHeaderWt = xls.GetCellValue(wtHeaderRow, column).ToString();

                            // Level 4 - 3
                            if (columnHeaderWt.ToUpperInvariant().Contains("WT%"))
                            {
                                // Level 4 - 4
                                for (int r = wtHeaderRow + 1; r <= rowCount; r++)
                                {
                                    if (xls.GetCellValue(r, column) != null && xls.GetCellValue(r, column + 2) != null)
                                    {
                                        string Wt = xls.GetCellValue(r, column).ToString();
                                        string Bp = xls.GetCellValue(r, column + 2).ToString();
                                        // A weight percent already read, in an earlier row or
                                        // WT% column, keeps its first boiling point.
                                        if (Wt.Length > 0 && Bp.Length > 0 && !wtBPDictionary.ContainsKey(Wt))
                                            wtBPDictionary.Add(Wt, Bp);
                                    }
                                }
                            }
                        }
                    }
                }

                // The three series are built from the same dictionary, so they line up point by
                // point; the order of these calls sets the order of CutInfo in the XML.
                cutTemperatures.Add(NOISECrudesCrudeCutCutInfo.ParseCutTemperature(string.Empty, wtBPDictionary, "IBP", "F", string.Empty, string.Empty, xls));
                cutTemperatures.Add(NOISECrudesCrudeCutCutInfo.ParseCutTemperature(string.Empty, wtBPDictionary, "FBP", "F", string.Empty, string.Empty, xls));
                cutTemperatures.Add(NOISECrudesCrudeCutCutInfo.ParseCutTemperature(string.Empty, wtBPDictionary, "CutYieldByWt", "wt %", string.Empty, string.Empty, xls));
                
                // Holds one more name than there are pairs: three weight and boiling-point pairs
                // give P0 to P3, which matches the series below when the table has both a "0" or
                // "IBP" row and a "100" or "FBP" row.
                string[] PNumbers = new string[wtBPDictionary.Count +1];
                int i;
                        for (i = 0; i < wtBPDictionary.Count+1; i++)
                        {
                            PNumbers[i] = "P" + i.ToString();
                        }
                cut.CutInfo = cutTemperatures.ToArray();
                        cut.PNumber = PNumbers;
                return cut;
            }
        }

        class NOISECrudesCrudeCutCutInfo : CrudesCrudeCutCutInfo
        {
            /// <summary>
            /// Walks the weight-to-boiling-point pairs in the dictionary's enumeration order and
            /// gives each point a name "P" plus a running counter. Boiling points lose spaces,
            /// dashes, degree signs and "F" from both ends. Example with pairs 0→"100 °F",
            /// 50→"600", 100→"1300°F": IBP gives IBP, 100, 600, 1300; FBP gives 100, 600, 1300,
            /// FBP; CutYieldByWt gives 0, 1, 1, 0.
            /// </summary>
            internal static NOISECrudesCrudeCutCutInfo ParseCutTemperature(string header, System.Collections.Generic.Dictionary<string, string> wtBPDictionary, string name, string unit, string parameterValue, string parameterUnit, XlsFile xls)
            {
                NOISECrudesCrudeCutCutInfo cutInfo = new NOISECrudesCrudeCutCutInfo();
                cutInfo.Name = name;
                cutInfo.Unit = unit;
                cutInfo.ParameterValue = parameterValue;
                cutInfo.ParameterUnit = parameterUnit;

                List<CrudesCrudeCutCutInfoP> P = new List<CrudesCrudeCutCutInfoP>(wtBPDictionary.Count);

                ushort counter = 0;
                foreach (KeyValuePair<string, string> keyValuePair in wtBPDictionary)
                {
                    if (name == "FBP")
                    {
                        // The final point is added first and then followed by an "FBP" marker, so
                        // the marker comes after the highest boiling point.
                        if (keyValuePair.Key == "FBP" || keyValuePair.Key == "100")
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = keyValuePair.Value.Trim(new char[]  { ' ', '-', '°', 'F' })
                            });
                                counter++;
                                P.Add(new NOISECrudesCrudeCutCutInfoP()
                                {
                                    N = "P" + counter,
                                    V = "FBP"
                                });
                        }
                        else
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = keyValuePair.Value.Trim(new char[]  { ' ', '-', '°', 'F' })
                            });
                            counter++;
                        }
                    }
                    else if (name == "IBP")
                    {
                        // The "IBP" marker comes before the initial boiling point, so the series
                        // starts with the marker.
                        if (keyValuePair.Key == "IBP" || keyValuePair.Key == "0")
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = "IBP"
                            });
                            counter++;
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = keyValuePair.Value.Trim(new char[] { ' ', '-', '°', 'F' })
                            });
                            counter++;
                        }
                        else
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = keyValuePair.Value.Trim(new char[] { ' ', '-', '°', 'F' })
                            });
                            counter++;
                        }
                    }
                    else if (name == "CutYieldByWt")
                    {
                        // The end point gives a yield flag of 1 followed by a closing 0. Counter
                        // goes up once here and once more after the branches, so the next point's
                        // name skips none.
                        if (keyValuePair.Key == "FBP" || keyValuePair.Key == "100")
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = "1"
                            });
                            counter++;
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = "0"
                            });
                            
                        }
                        else if (keyValuePair.Key == "IBP" || keyValuePair.Key == "0")
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = "0"
                            });
                        }
                        else
                        {
                            P.Add(new NOISECrudesCrudeCutCutInfoP()
                            {
                                N = "P" + counter,
                                V = "1"
                            });
                        }
                        // Every pair moves counter on once in this mode, including the initial
                        // point, which adds a single 0.
                        counter++;
                    }
                }

                cutInfo.P = P.ToArray();

                return cutInfo;
            }
        }

        class NOISECrudesCrudeCutCutInfoP : CrudesCrudeCutCutInfoP
        {
            internal static NOISECrudesCrudeCutCutInfoP Parse(ushort row, ushort idx, XlsFile xls)
            {
                NOISECrudesCrudeCutCutInfoP p = new NOISECrudesCrudeCutCutInfoP();
                p.N = "P" + idx.ToString();
                // Index 9 is read one column further along: with formatOffset 0, idx 8 reads
                // column 11 and idx 9 reads column 13. An empty cell makes ToString throw
                // NullReferenceException.
                int columnOffset = idx == 9 ? idx + 1 + formatOffset : idx + formatOffset;
                p.V = xls.GetCellValue(row, columnOffset + 3).ToString().Trim();
                return p;
            }
        }
        #endregion
    }
}
