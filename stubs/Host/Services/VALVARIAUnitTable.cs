// Stand-in for the host's unit table (VALVARIA.UI.Infrastructure): the dimensions the converters
// write, each unit with its conversion to the dimension's base unit (listed first), and the unit
// sets "SI" (the base units) and "Field".
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Services
{
    public class VALVARIAUnitTable : IValvariaUnitTable
    {
        /// <summary>
        /// The density of water at 60 F, kg/m3.
        /// </summary>
        private const double WaterDensity = 999.016;

        private readonly List<VALVARIAUnitDimension> _dimensions;
        private readonly List<IValvariaUnitSet> _unitSets;

        public VALVARIAUnitTable()
        {
            _dimensions = new List<VALVARIAUnitDimension>
            {
                new VALVARIAUnitDimension("Temperature",
                    new VALVARIAUnitValue("C", 1),
                    new VALVARIAUnitValue("F", v => (v - 32) / 1.8, v => v * 1.8 + 32),
                    new VALVARIAUnitValue("K", v => v - 273.15, v => v + 273.15),
                    new VALVARIAUnitValue("R", v => v / 1.8 - 273.15, v => (v + 273.15) * 1.8)),
                new VALVARIAUnitDimension("Standard Density",
                    new VALVARIAUnitValue("kg/m3", 1),
                    new VALVARIAUnitValue("g/cm3", 1000),
                    new VALVARIAUnitValue("g/ml", 1000),
                    new VALVARIAUnitValue("g/l", 1),
                    new VALVARIAUnitValue("kg/l", 1000),
                    new VALVARIAUnitValue("lb/bbl", 0.45359237 / 0.158987294928),
                    new VALVARIAUnitValue("lb/ft3", 16.01846337),
                    new VALVARIAUnitValue("SG_60/60", WaterDensity),
                    new VALVARIAUnitValue("SG", WaterDensity),
                    new VALVARIAUnitValue("API", v => 141.5 / (v + 131.5) * WaterDensity, v => 141.5 / (v / WaterDensity) - 131.5)),
                new VALVARIAUnitDimension("Mass Fraction",
                    new VALVARIAUnitValue("%", 1),
                    new VALVARIAUnitValue("wt %", 1),
                    new VALVARIAUnitValue("wt%", 1),
                    new VALVARIAUnitValue("ppm", 1e-4),
                    new VALVARIAUnitValue("ppmw", 1e-4),
                    new VALVARIAUnitValue("wppm", 1e-4),
                    new VALVARIAUnitValue("mg/kg", 1e-4),
                    new VALVARIAUnitValue("fraction", 100)),
                new VALVARIAUnitDimension("Volume Fraction",
                    new VALVARIAUnitValue("%", 1),
                    new VALVARIAUnitValue("vol %", 1),
                    new VALVARIAUnitValue("vol%", 1),
                    new VALVARIAUnitValue("lv %", 1),
                    new VALVARIAUnitValue("lv%", 1),
                    new VALVARIAUnitValue("ppmv", 1e-4),
                    new VALVARIAUnitValue("fraction", 100)),
                new VALVARIAUnitDimension("Mole Fraction",
                    new VALVARIAUnitValue("%", 1),
                    new VALVARIAUnitValue("mol %", 1),
                    new VALVARIAUnitValue("mol%", 1),
                    new VALVARIAUnitValue("fraction", 100)),
                new VALVARIAUnitDimension("Percent",
                    new VALVARIAUnitValue("%", 1),
                    new VALVARIAUnitValue("fraction", 100)),
                new VALVARIAUnitDimension("Kinematic Viscosity",
                    new VALVARIAUnitValue("cSt", 1),
                    new VALVARIAUnitValue("mm2/s", 1),
                    new VALVARIAUnitValue("m2/s", 1e6)),
                new VALVARIAUnitDimension("Length",
                    new VALVARIAUnitValue("mm", 1),
                    new VALVARIAUnitValue("cm", 10),
                    new VALVARIAUnitValue("m", 1000),
                    new VALVARIAUnitValue("in", 25.4)),
                new VALVARIAUnitDimension("Pressure",
                    new VALVARIAUnitValue("kPa", 1),
                    new VALVARIAUnitValue("psia", 6.894757293168),
                    new VALVARIAUnitValue("psi", 6.894757293168),
                    new VALVARIAUnitValue("bar", 100),
                    new VALVARIAUnitValue("atm", 101.325),
                    new VALVARIAUnitValue("Pa", 0.001),
                    new VALVARIAUnitValue("mmHg", 0.133322387415)),
                new VALVARIAUnitDimension("Acid Number",
                    new VALVARIAUnitValue("mgKOH/g", 1),
                    new VALVARIAUnitValue("mg KOH/g", 1)),
                new VALVARIAUnitDimension("Molecular Weight",
                    new VALVARIAUnitValue("g/mol", 1),
                    new VALVARIAUnitValue("kg/kmol", 1),
                    new VALVARIAUnitValue("lb/lbmol", 1)),
                new VALVARIAUnitDimension("Mass Heating Value",
                    new VALVARIAUnitValue("kJ/kg", 1),
                    new VALVARIAUnitValue("MJ/kg", 1000),
                    new VALVARIAUnitValue("kcal/kg", 4.1868),
                    new VALVARIAUnitValue("Btu/lb", 2.326))
            };
            _unitSets = new List<IValvariaUnitSet>
            {
                new VALVARIAUnitSet("SI", this, new Dictionary<string, string>()),
                new VALVARIAUnitSet("Field", this, new Dictionary<string, string>
                {
                    { "Temperature", "F" },
                    { "Standard Density", "API" },
                    { "Mass Fraction", "wt %" },
                    { "Volume Fraction", "vol %" },
                    { "Mole Fraction", "mol %" },
                    { "Length", "in" },
                    { "Pressure", "psia" },
                    { "Molecular Weight", "lb/lbmol" },
                    { "Mass Heating Value", "Btu/lb" }
                })
            };
        }

        public IValvariaUnitDimension FindDimension(string dimensionName)
        {
            return _dimensions.FirstOrDefault(d => d.Name == dimensionName);
        }

        public IEnumerable<IValvariaUnitSet> UnitSets
        {
            get { return _unitSets; }
        }
    }
}
