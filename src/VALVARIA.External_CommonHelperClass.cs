using System;
using System.Collections.Generic;
using System.Xml;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    #region VALVARIABulkDownloadFinishEvent class
    /// <summary>
    /// Bulk Download Finish
    /// </summary>
    public class VALVARIABulkDownloadFinishEvent : Visualisation.CommonShell.RoutedCompositePresentationEvent<VALVARIABulkDownloadFinishEventArgs>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VALVARIABulkDownloadFinishEvent()
        {
            // Every instance publishes with Broadcast routing, because it is set here rather than
            // per publish.
            this.RoutingStrategy = Visualisation.CommonShell.CompositeEventRoutingStrategy.Broadcast;
        }
    }

    /// <summary>
    /// Carries only whether the bulk download ended normally.
    /// </summary>
    public class VALVARIABulkDownloadFinishEventArgs : EventArgs
    {
        private bool _IsBulkDownloadCompleteOK;
        /// <summary>
        /// Get or set whether the download complete normally.
        /// </summary>
        public bool IsBulkDownloadCompleteOK
        {
            get { return _IsBulkDownloadCompleteOK; }
            set { _IsBulkDownloadCompleteOK = value; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="bCompleteNormally"></param>
        public VALVARIABulkDownloadFinishEventArgs(bool bCompleteNormally)
        {
            this.IsBulkDownloadCompleteOK = bCompleteNormally;
        }
    }
    #endregion

    #region VALVARIAReadingAssayData class 
    /// <summary>
    /// Store the assay to be read.
    /// </summary>
    public class VALVARIAReadingAssayData
    {
        /// <summary>
        /// Strings start empty rather than null, so callers can test them without a null check
        /// until something assigns null.
        /// </summary>
        private string _DownloadxlsFileName = string.Empty;
        /// <summary>
        /// The path of download xls file.
        /// </summary>
        public string DownloadxlsFileName
        {
            get { return _DownloadxlsFileName; }
            set { _DownloadxlsFileName = value; }
        }

        /// <summary>
        /// Null until a reader assigns the assay being processed.
        /// </summary>
        VALVARIAExternalAssay_Assay _DownloadAssay = null;
        /// <summary>
        /// Assay item of Assay information.xml
        /// </summary>
        public VALVARIAExternalAssay_Assay DownloadAssay
        {
            get { return _DownloadAssay; }
            set { _DownloadAssay = value; }
        }
        /// <summary>
        /// Null until the downloaded file has been converted.
        /// </summary>
        private XmlDocument _ConvertedXmlDoc = null;
        /// <summary>
        /// Converted xml document.
        /// </summary>
        public XmlDocument ConvertedXmlDoc
        {
            get { return _ConvertedXmlDoc; }
            set { _ConvertedXmlDoc = value; }
        }

        /// <summary>
        /// Free text, empty until a read sets it.
        /// </summary>
        private string _ReadStatus = string.Empty;
        /// <summary>
        /// Read status: success/failed etc.
        /// </summary>
        public string ReadStatus
        {
            get { return _ReadStatus; }
            set { _ReadStatus = value; }
        }
        private string _ReadErrorMessage = string.Empty;
        /// <summary>
        /// Indicate the error message about why read failed.
        /// </summary>
        public string ReadErrorMessage
        {
            get { return _ReadErrorMessage; }
            set
            {
                _ReadErrorMessage = value;
            }
        }

        /// <summary>
        /// Starts as an empty list so items can be added directly. The setter can replace it,
        /// including with null.
        /// </summary>
        private List<string> _NotSupportItemLst = new List<string>();
        /// <summary>
        /// Indicate the assay items which are read but not supported by VALVARIA.
        /// </summary>
        public List<string> NotSupportItemLst
        {
            get { return _NotSupportItemLst; }
            set { _NotSupportItemLst = value; }
        }

        private Guid _LibraryAssayGuid = Guid.Empty;
        /// <summary>
        /// The assay guid saved in library. Used for VALVARIA internal only.
        /// </summary>
        public Guid LibraryAssayGuid
        {
            get { return _LibraryAssayGuid; }
            set { _LibraryAssayGuid = value; }
        }

        private string _AssaySource = string.Empty;
        /// <summary>
        /// The source of the assay, like PCATS.
        /// </summary>
        public string AssaySource
        {
            get { return _AssaySource; }
            set { _AssaySource = value; }
        }
    }
    #endregion
}
