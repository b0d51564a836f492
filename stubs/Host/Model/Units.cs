// Stand-in for the host's units of measure (VALVARIA.UI.Infrastructure): dimensions, unit values
// with their conversions to the dimension's base unit (the value stored as "SI"), and unit sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One unit of a dimension.
    /// </summary>
    public interface IValvariaUnitValue
    {
        string Name { get; }

        double ConvertSIToThis(double value);

        double ConvertThisToSI(double value);
    }

    /// <summary>
    /// A physical dimension and its units.
    /// </summary>
    public interface IValvariaUnitDimension
    {
        string Name { get; }

        /// <summary>
        /// The dimension's units; the first is the base unit.
        /// </summary>
        IEnumerable<IValvariaUnitValue> Values { get; }

        /// <summary>
        /// Finds a unit by name (case-insensitive); null when the dimension has no such unit.
        /// </summary>
        IValvariaUnitValue FindValue(string unitName);
    }

    /// <summary>
    /// A named choice of one unit per dimension.
    /// </summary>
    public interface IValvariaUnitSet
    {
        string Name { get; }

        IValvariaUnitValue GetUnitValueForDimension(string dimensionName);
    }

    /// <summary>
    /// The host's table of dimensions and unit sets.
    /// </summary>
    public interface IValvariaUnitTable
    {
        /// <summary>
        /// Finds a dimension by name; null when there is none.
        /// </summary>
        IValvariaUnitDimension FindDimension(string dimensionName);

        IEnumerable<IValvariaUnitSet> UnitSets { get; }
    }

    /// <summary>
    /// A unit converted to and from the base unit by two functions.
    /// </summary>
    public class VALVARIAUnitValue : IValvariaUnitValue
    {
        private readonly Func<double, double> _toSI;
        private readonly Func<double, double> _fromSI;

        public VALVARIAUnitValue(string name, Func<double, double> toSI, Func<double, double> fromSI)
        {
            Name = name;
            _toSI = toSI;
            _fromSI = fromSI;
        }

        /// <summary>
        /// A unit that is factor times the base unit.
        /// </summary>
        public VALVARIAUnitValue(string name, double factor)
            : this(name, v => v * factor, v => v / factor)
        {
        }

        public string Name { get; private set; }

        public double ConvertSIToThis(double value)
        {
            return _fromSI(value);
        }

        public double ConvertThisToSI(double value)
        {
            return _toSI(value);
        }
    }

    /// <summary>
    /// A dimension; its first unit is the base unit.
    /// </summary>
    public class VALVARIAUnitDimension : IValvariaUnitDimension
    {
        public VALVARIAUnitDimension(string name, params IValvariaUnitValue[] units)
        {
            Name = name;
            Values = units.ToList();
        }

        public string Name { get; private set; }

        public IEnumerable<IValvariaUnitValue> Values { get; private set; }

        public IValvariaUnitValue FindValue(string unitName)
        {
            return Values.FirstOrDefault(u => string.Equals(u.Name, unitName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// A unit set: a unit name per dimension name, the base unit for dimensions it does not name.
    /// </summary>
    public class VALVARIAUnitSet : IValvariaUnitSet
    {
        private readonly IValvariaUnitTable _table;
        private readonly Dictionary<string, string> _units;

        public VALVARIAUnitSet(string name, IValvariaUnitTable table, Dictionary<string, string> units)
        {
            Name = name;
            _table = table;
            _units = units;
        }

        public string Name { get; private set; }

        public IValvariaUnitValue GetUnitValueForDimension(string dimensionName)
        {
            IValvariaUnitDimension dimension = _table.FindDimension(dimensionName);
            if (dimension == null)
                return null;
            string unitName;
            if (_units.TryGetValue(dimensionName, out unitName))
                return dimension.FindValue(unitName);
            return dimension.Values.First();
        }
    }
}
