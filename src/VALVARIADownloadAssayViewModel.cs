namespace BelneLia.TorroRex.ExternalAssaySupport
{
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;

    /// <summary>
    /// The view model of the download screen: the catalogue of external assays, the download
    /// history, the source, region and country filters, the filter condition and result view models
    /// as its children, and the download of the chosen assays into the case. No WPF type is kept in
    /// a field, so the download runs where WPF does not; the children are created by BuildData.
    /// </summary>
    public class VALVARIADownloadAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The event aggregator object.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// The filter condition view model, created by BuildData.
        /// </summary>
        private IValvariaViewModel _conditionViewModel;

        /// <summary>
        /// The filter result view model, created by BuildData.
        /// </summary>
        private IValvariaViewModel _resultViewModel;

        private string _assayFilterItem;
        private string _regionFilterItem;
        private string _countryFilterItem;

        /// <summary>
        /// Initializes a new instance of the VALVARIADownloadAssayViewModel class: reads the
        /// catalogue and the download history, with every source, region and country chosen.
        /// </summary>
        /// <param name="container">The IUnityContainer instance.</param>
        /// <param name="eventAggregator">The event aggregator instance.</param>
        public VALVARIADownloadAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            this.UnityContainer = container;
            this.Type = "VALVARIADownloadAssayViewModel";

            AssaySourceList = new List<VALVARIAExternalAssay_Source>();
            ArrayOfSource sources = VALVARIAExternalAssaysReader.GetExternalAssays();
            // The reader leaves AssayOfSource null when the catalogue cannot be read.
            if (sources.AssayOfSource != null)
            {
                AssaySourceList.AddRange(sources.AssayOfSource);
            }
            foreach (var source in AssaySourceList)
            {
                foreach (var assay in source.Assays)
                {
                    // The result grid, the history and the bulk list know an assay's source by
                    // this name.
                    assay.BindSourceName = source.Name;
                }
            }
            AssayDownloadHistory = VALVARIAExternalAssaysReader.GetDownloadHistory();

            SourceNameList = new List<string>();
            SourceNameList.Add(VALVARIAShellResource.TextAllAssaySource);
            SourceNameList.AddRange(AssaySourceList.Select(s => s.Name));
            _assayFilterItem = VALVARIAShellResource.TextAllAssaySource;
            _regionFilterItem = VALVARIAShellResource.TextAllRegions;
            _countryFilterItem = VALVARIAShellResource.TextAllCountries;
            SetRegionAndCountryInfo();
        }

        /// <summary>
        /// The event of property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the download of an assay starts, progresses and ends; the assay's
        /// DownLoadProgress holds its progress. Raised on the downloading thread.
        /// </summary>
        public event EventHandler<VALVARIAAssayDownloadProgressEventArgs> DownloadProgressChanged;

        /// <summary>
        /// Called when a property is changed.
        /// </summary>
        /// <param name="property">The property name changed.</param>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #region self property
        /// <summary>
        /// Gets the sources of the catalogue with their assays.
        /// </summary>
        public List<VALVARIAExternalAssay_Source> AssaySourceList { get; private set; }

        /// <summary>
        /// Gets the download history; the download updates it.
        /// </summary>
        public VALVARIADownloadHistory AssayDownloadHistory { get; private set; }

        /// <summary>
        /// Gets the source choices: "all" and the catalogue's sources.
        /// </summary>
        public List<string> SourceNameList { get; private set; }

        /// <summary>
        /// Gets the region choices: "all" and the regions of the chosen source.
        /// </summary>
        public List<string> RegionList { get; private set; }

        /// <summary>
        /// Gets the countries of the chosen region (of every region when all are chosen).
        /// </summary>
        public List<string> CountryList { get; private set; }

        /// <summary>
        /// Gets the country choices: "all" and CountryList.
        /// </summary>
        public List<string> CountryNameList { get; private set; }

        /// <summary>
        /// Gets or sets the chosen source; a change rebuilds the result.
        /// </summary>
        public string AssayFilterItem
        {
            get { return _assayFilterItem; }
            set
            {
                _assayFilterItem = value;
                OnPropertyChanged("AssayFilterItem");
                RebuildResult();
            }
        }

        /// <summary>
        /// Gets or sets the chosen region; a change rebuilds the result.
        /// </summary>
        public string RegionFilterItem
        {
            get { return _regionFilterItem; }
            set
            {
                _regionFilterItem = value;
                OnPropertyChanged("RegionFilterItem");
                RebuildResult();
            }
        }

        /// <summary>
        /// Gets or sets the chosen country; a change rebuilds the result.
        /// </summary>
        public string CountryFilterItem
        {
            get { return _countryFilterItem; }
            set
            {
                _countryFilterItem = value;
                OnPropertyChanged("CountryFilterItem");
                RebuildResult();
            }
        }

        /// <summary>
        /// Gets the filter condition view model; null until BuildData.
        /// </summary>
        public IValvariaViewModel ConditionViewModel
        {
            get { return _conditionViewModel; }
        }

        /// <summary>
        /// Gets the filter result view model; null until BuildData.
        /// </summary>
        public IValvariaViewModel ResultViewModel
        {
            get { return _resultViewModel; }
        }
        #endregion

        /// <summary>
        /// Creates the filter condition and result view models by their registered names, on the
        /// first call, and builds the result.
        /// </summary>
        public override void BuildData()
        {
            if (_resultViewModel == null)
            {
                _conditionViewModel = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayFilterConditionViewModel");
                _conditionViewModel.Parent = this;
                _resultViewModel = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayFilterResultViewModel");
                _resultViewModel.Parent = this;
                OnPropertyChanged("ConditionViewModel");
                OnPropertyChanged("ResultViewModel");
            }
            _resultViewModel.BuildData();
        }

        /// <summary>
        /// Sets the region choices of the chosen source, and the countries of the chosen region. A
        /// chosen region or country that is no longer offered falls back to "all".
        /// </summary>
        public void SetRegionAndCountryInfo()
        {
            var assays = AssaySourceList.Where(s => _assayFilterItem == VALVARIAShellResource.TextAllAssaySource || s.Name == _assayFilterItem)
                                        .SelectMany(s => s.Assays).Where(a => a != null).ToList();

            RegionList = new List<string>();
            RegionList.Add(VALVARIAShellResource.TextAllRegions);
            RegionList.AddRange(assays.Select(a => a.Region).Where(r => !string.IsNullOrEmpty(r)).Distinct().OrderBy(r => r));
            if (!RegionList.Contains(_regionFilterItem))
            {
                _regionFilterItem = VALVARIAShellResource.TextAllRegions;
            }

            CountryList = assays.Where(a => _regionFilterItem == VALVARIAShellResource.TextAllRegions || a.Region == _regionFilterItem)
                                .Select(a => a.Country).Where(c => !string.IsNullOrEmpty(c)).Distinct().OrderBy(c => c).ToList();
            CountryNameList = new List<string>();
            CountryNameList.Add(VALVARIAShellResource.TextAllCountries);
            CountryNameList.AddRange(CountryList);
            if (!CountryNameList.Contains(_countryFilterItem))
            {
                _countryFilterItem = VALVARIAShellResource.TextAllCountries;
            }

            OnPropertyChanged("RegionList");
            OnPropertyChanged("RegionFilterItem");
            OnPropertyChanged("CountryList");
            OnPropertyChanged("CountryNameList");
            OnPropertyChanged("CountryFilterItem");
        }

        /// <summary>
        /// Rebuilds the result for the chosen source, region and country; the result's BuildData
        /// brings the choices up to date first.
        /// </summary>
        private void RebuildResult()
        {
            if (_resultViewModel != null)
                _resultViewModel.BuildData();
            else
                SetRegionAndCountryInfo();
        }

        /// <summary>
        /// Hands the property conditions of the condition view model to the result view model and
        /// rebuilds the result. Called when the conditions change.
        /// </summary>
        public void ApplyConditions()
        {
            if (_resultViewModel == null)
                return;
            var conditionViewModel = (VALVARIAAssayFilterConditionViewModel)_conditionViewModel;
            var resultViewModel = (VALVARIAAssayLibraryBasicViewModel)_resultViewModel;
            resultViewModel.Conditions = conditionViewModel.GetPropertyFilter();
            resultViewModel.DisplayUnits = conditionViewModel.GetFilterUnits();
            resultViewModel.ApplyFilter();
        }

        /// <summary>
        /// Downloads the assays checked in the result.
        /// </summary>
        /// <param name="bulk">True to add the assays to a new case.</param>
        public void DownloadSelectedAssays(bool bulk)
        {
            DownloadAssays(GetSelectedAssays(), bulk);
        }

        /// <summary>
        /// Fetches each assay's DownloadURL into the download folder, converts the files with their
        /// sources' templates into the current case (a new case for a bulk download, which ends by
        /// publishing VALVARIABulkDownloadFinishEvent), then records the fetched assays in the
        /// download history. Runs on the calling thread, which a view keeps off its own.
        /// </summary>
        /// <param name="assays">The assays to download.</param>
        /// <param name="bulk">True to add the assays to a new case.</param>
        public void DownloadAssays(List<VALVARIAExternalAssay_Assay> assays, bool bulk)
        {
            string downloadFolder = ExternalAssayProcessor.DownloadAssaysFolder;
            Directory.CreateDirectory(downloadFolder);
            if (bulk)
            {
                VALVARIAExternalAssaysReader.SaveDownloadedAssayForBulkDownload(ExternalAssayProcessor.BulkDownloadTemporaryFile, assays);
            }

            ExternalAssayProcessor processor = new ExternalAssayProcessor(this.UnityContainer, _eventAggregator, downloadFolder, "AssayConvert");
            processor.ProcessBulkDownload = bulk;
            List<VALVARIAExternalAssay_Assay> downloadedAssays = new List<VALVARIAExternalAssay_Assay>();
            foreach (var assay in assays)
            {
                Uri url = new Uri(assay.DownloadURL);
                // Joined with a backslash as the processor expects: it names its temporary file
                // after the text behind the last one.
                string fileName = downloadFolder + @"\" + Path.GetFileName(url.LocalPath);
                assay.DownLoadProgress = 0d;
                OnDownloadProgressChanged(assay, fileName);
                try
                {
                    using (WebClient client = new WebClient())
                    using (Stream input = client.OpenRead(url))
                    using (Stream output = File.Create(fileName))
                    {
                        // Copied here rather than by the client's asynchronous download, so that
                        // the progress is reported in order on this thread. Without a length from
                        // the server the progress stays at 0 until the end.
                        long length;
                        long.TryParse(client.ResponseHeaders["Content-Length"], out length);
                        long copied = 0;
                        byte[] buffer = new byte[65536];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            copied += read;
                            if (length > 0)
                            {
                                assay.DownLoadProgress = Math.Min(100d, 100d * copied / length);
                                OnDownloadProgressChanged(assay, fileName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    processor.LogFile.AddLine("Download of " + assay.DownloadURL + " failed: " + ex.Message);
                    continue;
                }
                assay.DownLoadProgress = 100d;
                OnDownloadProgressChanged(assay, fileName);
                downloadedAssays.Add(assay);

                int readCount = processor.ReadAssayDataLst.Count;
                processor.ProcessAssayFiles(fileName, GetAssayTemplate(assay.BindSourceName));
                // Only a converted file adds an entry; the log of the import names its assay.
                if (processor.ReadAssayDataLst.Count > readCount)
                {
                    processor.ReadAssayDataLst.Last().DownloadAssay = assay;
                }
            }
            processor.ProceedProcessXMLs(true);

            if (bulk)
            {
                bool completeOK = processor.ReadAssayDataLst.Count == assays.Count;
                _eventAggregator.GetEvent<VALVARIABulkDownloadFinishEvent>().Publish(new VALVARIABulkDownloadFinishEventArgs(completeOK));
            }

            SaveDownloadHistory(downloadedAssays);
            if (_resultViewModel != null)
            {
                RefreshDownloadDates();
            }
        }

        /// <summary>
        /// The template of a catalogue source.
        /// </summary>
        /// <param name="sourceName">The source name.</param>
        public static VALVARIAAssayTemplate GetAssayTemplate(string sourceName)
        {
            switch (sourceName)
            {
                case "Equinor":
                    return VALVARIAAssayTemplate.Statoil3;
                case "BP":
                    return VALVARIAAssayTemplate.BP;
                case "Total":
                    return VALVARIAAssayTemplate.Total;
                case "Exxon Mobil":
                    return VALVARIAAssayTemplate.Exxon;
                case "Chevron":
                    return VALVARIAAssayTemplate.Chevron;
                case "US DOE":
                    return VALVARIAAssayTemplate.USDOE;
                case "Statoil":
                default:
                    return VALVARIAAssayTemplate.Statoil;
            }
        }

        /// <summary>
        /// Dates the assays' entries of the download history now, adding the entries missing, and
        /// writes the history to its file.
        /// </summary>
        private void SaveDownloadHistory(List<VALVARIAExternalAssay_Assay> assays)
        {
            foreach (var assay in assays)
            {
                VALVARIADownloadHistory_Source source = AssayDownloadHistory.SourcesList.Find(s => s.Name == assay.BindSourceName);
                if (source == null)
                {
                    source = new VALVARIADownloadHistory_Source() { Name = assay.BindSourceName };
                    AssayDownloadHistory.SourcesList.Add(source);
                }
                VALVARIADownloadHistory_Assay historyAssay = source.AssaysList.Find(a => a.Name == assay.Name);
                if (historyAssay == null)
                {
                    historyAssay = new VALVARIADownloadHistory_Assay() { Name = assay.Name };
                    source.AssaysList.Add(historyAssay);
                }
                historyAssay.DownloadDate = DateTime.Now;
            }

            try
            {
                Directory.CreateDirectory(ExternalAssayProcessor.DownloadAssaysFolder);
                using (StreamWriter writer = new StreamWriter(VALVARIADownloadHistory.DownloadHistoryFileName))
                {
                    new XmlSerializer(typeof(VALVARIADownloadHistory)).Serialize(writer, AssayDownloadHistory);
                }
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        /// <summary>
        /// Shows the new download dates in the result. Kept apart so that the result view model,
        /// which holds WPF types, is only loaded when it exists.
        /// </summary>
        private void RefreshDownloadDates()
        {
            ((VALVARIAAssayFilterResultViewModel)_resultViewModel).OnHandleAssayDownload(new VALVARIAAssayDownloadEventArgs());
        }

        /// <summary>
        /// The assays checked in the result.
        /// </summary>
        private List<VALVARIAExternalAssay_Assay> GetSelectedAssays()
        {
            var resultViewModel = (VALVARIAAssayFilterResultViewModel)_resultViewModel;
            return resultViewModel.RawData.DataRecords.Where(r => (bool)r[0])
                                  .Select(r => (r.Tag as VALVARIADataTag).CustomizedObject as VALVARIAExternalAssay_Assay).ToList();
        }

        private void OnDownloadProgressChanged(VALVARIAExternalAssay_Assay assay, string fileName)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(this, new VALVARIAAssayDownloadProgressEventArgs(assay, fileName));
        }
    }

    /// <summary>
    /// The assay whose download progressed, and the file it is fetched into.
    /// </summary>
    public class VALVARIAAssayDownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIAAssayDownloadProgressEventArgs class.
        /// </summary>
        public VALVARIAAssayDownloadProgressEventArgs(VALVARIAExternalAssay_Assay assay, string fileName)
        {
            Assay = assay;
            FileName = fileName;
        }

        /// <summary>
        /// Gets the assay; its DownLoadProgress holds the progress.
        /// </summary>
        public VALVARIAExternalAssay_Assay Assay { get; private set; }

        /// <summary>
        /// Gets the file the assay is fetched into.
        /// </summary>
        public string FileName { get; private set; }
    }
}
