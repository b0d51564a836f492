// Stand-in for the host's data collection behind its grids (VALVARIA.UI.Infrastructure): records
// of column values that report a changed column as "[n]". Free of WPF types.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What a record's data stands for.
    /// </summary>
    public enum VALVARIADataColumnType
    {
        /// <summary>
        /// A property.
        /// </summary>
        Property
    }

    /// <summary>
    /// The tag of a record: what its data stands for.
    /// </summary>
    public class VALVARIADataTag
    {
        /// <summary>
        /// Gets or sets what the data stands for.
        /// </summary>
        public VALVARIADataColumnType DataType { get; set; }

        /// <summary>
        /// Gets or sets the property of the record.
        /// </summary>
        public IValvariaProperty Property { get; set; }

        /// <summary>
        /// Gets or sets the object the record shows.
        /// </summary>
        public object CustomizedObject { get; set; }
    }

    /// <summary>
    /// One record: its column values and a tag. Replacing column n raises PropertyChanged "[n]".
    /// </summary>
    public class VALVARIADataRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIADataRecord class.
        /// </summary>
        public VALVARIADataRecord()
        {
            DataColumns.CollectionChanged += DataColumns_CollectionChanged;
        }

        /// <summary>
        /// The event of property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the column values.
        /// </summary>
        public ObservableCollection<object> DataColumns { get; } = new ObservableCollection<object>();

        /// <summary>
        /// Gets or sets the record's tag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the value of a column.
        /// </summary>
        /// <param name="index">The column index.</param>
        public object this[int index]
        {
            get { return DataColumns[index]; }
            set { DataColumns[index] = value; }
        }

        private void DataColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Replace && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("[" + e.NewStartingIndex + "]"));
        }
    }

    /// <summary>
    /// The records of a grid. A column change in any record is raised again as PropertyChanged "[n]".
    /// </summary>
    public class VALVARIADataCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the VALVARIADataCollection class.
        /// </summary>
        public VALVARIADataCollection()
        {
            DataRecords.CollectionChanged += DataRecords_CollectionChanged;
        }

        /// <summary>
        /// The event of property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the records.
        /// </summary>
        public ObservableCollection<VALVARIADataRecord> DataRecords { get; } = new ObservableCollection<VALVARIADataRecord>();

        /// <summary>
        /// Removes all records.
        /// </summary>
        public void Clear()
        {
            foreach (var record in DataRecords)
                record.PropertyChanged -= Record_PropertyChanged;
            DataRecords.Clear();
        }

        private void DataRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (VALVARIADataRecord record in e.OldItems)
                    record.PropertyChanged -= Record_PropertyChanged;
            if (e.NewItems != null)
                foreach (VALVARIADataRecord record in e.NewItems)
                    record.PropertyChanged += Record_PropertyChanged;
        }

        private void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }
}
