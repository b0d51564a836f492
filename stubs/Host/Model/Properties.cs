// Stand-in for the host's property definitions (VALVARIA.UI.Infrastructure): a property with its
// unit and parameter dimensions, group, estimation method and format; the property list and its
// groups; the filter for properties the host always calculates; the RefSYS property name map.
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay property the host knows.
    /// </summary>
    public interface IValvariaProperty
    {
        string Name { get; }

        string GroupName { get; }

        /// <summary>
        /// The value's dimension; null for a property without unit.
        /// </summary>
        IValvariaUnitDimension Units { get; }

        string UnitDimensionName { get; }

        /// <summary>
        /// The parameter's name (e.g. "Temperature"); null for a property without parameter.
        /// </summary>
        string ParameterName { get; }

        /// <summary>
        /// The parameter's dimension; null for a property without parameter or a text parameter.
        /// </summary>
        IValvariaUnitDimension ParameterUnits { get; }

        string ParameterUnitDimensionName { get; }

        string EstimationMethod { get; }

        /// <summary>
        /// The number format, e.g. "0.000".
        /// </summary>
        string OutputFormat { get; }
    }

    /// <summary>
    /// A named group of properties.
    /// </summary>
    public interface IValvariaPropertyGroup
    {
        string Name { get; }

        IEnumerable<IValvariaProperty> Properties { get; }
    }

    /// <summary>
    /// The groups of the property list.
    /// </summary>
    public interface IValvariaPropertyGroupList
    {
        IEnumerable<IValvariaPropertyGroup> Groups { get; }
    }

    /// <summary>
    /// The host's list of properties.
    /// </summary>
    public interface IValvariaPropertyList
    {
        IEnumerable<IValvariaProperty> Properties { get; }

        IValvariaPropertyGroupList GroupList { get; }

        /// <summary>
        /// Finds a property by name; null when there is none.
        /// </summary>
        IValvariaProperty Find(string name);
    }

    public class VALVARIAProperty : IValvariaProperty
    {
        public string Name { get; set; }

        public string GroupName { get; set; }

        public IValvariaUnitDimension Units { get; set; }

        public string UnitDimensionName
        {
            get { return Units == null ? null : Units.Name; }
        }

        public string ParameterName { get; set; }

        public IValvariaUnitDimension ParameterUnits { get; set; }

        public string ParameterUnitDimensionName
        {
            get { return ParameterUnits == null ? null : ParameterUnits.Name; }
        }

        public string EstimationMethod { get; set; }

        public string OutputFormat { get; set; }

        /// <summary>
        /// The range of a user-defined property.
        /// </summary>
        public double MinValue { get; set; }

        public double MaxValue { get; set; }
    }

    public class VALVARIAPropertyGroup : IValvariaPropertyGroup
    {
        public string Name { get; set; }

        public IEnumerable<IValvariaProperty> Properties { get; set; }
    }

    public class VALVARIAPropertyGroupList : IValvariaPropertyGroupList
    {
        private readonly IEnumerable<IValvariaProperty> _properties;

        public VALVARIAPropertyGroupList(IEnumerable<IValvariaProperty> properties)
        {
            _properties = properties;
        }

        public IEnumerable<IValvariaPropertyGroup> Groups
        {
            get
            {
                return _properties.GroupBy(p => p.GroupName)
                    .Select(g => new VALVARIAPropertyGroup { Name = g.Key, Properties = g.ToList() }).ToList();
            }
        }
    }

    /// <summary>
    /// Where a list of properties is shown or read from.
    /// </summary>
    public enum VALVARIAPropertyDisplaySource
    {
        crudex_Xls_Export
    }

    /// <summary>
    /// Tells which properties a source may not supply.
    /// </summary>
    public static class VALVARIAPropertyFilter
    {
        /// <summary>
        /// Properties the host always calculates from others.
        /// </summary>
        private static readonly string[] _calculated =
        {
            "CumulativeYieldByWt", "CumulativeYieldByVol", "Watson K", "DieselIndex"
        };

        /// <summary>
        /// True when the property is left out of what the source supplies: the host calculates it.
        /// </summary>
        public static bool excludePropertyFromSource(string propertyName, VALVARIAPropertyDisplaySource source)
        {
            return _calculated.Contains(propertyName);
        }
    }

    /// <summary>
    /// The host's property names and the names RefSYS documents give them.
    /// </summary>
    public static class Valvaria2Hysys
    {
        /// <summary>
        /// Host property name to RefSYS property name.
        /// </summary>
        public static readonly Dictionary<string, string> PropertyMap = new Dictionary<string, string>
        {
            { "StdLiquidDensity", "Std_Liquid_Density" },
            { "SulfurByWt", "Sulfur_Content" },
            { "NitrogenByWt", "Nitrogen_Content" },
            { "KinematicViscosity", "Kinematic_Viscosity" },
            { "TotalAcidNumber", "Total_Acid_Number" },
            { "PourPoint", "Pour_Point" },
            { "CutYieldByWt", "Mass_Yield" },
            { "CutYieldByVol", "Volume_Yield" }
        };
    }
}
