/*
 * Builds assays in a case from an XML crude description. ConvertXMLToAssay splits a document with
 * several crudes into one crude at a time, creates a uniquely named assay from that crude's
 * attributes, and then fills three tables in a fixed order. Whole-crude bulk properties and
 * per-cut properties go into the assay's Input raw data table, light-end and per-cut GC
 * compositions into its component data table, and distillation curves into its distillation table.
 * Pure-component properties met while reading bulk and cut rows are queued in PureListinProp and
 * moved into the component table at the end, so the cut map built by CreateCutInInputTable must
 * exist before that last step. Properties that cannot be stored are written once each to the
 * download log with a mark that AddEndnotes explains, and the ids of created assays collect in
 * AddedAssayIDs for CreateAssayFromXmlstring to return.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Globalization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// To parse the XML string to Assay Manager
    /// </summary>
    public class ParseToAssayManager : VALVARIABasicViewModel
    {

        //List of the properties in the assay manager
        List<string> assayProp = new List<string>();
        
        //List of the properties supported to parse from crude library (support adding properties that are overlooked)
        List<string> assayAllProp = new List<string>();
        
        /// <summary>
        /// Track the list of the failure properties import
        /// </summary>
        List<string> nonPropList = new List<string>();
        
        //Name list of the cuts in input table for the assay
        Dictionary<string, IValvariaCutDescription> cutListName = new Dictionary<string, IValvariaCutDescription>();
        
        //List of the Assay ids that are added
        List<Guid> addedAssayIDs = new List<Guid>();
        
        //log file for recording steps
        private VALVARIADownloadLog _logFile = new BelneLia.TorroRex.UI.Infrastructure.VALVARIADownloadLog();
        
        /// <summary>
        /// Parse to Assay Manager - Save the LibraryAssayGuid to the assayData
        /// </summary>
        /// <param name="assayData"></param>
        /// <param name="ProcessBulkDownload"></param>
        /// <param name="LogFile"></param>
        /// <param name="isFromRefSYS"></param>
        public void ConvertXMLToAssay(VALVARIAReadingAssayData assayData,
            bool ProcessBulkDownload, VALVARIADownloadLog LogFile, bool isFromRefSYS)
        {
            // The source document sits on assayData. GetElementsByTagName searches the whole tree,
            // so crudeList counts Crude elements at any depth, not only direct children of the
            // root.
            XmlDocument xmldoc = assayData.ConvertedXmlDoc;
            XmlNodeList nodesList = xmldoc.DocumentElement.ChildNodes;
            XmlNodeList crudeList = xmldoc.GetElementsByTagName("Crude");
            // With zero or several crudes the method converts each crude separately by recursion
            // and then returns. With exactly one it falls through to the real conversion. Zero
            // crudes returns without creating anything.
            if (crudeList.Count != 1)
            {
                // The list from GetElementsByTagName is live, so the nodes are copied first. Once
                // the root is emptied below, the live list would lose them and the loop would miss
                // crudes.
                List<XmlNode> crudes = new List<XmlNode>();
                for (int i = 0; i < crudeList.Count; i++)
                {
                    crudes.Add(crudeList[i]);
                }
                for (int index = 0; index < crudes.Count; index++)
                {
                    XmlNode node = crudes[index];
                    // Each pass empties the root element named Crudes and puts back only the
                    // current crude, so the recursive call sees exactly one Crude and takes the
                    // single-crude path. The shared XmlDocument is changed in place, and after the
                    // loop it holds only the last crude.
                    XmlNode newRootNode = xmldoc.SelectSingleNode("Crudes");
                    newRootNode.RemoveAll();
                    newRootNode.AppendChild(node);
                    try
                    {
                        ConvertXMLToAssay(assayData, ProcessBulkDownload, LogFile, isFromRefSYS);
                    }
                    catch (Exception)
                    {

                    }
                }
                return;
            }

            IValvariaAssay assay = null;

            // CurrentCase is kept on the instance, so it is resolved only on the first conversion.
            // Every later call, including each recursive one for a file with several crudes, adds
            // its assay to that same case. Bulk downloads get a fresh case; other imports use the
            // document's current case.
            if (CurrentCase == null)
            {
                if (ProcessBulkDownload)
                {
                    IValvariaCaseManager caseMgr = _container.Resolve<IValvariaCaseManager>();
                    CurrentCase = caseMgr.NewCase();
                }
                else
                {
                    IValvariaDocument valvariaDoc = _container.Resolve<IValvariaDocument>();
                    CurrentCase = valvariaDoc.GetCurrentCase();
                }
            }
            // CreateAssay names the assay uniquely within the case, fills its description and
            // records its id in AddedAssayIDs. The assay is passed by ref because it is created
            // there.
            CreateAssay(CurrentCase, ref assay, crudeList, assayData, assayData.AssaySource, isFromRefSYS);
            // Only non-RefSYS imports adopt the caller's log and open an indented section for this
            // assay; the matching PopTab is at the end of the method. RefSYS conversions keep
            // whatever log is already set, and rejected properties are still written to it.
            if (!isFromRefSYS)
            {
                _logFile = LogFile;
                _logFile.AddEmptyLine();
                _logFile.AddLine("Adding " + assay.Name);
                _logFile.AddLine("The following will not be saved to Assay Manager:");
                _logFile.PushTab();
            }
            // Every known property name goes into assayAllProp, and the names not excluded for the
            // crudex_Xls_Export display source also go into assayProp. The property passes import
            // only names in assayProp. A name found only in assayAllProp is logged with the
            // calculated mark.
            foreach (IValvariaProperty property in _container.Resolve<IValvariaPropertyList>().Properties)
            {
                assayAllProp.Add(property.Name);
                if (!VALVARIAPropertyFilter.excludePropertyFromSource(property.Name,
                        VALVARIAPropertyDisplaySource.crudex_Xls_Export))
                    assayProp.Add(property.Name);
            }
            // These two collections are per crude. PureListinProp feeds GCinProperty, and
            // nonPropList stops the same property from being logged twice for one assay.
            PureListinProp.Clear();
            nonPropList.Clear();
            // Bulk and per-cut properties share the raw data table named Input. An existing one is
            // reused; otherwise it is created.
            string strCutGroupName = "Input";
            IValvariaPropertiesForCutsTable table = null;
            if (assay.namedRawDataCuts.ContainsKey(strCutGroupName))
            {
                table = assay.namedRawDataCuts[strCutGroupName];
            }
            else
            {
                table = assay.CreateRawDataTable(strCutGroupName);

            }
            // The whole crude cut must exist first. The bulk pass writes every bulk value at that
            // cut and returns early when it finds none.
            CreateCutInInputTableForWholeCrude(table);

            // Only the first Cut element of the crude is read. It carries the cut definitions as
            // attributes and one child element per property row.
            XmlNode CutNode = crudeList[0].SelectNodes("Cut").Item(0);
            Dictionary<string, double> propMinValDic = new Dictionary<string, double>();
            Dictionary<string, double> propMaxValDic = new Dictionary<string, double>();

            //get min and max value from Ranges
            if (isFromRefSYS)
            {
                // Ranges are gathered only for RefSYS input. They bound the user-defined
                // properties created for names the assay manager does not know, and only RefSYS
                // input can create such properties, so empty dictionaries are enough for other
                // sources.
                GetPropertyMinMaxValue(CutNode, ref propMinValDic, ref propMaxValDic);
            }

            // Only the first BulkProperty element is used, and its rows are all written at the
            // whole crude cut.
            XmlNodeList tempNodesList = xmldoc.GetElementsByTagName("BulkProperty");
            CreateSetPropertyInstanceInInputTable_Bulk(assay, table, tempNodesList[0],
                isFromRefSYS, propMinValDic, propMaxValDic);
            // CreateCutInInputTable must run before the per-cut property pass, which looks up each
            // value's cut id in the cutListName map built here.
            CreateCutInInputTable(table, CutNode, isFromRefSYS);
            CreateSetPropertyInstanceInInputTable(assay, table, CutNode, isFromRefSYS, propMinValDic, propMaxValDic);
            // For non-RefSYS input, light-end GC data is written at the whole crude cut of the
            // component table, which is created there if needed. For RefSYS input the cut is
            // passed as null and CreateSetGC picks or builds the cut from the data.
            tempNodesList = xmldoc.GetElementsByTagName("BulkLightEndInfo");
            if (tempNodesList.Count > 0)
            {
                if (!isFromRefSYS)
                {
                    CreateCutInInputTableForWholeCrude(assay.ComponentData);
                    // The whole crude cut of the component table is found by IsWholeCrude, which
                    // compares bounds in °C.
                    IValvariaCutDescription Cuti = assay.ComponentData.Cuts.Cuts.FirstOrDefault(x => this.IsWholeCrude(x));
                    CreateSetGC(assay, Cuti, tempNodesList[0], isFromRefSYS);
                }
                else
                    CreateSetGC(assay, null, tempNodesList[0], isFromRefSYS);
            }
            // GCInput holds GC data per cut. CreateSetGC_Cut acts only on non-RefSYS input.
            tempNodesList = xmldoc.GetElementsByTagName("GCInput");
            if (tempNodesList.Count > 0)
            {
                CreateSetGC_Cut(assay, tempNodesList[0], isFromRefSYS);
            }
            tempNodesList = xmldoc.GetElementsByTagName("DistillationInput");
            if (tempNodesList.Count > 0)
            {
                CreateSetDistillation(assay, tempNodesList[0]);
            }
            // This runs last because it consumes PureListinProp, filled by both property passes,
            // and cutListName, built by CreateCutInInputTable.
            GCinProperty(assay);
            if (assay != null)
            {
                // The id of the created assay goes back to the caller through assayData.
                assayData.LibraryAssayGuid = assay.uuid;
            }
            assayData.ReadStatus = "Completed";

            if (!isFromRefSYS)
            {
                _logFile.PopTab();
            }
        }

        /// <summary>
        /// Get min and max value from Ranges
        /// </summary>
        /// <param name="CutNode"></param>
        /// <param name="propMinValDic"></param>
        /// <param name="propMaxValDic"></param>
        private void GetPropertyMinMaxValue(XmlNode CutNode, ref Dictionary<string, double> propMinValDic, ref Dictionary<string, double> propMaxValDic)
        {
            // Each child of the Cut node is one property row, and its own children hold one value
            // per cut. The smallest and largest parsed values become the range for that row.
            int propertyCount = CutNode.ChildNodes.Count;

            for (int i = 0; i < propertyCount; i++)
            {
                string strPrperty = CutNode.ChildNodes[i].Name;
                var Node = CutNode.ChildNodes[i];

                int valCount = Node.ChildNodes.Count;
                // A row with no value children gets no range entry.
                if (valCount == 0) continue;

                //get min value and max value per property
                double minVal = double.MinValue;
                // double.MinValue and double.MaxValue mark "not set yet", so the first value
                // replaces both. Example: values 3, 1.5 and 7 give min 1.5 and max 7. Values are
                // parsed with keyword handling, so a '-' or empty cell enters as FEMPTY and takes
                // part in the comparison.
                double MaxVal = double.MaxValue;
                for (int j = 0; j < valCount; j++)
                {
                    string KeyName = Node.ChildNodes.Item(j).Name;
                    string smplValue = Node.ChildNodes.Item(j).InnerText;

                    double dblVal = getPropertyValueFromsValue(smplValue);

                    if (minVal.Equals(double.MinValue) || dblVal < minVal)
                    {
                        minVal = dblVal;
                    }

                    if (MaxVal.Equals(double.MaxValue) || dblVal > MaxVal)
                    {
                        MaxVal = dblVal;
                    }
                }

                // Keys are the raw element names, before underscores and NPlus are rewritten,
                // which is also how both property passes look them up. A repeated row keeps the
                // range of its first occurrence.
                if (!propMinValDic.ContainsKey(strPrperty))
                {
                    propMinValDic.Add(strPrperty, minVal);
                }
                if (!propMaxValDic.ContainsKey(strPrperty))
                {
                    propMaxValDic.Add(strPrperty, MaxVal);
                }

            }
        }
        /// <summary>
        /// set Log file
        /// </summary>
        /// <param name="log"></param>
        public void SetLogFile(VALVARIADownloadLog log)
        {
            // Lets a caller direct the rejection lines of later conversions to a given log.
            // Non-RefSYS conversions replace it anyway with the log they are passed.
            _logFile = log;
        }
        /// <summary>
        /// Auto add a final set of line to the log as ****
        /// </summary>
        public void AddEndnotes()
        {
            // Writes the legend for the marks used on rejected property lines: one note each for
            // the calculated, ignored and unrecognized marks, indented under an Endnotes heading.
            _logFile.AddEmptyLine();
            _logFile.AddLine("Endnotes:");
            _logFile.PushTab();
            _logFile.AddLine(calculatedNote);
            _logFile.AddLine(ignoredNote);
            _logFile.AddLine(unrecognizedNote);
            _logFile.PopTab();
        }
        /// <summary>
        /// Create the assay based on the new assay name. Assay name taken from the XML
        /// </summary>
        /// <param name="ca"></param>
        /// <param name="assay"></param>
        /// <param name="crudeList"></param>
        /// <param name="assayData"></param>
        /// <param name="source"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateAssay(IValvariaCase ca, ref IValvariaAssay assay, XmlNodeList crudeList, VALVARIAReadingAssayData assayData, string source, bool isFromRefSYS)
        {
            // The assay metadata starts as null and is filled from the first Crude element's
            // attributes. Attributes not listed in the switch are ignored.
            string strName = null;
            string assayId = null;
            string strCountry = null;
            string strRegion = null;
            string strAssayDate = null;
            string strSampleDate = null;
            string strWell = null;
            string crudePIMSAssayId = null;
            string fromSource = "";
            bool isDownLoadFile = false;
            bool isAssayNameFromDB = false;

            // A non-null DownloadAssay marks a download. Its name, country, region and PIMS code
            // then replace the values read from the XML.
            if(assayData.DownloadAssay != null)
            {
                isDownLoadFile = true;
            }

            if (crudeList[0].Attributes.Count > 0)
            {
                for (int i = 0; i < crudeList[0].Attributes.Count; i++)
                {
                    switch (crudeList[0].Attributes[i].Name)
                    {
                        case "Name":
                            strName = crudeList[0].Attributes["Name"].Value;
                            break;

                        case "AssayID":
                            assayId = crudeList[0].Attributes["AssayID"].Value;
                            break;
                        case "Country":
                            strCountry = crudeList[0].Attributes["Country"].Value;
                            break;

                        case "Region":
                            strRegion = crudeList[0].Attributes["Region"].Value;
                            break;

                        case "AssayDate":
                            strAssayDate = crudeList[0].Attributes["AssayDate"].Value;
                            break;

                        case "SampleDate":
                            strSampleDate = crudeList[0].Attributes["SampleDate"].Value;
                            break;

                        case "TradedName":
                            strWell = crudeList[0].Attributes["TradedName"].Value;
                            break;

                        case "PIMSTag":
                            crudePIMSAssayId = crudeList[0].Attributes["PIMSTag"].Value;
                            break;

                        default: //do nothing
                            break;
                    }
                }
            }
            // The download values win even when they are null or empty, since they are assigned
            // without a check.
            if (isDownLoadFile && (assayData != null))
            {
                strName = assayData.DownloadAssay.Name;
                isAssayNameFromDB = true;
                strCountry = assayData.DownloadAssay.Country;
                strRegion = assayData.DownloadAssay.Region;
                crudePIMSAssayId = assayData.DownloadAssay.PIMScode;
            }

            // A missing or empty name falls back to DownloadxlsFileName without its extension, but
            // only when the name did not come from the download record.
            if (strName == null || strName.Equals(""))
            {
                if (!isAssayNameFromDB)
                {
                    strName = "Assay";
                    strName = Path.GetFileNameWithoutExtension(assayData.DownloadxlsFileName);
                }
            }

            // Without a TradedName attribute, the well value is derived from the assay name by
            // getTradedName, except in the WebBase run mode.
            if (strWell == null || strWell.Equals(""))
            {
                if ((strName != null) && (!strName.Equals("")))
                {
                    //if is not in Submit server mode, get the Second Value from Assay Name
                    if (ca.GetVALVARIARunMode() != (int)BelneLia.TorroRex.Infrastructure.AFAMRUNMODE.WebBase)
                    {
                        strWell = getTradedName(strName);
                    }
                }
            }
            // A download with a source gets that source appended. For example, name 'Crude X' and
            // source 'Lib' become 'Crude X (Lib)'.
            if (isDownLoadFile && !String.IsNullOrEmpty(source))
            {
                strName += " (" + source + ")";
            }
            // Makes the name unique in the case by adding a counter. If 'Crude X' exists, the
            // first free name among 'Crude X - 1', 'Crude X - 2' and so on is used. Each candidate
            // is built from the base name, so suffixes do not stack.
            int index = 0;
            string strBaseName = strName;
            while (ca.FindAssay(strName) != null)
            {
                index++;
                strName = string.Format("{0} - {1}", strBaseName, index);
            }

            // When creation returns null, the method returns without recording an id and leaves
            // assay null for the caller.
            assay = VALVARIACreateAssayService.CreateAssay(ca, strName);
            if (assay == null)
            {
                return;
            }

            // FromSource records how the assay arrived. RefSYS conversion takes precedence, then
            // download, then plain import; the last two are followed by the source.
            if (isFromRefSYS)
            {
                fromSource = "Converted from RefSYS";
            }
            else if (isDownLoadFile)
            {
                fromSource = "Downloaded - " + source;
            }
            else
            {
                fromSource = "Imported - " + source;
            }
            // CreateAssayFromXmlstring returns the first id in this list.
            AddedAssayIDs.Add(assay.uuid);
            assay.Description.Region = strRegion;
            assay.Description.Country = strCountry;
            // The AssayID attribute is stored in the Description field of the assay description.
            assay.Description.Description = assayId;
            assay.Description.Well = strWell;
            assay.Description.SampleDateAsString = strSampleDate;
            assay.Description.AssayDateAsString = strAssayDate;
            assay.Description.SourceReference = source;
            assay.Description.PIMSTag = crudePIMSAssayId;
            assay.Description.FromSource = fromSource;

            ca.CheckOutTrackingKey(assay.Description.FromSource);
        }
        /// <summary>
        /// Derives a well name from an assay name in fixed steps: drop one trailing 'A' or 'B',
        /// delete ')', turn '(' into '/ ', remove every digit unless the name contains the literal
        /// checked below, remove 'from', collapse double spaces once, and trim. Example: 'North
        /// Field (2015)B' becomes 'North Field / 2015', then 'North Field / ' after the digits go,
        /// and 'North Field /' after trimming. The caller passes only a non-empty name.
        /// </summary>
        private static string getTradedName(string TradedName)
        {
            if (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1)
            {
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "/ ");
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
            // Replace makes a single pass, so a run of three spaces becomes two, not one.
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();

            return TradedName;
        }
        /// <summary>
        /// Create the whole cut 
        /// </summary>
        /// <param name="table"></param>
        private void CreateCutInInputTableForWholeCrude(IValvariaPropertiesForCutsTable table)
        {
            // The whole crude cut is the cut spanning the predefined IBP to FBP temperatures in
            // °C. FindCut matches within tolerance, so an existing whole crude cut is reused
            // instead of being duplicated.
            IValvariaUnitValue tempUnit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(UnitTable, "Temperature", "C");
            IValvariaCutDescription cut = FindCut(table, VALVARIAPreDefineValue.IBP, VALVARIAPreDefineValue.FBP, tempUnit);
            if (cut == null)
            {
                cut = table.Cuts.CreateCut();
                cut.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, tempUnit);
                cut.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, tempUnit);
                cut.Name = "Whole Crude";
            }
        }
        /// <summary>
        /// Create properties in the input table
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="table"></param>
        /// <param name="bulkNode"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateSetPropertyInstanceInInputTable_Bulk(IValvariaAssay assay, IValvariaPropertiesForCutsTable table, 
            XmlNode bulkNode, bool isFromRefSYS, Dictionary<string, double> propMinValDic, Dictionary<string, double> propMaxValDic)
        {
            // Each child of the BulkProperty node is one property with Value, Unit, ParameterUnit
            // and ParameterValue attributes, and all four are read unconditionally. Values are
            // written only at the whole crude cut.
            string strPrperty = null;
            string xmlPropertyValue = "Value", xmlPropertyValueUnit = "Unit", xmlParameterUnit = "ParameterUnit", xmlParameterValue = "ParameterValue";

            // Nothing is imported when the table has no whole crude cut; ConvertXMLToAssay creates
            // that cut beforehand.
            IValvariaCutDescription wholeCut = table.Cuts.Cuts.FirstOrDefault(x => this.IsWholeCrude(x));
            if (wholeCut == null) return;
            XmlNodeList propertyNodes = bulkNode.ChildNodes;
            int propertyCount = propertyNodes.Count;
            // This dictionary is passed by ref to CheckUserPropName for every new user-defined
            // property in this pass.
            Dictionary<string, string> newUserPropsDic = new Dictionary<string, string>();
            if (propertyCount > 0)
            {
                for (int i = 0; i < propertyCount; i++)
                {
                    //get min and max value from Ranges
                    double minVal = double.MinValue;
                    double MaxVal = double.MaxValue;
                    // Range lookups use the raw element name. Without an entry, the bounds stay at
                    // double.MinValue and double.MaxValue.
                    if (propMinValDic.ContainsKey(propertyNodes.Item(i).Name))
                    {
                        minVal = propMinValDic[propertyNodes.Item(i).Name];
                    }
                    if (propMaxValDic.ContainsKey(propertyNodes.Item(i).Name))
                    {
                        MaxVal = propMaxValDic[propertyNodes.Item(i).Name];
                    }


                    // Element names are mapped to property names: underscores become spaces and
                    // NPlus becomes N+. For example, 'A_B_NPlus' becomes 'A B N+'.
                    strPrperty = propertyNodes.Item(i).Name.Replace("_", " ");
                    strPrperty = strPrperty.Replace("NPlus", "N+");
                    string val = propertyNodes.Item(i).Attributes[xmlPropertyValue].Value;
                    string valUnit = propertyNodes.Item(i).Attributes[xmlPropertyValueUnit].Value;
                    string ParameterUnit = propertyNodes.Item(i).Attributes[xmlParameterUnit].Value;
                    string ParameterValue = propertyNodes.Item(i).Attributes[xmlParameterValue].Value;

                    double dVal = getDoubleValueFromString(val);
                    double dParamiterVal = getDoubleValueFromString(ParameterValue);

                    // Bulk values that do not parse as plain numbers, including '<' forms and '-',
                    // are skipped, because getDoubleValueFromString returns NaN for them.
                    if (Double.IsNaN(dVal))
                    {
                        continue;
                    }
                    //if the property is salt and the value is mg/l then convert, else do not convert
                    if (strSalt.Contains(strPrperty))
                    {
                        // Salt rows are converted to percent when their unit is mg/l, lb/1000bbl
                        // or ptb. UnitConvertSalt yields NaN if the whole crude has no
                        // StdLiquidDensity value yet, and the cell is then cleared below. strSalt
                        // is an array, so Contains is an exact name match.
                        dVal = this.UnitConvertSalt(table, wholeCut, valUnit, dVal);
                    }

                    string SrcPropName = strPrperty;
                    bool isNewUserDefinedProp = false;
                    // For RefSYS input, a name the assay manager does not accept is looked up
                    // among the values of PropertyMap, normalized the same way and compared
                    // without case. A hit replaces the name with the map key. A miss against a
                    // non-empty map flags the name as a new user-defined property. Accepted names
                    // are never flagged.
                    if (!assayProp.Contains(strPrperty) && isFromRefSYS)
                    {
                        Dictionary<string, string> srcPropDic = Valvaria2Hysys.PropertyMap;//5.0 <Src,TargetStr>
                        for (int index = 0; index < srcPropDic.Count(); index++)
                        {
                            if ((srcPropDic.ElementAt(index).Value.Replace("_", " ").Replace("NPlus", "N+")).ToUpperInvariant() == strPrperty.ToUpperInvariant())
                            {
                                SrcPropName = srcPropDic.ElementAt(index).Key;
                                isNewUserDefinedProp = false;
                                break;
                            }
                            else
                            {
                                isNewUserDefinedProp = true;
                            }

                        }
                        strPrperty = SrcPropName;
                    }
                    // RefSYS unit text is reduced to the plain unit name when it contains 'ppm' or
                    // '%'; for example, 'wt%' becomes '%'. A text containing both ends as '%'.
                    if (isFromRefSYS)
                    {
                        if (!valUnit.Equals(""))
                        {
                            if (valUnit.Contains("ppm"))
                            {
                                valUnit = "ppm";
                            }
                            if (valUnit.Contains("%"))
                            {
                                valUnit = "%";
                            }
                        }
                    }
                    // Boiling-point rows only bound cuts and are never stored as properties.
                    if (strPrperty.ToUpperInvariant() == "EBP" || strPrperty.ToUpperInvariant() == "IBP" || strPrperty.ToUpperInvariant() == "FBP")
                        continue;
                    // Accepted names and new user-defined ones are stored. Any other name goes to
                    // the else branch, which queues pure-component names or logs the rejection.
                    if (assayProp.Contains(strPrperty) | isNewUserDefinedProp)
                    {
                        if (isNewUserDefinedProp)
                        {
                            // A new user-defined property gets its final name from
                            // CheckUserPropName and is created with the range gathered from the
                            // Cut rows. When creation returns null, the row is dropped.
                            strPrperty = HYSYSUtility.CheckUserPropName(strPrperty, ref newUserPropsDic);
                            if (HYSYSUtility.CreateUserDefinedDataProperty(this._container, this._eventAggregator, strPrperty, MaxVal, minVal) == null)
                                continue;
                        }
                        IValvariaUnitValue propUnitVal = null;
                        IValvariaUnitValue ParaUnitVal = null;
                        bool isFound = false;

                        //find data property if already created in table
                        IValvariaPropertyInstance propInstance = table.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name.Equals(strPrperty));
                        //If property instance already exist it has been instatiated by Hysys via corresponding LabUtil.
                        //If the property is not instatiated by hysys we should not take it into account for new vectors.
                        if (propInstance == null || propInstance.Parameter != null)
                        {
                            // A new instance is added when none exists for the name, or when
                            // existing ones carry a parameter and none has this parameter value.
                            // An existing instance without a parameter leaves the row unwritten.
                            if (propInstance != null)
                            {
                                ParaUnitVal = this.UnitTable.FindDimension(propInstance.Property.ParameterUnitDimensionName).FindValue(ParameterUnit);

                                //loop through properties and find property with same parameter value
                                foreach (var item in table.Properties.PropertyInstancesForProperty(strPrperty))
                                {
                                    // The match is exact, unlike the 0.01 tolerance used by the
                                    // per-cut pass; a parameter of 20 does not match 20.005 here.
                                    if (item.Parameter.GetValueInUnits(ParaUnitVal) == dParamiterVal)
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                //if parameter values are matching then don't create new vector and move to next
                                if (isFound) continue;
                            }
                            IValvariaPropertyInstance prop = null;
                            // CetaneIndex is created with the estimation method of its property
                            // definition. Every other property uses the default creation.
                            if (string.Equals(strPrperty, "CetaneIndex"))
                            {
                                IValvariaProperty propObj = this._container.Resolve<IValvariaPropertyList>().Find(strPrperty);
                                prop = table.Properties.CreatePropertyInstance(strPrperty, propObj.EstimationMethod);
                            }
                            else
                            {
                                prop = table.Properties.CreatePropertyInstance(strPrperty);
                            }
                            // The value cell is created at the whole crude cut before the value is
                            // checked, so a NaN from salt conversion still leaves a cell that is
                            // then cleared.
                            IValvariaPropertyValue v = table.CreateAt(wholeCut, prop);

                            // The unit is looked up only for a dimensioned property with a
                            // non-empty unit; otherwise propUnitVal stays null.
                            if (!valUnit.Equals("") && prop.Property.UnitDimensionName != null)
                            {
                                propUnitVal = this.UnitTable.FindDimension(prop.Property.UnitDimensionName).FindValue(valUnit);
                            }
                            // dVal can be NaN here only after salt conversion, since unparseable
                            // values were skipped earlier.
                            if (!double.IsNaN(dVal))
                            {
                                if (prop.UnitDimension != null)
                                {
                                    v.SetValueInUnits(dVal, propUnitVal);
                                }
                                else
                                {
                                    v.ValueSI = dVal;
                                }
                                // After the value is written, the cell's VType is set: HyperText
                                // for GC Properties, Double otherwise.
                                this.SetPropertyValueVType(table, wholeCut, prop); //fix SR#451733
                            }
                            else
                            {
                                this.SetPropertyValueNull(table, wholeCut, prop);
                            }


                            //set parameter value 
                            if (!ParameterUnit.Equals("") && prop.Parameter != null)
                            {
                                // The parameter is written only when the file gives a parameter
                                // unit and the instance has a parameter. It is written in that
                                // unit if the dimension knows it, or as SI if the property has no
                                // parameter dimension.
                                if (prop.Property.ParameterUnitDimensionName != null)
                                {
                                    ParaUnitVal = this.UnitTable.FindDimension(prop.Property.ParameterUnitDimensionName).FindValue(ParameterUnit);
                                    if (!double.IsNaN(dParamiterVal) && ParaUnitVal != null)
                                    {
                                        prop.Parameter.SetValueInUnits(dParamiterVal, ParaUnitVal);
                                    }
                                }
                                else if (!double.IsNaN(dParamiterVal))
                                {
                                    prop.Parameter.ValueSI = dParamiterVal;
                                }
                            }

                        }
                    }
                    else if (!((strPrperty.Equals("HydrogenSulfide")) && (dVal < 0.0000000001)))
                    {
                        // Names that are neither accepted nor new land here, unless the name is
                        // HydrogenSulfide with a value below 1e-10, which is dropped without a log
                        // line. Names in xmlProp are queued for the component table at the whole
                        // crude. Other names are logged once per assay.
                        bool isPure = false;

                        if (xmlProp.Contains(strPrperty))
                        {
                            PureCompInProp Prop = new PureCompInProp();
                            Prop.PureProp = strPrperty;
                            Prop.Value = dVal;
                            Prop.Unit = valUnit;
                            Prop.CutId = "WholeCrude";
                            // Keys are the count before insertion, so they run 0, 1, 2 and so on,
                            // and GCinProperty can read them by position.
                            PureListinProp.Add(PureListinProp.Count, Prop);
                            isPure = true;
                        }
                        if (!isPure && !nonPropList.Contains(strPrperty))
                        {
                            nonPropList.Add(strPrperty);
                            string strError;
                            // The marks are: * for a property the manager knows but does not take
                            // from this source, ** for API Gravity, and † for anything else.
                            // AddEndnotes prints their meanings.
                            if (assayAllProp.Contains(strPrperty))
                                strError = calculatedMark;
                            else if (strPrperty.Equals("API Gravity"))
                                strError = ignoredMark;
                            else
                                strError = unrecognizedMark;
                            this._logFile.AddLine(strPrperty + " " + strError);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Create the cut in the input table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="CutNode"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateCutInInputTable(IValvariaPropertiesForCutsTable table, XmlNode CutNode, bool isFromRefSYS)
        {
            // The Cut node holds IBP and FBP rows, and EBP is used when FBP is absent. Each row
            // has a Unit attribute and one child per cut id.
            XmlNode IBPNode = CutNode.SelectSingleNode("IBP");
            XmlNode FBPNode = CutNode.SelectSingleNode("FBP");
            if (FBPNode == null)
            {
                FBPNode = CutNode.SelectSingleNode("EBP");
            }
            string unitIBP = IBPNode.Attributes["Unit"].Value;
            string unitFBP = FBPNode.Attributes["Unit"].Value;
            IValvariaUnitValue unitvIBP = this.UnitTable.FindDimension("Temperature").FindValue(unitIBP);
            IValvariaUnitValue unitvFBP = this.UnitTable.FindDimension("Temperature").FindValue(unitFBP);

            // Each attribute of the Cut node defines one cut. Its name is the cut id, used as the
            // child element name in every property row, and its value is the display name.
            // Example: attribute C1='Cut 1', with IBP child C1 = 'IBP' and FBP child C1 = '180' in
            // C, gives a cut from the predefined IBP to 180 °C.
            int CutsCount = CutNode.Attributes.Count;

            // cutListName is instance state that the per-cut pass and GCinProperty read later, so
            // it is reset for each crude.
            if (cutListName.Count > 0)
            {
                cutListName.Clear();
            }
            for (int i = 0; i < CutsCount; i++)
            {
                string cutId = CutNode.Attributes[i].Name;
                IValvariaCutDescription tmpCut = null;

                // Boundary texts may be the keywords IBP, C5 or FBP, which are converted into the
                // row's unit, or numbers already in that unit. An id with no child in the IBP or
                // FBP row makes SelectSingleNode return null and fails here.
                double valIBP = getPropertyValueFromsValue(IBPNode.SelectSingleNode(cutId).InnerText, unitIBP);
                double valFBP = getPropertyValueFromsValue(FBPNode.SelectSingleNode(cutId).InnerText, unitFBP);

                // An existing cut is reused only when both bounds are exactly equal in the file's
                // units. With several matches the last one wins, since the loop does not stop.
                for (int k = 0; k < table.Cuts.Length; k++)
                {
                    if (table.Cuts[k].UpperTemperature.GetValueInUnits(unitvFBP) == valFBP &&
                        table.Cuts[k].LowerTemperature.GetValueInUnits(unitvIBP) == valIBP)
                    {
                        tmpCut = table.Cuts[k];
                    }
                }
                if (tmpCut == null)
                {
                    tmpCut = table.Cuts.CreateCut();
                    tmpCut.Name = CutNode.Attributes[i].Value;
                }
                // Bounds are set on reused and new cuts alike; only new cuts take their name from
                // the attribute.
                tmpCut.LowerTemperature.SetValueInUnits(valIBP, unitvIBP);
                tmpCut.UpperTemperature.SetValueInUnits(valFBP, unitvFBP);

                // Attribute names are unique within an element, so Add cannot meet a duplicate id
                // here.
                cutListName.Add(cutId, tmpCut);
            }
        }
        /// <summary>
        /// Create properties in the input table
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="table"></param>
        /// <param name="CutNode"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateSetPropertyInstanceInInputTable(IValvariaAssay assay, IValvariaPropertiesForCutsTable table, XmlNode CutNode, bool isFromRefSYS, Dictionary<string, double> propMinValDic, Dictionary<string, double> propMaxValDic)
        {
            // Reads one property row per child of the Cut node and writes one value per cut listed
            // in that row, using cutListName to turn the cut id into a cut. Name mapping, RefSYS
            // lookup and range handling follow the bulk pass. The differences are the removal
            // list, the mm/10 scaling, reuse of instances without a parameter, and parameter
            // matching within 0.01.
            string strPrperty = null;
            string propPropertyValueUnit = "Unit", propParameterUnit = "ParameterUnit", xmlParameterValue = "ParameterValue";
            int propertyCount = CutNode.ChildNodes.Count;
            Dictionary<string, string> newUserPropsDic = new Dictionary<string, string>();
            for (int n = 0; n < propertyCount; n++)
            {
                // clear undefine properties ranges Max and Min values for every iteration
                
                    //get min and max value from Ranges
                    double minVal = double.MinValue;
                    double MaxVal = double.MaxValue;
                    if (propMinValDic.ContainsKey(CutNode.ChildNodes[n].Name))
                    {
                        minVal = propMinValDic[CutNode.ChildNodes[n].Name];
                    }
                    if (propMaxValDic.ContainsKey(CutNode.ChildNodes[n].Name))
                    {
                        MaxVal = propMaxValDic[CutNode.ChildNodes[n].Name];
                    }

                strPrperty = CutNode.ChildNodes[n].Name.Replace("_", " ");
                strPrperty = strPrperty.Replace("NPlus", "N+");
                XmlNode propertyNode = CutNode.ChildNodes[n];

                int valCount = propertyNode.ChildNodes.Count;
                // Rows without value children, such as empty elements, are skipped before any
                // lookup.
                if (valCount == 0) continue;

                string SrcPropName = strPrperty;
                bool isNewUserDefinedProp = false;


                if (!assayProp.Contains(strPrperty) && isFromRefSYS)
                {
                    Dictionary<string, string> srcPropDic = Valvaria2Hysys.PropertyMap;//5.0 <Src,TargetStr>
                    for (int index = 0; index < srcPropDic.Count(); index++)
                    {
                        if ((srcPropDic.ElementAt(index).Value.Replace("_", " ").Replace("NPlus", "N+")).ToUpperInvariant() == strPrperty.ToUpperInvariant())
                        {
                            SrcPropName = srcPropDic.ElementAt(index).Key;
                            isNewUserDefinedProp = false;
                            break;
                        }
                        else
                        {
                            isNewUserDefinedProp = true;
                        }

                    }
                    strPrperty = SrcPropName;
                }


                // Names in RemovePropList are never imported and never logged.
                if (RemovePropList.Contains(strPrperty)) continue;
                if (strPrperty.ToUpperInvariant() == "EBP" || strPrperty.ToUpperInvariant() == "IBP" || strPrperty.ToUpperInvariant() == "FBP")
                    continue;
                //If the assayprop does not contains the property proceed to next item
                if (assayProp.Contains(strPrperty) | isNewUserDefinedProp)
                {
                    if (isNewUserDefinedProp)
                    {
                        strPrperty = HYSYSUtility.CheckUserPropName(strPrperty, ref newUserPropsDic);
                        if (HYSYSUtility.CreateUserDefinedDataProperty(this._container, this._eventAggregator, strPrperty, MaxVal, minVal) == null)
                            continue;

                    }

                    // conFactor scales every value of the row after parsing. It stays 1 unless the
                    // unit is mm/10.
                    double conFactor = 1;

                    string valUnit = CutNode.ChildNodes[n].Attributes[propPropertyValueUnit].Value;//XML Values
                    // Values given in mm/10 are stored in mm scaled by 0.1; for example, 45 mm/10
                    // is written as 4.5 mm.
                    if (!string.IsNullOrEmpty(valUnit) && valUnit.ToLowerInvariant() == "mm/10")
                    {
                        valUnit = "mm";
                        conFactor = 0.1;
                    }
                    string ParameterUnit = CutNode.ChildNodes[n].Attributes[propParameterUnit].Value;
                    string ParameterValue = CutNode.ChildNodes[n].Attributes[xmlParameterValue].Value;
                    IValvariaUnitValue propUnitVal = null;
                    IValvariaUnitValue ParaUnitVal = null;
                    bool isFound = false;
                    double dblParamVal;

                    //find data property if already created in table
                    IValvariaPropertyInstance propInstance = table.Properties.PropertyInstances.FirstOrDefault(
                        x => x.Property.Name.Equals(strPrperty));

                    //if not found, create new data property
                    if (propInstance == null)
                    {
                        // With no instance yet, one is created, using the estimation method for
                        // CetaneIndex.
                        if (String.Equals(strPrperty, "CetaneIndex"))
                        {
                            IValvariaProperty propObj = this._container.Resolve<IValvariaPropertyList>().Find(strPrperty);
                            propInstance = table.Properties.CreatePropertyInstance(strPrperty, propObj.EstimationMethod);
                        }
                        else
                        {
                            propInstance = table.Properties.CreatePropertyInstance(strPrperty);
                        }                        
                    }

                    //else use existing data property (Parameter value matching)
                    else if ((propInstance != null) && (propInstance.Parameter != null))
                    {
                        // When an instance with a parameter exists, any instance of this property
                        // whose non-empty parameter is within 0.01 of the file's value (in the
                        // file's unit) is reused; for example, 20 matches 20.005 but not 20.5.
                        // Otherwise a new instance is added. An existing instance without a
                        // parameter is reused as is.
                        ParaUnitVal = this.UnitTable.FindDimension(propInstance.Property.ParameterUnitDimensionName
                            ).FindValue(ParameterUnit);
                        dblParamVal = getDoubleValueFromString(ParameterValue);
                        //loop through properties and find property with same parameter value
                        foreach (IValvariaPropertyInstance item in table.Properties.PropertyInstancesForProperty(strPrperty)
                            )
                        {
                            if ((item.Parameter.VType != ValvariaValueType.Empty)
                                && (System.Math.Abs(item.Parameter.GetValueInUnits(ParaUnitVal) - dblParamVal) < 0.01)
                                )
                            {
                                isFound = true;
                                propInstance = item;
                                break;
                            }
                        }

                        if (!isFound)
                        {
                            //if property instance already exist it has been instatiated by Hysys via corresponding LabUtil.
                            //If the property is not instatiated by hysys we should not take it into account for new vectors.
                            propInstance = table.Properties.CreatePropertyInstance(strPrperty);
                        }
                    }

                    // This applies the same RefSYS unit reduction as the bulk pass.
                    if (isFromRefSYS && !valUnit.Equals(""))
                    {
                        if (valUnit.Contains("ppm"))
                        {
                            valUnit = "ppm";
                        }
                        if (valUnit.Contains("%"))
                        {
                            valUnit = "%";
                        }
                    }
                    if (!valUnit.Equals("") && propInstance.Property.UnitDimensionName != null)
                    {
                        propUnitVal = this.UnitTable.FindDimension(propInstance.Property.UnitDimensionName).FindValue(valUnit);
                    }

                    //set parameter value 
                    if (!ParameterValue.Equals("") && propInstance.Property.ParameterName != null)
                    {
                        // ParaUnitVal is looked up again only when the property has parameter
                        // units and the file names one. Otherwise it may still hold the unit found
                        // during matching above, or null.
                        if (propInstance.Property.ParameterUnits != null && !string.IsNullOrEmpty(ParameterUnit))
                        {
                            ParaUnitVal = this.UnitTable.FindDimension(
                                propInstance.Property.ParameterUnitDimensionName).FindValue(ParameterUnit);
                        }
                        dblParamVal = getPropertyValueFromsValue(ParameterValue);
                        if (dblParamVal != double.NaN && ParaUnitVal != null)
                        {
                            propInstance.Parameter.SetValueInUnits(dblParamVal, ParaUnitVal);
                        }
                        else if (dblParamVal != double.NaN)
                        {
                            propInstance.Parameter.ValueSI = dblParamVal;
                        }
                    }

                    // Each child of the row is named by a cut id from the Cut attributes. An id
                    // not declared there throws from the dictionary lookup.
                    for (int j = 0; j < valCount; j++)
                    {
                        string cutId = propertyNode.ChildNodes.Item(j).Name;
                        string smplValue = propertyNode.ChildNodes.Item(j).InnerText;
                        IValvariaCutDescription Cuti = cutListName[cutId];
                        // The cell is created before the value is parsed, so a failed value can be
                        // cleared rather than left missing.
                        IValvariaPropertyValue v = table.CreateAt(Cuti, propInstance);
                        double dblVal = getPropertyValueFromsValue(smplValue);
                        // Salt conversion uses this cut's StdLiquidDensity value. The density must
                        // already be in the table for the cut, for example from an earlier row;
                        // otherwise the value becomes NaN and the cell is cleared.
                        if (strSalt.Contains(strPrperty))
                        {
                            dblVal = this.UnitConvertSalt(table, Cuti, valUnit, dblVal);
                        }

                        if (!Double.IsNaN(dblVal))
                        {
                            // The mm/10 factor is applied to the parsed value just before it is
                            // stored.
                            dblVal = dblVal * conFactor;
                            if (propInstance.UnitDimension != null)
                            {
                                v.SetValueInUnits(dblVal, propUnitVal);
                            }
                            else
                            {
                                v.ValueSI = dblVal;
                            }
                            this.SetPropertyValueVType(table, Cuti, propInstance); //fix SR#451733
                        }
                        else
                        {
                            this.SetPropertyValueNull(table, Cuti, propInstance);
                        }
                    }
                }

                else
                {

                    // For rejected rows, pure-component names are queued once per cut value
                    // together with the cut id. Other names are logged once per assay with a mark.
                    bool isPure = false;
                    if (strPrperty.Equals("IBP") || strPrperty.Equals("FBP"))
                    {
                        continue;
                    }

                    // Every value child is queued, including '-' or empty ones, which parse as
                    // FEMPTY.
                    if (xmlProp.Contains(strPrperty))
                    {
                        string valUnit = CutNode.ChildNodes[n].Attributes[propPropertyValueUnit].Value;
                        for (int j = 0; j < valCount; j++)
                        {
                            string cutId = propertyNode.ChildNodes.Item(j).Name;
                            string smplValue = propertyNode.ChildNodes.Item(j).InnerText;

                            double dblVal = getPropertyValueFromsValue(smplValue);
                            PureCompInProp Prop = new PureCompInProp();
                            Prop.PureProp = strPrperty;
                            Prop.Value = dblVal;
                            Prop.Unit = valUnit;
                            Prop.CutId = cutId;
                            PureListinProp.Add(PureListinProp.Count, Prop);
                        }
                        isPure = true;
                    }

                    if (!isPure)
                    {
                        if (!nonPropList.Contains(strPrperty))
                        {
                            nonPropList.Add(strPrperty);
                            string strError;
                            if (assayAllProp.Contains(strPrperty))
                                strError = calculatedMark;
                            else if (strPrperty.Equals("API Gravity"))
                                strError = ignoredMark;
                            else
                                strError = unrecognizedMark;
                            this._logFile.AddLine(strPrperty + " " + strError);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Create GC by cut
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="BulkLightNode"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateSetGC_Cut(IValvariaAssay assay, XmlNode BulkLightNode, bool isFromRefSYS)
        {
            // Each child of GCInput describes one cut, with TempUnit, IBP, optional FBP or EBP,
            // and Name attributes plus its component children. Without FBP or EBP, the upper bound
            // is the predefined FBP value, used without conversion to TempUnit.
            int gcLength = BulkLightNode.ChildNodes.Count;
            XmlNode tempNode = null;
            double ibp, fbp;
            string tempUnitName;
            IValvariaUnitValue tempUnit = null;
            IValvariaPropertiesForCutsTable table = assay.ComponentData;
            // RefSYS input leaves the per-cut GC data unread.
            if (!isFromRefSYS)
            {
                for (int i = 0; i < gcLength; i++)
                {
                    tempNode = BulkLightNode.ChildNodes[i];
                    tempUnitName = tempNode.Attributes["TempUnit"].Value;
                    ibp = getPropertyValueFromsValue(tempNode.Attributes["IBP"].Value, tempUnitName);
                    if (tempNode.Attributes["FBP"] != null)
                        fbp = getPropertyValueFromsValue(tempNode.Attributes["FBP"].Value, tempUnitName);
                    else if (tempNode.Attributes["EBP"] != null)
                    {
                        fbp = getPropertyValueFromsValue(tempNode.Attributes["EBP"].Value, tempUnitName);
                    }
                    else
                        fbp = VALVARIAPreDefineValue.FBP;
                    tempUnit = this.UnitTable.FindDimension("Temperature").FindValue(tempUnitName);
                    // An existing cut within tolerance of the bounds is reused; a new cut takes
                    // the node's Name, and the node itself then goes to CreateSetGC as that cut's
                    // component list.
                    IValvariaCutDescription tmpCut = FindCut(table, ibp, fbp, tempUnit);
                    if (tmpCut == null)
                    {

                        tmpCut = table.Cuts.CreateCut();
                        tmpCut.LowerTemperature.SetValueInUnits(ibp, tempUnit);
                        tmpCut.UpperTemperature.SetValueInUnits(fbp, tempUnit);
                        tmpCut.Name = tempNode.Attributes["Name"].Value;

                    }
                    //CreateSetGC by Cuti
                    CreateSetGC(assay, tmpCut, tempNode, isFromRefSYS);
                }
            }
        }

        /// <summary>
        /// Returns the first cut whose lower and upper temperatures, read in the given unit, are
        /// both within VALVARIAPreDefineValue.TOL of the targets (a difference equal to TOL still
        /// matches), or null when no cut qualifies.
        /// </summary>
        private IValvariaCutDescription FindCut(IValvariaPropertiesForCutsTable cutPropertyTable, double dIbp, double dFbp, IValvariaUnitValue inputCutUV)
        {
            foreach (IValvariaCutDescription currentCut in cutPropertyTable.Cuts.Cuts)
            {

                if (!(System.Math.Abs(currentCut.LowerTemperature.GetValueInUnits(inputCutUV) - dIbp) > VALVARIAPreDefineValue.TOL))
                {
                    if (!(System.Math.Abs(currentCut.UpperTemperature.GetValueInUnits(inputCutUV) - dFbp) > VALVARIAPreDefineValue.TOL))
                    {
                        return currentCut;

                    }


                }

            }
            return null;
        }
        /// <summary>
        /// Create GC input into table (Also include the light end)
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="Cuti"></param>
        /// <param name="BulkLightNode"></param>
        /// <param name="isFromRefSYS"></param>
        private void CreateSetGC(IValvariaAssay assay, IValvariaCutDescription Cuti, XmlNode BulkLightNode, bool isFromRefSYS)
        {
            // Writes one GC composition per recognized component at one cut of the component
            // table. Each component gets three property instances, one per composition basis, with
            // the component name as parameter. Only the basis the file is written in receives a
            // value; the other two get empty cells.
            IValvariaComponentList list = _container.Resolve<IValvariaComponentList>();
            IValvariaComponent Comp = null;
            string MassComposition = null;
            string VolumeComposition = null;
            string MoleComposition = null;
            List<string> GCName = new List<string>();
            IValvariaPropertiesForCutsTable table = assay.ComponentData;


            // The MassComposition, VolumeComposition and MoleComposition variables hold property
            // names by role: the first is the basis the file uses, the other two are its
            // companions. Example: 'vol%' from RefSYS makes VolumeComposition the written basis,
            // with MassComposition and MoleComposition as companions. RefSYS uses 'wt%' and
            // 'vol%'; other sources use 'wt %', 'vt %' or 'vol %'. Any other text is treated as
            // mole basis.
            string CompBasis = BulkLightNode.Attributes["CompBasis"].Value;
            string strUnit = "%";
            bool isMoleBasis = false;

            if (isFromRefSYS)
            {
                //for RefSys the unit in the file would either be vol % or wt%
                if (CompBasis.Equals("wt%"))
                {
                    MassComposition = "MassComposition";
                    VolumeComposition = "VolumeComposition";
                    MoleComposition = "MoleComposition";
                }
                else if (CompBasis.Equals("vol%"))
                {
                    MassComposition = "VolumeComposition";
                    VolumeComposition = "MassComposition";
                    MoleComposition = "MoleComposition";
                }
                else
                {
                    isMoleBasis = true;
                    MassComposition = "MoleComposition";
                    VolumeComposition = "MassComposition";
                    MoleComposition = "VolumeComposition";
                }
            }
            else
            {
                if (CompBasis.Equals("wt %"))
                {
                    MassComposition = "MassComposition";
                    VolumeComposition = "VolumeComposition";
                    MoleComposition = "MoleComposition";
                }
                else if (CompBasis.Equals("vt %") || CompBasis.Equals("vol %"))
                {
                    MassComposition = "VolumeComposition";
                    VolumeComposition = "MassComposition";
                    MoleComposition = "MoleComposition";
                }
                else
                {
                    isMoleBasis = true;
                    MassComposition = "MoleComposition";
                    VolumeComposition = "MassComposition";
                    MoleComposition = "VolumeComposition";
                }
            }

            IValvariaPropertyInstance Mass = null;
            IValvariaPropertyInstance Volume = null;
            IValvariaPropertyInstance Mole = null;
            IValvariaUnitValue MassUnitVal = null;

            //Get Light End value range
            int CompCount = BulkLightNode.ChildNodes.Count;
            double gcTotalWt = 0.0;
            IValvariaComponentList comList = this._container.Resolve<IValvariaComponentList>();
            
            // percentLightEnd scales RefSYS values and stays 1 unless a whole-crude light-end
            // percentage is given.
            double percentLightEnd = 1.0;
      
            // RefSYS mole data gets its own cut. Values that parse are summed into gcTotalWt, and
            // the highest boiling point in °C among the recognized components becomes the upper
            // bound of a cut starting at the predefined IBP. Example: boiling points -89, -0.5 and
            // 36 give a cut up to 36 °C named Light ends, or reuse a cut with those bounds.
            if (isFromRefSYS && isMoleBasis) 
            {   
                IValvariaUnitValue tempUnit = this.UnitTable.FindDimension("Temperature").FindValue("C");
                double maxBPTemperature = -1000;
                
                var map = _container.Resolve<VALVARIAComponentMap>();
                for(int i = 0; i < CompCount; i++)
                {
                    // Each child of the node is one component with Label and Value attributes.
                    string gcName = BulkLightNode.ChildNodes.Item(i).Attributes["Label"].Value;
                    string gcValue = BulkLightNode.ChildNodes.Item(i).Attributes["Value"].Value;
                    double tempGcValue = 0.0;
                    if (double.TryParse(gcValue, out tempGcValue))
                    {
                        gcTotalWt += tempGcValue;
                        IValvariaComponent comp = VALVARIAComponentmapUtility.FindComponentByLabel(comList, gcName);
                        if(comp != null)
                        {
                            if ((comp.BoilingPoint.GetValueInUnits(tempUnit)) > (maxBPTemperature))
                            {
                                maxBPTemperature = comp.BoilingPoint.GetValueInUnits(tempUnit);
                            }
                        }
                    }
                }
                // With no recognized component, the method writes nothing.
                if (maxBPTemperature <= -1000) return;
                Cuti = FindCut(assay.ComponentData, VALVARIAPreDefineValue.IBP, maxBPTemperature, tempUnit);
                if (Cuti == null)
                {
                    Cuti = assay.ComponentData.Cuts.CreateCut();
                    Cuti.Name = "Light ends";
                    Cuti.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, tempUnit);
                    Cuti.UpperTemperature.SetValueInUnits(maxBPTemperature, tempUnit);
                }
                
            }
            else if (isFromRefSYS && Cuti == null &&  BulkLightNode.Attributes["InputLightEnds"].Value == "Yes")
            {
                // RefSYS data without a cut and with InputLightEnds='Yes' goes to the whole crude
                // cut. LightEndPercentage is turned into a fraction, so 3 becomes 0.03.
                this.CreateCutInInputTableForWholeCrude(assay.ComponentData);
                Cuti = assay.ComponentData.Cuts.Cuts.FirstOrDefault(x => this.IsWholeCrude(x));
                string liquidPct = BulkLightNode.Attributes["LightEndPercentage"].Value;
                double tempPct = 0.0;
                if (double.TryParse(liquidPct, out tempPct))
                {
                    percentLightEnd = tempPct / 100;
                }
            }
            // Only the RefSYS mole path sums the values; elsewhere, or when the sum is 0, the
            // total is 100, so the RefSYS formula below reduces to value × percentLightEnd.
            // Example: mole values summing to 80 turn a value of 20 into 25 %. A whole-crude value
            // of 2.5 with a 3 % light-end share becomes 0.075 %.
            if (gcTotalWt == 0) gcTotalWt = 100;
            for (int i = 0; i < CompCount; i++)
            {
                string gcName = BulkLightNode.ChildNodes.Item(i).Attributes["Label"].Value;
                string gcValue = BulkLightNode.ChildNodes.Item(i).Attributes["Value"].Value;
                Mass = null;
                Volume = null;
                Mole = null;

                // Labels that map to no component are skipped.
                Comp = VALVARIAComponentmapUtility.FindComponentByLabel(list, gcName); //get the valvaria component

                if (Comp != null)
                {
                    //avoid adding any duplicate cuts
                    if (GCName.Contains(gcName.ToLowerInvariant())) continue;
                    // Labels are deduplicated without case, so a component repeated in the same
                    // node is written once, from its first occurrence.
                    GCName.Add(gcName.ToLowerInvariant());
                    // Existing instances are found by a parameter text equal to the label as
                    // written in the file. They are sorted into the three roles by whether their
                    // description contains the role's property name.
                    foreach (IValvariaPropertyInstance ins in assay.ComponentData.Properties.PropertyInstances)
                    {
                        if (ins.Parameter.StringValue.Equals(gcName))
                        {
                            if (ins.Description.Contains(MassComposition))
                            {
                                Mass = ins;
                            }
                            else if (ins.Description.Contains(VolumeComposition))
                            {
                                Volume = ins;
                            }

                            else if (ins.Description.Contains(MoleComposition))
                            {
                                Mole = ins;
                            }
                            else if (Mole != null && Volume != null && Mass != null)
                                break;

                        }
                    }
                    // When no instance for the written basis is found, all three are created with
                    // the component name as parameter.
                    if (Mass == null)
                    {
                        Mass = assay.ComponentData.Properties.CreatePropertyInstance(MassComposition);
                        Volume = assay.ComponentData.Properties.CreatePropertyInstance(VolumeComposition);
                        Mole = assay.ComponentData.Properties.CreatePropertyInstance(MoleComposition);
                        Mass.Parameter.StringValue = Comp.Name;
                        Volume.Parameter.StringValue = Comp.Name;
                        Mole.Parameter.StringValue = Comp.Name;
                    }
                    MassUnitVal = this.UnitTable.FindDimension(Mass.Property.UnitDimensionName).FindValue(strUnit);
                    double tmpVal = getPropertyValueFromsValue(gcValue);
                    // All three cells are created at the cut, but only the written basis gets a
                    // value; the companion cells are set to null.
                    IValvariaPropertyValue v = table.CreateAt(Cuti, Mass);
                    table.CreateAt(Cuti, Volume);
                    table.CreateAt(Cuti, Mole);
                    table[Cuti, Volume] = null;
                    table[Cuti, Mole] = null;
                    if (!double.IsNaN(tmpVal))
                    {
                        // RefSYS values are normalized to percent of the total and scaled by the
                        // light-end share. Values from other sources are written as given in %, or
                        // as SI for a property without a unit dimension.
                        if (isFromRefSYS)
                        {
                            MassUnitVal = this.UnitTable.FindDimension(Mass.Property.UnitDimensionName).FindValue("%");
                            v.SetValueInUnits(((tmpVal * 100) * percentLightEnd) / gcTotalWt, MassUnitVal);
                        }
                        else
                        {
                            if (Mass.UnitDimension != null)
                            {
                                v.SetValueInUnits(tmpVal, MassUnitVal);
                            }
                            else
                            {
                                v.ValueSI = tmpVal;
                            }

                        }
                    }
                    else
                    {
                        this.SetPropertyValueNull(table, Cuti, Mass);
                    }
                }
            }
        }
        /// <summary>
        /// Add the light end properties (based on GC names) to the GC table 
        /// </summary>
        /// <param name="assay"></param>
        private void GCinProperty(IValvariaAssay assay)
        {
            // Moves the queued pure-component properties into the component table. Each entry is
            // matched to its position in xmlProp. The parallel arrays xmlComp and xmlBasis at that
            // position give the component to use as parameter and the basis to write in, and nxml
            // must equal their length. Example: a BenzeneByVol value becomes a VolumeComposition
            // value for BENZENE, with MassComposition and MoleComposition companions.
            IValvariaComponentList List = _container.Resolve<IValvariaComponentList>();
            IValvariaComponent Comp = null;
            IEnumerable<IValvariaPropertyInstance> massList = null;//mass
            IEnumerable<IValvariaPropertyInstance> volList = null;//vol
            IEnumerable<IValvariaPropertyInstance> moleList = null;//mole
            IValvariaPropertyInstance massIns = null;
            IValvariaPropertyInstance volIns = null;
            IValvariaPropertyInstance moleIns = null;
            IValvariaUnitValue MassUnitVal = null;
            IValvariaCutDescription byCut = null;
            IValvariaCutDescription onCut = null;
            string destBasis = null;
            string moleBasis = null;
            int propLength = PureListinProp.Count;
            for (int prop = 0; prop < propLength; prop++)
            {
                onCut = null;
                byCut = null;
                // Entries are read by key, 0 to Count-1, in the order they were queued.
                PureCompInProp PropInEle = PureListinProp[prop];

                for (int x = 0; x < this.nxml; x++)
                {
                    if (PropInEle.PureProp.Equals(xmlProp[x]))
                    {
                        // Whole-crude entries go to the component table's whole crude cut, found
                        // by exact SI bounds. Other entries resolve their cut id through
                        // cutListName to an input-table cut.
                        if (PropInEle.CutId.Equals("WholeCrude"))
                        {
                            onCut = getWholeCrude(assay.ComponentData);
                        }
                        else
                        {
                            byCut = cutListName[PropInEle.CutId];
                            //if for some reason the GC cuts are different than the input cuts then also create new cuts for GC table
                            //to keep both GC table and input table in sync
                            if (!IsContain(assay.ComponentData, byCut))
                            {
                                // The copy takes the input cut's name and its non-empty bounds in
                                // SI. When the component table already has a cut with equal
                                // bounds, onCut stays null and the input-table cut object itself
                                // is used as the key below.
                                onCut = assay.ComponentData.Cuts.CreateCut();
                                onCut.Name = byCut.Name;
                                if (byCut.LowerTemperature != null && byCut.LowerTemperature.VType != ValvariaValueType.Empty)
                                {
                                    onCut.LowerTemperature.ValueSI = byCut.LowerTemperature.ValueSI;
                                }
                                if (byCut.UpperTemperature != null && byCut.UpperTemperature.VType != ValvariaValueType.Empty)
                                {
                                    onCut.UpperTemperature.ValueSI = byCut.UpperTemperature.ValueSI;
                                }
                            }
                        }
                        massList = assay.ComponentData.Properties.PropertyInstancesForProperty(this.xmlBasis[x]);
                        // The written basis decides the two companion bases. A basis containing
                        // none of Mass, Volume or Mole ends the search for this entry without
                        // writing anything.
                        if (this.xmlBasis[x].Contains("Mass"))
                        {
                            destBasis = "VolumeComposition";
                            moleBasis = "MoleComposition";
                        }
                        else if (this.xmlBasis[x].Contains("Volume"))
                        {
                            destBasis = "MassComposition";
                            moleBasis = "MoleComposition";
                        }
                        else if (this.xmlBasis[x].Contains("Mole"))
                        {
                            destBasis = "MassComposition";
                            moleBasis = "VolumeComposition";
                        }
                        else
                        {
                            break;
                        }

                        volList = assay.ComponentData.Properties.PropertyInstancesForProperty(destBasis);
                        moleList = assay.ComponentData.Properties.PropertyInstancesForProperty(moleBasis);
                        massIns = null;
                        volIns = null;
                        moleIns = null;
                        // Existing instances are matched by parameter text without case. The
                        // companion lists are searched only if the written basis already has
                        // instances.
                        if (massList != null)
                        {
                            if (massList.Count() > 0)
                            {
                                foreach (IValvariaPropertyInstance ins in massList)
                                {
                                    if (ins.Parameter.StringValue.ToUpperInvariant().Equals(xmlComp[x].ToUpperInvariant()))
                                    {
                                        massIns = ins;
                                        break;
                                    }
                                }
                                foreach (IValvariaPropertyInstance ins in volList)
                                {
                                    if (ins.Parameter.StringValue.ToUpperInvariant().Equals(xmlComp[x].ToUpperInvariant()))
                                    {
                                        volIns = ins;
                                        break;
                                    }
                                }
                                foreach (IValvariaPropertyInstance ins in moleList)
                                {
                                    if (ins.Parameter.StringValue.ToUpperInvariant().Equals(xmlComp[x].ToUpperInvariant()))
                                    {
                                        moleIns = ins;
                                        break;
                                    }
                                }
                            }
                        }
                        // With no instance for this component and basis, all three are created,
                        // named after the component found by key in the component list.
                        if (massIns == null)
                        {
                            massIns = assay.ComponentData.Properties.CreatePropertyInstance(this.xmlBasis[x]);
                            volIns = assay.ComponentData.Properties.CreatePropertyInstance(destBasis);
                            moleIns = assay.ComponentData.Properties.CreatePropertyInstance(moleBasis);
                            Comp = List.FindComponent(this.xmlComp[x]);
                            massIns.Parameter.StringValue = Comp.Name;
                            volIns.Parameter.StringValue = Comp.Name;
                            moleIns.Parameter.StringValue = Comp.Name;
                        }

                        // The unit comes from the entry's Unit text, looked up in the written
                        // basis's dimension.
                        MassUnitVal = this.UnitTable.FindDimension(massIns.Property.UnitDimensionName).FindValue(PropInEle.Unit);
                        BelneLia.TorroRex.Infrastructure.IValvariaPropertyValue compv;
                        // A cell that already exists at the cut is overwritten. Otherwise the
                        // written-basis cell and both companion cells are created, and the
                        // companions are left empty.
                        if (onCut != null)
                        {
                            //if not created then create it in table
                            if ((compv = assay.ComponentData[onCut, massIns]) == null)
                            {
                                //create new GC vector and two paired vectors. Make sure the paired vector will not be seen
                                compv = assay.ComponentData.CreateAt(onCut, massIns);
                                assay.ComponentData.CreateAt(onCut, volIns);
                                assay.ComponentData.CreateAt(onCut, moleIns);
                                assay.ComponentData[onCut, volIns] = null;
                                assay.ComponentData[onCut, moleIns] = null;
                            }
                        }
                        //else if the cut is created based on GC table cut which is different from input table we 
                        //need to check if the GC table cut already exists.
                        else if ((compv = assay.ComponentData[byCut, massIns]) == null)
                        {
                            //create new GC vector and two paired vectors. Make sure the paired vector will not be seen
                            compv = assay.ComponentData.CreateAt(byCut, massIns);
                            assay.ComponentData.CreateAt(byCut, volIns);
                            assay.ComponentData.CreateAt(byCut, moleIns);
                            assay.ComponentData[byCut, volIns] = null;
                            assay.ComponentData[byCut, moleIns] = null;
                        }


                        double dblVal = PropInEle.Value;

                        if (!Double.IsNaN(dblVal))
                        {
                            if (massIns.UnitDimension != null)
                            {
                                compv.SetValueInUnits(dblVal, MassUnitVal);
                            }
                            else
                            {
                                compv.ValueSI = dblVal;
                            }

                        }
                        else
                        {
                            this.SetPropertyValueNull(assay.ComponentData, byCut, massIns);
                        }

                        // Each entry matches at most one xmlProp name, so the search stops after
                        // the first hit.
                        break;

                    }

                }
            }
        }
        /// <summary>
        /// Parses the distillation data
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="bulkList"></param>
        private void CreateSetDistillation(IValvariaAssay assay, XmlNode bulkList)
        {
            // Reads each child of DistillationInput as one distillation curve for one cut of the
            // distillation table. Each curve has Name, CompBasis, IBP, FBP, Method, TempUnit and
            // Unit attributes and one point child per yield. Points are stored as temperatures
            // under 'Distillation Mass @ X Pct' or 'Distillation Vol @ X Pct' instances whose
            // parameter is the yield.
            IValvariaUnitValue temperatureUnit = null;
            IValvariaUnitValue yieldUnit = null;
            int cutCount = bulkList.ChildNodes.Count;
            XmlNode distCutNode = null;
            string disName = null;
            string comBaseStr = null;
            string IBPStr = null;
            string FBPStr = null;
            string methodStr = null;
            string tempUnitName = null;
            string valUnit = null;
            string cutYieldStr = null;
            string cutValueStr = null;
            IValvariaPropertiesForCutsTable table = assay.DistillationData;

            IValvariaCutDescription tmpCut = null;
            IValvariaPropertyInstance massdis = null;

            IValvariaPropertyInstance voldis = null;

            IEnumerable<IValvariaPropertyInstance> massInstance = null;
            IEnumerable<IValvariaPropertyInstance> volInstance = null;
            List<double> disRecord = new List<double>();

            bool isExist = false;

            for (int i = 0; i < cutCount; i++)//loop for cut1 to cut4
            {

                // Holds the yields already taken for this curve. It is cleared per curve, so
                // duplicates are dropped only within one curve.
                disRecord.Clear();
                distCutNode = bulkList.ChildNodes.Item(i);
                disName = distCutNode.Attributes["Name"].Value;
                comBaseStr = distCutNode.Attributes["CompBasis"].Value;
                IBPStr = distCutNode.Attributes["IBP"].Value;
                FBPStr = distCutNode.Attributes["FBP"].Value;
                methodStr = distCutNode.Attributes["Method"].Value;
                tempUnitName = distCutNode.Attributes["TempUnit"].Value;
                valUnit = distCutNode.Attributes["Unit"].Value;
                temperatureUnit = this.UnitTable.FindDimension("Temperature").FindValue(tempUnitName);
                // Yield units come from the Percent dimension and temperatures from the
                // Temperature dimension, both named by the node's attributes.
                yieldUnit = this.UnitTable.FindDimension("Percent").FindValue(valUnit);


                // Finds a cut within tolerance of the curve's bounds or creates one; isExist
                // reports which.
                tmpCut = CreateCutInTable(table, IBPStr, FBPStr, temperatureUnit, ref isExist);

                // When the cut already exists, a vol % curve is skipped entirely. Any other basis
                // first removes every property instance of the distillation table, not only this
                // cut's values. Removal runs from the last index so earlier indices stay valid.
                if (isExist)
                {
                    if (comBaseStr.Equals("vol %"))
                    {
                        continue;
                    }
                    else
                    {
                        for (int propertyIndex = table.Properties.Length - 1; propertyIndex >= 0; propertyIndex--)
                        {
                            table.Properties.RemovePropertyInstanceAt(propertyIndex);
                        }
                    }
                }

                // The curve's name is applied to new and reused cuts alike.
                tmpCut.Name = disName;

                int valueCount = distCutNode.ChildNodes.Count;//eliminate redundent value (same percentage and different values)
                for (int j = 0; j < valueCount; j++)//loop for all volume
                {
                    cutValueStr = distCutNode.ChildNodes.Item(j).Attributes["Value"].Value;
                    cutYieldStr = distCutNode.ChildNodes.Item(j).Attributes["Yield"].Value;
                    double pointTemperature = getPropertyValueFromsValue(cutValueStr, tempUnitName);
                    double pointYield = getPropertyValueFromsValue(cutYieldStr);
                    // Points whose temperature or yield is '-' or empty (FEMPTY) are skipped, as
                    // are repeated yields. For example, yields 10, 10 and 50 keep the first 10 and
                    // the 50.
                    if (!pointTemperature.Equals(VALVARIAPreDefineValue.FEMPTY) && !pointYield.Equals(VALVARIAPreDefineValue.FEMPTY) && (!disRecord.Contains(pointYield)))
                    {
                        disRecord.Add(pointYield);

                        massInstance = table.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
                        volInstance = table.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
                        massdis = null;
                        voldis = null;
                        // For vol % curves, an existing volume instance is reused when its
                        // parameter text equals the yield with '%' removed and trimmed (for
                        // example, '50 %' against '50') and its method matches. Other bases search
                        // the mass instances the same way. The comparison is on text, so it
                        // matches only identical formatting.
                        if (comBaseStr.Equals("vol %"))//input mass and volume distribution
                        {
                            foreach (IValvariaPropertyInstance ins in volInstance)
                            {
                                if (ins.Parameter.ValueInCurrentUnitsString.CompareTo(cutYieldStr.Replace("%", "").Trim()) == 0)
                                {
                                    if (ins.Method.CompareTo(methodStr) == 0)
                                    {
                                        voldis = ins;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (IValvariaPropertyInstance ins in massInstance)
                            {
                                if (ins.Parameter.ValueInCurrentUnitsString.CompareTo(cutYieldStr.Replace("%", "").Trim()) == 0)
                                {
                                    if (ins.Method.CompareTo(methodStr) == 0)
                                    {
                                        massdis = ins;
                                        break;
                                    }
                                }
                            }
                        }

                        // With no match, a mass and a volume instance are created as a pair, each
                        // with the method (TBP when empty) and the yield as a Double parameter.
                        // methodStr keeps that default for the rest of the curve.
                        if (massdis == null && voldis == null)   //if data dis property is not in current class, create one new data property
                        {
                            massdis = table.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                            voldis = table.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                            if (methodStr == null || methodStr.Equals(""))
                            {
                                methodStr = "TBP";
                            }
                            massdis.Method = methodStr;
                            voldis.Method = methodStr;
                            massdis.Parameter.VType = ValvariaValueType.Double; //fix SR#451733
                            voldis.Parameter.VType = ValvariaValueType.Double;
                            massdis.Parameter.SetValueInUnits(pointYield, yieldUnit);
                            voldis.Parameter.SetValueInUnits(pointYield, yieldUnit);

                        }

                        // Only 'wt %' curves fill the mass instance; every other basis fills the
                        // volume one. The paired cell at the same cut is cleared.
                        if (comBaseStr.Equals("wt %"))
                        {
                            IValvariaPropertyValue pointValue = table.CreateAt(tmpCut, massdis);
                            table[tmpCut, voldis] = null;
                            pointValue.SetValueInUnits(pointTemperature, temperatureUnit);
                        }
                        else
                        {
                            IValvariaPropertyValue pointValue = table.CreateAt(tmpCut, voldis);
                            table[tmpCut, massdis] = null;
                            pointValue.SetValueInUnits(pointTemperature, temperatureUnit);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Create cut for distillation instance
        /// </summary>
        /// <param name="table"></param>
        /// <param name="strIBP"></param>
        /// <param name="strFBP"></param>
        /// <param name="propunit"></param>
        /// <returns></returns>
        private IValvariaCutDescription CreateCutInTable(IValvariaPropertiesForCutsTable table, string strIBP, string strFBP, IValvariaUnitValue propunit, ref bool isexist)
        {
            // Bounds are parsed with the unit's name, so the IBP, C5 and FBP keywords are
            // converted into that unit before comparing. Numbers are taken as already in that
            // unit.
            isexist = false;
            double ibp = getPropertyValueFromsValue(strIBP, propunit.Name);
            double fbp = getPropertyValueFromsValue(strFBP, propunit.Name);

            IValvariaCutDescription cut = null;
            foreach (IValvariaCutDescription currentCut in table.Cuts.Cuts)
            {
                // The tolerance is inclusive and the first match wins. A created cut gets bounds
                // but no name; the caller sets the name.
                if (System.Math.Abs(currentCut.LowerTemperature.GetValueInUnits(propunit) - ibp) <= VALVARIAPreDefineValue.TOL)
                {
                    if (System.Math.Abs(currentCut.UpperTemperature.GetValueInUnits(propunit) - fbp) <= VALVARIAPreDefineValue.TOL)
                    {
                        cut = currentCut;
                        isexist = true;
                        break;
                    }
                }
            }
            if (cut == null)
            {
                cut = table.Cuts.CreateCut();
                cut.LowerTemperature.SetValueInUnits(ibp, propunit);
                cut.UpperTemperature.SetValueInUnits(fbp, propunit);

            }
            return cut;
        }

        /// <summary>
        /// Created to see whether it is the whole crude or not
        /// </summary>
        /// <param name="cut"></param>
        /// <returns></returns>
        private bool IsWholeCrude(IValvariaCutDescription cut)
        {
            // Compares both bounds in °C for exact equality with the predefined IBP and FBP, which
            // is how CreateCutInInputTableForWholeCrude sets them.
            IValvariaUnitValue tempUnit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(this.UnitTable, "Temperature", "C");
            bool isWholeCrude = false;
            if (cut.LowerTemperature.GetValueInUnits(tempUnit) == VALVARIAPreDefineValue.IBP && cut.UpperTemperature.GetValueInUnits(tempUnit) == VALVARIAPreDefineValue.FBP)
            {
                isWholeCrude = true;
            }
            return isWholeCrude;
        }
        /// <summary>
        /// Check to see whether the cut exist in the table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="cut"></param>
        /// <returns></returns>
        private bool IsContain(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut)
        {
            // A cut with a missing or empty bound is never considered contained.
            if (cut.LowerTemperature == null || cut.LowerTemperature.VType == ValvariaValueType.Empty)
            {
                return false;
            }
            if (cut.UpperTemperature == null || cut.UpperTemperature.VType == ValvariaValueType.Empty)
            {
                return false;
            }
            int cuttablecount = table.Cuts.Length;
            bool isContain = false;
            for (int i = 0; i < cuttablecount; i++)
            {
                if (table.Cuts[i].LowerTemperature != null && table.Cuts[i].LowerTemperature.VType != ValvariaValueType.Empty &&
                    table.Cuts[i].UpperTemperature != null && table.Cuts[i].UpperTemperature.VType != ValvariaValueType.Empty)
                {
                    // Bounds are compared in SI for exact equality; table cuts with an empty bound
                    // are passed over.
                    if ((table.Cuts[i].LowerTemperature.ValueSI == cut.LowerTemperature.ValueSI) &&
                        (table.Cuts[i].UpperTemperature.ValueSI == cut.UpperTemperature.ValueSI))
                    {
                        isContain = true;
                        break;
                    }
                }

            }
            return isContain;
        }
        /// <summary>
        /// Get whole crude in the table
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private IValvariaCutDescription getWholeCrude(IValvariaPropertiesForCutsTable table)
        {
            // Returns the first cut whose SI bounds exactly equal the predefined IBP and FBP
            // values, or null. Cuts with an empty bound are passed over.
            int cuttablecount = table.Cuts.Length;
            IValvariaCutDescription wholeCrude = null;
            for (int i = 0; i < cuttablecount; i++)
            {
                if (table.Cuts[i].LowerTemperature != null && table.Cuts[i].LowerTemperature.VType != ValvariaValueType.Empty &&
                    table.Cuts[i].UpperTemperature != null && table.Cuts[i].UpperTemperature.VType != ValvariaValueType.Empty)
                {
                    if (table.Cuts[i].LowerTemperature.ValueSI == VALVARIAPreDefineValue.IBP && table.Cuts[i].UpperTemperature.ValueSI == VALVARIAPreDefineValue.FBP)
                    {
                        wholeCrude = table.Cuts[i];
                        break;
                    }
                }

            }
            return wholeCrude;
        }
        /// <summary>
        /// Set property value instance vtype
        /// </summary>
        /// <param name="table"></param>
        /// <param name="cut"></param>
        /// <param name="ins"></param>
        private void SetPropertyValueVType(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut, IValvariaPropertyInstance ins)
        {
            // Only an existing cell is touched: GC Properties values become HyperText, and all
            // others become Double.
            if (table[cut, ins] != null)
            {
                if (ins.Property.GroupName.Equals("GC Properties"))
                {
                    table[cut, ins].VType = ValvariaValueType.HyperText;
                }
                else
                {
                    table[cut, ins].VType = ValvariaValueType.Double;
                }
            }
        }
        /// <summary>
        /// Set property to null
        /// </summary>
        /// <param name="table"></param>
        /// <param name="cut"></param>
        /// <param name="ins"></param>
        private void SetPropertyValueNull(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut, IValvariaPropertyInstance ins)
        {
            // Sets the cell at this cut and instance to null. The import passes use this for
            // values that could not be read.
            table[cut, ins] = null;
        }
        /// <summary>
        /// Get property value from string
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private double getPropertyValueFromsValue(string sValue)
        {
            // Keywords are matched after trimming and without case. IBP, C5 and FBP give the
            // predefined temperatures in °C, and '-' and empty give FEMPTY. Anything else goes to
            // numeric parsing, which also returns FEMPTY on failure.
            double val = 0;
            switch (sValue.ToUpperInvariant().Trim())
            {
                case "IBP":
                    val = VALVARIAPreDefineValue.IBP;
                    break;
                case "C5":
                    val = VALVARIAPreDefineValue.C5;
                    break;
                case "FBP":
                    val = VALVARIAPreDefineValue.FBP;
                    break;
                case "-":
                    val = VALVARIAPreDefineValue.FEMPTY;
                    break;
                case "":
                    val = VALVARIAPreDefineValue.FEMPTY;
                    break;
                default:
                    val = getPropertyValueForOthersFromsValue(sValue);
                    break;
            }
            return val;
        }
        /// <summary>
        /// Get property value from string, UOM from XML
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="TempUnit"></param>
        /// <returns></returns>
        private double getPropertyValueFromsValue(string sValue, string TempUnit)
        {
            // Works like the one-argument overload, except that keyword temperatures are converted
            // from °C into TempUnit so they can be compared with numbers written in that unit.
            // Example: 'FBP' with TempUnit 'F' becomes the predefined FBP × 1.8 + 32.
            double val = 0;
            switch (sValue.ToUpperInvariant().Trim())
            {
                case "IBP":
                    val = VALVARIAPreDefineValue.IBP;
                    val = convertTempCTo(val, TempUnit);
                    break;
                case "C5":
                    val = VALVARIAPreDefineValue.C5;
                    val = convertTempCTo(val, TempUnit);
                    break;
                case "FBP":
                    val = VALVARIAPreDefineValue.FBP;
                    val = convertTempCTo(val, TempUnit);
                    break;
                case "-":
                    val = VALVARIAPreDefineValue.FEMPTY;
                    break;
                case "":
                    val = VALVARIAPreDefineValue.FEMPTY;
                    break;
                default:
                    val = getPropertyValueForOthersFromsValue(sValue);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Converts a Celsius value to F, K or R. The unit code is matched case-sensitively, and
        /// any other code, C included, returns the value unchanged. Example: 100 gives 212 for F,
        /// 373.15 for K and 671.67 for R.
        /// </summary>
        private double convertTempCTo(double douVal, string TempUnit)
        {
            double value = 0;

            switch (TempUnit)
            {
                case "F":
                    value = (douVal) * 1.8 + 32;
                    break;
                case "K":
                    value = (douVal) + 273.15;
                    break;
                case "R":
                    value = (douVal + 273.15) * 1.8;
                    break;
                default:
                    value = douVal;
                    break;
            }
            return value;
        }


        /// <summary>
        /// Get double property value from string, for those that is not special
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static double getPropertyValueForOthersFromsValue(string sValue)
        {
            double val = 0;
            double tempVal = 0.0;
            // Parsing uses the invariant culture, so '.' is the decimal point. NumberStyles.Float
            // does not allow thousands separators, so '1,5' fails.
            CultureInfo provider = CultureInfo.InvariantCulture;
            if (double.TryParse(sValue, NumberStyles.Float, provider, out tempVal))
            {
                val = tempVal;
            }
            else//if is <, > or <=, >=
            {
                // Unparseable text becomes FEMPTY unless it is a bound such as '<5', '>5', '<=0.1'
                // or '>=0.1', whose number is kept without the sign; for example, '<=0.1' gives
                // 0.1. The two-character prefixes are tested first, so '<=' is not read as '<'
                // followed by '=0.1'.
                val = VALVARIAPreDefineValue.FEMPTY;
                if ((sValue.StartsWith("<=", StringComparison.Ordinal) || sValue.StartsWith(">=", StringComparison.Ordinal)) && sValue.Length > 2)
                {
                    if (double.TryParse(sValue.Substring(2, sValue.Length - 2), NumberStyles.Float, provider, out tempVal))
                    {
                        val = tempVal;
                    }
                }
                else if ((sValue.StartsWith("<", StringComparison.Ordinal) || sValue.StartsWith(">", StringComparison.Ordinal)) && sValue.Length > 1)
                {
                    if (double.TryParse(sValue.Substring(1, sValue.Length - 1), NumberStyles.Float, provider, out tempVal))
                    {
                        val = tempVal;
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// A plain invariant-culture parse that returns NaN on failure, unlike
        /// getPropertyValueFromsValue, which returns FEMPTY; callers therefore test with
        /// double.IsNaN. Keywords and '&lt;' or '&gt;' prefixes are not recognized.
        /// </summary>
        private double getDoubleValueFromString(string sValue)
        {
            double val = double.NaN;
            double tempVal;
            if (double.TryParse(sValue, NumberStyles.Float, InvC, out tempVal))
            {
                val = tempVal;
            }

            return val;
        }
        /// <summary>
        /// Set property instance
        /// </summary>
        /// <param name="dv"></param>
        /// <param name="table"></param>
        /// <param name="cut"></param>
        /// <param name="v"></param>
        /// <param name="ins"></param>
        /// <param name="propunit"></param>
        private void SetPropertyValue(double dv, IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut,
                                      IValvariaPropertyValue v, IValvariaPropertyInstance ins, IValvariaUnitValue propunit)
        {
            // Writes dv in propunit for a dimensioned instance and as SI otherwise, then sets the
            // cell's VType. A NaN clears the cell instead.
            if (!double.IsNaN(dv))
            {
                if (ins.UnitDimension != null)
                {
                    v.SetValueInUnits(dv, propunit);
                }
                else
                {
                    v.ValueSI = dv;
                }
                this.SetPropertyValueVType(table, cut, ins);
            }
            else
            {
                this.SetPropertyValueNull(table, cut, ins);
            }
        }


        /// <summary>
        /// Unit convert of salt
        /// </summary>
        /// <param name="table"></param>
        /// <param name="Cuti"></param>
        /// <param name="valUnit"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        private double UnitConvertSalt(IValvariaPropertiesForCutsTable table, IValvariaCutDescription Cuti, string valUnit, double val)
        {
            // Converts a salt content per volume into percent by weight using the cut's standard
            // liquid density. Example: with a density of 850 g/l, 42 mg/l becomes 42 / (1000 ×
            // 850) × 100 ≈ 0.0049 %. lb/1000bbl and ptb work the same way, with the density read
            // in lb/bbl.
            double retVal = double.NaN;
            // NaN in gives NaN out.
            if (double.IsNaN(val))
            {
                return retVal;
            }
            // Any other unit, compared without case, is returned unchanged.
            if (!(valUnit.ToLowerInvariant().Equals("mg/l") || valUnit.ToLowerInvariant().Equals("lb/1000bbl") || valUnit.ToLowerInvariant().Equals("ptb")))
            {
                retVal = val;
                return retVal;
            }
            // Without a StdLiquidDensity instance, or without its value at this cut, the result
            // stays NaN and callers clear the cell.
            IValvariaPropertyInstance propStdLiquidDensity = table.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name.Equals("StdLiquidDensity"));
            if (propStdLiquidDensity != null)
            {
                IValvariaPropertyValue stdDensityPropVal = table[Cuti, propStdLiquidDensity];
                if (stdDensityPropVal != null)
                {
                    IValvariaUnitValue retValUnitVal = null;
                    if (valUnit.ToLowerInvariant().Equals("mg/l"))
                    {
                        retValUnitVal = this.UnitTable.FindDimension(propStdLiquidDensity.Property.UnitDimensionName).FindValue("g/l");
                        retVal = 1000 * stdDensityPropVal.GetValueInUnits(retValUnitVal);
                        retVal = val / retVal * 100;
                    }
                    else if (valUnit.ToLowerInvariant().Equals("lb/1000bbl") || valUnit.ToLowerInvariant().Equals("ptb"))
                    {
                        retValUnitVal = this.UnitTable.FindDimension(propStdLiquidDensity.Property.UnitDimensionName).FindValue("lb/bbl");
                        retVal = 1000 * stdDensityPropVal.GetValueInUnits(retValUnitVal);
                        retVal = val / retVal * 100;
                    }
                }

            }
            return retVal;
        }
        /// <summary>
        /// Used to track the pure component in the table
        /// </summary>
        internal class PureCompInProp
        {

            /// <summary>
            /// Holds one queued pure-component value: the property name, its unit text, the value,
            /// and the cut id, which is either 'WholeCrude' or a cut id from the Cut attributes.
            /// </summary>
            private string _pureProp;
            public string PureProp
            {
                get { return _pureProp; }
                set { _pureProp = value; }
            }

            private string _unit;
            public string Unit
            {
                get { return _unit; }
                set { _unit = value; }
            }

            private double _value;
            public double Value
            {
                get { return _value; }
                set { _value = value; }
            }

            private string _cutId;
            public string CutId
            {
                get { return _cutId; }
                set { _cutId = value; }
            }
        }
        /// <summary>
        /// List of the property that needed pure component in the GC table to be converted
        /// </summary>
        string[] xmlProp = new string[] { "HydrogenSulfide", "BenzeneByVol", "BenzeneByWt" };
        /// <summary>
        /// GC Key Name of the corresponding property above
        /// </summary>
        string[] xmlComp = new string[] { "HYDROGEN-SULFIDE", "BENZENE", "BENZENE" };

        /// <summary>
        /// GC Basis of the corresponding property above
        /// </summary>
        string[] xmlBasis = new string[] { "MassComposition", "VolumeComposition", "MassComposition" };
        /// <summary>
        /// List of properties that needs to be removed from thew XML
        /// </summary>
        string[] RemovePropList = new string[] { "CuStripCorrosion" };
        /// <summary>
        /// List of salt properties
        /// </summary>
        string[] strSalt = new string[] { "SaltByWt", "NaclByWt" };
        /// <summary>
        /// Total number of the pure component that inserted the xmlprop list
        /// </summary>
        int nxml = 3;

        /// <summary>
        /// The culture used by getDoubleValueFromString.
        /// </summary>
        private CultureInfo InvC = CultureInfo.InvariantCulture;

        /// <summary>
        /// * list
        /// </summary>
        private string calculatedMark = "*";
        /// <summary>
        /// ** list
        /// </summary>
        private string ignoredMark = "**";
        /// <summary>
        /// † list 
        /// </summary>
        private string unrecognizedMark = "†";

        /// <summary>
        /// The legend lines written by AddEndnotes for the three marks attached to rejected
        /// properties.
        /// </summary>
        private string calculatedNote = "* the property is always calculated in the Assay Manager, therefore cannot be read as input property.";
        private string ignoredNote = "** the property is ignored because StandardLiquidDensity is already imported.";
        private string unrecognizedNote = "† the property is not recognized in assay manager.";

        /// <summary>
        /// Backing field of CurrentCase. Once set, every later conversion on this instance reuses
        /// it.
        /// </summary>
        IValvariaCase _CurrentCase;
        public IValvariaCase CurrentCase
        {
            get { return _CurrentCase; }
            set { _CurrentCase = value; }
        }
        /// <summary>
        /// Resolved once in the constructor and used for every unit and dimension lookup.
        /// </summary>
        IValvariaUnitTable UnitTable;
        /// <summary>
        /// Get ot set the list of the Added Assay IDs
        /// </summary>
        public List<Guid> AddedAssayIDs
        {
            get { return addedAssayIDs; }
            set { addedAssayIDs = value; }
        }

        /// <summary>
        /// Filled by both property passes and read by GCinProperty; it is cleared at the start of
        /// each crude's conversion.
        /// </summary>
        Dictionary<int, PureCompInProp> PureListinProp = new Dictionary<int, PureCompInProp>();//record the key component in properties

        /// <summary>
        /// Public constructor, Initialize the UnitTable, EventAggregator
        /// </summary>
        /// <param name="container"></param>
        /// <param name="eventAggregator"></param>
        public ParseToAssayManager(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // The container is stored both as _container, from which the conversion code resolves
            // services, and as UnityContainer, from which the unit table is resolved below.
            _container = container;
            this.UnityContainer = container;

            this._eventAggregator = eventAggregator;

            UnitTable = this.UnityContainer.Resolve<IValvariaUnitTable>();
            
        }

        /// <summary>
        /// Passed to CreateUserDefinedDataProperty when a RefSYS property name is unknown.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Create the Assay from the XML string.
        /// </summary>
        /// <param name="xmldata"></param>
        /// <returns></returns>
        public Guid CreateAssayFromXmlstring(string xmldata)
        {
            // LoadXml throws on malformed XML before any assay is created.
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(xmldata);

            // The reading data has no DownloadAssay, so the assay counts as imported rather than
            // downloaded. The RefSYS flag makes the conversion skip opening a log section.
            VALVARIAReadingAssayData assayData = new VALVARIAReadingAssayData();
            VALVARIADownloadLog LogFile = new VALVARIADownloadLog();
            assayData.ConvertedXmlDoc = xd;
            // AddedAssayIDs is cleared so that only ids from this string count. With several
            // crudes, the id of the first created assay is returned, and Guid.Empty when none was
            // created.
            AddedAssayIDs.Clear();
            this.ConvertXMLToAssay(assayData, false, LogFile, true);
            if (AddedAssayIDs.Count > 0)
            {
                return AddedAssayIDs.First();
            }
            else
            {
                return Guid.Empty;
            }
        }
    }
}
