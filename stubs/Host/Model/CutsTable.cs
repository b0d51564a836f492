// Stand-in for the host's cut/property tables (VALVARIA.UI.Infrastructure): values, cuts, property
// instances and the table that holds one value per (cut, property instance).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The kind of content a value holds.
    /// </summary>
    public enum ValvariaValueType
    {
        Empty,
        Double,
        String,
        HyperText
    }

    /// <summary>
    /// A number kept in its dimension's base unit (ValueSI), or a text.
    /// </summary>
    public interface IValvariaPropertyValue
    {
        ValvariaValueType VType { get; set; }

        double ValueSI { get; set; }

        string StringValue { get; set; }

        /// <summary>
        /// The number as text in the base unit; empty when there is none.
        /// </summary>
        string ValueInCurrentUnitsString { get; }

        /// <summary>
        /// Stores value given in unit; a null unit means the value is already in the base unit.
        /// </summary>
        void SetValueInUnits(double value, IValvariaUnitValue unit);

        /// <summary>
        /// Reads the value in unit; a null unit gives the base unit.
        /// </summary>
        double GetValueInUnits(IValvariaUnitValue unit);
    }

    /// <summary>
    /// A cut: a name and its temperature range.
    /// </summary>
    public interface IValvariaCutDescription
    {
        string Name { get; set; }

        IValvariaPropertyValue LowerTemperature { get; }

        IValvariaPropertyValue UpperTemperature { get; }
    }

    /// <summary>
    /// The cuts of a table, in creation order.
    /// </summary>
    public interface IValvariaCutList
    {
        int Length { get; }

        IValvariaCutDescription this[int index] { get; }

        IEnumerable<IValvariaCutDescription> Cuts { get; }

        IValvariaCutDescription CreateCut();
    }

    /// <summary>
    /// One use of a property in a table, with its parameter (null when the property has none).
    /// </summary>
    public interface IValvariaPropertyInstance
    {
        IValvariaProperty Property { get; }

        IValvariaPropertyValue Parameter { get; }

        string Description { get; }

        string Method { get; set; }

        IValvariaUnitDimension UnitDimension { get; }
    }

    /// <summary>
    /// The property instances of a table, in creation order.
    /// </summary>
    public interface IValvariaPropertyInstanceList
    {
        int Length { get; }

        IEnumerable<IValvariaPropertyInstance> PropertyInstances { get; }

        IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName);

        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        IValvariaPropertyInstance CreatePropertyInstance(string propertyName, string estimationMethod);

        void RemovePropertyInstanceAt(int index);
    }

    /// <summary>
    /// A table of values per (cut, property instance).
    /// </summary>
    public interface IValvariaPropertiesForCutsTable
    {
        IValvariaCutList Cuts { get; }

        IValvariaPropertyInstanceList Properties { get; }

        /// <summary>
        /// The value at (cut, instance), null when there is none; assigning null clears it.
        /// </summary>
        IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance instance] { get; set; }

        /// <summary>
        /// Returns the value at (cut, instance), creating an empty one when there is none.
        /// </summary>
        IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance instance);
    }

    public class VALVARIAPropertyValue : IValvariaPropertyValue
    {
        private double _valueSI = double.NaN;
        private string _stringValue = string.Empty;

        public ValvariaValueType VType { get; set; }

        public double ValueSI
        {
            get { return _valueSI; }
            set
            {
                _valueSI = value;
                VType = double.IsNaN(value) ? ValvariaValueType.Empty : ValvariaValueType.Double;
            }
        }

        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                _stringValue = value;
                VType = ValvariaValueType.String;
            }
        }

        public string ValueInCurrentUnitsString
        {
            get { return double.IsNaN(_valueSI) ? string.Empty : _valueSI.ToString(CultureInfo.InvariantCulture); }
        }

        public void SetValueInUnits(double value, IValvariaUnitValue unit)
        {
            ValueSI = unit == null ? value : unit.ConvertThisToSI(value);
        }

        public double GetValueInUnits(IValvariaUnitValue unit)
        {
            return unit == null ? _valueSI : unit.ConvertSIToThis(_valueSI);
        }
    }

    public class VALVARIACutDescription : IValvariaCutDescription
    {
        public VALVARIACutDescription()
        {
            Name = string.Empty;
            LowerTemperature = new VALVARIAPropertyValue();
            UpperTemperature = new VALVARIAPropertyValue();
        }

        public string Name { get; set; }

        public IValvariaPropertyValue LowerTemperature { get; private set; }

        public IValvariaPropertyValue UpperTemperature { get; private set; }
    }

    public class VALVARIACutList : IValvariaCutList
    {
        private readonly List<IValvariaCutDescription> _cuts = new List<IValvariaCutDescription>();

        public int Length
        {
            get { return _cuts.Count; }
        }

        public IValvariaCutDescription this[int index]
        {
            get { return _cuts[index]; }
        }

        public IEnumerable<IValvariaCutDescription> Cuts
        {
            get { return _cuts; }
        }

        public IValvariaCutDescription CreateCut()
        {
            IValvariaCutDescription cut = new VALVARIACutDescription();
            _cuts.Add(cut);
            return cut;
        }
    }

    public class VALVARIAPropertyInstance : IValvariaPropertyInstance
    {
        public VALVARIAPropertyInstance(IValvariaProperty property, string method)
        {
            Property = property;
            Method = method ?? string.Empty;
            Description = property.Name;
            if (property.ParameterName != null)
                Parameter = new VALVARIAPropertyValue();
        }

        public IValvariaProperty Property { get; private set; }

        public IValvariaPropertyValue Parameter { get; private set; }

        public string Description { get; private set; }

        public string Method { get; set; }

        public IValvariaUnitDimension UnitDimension
        {
            get { return Property.Units; }
        }
    }

    /// <summary>
    /// Creates instances of the properties of a property list.
    /// </summary>
    public class VALVARIAPropertyInstanceList : IValvariaPropertyInstanceList
    {
        private readonly IValvariaPropertyList _propertyList;
        private readonly List<IValvariaPropertyInstance> _instances = new List<IValvariaPropertyInstance>();

        public VALVARIAPropertyInstanceList(IValvariaPropertyList propertyList)
        {
            _propertyList = propertyList;
        }

        /// <summary>
        /// Raised with the instance that RemovePropertyInstanceAt removes.
        /// </summary>
        public event Action<IValvariaPropertyInstance> Removed;

        public int Length
        {
            get { return _instances.Count; }
        }

        public IEnumerable<IValvariaPropertyInstance> PropertyInstances
        {
            get { return _instances; }
        }

        public IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName)
        {
            return _instances.Where(i => i.Property.Name == propertyName).ToList();
        }

        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            return CreatePropertyInstance(propertyName, null);
        }

        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName, string estimationMethod)
        {
            IValvariaPropertyInstance instance = new VALVARIAPropertyInstance(_propertyList.Find(propertyName), estimationMethod);
            _instances.Add(instance);
            return instance;
        }

        public void RemovePropertyInstanceAt(int index)
        {
            IValvariaPropertyInstance instance = _instances[index];
            _instances.RemoveAt(index);
            if (Removed != null)
                Removed(instance);
        }
    }

    public class VALVARIAPropertiesForCutsTable : IValvariaPropertiesForCutsTable
    {
        private readonly Dictionary<Tuple<IValvariaCutDescription, IValvariaPropertyInstance>, IValvariaPropertyValue> _values =
            new Dictionary<Tuple<IValvariaCutDescription, IValvariaPropertyInstance>, IValvariaPropertyValue>();

        public VALVARIAPropertiesForCutsTable(IValvariaPropertyList propertyList)
        {
            Cuts = new VALVARIACutList();
            VALVARIAPropertyInstanceList properties = new VALVARIAPropertyInstanceList(propertyList);
            properties.Removed += instance =>
            {
                foreach (var key in _values.Keys.Where(k => k.Item2 == instance).ToList())
                    _values.Remove(key);
            };
            Properties = properties;
        }

        public IValvariaCutList Cuts { get; private set; }

        public IValvariaPropertyInstanceList Properties { get; private set; }

        public IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance instance]
        {
            get
            {
                IValvariaPropertyValue value;
                _values.TryGetValue(Tuple.Create(cut, instance), out value);
                return value;
            }
            set
            {
                if (value == null)
                    _values.Remove(Tuple.Create(cut, instance));
                else
                    _values[Tuple.Create(cut, instance)] = value;
            }
        }

        public IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance instance)
        {
            IValvariaPropertyValue value = this[cut, instance];
            if (value == null)
            {
                value = new VALVARIAPropertyValue();
                this[cut, instance] = value;
            }
            return value;
        }
    }
}
