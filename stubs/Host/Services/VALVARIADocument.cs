// Stand-in for the host's document and case manager (VALVARIA.UI.Infrastructure). The host's own
// assay files (the VALVARIA and TEXTAFAM templates) are, in the stand-in, XML files listing
// assays by name: <Assays><Assay Name="..."/></Assays>.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Services
{
    public class VALVARIACaseManager : IValvariaCaseManager
    {
        private readonly IValvariaPropertyList _propertyList;
        private readonly IValvariaUnitTable _unitTable;

        public VALVARIACaseManager(IValvariaPropertyList propertyList, IValvariaUnitTable unitTable)
        {
            _propertyList = propertyList;
            _unitTable = unitTable;
        }

        /// <summary>
        /// A new empty case in the "SI" unit set.
        /// </summary>
        public IValvariaCase NewCase()
        {
            return new VALVARIACase(_propertyList, _unitTable.UnitSets.First(s => s.Name == "SI"));
        }

        public List<string> GetAssayNamesInFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectNodes("/Assays/Assay").Cast<XmlElement>().Select(e => e.GetAttribute("Name")).ToList();
        }

        public List<IValvariaAssay> ImportAssaysFromFile(IValvariaCase acase, string path, List<string> names)
        {
            return GetAssayNamesInFile(path)
                .Where(n => names == null || names.Count == 0 || names.Contains(n))
                .Select(n => acase.CreateAssay(n)).ToList();
        }
    }

    public class VALVARIADocument : IValvariaDocument
    {
        private readonly IValvariaCase _currentCase;

        /// <summary>
        /// A document whose current case is a new case of the case manager.
        /// </summary>
        public VALVARIADocument(IValvariaCaseManager caseManager)
        {
            _currentCase = caseManager.NewCase();
        }

        public IValvariaCase GetCurrentCase()
        {
            return _currentCase;
        }
    }
}
