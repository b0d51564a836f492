// Stand-in for the host's assay import types (VALVARIA.UI.Infrastructure): the assay templates,
// the predefined values and the new-assays options.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The file formats an assay can be imported from: the host's own (VALVARIA, TEXTAFAM) and
    /// the partner sources'.
    /// </summary>
    public enum VALVARIAAssayTemplate
    {
        VALVARIA,
        TEXTAFAM,
        Statoil,
        Statoil3,
        Equinor,
        Total,
        TOTAL,
        BP,
        Exxon,
        ExxonMobil,
        Chevron,
        USDOE,
        OGJ,
        JALRALOR,
        Noise1,
        Noise2,
        Belnelia,
        BelneLia
    }

    /// <summary>
    /// Values with a fixed meaning.
    /// </summary>
    public static class VALVARIAPreDefineValue
    {
        /// <summary>
        /// The initial boiling point of a whole crude, C.
        /// </summary>
        public const double IBP = -12345;

        /// <summary>
        /// The final boiling point of a whole crude, C.
        /// </summary>
        public const double FBP = 12345;

        /// <summary>
        /// The cut point above the C4 light ends (normal boiling point of n-pentane), C.
        /// </summary>
        public const double C5 = 36.06;

        /// <summary>
        /// No value.
        /// </summary>
        public const double FEMPTY = double.NaN;

        /// <summary>
        /// The tolerance when comparing cut temperatures, C.
        /// </summary>
        public const double TOL = 0.001;

        /// <summary>
        /// The default width of a data column.
        /// </summary>
        public const double DataColumnWidth = 100.0;
    }

    /// <summary>
    /// Options for the assays an import adds.
    /// </summary>
    public class VALVARIANewAssaysOptions
    {
        /// <summary>
        /// True when the import may take a single assay only.
        /// </summary>
        public bool IsMultiAssaysRestricted { get; set; }
    }
}
