// Stand-in for the host's utility functions (VALVARIA.UI.Infrastructure): grid data indexes,
// header names, formats and unit lookup. Free of WPF types.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The host's utility functions.
    /// </summary>
    public static class VALVARIAUtility
    {
        /// <summary>
        /// Gets the data index n of a binding path "[n]".
        /// </summary>
        /// <param name="name">The binding path or property name.</param>
        /// <returns>The index; -1 when the text is no "[n]".</returns>
        public static int GetDataIndexFromString(this string name)
        {
            int index;
            if (name != null && name.StartsWith("[") && name.EndsWith("]") && int.TryParse(name.Substring(1, name.Length - 2), out index))
                return index;
            return -1;
        }

        /// <summary>
        /// Finds a unit by its dimension's name and its own.
        /// </summary>
        /// <param name="unitTable">The unit table.</param>
        /// <param name="dimensionName">The dimension name.</param>
        /// <param name="unitName">The unit name.</param>
        /// <returns>The unit; null when the table has no such dimension or unit.</returns>
        public static IValvariaUnitValue GetUnitValueFromDimensionAndUnit(IValvariaUnitTable unitTable, string dimensionName, string unitName)
        {
            IValvariaUnitDimension dimension = unitTable.FindDimension(dimensionName);
            return dimension == null ? null : dimension.FindValue(unitName);
        }

        /// <summary>
        /// Gets a column header: the text and the unit that the unit set gives the property, as
        /// "text(unit)"; the text alone when the property or its unit is not found.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="header">The header text.</param>
        /// <param name="groups">The property groups.</param>
        /// <param name="unitSet">The unit set.</param>
        /// <returns>The header.</returns>
        public static string GetPropertyHeaderName(string propertyName, string header, IEnumerable<IValvariaPropertyGroup> groups, IValvariaUnitSet unitSet)
        {
            IValvariaProperty property = groups.SelectMany(g => g.Properties).FirstOrDefault(p => p.Name == propertyName);
            if (property == null || property.Units == null || unitSet == null)
                return header;
            IValvariaUnitValue unit = unitSet.GetUnitValueForDimension(property.Units.Name);
            return unit == null ? header : header + "(" + unit.Name + ")";
        }

        /// <summary>
        /// Converts a property's output format into a grid cell mask; the host's formats are
        /// .NET number formats, which the grid takes as they are.
        /// </summary>
        /// <param name="outputFormat">The output format.</param>
        /// <returns>The mask.</returns>
        public static string ConvertFormat(string outputFormat)
        {
            return outputFormat;
        }
    }
}
