/*
 * Plain data classes for assay output: bulk properties, light-end components, and distillation
 * cuts with their points. Each constructor fills its properties with empty strings, fixed defaults
 * or new lists, so new instances hold no null text or lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class BulkProperty : IComparable
    {
        public BulkProperty()
        {
            this.Name = "";
            this.Value = "";
            this.ParameterUnit = "";
            this.ParameterValue = "";
            this.Unit = "";
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public string ParameterUnit { get; set; }

        public string ParameterValue { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Equality ignores Value: two properties match when name, unit, parameter unit and
        /// parameter value agree. Any argument that is not a BulkProperty throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            BulkProperty wrapper = (BulkProperty)obj;
            return this.Name.Equals(wrapper.Name) && this.Unit.Equals(wrapper.Unit) && this.ParameterUnit.Equals(wrapper.ParameterUnit) && this.ParameterValue.Equals(wrapper.ParameterValue);
        }

        public override int GetHashCode()
        {
            // Hashes only Name and Unit, both part of Equals, so equal objects hash alike.
            return (this.Name + this.Unit).GetHashCode();
        }

        int IComparable.CompareTo(Object obj)
        {
            // Orders by Name alone. Comparing against any other type returns 0, so it counts as
            // equal.
            if (obj is BulkProperty)
            {
                return this.Name.CompareTo((obj as BulkProperty).Name);
            }
            return 0;
        }
    }

    public class Component
    {
        public Component()
        {
            this.Label = "";
            this.Value = "";
        }

        public string Label { get; set; }

        public string Value { get; set; }
    }

    public class BulkLightEndInfo
    {
        public BulkLightEndInfo()
        {
            this.lstOfComponents = new List<Component>();
            this.CompBasis = "";
            // Light ends default to included, stored as the string "true".
            this.InputLightEnds = "true";
            this.LightEndPercentage = "";
        }

        public List<Component> lstOfComponents { get; set; }

        public string CompBasis { get; set; }

        public string InputLightEnds { get; set; }

        public string LightEndPercentage { get; set; }
    }

    public class DistPoint
    {
        public DistPoint()
        {
            this.Yield = "";
            this.Value = "";
        }

        public string Yield { get; set; }

        public string Value { get; set; }
    }

    public class DistCut
    {
        public DistCut()
        {
            this.CompBasis = "";
            this.Unit = "";
            this.TempUnit = "";
            // Defaults set the method to TBP and use the words IBP and FBP as placeholder
            // boundaries. This is the same FBP placeholder the cut parsers write for an "End"
            // cell.
            this.Method = "TBP";
            this.IBP = "IBP";
            this.FBP = "FBP";
            this.lstOfDistPoint = new List<DistPoint>();
        }

        public string CompBasis { get; set; }

        public string Unit { get; set; }

        public string TempUnit { get; set; }

        public string Method { get; set; }

        public string IBP { get; set; }

        public string FBP { get; set; }

        public List<DistPoint> lstOfDistPoint { get; set; }
    }
}
