// Stand-in for the host's table export model and command result (VALVARIA.UI.Infrastructure):
// what a view model hands back for a named command. Free of WPF types.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A table exported from a grid: its columns and rows.
    /// </summary>
    public class TableModel
    {
        /// <summary>
        /// Gets or sets the type of the view model the table comes from.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        public List<Column> Columns { get; } = new List<Column>();

        /// <summary>
        /// Gets the rows.
        /// </summary>
        public List<Row> Rows { get; } = new List<Row>();
    }

    /// <summary>
    /// A column of an exported table.
    /// </summary>
    public class Column
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        public object Header { get; set; }

        /// <summary>
        /// Gets or sets the name of the values' type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the column identifies the rows.
        /// </summary>
        public bool IsKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the column is shown.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the display format of the values.
        /// </summary>
        public string Format { get; set; }
    }

    /// <summary>
    /// A row of an exported table: one text per column and a tag.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Gets the values, one per column.
        /// </summary>
        public List<string> RowData { get; } = new List<string>();

        /// <summary>
        /// Gets or sets the row's tag.
        /// </summary>
        public Tag RowTag { get; set; }
    }

    /// <summary>
    /// A named set of data attached to a row.
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public List<TagData> TagDatas { get; } = new List<TagData>();
    }

    /// <summary>
    /// One datum of a tag.
    /// </summary>
    public class TagData
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the data name.
        /// </summary>
        public string DataName { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string DataValue { get; set; }
    }
}

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The in and out arguments of a named command.
    /// </summary>
    public class VALVARIACommandGeneralResult
    {
        /// <summary>
        /// Gets or sets what the command is given.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Gets or sets what the command hands back.
        /// </summary>
        public object Result { get; set; }
    }
}
