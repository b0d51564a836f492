/*
 * Backs a grid where the user enters minimum and maximum bounds for three assay properties
 * (density, sulfur by weight and total acid number) and turns them into filter conditions.
 * BuildData calls BuildBindingData, which fills RawData with one record per property and wraps the
 * records in a BindingDataTable whose columns come from CreateBindingFields. The Table setter then
 * releases the previous table. Each record's DataColumns follows the column layout, with label,
 * min, max and unit at indexes 0 to 3. After the user edits, GetPropertyFilter, GetFilterUnits and
 * GetColumnStatus read those same records back.
 */
namespace BelneLia.TorroRex.ExternalAssaySupport
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.GridControls.Filter;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The VALVARIA Basic assay filter condition view model.
    /// </summary>
    public class VALVARIAAssayFilterConditionViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The event aggregator object.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// The grid data.
        /// </summary>
        private DataTable _table;

        /// <summary>
        /// Min value column index.
        /// </summary>
        private int _minvalueindex = 1;

        /// <summary>
        /// Max value column index.
        /// </summary>
        private int _maxvalueindex = 2;

        /// <summary>
        /// Unit column index.
        /// </summary>
        private int _unitindex = 3;


        /// <summary>
        /// The assay basic data collection.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Initializes a new instance of the VALVARIAAssayFilterConditionViewModel class.
        /// </summary>
        /// <param name="container">The IUnityContainer instance.</param>
        /// <param name="eventAggregator">
        /// The event aggregator instance.
        /// </param>
        public VALVARIAAssayFilterConditionViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            // Assigning through the property rather than the field runs the setter, which passes
            // the aggregator to RegisterEvents. The property also carries [Dependency], so Unity
            // may set it again after construction; the setter's equality check makes a repeat of
            // the same instance a no-op.
            this.EventAggregator = eventAggregator;
            this.UnityContainer = container;
            // Type is a string identifier inherited from the base view model; here it is set to
            // the class name.
            this.Type = "VALVARIAAssayFilterConditionViewModel";
        }
        /// <summary>
        /// The event of property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property is changed.
        /// </summary>
        /// <param name="property">The property name changed.</param>
        protected void OnPropertyChanged(string property)
        {
            // Handlers receive this instance as sender; with no subscribers nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #region Events issue
        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return this._eventAggregator;
            }

            set
            {
                // Only a different instance triggers a swap. The old aggregator is passed to
                // UnregisterEvents before the field is overwritten, and the new one is passed to
                // RegisterEvents after. Setting null only unregisters the old one. Both hooks have
                // empty bodies here, so the swap currently just stores the reference.
                if (this._eventAggregator != value)
                {
                    if (this._eventAggregator != null)
                        this.UnregisterEvents(this._eventAggregator);

                    this._eventAggregator = value;

                    if (this._eventAggregator != null)
                        this.RegisterEvents(this._eventAggregator);
                }
            }
        }

        /// <summary>
        /// Remove all events relative to the event aggregator instance.
        /// </summary>
        /// <param name="aggregator">The event aggregator instance.</param>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }

        /// <summary>
        /// Add all events relative to the event aggregator instance.
        /// </summary>
        /// <param name="aggregator">The event aggregator instance.</param>
        private void RegisterEvents(IEventAggregator aggregator)
        {
        }
        #endregion

        #region self property
        /// <summary>
        /// Gets the grid data.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                // When a different table replaces an old BindingDataTable, the old one is detached
                // from its items source first. If that source is a VALVARIADataCollection it is
                // cleared, and the old table is reset.
                if (this._table != value)
                {
                    var oldBindingData = this._table as BindingDataTable;

                    if (oldBindingData != null)
                    {
                        VALVARIADataCollection dataCollection = oldBindingData.ItemsSource as VALVARIADataCollection;
                        oldBindingData.ItemsSource = null;
                        if (dataCollection != null)
                        {
                            dataCollection.Clear();
                        }

                        oldBindingData.Reset();
                    }

                    this._table = value;
                }

                // This is raised outside the equality check, so assigning the same table still
                // notifies bindings.
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets the raw data.
        /// </summary>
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
        #endregion

        /// <summary>
        /// executes the build data operation.
        /// </summary>
        public override void BuildData()
        {
            // BuildBindingData runs first and returns the fresh table; only then does the setter
            // release the previous one. IsDirty is cleared because the grid now shows newly built
            // rows with empty min and max cells.
            this.Table = this.BuildBindingData();
            this.IsDirty = false;
        }

        /// <summary>
        /// executes the creation of binding fields.
        /// </summary>
        /// <returns>Returns the all BindingDataColumn instances.</returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            var fields = new List<BindingDataColumn>();
            // The property-name column defaults to 130, while the other three use
            // VALVARIAPreDefineValue.DataColumnWidth. For each column, a ColumnWidthSetting entry
            // keyed by that column's index overrides the default; for example, a setting {1: 90}
            // makes only the min column 90 wide.
            double columndwidth = 130;

            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(0) == true)
                columndwidth = this.ColumnWidthSetting[0];
            
            // The path "[0]" addresses the first entry of a record's DataColumns, which is the row
            // label. This column is read-only and cannot have its visibility changed.
            BindingDataColumn propertycolumn = new BindingDataColumn("[0]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = columndwidth,
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
                Tag = "PropName",
                CanChangeVisibility = false
            };
            fields.Add(propertycolumn);
            // The width is reset to the shared default before each column, so an override for one
            // index does not carry over to the next.
            columndwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_minvalueindex) == true)
                columndwidth = this.ColumnWidthSetting[_minvalueindex];
            // The path is built from the index field, so for the min column it is "[1]"; changing
            // an index field moves both the binding and the width lookup. Min and max are typed as
            // double, matching the casts to double in GetPropertyFilter.
            BindingDataColumn minvaluecolumn = new BindingDataColumn("[" + _minvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMin,
                DefaultDataType = DataRow.DoubleType,
                Width = columndwidth,
                Tag = "MinValue",
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };
            fields.Add(minvaluecolumn);

            columndwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_maxvalueindex) == true)
                columndwidth = this.ColumnWidthSetting[_maxvalueindex];
            BindingDataColumn maxvaluecolumn = new BindingDataColumn("[" + _maxvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMax,
                DefaultDataType = DataRow.DoubleType,
                Width = columndwidth,
                Tag = "MaxValue",
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };
            fields.Add(maxvaluecolumn);
            columndwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_unitindex) == true)
                columndwidth = this.ColumnWidthSetting[_unitindex];
            // The unit column starts as a string cell. BuildBindingData later turns it into a
            // per-row combo box or makes it read-only.
            BindingDataColumn unitcoloumn = new BindingDataColumn("[" + _unitindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderUnit,
                DefaultDataType = DataRow.StringType,
                Width = columndwidth,
                Tag = "PropUnit",
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };
            fields.Add(unitcoloumn);

            return fields;
        }

        /// <summary>
        /// Builds the data for grid control binding purpose.
        /// </summary>
        /// <returns>Returns the built BindingDataTable instance.</returns>
        public virtual DataTable BuildBindingData()
        {
            // Columns come from CreateBindingFields, so every record built below must have four
            // DataColumns entries in the same order: label, min, max, unit.
            BindingDataTable table = new BindingDataTable(this.CreateBindingFields());
            IValvariaPropertyList allproperties = this.UnityContainer.Resolve<IValvariaPropertyList>();
            // RawData is cleared first so that a rebuild does not append a second set of records
            // to the old ones.
            RawData.Clear();
            var propdata = new VALVARIADataRecord();
            VALVARIADataTag prop = new VALVARIADataTag();
            prop.DataType = VALVARIADataColumnType.Property;
            prop.Property = allproperties.Find("StdLiquidDensity");
            // Density is the only row whose initial unit is fixed: the API value of the "Standard
            // Density" dimension from the unit table. Sulfur and TAN instead take the current
            // case's unit for the dimension named by their property's Units.
            var densityUnit = _container.Resolve<IValvariaUnitTable>().FindDimension("Standard Density").FindValue("API");
            propdata.DataColumns.Add(VALVARIABasicScreensResource.TextDensity);
            // Null min and max cells mean no bound is set. GetPropertyFilter and GetColumnStatus
            // both test for exactly this null.
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(densityUnit.Name);
            propdata.Tag = prop;
            RawData.DataRecords.Add(propdata);

            propdata = new VALVARIADataRecord();
            prop = new VALVARIADataTag();
            prop.DataType = VALVARIADataColumnType.Property;
            prop.Property = allproperties.Find("SulfurByWt");
            var sulfurUnit = Case.CurrentUnits.GetUnitValueForDimension(prop.Property.Units.Name);
            propdata.DataColumns.Add(VALVARIABasicScreensResource.TextSulfur);
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(sulfurUnit.Name);
            propdata.Tag = prop;
            RawData.DataRecords.Add(propdata);

            propdata = new VALVARIADataRecord();
            prop = new VALVARIADataTag();
            prop.DataType = VALVARIADataColumnType.Property;
            prop.Property = allproperties.Find("TotalAcidNumber");
            var tanUnit = Case.CurrentUnits.GetUnitValueForDimension(prop.Property.Units.Name);
            propdata.DataColumns.Add(VALVARIABasicScreensResource.TextTan);
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(null);
            propdata.DataColumns.Add(tanUnit.Name);
            propdata.Tag = prop;
            RawData.DataRecords.Add(propdata);

            // The loop below pairs table.Rows[i] with RawData.DataRecords[i] by position, so the
            // rows are expected to follow the records' insertion order.
            table.ItemsSource = RawData.DataRecords;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                var row = table.Rows[i];
                var tag = RawData.DataRecords[i].Tag as VALVARIADataTag;

                // A row whose tag is missing, or whose property has no unit dimension, gets a
                // read-only unit cell. Otherwise the unit cell becomes a drop-down listing the
                // name of every unit in the property's dimension.
                if (tag == null || tag.Property.Units == null)
                {
                    table.Rows[i][table.Columns[this._unitindex]].IsReadOnly = true;
                }
                else
                {
                    table.Rows[i][table.Columns[this._unitindex]].UIType = CellUIType.ComboBoxList;

                    // add unit list
                    List<string> unitslist = new List<string>();

                    foreach (var unitdef in tag.Property.Units.Values)
                    {
                        unitslist.Add(unitdef.Name);
                    }

                    table.Rows[i][table.Columns[this._unitindex]].ItemsSource = unitslist;

                    // Tooltips are chosen by position: rows 0, 1 and 2 are density, sulfur and TAN
                    // as added above, so reordering the records also requires changing these
                    // indexes. They are set only for rows that took the unit branch.
                    if (i == 0)
                    {
                        table.Rows[i][table.Columns[0]].Tooltip = VALVARIABasicScreensResource.TooltipDensity;
                    }
                    else if (i == 1)
                    {
                        table.Rows[i][table.Columns[0]].Tooltip = VALVARIABasicScreensResource.TooltipSulfur;
                    }
                    else if (i == 2)
                    {
                        table.Rows[i][table.Columns[0]].Tooltip = VALVARIABasicScreensResource.TooltipTAN;
                    }
                }
            }
            return table;
        }
        public IValvariaCase Case
        {
            // The document's current case is resolved on every read rather than cached, so unit
            // lookups use whichever case is current when BuildBindingData runs. Assigned values
            // are discarded.
            get => _container.Resolve<IValvariaDocument>().GetCurrentCase();
            set
            {
                // ignore
            }
        }
        /// <summary>
        /// get the property filter condition
        /// </summary>
        public ObservableCollection<VALVARIAItemFilterCondition> GetPropertyFilter()
        {
            var returnvalue = new ObservableCollection<VALVARIAItemFilterCondition>();

            // Each record yields zero, one or two conditions. A non-null min gives a
            // GreaterThanOrEqual condition and a non-null max gives a LessThanOrEqual condition,
            // both on the property's name and in the row's unit. For example, density with min 20,
            // max 35 and unit API produces two conditions, >= 20 and <= 35, each carrying API.
            foreach (var item in RawData.DataRecords)
            {
                if(item.DataColumns[_minvalueindex] != null)
                {
                    VALVARIADataTag proptag = item.Tag as VALVARIADataTag;
                    // The cell is expected to hold a boxed double; if it holds any other type, the
                    // as-cast gives null and the explicit conversion throws.
                    double doublevalue = (double)(item.DataColumns[_minvalueindex] as double?);
                    var compvalue = DataColumnFilterOperator.GreaterThanOrEqual;
                    var filterdata = new VALVARIAItemFilterCondition
                    {
                        FieldName = proptag.Property.Name,
                        DataType = typeof(double),
                        Operand = doublevalue,
                        Operator = compvalue,
                        Unit = item.DataColumns.Last().ToString()

                    };
                    returnvalue.Add(filterdata);
                }

                if (item.DataColumns[_maxvalueindex] != null)
                {
                    VALVARIADataTag proptag = item.Tag as VALVARIADataTag;
                    double doublevalue = (double)(item.DataColumns[_maxvalueindex] as double?);
                    var compvalue = DataColumnFilterOperator.LessThanOrEqual;
                    var filterdata = new VALVARIAItemFilterCondition
                    {
                        FieldName = proptag.Property.Name,
                        DataType = typeof(double),
                        Operand = doublevalue,
                        Operator = compvalue,
                        Unit = item.DataColumns.Last().ToString()

                    };
                    returnvalue.Add(filterdata);
                }
            }

            return returnvalue;
        }

        /// <summary>
        /// get the unit collection
        /// </summary>
        public List<string> GetFilterUnits()
        {
            // One unit name is returned per record, in record order. It is taken from the last
            // DataColumns entry, which is the unit column at index 3 because each record has four
            // entries.
            var returnvalue = new List<string>();

            foreach (var item in RawData.DataRecords)
            {
                returnvalue.Add(item.DataColumns.Last().ToString());
            }
            return returnvalue;
        }
        /// <summary>
        /// convert SI value into unit actual value
        /// </summary>
        /// <param name="dimensionname">Unit dimension name</param>
        /// <param name="unitname">Unit name</param>
        /// <param name="sivalue">SI value</param>
        public double ConvertSIToUnit(string dimensionname, string unitname, double sivalue)
        {
            var unitdimension = _container.Resolve<IValvariaUnitTable>().FindDimension(dimensionname);
            
            // If either lookup fails, the input is returned unchanged, so an unknown dimension or
            // unit name yields the SI value itself. For example, unit name "xyz" with sivalue 2.5
            // returns 2.5.
            if(unitdimension == null)
            {
                return sivalue;
            }

            var unitvalue = unitdimension.FindValue(unitname);
            if(unitvalue == null)
            {
                return sivalue;
            }

            return unitvalue.ConvertSIToThis(sivalue);
        }
        /// <summary>
        /// get the flag of 'you have entered value(s) in one or more cells in column MIN and/or MAX for row &lt;row-label&gt;.
        ///You must specify a unit for each.
        ///Please specify a unit or press escape key to quit editing.
        ///If you press escape you will lose any values entered in row &lt;row-label&gt;'.
        /// </summary>
        /// <returns>when value is true, show the message</returns>
        public List<bool> GetColumnStatus()
        {
            // The capacity of 3 matches the three records BuildBindingData creates, but the list
            // still grows if there are more. There is one flag per record, in record order: true
            // when min or max holds a value. For example, a row with only a max of 5 yields true
            // and an empty row yields false.
            var returnvalue = new List<bool>(3);
            foreach (var item in RawData.DataRecords)
            {
                if (item.DataColumns[_minvalueindex] != null ||
                    item.DataColumns[_maxvalueindex] != null)
                {
                    returnvalue.Add(true);
                }
                else
                {
                    returnvalue.Add(false);
                }
            }

            return returnvalue;
        }
    }
}
