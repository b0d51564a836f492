using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// The assays downloaded so far, by source, with the date of their last download. The reader
    /// deserializes it from DownloadHistoryFileName and the download screen writes it back.
    /// </summary>
    [XmlRoot(ElementName = "DownloadHistory")]
    public class VALVARIADownloadHistory
    {
        /// <summary>
        /// The history file beside the download log.
        /// </summary>
        public static string DownloadHistoryFileName
        {
            get { return ExternalAssayProcessor.DownloadAssaysFolder + @"\DownloadHistory.xml"; }
        }

        public VALVARIADownloadHistory()
        {
            SourcesList = new List<VALVARIADownloadHistory_Source>();
        }

        /// <summary>
        /// One entry per source that has downloaded assays.
        /// </summary>
        [XmlElement("Source")]
        public List<VALVARIADownloadHistory_Source> SourcesList { get; set; }
    }

    /// <summary>
    /// The downloaded assays of one source.
    /// </summary>
    public class VALVARIADownloadHistory_Source
    {
        public VALVARIADownloadHistory_Source()
        {
            AssaysList = new List<VALVARIADownloadHistory_Assay>();
        }

        /// <summary>
        /// Source name, as the catalogue's BindSourceName.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("Assay")]
        public List<VALVARIADownloadHistory_Assay> AssaysList { get; set; }
    }

    /// <summary>
    /// One downloaded assay and when it was last downloaded.
    /// </summary>
    public class VALVARIADownloadHistory_Assay
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("DownloadDate")]
        public DateTime DownloadDate { get; set; }
    }
}
