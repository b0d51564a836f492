/*
 * Describes one input cut by unit and boundary strings plus a Component list; two cuts are equal
 * when their FBP and IBP strings match, whatever the other members hold.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class GCInputCut
    {
        public GCInputCut()
        {
            // Empty strings keep Equals and GetHashCode from failing on a fresh instance.
            CompBasis = "";
            Unit = "";
            FBP = "";
            IBP = "";
            TempUnit = "";
            lstOfComponent = new List<Component>();
        }
        public string CompBasis { get; set; }
        public string Unit { get; set; }
        public string FBP { get; set; }
        public string IBP { get; set; }
        public string TempUnit { get; set; }

        public List<Component> lstOfComponent { get; set; }

        public override bool Equals(object obj)
        {
            GCInputCut that = obj as GCInputCut;
            return that != null && this.FBP.Equals(that.FBP) && this.IBP.Equals(that.IBP);
        }

        public override int GetHashCode()
        {
            // FBP "1" with IBP "23" hashes like "12" with "3"; equal cuts still match.
            return (FBP + IBP).GetHashCode();
        }
    }
}
