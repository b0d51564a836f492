// Stand-in for the host's document, case manager and case (VALVARIA.UI.Infrastructure).
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// How the host runs.
    /// </summary>
    public enum AFAMRUNMODE
    {
        Desktop,
        WebBase
    }

    /// <summary>
    /// A case: the assays the user works on.
    /// </summary>
    public interface IValvariaCase
    {
        IEnumerable<IValvariaAssay> Assays { get; }

        /// <summary>
        /// The assay named name; null when there is none.
        /// </summary>
        IValvariaAssay FindAssay(string name);

        /// <summary>
        /// Adds a new empty assay named name.
        /// </summary>
        IValvariaAssay CreateAssay(string name);

        void RemoveAssay(IValvariaAssay assay);

        /// <summary>
        /// The run mode, an AFAMRUNMODE value.
        /// </summary>
        int GetVALVARIARunMode();

        /// <summary>
        /// Checks out the tracking key of an assay's origin.
        /// </summary>
        void CheckOutTrackingKey(string key);

        IValvariaUnitSet CurrentUnits { get; }
    }

    /// <summary>
    /// The open document.
    /// </summary>
    public interface IValvariaDocument
    {
        IValvariaCase GetCurrentCase();
    }

    /// <summary>
    /// Creates cases and reads the host's own assay files.
    /// </summary>
    public interface IValvariaCaseManager
    {
        IValvariaCase NewCase();

        /// <summary>
        /// The names of the assays in a host assay file.
        /// </summary>
        List<string> GetAssayNamesInFile(string path);

        /// <summary>
        /// Adds the named assays of a host assay file to acase (all of them when names is null
        /// or empty) and returns them.
        /// </summary>
        List<IValvariaAssay> ImportAssaysFromFile(IValvariaCase acase, string path, List<string> names);
    }

    public class VALVARIACase : IValvariaCase
    {
        private readonly IValvariaPropertyList _propertyList;
        private readonly List<IValvariaAssay> _assays = new List<IValvariaAssay>();

        public VALVARIACase(IValvariaPropertyList propertyList, IValvariaUnitSet currentUnits)
        {
            _propertyList = propertyList;
            CurrentUnits = currentUnits;
        }

        public AFAMRUNMODE RunMode { get; set; }

        public IEnumerable<IValvariaAssay> Assays
        {
            get { return _assays; }
        }

        public IValvariaAssay FindAssay(string name)
        {
            return _assays.FirstOrDefault(a => a.Name == name);
        }

        public IValvariaAssay CreateAssay(string name)
        {
            IValvariaAssay assay = new VALVARIAAssay(name, _propertyList);
            _assays.Add(assay);
            return assay;
        }

        public void RemoveAssay(IValvariaAssay assay)
        {
            _assays.Remove(assay);
        }

        public int GetVALVARIARunMode()
        {
            return (int)RunMode;
        }

        /// <summary>
        /// The stand-in tracks no licence keys: the key is accepted.
        /// </summary>
        public void CheckOutTrackingKey(string key)
        {
        }

        public IValvariaUnitSet CurrentUnits { get; private set; }
    }
}
