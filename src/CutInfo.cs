/*
 * Holds IBP and FBP string lists and, for each BulkProperty, a string-to-string map; the
 * constructor starts every collection empty, never null.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class CutInfo
    {
        public CutInfo()
        {
            propertyOfCuts = new Dictionary<BulkProperty, Dictionary<string, string>>();
            IBP = new List<string>();
            FBP = new List<string>();
        }
        public List<string> IBP { get; set; }
        public List<string> FBP { get; set; }
        
        public Dictionary<BulkProperty, Dictionary<string, string>> propertyOfCuts { get; set; }        
    }
}
