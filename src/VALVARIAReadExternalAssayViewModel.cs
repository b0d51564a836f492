using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Unity;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// View model of the import dialog and of the silent import: the listed and selected files, the
    /// chosen template, and the import that converts the selected files into the current case.
    /// No WPF type is kept in a field, so the silent import runs where WPF does not.
    /// </summary>
    public class VALVARIAReadExternalAssayViewModel : INotifyPropertyChanged
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        private DelegateCommand<object> _importAssayCommand;
        /// <summary>
        /// The list's selection mode, kept as its number so that no WPF type sits in a field.
        /// </summary>
        private int _selectionMode;
        private VALVARIAAssayTemplate _currentSelectedAssayTemplate;

        public VALVARIAReadExternalAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator, VALVARIANewAssaysOptions newAssayOption)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            NewAssaysOptions = newAssayOption;
            CurrentAssayCollection = new ObservableCollection<AssayFile>();
            CurrentSelectedAssayCollection = new ObservableCollection<AssayFile>();
            ImportAssays = new List<Guid>();
            _importAssayCommand = new DelegateCommand<object>(ExecuteImportAssay, CanExecuteImportAssay);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VALVARIANewAssaysOptions NewAssaysOptions { get; set; }

        public ObservableCollection<AssayFile> CurrentAssayCollection { get; private set; }

        public ObservableCollection<AssayFile> CurrentSelectedAssayCollection { get; private set; }

        /// <summary>
        /// The ids of the assays the last import added to the case.
        /// </summary>
        public List<Guid> ImportAssays { get; private set; }

        public VALVARIAAssayTemplate CurrentSelectedAssayTemplate
        {
            get { return _currentSelectedAssayTemplate; }
            set
            {
                _currentSelectedAssayTemplate = value;
                OnPropertyChanged("CurrentSelectedAssayTemplate");
            }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)_selectionMode; }
            set
            {
                _selectionMode = (int)value;
                OnPropertyChanged("SelectionMode");
            }
        }

        public DelegateCommand<object> ImportAssayCommand
        {
            get { return _importAssayCommand; }
        }

        /// <summary>
        /// Refreshes the import command's CanExecute after the selection changed.
        /// </summary>
        public void UpdateCommandStatus()
        {
            _importAssayCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The assay names in a file of the host's own formats; other templates hold no names.
        /// </summary>
        public List<string> GetAssayNames(string path)
        {
            if (!IsHostTemplate(CurrentSelectedAssayTemplate))
                return new List<string>();
            return _container.Resolve<IValvariaCaseManager>().GetAssayNamesInFile(path);
        }

        /// <summary>
        /// A restricted import takes one file holding one assay; otherwise the user is told and
        /// false is returned.
        /// </summary>
        public bool DoBelneliaSingleAssaySelection()
        {
            bool single = CurrentSelectedAssayCollection.Count == 1 &&
                (!IsHostTemplate(CurrentSelectedAssayTemplate) || GetAssayNames(CurrentSelectedAssayCollection[0].FullPath).Count == 1);
            if (!single)
                VALVARIAMessageService.HandleMessage("Only one assay can be imported. Please select a file that holds a single assay.");
            return single;
        }

        private bool CanExecuteImportAssay(object parameter)
        {
            return CurrentSelectedAssayCollection.Count > 0;
        }

        /// <summary>
        /// Converts each selected file with the chosen template into the current case. The
        /// parameter may name the assays to take from a file of the host's own formats.
        /// </summary>
        private void ExecuteImportAssay(object parameter)
        {
            ImportAssays.Clear();
            List<string> names = parameter as List<string>;
            IValvariaCase acase = _container.Resolve<IValvariaDocument>().GetCurrentCase();

            if (IsHostTemplate(CurrentSelectedAssayTemplate))
            {
                IValvariaCaseManager caseManager = _container.Resolve<IValvariaCaseManager>();
                foreach (AssayFile af in CurrentSelectedAssayCollection)
                {
                    List<string> fileNames = names != null && names.Count > 0 ? names : caseManager.GetAssayNamesInFile(af.FullPath);
                    ImportAssays.AddRange(caseManager.ImportAssaysFromFile(acase, af.FullPath, fileNames).Select(a => a.uuid));
                }
                return;
            }

            string importFolder = Path.Combine(_container.Resolve<IValvariaOptions>().TempPath, "Import Assays");
            ExternalAssayProcessor processor = new ExternalAssayProcessor(_container, _eventAggregator, importFolder, "AssayImport");
            foreach (AssayFile af in CurrentSelectedAssayCollection)
                processor.ProcessAssayFiles(af.FullPath, CurrentSelectedAssayTemplate);
            processor.ProceedProcessXMLs(false);
            ImportAssays.AddRange(processor.ParsedAssayIDs);
        }

        private static bool IsHostTemplate(VALVARIAAssayTemplate template)
        {
            return template == VALVARIAAssayTemplate.VALVARIA || template == VALVARIAAssayTemplate.TEXTAFAM;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
