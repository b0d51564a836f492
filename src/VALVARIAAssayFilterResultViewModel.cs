/*
 * Builds and drives a grid of external assays that can be picked for download. BuildData reads the
 * filter choices from the parent VALVARIADownloadAssayViewModel. FilterAssaySource and FilterAssay
 * then turn each assay that passes the source, region, country, density and sulfur tests into a
 * VALVARIADataRecord in RawData. BuildBindingData wraps those records in a new BindingDataTable
 * whose column k binds to value k. The select column's header checkbox and the per-row select
 * values are kept in step in both directions, through Checkcol_PropertyChanged and
 * RawData_PropertyChanged. RunCommand exports the built table or selects rows by download URL, so
 * BuildData must have run first, because Table is only set there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using System.Collections;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.GridControls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// View model for the grid of external assays offered for download. Each row is a
    /// VALVARIADataRecord whose DataColumns hold, in this order: select flag, source, assay name,
    /// description, region, country, last updated, download date, previous update. The column keys
    /// built in CreateBindingFields must match this order, because each column binds by "[index]".
    /// </summary>
    public class VALVARIAAssayFilterResultViewModel : VALVARIAAssayLibraryBasicViewModel, INotifyPropertyChanged
    {
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Cache for CurrentUnits: filled from the current case on first read and not refreshed
        /// after that.
        /// </summary>
        private IValvariaUnitSet _CurrentUnits;
        private DataTable _table;
        /// <summary>
        /// The checkbox column of the most recent table; CreateBindingFields replaces it on every
        /// rebuild through the CheckCol setter.
        /// </summary>
        private CheckBoxColumn _checkCol;
        private ImageSource _UpdateIcon;
        /// <summary>
        /// Positions that GetPropertyFilter reads as a record's minimum (1) and maximum (2)
        /// operands.
        /// </summary>
        private int _minvalueindex = 1;
        private int _maxvalueindex = 2;

        /// <summary>
        /// Maps each grid column index to its header text; the keys are 0 to 8 in insertion order
        /// and double as the data index each column binds to.
        /// </summary>
        private Dictionary<int, string> _PropertyNames = new Dictionary<int, string>();
        /// <summary>
        /// Holds the rows of the grid; this class only clears and refills it and never assigns a
        /// new instance.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();
        List<bool> _visibilityStatus = new List<bool>();
        /// <summary>
        /// Assigning EventAggregator goes through its setter, so registration runs here as well as
        /// on later injection.
        /// </summary>
        public VALVARIAAssayFilterResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.EventAggregator = eventAggregator;
            this.UnityContainer = container;
            this.VisibilityStatus.Add(false);
            this.VisibilityStatus.Add(false);
            this.VisibilityStatus.Add(false);
            UpdateIcon = ImageResources.UpdateIcon;
            // Attached once to the initial collection; since RawData is only cleared and refilled,
            // this handler keeps seeing every rebuilt set of rows.
            this.RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        /// <summary>
        /// Recomputes the header checkbox from the row select values: true when every row is
        /// selected, false when none is, and null (indeterminate) when they are mixed.
        /// </summary>
        void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            int nDataIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            // Only a change to data index 0, the select column, affects the header state; edits to
            // other values are ignored.
            if (nDataIndex == 0)
            {
                int nSelectedCount = 0;
                int nNotSelectedCount = 0;
                foreach (VALVARIADataRecord record in RawData.DataRecords)
                {
                    // Records with no values are skipped and count as neither selected nor
                    // unselected.
                    if (record.DataColumns.Count > 0)
                    {
                        var select = record.DataColumns[0] as bool?;//select column
                        // A select value that is not a bool marks the header indeterminate and
                        // stops the scan, but the count checks below still run afterwards.
                        if (select == null)
                        {
                            if (CheckCol != null)
                                CheckCol.IsChecked = null;
                            break;
                        }
                        else if ((bool)select)
                            nSelectedCount++;
                        else if (!(bool)select)
                            nNotSelectedCount++;
                    }
                    // Once both kinds have been seen, the answer is already "mixed", so the
                    // remaining rows need not be read.
                    if (nSelectedCount > 0 && nNotSelectedCount > 0)
                        break;
                }
                // With no rows at all, both counts stay 0 and the header becomes unchecked; for
                // rows true, true, false the scan stops at the third and the header becomes null.
                if (nSelectedCount == 0)
                {
                    if (CheckCol != null)
                        CheckCol.IsChecked = false;
                }
                else if (nNotSelectedCount == 0)
                {
                    if (CheckCol != null)
                        CheckCol.IsChecked = true;
                }
                else if (CheckCol != null)
                    CheckCol.IsChecked = null;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Any change to the user's assay library rebuilds the whole table rather than patching
        /// rows.
        /// </summary>
        private void OnHandleUserAssayChange(VALVARIAAssayInUserLibraryChangeEventArgs args)
        {
            BuildData();
        }
        #region Dependency Injection

        [Dependency]
        public IEventAggregator EventAggregator
        {
            get 
            { 
                return _eventAggregator; 
            }
            set
            {
                // Re-registration happens only when a different aggregator is assigned, and the
                // old one is released before the new one is taken.
                if (this._eventAggregator != value)
                {
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }

        private void RegisterEvents(IEventAggregator aggregator)
        {
        }
        #endregion

        #region IValvariaEventSubscriber Members
        /// <summary>
        /// Refreshes the download-date column (index 7) of selected rows only, using the same
        /// source-then-assay lookup as FilterAssaySource. Parent must be a
        /// VALVARIADownloadAssayViewModel, and every record's column 0 must hold a bool, or the
        /// cast throws.
        /// </summary>
        public void OnHandleAssayDownload(VALVARIAAssayDownloadEventArgs args)
        {
            // Unlike FilterAssaySource, this reads history.SourcesList without a null check on
            // history itself.
            VALVARIADownloadHistory history = (this.Parent as VALVARIADownloadAssayViewModel).AssayDownloadHistory;
            foreach (VALVARIADataRecord dataRecord in RawData.DataRecords)
            {
                if ((bool)dataRecord[0])
                {
                    VALVARIADataTag infoTag = dataRecord.Tag as VALVARIADataTag;
                    VALVARIAExternalAssay_Assay assayData = infoTag.CustomizedObject as VALVARIAExternalAssay_Assay;
                    //Find download date for this assay
                    if (history.SourcesList != null && history.SourcesList.Count > 0)
                    {
                        // The history source is found through BindSourceName, and then the assay
                        // within it by Name, so both names must match exactly.
                        VALVARIADownloadHistory_Source downloadSource = history.SourcesList.Find(s => s.Name.Equals(assayData.BindSourceName));
                        if (downloadSource != null)
                        {
                            VALVARIADownloadHistory_Assay downloadAssay = downloadSource.AssaysList.Find(a => a.Name.Equals(assayData.Name));
                            if (downloadAssay != null)
                            {
                                dataRecord[7] = downloadAssay.DownloadDate.ToShortDateString();
                            }
                        }
                    }
                }
            }
        }
        #endregion IValvariaEventSubscriber Members
        #region ViewModels Properties

        public Dictionary<int, string> PropertyNames
        {
            get
            {
                return _PropertyNames;
            }
            private set
            {
                _PropertyNames = value;
            }
        }
        public IValvariaCase Case
        {
            // Resolves the document on every read, so it always reflects the case that is current
            // at that moment; the setter discards its value.
            get { return _container.Resolve<IValvariaDocument>().GetCurrentCase(); }
            set { }
        }

        public IValvariaUnitSet CurrentUnits
        {
            get
            {
                // First read copies the case's unit set; later changes to the case's units are not
                // picked up unless CurrentUnits is assigned.
                if (_CurrentUnits == null)
                {
                    _CurrentUnits = Case.CurrentUnits;

                }
                return _CurrentUnits;
            }
            set
            {
                _CurrentUnits = value;
            }
        }

        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                _table = value;
                // Raised so that a view bound to Table picks up the newly built table.
                OnPropertyChanged("Table");
            }
        }
        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        public List<bool> VisibilityStatus
        {
            get { return _visibilityStatus; }
            set { _visibilityStatus = value; }
        }

        public event EventHandler<EventArgs> ResynchronizeGridFilterEvent;

        /// <summary>
        /// Raises ResynchronizeGridFilterEvent with empty arguments when anyone is subscribed.
        /// </summary>
        public void ResyncGridFilterEvent()
        {
            if (this.ResynchronizeGridFilterEvent != null)
                ResynchronizeGridFilterEvent(this, new EventArgs());
        }
        #endregion ViewModels Properties

        #region base abstract methods implementation

        /// <summary>
        /// Applying a filter is a full rebuild from the parent's current filter choices.
        /// </summary>
        public override void ApplyFilter()
        {
            BuildData();
        }

        /// <summary>
        /// Parent must be a VALVARIADownloadAssayViewModel, or the cast gives null and the call
        /// throws. SetRegionAndCountryInfo runs before the filter values are read.
        /// </summary>
        public override void BuildData()
        {
            (this.Parent as VALVARIADownloadAssayViewModel).SetRegionAndCountryInfo();
            var downloadVM = this.Parent as VALVARIADownloadAssayViewModel;
            // Passes the parent's assay, region and country filter items and its country list, in
            // that order, as source, region, country and country list.
            Table = BuildBindingData(downloadVM.AssayFilterItem, downloadVM.RegionFilterItem, downloadVM.CountryFilterItem, downloadVM.CountryList);
        }

        

        #endregion

        #region Private methods
        private CheckBoxColumn CheckCol
        {
            get { return _checkCol; }
            // Moves the IsChecked listener from the old column to the new one, so only the
            // checkbox column of the current table drives row selection.
            set
            {
                if (_checkCol != null)
                    _checkCol.PropertyChanged -= new PropertyChangedEventHandler(Checkcol_PropertyChanged);
                if (value != null)
                    value.PropertyChanged += new PropertyChangedEventHandler(Checkcol_PropertyChanged);
                _checkCol = value;
            }
        }

        public ImageSource UpdateIcon
        {
            get
            {
                return _UpdateIcon;
            }
            set
            {
                _UpdateIcon = value;
            }
        }
        /// <summary>
        /// Replaces any cached unit set with the current case's units.
        /// </summary>
        private void InitializeUnits()
        {
            var document = _container.Resolve<IValvariaDocument>();
            var currentCase = document.GetCurrentCase();
            CurrentUnits = currentCase.CurrentUnits;
        }

        /// <summary>
        /// Takes each record's last value as text; a record with no values makes Last throw, and a
        /// null last value makes ToString throw.
        /// </summary>
        public List<string> GetFilterUnits()
        {
            List<string> listUnits = new List<string>();
            foreach (var dataRecord in this.RawData.DataRecords)
            {
                listUnits.Add(dataRecord.DataColumns.Last().ToString());
            }
            return listUnits;
        }
        /// <summary>
        /// Turns each record's values at the min and max positions into filter conditions: a
        /// GreaterEqualTo condition for the minimum and a LessThanOrEqualTo condition for the
        /// maximum, both on the tag's property name, with the unit taken from the record's last
        /// value.
        /// </summary>
        public ObservableCollection<VALVARIAItemFilterCondition> GetPropertyFilter()
        {
            ObservableCollection<VALVARIAItemFilterCondition> conditions = new ObservableCollection<VALVARIAItemFilterCondition>();
            foreach (var dataRecord in this.RawData.DataRecords)
            {
                if (dataRecord.DataColumns[_minvalueindex] != null)
                {
                    //Add Min condition
                    VALVARIADataTag infoTag = dataRecord.Tag as VALVARIADataTag;
                    // The value must be a boxed double; for any other type the as-cast gives null,
                    // and Value then throws.
                    double value = (dataRecord.DataColumns[_minvalueindex] as double?).Value;
                    DataColumnFilterOperator dcfoMin = DataColumnFilterOperator.GreaterEqualTo;
                    VALVARIAItemFilterCondition conditionMin = new VALVARIAItemFilterCondition()
                    {
                        FieldName = infoTag.Property.Name,
                        DataType = typeof(double),
                        Operand = value,
                        Operator = dcfoMin,
                        Unit = dataRecord.DataColumns.Last().ToString()
                    };
                    conditions.Add(conditionMin);
                }
                if (dataRecord.DataColumns[_maxvalueindex] != null)
                {
                    //Add Max condition
                    VALVARIADataTag infoTag = dataRecord.Tag as VALVARIADataTag;
                    double value = (dataRecord.DataColumns[_maxvalueindex] as double?).Value;
                    DataColumnFilterOperator dcfoMax = DataColumnFilterOperator.LessThanOrEqualTo;
                    VALVARIAItemFilterCondition conditionMax = new VALVARIAItemFilterCondition()
                    {
                        FieldName = infoTag.Property.Name,
                        DataType = typeof(double),
                        Operand = value,
                        Operator = dcfoMax,
                        Unit = dataRecord.DataColumns.Last().ToString()
                    };
                    conditions.Add(conditionMax);
                }
            }
            return conditions;
        }

        /// <summary>
        /// Builds the header for density, sulfur and TAN. With at least three display units it
        /// appends DisplayUnits[0], [1] or [2] in parentheses (for example Sulfur with units a, b,
        /// c gives "Sulfur(b)"); otherwise it asks VALVARIAUtility for the header. Any other name
        /// is returned unchanged.
        /// </summary>
        private string GetPropHeadName(string propName)
        {
            IValvariaPropertyList proplist = _container.Resolve<IValvariaPropertyList>();

            if (propName.Equals(VALVARIABasicScreensResource.TextDensity))
            {
                if (DisplayUnits == null || DisplayUnits.Count < 3)
                {
                    // The density fallback uses the unit set named "Field", not CurrentUnits as
                    // the sulfur and TAN branches do.
                    IValvariaUnitSet fieldunitset = _container.Resolve<IValvariaUnitTable>().UnitSets.FirstOrDefault(s => s.Name.Equals("Field"));
                    return VALVARIAUtility.GetPropertyHeaderName("StdLiquidDensity", propName, proplist.GroupList.Groups, fieldunitset);
                }
                else
                    return propName + "(" + DisplayUnits[0] + ")";
            }
            else if (propName.Equals(VALVARIABasicScreensResource.TextSulfur))
            {
                if (DisplayUnits == null || DisplayUnits.Count < 3)
                    return VALVARIAUtility.GetPropertyHeaderName("SulfurByWt", propName, proplist.GroupList.Groups, CurrentUnits);
                else
                    return propName + "(" + DisplayUnits[1] + ")";
            }
            else if (propName.Equals(VALVARIABasicScreensResource.TextTan))
            {
                if (DisplayUnits == null || DisplayUnits.Count < 3)
                    return VALVARIAUtility.GetPropertyHeaderName("TotalAcidNumber", propName, proplist.GroupList.Groups, CurrentUnits);
                else
                    return propName + "(" + DisplayUnits[2] + ")";
            }
            return propName;
        }
        /// <summary>
        /// Creates the nine grid columns. Each column's binding path is "[k]", where k is its
        /// PropertyNames key, so column k shows value k of each VALVARIADataRecord.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();

            PropertyNames.Clear();
            // Each key is the count before the add, so the keys run 0 to 8 in this exact order;
            // reordering these lines changes which record value each header shows.
            PropertyNames.Add(PropertyNames.Count, "");
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssaySourceName);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssayName);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssayDescription);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.Text_AssayDescDlg_Region);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.Text_AssayDescDlg_Country);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssayLastUpdated);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssayDownloadDate);
            PropertyNames.Add(PropertyNames.Count, VALVARIABasicScreensResource.TextAssayPreviousUpdate);

            foreach (var kvp in PropertyNames)
            {
                Boolean isNumberCol = false;
                double width = 100.0;
                string tag = null;
                string header = kvp.Value;
                Visibility vis = Visibility.Visible;
                // Widths: 60 for the blank-headed select column, 150 for assay name and
                // description, 100 for the rest.
                if (string.IsNullOrEmpty(kvp.Value))
                    width = 60.0;
                if (kvp.Value.Equals(VALVARIABasicScreensResource.TextAssayName))
                    width = 150;
                if (kvp.Value.Equals(VALVARIABasicScreensResource.TextAssayDescription))
                    width = 150;

                BindingDataColumn column = new BindingDataColumn("[" + kvp.Key.ToString() + "]")
                {
                    Header = header,
                    DefaultDataType = isNumberCol ? DataRow.DoubleType : DataRow.StringType,
                    Width = width,
                    Tag = tag,
                    IsReadOnly = true,
                    CellContentHorizontalAlignment = isNumberCol ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                    Visibility = vis
                };

                BindingDataColumn newColumn = column;
                // Only the first column becomes a CheckBoxColumn, and assigning it through
                // CheckCol hooks up the select-all handler.
                if (columns.Count == 0) //the first column is for CheckBox use
                {
                    CheckCol = new CheckBoxColumn("[" + kvp.Key.ToString() + "]")
                    {
                        Header = header,
                        DefaultDataType = isNumberCol ? DataRow.DoubleType : DataRow.StringType,
                        Width = width,
                        Tag = tag,
                        IsReadOnly = true,
                        CellContentHorizontalAlignment = isNumberCol ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                        Visibility = vis
                    };

                    newColumn = CheckCol;

                    newColumn.DefaultDataType = DataRow.BooleanType;
                    newColumn.CellContentHorizontalAlignment =  HorizontalAlignment.Center;
                    newColumn.IsReadOnly = false;
                    // Editable and two-way, so ticking a cell writes the bool back into the
                    // record's value 0.
                    newColumn.BindingMode = BindingMode.TwoWay;
                }
                else
                {
                    newColumn = new BindingDataColumn("[" + kvp.Key.ToString() + "]")
                    {
                        Header = header,
                        DefaultDataType = isNumberCol ? DataRow.DoubleType : DataRow.StringType,
                        Width = width,
                        Tag = tag,
                        IsReadOnly = true,
                        CellContentHorizontalAlignment = isNumberCol ? HorizontalAlignment.Right : HorizontalAlignment.Left,
                        Visibility = vis
                    };
                }
                // Previous update stays in the table but is hidden, because BuildBindingData
                // compares it with last updated to decide on the update icon.
                if (kvp.Value.Equals(VALVARIABasicScreensResource.TextAssayPreviousUpdate))
                {
                    newColumn.Visibility = System.Windows.Visibility.Hidden;
                }

                columns.Add(newColumn);
            }

            return columns;
        }

        /// <summary>
        /// Pushes the header checkbox state down to every row: true selects all, false clears all,
        /// and null (mixed) leaves the rows as they are.
        /// </summary>
        void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsChecked"))
            {
                CheckBoxColumn column = sender as CheckBoxColumn;
                if (column != null)
                {
                    if (column.IsChecked != null && column.IsChecked == true)
                    {
                        foreach (var dataRecord in this.RawData.DataRecords)
                        {
                            if (dataRecord.DataColumns.Count > 0)
                            {
                                // Records with no values are skipped, so value 0 is written only
                                // where the select slot exists.
                                dataRecord.DataColumns[0] = true;
                            }
                        }
                    }
                    else if (column.IsChecked != null && column.IsChecked == false)
                    {
                        foreach (var dataRecord in this.RawData.DataRecords)
                        {
                            if (dataRecord.DataColumns.Count > 0)
                            {
                                dataRecord.DataColumns[0] = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the table from scratch: new columns, and RawData emptied and refilled. Rows
        /// come from every source for the "all sources" text, or from the first source with a
        /// matching name.
        /// </summary>
        public DataTable BuildBindingData(string sourceName, string regionName, string countryName, List<string> countryList)
        {
            // CreateBindingFields runs here, so each rebuild also replaces CheckCol.
            var results = new BindingDataTable(CreateBindingFields());
            RawData.Clear();

            if (sourceName.Equals(VALVARIAShellResource.TextAllAssaySource))
            {
                for (var j = 0; j < (this.Parent as VALVARIADownloadAssayViewModel).AssaySourceList.Count; j++)
                {
                    FilterAssaySource((this.Parent as VALVARIADownloadAssayViewModel).AssaySourceList[j], regionName, countryName, countryList);
                }
            }
            else
            {
                // If no source has a matching name, the table ends up with no rows.
                foreach (var source in (this.Parent as VALVARIADownloadAssayViewModel).AssaySourceList)
                {
                    if (sourceName.Equals(source.Name))
                    {
                        FilterAssaySource(source, regionName, countryName, countryList);
                        break;
                    }
                }
                // With a single source chosen, every row would show the same source name, so that
                // column is hidden.
                results.Columns[1].Visibility = System.Windows.Visibility.Hidden;
            }

            // The grid rows wrap the records themselves, so edits in the grid and in RawData refer
            // to the same objects.
            results.ItemsSource = RawData.DataRecords;
            if (results.Rows.Count > 0 && results.Columns.Count > 0)
            {
                foreach (DataRow dataRow in results.Rows)
                {
                    //Add download column data
                    if (dataRow[results.Columns.Count-3].HasValue && dataRow[results.Columns.Count-1].HasValue
                        && Convert.ToDateTime(dataRow[results.Columns.Count-3].Value) != Convert.ToDateTime(dataRow[results.Columns.Count - 1].Value))
                    {
                        // With nine columns, Count-3 is 6 (last updated) and Count-1 is 8
                        // (previous update); when both have values and parse to different dates,
                        // the last-updated cell gets the update icon.
                        dataRow[results.Columns.Count - 3].PrefixImage = this.UpdateIcon;
                        // Left margin equal to the icon width keeps the date text from sitting
                        // under the icon.
                        dataRow[results.Columns.Count - 3].Margin = new System.Windows.Thickness(this.UpdateIcon.Width, 0, 0, 0);
                    }
                    BindingDataRow bindingRow = dataRow as BindingDataRow;
                    if (bindingRow != null)
                    {
                        VALVARIADataRecord record = bindingRow.DataItem as VALVARIADataRecord;
                        if (record != null)
                        {
                            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                            if (tag != null && tag.CustomizedObject is VALVARIALibraryAssay)
                            {
                                IValvariaAssayDescription assayDesc = (tag.CustomizedObject as VALVARIALibraryAssay).AssayDescription;
                                if (assayDesc != null)
                                {
                                    // Starts at 1 to skip the checkbox column; only columns whose
                                    // Tag holds a property name get a display mask.
                                    for (int i = 1; i < results.Columns.Count; i++)
                                    {
                                        string propName = results.Columns[i].Tag as string;
                                        if (!string.IsNullOrEmpty(propName))
                                        {
                                            // The mask comes from the first property instance with
                                            // a matching name; if none matches, the cell keeps its
                                            // default format.
                                            IValvariaPropertyInstance propInstance = assayDesc.DetailProperties.PropertyInstances.FirstOrDefault(d => d.Property.Name.Equals(propName));
                                            if (propInstance != null)
                                            {
                                                dataRow[i].Mask = VALVARIAUtility.ConvertFormat(propInstance.Property.OutputFormat);
                                            }                                            
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Adds a record for each assay in the source that passes FilterAssay and
        /// FilterSpecificPropertyConditions. Every added record holds exactly nine values in the
        /// order the columns expect.
        /// </summary>
        private void FilterAssaySource(VALVARIAExternalAssay_Source assaySource, string regionName, string countryName, List<string> countryList)
        {
            VALVARIADownloadHistory history = (this.Parent as VALVARIADownloadAssayViewModel).AssayDownloadHistory;
            foreach (var assay in assaySource.Assays)
            {
                if (assay != null)
                {
                    // FilterAssay returns true to exclude, so rows are built only on false.
                    bool bFilter = FilterAssay(assay, regionName, countryName, countryList);

                    if (!bFilter)
                    {
                        VALVARIADataRecord record = new VALVARIADataRecord
                        {
                            Tag = new VALVARIADataTag()
                            {
                                CustomizedObject = assay
                            }
                        };
                        // The select value starts unchecked for every new row.
                        record.DataColumns.Add(false);
                        record.DataColumns.Add(assaySource.Name);
                        record.DataColumns.Add(assay.Name);
                        record.DataColumns.Add(assay.Description);
                        record.DataColumns.Add(assay.Region);
                        record.DataColumns.Add(assay.Country);
                        
                        // A record that fails the density or sulfur conditions is dropped even
                        // though its first six values are already filled.
                        if (FilterSpecificPropertyConditions(assay) == true)
                        {
                            string strLastUpdated = assay.DateAndYear.ToShortDateString();
                            // A default DateTime prints year 0001, so an unset date is shown as an
                            // empty cell.
                            if (!string.IsNullOrEmpty(strLastUpdated) && strLastUpdated.Contains("0001"))
                            {
                                strLastUpdated = string.Empty;
                            }
                            record.DataColumns.Add(strLastUpdated);
                            //Find download date for this assay
                            if (history != null && history.SourcesList != null && history.SourcesList.Count > 0)
                            {
                                // Same source-then-assay lookup as OnHandleAssayDownload; when any
                                // step finds nothing, an empty string is added so the record still
                                // gets its download-date value.
                                VALVARIADownloadHistory_Source downloadSource = history.SourcesList.Find(s => s.Name.Equals(assay.BindSourceName));
                                if (downloadSource != null)
                                {
                                    VALVARIADownloadHistory_Assay downloadAssay = downloadSource.AssaysList.Find(a => a.Name.Equals(assay.Name));
                                    if (downloadAssay != null)
                                    {
                                        record.DataColumns.Add(downloadAssay.DownloadDate.ToShortDateString());
                                    }
                                    else
                                    {
                                        record.DataColumns.Add(string.Empty);
                                    }
                                }
                                else
                                {
                                    record.DataColumns.Add(string.Empty);
                                }
                            }
                            else
                            {
                                record.DataColumns.Add(string.Empty);
                            }
                            // Value 8, the hidden previous-update date used for the update-icon
                            // comparison.
                            record.DataColumns.Add(assay.PreviousUpdate);
                            RawData.DataRecords.Add(record);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true to exclude. An assay with no region is kept only when all regions are
        /// chosen. Under all regions, the country must be "all" or equal to the assay's country.
        /// Under a named region that matches the assay's region, the country must either be "all"
        /// with the assay's country in countryList, or equal to it.
        /// </summary>
        private bool FilterAssay(VALVARIAExternalAssay_Assay assay, string regionName, string countryName, List<string> countryList)
        {
            string region = assay.Region;
            if (region == null)
            {
                if (regionName == VALVARIAShellResource.TextAllRegions)
                    return false;
                else 
                    return true;
            }
            if (region.Equals(VALVARIABasicScreensResource.TextLatinAmarica))
            {
                region = VALVARIABasicScreensResource.TextLatinAmarica;
            }
            if (regionName == VALVARIAShellResource.TextAllRegions)
            {
                if (countryName == VALVARIAShellResource.TextAllCountries || countryName == assay.Country)
                {
                    return false;
                }
            }
            else if (regionName == assay.Region)
            {
                // For example, region R with all countries and a countryList without the assay's
                // country excludes the assay, even though its region matches.
                if ((countryName == VALVARIAShellResource.TextAllCountries && countryList.Contains(assay.Country)) || countryName == assay.Country)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts an SI value into the named unit of the named dimension; if either the dimension
        /// or the unit cannot be found, the SI value comes back unchanged.
        /// </summary>
        public double ConvertSIToUnit(string dimensionname, string unitname, double sivalue)
        {
            var dimension = _container.Resolve<IValvariaUnitTable>().FindDimension(dimensionname);
            if (dimension == null)
                return sivalue;
            var currentunit = dimension.FindValue(unitname);
            if (currentunit == null)
                return sivalue;
            return currentunit.ConvertSIToThis(sivalue);
        }
        /// <summary>
        /// Checks the assay against every condition: StdLiquidDensity tests Density and SulfurByWt
        /// tests Sulfur, while other field names are not tested. With no conditions it returns
        /// true, and it returns false at the first condition that fails.
        /// </summary>
        public bool FilterSpecificPropertyConditions(VALVARIAExternalAssay_Assay assay)
        {
            foreach (VALVARIAItemFilterCondition condition in Conditions)
            {
                if (condition.FieldName.Equals("StdLiquidDensity"))
                {
                    if (!condition.IsMatchCondition(assay.Density))
                    {
                        return false;
                    }
                }
                else if (condition.FieldName.Equals("SulfurByWt"))
                {
                    if (!condition.IsMatchCondition(assay.Sulfur))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The base command runs first. The commands handled here are ignored unless args is a
        /// VALVARIACommandGeneralResult.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            base.RunCommand(commandname, args);
            switch (commandname)
            {
                case "ExportTableModel":
                    // The exported model is handed back through Result, so a caller that passes
                    // any other args type gets nothing.
                    VALVARIACommandGeneralResult exportResult = args as VALVARIACommandGeneralResult;
                    if (exportResult != null)
                    {
                        TableModel tableModel = new TableModel();
                        this.ExportTableModel(tableModel);
                        exportResult.Result = tableModel;
                    }
                    break;
                case "SelectAssays":
                    VALVARIACommandGeneralResult selectResult = args as VALVARIACommandGeneralResult;
                    if (selectResult != null)
                    {
                        List<string> listSelAssays = selectResult.Parameter as List<string>;
                        // A null or empty URL list leaves the current selection untouched.
                        if (listSelAssays != null && listSelAssays.Count > 0)
                        {
                            this.SelectAssays(listSelAssays);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Matches download URLs without regard to case. It only sets rows to selected and never
        /// clears rows that are already selected. Each record's tag must hold a
        /// VALVARIAExternalAssay_Assay.
        /// </summary>
        private void SelectAssays(List<string> urls)
        {
            if (this.RawData != null && this.RawData.DataRecords != null)
            {
                foreach (var record in this.RawData.DataRecords)
                {
                    var assay = (record.Tag as VALVARIADataTag).CustomizedObject as VALVARIAExternalAssay_Assay;
                    if (urls.Contains(assay.DownloadURL, StringComparer.OrdinalIgnoreCase))
                    {
                        record[0] = true;       //refer to columns, 0 index is for check box
                    }
                }
            }
        }
        /// <summary>
        /// Exports one model column per grid column and then a hidden key column "ID". Each row
        /// carries every record value as text (null as empty), followed by its zero-based position
        /// as the ID, so the third record gets "2". Table must already be built, or the column loop
        /// throws.
        /// </summary>
        private void ExportTableModel(TableModel model)
        {
            model.Type = this.Type;
            foreach(var col in this.Table.Columns)
            {
                Column column = new Column();
                column.Header = col.Header;
                column.Type = col.DefaultDataType.ToString();
                column.IsKey = false;
                // Every grid column, including the hidden source and previous-update columns, is
                // exported as visible.
                column.IsVisible = true;
                if (!string.IsNullOrEmpty(col.ValueDisplayFormat))
                    column.Format = col.ValueDisplayFormat;
                model.Columns.Add(column);
            }
            //Add a special column used for tag the row
            Column tagcolumn = new Column();
            // Appended after all grid columns, so it lines up with the ID that is added last to
            // each row.
            tagcolumn.Header = "ID";
            tagcolumn.Type = typeof(System.String).ToString();
            tagcolumn.IsKey = true;
            tagcolumn.IsVisible = false;
            model.Columns.Add(tagcolumn);
            int nID = 0;
            foreach (var record in this.RawData.DataRecords)
            {
                Row row = new Row();
                // Values are exported in record order, which matches the column order only because
                // FilterAssaySource always adds all nine values.
                foreach (var dataObj in record.DataColumns)
                {
                    if (dataObj != null)
                        row.RowData.Add(dataObj.ToString());
                    else
                        row.RowData.Add(string.Empty);
                }
                Tag rowTag = new Tag();
                rowTag.Name = "RowTag";
                var tag = record.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    VALVARIAExternalAssay_Assay assay = tag.CustomizedObject as VALVARIAExternalAssay_Assay;
                    if (assay != null)
                    {
                        // The download and parent URLs go into the row tag rather than into a
                        // visible column, so a consumer can map a row back to its assay.
                        rowTag.TagDatas.Add(
                            new TagData() 
                            {
                                Name = "DownloadURL",
                                DataName = "DownloadURL",
                                DataValue = assay.DownloadURL
                            }
                        );
                        rowTag.TagDatas.Add(
                            new TagData()
                            {
                                Name = "ParentURL",
                                DataName = "ParentURL",
                                DataValue = assay.ParentURL
                            }
                        );
                    }
                }
                row.RowTag = rowTag;

                row.RowData.Add(nID.ToString());
                nID++;
                model.Rows.Add(row);
            }
        }
        #endregion
    }
}
