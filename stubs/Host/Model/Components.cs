// Stand-in for the host's pure components (VALVARIA.UI.Infrastructure): a component with its label
// and boiling point, the component list, the RefSYS component map and the label lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A pure component of the host's component list.
    /// </summary>
    public interface IValvariaComponent
    {
        string Name { get; }

        string Label { get; }

        /// <summary>
        /// Normal boiling point, base unit C.
        /// </summary>
        IValvariaPropertyValue BoilingPoint { get; }
    }

    /// <summary>
    /// The host's list of pure components.
    /// </summary>
    public interface IValvariaComponentList
    {
        IEnumerable<IValvariaComponent> Components { get; }

        /// <summary>
        /// Finds a component by name (case-insensitive); null when there is none.
        /// </summary>
        IValvariaComponent FindComponent(string name);
    }

    public class VALVARIAComponent : IValvariaComponent
    {
        public VALVARIAComponent(string name, double boilingPointC)
        {
            Name = name;
            Label = name;
            BoilingPoint = new VALVARIAPropertyValue { ValueSI = boilingPointC };
        }

        public string Name { get; private set; }

        public string Label { get; private set; }

        public IValvariaPropertyValue BoilingPoint { get; private set; }
    }

    /// <summary>
    /// The map between the host's components and RefSYS components; the stand-in's components
    /// carry the same labels on both sides, so it holds nothing.
    /// </summary>
    public class VALVARIAComponentMap
    {
    }
}

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Component look-ups by label.
    /// </summary>
    public static class VALVARIAComponentmapUtility
    {
        /// <summary>
        /// The component whose label is label (case-insensitive); null when there is none.
        /// </summary>
        public static IValvariaComponent FindComponentByLabel(IValvariaComponentList list, string label)
        {
            return list.Components.FirstOrDefault(c => string.Equals(c.Label, label, StringComparison.OrdinalIgnoreCase));
        }
    }
}
