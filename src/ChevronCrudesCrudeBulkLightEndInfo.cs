/*
 * Parse returns a new, empty light-end info object and reads no input data.
 */
namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class ChevronCrudesCrudeBulkLightEndInfo : CrudesCrudeBulkLightEndInfo
    {
        internal static ChevronCrudesCrudeBulkLightEndInfo Parse()
        {
            return new ChevronCrudesCrudeBulkLightEndInfo();
        }
    }
}
