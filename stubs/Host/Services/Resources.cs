// Stand-in for the host's localization resources (VALVARIA.UI.Infrastructure): the strings this
// module reads, in plain English.
namespace BelneLia.TorroRex.Localization
{
    public static class VALVARIABasicScreensResource
    {
        public static string ColumnHeaderMax { get { return "Max"; } }

        public static string ColumnHeaderMin { get { return "Min"; } }

        public static string ColumnHeaderUnit { get { return "Unit"; } }

        /// <summary>
        /// {0} and {2} are line breaks, {1} the assay source.
        /// </summary>
        public static string ConvertErrorMsg { get { return "The file could not be converted.{0}It is not a {1} assay file of a known layout.{2}"; } }

        public static string DownloadStatus_Completed { get { return "Completed"; } }

        public static string DownloadStatus_InProgress { get { return "In progress"; } }

        public static string DownloadStatus_NotStarted { get { return "Not started"; } }

        public static string Msg_MinValueGreaterThanMaxValue { get { return "The minimum value is greater than the maximum value."; } }

        public static string TextAssayDescription { get { return "Description"; } }

        public static string TextAssayDownloadDate { get { return "Download Date"; } }

        public static string TextAssayLastUpdated { get { return "Last Updated"; } }

        public static string TextAssayName { get { return "Assay Name"; } }

        public static string TextAssayPreviousUpdate { get { return "Previous Update"; } }

        public static string TextAssaySourceName { get { return "Source"; } }

        public static string TextDensity { get { return "Density"; } }

        public static string TextLatinAmarica { get { return "Latin America"; } }

        public static string TextPropertyColumn { get { return "Property"; } }

        public static string TextSulfur { get { return "Sulfur"; } }

        public static string TextTan { get { return "TAN"; } }

        public static string Text_AssayDescDlg_Country { get { return "Country"; } }

        public static string Text_AssayDescDlg_Region { get { return "Region"; } }

        public static string TooltipDensity { get { return "Standard liquid density of the whole crude"; } }

        public static string TooltipSulfur { get { return "Sulfur content of the whole crude"; } }

        public static string TooltipTAN { get { return "Total acid number of the whole crude"; } }
    }

    public static class VALVARIAShellResource
    {
        public static string Shell_ProductName { get { return "VALVARIA"; } }

        public static string TextAllAssaySource { get { return "All Sources"; } }

        public static string TextAllCountries { get { return "All Countries"; } }

        public static string TextAllRegions { get { return "All Regions"; } }
    }
}
