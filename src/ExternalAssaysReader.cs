/*
 * Reads and writes assay catalogues as XML through XmlSerializer, in the shape ArrayOfSource, then
 * Source elements, each holding an Assays list of Assay items. GetExternalAssays makes sure a
 * summary file sits beside the executing assembly, seeding it by copy when one is found elsewhere,
 * and then keeps only sources whose names appear in a fixed list.
 * SaveDownloadedAssayForBulkDownload groups assays by BindSourceName into sources and writes them
 * in that same shape, and GetBulkDownloadAssays reads such a file back with its own name filter.
 * GetDownloadHistory loads the history file whose path VALVARIADownloadHistory supplies. Each
 * method catches exceptions, passes the message to VALVARIAMessageService.HandleMessage and then
 * returns a default object instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// The external assay reader which reads the support assay(s) of partner like Total.
    /// </summary>
    public class VALVARIAExternalAssaysReader
    {
        /// <summary>
        /// Get the external assays summary from xml file. 
        /// </summary>
        public static ArrayOfSource GetExternalAssays()
        {
            // source holds the whole deserialized file, while result holds only the filtered
            // sources and is what gets returned. If anything fails before the filter runs, result
            // still has a null AssayOfSource array, so callers must expect a non-null object with
            // a null array.
            ArrayOfSource source = null;
            ArrayOfSource result = new ArrayOfSource();
            FileStream fileStream = null;
            // This flag is set only after the FileStream constructor succeeds, so the finally
            // block closes only a stream that really opened.
            bool bFileStreamOpened = false;

            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ArrayOfSource));

                string strPath = System.IO.Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location));                
                strPath += "\\" + "ExternalAssaysSummary.xml";

                // When the local summary is missing, the method tries to seed it by copying a file
                // found elsewhere. File.Copy is called without overwrite, which holds here because
                // the target was just found not to exist.
                if (!File.Exists(strPath))
                {
                    FileInfo strPathInfo = new FileInfo(strPath);
                    if (!Directory.Exists(strPathInfo.DirectoryName))
                    {
                        Directory.CreateDirectory(strPathInfo.DirectoryName);
                    }

                    // The first seed candidate lies under the machine-wide common application data
                    // folder.
                    string xmlFilePathInProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    xmlFilePathInProgramData += "\\" + "BelneLia\\Aspen Assay Management" + "\\ExternalAssaysSummary.xml";
                    if (File.Exists(xmlFilePathInProgramData))
                    {
                        File.Copy(xmlFilePathInProgramData, strPath);
                    }
                    else
                    {
                        string xmlFilePathInProgramFiles = System.IO.Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location));
                        xmlFilePathInProgramFiles += "\\" + "ExternalAssaysSummary.xml";
                        if (File.Exists(xmlFilePathInProgramFiles))
                        {
                            File.Copy(xmlFilePathInProgramFiles, strPath);
                        }
                        else
                        {
                            // Only a message is shown here, and execution continues. The
                            // FileStream below then throws on the missing file, the catch reports
                            // that error too, and the method returns a result whose array is null.
                            VALVARIAMessageService.HandleMessage("The configure file cannot be found!");
                        }
                    }
                }

                // The file is opened read-only with FileShare.Read, so other readers can hold it
                // open at the same time.
                fileStream = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                bFileStreamOpened = true;
                source = (ArrayOfSource)xmlSerializer.Deserialize(fileStream);

                if (source != null)
                {
                    // Sources are kept only when Name exactly matches an entry in the list, using
                    // case-sensitive ordinal Equals. For example, a file with sources "BP", "bp"
                    // and "Other" yields only "BP". The order of the kept sources follows the
                    // file.
                    result.AssayOfSource = source.AssayOfSource.Where(s => { return s.Name.Equals("Statoil")
                                                                         || s.Name.Equals("BP")
                                                                         || s.Name.Equals("Total")
                                                                         || s.Name.Equals("Exxon Mobil")
                                                                         || s.Name.Equals("Chevron")
                                                                         || s.Name.Equals("US DOE")
                                                                         || s.Name.Equals("Equinor"); }).ToArray();
                }
                else
                {
                    source = new ArrayOfSource();
                }
                
            }
            catch (Exception exep)
            {
                VALVARIAMessageService.HandleMessage(exep.Message);    
            }
            finally
            {
                if (bFileStreamOpened)
                {
                    fileStream.Close();
                }
            }
            return result;
        }
        /// <summary>
        /// Get download history records.
        /// </summary>
        public static VALVARIADownloadHistory GetDownloadHistory()
        {
            // This empty history is what the caller gets when the file is absent, when
            // deserialization yields null, or when reading throws.
            VALVARIADownloadHistory downloadHistory = new VALVARIADownloadHistory();
            FileStream fileStream = null;
            bool bFileStreamOpened = false;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(VALVARIADownloadHistory));
                string strPath = VALVARIADownloadHistory.DownloadHistoryFileName;
                if (!File.Exists(strPath))
                {
                    return downloadHistory;
                }

                // The FileStream is opened with the default read/write access. A read-only history
                // file, or one another process holds open for writing, makes this throw; the catch
                // reports it and the empty history is returned.
                fileStream = new FileStream(strPath, FileMode.Open);
                bFileStreamOpened = true;
                downloadHistory = (VALVARIADownloadHistory)xmlSerializer.Deserialize(fileStream);
                if (downloadHistory == null)
                {
                    downloadHistory = new VALVARIADownloadHistory();
                }

            }
            catch (Exception exep)
            {
                VALVARIAMessageService.HandleMessage(exep.Message);
            }
            finally
            {
                // Unlike the other readers, this checks the stream for null as well as the flag
                // before closing it.
                if (bFileStreamOpened && fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return downloadHistory;
        }

        /// <summary>
        /// Save the downloaded assay for bulk download.
        /// </summary>
        public static void SaveDownloadedAssayForBulkDownload(string path, List<VALVARIAExternalAssay_Assay> assayLst)
        {
            ArrayOfSource xmlFile = new ArrayOfSource();
            // The assays are grouped by BindSourceName. This loop runs outside the try block, so a
            // null BindSourceName makes ContainsKey throw straight to the caller. Within each
            // group, assays keep their order from assayLst.
            Dictionary<string, List<VALVARIAExternalAssay_Assay>> assaysBySource = new Dictionary<string, List<VALVARIAExternalAssay_Assay>>();

            foreach (var assay in assayLst)
            {
                if (assaysBySource.ContainsKey(assay.BindSourceName))
                {
                    assaysBySource[assay.BindSourceName].Add(assay);
                }
                else
                {
                    var sourceAssays = new List<VALVARIAExternalAssay_Assay>();
                    sourceAssays.Add(assay);

                    assaysBySource.Add(assay.BindSourceName, sourceAssays);
                }
            }

            // Each group becomes one Source element. For example, assays A (BP), B (Total) and C
            // (BP) produce two sources: BP holding [A, C] and Total holding [B].
            int SourceCount = assaysBySource.Keys.Count;
            xmlFile.AssayOfSource = new VALVARIAExternalAssay_Source[SourceCount];
            for (int i = 0; i < SourceCount; ++i)
            {
                // Keys.ToList() rebuilds the key list on every pass. The index i only lines up
                // across passes because the dictionary is not changed inside this loop.
                string sourceName = assaysBySource.Keys.ToList()[i];
                int AssayCountInSource = assaysBySource[sourceName].Count;
                VALVARIAExternalAssay_Source assaySource = new VALVARIAExternalAssay_Source();
                assaySource.Name = sourceName;
                // Disclaimer and TermsConditions are written as empty strings. Site is left null,
                // so no HomePage element is written.
                assaySource.Disclaimer = string.Empty;
                assaySource.TermsConditions = string.Empty;
                assaySource.Assays = new VALVARIAExternalAssay_Assay[AssayCountInSource];
                for (int j = 0; j < AssayCountInSource; ++j)
                {
                    assaySource.Assays[j] = assaysBySource[sourceName][j];
                }
                xmlFile.AssayOfSource[i] = assaySource;
            }

            StreamWriter streamWriter = null;
            try
            {
                var xmlSeriealizer = new XmlSerializer(typeof(ArrayOfSource));

                // StreamWriter(path) creates the file or truncates an existing one, so any earlier
                // bulk file at this path is replaced rather than merged.
                streamWriter = new StreamWriter(path);
                if (streamWriter != null)
                {
                    xmlSeriealizer.Serialize(streamWriter, xmlFile);
                }
            }
            catch (Exception exep)
            {
                VALVARIAMessageService.HandleMessage(exep.Message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }        
        }

        /// <summary>
        /// Get the bulk download assay. 
        /// </summary>
        public static ArrayOfSource GetBulkDownloadAssays(string path)
        {
            ArrayOfSource source = null;
            ArrayOfSource result = new ArrayOfSource();
            FileStream fileStream = null;
            bool bFileStreamOpened = false;

            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ArrayOfSource));

                fileStream = new FileStream(path, FileMode.Open);
                bFileStreamOpened = true;
                source = (ArrayOfSource)xmlSerializer.Deserialize(fileStream);

                if (source != null)
                {
                    // This list leaves out "Statoil", which GetExternalAssays keeps. As a result,
                    // a Statoil source saved into a bulk file is dropped when that file is read
                    // back here.
                    result.AssayOfSource = source.AssayOfSource.Where(s => {
                        return s.Name.Equals("Equinor") || s.Name.Equals("BP")
                                || s.Name.Equals("Total") || s.Name.Equals("Exxon Mobil")
                                || s.Name.Equals("Chevron") || s.Name.Equals("US DOE"); }).ToArray();
                }
                else
                {
                    source = new ArrayOfSource();
                }

            }
            catch (Exception exep)
            {
                VALVARIAMessageService.HandleMessage(exep.Message);
            }
            finally
            {
                if (bFileStreamOpened)
                {
                    fileStream.Close();
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Define assays data collection.
    /// </summary>
    [XmlRoot(ElementName = "Source")]
    public class VALVARIAExternalAssay_Source
    {
        /// <summary>
        /// Source name.
        /// </summary>
        [XmlAttribute("Name")]
        public String Name { get; set; }

        /// <summary>
        /// All assays of one source.
        /// </summary>
        [XmlArray("Assays")]
        [XmlArrayItem("Assay")]
        public VALVARIAExternalAssay_Assay[] Assays { get; set; }

        /// <summary>
        /// Disclaimer content.
        /// </summary>
        [XmlElement("Disclaimer")]
        public String Disclaimer { get; set; }

        /// <summary>
        /// Term and condition content.
        /// </summary>
        [XmlElement("TermsConditions")]
        public String TermsConditions { get; set; }

        /// <summary>
        /// Source web site.
        /// </summary>
        [XmlElement("HomePage")]
        public String Site { get; set; }

    }

    /// <summary>
    /// Define assay.
    /// </summary>
    [XmlRoot(ElementName="Assay")]
    public class VALVARIAExternalAssay_Assay
    {
        
        /// <summary>
        /// XmlSerializer builds each Assay element through this public parameterless constructor
        /// before it sets the properties.
        /// </summary>
        public VALVARIAExternalAssay_Assay()
        {
        }

        /// <summary>
        /// Assay name
        /// </summary>
        [XmlAttribute("Name")]
        public String Name { get; set; }

        /// <summary>
        /// Country where drill oil
        /// </summary>
        [XmlElement("Country")]
        public String Country { get; set; }
        
        /// <summary>
        /// Region where drill oil
        /// </summary>
        [XmlElement("Region")]
        public String Region { get; set; }
        
        /// <summary>
        /// Release date.
        /// </summary>
        [XmlElement("DateAndYear")]
        public DateTime DateAndYear { get; set; }

        /// <summary>
        /// Description content.
        /// </summary>
        [XmlElement("Description")]
        public String Description { get; set; }

        /// <summary>
        /// Sulfur value.
        /// </summary>
        [XmlElement("Sulfur")]
        public Nullable<double> Sulfur { get; set; }

        /// <summary>
        /// Density value.
        /// </summary>
        [XmlElement("Density")]
        public Nullable<double> Density { get; set; }

        /// <summary>
        /// Download URL
        /// </summary>
        [XmlElement("downloadURL")]
        public String DownloadURL { get; set; }

        /// <summary>
        /// Previous update date.
        /// </summary>
        [XmlElement("previousUpdate")]
        public DateTime PreviousUpdate { get; set; }

        /// <summary>
        /// Parent URL
        /// </summary>
        [XmlElement("parentURL")]
        public String ParentURL { get; set; }

        /// <summary>
        /// PIMS code 
        /// </summary>
        [XmlElement("PIMScode")]
        public String PIMScode { get; set; }

        /// <summary>
        /// DownLoadProgress and BindSourceName have no Xml attributes. Because they are public
        /// read/write properties, XmlSerializer still writes them as elements named after the
        /// properties. Bulk files saved here therefore carry them, while a summary file without
        /// these elements leaves progress at 0 and the source name null.
        /// </summary>
        private double _DownLoadProgress = 0.0d;
        /// <summary>
        /// The Download progress
        /// </summary>
        public double DownLoadProgress
        {
            get
            {
                return _DownLoadProgress;
            }

            set
            {
                // The value is stored as given, with no clamping. DownloadProgressControl maps it
                // to a status: 0 means not started, 100 or more means completed, and any other
                // value, such as 42.5, means in progress.
                _DownLoadProgress = value;
            }
        }

        /// <summary>
        /// To bind the source name in read xml.
        /// </summary>
        public string BindSourceName { get; set; }
       
    }

    /// <summary>
    /// Used as an array of sources. 
    /// </summary>
    public class ArrayOfSource
    {
        /// <summary>
        /// Used in xml file.
        /// </summary>
        [XmlElement("Source")]
        public VALVARIAExternalAssay_Source [] AssayOfSource { get; set; }
    }

}
