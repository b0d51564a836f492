// Stand-in for the host's component list (VALVARIA.UI.Infrastructure): the light-end and GC
// components the converters label, each with its normal boiling point.
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Services
{
    public class VALVARIAComponentList : IValvariaComponentList
    {
        private readonly List<IValvariaComponent> _components = new List<IValvariaComponent>
        {
            new VALVARIAComponent("NITROGEN", -195.8),
            new VALVARIAComponent("METHANE", -161.5),
            new VALVARIAComponent("ETHANE", -88.6),
            new VALVARIAComponent("CARBON-DIOXIDE", -78.5),
            new VALVARIAComponent("HYDROGEN-SULFIDE", -60.3),
            new VALVARIAComponent("PROPANE", -42.1),
            new VALVARIAComponent("ISOBUTANE", -11.7),
            new VALVARIAComponent("N-BUTANE", -0.5),
            new VALVARIAComponent("2,2-DIMETHYL-PROPANE", 9.5),
            new VALVARIAComponent("ISOPENTANE", 27.8),
            new VALVARIAComponent("N-PENTANE", 36.1),
            new VALVARIAComponent("CYCLOPENTANE", 49.3),
            new VALVARIAComponent("N-HEXANE", 68.7),
            new VALVARIAComponent("BENZENE", 80.1),
            new VALVARIAComponent("CYCLOHEXANE", 80.7),
            new VALVARIAComponent("TOLUENE", 110.6)
        };

        public IEnumerable<IValvariaComponent> Components
        {
            get { return _components; }
        }

        public IValvariaComponent FindComponent(string name)
        {
            return _components.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
