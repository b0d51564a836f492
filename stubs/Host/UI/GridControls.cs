// Stand-in for the host's WPF grid control library (VALVARIA.UI.Infrastructure): tables of
// columns, rows and cells, tables bound to a list of records, and the grid that holds a table.
// Only the members this module uses. The grid keeps its table and selections; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.Primitives;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A dependency object that raises PropertyChanged on request.
    /// </summary>
    public class NotifiableObjectBase : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// The event of property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged.
        /// </summary>
        /// <param name="propertyName">The property name changed.</param>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// How a grid sorts its rows.
    /// </summary>
    public enum SortingMode
    {
        /// <summary>
        /// No sorting.
        /// </summary>
        None
    }

    /// <summary>
    /// How a cell is edited.
    /// </summary>
    public enum CellUIType
    {
        /// <summary>
        /// A text box.
        /// </summary>
        TextBox,

        /// <summary>
        /// A drop-down list of the cell's ItemsSource.
        /// </summary>
        ComboBoxList
    }

    /// <summary>
    /// A table: columns and rows.
    /// </summary>
    public class DataTable
    {
        /// <summary>
        /// Gets the columns.
        /// </summary>
        public List<DataColumn> Columns { get; } = new List<DataColumn>();

        /// <summary>
        /// Gets the rows.
        /// </summary>
        public List<DataRow> Rows { get; } = new List<DataRow>();
    }

    /// <summary>
    /// A column of a table.
    /// </summary>
    public class DataColumn : NotifiableObjectBase
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        public object Header { get; set; }

        /// <summary>
        /// Gets or sets the template of the header content, which is the column.
        /// </summary>
        public DataTemplate HeaderContentTemplate { get; set; }

        /// <summary>
        /// Gets or sets the type of the values.
        /// </summary>
        public Type DefaultDataType { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cells cannot be edited.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the column is selected.
        /// </summary>
        public bool IsColumnSelected { get; set; }

        /// <summary>
        /// Gets or sets the column's tag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user may hide the column.
        /// </summary>
        public bool CanChangeVisibility { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user may sort by the column.
        /// </summary>
        public bool CanSorting { get; set; }

        /// <summary>
        /// Gets or sets the alignment of the cell contents.
        /// </summary>
        public HorizontalAlignment CellContentHorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        public Visibility Visibility { get; set; }

        /// <summary>
        /// Gets or sets the display format of the values.
        /// </summary>
        public string ValueDisplayFormat { get; set; }
    }

    /// <summary>
    /// A row of a table: one cell per column.
    /// </summary>
    public class DataRow
    {
        /// <summary>
        /// The type of text values.
        /// </summary>
        public static readonly Type StringType = typeof(string);

        /// <summary>
        /// The type of number values.
        /// </summary>
        public static readonly Type DoubleType = typeof(double);

        /// <summary>
        /// The type of check box values.
        /// </summary>
        public static readonly Type BooleanType = typeof(bool);

        /// <summary>
        /// Initializes a new instance of the DataRow class with one cell per column.
        /// </summary>
        /// <param name="columns">The table's columns.</param>
        public DataRow(IEnumerable<DataColumn> columns)
        {
            foreach (var column in columns)
                Cells.Add(new DataCell(this, column));
        }

        /// <summary>
        /// Gets the cells, in column order.
        /// </summary>
        public List<DataCell> Cells { get; } = new List<DataCell>();

        /// <summary>
        /// Gets the cell of a column; null when the row has none.
        /// </summary>
        /// <param name="column">The column.</param>
        public DataCell this[DataColumn column]
        {
            get { return Cells.FirstOrDefault(c => c.Column == column); }
        }

        /// <summary>
        /// Gets the cell at a column index.
        /// </summary>
        /// <param name="index">The column index.</param>
        public DataCell this[int index]
        {
            get { return Cells[index]; }
        }
    }

    /// <summary>
    /// A cell and its column, as a grid selection holds it.
    /// </summary>
    public class DataCellInfo
    {
        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        public DataColumn Column { get; set; }

        /// <summary>
        /// Gets or sets the cell.
        /// </summary>
        public DataCell Data { get; set; }
    }

    /// <summary>
    /// The arguments of a cell edit about to be committed; setting Result to false refuses it.
    /// </summary>
    public class CellValueValidateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the cell edited.
        /// </summary>
        public DataCell Cell { get; set; }

        /// <summary>
        /// Gets or sets the value entered.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value is accepted.
        /// </summary>
        public bool Result { get; set; } = true;
    }

    /// <summary>
    /// The grid: the table it shows, its selections and options.
    /// </summary>
    public class DataGridControl : Control
    {
        /// <summary>
        /// The table shown.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(DataTable), typeof(DataGridControl));

        /// <summary>
        /// Raised before a cell edit is committed.
        /// </summary>
        public event EventHandler<CellValueValidateEventArgs> GridCellValidation;

        /// <summary>
        /// Gets or sets the table shown.
        /// </summary>
        public DataTable DataSource
        {
            get { return (DataTable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user may filter the rows.
        /// </summary>
        public bool AllowRecordFiltering { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user may move the columns.
        /// </summary>
        public bool AllowColumnReorder { get; set; }

        /// <summary>
        /// Gets or sets how the rows are sorted.
        /// </summary>
        public SortingMode SortingMode { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the filter header.
        /// </summary>
        public Visibility FilterHeaderVisibility { get; set; }

        /// <summary>
        /// Gets the selected cells.
        /// </summary>
        public List<DataCellInfo> SelectedCells { get; } = new List<DataCellInfo>();

        /// <summary>
        /// Gets the selected columns.
        /// </summary>
        public List<DataColumn> SelectedColumns { get; } = new List<DataColumn>();

        /// <summary>
        /// Gets the selected rows.
        /// </summary>
        public List<DataRow> SelectedRows { get; } = new List<DataRow>();

        /// <summary>
        /// Selects a row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void SelectRow(DataRow row)
        {
            SelectedRows.Add(row);
        }

        /// <summary>
        /// Commits a value to a cell unless a GridCellValidation handler refuses it.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="value">The value entered.</param>
        /// <returns>True when the value was committed.</returns>
        public bool CommitCellValue(DataCell cell, object value)
        {
            var args = new CellValueValidateEventArgs { Cell = cell, Value = value };
            if (GridCellValidation != null)
                GridCellValidation(this, args);
            if (args.Result)
                cell.Value = value;
            return args.Result;
        }

        /// <summary>
        /// Shows each column's filter as the column's visibility says; this grid has no filter row.
        /// </summary>
        public void SyncColumnsFilterVisibility()
        {
        }

        /// <summary>
        /// Gets the height of the column header.
        /// </summary>
        /// <returns>The height.</returns>
        public double GetColumnHeaderHeight()
        {
            return 25;
        }

        /// <summary>
        /// Gets the height of a row.
        /// </summary>
        /// <returns>The height.</returns>
        public double GetRowHeight()
        {
            return 20;
        }
    }
}

namespace BelneLia.TorroRex.GridControls.Primitives
{
    /// <summary>
    /// A cell: its value, how it is edited and shown. A cell of a bound row reads and writes the
    /// row's record through its column's binding key.
    /// </summary>
    public class DataCell
    {
        private object _value;

        /// <summary>
        /// Initializes a new instance of the DataCell class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public DataCell(DataRow row, DataColumn column)
        {
            Row = row;
            Column = column;
        }

        /// <summary>
        /// Gets the row.
        /// </summary>
        public DataRow Row { get; }

        /// <summary>
        /// Gets the column.
        /// </summary>
        public DataColumn Column { get; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value
        {
            get
            {
                var bindingRow = Row as BindingDataRow;
                var bindingColumn = Column as BindingDataColumn;
                return bindingRow != null && bindingColumn != null ? bindingColumn.ReadValue(bindingRow.DataItem) : _value;
            }
            set
            {
                var bindingRow = Row as BindingDataRow;
                var bindingColumn = Column as BindingDataColumn;
                if (bindingRow != null && bindingColumn != null)
                    bindingColumn.WriteValue(bindingRow.DataItem, value);
                else
                    _value = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the cell holds a value.
        /// </summary>
        public bool HasValue
        {
            get { return Value != null; }
        }

        /// <summary>
        /// Gets the value as text; empty when there is none.
        /// </summary>
        public string ValueAsString
        {
            get { return Value == null ? string.Empty : Value.ToString(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cell cannot be edited.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets how the cell is edited.
        /// </summary>
        public CellUIType UIType { get; set; }

        /// <summary>
        /// Gets or sets the choices of a drop-down cell.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        public object Tooltip { get; set; }

        /// <summary>
        /// Gets or sets the display format of the value.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Gets or sets the image shown before the value.
        /// </summary>
        public ImageSource PrefixImage { get; set; }

        /// <summary>
        /// Gets or sets the margin of the value.
        /// </summary>
        public Thickness Margin { get; set; }
    }
}

namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A column bound to a member of each record: "[n]" for the record's indexer at n, or a
    /// property name.
    /// </summary>
    public class BindingDataColumn : DataColumn
    {
        /// <summary>
        /// Initializes a new instance of the BindingDataColumn class.
        /// </summary>
        /// <param name="bindingkey">The member of the record the column shows.</param>
        public BindingDataColumn(string bindingkey)
        {
            BindingKey = bindingkey;
        }

        /// <summary>
        /// Gets the member of the record the column shows.
        /// </summary>
        public string BindingKey { get; }

        /// <summary>
        /// Gets or sets the direction of the binding.
        /// </summary>
        public BindingMode BindingMode { get; set; }

        /// <summary>
        /// Reads the column's member of a record.
        /// </summary>
        /// <param name="item">The record.</param>
        /// <returns>The value.</returns>
        public object ReadValue(object item)
        {
            int index = BindingKey.GetDataIndexFromString();
            if (index >= 0)
                return item.GetType().GetProperty("Item", new[] { typeof(int) }).GetValue(item, new object[] { index });
            return item.GetType().GetProperty(BindingKey).GetValue(item, null);
        }

        /// <summary>
        /// Writes the column's member of a record.
        /// </summary>
        /// <param name="item">The record.</param>
        /// <param name="value">The value.</param>
        public void WriteValue(object item, object value)
        {
            int index = BindingKey.GetDataIndexFromString();
            if (index >= 0)
                item.GetType().GetProperty("Item", new[] { typeof(int) }).SetValue(item, value, new object[] { index });
            else
                item.GetType().GetProperty(BindingKey).SetValue(item, value, null);
        }
    }

    /// <summary>
    /// A row that shows one record.
    /// </summary>
    public class BindingDataRow : DataRow
    {
        /// <summary>
        /// Initializes a new instance of the BindingDataRow class.
        /// </summary>
        /// <param name="columns">The table's columns.</param>
        /// <param name="dataItem">The record.</param>
        public BindingDataRow(IEnumerable<DataColumn> columns, object dataItem) : base(columns)
        {
            DataItem = dataItem;
        }

        /// <summary>
        /// Gets the record.
        /// </summary>
        public object DataItem { get; }
    }

    /// <summary>
    /// A table with one row per record of its items source, in order.
    /// </summary>
    public class BindingDataTable : DataTable
    {
        private IEnumerable _itemsSource;

        /// <summary>
        /// Initializes a new instance of the BindingDataTable class.
        /// </summary>
        /// <param name="columns">The columns.</param>
        public BindingDataTable(IEnumerable<BindingDataColumn> columns)
        {
            Columns.AddRange(columns);
        }

        /// <summary>
        /// Gets or sets the records; setting it makes the rows again.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                _itemsSource = value;
                Rows.Clear();
                if (value != null)
                    foreach (var item in value)
                        Rows.Add(new BindingDataRow(Columns, item));
            }
        }

        /// <summary>
        /// Removes all rows.
        /// </summary>
        public void Reset()
        {
            Rows.Clear();
        }
    }
}

namespace BelneLia.TorroRex.GridControls.Filter
{
    /// <summary>
    /// The comparison of a filter, each under both of its names.
    /// </summary>
    public enum DataColumnFilterOperator
    {
        /// <summary>
        /// Greater than or equal to.
        /// </summary>
        GreaterThanOrEqual,

        /// <summary>
        /// Greater than or equal to.
        /// </summary>
        GreaterEqualTo = GreaterThanOrEqual,

        /// <summary>
        /// Less than or equal to.
        /// </summary>
        LessThanOrEqual,

        /// <summary>
        /// Less than or equal to.
        /// </summary>
        LessThanOrEqualTo = LessThanOrEqual
    }
}
