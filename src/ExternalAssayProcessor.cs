/*
 * Turns downloaded assay files of several source templates into normalized XML, then into assays
 * in a case. ProcessAssayFiles labels each file by template and calls ProcessSingleAssay. That
 * method picks a lazily created loader, may apply an XSLT from the assembly's folder, rewrites
 * numbers in invariant form and round-trips the result through a temp file. Successful entries
 * collect in ReadAssayDataLst, and ProceedProcessXMLs later hands them to the shared
 * ParseToAssayManager. That manager also writes to the conversion log opened in the constructor,
 * and the two import methods run both stages for one file against a given case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using Microsoft.Practices.Composite.Events;
using Unity;
using System.Reflection;
using System.Globalization;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;


namespace BelneLia.TorroRex.ExternalAssaySupport
{
    
    public class ExternalAssayProcessor
    {
       /// <summary>
       /// Loaders are created on first use and then kept, so later files of the same template reuse
       /// the same instance; each one is given this processor when it is created.
       /// </summary>
       private StatoilLoadAndParse myStatoilLoader;
       private Statoil2LoadAndParse myStatoilLoader2;
        private Statoil3LoadAndParse myStatoilLoader3;
        private TotalLoadAndParse myTotalLoader;
        private BPLoadAndParse myBPLoader;
        private ExxonLoadAndParse myExxonLoader;
        private ChevronLoadAndParse myChevronLoader;
        private DoeLoadAndParse myDoeLoader;
        private OGJLoadAndParse myOGJLoader;
        private JALRALORLoadAndParse myJALRALORLoader;
        private NOISELoadAndParse myNOISELoader;
        /// <summary>
        /// Noise1 and Noise2 use separate instances of the same loader type, told apart by the 1 or
        /// 2 passed to ProcessFile.
        /// </summary>
        private NOISELoadAndParse myNOISELoader2;

       private IUnityContainer _container;
       private IEventAggregator _eventAggregator;
       /// <summary>
       /// Created in each constructor and never replaced, so the null checks on it further down
       /// always find it set.
       /// </summary>
       private ParseToAssayManager _parsedoc;
       private SendProgressUpdate SendProgresDelegate;

        /// <summary>
        /// Conversion log shared with the parse manager through SetLogFile; ProcessSingleAssay
        /// pushes a tab on it per file, and that tab is popped either on success or in
        /// ProcessAssayFiles' catch.
        /// </summary>
        private VALVARIADownloadLog _logFile;

        /// <summary>
        /// Passed through to ConvertXMLToAssay, and also chooses the read-log file name and whether
        /// the bulk temporary file is deleted.
        /// </summary>
        public bool ProcessBulkDownload { get; set; }

        /// <summary>
        /// Filled by ProcessAssayFiles with successfully converted files only, and read later by
        /// ProceedProcessXMLs and the import methods.
        /// </summary>
        private List<VALVARIAReadingAssayData> _ReadAssayDataLst = new List<VALVARIAReadingAssayData>();
        public List<VALVARIAReadingAssayData> ReadAssayDataLst
        {
            get { return _ReadAssayDataLst; }
            set { _ReadAssayDataLst = value; }
        }

        public VALVARIADownloadLog LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }
        public string DownloadPath { get; set; }

        /// <summary>
        /// The local folder of the download log, the download history and the bulk temporary file.
        /// </summary>
        public static string DownloadAssaysFolder
        {
            get
            {
                // A fixed subfolder is appended to the per-user local application data folder,
                // with a literal backslash rather than Path.Combine.
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                localAppData += @"\BelneLia\Aspen Assay Management\Download Assays";
                return localAppData;
            }
        }

        /// <summary>
        /// The bulk temporary file that ProceedProcessXMLs removes after a bulk download.
        /// </summary>
        public static string BulkDownloadTemporaryFile
        {
            get { return DownloadAssaysFolder + @"\BulkDownloadtemporaryFile.xml"; }
        }
        /// <summary>
        /// Set only at the end of ProceedProcessXMLs, from the manager's AddedAssayIDs, which that
        /// method clears at its start.
        /// </summary>
        public List<Guid> ParsedAssayIDs { get; set; }

        /// <summary>
        /// The log goes into downloadpath as logFileName plus ".log", so "C:\dl" with "run1" gives
        /// "C:\dl\run1.log". The manager is created first and given the log only after it is
        /// opened.
        /// </summary>
        public ExternalAssayProcessor(IUnityContainer container, IEventAggregator eventAggregator, string downloadpath, string logFileName)
        {
            myStatoilLoader = null;
            myStatoilLoader2 = null;
            myStatoilLoader3 = null;
            myTotalLoader = null;
            myBPLoader = null;
            myExxonLoader = null;
            myNOISELoader = null;
            myNOISELoader2 = null;
            this._container = container;
            this._eventAggregator = eventAggregator;
            this._parsedoc = new ParseToAssayManager(this._container, eventAggregator);
            _logFile = new VALVARIADownloadLog();

            DownloadPath = downloadpath;
            _logFile.OpenFile(Path.Combine(downloadpath, logFileName + ".log"));
            _parsedoc.SetLogFile(_logFile);
        }

        /// <summary>
        /// This constructor takes the container and event aggregator from the global object
        /// accessor, and the log goes under the options' TempPath in "Download Assays".
        /// </summary>
        public ExternalAssayProcessor()
        {
            myStatoilLoader = null;
            myStatoilLoader2 = null;
            myStatoilLoader3 = null;
            myTotalLoader = null;
            myBPLoader = null;
            myExxonLoader = null;
            myNOISELoader = null;
            myNOISELoader2 = null;
            this._container = VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
            this._eventAggregator = this._container.Resolve<IEventAggregator>();
            this._parsedoc = new ParseToAssayManager(this._container, this._eventAggregator);
            _logFile = new VALVARIADownloadLog();
            var downloadfolder = Path.Combine(VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaOptions>().TempPath, "Download Assays");
            _logFile.OpenFile(Path.Combine(downloadfolder, "AssayDownload.log"));
            if (_parsedoc != null)
                _parsedoc.SetLogFile(_logFile);
        }

        /// <summary>
        /// Converts one file and appends it to ReadAssayDataLst only on success. On failure the
        /// error and its message are logged, nothing is appended, and the exception does not propagate.
        /// </summary>
        public void ProcessAssayFiles(string assayInFile, VALVARIAAssayTemplate assayFormat)
        {
            // Templates without a case in the switch below (Noise1, Noise2) leave AssaySource as
            // constructed.
            VALVARIAReadingAssayData assayData = new VALVARIAReadingAssayData();
            switch( assayFormat)
            {
                case VALVARIAAssayTemplate.Statoil3:
                {
                    assayData.AssaySource = "Equinor";
                    break;
                }
                case VALVARIAAssayTemplate.Statoil:
                {
                    assayData.AssaySource = "Statoil";
                    break;
                }
                case VALVARIAAssayTemplate.BP:
                {
                    assayData.AssaySource = "BP";
                    break;
                }
                case VALVARIAAssayTemplate.Chevron:
                {
                    assayData.AssaySource = "Chevron";
                    break;
                }
                case VALVARIAAssayTemplate.Exxon:
                {
                    assayData.AssaySource = "ExxonMobil";
                    break;
                }
                case VALVARIAAssayTemplate.Total:
                {
                    assayData.AssaySource = "Total";
                    break;
                }
                case VALVARIAAssayTemplate.Belnelia:
                {
                    assayData.AssaySource = "Belnelia";
                    break;
                }
                case VALVARIAAssayTemplate.USDOE:
                {
                    assayData.AssaySource = "USDOE";
                    break;
                }
                case VALVARIAAssayTemplate.OGJ:
                {
                    assayData.AssaySource = "PennEnergy research";
                    break;
                }
                case VALVARIAAssayTemplate.JALRALOR:
                {
                    assayData.AssaySource = "";
                    break;
                }
            }

            // The file name is set before the try, so a failed conversion is still logged under
            // its name.
            assayData.DownloadxlsFileName = assayInFile;
            try
            {
                // ProcessSingleAssay throws when no loader produced a document, and that lands in
                // the catch below like any other failure.
                XmlDocument xmlDoc = ProcessSingleAssay(assayInFile, assayFormat);
                assayData.ConvertedXmlDoc = xmlDoc;

                ReadAssayDataLst.Add(assayData);
                _logFile.AddConvertInfo(assayData.AssaySource, assayData.DownloadxlsFileName, "Completed", string.Empty);
            }
            catch(System.Exception ex)
            {
                // Balances the PushTab in ProcessSingleAssay, which is skipped when an exception
                // leaves it early.
                _logFile.PopTab();
                string error = string.Format(VALVARIABasicScreensResource.ConvertErrorMsg, Environment.NewLine,
                                           assayData.AssaySource, Environment.NewLine);
                _logFile.AddConvertInfo(assayData.AssaySource, assayData.DownloadxlsFileName, "Error" , error + ex.Message);               
            }
        }

        /// <summary>
        /// Numbers are parsed in the current culture, without group separators, and written back
        /// in the invariant one. Under de-DE, "0,85" parses as 0.85 and is written "0.85", while
        /// "0.85" does not parse and is kept. Under en-US the text already matches, so nothing is
        /// rewritten.
        /// </summary>
        public void MakeCultureIndependent(ref XmlDocument xmlDoc) {
            // Only the exact name "en-US" skips the pass; other cultures that already use a dot,
            // such as en-GB, still go through it, and parsing and rewriting leaves their plain
            // decimal text as it was.
            if (CultureInfo.CurrentCulture.Name == "en-US") {
                return;
            }
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;

            // First pass: every Value and Yield attribute anywhere in the document.
            XmlNodeList nodeLst = xmlDoc.SelectNodes("//@Value | //@Yield");
            foreach(XmlNode node in nodeLst) {
                try {
                    double val = 0;
                    // NumberStyles.Float allows a sign, a decimal point and an exponent but no
                    // thousands separators. Under de-DE "1,5E3" becomes "1500", while "1.234,5"
                    // fails and stays as it is.
                    if (Double.TryParse(node.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out val)) {
                        node.Value = Convert.ToString(val, invariantCulture);
                    }
                }
                catch (System.Exception) {

                }
            }

            // Second pass: the text of each grandchild element of the Cut element, that is, each
            // element inside each child of Cut.
            XmlNode cutNode = xmlDoc.SelectSingleNode("//Crude/Cut");
            foreach (XmlNode subNode in cutNode.ChildNodes) {
                foreach (XmlElement assayNode in subNode.ChildNodes) {
                    try {
                        double val = 0;
                        if (Double.TryParse(assayNode.InnerText, NumberStyles.Float, CultureInfo.CurrentCulture, out val)) {
                            assayNode.InnerText = Convert.ToString(val, invariantCulture);
                        }
                    }
                    catch (System.Exception) {

                    }
                }
            }

        }

        /// <summary>
        /// Returns the converted document or throws. The log line names the file after its last
        /// backslash, and a path with no backslash gives LastIndexOf -1 and so the whole string.
        /// </summary>
        public XmlDocument ProcessSingleAssay(string assayInFile, VALVARIAAssayTemplate assayFormat)
        {
            XmlDocument rawXmlDoc = new XmlDocument();
            XslCompiledTransform myXslTransform = null;

            _logFile.AddEmptyLine();
            int i = assayInFile.LastIndexOf('\\');
            _logFile.AddLine("Start converting " + assayInFile.Substring(i + 1, assayInFile.Length - i - 1));
            _logFile.PushTab();
            // The XSLT files are loaded from the folder of the executing assembly, not from the
            // working directory.
            string appDir = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            
            switch(assayFormat)
            {
                // Both templates share a fallback chain. Each loader must leave rawXmlDoc empty
                // when it does not recognize the file, because an empty document is what passes
                // the file on to the next loader. The third loader reuses the second stylesheet,
                // and when all three give nothing the check after the switch throws.
                case VALVARIAAssayTemplate.Statoil3:
                case VALVARIAAssayTemplate.Statoil:
                {
                    if(myStatoilLoader == null)
                        myStatoilLoader = new StatoilLoadAndParse(this);
                    myStatoilLoader.ProcessFile(assayInFile, ref rawXmlDoc);
                    if (rawXmlDoc.ChildNodes.Count > 0)
                    {
                        myXslTransform = new XslCompiledTransform();
                        myXslTransform.Load(appDir + @"\Statoil.xslt");
                    }
                    else
                    {
                            if (myStatoilLoader2 == null)
                                myStatoilLoader2 = new Statoil2LoadAndParse(this);
                            myStatoilLoader2.ProcessFile(assayInFile, ref rawXmlDoc);
                            if (rawXmlDoc.ChildNodes.Count > 0)
                            {
                                myXslTransform = new XslCompiledTransform();
                                myXslTransform.Load(appDir + @"\Statoil2.xslt");
                            }
                            else
                            {
                                if (myStatoilLoader3 == null)
                                    myStatoilLoader3 = new Statoil3LoadAndParse(this);
                                myStatoilLoader3.ProcessFile(assayInFile, ref rawXmlDoc);
                                if (rawXmlDoc.ChildNodes.Count > 0)
                                {
                                    myXslTransform = new XslCompiledTransform();
                                    myXslTransform.Load(appDir + @"\Statoil2.xslt");
                                }
                            }
                    }
                    break;
                }
                case VALVARIAAssayTemplate.Total:
                {
                    if(myTotalLoader == null)
                        myTotalLoader = new TotalLoadAndParse(this);
                    // For these templates the stylesheet is loaded even when the loader produced
                    // nothing; the empty-document check below still rejects the file before any
                    // transform runs.
                    myTotalLoader.ProcessFile(assayInFile, ref rawXmlDoc);

                    myXslTransform = new XslCompiledTransform();
                    myXslTransform.Load(appDir + @"\total.xslt");
                    break;
                }
                case VALVARIAAssayTemplate.BP:
                {
                    if(myBPLoader == null)
                        myBPLoader = new BPLoadAndParse(this);
                    myBPLoader.ProcessFile(assayInFile, ref rawXmlDoc);

                    myXslTransform = new XslCompiledTransform();
                    myXslTransform.Load(appDir + @"\bp.xslt");

                    break;
                }

                case VALVARIAAssayTemplate.Exxon:
                {
                    if(myExxonLoader == null)
                        myExxonLoader = new ExxonLoadAndParse(this);
                    myExxonLoader.ProcessFile(assayInFile, ref rawXmlDoc);

                    myXslTransform = new XslCompiledTransform();
                    myXslTransform.Load(appDir + @"\Exxon.xslt");
                    break;
                }

                case VALVARIAAssayTemplate.Chevron:
                {
                    if(myChevronLoader == null)
                        myChevronLoader = new ChevronLoadAndParse(this);
                    myChevronLoader.ProcessFile(assayInFile, ref rawXmlDoc);
                    // Since there is no xslt for this file type.  The xml document should already be set up
                    // in the correct format.
                    break;
                }

                case VALVARIAAssayTemplate.USDOE:
                {
                    if(myDoeLoader == null)
                        myDoeLoader = new DoeLoadAndParse(this);
                    myDoeLoader.ProcessFile(assayInFile, ref rawXmlDoc);
                    // Since there is no xslt for this file type.  The xml document should already be set up
                    // in the correct format.
                    break;
                }

                case VALVARIAAssayTemplate.OGJ:
                {
                    if(myOGJLoader == null)
                        myOGJLoader = new OGJLoadAndParse(this);
                    myOGJLoader.ProcessFile(assayInFile, ref rawXmlDoc);

                    myXslTransform = new XslCompiledTransform();
                    myXslTransform.Load(appDir + @"\ogj.xslt");

                    break;
                }
                case VALVARIAAssayTemplate.JALRALOR:
                {
                    if (myJALRALORLoader == null)
                        myJALRALORLoader = new JALRALORLoadAndParse(this);
                    myJALRALORLoader.ProcessFile (assayInFile, ref rawXmlDoc);

                    myXslTransform = new XslCompiledTransform();
                    myXslTransform.Load(appDir + @"\jalralor.xslt");
                    break;
                }
                // No stylesheet is loaded for the Noise templates, so their raw document is
                // written to the temp file unchanged.
                case VALVARIAAssayTemplate.Noise1:
                {
                    if (myNOISELoader == null)
                        myNOISELoader = new NOISELoadAndParse(this);
                    myNOISELoader.ProcessFile(assayInFile, ref rawXmlDoc, 1);
                    break;
                }
                case VALVARIAAssayTemplate.Noise2:
                {
                    if (myNOISELoader2 == null)
                        myNOISELoader2 = new NOISELoadAndParse(this);
                    myNOISELoader2.ProcessFile(assayInFile, ref rawXmlDoc, 2);
                    break;
                }
            }

            // An empty document here means no parser accepted the file. The tab pushed at the
            // start is popped by the caller's catch, as for any other failure here.
            if (rawXmlDoc.ChildNodes.Count == 0)
            {
                throw new Exception("Invalid file format");
            }

            // JALRALOR and Noise are de-facto in English but may run on systems using different localization configuration settings. 
            MakeCultureIndependent(ref rawXmlDoc);
                        
            // j and k are taken on the full path, so the base name comes from the part after the
            // last backslash.
            int j = assayInFile.LastIndexOf('\\');
            int k = assayInFile.LastIndexOf('.');
            // The temp file is named after the input's base name with ".xml". For
            // "C:\d\Crude.xlsx", j is 4 and k is 10, so Substring(5, 5) gives "Crude" and the file
            // is the temp folder plus "Crude.xml". A name without an extension, even in a folder
            // whose name holds a dot, is taken whole.
            if (k <= j)
                k = assayInFile.Length;
            string tempFileInEnglish = Path.GetTempPath() + assayInFile.Substring(j + 1, k - j - 1) + ".xml";

            // The replacement runs on the whole temp path, folder included, so a base name
            // "Blåbær" becomes "Blaabaer".
            tempFileInEnglish = RemoveNonEnglishCharactersBeforeLoadingXML(tempFileInEnglish);

            // Output is written to a file and reloaded rather than transformed in memory. With no
            // stylesheet the raw document is copied through the same route.
            XmlWriter writer = XmlWriter.Create(tempFileInEnglish);
            try {
                if (myXslTransform != null) {
                    myXslTransform.Transform(rawXmlDoc, null, writer);
                } else {
                    rawXmlDoc.WriteTo(writer);
                }
            } finally {
                // Closing in finally releases the temp file even when the transform throws, before
                // the exception reaches ProcessAssayFiles.
                writer.Close();
            }

            XmlDocument newDoc = new XmlDocument();
            newDoc.Load(tempFileInEnglish);

            // The reloaded document is independent of rawXmlDoc, so clearing it does not affect
            // what is returned.
            rawXmlDoc.RemoveAll();

            _logFile.PopTab();
            return newDoc;
        }

        /// <summary>
        /// A fixed set of Scandinavian and German letters is replaced with two-letter ASCII
        /// spellings. Each Replace works on the result of the one before, and any other non-ASCII
        /// character is left unchanged.
        /// </summary>
        private string RemoveNonEnglishCharactersBeforeLoadingXML(string originalExcelName)
        {
            string translatedExcelName = originalExcelName;

            translatedExcelName = translatedExcelName.Replace("ø", "oe");
            translatedExcelName = translatedExcelName.Replace("Ø", "Oe");
            translatedExcelName = translatedExcelName.Replace("Æ", "Ae");
            translatedExcelName = translatedExcelName.Replace("æ", "ae");
            translatedExcelName = translatedExcelName.Replace("Å", "Aa");
            translatedExcelName = translatedExcelName.Replace("å", "aa");
            translatedExcelName = translatedExcelName.Replace("ä", "ae");
            translatedExcelName = translatedExcelName.Replace("Ä", "Ae");
            translatedExcelName = translatedExcelName.Replace("ö", "oe");
            translatedExcelName = translatedExcelName.Replace("Ö", "Oe");
            translatedExcelName = translatedExcelName.Replace("ü", "ue");
            translatedExcelName = translatedExcelName.Replace("Ü", "Ue");

            return translatedExcelName;
        }

        public void ProceedProcessXMLs(bool bWriteLog)
        {
            // Clearing first makes ParsedAssayIDs, set at the end, reflect only this run.
            _parsedoc.AddedAssayIDs.Clear();
            // A second log, separate from _logFile, that records per-assay read results. It is
            // opened only when bWriteLog is true, and WriteLogfile is called only in that case.
            var logFile = new VALVARIADownloadLog();
            if(bWriteLog)
                openLogFileForReadingAssay(logFile, DownloadAssaysFolder);
            foreach (VALVARIAReadingAssayData assay in ReadAssayDataLst)
            {
                // Only entries with a converted document are passed on. ProcessAssayFiles never
                // appends entries without one, but the list is also publicly settable.
                if (assay.ConvertedXmlDoc != null)
                {
                    try
                    {
                        // The conversion log goes to the manager with each call, while read
                        // results go to the separate logFile in the finally block.
                        _parsedoc.ConvertXMLToAssay(assay, ProcessBulkDownload, _logFile, false);
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        // Being in finally, the read result is logged even when ConvertXMLToAssay
                        // threw and the exception was swallowed.
                        if (bWriteLog)                        
                            WriteLogfile(assay, logFile);                        
                    }
                }
            }
            // Endnotes are added once after the loop, and only if there was at least one entry,
            // whether or not it converted.
            if (_parsedoc != null && ReadAssayDataLst.Count > 0)
            {
                _parsedoc.AddEndnotes();
            }

            // The bulk temporary file is removed only in bulk mode and only once the manager holds
            // a case.
            if (_parsedoc != null && ProcessBulkDownload && _parsedoc.CurrentCase != null)
            {
                string bulkTemporaryFile = BulkDownloadTemporaryFile;
                if (File.Exists(bulkTemporaryFile))
                {
                    File.Delete(bulkTemporaryFile);
                }
            }

            ParsedAssayIDs = _parsedoc.AddedAssayIDs;            
        }

        private void openLogFileForReadingAssay(VALVARIADownloadLog logFile, string downloadfolder)
        {
            // Bulk and single downloads write to different log files in the given folder, and each
            // call starts with a new assay header.
            if (ProcessBulkDownload)
            {
                logFile.OpenFile(downloadfolder + @"\AssayDownload_CreateCustomLibrary.log");
            }
            else
            {
                logFile.OpenFile(downloadfolder + @"\AssayDownload.log");
            }
            logFile.AddAssayHeader();
        }

        private void WriteLogfile(VALVARIAReadingAssayData assay, VALVARIADownloadLog logFile)
        {
            // Reads DownloadAssay, ReadStatus, ReadErrorMessage and NotSupportItemLst from the
            // entry, which ConvertXMLToAssay is expected to have filled.
            if (ReadAssayDataLst == null)
                return;

            logFile.AddAssayInfo(assay.DownloadAssay.BindSourceName, assay.DownloadAssay.Name,
                                 assay.ReadStatus, assay.ReadErrorMessage, assay.NotSupportItemLst);
        }

        public IValvariaCase GetBulkDownloadCase()
        {
            // Returns whatever case the manager currently holds. It is set by the import methods
            // or by the manager itself during conversion.
            if (_parsedoc == null)
                return null;
            return _parsedoc.CurrentCase;
        }

        public void UpdateParsingProgress(int val)
        {
            // A no-op until SetCallBack has given it a delegate.
            if (SendProgresDelegate != null)
                SendProgresDelegate(val);
        }

        public void SetCallBack(SendProgressUpdate progupdate)
        {
            // Replaces any earlier callback. Passing null turns progress reporting off.
            SendProgresDelegate = progupdate;
        }

        public void OGJImportAssay(string file, IValvariaCase Case) {

            // The converted entry is read back at index 0, so it is this file's entry only when
            // the list was empty before the call. If conversion failed, nothing was appended, and
            // the lookup throws into the catch below.
            ProcessAssayFiles(file, VALVARIAAssayTemplate.OGJ);
            // The target case is set on the manager before conversion, so the new assay goes into
            // this case.
            _parsedoc.CurrentCase = Case;
            try {
                _parsedoc.ConvertXMLToAssay(_ReadAssayDataLst[0], ProcessBulkDownload, _logFile, false);
                // After conversion, a case holding more than two assays has its last one removed,
                // so three become two.
                if (Case.Assays.Count() > 2) {
                    Case.RemoveAssay(Case.Assays.Last());
                }
                
            }
            catch (System.Exception) {
            }
        }

        public void JALRALORImportAssay(string file, IValvariaCase Case) {

            ProcessAssayFiles(file, VALVARIAAssayTemplate.JALRALOR);
            _parsedoc.CurrentCase = Case;
            try {
                // Last() picks the entry just appended. The list is cleared only after a
                // successful conversion, so a failure leaves earlier entries in place.
                _parsedoc.ConvertXMLToAssay(_ReadAssayDataLst.Last(), ProcessBulkDownload, _logFile, false);
                _ReadAssayDataLst.Clear();
            }
            catch (System.Exception) {
            }

        }
    }
}
