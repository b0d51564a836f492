using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Interaction logic for DownloadProgressControl.xaml
    /// </summary>
    public partial class DownloadProgressControl : UserControl
    {
        private ObservableCollection<DownloadInfo> _downloadInfos = new ObservableCollection<DownloadInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadProgressControl"/> class.
        /// </summary>
        public DownloadProgressControl()
        {
            InitializeComponent();
            // ItemsSource is set once, to the instance present at construction. Assigning
            // DownloadInfos later does not change what the list shows.
            DownloadList.ItemsSource = DownloadInfos;
        }

        /// <summary>
        /// Gets or sets the download infos.
        /// </summary>
        /// <value>
        /// The download infos.
        /// </value>
        public ObservableCollection<DownloadInfo> DownloadInfos
        {
            get { return _downloadInfos; }
            set { _downloadInfos = value; }
        }

        /// <summary>
        /// Updates the down load information.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <param name="fileName">Name of the file.</param>
        public void UpdateDownLoadInfo(VALVARIAExternalAssay_Assay assay, string fileName)
        {
            // Rows are keyed by assay Name plus BindSourceName, so the same assay name from two
            // sources gives two rows. Nothing happens when no row matches.
            DownloadInfo downloadInfo = DownloadInfos.FirstOrDefault(d => string.Equals(d.Name, assay.Name) && string.Equals(d.Source, assay.BindSourceName));
            if (downloadInfo != null)
            {
                // A null or empty fileName keeps the file name already shown.
                downloadInfo.FileName = string.IsNullOrEmpty(fileName) ? downloadInfo.FileName : fileName;
                downloadInfo.Progress = assay.DownLoadProgress;
                // Progress of 100 or more is Completed and exactly 0 is NotStarted. Anything else,
                // including negative values, is InProgress; for example, 42.5 shows InProgress.
                if (downloadInfo.Progress >= 100d)
                {
                    downloadInfo.Status = VALVARIABasicScreensResource.DownloadStatus_Completed;
                }
                else if (downloadInfo.Progress == 0d)
                {
                    downloadInfo.Status = VALVARIABasicScreensResource.DownloadStatus_NotStarted;
                }
                else
                {
                    downloadInfo.Status = VALVARIABasicScreensResource.DownloadStatus_InProgress;
                }
            }
        }

        /// <summary>
        /// Removes the down load information.
        /// </summary>
        /// <param name="assay">The assay.</param>
        public void RemoveDownLoadInfo(VALVARIAExternalAssay_Assay assay)
        {
            DownloadInfo downloadInfo = DownloadInfos.FirstOrDefault(d => string.Equals(d.Name, assay.Name) && string.Equals(d.Source, assay.BindSourceName));
            // When no row matches, Remove(null) returns false and nothing changes. Unlike adding,
            // this runs on the calling thread, so it must be called on the control's thread.
            DownloadInfos.Remove(downloadInfo);
        }

        /// <summary>
        /// Adds the down load information.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <param name="fileName">Name of the file.</param>
        public void AddDownLoadInfo(VALVARIAExternalAssay_Assay assay, string fileName)
        {
            // Download threads call this: the call moves to the control's dispatcher, so the check
            // below never reads the list while a row is added and sees every row added before it.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => AddDownLoadInfo(assay, fileName)));
                return;
            }
            if (DownloadInfos.FirstOrDefault(d => string.Equals(d.Name, assay.Name) && string.Equals(d.Source, assay.BindSourceName)) == null)
            {
                var info = new DownloadInfo()
                {
                    Source = assay.BindSourceName,
                    Name = assay.Name,
                    FileName = fileName,
                    Region = assay.Region,
                    Country = assay.Country,
                    Progress = assay.DownLoadProgress
                };
                // Same mapping as UpdateDownLoadInfo with the checks in another order. The results
                // are identical, because 0 and values of 100 or more cannot overlap.
                if (info.Progress == 0d)
                {
                    info.Status = VALVARIABasicScreensResource.DownloadStatus_NotStarted;
                }
                else if (info.Progress >= 100d)
                {
                    info.Status = VALVARIABasicScreensResource.DownloadStatus_Completed;
                }
                else
                {
                    info.Status = VALVARIABasicScreensResource.DownloadStatus_InProgress;
                }
                // Added at once on the control's thread, so an update queued after this call finds it.
                DownloadInfos.Add(info);
            }
            else
            {
                UpdateDownLoadInfo(assay, fileName);                
            }
        }
    }

    /// <summary>
    /// One row of the download list. Every setter raises PropertyChanged even when the value is
    /// unchanged, so the bound row refreshes on each update.
    /// </summary>
    public class DownloadInfo : System.ComponentModel.INotifyPropertyChanged
    {
        private string _fileName = string.Empty;
        private double _progress = 0.0d;
        private string _status = string.Empty;
        private string _source = string.Empty;
        private string _country = string.Empty;
        private string _region = string.Empty;
        private string _name = string.Empty;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public double Progress
        {
            get { return _progress; }
            set {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status
        {
            get { return _status; }
            set { _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public string Source
        {
            get { return _source; }
            set { _source = value;
                OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country
        {
            get { return _country; }
            set { _country = value;
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        /// <value>
        /// The region.
        /// </value>
        public string Region
        {
            get { return _region; }
            set { _region = value;
                OnPropertyChanged("Region");
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _name; }
            set { _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}
