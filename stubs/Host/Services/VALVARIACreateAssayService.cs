// Stand-in for the host's assay creation service (VALVARIA.UI.Infrastructure).
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Creates assays.
    /// </summary>
    public static class VALVARIACreateAssayService
    {
        /// <summary>
        /// Adds a new empty assay named name to acase.
        /// </summary>
        public static IValvariaAssay CreateAssay(IValvariaCase acase, string name)
        {
            return acase.CreateAssay(name);
        }
    }
}
