// Stand-in for the host's property list (VALVARIA.UI.Infrastructure): the host property names the
// converters and style sheets write, each with its unit and parameter dimensions, group,
// estimation method and output format.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Services
{
    public class VALVARIAPropertyList : IValvariaPropertyList
    {
        private readonly IValvariaUnitTable _unitTable;
        private readonly List<IValvariaProperty> _properties = new List<IValvariaProperty>();

        public VALVARIAPropertyList(IValvariaUnitTable unitTable)
        {
            _unitTable = unitTable;
            foreach (string name in new[] { "CutYieldByWt", "CumulativeYieldByWt" })
                Add(name, "Yields", "Mass Fraction");
            foreach (string name in new[] { "CutYieldByVol", "CumulativeYieldByVol" })
                Add(name, "Yields", "Volume Fraction");
            Add("StdLiquidDensity", "Physical Properties", "Standard Density", "0.0000");
            Add("KinematicViscosity", "Physical Properties", "Kinematic Viscosity", "0.000", "Temperature", "Temperature");
            Add("RVP", "Physical Properties", "Pressure", "0.00", "Temperature", "Temperature");
            Add("RefractIdx", "Physical Properties", null, "0.0000", "Temperature", "Temperature");
            Add("MolecularWeight", "Physical Properties", "Molecular Weight", "0.0");
            foreach (string name in new[] { "PourPoint", "CloudPoint", "FreezePoint", "AnilinePoint", "FlashPoint" })
                Add(name, "Cold Flow and Flash", "Temperature", "0.0");
            Add("SmokePt", "Combustion", "Length", "0.0");
            Add("Penetration", "Physical Properties", "Length", "0.0");
            foreach (string name in new[] { "GrossHeatingValue", "NetHeatingValue" })
                Add(name, "Combustion", "Mass Heating Value", "0.0");
            foreach (string name in new[] { "RONClear", "MONClear", "CetaneNumber", "DieselIndex" })
                Add(name, "Combustion", null, "0.0");
            Add("CetaneIndex", "Combustion", null, "0.0", null, null, "ASTM D4737");
            Add("TotalAcidNumber", "Composition", "Acid Number", "0.000");
            Add("BromineNumber", "Composition", null, "0.00");
            Add("Watson K", "Composition", null, "0.00");
            foreach (string name in new[] { "SulfurByWt", "MercaptanSulfurByWt", "HydrogenSulfideByWt", "NitrogenByWt", "BasicNitrogenByWt",
                "HydrogenByWt", "CarbonByWt", "OxygenByWt", "ChloridesByWt", "SaltByWt", "NaclByWt", "WaterByWt", "MudByWt",
                "WaxContent", "AsphalteneByWt", "PentaneInsolublesByWt", "MicroCarbonResidueByWt", "ConradsonCarbonByWt",
                "RamsCarbonResidueByWt", "SaturatesByWt", "AromByWt", "ResinsByWt", "ParaffinsByWt", "NaphthenesByWt" })
                Add(name, "Composition", "Mass Fraction", "0.0000");
            foreach (string name in new[] { "AromByVol", "ParaffinsByVol", "NaphthenesByVol", "OlefinsByVol", "NaphthalenesByVol", "ThiophenesByVol" })
                Add(name, "Composition", "Volume Fraction", "0.00");
            foreach (string name in new[] { "NickelByWt", "VanadiumByWt", "IronByWt", "CopperByWt", "SodiumByWt", "CalciumByWt",
                "PotassiumByWt", "LeadByWt", "ZincByWt", "ArsenicByWt", "MercuryByWt" })
                Add(name, "Metals", "Mass Fraction", "0.000000");
            Add("MassComposition", "GC Properties", "Mass Fraction", "0.000", "Component", null);
            Add("VolumeComposition", "GC Properties", "Volume Fraction", "0.000", "Component", null);
            Add("MoleComposition", "GC Properties", "Mole Fraction", "0.000", "Component", null);
            Add("Distillation Mass @ X Pct", "Distillation", "Temperature", "0.0", "Yield", "Percent");
            Add("Distillation Vol @ X Pct", "Distillation", "Temperature", "0.0", "Yield", "Percent");
            GroupList = new VALVARIAPropertyGroupList(_properties);
        }

        public IEnumerable<IValvariaProperty> Properties
        {
            get { return _properties; }
        }

        public IValvariaPropertyGroupList GroupList { get; private set; }

        public IValvariaProperty Find(string name)
        {
            return _properties.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Adds a property; a null dimension name leaves the value or the parameter without unit.
        /// </summary>
        public VALVARIAProperty Add(string name, string group, string dimension, string format = "0.000",
            string parameterName = null, string parameterDimension = null, string estimationMethod = null)
        {
            VALVARIAProperty property = new VALVARIAProperty
            {
                Name = name,
                GroupName = group,
                Units = dimension == null ? null : _unitTable.FindDimension(dimension),
                ParameterName = parameterName,
                ParameterUnits = parameterDimension == null ? null : _unitTable.FindDimension(parameterDimension),
                EstimationMethod = estimationMethod,
                OutputFormat = format
            };
            _properties.Add(property);
            return property;
        }
    }
}
