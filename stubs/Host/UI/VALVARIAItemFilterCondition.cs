// Stand-in for the host's filter condition on an item's property (VALVARIA.UI.Infrastructure).
// Free of WPF types.
using System;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A condition on one property: the property's value, in the condition's unit, compared with
    /// the operand by the operator.
    /// </summary>
    public class VALVARIAItemFilterCondition
    {
        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the type of the operand.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Gets or sets the value compared with.
        /// </summary>
        public object Operand { get; set; }

        /// <summary>
        /// Gets or sets the comparison.
        /// </summary>
        public DataColumnFilterOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets the name of the operand's unit.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Tells whether a value meets the condition. The value is in the host's base unit of the
        /// property; it is converted into the condition's unit before the comparison. A unit that
        /// the property does not know leaves the value as it is; no value meets no condition.
        /// </summary>
        /// <param name="value">The property value in its base unit.</param>
        /// <returns>True when the value meets the condition.</returns>
        public bool IsMatchCondition(object value)
        {
            if (value == null)
                return false;

            double number = Convert.ToDouble(value);
            IValvariaProperty property = VALVARIAGlobalObjectAccessor.Instance.UnityContainer.Resolve<IValvariaPropertyList>().Find(FieldName);
            IValvariaUnitValue unit = property == null || property.Units == null ? null : property.Units.FindValue(Unit);
            if (unit != null)
                number = unit.ConvertSIToThis(number);

            double operand = Convert.ToDouble(Operand);
            switch (Operator)
            {
                case DataColumnFilterOperator.GreaterThanOrEqual:
                    return number >= operand;
                case DataColumnFilterOperator.LessThanOrEqual:
                    return number <= operand;
            }
            return false;
        }
    }
}
