/*
 * Reads an assay workbook through FlexCel and writes its crude name, origin and dates, bulk
 * properties, distillation curve, cut yields, cut properties and gas-chromatography compositions
 * into the XmlDocument the caller passes to ProcessFile. ProcessFile opens the workbook, replaces
 * the document with a one-Crude skeleton, then checks the top-left corner of every sheet for a
 * title cell and hands the sheet to the reader for that kind of table. The readers fill instance
 * dictionaries keyed by cleaned cut ranges, by property keys of the form
 * "name|1|unit|2|tempUnit|3|value" and by component labels from the translation tables. A cut
 * counter shared by reference gives each cut range its P-index. After every sheet is read, the
 * ...ForXML writers turn the dictionaries into elements in a fixed order, with GC blocks merged
 * before they are written; all of them work through the xls and doc fields that ProcessFile sets.
 */
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Converts one assay workbook into the crude XML held by the caller's XmlDocument. An instance
    /// keeps its tables between calls; ProcessFile rebuilds most of them, but not _gcMergeMessages.
    /// </summary>
    public class JALRALORLoadAndParse
    {
        /// <summary>
        /// Workbook opened by ProcessFile. Every sheet reader and row collector reads its cells
        /// through this field, so none of them can run before ProcessFile has set it, and each call
        /// of ProcessFile replaces it with a new XlsFile.
        /// </summary>
        XlsFile xls = null;
        /// <summary>
        /// Passed by reference to every GetCellValue call in this class and never read back, so one
        /// shared int serves all reads.
        /// </summary>
        int XF = -1;

        private ExternalAssayProcessor extAssayProc;

        /// <summary>
        /// Distillation-sheet tables, all keyed by cut-point label: translated through
        /// _componentTable for the first rows, raw text after that. They hold the two distillate "%
        /// ON CRUDE" columns, the two cumulative ones and the density. They are filled with Add, so
        /// a label repeated on the sheet throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> _distDISmmTable;
        private Dictionary<string, string> _distDISvvTable;
        private Dictionary<string, string> _distCUMmmTable;
        private Dictionary<string, string> _distCUMvvTable;
        private Dictionary<string, string> _distDensTable;
        /// <summary>
        /// Bulk crude properties from the crude characteristics sheet, keyed by the cleaned
        /// property name followed by the cleaned parameter text. The key later becomes the element
        /// name under BulkProperty.
        /// </summary>
        private Dictionary<string, BulkCrudeProperties> _bulkPropTable;
        /// <summary>
        /// Cut properties. The outer key is "name|1|unit|2|tempUnit|3|parameter", the inner key the
        /// cleaned cut range, the value the raw cell text. Totals from the GC summary and the
        /// density of light-end gas cuts are stored here too.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayCutPropTable;
        /// <summary>
        /// Distribution rows from the distillation section of cut sheets, keyed the other way
        /// round: cut range first, then the row label taken from the yield column.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayCutDistTable;
        /// <summary>
        /// Yields. The outer key is the unit text read from the row, or "% m/m" and "% v/v" for
        /// light-end gas cuts; the inner key is the cut range. ProcessNumberOfCuts declares a cut
        /// only if its range appears in here.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayCutYieldTable;
        /// <summary>
        /// GC compositions from three sources, all with the outer key "range|1|unit|2||3|", where
        /// "Crude" as the range means whole-crude data, and the inner key the component label. This
        /// table is filled from the per-component sheets and wins over the two below when they
        /// share a key.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayGCDataTableFromGCComponents;
        /// <summary>
        /// Filled by GasChromatographySheet from tables of carbon number by group. Labels missing
        /// from _componentTable carry a "_NOTFOUND" suffix.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayGCDataTableFromGCSummary;
        /// <summary>
        /// Filled from the crude characteristics sheet and from cut-sheet rows whose name is a
        /// known component, always on a "% m/m" basis.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _assayGCDataTableFromCuts;
        /// <summary>
        /// Maps each cleaned cut range to its P-index, the running cut number shared across sheets
        /// through wideCutNumber.
        /// </summary>
        private Dictionary<string, int> _assayCutList;
        /// <summary>
        /// The caller's XmlDocument, set by ProcessFile. AppendAttr and every ...ForXML writer
        /// create and attach their nodes through it.
        /// </summary>
        private XmlDocument doc;

        #region Tables Decelarations

        /// <summary>
        /// Maps label text as it appears in the sheets (chemical names in more than one language
        /// and spelling, carbon-number group labels, sulphur species) to one upper-case component
        /// label, and many spellings share a label. Lookups use the default case-sensitive
        /// comparer, which is why case variants are listed separately. A duplicate key would make
        /// this initializer throw as soon as the class is constructed.
        /// </summary>
        Dictionary<string, string> _componentTable = new Dictionary<string, string>
        {
            {"C1","METHANE"},
            {"C2","ETHANE"},
            {"C3","PROPANE"},
            {"IC4","ISOBUTANE"},
            {"NC4","N-BUTANE"},
            {"IC5","ISOPENTANE"},
            {"NC5","N-PENTANE"},
            {"BENZENE","BENZENE"},
            {"HYDROGENSULPHIDE","HYDROGEN-SULFIDE"},
            {"HYDROGENSULPHIDEDissolved","HYDROGEN-SULFIDE"},
            {"nHexane","N-HEXANE"},
            {"5 Napht.","CYCLOPENTANE"},
            {"5 Aromat.","PENTYLENES"},
            {"6 Normal Paraffins","N-HEXANE"},
            {"6 Iso Paraffins","C6-ISOPARAFFINS"},
            {"6 Napht.","C6-NAPHTHENES"},
            {"6 Aromat.","BENZENE"},
            {"7 Normal Paraffins","C7-NPARAFFINS"},
            {"7 Iso Paraffins","C7-ISOPARAFFINS"},
            {"7 Napht.","C7-NAPHTHENES"},
            {"7 Aromat.","TOLUENE"},
            {"8 Normal Paraffins","C8-NPARAFFINS"},
            {"8 Iso Paraffins","C8-ISOPARAFFINS"},
            {"8 Napht.","C8-NAPHTHENES"},
            {"8 Aromat.","8-CARBON-AROMATICS"},
            {"9 Normal Paraffins","C9-NPARAFFINS"},
            {"9 Iso Paraffins","9-CARBON-ISOPARAFFINS"},
            {"9 Napht.","C9-NAPHTHENES"},
            {"9 Aromat.","9-CARBON-AROMATICS"},
            {"10 Normal Paraffins","C10-NPARAFFINS"},
            {"10 Iso Paraffins","10-CARBON-ISOPARAFFINS"},
            {"10 Napht.","C10-NAPHTHENES"},
            {"10 Aromat.","10-CARBON-AROMATICS"},
            {"11 Iso Paraffins","11-CARBON-ISOPARAFFINS"},
            {"11 Napht.","11-CARBON-NAPHTHENES"},
            {"11 Aromat.","11-CARBON-AROMATICS"},
            {"12+ Iso Paraffins","12-CARBON-ISOPARAFFINS"},
            {"12+ Napht.","C12-NAPHTHENES"},
            {"12+ Aromat.","12-CARBON-AROMATICS"},
            {"13 Iso Paraffins","13-CARBON-ISOPARAFFINS"},
            {"13 Napht.","C13-NAPHTHENES"},
            {"13 Aromat.","13-CARBON-AROMATICS"},
            {"14 Iso Paraffins","14-CARBON-ISOPARAFFINS"},
            {"14 Napht.","C14-NAPHTHENES"},
            {"14 Aromat.","14-CARBON-AROMATICS"},
            {"1,1-Metiletilciclopentano","1-METHYL-1-ETHYLCYCLOPENTANE"},
            {"Etano","ETHANE"},
            {"Propano","PROPANE"},
            {"Propilene","PROPYLENE"},
            {"Metanolo","METHANOL"},
            {"Isobutano","ISOBUTANE"},
            {"Butene-1","1-BUTENE"},
            {"n-Butano","N-BUTANE"},
            {"t-Butene-2","TRANS-2-BUTENE"},
            {"2,2-Dimetilpropano","2,2-DIMETHYL-PROPANE"},
            {"c-Butene-2","CIS-2-BUTENE"},
            {"Etanolo","ETHANOL"},
            {"3-Metilbutene-1","3-METHYL-1-BUTENE"},
            {"Isopentano","ISOPENTANE"},
            {"Pentene-1","1-PENTENE"},
            {"2-Metilbutene-1","2-METHYL-1-BUTENE"},
            {"n-Pentano","N-PENTANE"},
            {"Isoprene","2-METHYL-1,3-BUTADIENE"},
            {"t-Pentene-2","TRANS-2-PENTENE"},
            {"3,3-Dimetilbutene-1","3,3-DIMETHYL-1-BUTENE"},
            {"c-Pentene-2","CIS-2-PENTENE"},
            {"2-Metilbutene-2","2-METHYL-2-BUTENE"},
            {"2,2-Dimetilbutano","2,2-DIMETHYL-BUTANE"},
            {"Ciclopentene","CYCLOPENTENE"},
            {"MTBE","METHYL-TERT-BUTYL-ETHER"},
            {"Ciclopentano","CYCLOPENTANE"},
            {"2,3-Dimetilbutano","2,3-DIMETHYL-BUTANE"},
            {"2-Metilpentano","2-METHYL-PENTANE"},
            {"3-Metilpentano","3-METHYL-PENTANE"},
            {"Esene-1","1-HEXENE"},
            {"n-Esano","N-HEXANE"},
            {"2,2-Dimetilpentano","2,2-DIMETHYLPENTANE"},
            {"Metilciclopentano","METHYLCYCLOPENTANE"},
            {"2,4-Dimetilpentano","2,4-DIMETHYLPENTANE"},
            {"2,2,3-Trimetilbutano","2,2,3-TRIMETHYLBUTANE"},
            {"1-Metilciclopentene","1-METHYLCYCLOPENTENE"},
            {"Benzene","BENZENE"},
            {"3,3-Dimetilpentano","3,3-DIMETHYLPENTANE"},
            {"Cicloesano","CYCLOHEXANE"},
            {"2-Metilesano","2-METHYLHEXANE"},
            {"2,3-Dimetilpentano","2,3-DIMETHYLPENTANE"},
            {"1,1-Dimetilciclopentano","1,1-DIMETHYLCYCLOPENTANE"},
            {"3-Metilesano","3-METHYLHEXANE"},
            {"1c,3-Dimetilciclopentano","CIS-1,3-DIMETHYLCYCLOPENTANE"},
            {"1t,3-Dimetilciclopentano","TRANS-1,3-DIMETHYLCYCLOPENTANE"},
            {"3-Etilpentano","3-ETHYLPENTANE"},
            {"1t,2-Dimetilciclopentano","TRANS-1,2-DIMETHYLCYCLOPENTANE"},
            {"Isottano","2,2,4-TRIMETHYLPENTANE"},
            {"Eptene-1","1-HEPTENE"},
            {"n-Eptano","N-HEPTANE"},
            {"1c,2-Dimetilciclopentano","CIS-1,2-DIMETHYLCYCLOPENTANE"},
            {"Metilcicloesano","METHYLCYCLOHEXANE"},
            {"1,1,3-Trimetilciclopentano","1,1,3-TRIMETHYLCYCLOPENTANE"},
            {"Etilciclopentano","ETHYLCYCLOPENTANE"},
            {"2,5-Dimetilesano","2,5-DIMETHYLHEXANE"},
            {"2,4-Dimetilesano","2,4-DIMETHYLHEXANE"},
            {"1c,2t,4-Trimetilciclopentano","1,CIS-2,TRANS-4-TRIMETHYLCYCLOPENTANE"},
            {"3,3-Dimetilesano","3,3-DIMETHYLHEXANE"},
            {"2,3,4-Trimetilpentano","2,3,4-TRIMETHYLPENTANE"},
            {"Toluene","TOLUENE"},
            {"2,3,3-Trimetilpentano","2,3,3-TRIMETHYLPENTANE"},
            {"2,3-Dimetilesano","2,3-DIMETHYLHEXANE"},
            {"2-Metil-3-etilpentano","2-METHYL-3-ETHYLPENTANE"},
            {"1,1,2-trimetilciclopentano","1,1,2-TRIMETHYLCYCLOPENTANE"},
            {"2-Metileptano","2-METHYLHEPTANE"},
            {"4-Metileptano","4-METHYLHEPTANE"},
            {"3,4-Dimetilesano","3,4-DIMETHYLHEXANE"},
            {"1c,2c,4-Trimetilciclopentano","1,CIS-2,CIS-4-TRIMETHYLCYCLOPENTANE"},
            {"1c,3-Dimetilcicloesano","CIS-1,3-DIMETHYLCYCLOHEXANE"},
            {"3-Metileptano","3-METHYLHEPTANE"},
            {"1c,2t,3-Trimetilciclopentano","1,CIS-2,TRANS-3-TRIMETHYLCYCLOPENTANE"},
            {"3-Etilesano","3-ETHYLHEXANE"},
            {"1t,4-Dimetilcicloesano","TRANS-1,4-DIMETHYLCYCLOHEXANE"},
            {"1,1-Dimetilcicloesano","1,1-DIMETHYLCYCLOHEXANE"},
            {"2,2,5-Trimetilesano","2,2,5-TRIMETHYLHEXANE"},
            {"3t-Etilmetilciclopentano","TRANS-1,3-ETHYLMETHYLCYCLOPENTANE"},
            {"Ottene-1","1-OCTENE"},
            {"2t-Etilmetilciclopentano","TRANS-1,2-ETHYLMETHYLCYCLOPENTANE"},
            {"2,2,4-Trimetilesano","2,2,4-TRIMETHYLHEXANE"},
            {"1t,2-Dimetilcicloesano","TRANS-1,2-DIMETHYLCYCLOHEXANE"},
            {"1c,2c,3-Trimetilciclopentano","1,CIS-2,CIS-3-TRIMETHYLCYCLOPENTANE"},
            {"1t,3-Dimetilcicloesano","TRANS-1,3-DIMETHYLCYCLOHEXANE"},
            {"n-Ottano","N-OCTANE"},
            {"1c,4-Dimetilcicloesano","CIS-1,4-DIMETHYLCYCLOHEXANE"},
            {"Isoparaffina C9","9-CARBON-ISOPARAFFINS"},
            {"Isopropilciclopentano","ISOPROPYLCYCLOPENTANE"},
            {"2,4,4-Trimetilesano","2,4,4-TRIMETHYLHEXANE"},
            {"Olefina C9","9-CARBON-OLEFINS"},
            {"Naftene C8","C8-NAPHTHENES"},
            {"2,3,4-Trimetilesano","2,3,4-TRIMETHYLHEXANE"},
            {"2,3,5-Trimetilesano","2,3,5-TRIMETHYLHEXANE"},
            {"1c,2-Dimetilcicloesano","CIS-1,2-DIMETHYLCYCLOHEXANE"},
            {"2,2-Dimetileptano","2,2-DIMETHYLHEPTANE"},
            {"1,1,4-Trimetilcicloesano","1,1,4-TRIMETHYLCYCLOHEXANE"},
            {"2,2,3-Trimetilesano","2,2,3-TRIMETHYLHEXANE"},
            {"2,4-Dimetileptano","2,4-DIMETHYLHEPTANE"},
            {"4,4-Dimetileptano","4,4-DIMETHYLHEPTANE"},
            {"Etilcicloesano","ETHYLCYCLOHEXANE"},
            {"n-Propilciclopentano","N-PROPYLCYCLOPENTANE"},
            {"3,3-Dimetileptano","3,3-DIMETHYLHEPTANE"},
            {"2,6-Dimetileptano","2,6-DIMETHYLHEPTANE"},
            {"1,1,3-Trimetilcicloesano","1,1,3-TRIMETHYLCYCLOHEXANE"},
            {"2,5-Dimetileptano","2,5-DIMETHYLHEPTANE"},
            {"Etilbenzene","ETHYLBENZENE"},
            {"m-Xilene","M-XYLENE"},
            {"p-Xilene","P-XYLENE"},
            {"3,4-Dimetileptano","3,4-DIMETHYLHEPTANE"},
            {"3,5-Dimetileptano","3,5-DIMETHYLHEPTANE"},
            {"2,3-Dimetileptano","2,3-DIMETHYLHEPTANE"},
            {"Nonene-1","1-NONENE"},
            {"4-Etileptano","4-ETHYLHEPTANE"},
            {"4-Metilottano","4-METHYLOCTANE"},
            {"2-Metilottano","ISONONANE"},
            {"3-Metilottano","3-METHYLOCTANE"},
            {"o-Xilene","O-XYLENE"},
            {"1,1,2-Trimetilcicloesano","1,1,2-TRIMETHYLCYCLOHEXANE"},
            {"n-Nonano","N-NONANE"},
            {"Isopropilbenzene","ISOPROPYLBENZENE"},
            {"Isoparaffina C10","10-CARBON-ISOPARAFFINS"},
            {"Isopropilcicloesano","ISOPROPYLCYCLOHEXANE"},
            {"Naftene C10","C10-NAPHTHENES"},
            {"n-Propilbenzene","N-PROPYLBENZENE"},
            {"1-Metil-3-etilbenzene","1-METHYL-3-ETHYLBENZENE"},
            {"1-Metil-4-etilbenzene","1-METHYL-4-ETHYLBENZENE"},
            {"1,3,5-Trimetilbenzene","1,3,5-TRIMETHYLBENZENE"},
            {"1-Metil-2-etilbenzene","1-METHYL-2-ETHYLBENZENE"},
            {"1,2,4-Trimetilbenzene","1,2,4-TRIMETHYLBENZENE"},
            {"Decene-1","1-DECENE"},
            {"sec-Butilbenzene","SEC-BUTYLBENZENE"},
            {"n-Decano","N-DECANE"},
            {"Isoparaffin C11","11-CARBON-ISOPARAFFINS"},
            {"1,2,3-Trimetilbenzene","1,2,3-TRIMETHYLBENZENE"},
            {"Naftene C11","11-CARBON-NAPHTHENES"},
            {"sec-Butilcicloesano","SEC-BUTYLCYCLOHEXANE"},
            {"1-Metil-2-isopropilbenzene","1-METHYL-2-ISOPROPYLBENZENE"},
            {"1,4-Dietilbenzene","1,4-DIETHYLBENZENE"},
            {"n-Undecano","N-UNDECANE"},
            {"1,2,4,5-Tetrametilbenzene","1,2,4,5-TETRAMETHYLBENZENE"},
            {"Isoparaffina C12","12-CARBON-ISOPARAFFINS"},
            {"n-Pentilbenzene","N-PENTYLBENZENE"},
            {"Naftene C12","12-CARBON-NAPHTHENES"},
            {"Naftalene","NAPHTHALENE"},
            {"Aromatico C12","12-CARBON-AROMATICS"},
            {"n-Dodecano","N-DODECANE"},
            {"Isoparaffina C13","13-CARBON-ISOPARAFFINS"},
            {"1-Metilnaftalene","1-METHYLNAPHTHALENE"},
            {"n-Tridecano","N-TRIDECANE"},
            {"n-Tetradecano","N-TETRADECANE"},
            {"Naftene C9","C9-NAPHTHENES"},
            {"Isoparaffina C11","11-CARBON-ISOPARAFFINS"},
            {"1,1-Metiletilcicloesano","1-METHYL-1-ETHYLCYCLOHEXANE"},
            {"2-Metil-4-etilesano","2-METHYL-4-ETHYL-HEXANE"},
            {"2-Metilnonano","ISODECANE"},
            {"3c-Etilmetilciclopentano","CIS-1,3-ETHYLMETHYLCYCLOPENTANE"},
            {"Dimetiletere","DIMETHYL-ETHER"},
            {"Vinilacetilene","VINYLACETYLENE"},
            {"1,2-Butadiene","1,2-BUTADIENE"},
            {"Olefina C5","5-CARBON-OLEFINS"},
            {"1,4-Pentadiene","1,4-PENTADIENE"},
            {"Isopropanolo","ISOPROPANOL"},
            {"Butino-2","BUT-2-YNE"},
            {"t-Butanolo","TERT-BUTANOL"},
            {"1t,3-Pentadiene","TRANS-1,3-PENTADIENE"},
            {"3-Metil-1,2-butadiene","3-METHYL-1,2-BUTADIENE"},
            {"Ciclopentadiene","CYCLOPENTADIENE"},
            {"1c,3-Pentadiene","CIS-1,3-PENTADIENE"},
            {"n-Propanolo","N-PROPANOL"},
            {"4-Metilpentene-1","4-METHYL-1-PENTENE"},
            {"3-Metilpentene-1","3-METHYL-1-PENTENE"},
            {"4-Metil-c-pentene-2","CIS-4-METHYL-2-PENTENE"},
            {"2,3-Dimetilbutene-1","2,3-DIMETHYL-1-BUTENE"},
            {"4-Metil-t-pentene-2","TRANS-4-METHYL-2-PENTENE"},
            {"Olefina C6","6-CARBON-OLEFINS"},
            {"2-Metil-1,4-pentadiene","2-METHYL-1,4-PENTADIENE"},
            {"1,5-Esadiene","1,5-HEXADIENE"},
            {"2-Metilpentene-1","2-METHYL-1-PENTENE"},
            {"1,4-Esadiene","1,4-HEXADIENE"},
            {"2-Etilbutene-1","2-ETHYL-1-BUTENE"},
            {"t-Esene-3","TRANS-3-HEXENE"},
            {"c-Esene-3","CIS-3-HEXENE"},
            {"t-Esene-2","TRANS-2-HEXENE"},
            {"2-Metilpentene-2","2-METHYL-2-PENTENE"},
            {"3-Metilciclopentene","3-METHYLCYCLOPENTENE"},
            {"3-Metil-c-pentene-2","3-METHYL-CIS-2-PENTENE"},
            {"c-Esene-2","CIS-2-HEXENE"},
            {"ETBE","TERT-BUTYL-ETHYL-ETHER"},
            {"3,3-Dimetilpentene-1","3,3-DIMETHYL-1-PENTENE"},
            {"3-Metil-t-pentene-2","3-METHYL-TRANS-2-PENTENE"},
            {"1,3-Esadiene","1,3-HEXADIENE"},
            {"4,4-Dimetil-t-pentene-2","4,4-DIMETHYL-TRANS-2-PENTENE"},
            {"2,3,3-Trimetilbutene-1","2,3,3-TRIMETHYL-1-BUTENE"},
            {"Ciclodiolefina C7  1","C7-CYCLODIOLEFINS"},
            {"Ciclodiolefina C7  2","C7-CYCLODIOLEFINS"},
            {"Olefina C7","7-CARBON-OLEFINS"},
            {"3,4-Dimetilpentene-1","3,4-DIMETHYL-1-PENTENE"},
            {"4,4-Dimetil-c-pentene-2","4,4-DIMETHYL-CIS-2-PENTENE"},
            {"2,4-Dimetilpentene-1","2,4-DIMETHYL-1-PENTENE"},
            {"Diolefina C6  1","C6-DIOLEFINS"},
            {"3-Etilpentene-1","3-ETHYL-1-PENTENE"},
            {"n-Butanolo","N-BUTANOL"},
            {"3-Metilesene-1","3-METHYL-1-HEXENE"},
            {"5-Metilesene-1","5-METHYL-1-HEXENE"},
            {"2-Metil-c-esene-3","2-METHYL-CIS-3-HEXENE"},
            {"2-Metil-t-esene-3","2-METHYL-TRANS-3-HEXENE"},
            {"2-Etil-3-metilbutene-1","2-ETHYL-3-METHYL-1-BUTENE"},
            {"Diolefina C6  2","C6-DIOLEFINS"},
            {"4-Metilesene-1","4-METHYL-1-HEXENE"},
            {"4-Metilesene-2","4-METHYL-2-HEXENE"},
            {"5-Metil-t-esene-2","5-METHYL-TRANS-2-HEXENE"},
            {"TAME","METHYL-TERT-PENTYL-ETHER"},
            {"Cicloesene","CYCLOHEXENE"},
            {"1,6-Eptadiene","1,6-HEPTADIENE"},
            {"3,4-Dimetil-c-pentene-2","3,4-DIMETHYL-CIS-2-PENTENE"},
            {"5-Metil-c-esene-2","5-METHYL-CIS-2-HEXENE"},
            {"2-Metilesene-1","2-METHYL-1-HEXENE"},
            {"2-Etilpentene-1","2-ETHYL-1-PENTENE"},
            {"1,5-Eptadiene","1,5-HEPTADIENE"},
            {"3-Metil-c-esene-3","3-METHYL-CIS-3-HEXENE"},
            {"t-Eptene-3","TRANS-3-HEPTENE"},
            {"c-Eptene-3","CIS-3-HEPTENE"},
            {"2-Metil-2-esene","2-METHYL-2-HEXENE"},
            {"3-Metil-c-esene-2","3-METHYL-CIS-2-HEXENE"},
            {"3-Metil-t-esene-3","3-METHYL-TRANS-3-HEXENE"},
            {"t-Eptene-2","TRANS-2-HEPTENE"},
            {"3-Etilpentene-2","3-ETHYL-2-PENTENE"},
            {"3-Metil-t-esene-2","3-METHYL-TRANS-2-HEXENE"},
            {"c-Eptene-2","CIS-2-HEPTENE"},
            {"2,3-Dimetilpentene-2","2,3-DIMETHYL-2-PENTENE"},
            {"3-Etilciclopentene-2","3-ETHYLCYCLO-2-PENTENE"},
            {"2,2-Dimetilesano","2,2-DIMETHYLHEXANE"},
            {"2,2,3-Trimetilpentano","2,2,3-TRIMETHYLPENTANE"},
            {"1t,2c,3-Trimetilciclopentano","1-TRANS-2,3-TRIMETHYLCYCLOPENTANE"},
            {"Olefina C8","8-CARBON-OLEFINS"},
            {"2-Etilesene-1","2-ETHYL-1-HEXENE"},
            {"3-Metil-3-etilpentano","3-METHYL-3-ETHYLPENTANE"},
            {"1,3-Ottadiene","1,3-OCTADIENE"},
            {"2,6-Dimetileptene-1","2,6-DIMETHYLHEPTENE-1"},
            {"t-Ottene-4","TRANS-OCTENE-4"},
            {"3,5,5-Trimetilesene-1","3,5,5-TRIMETHYLHEXENE-1"},
            {"t-Ottene-3","TRANS-OCTENE-3"},
            {"3,3-Dimetileptene-1","3,3-DIMETHYLHEPTENE-1"},
            {"Ottene-2","CIS-2-OCTENE"},
            {"2,2,3,4-Tetrametilpentano","2,2,3,4-TETRAMETHYLPENTANE"},
            {"2,3,3-Trimetilesene-1","2,3,3-TRIMETHYL-1-HEXENE"},
            {"2t,2-Dimetileptene-3","TRANS-2,2-DIMETHYL-3-HEPTENE"},
            {"1c,3c,5-Trimetilcicloesano","1-CIS-3-CIS-5-TRIMETHYLCYCLOHEXANE"},
            {"2,4-Dimetileptene-1","2,4-DIMETHYL-1-HEPTENE"},
            {"1c,2t,4t-Trimetilcicloesano","CIS-1,TRANS-2,TRANS-4-TRIMETHYLCYCLOHEXANE"},
            {"2-Metilottene-1","2-METHYL-1-OCTENE"},
            {"2-Metilottene-2","2-METHYL-2-OCTENE"},
            {"3-Etileptano","3-ETHYLHEPTANE"},
            {"3,3-Dietilpentano","3,3-DIETHYLPENTANE"},
            {"1c,2t,4c-Trimetilcicloesano","CIS-1,TRANS-2,CIS-4-TRIMETHYLCYCLOHEXANE"},
            {"t-Nonene-2","TRANS-2-NONENE"},
            {"2t-Metilottene-3","TRANS-2-METHYL-3-OCTENE"},
            {"Isobutilciclopentano","ISOBUTYLCYCLOPENTANE"},
            {"7t-Metilottene-3","TRANS-7-METHYL-3-OCTENE"},
            {"c-Nonene-2","CIS-2-NONENE"},
            {"t-Nonene-3","TRANS-3-NONENE"},
            {"3,7-Dimetilottene-1","3,7-DIMETHYL-1-OCTENE"},
            {"2t,2,5,5-Tetrametilesene-3","2T,2,5,5-TETRAMETHYLHEXENE-3"},
            {"c-Nonene-3","CIS-3-NONENE"},
            {"2,2-Dimetilottano","2,2-DIMETHYLOCTANE"},

            {"2,4-Dimetilottano","2,4-DIMETHYLOCTANE"},
            {"2,6-Dimetilottano","2,6-DIMETHYLOCTANE"},
            {"2,5-Dimetilottano","2,5-DIMETHYLOCTANE"},
            {"n-Butilciclopentano","1-BUTYLCYCLOPENTANE"},
            {"3,3-Dimetilottano","3,3-DIMETHYLOCTANE"},
            {"3,6-Dimetilottano","3,6-DIMETHYLOCTANE"},
            {"3-Metil-5-etileptano","3-METHYL-5-ETHYLHEPTANE"},
            {"2,3-Dimetilottano","2,3-DIMETHYLOCTANE"},
            {"5-Metilnonano","5-METHYLNONANE"},
            {"3-Etilottano","3-ETHYLOCTANE"},
            {"3-Metilnonano","3-METHYLNONANE"},
            {"3-Etil-2-metileptene-2","3-ETHYL-2-METHYL-2-HEPTENE"},
            {"Isobutilcicloesano","ISOBUTYLCYCLOHEXANE"},
            {"2,3-Dimetilottene-2","2,3-DIMETHYL-2-OCTENE"},
            {"Isobutilbenzene","1-ISOBUTYLBENZENE"},
            {"1t-Metil-2n-propilcicloesano","TRANS-1-METHYL-2N-PROPYLCYCLOHEXANE"},
            {"1-Metil-3-isopropilbenzene","1-METHYL-3-ISOPROPYLBENZENE"},
            {"1-Metil-4-isopropilbenzene","1-METHYL-4-ISOPROPYLBENZENE"},
            {"2,3-Diidroindene","2,3-DIHYDROINDENE"},
            {"3-Etilnonano","3-ETHYLNONANE"},
            {"1,3-Dietilbenzene","M-DIETHYLBENZENE"},
            {"1-Metil-4n-propilbenzene","1-METHYL-4N-PROPYLBENZENE"},
            {"1-Metil-3n-propilbenzene","1-METHYL-3N-PROPYLBENZENE"},
            {"n-Butilbenzene","1-BUTYLBENZENE"},
            {"1,3-Dimetil-5-etilbenzene","1,3-DIMETHYL-5-ETHYLBENZENE"},
            {"1,2-Dietilbenzene","1,2-DIETHYLBENZENE"},
            {"t-Decaidronaftalene","NAPHTHALENE"},
            {"1-Metil-2n-propilbenzene","1-METHYL-2N-PROPYLBENZENE"},
            {"1,4-Dimetil-2-etilbenzene","1,4-DIMETHYL-2-ETHYLBENZENE"},
            {"1,3-Dimetil-4-etilbenzene","1,3-DIMETHYL-4-ETHYLBENZENE"},
            {"1,2-Dimetil-4-etilbenzene","1,2-DIMETHYL-4-ETHYLBENZENE"},
            {"1,3-Dimetil-2-etilbenzene","1,3-DIMETHYL-2-ETHYLBENZENE"},
            {"1-Metil-4t-butilbenzene","1-BUTYL-4-METHYLBENZENE"},
            {"1,2-Dimetil-3-etilbenzene","1,2-DIMETHYL-3-ETHYLBENZENE"},
            {"1-Etil-2-isopropilbenzene","1-ETHYL-2-ISOPROPYLBENZENE"},
            {"1-Etil-4-isopropilbenzene","1-ETHYL-4-ISOPROPYLBENZENE"},
            {"1,2,3,5-Tetrametilbenzene","1,2,3,5-TETRAMETHYLBENZENE"},
            {"1ter-Butil-2-metilbenzene","1-TER-BUTYL-2-METHYLBENZENE"},
            {"5-Metilindano","5-METHYLINDAN"},
            {"4-Metilindano","4-METHYLINDAN"},
            {"1-Etil-2n-propilbenzene","1-ETHYL-2N-PROPYLBENZENE"},
            {"2-Metilindano","2-METHYLINDAN"},
            {"1-Metil-3n-butilbenzene","1-METHYL-3N-BUTYLBENZENE"},
            {"1,3-Diisopropilbenzene","1,3-DIISOPROPYLBENZENE"},
            {"s-Pentilbenzene","SEC-PENTYLBENZENE"},
            {"1,2-Diisopropilbenzene","1,2-DIISOPROPYLBENZENE"},
            {"1-Metil-2n-butilbenzene","1-METHYL-2N-BUTYLBENZENE"},
            {"1,4-Diisopropilbenzene","1,4-DIISOPROPYLBENZENE"},
            {"1,2,3,4-Tetraidronaftalene","TETRALIN"},
            {"1,3-Dinormalpropilbenzene","1,3-DINORMALPROPYLBENZENE"},
            {"1,3,5-Trietilbenzene","1,3,5-TRIETHYLBENZENE"},
            {"1ter-Butil-4-etilbenzene","1-TERT-BUTYL-4-ETHYLBENZENE"},
            {"1,2,4-Trietilbenzene","1,2,4-TRIETHYLBENZENE"},
            {"1-Metil-4n-pentilbenzene","1-METHYL-4N-PENTILBENZENE"},
            {"n-Esilbenzene","N-HEXYLBENZENE"},
            {"Pentametilbenzene","PENTAMETHYLBENZENE"},
            {"2-Metilnaftalene","2-METHYLNAPHTHALENE"},
            {"Non calibrati","UNCALIBRATED"},
            {"1,1-Methylethylcyclopentane","1-METHYL-1-ETHYLCYCLOPENTANE"},
            {"Ethane","ETHANE"},
            {"Propane","PROPANE"},
            {"Propylene","PROPYLENE"},
            {"Methanol","METHANOL"},
            {"Isobutane","ISOBUTANE"},
            {"n-Butane","N-BUTANE"},
            {"2,2-Dimethylpropane","2,2-DIMETHYL-PROPANE"},
            {"Ethanol","ETHANOL"},
            {"3-methylbutene-1","3-METHYL-1-BUTENE"},
            {"Isopentane","ISOPENTANE"},
            {"2-Methylbutene-1","2-METHYL-1-BUTENE"},
            {"n-Pentane","N-PENTANE"},
            {"3,3-Dimethylbutene-1","3,3-DIMETHYL-1-BUTENE"},
            {"2-methylbutene-2","2-METHYL-2-BUTENE"},
            {"2,2-Dimethylbutane","2,2-DIMETHYL-BUTANE"},
            {"cyclopentene","CYCLOPENTENE"},
            {"Cyclopentane","CYCLOPENTANE"},
            {"2,3-Dimethylbutane","2,3-DIMETHYL-BUTANE"},
            {"2-Methylpentane","2-METHYL-PENTANE"},
            {"3-Methylpentane","3-METHYL-PENTANE"},
            {"Hexene-1","1-HEXENE"},
            {"n-Hexane","N-HEXANE"},
            {"2,2-Dimethylpentane","2,2-DIMETHYLPENTANE"},
            {"Methylcyclopentane","METHYLCYCLOPENTANE"},
            {"2,4-Dimethylpentane","2,4-DIMETHYLPENTANE"},
            {"2,2,3-Trimethylbutane","2,2,3-TRIMETHYLBUTANE"},
            {"1-methylcyclopentene","1-METHYLCYCLOPENTENE"},
            {"3,3-Dimethylpentane","3,3-DIMETHYLPENTANE"},
            {"Cyclohexane","CYCLOHEXANE"},
            {"2-Methylhexane","2-METHYLHEXANE"},
            {"2,3-Dimethylpentane","2,3-DIMETHYLPENTANE"},
            {"1,1-Dimethylcyclopentane","1,1-DIMETHYLCYCLOPENTANE"},
            {"3-Methylhexane","3-METHYLHEXANE"},
            {"1c,3-Dimethylcyclopentane","CIS-1,3-DIMETHYLCYCLOPENTANE"},
            {"cis-1,3-Dimethylcyclopentane","CIS-1,3-DIMETHYLCYCLOPENTANE"},
            {"1t,3-Dimethylcyclopentane","TRANS-1,3-DIMETHYLCYCLOPENTANE"},
            {"trans-1,3-Dimethylcyclopentane","TRANS-1,3-DIMETHYLCYCLOPENTANE"},
            {"3-Ethylpentane","3-ETHYLPENTANE"},
            {"1t,2-Dimethylcyclopentane","TRANS-1,2-DIMETHYLCYCLOPENTANE"},
            {"trans-1,2-Dimethylcyclopentane","TRANS-1,2-DIMETHYLCYCLOPENTANE"},
            {"Isoctane","2,2,4-TRIMETHYLPENTANE"},
            {"2,2,4-Trimethylpentane","2,2,4-TRIMETHYLPENTANE"},
            {"Heptene-1","1-HEPTENE"},
            {"n-Heptane","N-HEPTANE"},
            {"1c,2-Dimethylcyclopentane","CIS-1,2-DIMETHYLCYCLOPENTANE"},
            {"Methylcyclohexane","METHYLCYCLOHEXANE"},
            {"1,1,3-Trimethylcyclopentane","1,1,3-TRIMETHYLCYCLOPENTANE"},
            {"Ethylcyclopentane","ETHYLCYCLOPENTANE"},
            {"2,5-Dimethylhexane","2,5-DIMETHYLHEXANE"},
            {"2,4-Dimethylhexane","2,4-DIMETHYLHEXANE"},
            {"1c,2t,4-Trimethylcyclopentane","1,CIS-2,TRANS-4-TRIMETHYLCYCLOPENTANE"},
            {"1,trans-2,cis-4-Trimethylcyclopentane","1,CIS-2,TRANS-4-TRIMETHYLCYCLOPENTANE"},
            {"3,3-Dimethylhexane","3,3-DIMETHYLHEXANE"},
            {"2,3,4-Trimethylpentane","2,3,4-TRIMETHYLPENTANE"},
            {"2,3,3-Trimethylpentane","2,3,3-TRIMETHYLPENTANE"},
            {"2,3-Dimethylhexane","2,3-DIMETHYLHEXANE"},
            {"2-Methyl-3-ethylpentane","2-METHYL-3-ETHYLPENTANE"},
            {"1,1,2-Trimethylcyclopentane","1,1,2-TRIMETHYLCYCLOPENTANE"},
            {"2-Methylheptane","2-METHYLHEPTANE"},
            {"4-Methylheptane","4-METHYLHEPTANE"},
            {"3,4-Dimethylhexane","3,4-DIMETHYLHEXANE"},
            {"1c,2c,4-Trimethylcyclopentane","1,CIS-2,CIS-4-TRIMETHYLCYCLOPENTANE"},
            {"1c,3-Dimethylcyclohexane","CIS-1,3-DIMETHYLCYCLOHEXANE"},
            {"cis-1,3-Dimethylcyclohexane","CIS-1,3-DIMETHYLCYCLOHEXANE"},
            {"3-Methylheptane","3-METHYLHEPTANE"},
            {"1c,2t,3-Trimethylcyclopentane","1,CIS-2,TRANS-3-TRIMETHYLCYCLOPENTANE"},
            {"3-Ethylhexane","3-ETHYLHEXANE"},
            {"1t,4-Dimethylcyclohexane","TRANS-1,4-DIMETHYLCYCLOHEXANE"},
            {"1,1-Dimethylcyclohexane","1,1-DIMETHYLCYCLOHEXANE"},
            {"2,2,5-Trimethylhexane","2,2,5-TRIMETHYLHEXANE"},
            {"3t-Ethylmethylcyclopentane","TRANS-1,3-ETHYLMETHYLCYCLOPENTANE"},
            {"octene-1","1-OCTENE"},
            {"2t-Ethylmethylcyclopentane","TRANS-1,2-ETHYLMETHYLCYCLOPENTANE"},
            {"trans-1,2-Ethylmethylcyclopentane","TRANS-1,2-ETHYLMETHYLCYCLOPENTANE"},
            {"2,2,4-Trimethylhexane","2,2,4-TRIMETHYLHEXANE"},
            {"1t,2-Dimethylcyclohexane","TRANS-1,2-DIMETHYLCYCLOHEXANE"},
            {"trans-1,2-Dimethylcyclohexane","TRANS-1,2-DIMETHYLCYCLOHEXANE"},
            {"1c,2c,3-Trimethylcyclopentane","1,CIS-2,CIS-3-TRIMETHYLCYCLOPENTANE"},
            {"1t,3-Dimethylcyclohexane","TRANS-1,3-DIMETHYLCYCLOHEXANE"},
            {"n-Octane","N-OCTANE"},
            {"1c,4-Dimethylcyclohexane","CIS-1,4-DIMETHYLCYCLOHEXANE"},
            {"Isoparaffin C9","9-CARBON-ISOPARAFFINS"},
            {"Isopropylcyclopentane","ISOPROPYLCYCLOPENTANE"},
            {"i-Propylcyclopentane","ISOPROPYLCYCLOPENTANE"},
            {"2,4,4-Trimethylhexane","2,4,4-TRIMETHYLHEXANE"},
            {"Olefin C9","9-CARBON-OLEFINS"},
            {"naphthene C8","C8-NAPHTHENES"},
            {"Naphthene C8","C8-NAPHTHENES"},
            {"2,3,4-Trimethylhexane","2,3,4-TRIMETHYLHEXANE"},
            {"2,3,5-Trimethylhexane","2,3,5-TRIMETHYLHEXANE"},
            {"1c,2-Dimethylcyclohexane","CIS-1,2-DIMETHYLCYCLOHEXANE"},
            {"2,2-DimethylHeptane","2,2-DIMETHYLHEPTANE"},
            {"2,2-Dimethylheptane","2,2-DIMETHYLHEPTANE"},
            {"1,1,4-Trimethylcyclohexane","1,1,4-TRIMETHYLCYCLOHEXANE"},
            {"2,2,3-Trimethylhexane","2,2,3-TRIMETHYLHEXANE"},
            {"2,4-DimethylHeptane","2,4-DIMETHYLHEPTANE"},
            {"2,4-Dimethylheptane","2,4-DIMETHYLHEPTANE"},
            {"4,4-DimethylHeptane","4,4-DIMETHYLHEPTANE"},
            {"4,4-Dimethylheptane","4,4-DIMETHYLHEPTANE"},
            {"Ethylcyclohexane","ETHYLCYCLOHEXANE"},
            {"n-Propylcyclopentane","N-PROPYLCYCLOPENTANE"},
            {"3,3-Dimethylheptane","3,3-DIMETHYLHEPTANE"},
            {"2,6-Dimethylheptane","2,6-DIMETHYLHEPTANE"},
            {"1,1,3-Trimethylcyclohexane","1,1,3-TRIMETHYLCYCLOHEXANE"},
            {"2,5-Dimethylheptane","2,5-DIMETHYLHEPTANE"},
            {"Ethylbenzene","ETHYLBENZENE"},
            {"m-Xylene","M-XYLENE"},
            {"p-Xylene","P-XYLENE"},
            {"1,2-Dimethylbenzene","O-XYLENE"},
            {"1,3-Dimethylbenzene","M-XYLENE"},
            {"1,4-Dimethylbenzene","P-XYLENE"},
            {"3,4-Dimethylheptane","3,4-DIMETHYLHEPTANE"},
            {"3,5-Dimethylheptane","3,5-DIMETHYLHEPTANE"},
            {"2,3-Dimethylheptane","2,3-DIMETHYLHEPTANE"},
            {"4-Ethylheptane","4-ETHYLHEPTANE"},
            {"4-Methyloctane","4-METHYLOCTANE"},
            {"2-Methyloctane","ISONONANE"},
            {"3-Methyloctane","3-METHYLOCTANE"},
            {"o-Xylene","O-XYLENE"},
            {"1,1,2-Trimethylcyclohexane","1,1,2-TRIMETHYLCYCLOHEXANE"},
            {"n-Nonane","N-NONANE"},
            {"Isopropylbenzene","ISOPROPYLBENZENE"},
            {"i-Propylbenzene","ISOPROPYLBENZENE"},
            {"Isoparaffin C10","10-CARBON-ISOPARAFFINS"},
            {"Isopropylcyclohexane","ISOPROPYLCYCLOHEXANE"},
            {"i-Propylcyclohexane","ISOPROPYLCYCLOHEXANE"},
            {"Naphthene C10","C10-NAPHTHENES"},
            {"n-Propylbenzene","N-PROPYLBENZENE"},
            {"1-Methyl-3-ethylbenzene","1-METHYL-3-ETHYLBENZENE"},
            {"1-Methyl-4-ethylbenzene","1-METHYL-4-ETHYLBENZENE"},
            {"1-Methyl-2-ethylbenzene","1-METHYL-2-ETHYLBENZENE"},
            {"1,2-Methylethylbenzene","1-METHYL-3-ETHYLBENZENE"},
            {"1,3-Methylethylbenzene","1-METHYL-4-ETHYLBENZENE"},
            {"1,4-Methylethylbenzene","1-METHYL-2-ETHYLBENZENE"},
            {"1,3,5-Trimethylbenzene","1,3,5-TRIMETHYLBENZENE"},
            {"1,2,4-Trimethylbenzene","1,2,4-TRIMETHYLBENZENE"},
            {"sec-Butylbenzene","SEC-BUTYLBENZENE"},
            {"n-Decane","N-DECANE"},
            {"1,2,3-Trimethylbenzene","1,2,3-TRIMETHYLBENZENE"},
            {"Naphthene C11","11-CARBON-NAPHTHENES"},
            {"sec-Butylcyclohexane","SEC-BUTYLCYCLOHEXANE"},
            {"1-Methyl-2-isopropylbenzene","1-METHYL-2-ISOPROPYLBENZENE"},
            {"1,4-Diethylbenzene","1,4-DIETHYLBENZENE"},
            {"n-Undecane","N-UNDECANE"},
            {"n-undecane","N-UNDECANE"},
            {"1,2,4,5-Tetramethylbenzene","1,2,4,5-TETRAMETHYLBENZENE"},
            {"Isoparaffin C12","12-CARBON-ISOPARAFFINS"},
            {"Naphthene C12","12-CARBON-NAPHTHENES"},
            {"Aromatic C12","12-CARBON-AROMATICS"},
            {"n-Dodecane","N-DODECANE"},
            {"Isoparaffin C13","13-CARBON-ISOPARAFFINS"},
            {"1-Methylnaftalene","1-METHYLNAPHTHALENE"},
            {"n-Tridecane","N-TRIDECANE"},
            {"n-Tetradecane","N-TETRADECANE"},
            {"Naphthene C9","C9-NAPHTHENES"},
            {"1,1-Methylethylcyclohexane","1-METHYL-1-ETHYLCYCLOHEXANE"},
            {"2-Methyl-4-ethylhexane","2-METHYL-4-ETHYL-HEXANE"},
            {"2-Methylnonane","ISODECANE"},
            {"3c-Ethylmethylcyclopentane","CIS-1,3-ETHYLMETHYLCYCLOPENTANE"},
            {"cis-1,3-Ethylmethylcyclopentane","CIS-1,3-ETHYLMETHYLCYCLOPENTANE"},
            {"Styrene","2-PHENYLBUTENE-1"},
            {"n-Pentylbenzene","N-PENTYLBENZENE"},
            {"Dimethyl ether","DIMETHYL-ETHER"},
            {"Vinylacetylene","VINYLACETYLENE"},
            {"Olefin C5","5-CARBON-OLEFINS"},
            {"Isopropanol","ISOPROPANOL"},
            {"But-2-yne","BUT-2-YNE"},
            {"t-butanol","TERT-BUTANOL"},
            {"3-methyl-1,2-butadiene","3-METHYL-1,2-BUTADIENE"},
            {"cyclopentadiene","CYCLOPENTADIENE"},
            {"n-propanol","N-PROPANOL"},
            {"4-methylpentene-1","4-METHYL-1-PENTENE"},
            {"3-methylpentene-1","3-METHYL-1-PENTENE"},
            {"4-methyl-c-pentene-2","CIS-4-METHYL-2-PENTENE"},
            {"2,3-Dimethylbutene-1","2,3-DIMETHYL-1-BUTENE"},
            {"4-methyl-t-pentene-2","TRANS-4-METHYL-2-PENTENE"},
            {"Olefin C6","6-CARBON-OLEFINS"},
            {"2-methyl-1,4-pentadiene","2-METHYL-1,4-PENTADIENE"},
            {"1,5-Hexadiene","1,5-HEXADIENE"},
            {"2-methylpentene-1","2-METHYL-1-PENTENE"},
            {"1,4-Hexadiene","1,4-HEXADIENE"},
            {"2-ethylbutene-1","2-ETHYL-1-BUTENE"},
            {"t-Hexene-3","TRANS-3-HEXENE"},
            {"c-Hexene-3","CIS-3-HEXENE"},
            {"t-Hexene-2","TRANS-2-HEXENE"},
            {"2-methylpentene-2","2-METHYL-2-PENTENE"},
            {"3-methylcyclopentene","3-METHYLCYCLOPENTENE"},
            {"3-methyl-c-pentene-2","3-METHYL-CIS-2-PENTENE"},
            {"c-Hexene-2","CIS-2-HEXENE"},
            {"3,3-Dimethylpentene-1","3,3-DIMETHYL-1-PENTENE"},
            {"3-methyl-t-pentene-2","3-METHYL-TRANS-2-PENTENE"},
            {"1,3-Hexadiene","1,3-HEXADIENE"},
            {"4,4-Dimethyl-t-pentene-2","4,4-DIMETHYL-TRANS-2-PENTENE"},
            {"2,3,3-Trimethylbutene-1","2,3,3-TRIMETHYL-1-BUTENE"},
            {"cyclodiOlefin C7  1","C7-CYCLODIOLEFINS"},
            {"cyclodiOlefin C7  2","C7-CYCLODIOLEFINS"},
            {"Olefin C7","7-CARBON-OLEFINS"},
            {"3,4-Dimethylpentene-1","3,4-DIMETHYL-1-PENTENE"},
            {"4,4-Dimethyl-c-pentene-2","4,4-DIMETHYL-CIS-2-PENTENE"},
            {"2,4-Dimethylpentene-1","2,4-DIMETHYL-1-PENTENE"},
            {"DiOlefin C6  1","C6-DIOLEFINS"},
            {"3-ethylpentene-1","3-ETHYL-1-PENTENE"},
            {"n-butanol","N-BUTANOL"},
            {"3-methylHexene-1","3-METHYL-1-HEXENE"},
            {"5-methylHexene-1","5-METHYL-1-HEXENE"},
            {"2-methyl-c-Hexene-3","2-METHYL-CIS-3-HEXENE"},
            {"2-methyl-t-Hexene-3","2-METHYL-TRANS-3-HEXENE"},
            {"2-ethyl-3-methylbutene-1","2-ETHYL-3-METHYL-1-BUTENE"},
            {"DiOlefin C6  2","C6-DIOLEFINS"},
            {"4-methylHexene-1","4-METHYL-1-HEXENE"},
            {"4-methylHexene-2","4-METHYL-2-HEXENE"},
            {"5-methyl-t-Hexene-2","5-METHYL-TRANS-2-HEXENE"},
            {"cycloHexene","CYCLOHEXENE"},
            {"1,6-Heptadiene","1,6-HEPTADIENE"},
            {"3,4-Dimethyl-c-pentene-2","3,4-DIMETHYL-CIS-2-PENTENE"},
            {"5-methyl-c-Hexene-2","5-METHYL-CIS-2-HEXENE"},
            {"2-methylHexene-1","2-METHYL-1-HEXENE"},
            {"2-ethylpentene-1","2-ETHYL-1-PENTENE"},
            {"1,5-Heptadiene","1,5-HEPTADIENE"},
            {"3-methyl-c-Hexene-3","3-METHYL-CIS-3-HEXENE"},
            {"t-Heptene-3","TRANS-3-HEPTENE"},
            {"c-Heptene-3","CIS-3-HEPTENE"},
            {"2-methyl-2-Hexene","2-METHYL-2-HEXENE"},
            {"3-methyl-c-Hexene-2","3-METHYL-CIS-2-HEXENE"},
            {"3-methyl-t-Hexene-3","3-METHYL-TRANS-3-HEXENE"},
            {"t-Heptene-2","TRANS-2-HEPTENE"},
            {"3-ethylpentene-2","3-ETHYL-2-PENTENE"},
            {"3-methyl-t-Hexene-2","3-METHYL-TRANS-2-HEXENE"},
            {"c-Heptene-2","CIS-2-HEPTENE"},
            {"2,3-Dimethylpentene-2","2,3-DIMETHYL-2-PENTENE"},
            {"3-ethylcyclopentene-2","3-ETHYLCYCLO-2-PENTENE"},
            {"2,2-Dimethylhexane","2,2-DIMETHYLHEXANE"},
            {"2,2,3-Trimethylpentane","2,2,3-TRIMETHYLPENTANE"},
            {"1t,2c,3-Trimethylcyclopentane","1-TRANS-2,3-TRIMETHYLCYCLOPENTANE"},
            {"Olefin C8","8-CARBON-OLEFINS"},
            {"2-ethylHexene-1","2-ETHYL-1-HEXENE"},
            {"3-Methyl-3-ethylpentane","3-METHYL-3-ETHYLPENTANE"},
            {"1,3-Octadiene","1,3-OCTADIENE"},
            {"2,6-DimethylHeptene-1","2,6-DIMETHYLHEPTENE-1"},
            {"t-octene-4","TRANS-OCTENE-4"},
            {"3,5,5-TrimethylHexene-1","3,5,5-TRIMETHYLHEXENE-1"},
            {"t-octene-3","TRANS-OCTENE-3"},
            {"3,3-DimethylHeptene-1","3,3-DIMETHYLHEPTENE-1"},
            {"octene-2","CIS-2-OCTENE"},
            {"2,2,3,4-Tetramethylpentane","2,2,3,4-TETRAMETHYLPENTANE"},
            {"2,3,3-TrimethylHexene-1","2,3,3-TRIMETHYL-1-HEXENE"},
            {"2t,2-DimethylHeptene-3","TRANS-2,2-DIMETHYL-3-HEPTENE"},
            {"1c,3c,5-Trimethylcyclohexane","1-CIS-3-CIS-5-TRIMETHYLCYCLOHEXANE"},
            {"1c,2t,3-Trimethylcyclohexane","1,CIS-2,TRANS-3-TRIMETHYLCYCLOHEXANE"},
            {"2,4-DimethylHeptene-1","2,4-DIMETHYL-1-HEPTENE"},
            {"1c,2t,4t-Trimethylcyclohexane","CIS-1,TRANS-2,TRANS-4-TRIMETHYLCYCLOHEXANE"},
            {"2-methyloctene-1","2-METHYL-1-OCTENE"},
            {"2-methyloctene-2","2-METHYL-2-OCTENE"},
            {"3-Ethylheptane","3-ETHYLHEPTANE"},
            {"3,3-Diethylpentane","3,3-DIETHYLPENTANE"},
            {"1c,2t,4c-Trimethylcyclohexane","CIS-1,TRANS-2,CIS-4-TRIMETHYLCYCLOHEXANE"},
            {"2t-methyloctene-3","TRANS-2-METHYL-3-OCTENE"},
            {"Isobutylcyclopentane","ISOBUTYLCYCLOPENTANE"},
            {"7t-Methyloctene-3","TRANS-7-METHYL-3-OCTENE"},
            {"3,7-Dimethyloctene-1","3,7-DIMETHYL-1-OCTENE"},
            {"2t,2,5,5-TetramethylHexene-3","2T,2,5,5-TETRAMETHYLHEXENE-3"},

            {"2,2-Dimethyloctane","2,2-DIMETHYLOCTANE"},
            {"2,4-Dimethyloctane","2,4-DIMETHYLOCTANE"},
            {"2,6-Dimethyloctane","2,6-DIMETHYLOCTANE"},
            {"2,5-Dimethyloctane","2,5-DIMETHYLOCTANE"},
            {"n-Butylcyclopentane","1-BUTYLCYCLOPENTANE"},
            {"3,3-Dimethyloctane","3,3-DIMETHYLOCTANE"},
            {"3,6-Dimethyloctane","3,6-DIMETHYLOCTANE"},
            {"3-Methyl-5-ethylHeptane","3-METHYL-5-ETHYLHEPTANE"},
            {"3-Methyl-5-ethylheptane","3-METHYL-5-ETHYLHEPTANE"},
            {"3-Methyl-5-Ethylheptane","3-METHYL-5-ETHYLHEPTANE"},
            {"2,3-Dimethyloctane","2,3-DIMETHYLOCTANE"},
            {"5-Methylnonane","5-METHYLNONANE"},
            {"3-Ethyloctane","3-ETHYLOCTANE"},
            {"3-Methylnonane","3-METHYLNONANE"},
            {"3-Ethyl-2-methylHeptene-2","3-ETHYL-2-METHYL-2-HEPTENE"},
            {"Isobutylcyclohexane","ISOBUTYLCYCLOHEXANE"},
            {"2,3-Dimethyloctene-2","2,3-DIMETHYL-2-OCTENE"},
            {"Isobutylbenzene","1-ISOBUTYLBENZENE"},
            {"i-Butylbenzene","1-ISOBUTYLBENZENE"},
            {"1t-methyl-2n-propylcyclohexane","TRANS-1-METHYL-2N-PROPYLCYCLOHEXANE"},
            {"1-Methyl-3-isopropylbenzene","1-METHYL-3-ISOPROPYLBENZENE"},
            {"1-Methyl-4-isopropylbenzene","1-METHYL-4-ISOPROPYLBENZENE"},
            {"1,3-Methyl-i-Propylbenzene","1-METHYL-3-ISOPROPYLBENZENE"},
            {"1,4-Methyl-i-Propylbenzene","1-METHYL-4-ISOPROPYLBENZENE"},
            {"3-Ethylnonane","3-ETHYLNONANE"},
            {"1,3-Diethylbenzene","M-DIETHYLBENZENE"},
            {"1-Methyl-4n-propylbenzene","1-METHYL-4N-PROPYLBENZENE"},
            {"1-Methyl-3n-propylbenzene","1-METHYL-3N-PROPYLBENZENE"},
            {"n-Butylbenzene","1-BUTYLBENZENE"},
            {"1,3-Dimethyl-5-ethylbenzene","1,3-DIMETHYL-5-ETHYLBENZENE"},
            {"1,2-Diethylbenzene","1,2-DIETHYLBENZENE"},
            {"1-Methyl-2n-propylbenzene","1-METHYL-2N-PROPYLBENZENE"},
            {"1,2-Methyl-n-Propylbenzene","1-METHYL-2N-PROPYLBENZENE"},
            {"1,4-Dimethyl-2-ethylbenzene","1,4-DIMETHYL-2-ETHYLBENZENE"},
            {"1,3-Dimethyl-4-ethylbenzene","1,3-DIMETHYL-4-ETHYLBENZENE"},
            {"1,2-Dimethyl-4-ethylbenzene","1,2-DIMETHYL-4-ETHYLBENZENE"},
            {"1,3-Dimethyl-2-ethylbenzene","1,3-DIMETHYL-2-ETHYLBENZENE"},
            {"1-Methyl-4t-butylbenzene","1-BUTYL-4-METHYLBENZENE"},
            {"1,4-Methyl-t-butylbenzene","1-BUTYL-4-METHYLBENZENE"},
            {"1,2-Dimethyl-3-ethylbenzene","1,2-DIMETHYL-3-ETHYLBENZENE"},
            {"1-Ethyl-2-isopropylbenzene","1-ETHYL-2-ISOPROPYLBENZENE"},
            {"1-Ethyl-4-isopropylbenzene","1-ETHYL-4-ISOPROPYLBENZENE"},
            {"1,2,3,5-Tetramethylbenzene","1,2,3,5-TETRAMETHYLBENZENE"},
            {"1-Ter-butyl-2-methylbenzene","1-TER-BUTYL-2-METHYLBENZENE"},
            {"5-Methylindane","5-METHYLINDAN"},
            {"4-Methylindane","4-METHYLINDAN"},
            {"1-Ethyl-2n-propylbenzene","1-ETHYL-2N-PROPYLBENZENE"},
            {"2-Methylindane","2-METHYLINDAN"},
            {"1-Methyl-3n-butylbenzene","1-METHYL-3N-BUTYLBENZENE"},
            {"1,3-Diisopropylbenzene","1,3-DIISOPROPYLBENZENE"},
            {"1,2-Diisopropylbenzene","1,2-DIISOPROPYLBENZENE"},
            {"1-Methyl-2n-butylbenzene","1-METHYL-2N-BUTYLBENZENE"},
            {"1,4-Diisopropylbenzene","1,4-DIISOPROPYLBENZENE"},
            {"1,3-Dinormalpropylbenzene","1,3-DINORMALPROPYLBENZENE"},
            {"1,3,5-Triethylbenzene","1,3,5-TRIETHYLBENZENE"},
            {"1-Ter-butyl-4-ethylbenzene","1-TERT-BUTYL-4-ETHYLBENZENE"},
            {"1,2,4-Triethylbenzene","1,2,4-TRIETHYLBENZENE"},
            {"1-Methyl-4n-pentilbenzene","1-METHYL-4N-PENTYLBENZENE"},
            {"n-Hexylbenzene","N-HEXYLBENZENE"},
            {"Pentamethylbenzene","PENTAMETHYLBENZENE"},
            {"2-Methylnaftalene","2-METHYLNAPHTHALENE"},
            {"2-3-Dihydroindene","2,3-DIHYDROINDENE"},
            {"1,3-Dimethyl-5-Ethylbenzene","1,3-DIMETHYL-5-ETHYLBENZENE"},
            {"t-Decahydronaphthalene","NAPHTHALENE"},
            
            {"H2S","H2S"},
            {"COS","COS"},
            {"Methyl mercaptane","METHYL-MERCAPTAN"},
            {"mercaptans","MERCAPTANS"},
            {"Methyl sulfide","METHYL-SULFIDE"},
            {"Ethyl mercaptane","ETHYL-MERCAPTAN"},
            {"CS2","CS2"},
            {"Dimethylsulfide","METHYL-SULFIDE"},
            {"Dimethyl sulfide","METHYL-SULFIDE"},
            {"iso-propyl mercaptane","ISO-PROPYL-MERCAPTAN"},
            {"2methyl 2 propylmercaptane","2-METHYL-2-PROPYLMERCAPTAN"},
            {"n-propylmercaptane","N-PROPYLMERCAPTAN"},
            {"methyl ethyl sulfide","METHYL-ETHYL-SULFIDE"},
            {"1-methyl-1-propyl mercaptane","1-METHYL-1-PROPYLMERCAPTAN"},
            {"iso-butyl mercaptane","ISO-BUTYL-MERCAPTAN"},
            {"thiophene","THIOPHENE"},
            {"2-methyl-1-propyl mercaptane","2-METHYL-1-PROPYLMERCAPTAN"},
            {"Diethyl sulfide","DIETHYLSULFIDE"},
            {"1-Butanethiol","1-BUTANETHIOL"},
            {"tert amyl mercaptane","TERT-AMYL-MERCAPTAN"},
            {"Dimethyl disulfide","DIMETHYL-DISULFIDE"},
            {"Methyldisulfide","METHYLDISULFIDE"},
            {"2-Pentil mercaptane","2-PENTAMERCAPTAN"},
            {"n-amylmercaptane","N-AMYLMERCAPTAN"},
            {"2-methylthiophene","2-METHYLTHIOPHENE"},
            {"Ethtyl n-Propryl Sulfide","ETHTYL N-PROPRYL SULFIDE"},
            {"3-methylthiophene","3-METHYLTHIOPHENE"},
            {"n-esanthiol","1-HEXYLMERCAPTAN"},
            {"n-Heptanthiol","1-HEPTYLMERCAPTAN"},
            {"n-heptanthiol","1-HEPTYLMERCAPTAN"},
            {"Tetraidrothiophene","TETRAIDROTHIOPHENE"},
            {"C2-thiophenes","C2-THIOPHENES"},
            {"Diethyldisulfide","DIETHYLDISULFIDE"},
            {"C3-thiophenes","C3-THIOPHENES"},
            {"C4-thiophenes","C4-THIOPHENES"},
            {"Benzothiophene","BENZOTHIOPHENE"},
            {"methylBenzothiophenes","METHYLBENZOTHIOPHENES"},
            {"5-methylbenzo(b)thiophene","5-METHYLBENZO(B)THIOPHENE"},
            {"3-Methylbenzothiophene","3-METHYLBENZOTHIOPHENE"},
            {"DimethylBenzothiophenes","DIMETHYLBENZOTHIOPHENES"},
            {"TrimethylBenzothiophenes","TRIMETHYLBENZOTHIOPHENES"},
            {"DIPHENYLSULFIDE","DIPHENYLSULFIDE"}
        };

        /// <summary>
        /// Maps the country text found beside the country label, exactly as written, to an English
        /// name. On a miss OverviewSheet writes "Unknown", which _countryToRegionTable maps to
        /// "Unknown" in turn.
        /// </summary>
        Dictionary<string, string> _countryTable = new Dictionary<string, string>
        {
            {"ARABIA SAUDITA","Saudi Arabia"},
            {"AZERBAIYAN","Azerbaijan"},
            {"BRASILE","Brazil"},
            {"CAMEROUN","Cameroon"},
            {"CINA","China"},
            {"COSTA D'AVORIO","Ivory Coast"},
            {"E.A.U.(EMIRATI ARABI)","United Arab Emirates"},

            {"UAE(EMIRATI ARABI)","United Arab Emirates"},
            {"EGITTO","Egypt"},

            {"GERMANIA","Germany"},
            {"GRECIA","Greece"},
            {"ITALIY","Italy"},
            {"ITALIA","Italy"},
            {"KAZAKISTAN","Kazakhstan"},
            {"LIBIA","Libya"},
            {"LIBYA","Libya"},
            {"MESSICO","Mexico"},
            {"MOZAMBICO","Mozambique"},
            {"NORVEGIA","Norway"},
            {"OLANDA","Netherlands"},
            {"POLONIA","Poland"},
            {"PORTOGALLO","Portugal"},
            {"REGNO UNITO","United Kingdom"},
            {"REPUBBLICA CECA","Czech Republic"},
            {"CECOSLOVACCHIA","Czech Republic"},
            {"ROMANIE","Romania"},
            {"SIRIA","Syria"},
            {"TUNISIE","Tunisia"},
            {"TURCHIA","Turkey"},
            {"UCRAINA","Ukraine"},
            {"ALBANIA","Albania"},
            {"ALGERIA","Algeria"},
            {"ANGOLA","Angola"},
            {"SAUDI ARABIA","Saudi Arabia"},
            {"ARGENTINA","Argentina"},
            {"AUSTRALIA","Australia"},
            {"AUSTRIA","Austria"},
            {"AZERBAIDJAN","Azerbaijan"},
            {"BENIN","Benin"},
            {"BRAZIL","Brazil"},
            {"CAMEROON","Cameroon"},
            {"COLOMBIA","Colombia"},
            {"CANADA","Canada"},
            {"CHINA","China"},
            {"CONGO","Congo"},
            {"IVORY COAST","Ivory Coast"},
            {"CUBA","Cuba"},
            {"U.A.E. (UNITED ARAB EMIRATES)","United Arab Emirates"},
            {"ECUADOR","Ecuador"},
            {"EGYPT","Egypt"},
            {"EQUATORIAL GUINEA","Equatorial Guinea"},
            {"GABON","Gabon"},
            {"GEORGIA","Georgia"},
            {"GERMANY","Germany"},
            {"GREECE","Greece"},
            {"INDIA","India"},
            {"INDONESIA","Indonesia"},
            {"IRAN","Iran"},
            {"IRAQ","Iraq"},
            {"ITALY","Italy"},
            {"JUGOSLAVIA","Jugoslavia"},
            {"KAZAKHSTAN","Kazakhstan"},
            {"KUWAIT","Kuwait"},
            {"LYBIA","Libya"},
            {"MEXICO","Mexico"},
            {"MOZAMBIQUE","Mozambique"},
            {"NIGERIA","Nigeria"},
            {"NORWAY","Norway"},
            {"THE NETHERLANDS","Netherlands"},
            {"OMAN","Oman"},
            {"POLAND","Poland"},
            {"PORTUGAL","Portugal"},
            {"QATAR","Qatar"},
            {"UNITED KINGDOM","United Kingdom"},
            {"CZECH REPUBLIC","Czech Republic"},
            {"ROMANIA","Romania"},
            {"RUSSIA","Russia"},
            {"SYRIA","Syria"},
            {"SUDAN","Sudan"},
            {"TANZANIA","Tanzania"},
            {"TUNISIA","Tunisia"},
            {"TURKEY","Turkey"},
            {"TURKMENISTAN","Turkmenistan"},
            {"UKRAINE","Ukraine"},
            {"UGANDA","Uganda"},
            {"USA","United States of America"},
            {"VENEZUELA","Venezuela"},
            {"VIETNAM","Vietnam"},
            {"YEMEN","Yemen"},
            {"ZAIRE","Zaire"}
        };

        /// <summary>
        /// Maps the English country name produced by _countryTable to the Region attribute. A name
        /// that is not a key gives "Unknown".
        /// </summary>
        Dictionary<string, string> _countryToRegionTable = new Dictionary<string, string>
        {
            {"Algeria","North Africa"},
            {"Angola","West Africa"},
            {"Argentina","Latin America"},
            {"Australia","Australia"},
            {"Azerbaijan","Middle East"},
            {"Bahrain","Middle East"},
            {"Belize","Latin America"},
            {"Benin","West Africa"},
            {"Bolivia","Latin America"},
            {"Brazil","Latin America"},
            {"Brunei","Asia"},
            {"Cameroon","West Africa"},
            {"Canada","North America"},
            {"Chad","North Africa"},
            {"China","Asia"},
            {"Colombia","Latin America"},
            {"Congo","West Africa"},
            {"Democratic Republic of Congo","Africa"},
            {"Denmark","North Sea"},
            {"Divided Zone","Middle East"},
            {"Ecuador","Latin America"},
            {"Egypt","Middle East"},
            {"Equatorial Guinea","West Africa"},
            {"FSU","Asia"},
            {"Gabon","West Africa"},
            {"Georgia","Middle East"},
            {"Ghana","West Africa"},
            {"Guatemala","Latin America"},
            {"India","Asia"},
            {"Indonesia","Asia"},
            {"Indonesia/Australia Zone of Cooperation","Australia"},
            {"Iran","Middle East"},
            {"Iraq","Middle East"},
            {"Italy","Europe"},
            {"Ivory Coast","West Africa"},
            {"Kazakhstan","Asia"},
            {"Kuwait","Middle East"},
            {"Libya","North Africa"},
            {"Lithuania","Europe"},
            {"Malaysia","Asia"},
            {"Mauritania","West Africa"},
            {"Mexico","Latin America"},
            {"Morocco","North Africa"},
            {"Mozambique","Africa"},
            {"Netherlands","North Sea"},
            {"New Guinea","Australia"},
            {"New Zealand","Australia"},
            {"Nigeria","West Africa"},
            {"Norway","North Sea"},
            {"Oman","Middle East"},
            {"Pakistan","Asia"},
            {"Papua New Guinea","Australia"},
            {"Peru","Latin America"},
            {"Philippines","Asia"},

            {"Qatar","Middle East"},
            {"Russia","Asia"},
            {"Saudi Arabia","Middle East"},
            {"Saudi-Kuwait Neutral Zone","Middle East"},
            {"South Africa","Africa"},
            {"Spain","Europe"},
            {"Sudan","North Africa"},
            {"Suriname","Latin America"},
            {"Syria","Middle East"},
            {"Thailand","Asia"},
            {"Trinidad and Tobago","Latin America"},
            {"Tunisia","North Africa"},
            {"Turkmenistan","Asia"},
            {"United Arab Emirates","Middle East"},
            {"United Kingdom","North Sea"},
            {"United Kingdom & Norway","Europe"},
            {"United States of America","North America"},
            {"Venezuela","Latin America"},
            {"Vietnam","Asia"},
            {"Yemen","Middle East"},
            {"Zaire","West Africa"},

            {"Unknown","Unknown"},

            {"Albania","Europe"},
            {"Austria","Europe"},
            {"Cuba","North America"},
            {"Germany","Europe"},
            {"Greece","Europe"},
            {"Jugoslavia","Europe"},
            {"Poland","Europe"},
            {"Portugal","Europe"},
            {"Czech Republic","Europe"},
            {"Romania","Europe"},
            {"Tanzania","Africa"},
            {"Turkey","Middle East"},
            {"Ukraine","Europe"},
            {"Uganda","Africa"}
        };

        /// <summary>
        /// Property names, as cleaned by NameNodeStringFixUp, whose marked values the bulk and cut
        /// writers hold back. They are compared with bulk table keys and with cleaned cut property
        /// names.
        /// </summary>
        List<string> _DNRCalculatedProperties = new List<string>
        {
            "IRON",
            "NICKEL",
            "VANADIUM",
            "MERCAPTANSULPHUR",
            "NEUTRALIZATIONValue",
            "ACIDITYTotal",
            "BASICNITROGEN",
            "SULPHURTotal",
            "NITROGENTotal"
        };

        /// <summary>
        /// Collects one message for each GC block dropped in ProcessGCDictionaryForXML; nothing in
        /// this class clears or reads it.
        /// </summary>
        List<string> _gcMergeMessages = new List<string>();

        /// <summary>
        /// Maps the cleaned crude name, without its year, to its PIMSTag. Several names share one
        /// tag, and lookups are case-sensitive, hence both the "WTI" and the "Wti" entries.
        /// OverviewSheet falls back to getPIMSTag when a name is missing.
        /// </summary>
        Dictionary<string, string> _AssignPIMSTag = new Dictionary<string, string>
        {
            //Crude name, PIMSTag
            {"Abo",   "ABU"},
            {"Agbami",   "AGB"},
            {"Akpo",   "AKP"},
            {"Amna",   "AHP"},
            {"Aquila",   "AQU"},
            {"Arabian Heavy",   "AHS"},
            {"Arabian Light",   "ARL"},
            {"Arabian Medium",   "AMZ"},
            {"Bach Ho (White Tiger)",   "BHV"},
            {"Basrah Heavy",   "BAH"},
            {"Basrah Light",   "BAL"},
            {"Beatrice",   "BEA"},
            {"Bonga",   "BNG"},
            {"Bonny Light",   "BON"},
            {"Brega",   "BRE"},
            {"Brent",   "BRU"},
            {"Bu Attifel",   "BUA"},
            {"Ceuta",   "CEU"},
            {"Dubai",   "DUB"},
            {"Ekofisk",   "EKO"},
            {"Ekofisk A",   "EKO"},
            {"Es Sider",   "ESL"},
            {"Espoir",   "ESP"},
            {"Flotta",   "FLO"},
            {"Foroozan (Fereidoon)",   "FOR"},
            {"Forties",   "FOT"},
            {"Gamba",   "GAM"},
            {"Gullfaks",   "GUL"},
            {"Iranian Heavy",   "IRH"},
            {"Iranian Light",   "IRL"},
            {"Isthmus",   "ISM"},
            {"Khafji",   "KDZ"},
            {"Kirkuk",   "KBI"},
            {"Kumkol",   "KUM"},
            {"Liverpool Blend",   "LIV"},
            {"Maralago",   "MRL"},
            {"Maya",   "MAY"},
            {"Merey",   "MER"},
            {"Mondo",   "MOD"},
            {"Mondo A",   "MOD"},
            {"Olmeca",   "OLE"},
            {"Oriente",   "ORI"},
            {"Oseberg",   "OSE"},
            {"Pennington",   "PEN"},
            {"Qua Iboe",   "QIN"},
            {"Rospo",   "RSP"},
            {"Rostam",   "ROS"},
            {"Sarir",   "SAR"},
            {"Saxi Batuque",   "SAX"},
            {"Shaikan",   "SHK"},
            {"Siberian Light",   "SIB"},
            {"Sirri",   "SIR"},
            {"Sirtica",   "SIT"},
            {"Soroosh (Cyrus)",   "SOR"},
            {"Statfjord",   "STA"},
            {"Terranova",   "TRN"},
            {"Vasconia",   "VAS"},
            {"Vega",   "VEG"},
            {"Zaire",   "ZAI"},
            {"Zarzaitine",   "ZA"},
            {"Zuata Sweet",   "ZUA"},
            {"Zueitina",   "ZL"},
            {"Aboh",    "ABH"},
            {"Agbara",    "AGR"},
            {"Albacora Leste",    "ALA"},
            {"Arabian Extra Light",    "ARE"},
            {"Asgard",    "ASG"},
            {"Asgard Blend",    "ASB"},
            {"Azeri (BTC)",    "AZR"},
            {"Azeri (Batumi)",    "AZB"},
            {"Azeri (ex Btc)",    "AZR"},
            {"Azeri Light (Supsa)",    "AZS"},
            {"Bahregan",    "BAG"},
            {"Belayim Blend",    "BEB"},
            {"Belayim Land",    "BED"},
            {"Belayim Marine",    "BES"},
            {"Black Hawk",    "BHK"},
            {"Brega Condensate",    "BRC"},
            {"Cascina Cardana",    "CAC"},
            {"Casteggio Condensate",    "CAT"},
            {"Cerro Falcone",    "CEF"},
            {"Cerro Negro",    "CEN"},
            {"Corocoro",    "COO"},
            {"Djeno",    "DJN"},
            {"El Salam",    "ELM"},
            {"El Sharara Blend",    "ELB"},
            {"El Sharara",    "ELS"},
            {"Emeraude",    "EMR"},
            {"Escravos Light",    "ESI"},
            {"Gaggiano",    "GAG"},
            {"Gianna",    "GIA"},
            {"Giaurone",    "GIU"},
            {"HZ",    "HZO"},
            {"Karachaganak Condensate",    "KAC"},
            {"Karachaganak Export Blend",    "KAB"},
            {"Kazakh Blend",    "KAZ"},
            {"Kazan",    "KAN"},
            {"Kissanje Blend",    "KIJ"},
            {"Kitan",    "KIA"},
            {"Kitina",    "KII"},
            {"Kole Melange",    "KOL"},
            {"Ku Maloob Zaap",    "KUZ"},
            {"Lamar",    "LAR"},
            {"Levan",    "LVA"},
            {"Libyan B1NC41",    "LBN"},
            {"Libyan Condensate",    "LBC"},
            {"Marib Light",    "MBL"},
            {"Marlim",    "MLM"},
            {"Masila",    "MAS"},
            {"Meleiha",    "MEL"},
            {"Mellitah Condensate",    "MEC"},
            {"Mellitah Blend",    "MLH"},
            {"Mesa Furrial Blend",    "MFB"},
            {"Mesla",    "MES"},
            {"Monte Alpi",    "MAP"},
            {"Murzuk Basin",    "MRZ"},
            {"Nemba",    "NEM"},
            {"Nembe Creek",    "NEC"},
            {"Nigeria Medium",    "NGA"},
            {"Nigerian Brass Umutu",    "NBU"},
            {"Nigerian Brass",    "NBR"},
            {"Nigerian Forcados",    "NFC"},
            {"Norne",    "NNE"},
            {"Okono",    "OKO"},
            {"Okoro",    "OKR"},
            {"Okwuibome",    "OKB"},
            {"Oyo",    "OYO"},
            {"Ras Budran",    "RAS"},
            {"Ras Ghara",    "RGH"},
            {"Ras Gharib Blend",    "RHB"},
            {"Rospo Di Mare",    "RSP"},
            {"Sahara Arzew Blend",    "SAH"},
            {"Sahara Bejaia Blend",    "SBJ"},
            {"Sahara Blend (Bejaia)",    "SBJ"},
            {"Sahara Skikda Blend",    "SSB"},
            {"San Salvo Condensate",    "SSG"},
            {"Santa Barbara",    "STB"},
            {"Santa Maria",    "SMA"},
            {"Saratov",    "STV"},
            {"South Pars Condensate",    "SPC"},
            {"Sumatran Heavy (Duri)",    "SUM"},
            {"Syrian Heavy (Souedie)",    "SYR"},
            {"Syrian Light",    "SYL"},
            {"Umusadege, Zone IX",    "UMU"},
            {"Umusadege, Zone VII",    "UMV"},
            {"Ural Druzhba",    "URD"},
            {"Ural Light",    "URL"},
            {"Ural Odessa",    "URO"},
            {"Ural Primorsk",    "URP"},
            {"Ural Yuzhni",    "URY"},
            {"Ural",    "URA"},
            {"Ural Kavkaz",    "URK"},
            {"Ural Novorossisk",    "URN"},
            {"Wafa Blend",    "WFB"},
            {"Wafa",    "WAF"},
            {"Western Desert",    "WED"},
            {"Zaikinskaya",    "ZIK"},
            {"Zarif",    "ZAR"},
            {"Zarosice",    "ZRO"},
            {"Zuata Fluxed",    "ZLF"},
            {"Zuata Unfluxed",    "ZLU"},
            {"Azeri Light",   "AZL"},
            {"Eagle Ford Ingleside",   "EAI"},
            {"Eagle Ford",   "EAL"},
            {"Goliat",   "GLT"},
            {"Hungo",   "HUG"},
            {"Kirkuk ex Kbt",   "KEK"},
            {"Mars",   "MRS"},
            {"Plutonio",   "PLT"},
            {"Prinos Blend",   "PRB"},
            {"Ras Gharib",   "RHR"},
            {"Sangos",   "SAG"},
            {"Southern Green Canyon",   "SGY"},
            {"WTI Domestic Sweet",   "WTD"},
            {"WTI Magellano",   "WTM"},
            {"Wti Domestic Sweet",   "WTD"},
            {"Wti Magellano",   "WTM"}
        };
        #endregion //Tables Decelarations

        /// <summary>
        /// Only keeps the processor reference; the workbook path and the target document are given
        /// to ProcessFile.
        /// </summary>
        public JALRALORLoadAndParse(ExternalAssayProcessor xAP)
        {
            extAssayProc = xAP;
        }

        #region Outer XML
        /// <summary>
        /// Fills XMLDoc from the workbook at ifName. Every sheet is first read into the
        /// dictionaries, then the writers run in a fixed order: GC merging comes before GC output,
        /// and the XML declaration is added last, before the root. The ref parameter is never
        /// reassigned, and the caller's own document object is cleared and refilled.
        /// </summary>
        public void ProcessFile(string ifName, ref XmlDocument XMLDoc)
        {
            //Opens XLS with Excel DATA
            {
                xls = null;
                // Only COMException leads to the retry path; any other exception from the open
                // propagates straight out.
                try
                {
                    //Opens XLS with Excel DATA
                    xls = new XlsFile(ifName);
                    // The readers pass sheet indexes to GetCellValue themselves, so the active
                    // sheet does not decide which sheet they read.
                    xls.ActiveSheet = 1;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // Retry path. The fifth failed open overall, the first try plus four retries,
                    // reports the message through VALVARIAMessageService and throws a new
                    // COMException carrying only that message.
                    int errCount = 0;
                    bool retFlag = true;
                    while (retFlag)
                    {
                        System.Threading.Thread.Yield();//Allow other code to run on this thread in the meantime
                        try
                        {
                            // Cleared before the attempt so that a successful open ends the loop;
                            // the catch sets it again.
                            retFlag = false;
                            //Opens XLS with Excel DATA
                            xls = new XlsFile(ifName);
                            xls.ActiveSheet = 1;
                        }
                        catch (System.Runtime.InteropServices.COMException comExc)
                        {
                            retFlag = true;
                            errCount++;
                            // errCount reaches 4 on the fourth failed retry, and the retries stop
                            // there.
                            if (errCount > 3)
                            {
                                BelneLia.TorroRex.Utility.VALVARIAMessageService.HandleMessage(comExc.Message);
                                throw new System.Runtime.InteropServices.COMException(comExc.Message);
                            }
                        }
                    }
                }
            }

            // The LoadXml below replaces whatever the caller's document held. The skeleton has one
            // Crude with empty attributes for OverviewSheet to fill, and one Cut element that will
            // collect the cut list, yields and cut properties.
            doc = XMLDoc;

            //Outer XML Doc structure            
            doc.LoadXml("<Crudes>"
            + "<Crude Region=\"\" Country=\"\" AssayID=\"\" Name=\"\""
                  + " SampleDate=\"\" AssayDate=\"\" PIMSTag=\"\" TradedName=\"\">"
                + "<InputOptionInfo AssayType=\"BulkAndDistillation\"> </InputOptionInfo>"
                + "<Cut> </Cut>"
            + "</Crude>"
            + "</Crudes>");

            XmlElement root = doc.DocumentElement;
            // Each writer looks Crude up again by name; the skeleton holds exactly one Crude
            // element.
            XmlNode crdNode = root.SelectSingleNode("Crude");

            // These section nodes start detached. A writer attaches its node to Crude only when it
            // has an entry to put in it, so an empty section is left out of the output.
            XmlNode crdDisNode = doc.CreateNode(XmlNodeType.Element, "DistillationInput", ""); //for distillation
            XmlNode crdGCNode = doc.CreateNode(XmlNodeType.Element, "GCInput", ""); //for GCData
            XmlNode crdBulkNode = doc.CreateNode(XmlNodeType.Element, "BulkProperty", ""); // for col N

            XmlNode crdPropNode = crdNode.SelectSingleNode("Cut"); //for all other values on all other sheets

            // The node from CreateNode is replaced at once by the AppendAttr result, which carries
            // the attributes. LightEndPercentage stays empty and InputLightEnds holds the string
            // "True".
            XmlNode crdLightEndInfoNode = doc.CreateNode(XmlNodeType.Element, "BulkLightEndInfo", "");//for col S            
            crdLightEndInfoNode = AppendAttr("BulkLightEndInfo",
                           new string[] { "LightEndPercentage", "InputLightEnds", "CompBasis" },
                           new string[] { "", "True", "wt %" });
            XmlAttributeCollection crdAttrColl;
            crdAttrColl = crdNode.Attributes;

            _distDISmmTable = new Dictionary<string, string>();
            _distDISvvTable = new Dictionary<string, string>();
            _distCUMmmTable = new Dictionary<string, string>();
            _distCUMvvTable = new Dictionary<string, string>();
            _distDensTable = new Dictionary<string, string>();

            _bulkPropTable = new Dictionary<string, BulkCrudeProperties>();

            _assayCutPropTable = new Dictionary<string, Dictionary<string, string>>();
            _assayCutDistTable = new Dictionary<string, Dictionary<string, string>>();
            _assayCutYieldTable = new Dictionary<string, Dictionary<string, string>>();

            _assayGCDataTableFromGCComponents = new Dictionary<string, Dictionary<string, string>>();
            _assayGCDataTableFromGCSummary = new Dictionary<string, Dictionary<string, string>>();
            _assayGCDataTableFromCuts = new Dictionary<string, Dictionary<string, string>>();
            _assayCutList = new Dictionary<string, int>();

            // Running cut number passed by ref to CutSheet and DistillationSheet. Each new cut
            // range takes the current value as its P-index and then increments it, so indexes
            // follow the order in which sheets are read. Example: if the distillation sheet comes
            // first and has an N-BUTANE row, its light-end gas cut gets P0 and the first range of
            // a later cut sheet gets P1.
            int wideCutNumber = 0;

            //Processes XLS, Outer Iteration
            for (int sheetIndex = 1; sheetIndex < xls.SheetCount + 1; sheetIndex++)
            {

                // Only the top-left 24 by 24 block of each sheet is searched for a title. The
                // first recognised cell hands the whole sheet to one reader, and setting both
                // counters to 25 then leaves the sheet, so a sheet is never read by two readers.
                for (int innerLoopRow = 1; innerLoopRow < 25; innerLoopRow++)
                {
                    for (int innerLoopCol = 1; innerLoopCol < 25; innerLoopCol++)
                    {
                        string cellText = "";
                        // Cells are tested in row-major order, and the order of the branches below
                        // decides which reader wins when a title matches more than one test. A
                        // cell mentioning "Source" is checked as an overview before any Tab title.
                        Object cell = xls.GetCellValue(sheetIndex, innerLoopRow, innerLoopCol, ref XF);

                        if (cell != null)
                        {
                            cellText = cell.ToString();

                            //Special instructions for different sheets goes here
                            if (cellText.Contains("Client") || cellText.Contains("Source") || cellText.Contains("Origine"))
                            {
                                // A cell with "Client" or "Origine" but no "Source" is taken as
                                // the overview at once. A "Source" cell qualifies only if some
                                // cell to its right, up to column 15, contains "azione" or
                                // "ountry"; otherwise the scan simply goes on to the next cell.
                                bool sourceFlag = true;
                                if ((cellText.Contains("Source")))
                                {
                                    sourceFlag = false;
                                    for (int col = innerLoopCol; col < 15; col++)
                                    {
                                        var nextCell = xls.GetCellValue(sheetIndex, innerLoopRow, col + 1, ref XF);
                                        if (nextCell != null)
                                        {
                                            var nextCellText = nextCell.ToString();
                                            if (nextCellText.Contains("azione") || nextCellText.Contains("ountry"))
                                            {
                                                sourceFlag = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (sourceFlag)
                                {
                                    // OverviewSheet starts one column to the left of the matched
                                    // cell and always from row 1, whatever row the match was in.
                                    OverviewSheet(sheetIndex, innerLoopCol, crdAttrColl);
                                    innerLoopRow = 25; innerLoopCol = 25;
                                }
                            }
                            else if (cellText.Contains("Tab") && (cellText.Contains("CRUDE") && cellText.Contains("CHARACTERISTICS")))
                            {
                                // CrudeSheet starts its header search at the title's own row and
                                // column.
                                CrudeSheet(sheetIndex, innerLoopRow, innerLoopCol);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Tab") && (
                                    cellText.Contains("NAPHTHAS") || cellText.Contains("KEROSENES") || cellText.Contains("GASOILS") ||
                                    cellText.Contains("ATMOSPHERIC") || cellText.Contains("ATHMOSPHERIC") || cellText.Contains("VACUUM") ||
                                    cellText.Contains("3: Residue 160+")))
                            {
                                // For these three titles the cut reader's column scan starts one
                                // column to the left of the title cell.
                                if (cellText.Contains("KEROSENES") || cellText.Contains("NAPHTHAS") || cellText.Contains("3: Residue 160+"))
                                {
                                    innerLoopCol--;
                                }

                                // wideCutNumber is passed by ref, so every range this sheet
                                // registers advances the shared counter.
                                CutSheet(sheetIndex, innerLoopRow, innerLoopCol, ref wideCutNumber);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Tab") && (cellText.Contains("distillation") && cellText.Contains("elaboration")))
                            {
                                // The distillation sheet may add light-end gas cuts, and those
                                // take their numbers from the same counter.
                                DistillationSheet(sheetIndex, innerLoopRow, innerLoopCol, ref wideCutNumber);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Tab") && (cellText.Contains("2b") || cellText.Contains("2e")) && cellText.Contains("Gaschromatographic"))
                            {
                                // Tables 2b and 2e are carbon-number summaries. The Tab-less
                                // "Gaschromatographic composition" title and table 2c are
                                // per-component lists, handled by the two component readers below.
                                GasChromatographySheet(sheetIndex, innerLoopRow, innerLoopCol);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (!cellText.Contains("Tab") && cellText.Contains("Gaschromatographic composition"))
                            {
                                // This branch is reached only if the title has no "Tab", so it
                                // cannot take table 2c.
                                GasChromatographyComponentSheet(sheetIndex, innerLoopRow, innerLoopCol);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Tab") && cellText.Contains("2c") && cellText.Contains("Gaschromatographic"))
                            {
                                GasChromatographyComponentSheet2(sheetIndex, innerLoopRow, innerLoopCol);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Tab") && cellText.Contains("Sulphur"))
                            {
                                SulphurCompoundSheet(sheetIndex, innerLoopRow, innerLoopCol);
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (cellText.Contains("Property Name") || cellText.Contains("Tab") && (
                                    cellText.Contains("SUMMARY") || cellText.Contains("METHODS") || cellText.Contains("ASTM") || cellText.Contains("#REF!") || cellText.Contains("Symdist")
                                    ))
                            {
                                // Summary, methods, ASTM, "#REF!" and Symdist tabs are skipped,
                                // and so is any sheet with a "Property Name" cell: by operator
                                // precedence "Property Name" needs no "Tab" beside it.
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                            else if (innerLoopRow == 23 && innerLoopCol == 23)
                            {
                                // Reaching row 23, column 23 without a match ends the sheet, so
                                // the cells of row 23 right of column 23 and all of row 24 are
                                // never examined.
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                        }
                        else
                        {
                            if (innerLoopRow == 23 && innerLoopCol == 23)
                            {
                                innerLoopRow = 25; innerLoopCol = 25;
                            }
                        }
                    }
                }
            }
            // Only the first cumulative "% ON CRUDE" table becomes the Whole Crude distillation
            // curve, labelled "wt %".
            ProcessDistillationForXML(_distCUMmmTable, crdDisNode, 3, "wt %");

            //Bulk Properties
            ProcessBulkPropForXML(_bulkPropTable, crdBulkNode);

            //for cutTable
            ProcessNumberOfCuts(_assayCutList, crdPropNode);

            //for all other properties on all other pages (ex CutYield, CutProperties)
            ProcessCutYieldForXML(crdPropNode, _assayCutList, _assayCutYieldTable);
            ProcessCutPropForXML(crdPropNode, _assayCutList, _assayCutPropTable);

            //LightEnds
            ProcessBulkLightEndInfoForXML(_distDISmmTable, crdLightEndInfoNode);

            //Fix GC data entries
            ProcessGCDictionaryForXML(_gcMergeMessages);

            //extra GCData if asay has it
            ProcessGCDataForXML(crdGCNode, crdLightEndInfoNode, crdBulkNode, crdPropNode, _assayCutList);

            // The skeleton had no declaration, so one naming WINDOWS-1252 and standalone "yes" is
            // inserted before the root once everything else is written.
            var xmldecl = doc.CreateXmlDeclaration("1.0", "WINDOWS-1252", "yes");
            doc.InsertBefore(xmldecl, root);
        }
        #endregion //Outer XML

        #region Tab Categorizing Evaluations
        /// <summary>
        /// Reads the name, PIMS tag, traded name, country, region, sample date and assay date into
        /// the Crude attributes. itemsFound reaches 5 after name (1), country (2), sample date (1) and
        /// assay date (1), and the scan stops there.
        /// </summary>
        private void OverviewSheet(int sheetIndex, int ovsInitCol, XmlAttributeCollection AttrCol)
        {
            // countryFlag, sampleflag and assayflag keep an item from being searched for again
            // once it has been counted.
            int itemsFound = 0;
            int firstRow = 1;
            int countryFlag = 0;
            int sampleflag = 0;
            int assayflag = 0;
            // Columns run from one left of the title column up to 19, each scanned top-down before
            // the next column.
            for (int i = ovsInitCol - 1; i < 20; i++)
            {

                if (itemsFound >= 5) { break; }
                else
                {
                    // firstRow stays 1, so every column is scanned from row 1 to row 39.
                    for (int j = firstRow; j < 40; j++)
                    {
                        if (itemsFound >= 5) { break; }
                        else
                        {
                            Object cell = xls.GetCellValue(sheetIndex, j, i, ref XF);
                            string cellText = "";

                            if (cell != null)
                            {
                                cellText = cell.ToString();
                            }
                            else { continue; }

                            // Cells holding any of these fixed letterhead phrases are skipped, so
                            // they are not taken as the crude name. The name is the first other
                            // non-empty cell the scan meets.
                            if (cellText.Contains("ni S.p.A") || cellText.Contains("ivisione Refining & Marketing")
                                || cellText.Contains("ricerche") || cellText.Contains("ownstream R&D") || cellText.Contains("Donato Milanese"))
                            {
                                continue;
                            }

                            // The name is built from this cell and the one to its right (k < 2).
                            // The year is looked for two rows below, across seven columns. Year
                            // keeps the text of the last non-empty cell until one containing "-"
                            // is met and reduced by getYear. With no such cell Name ends in that
                            // raw text, or in a bare "-" when the row is empty.
                            if (itemsFound < 1) //Gathers Name and Year
                            {
                                string Year = "";
                                bool yearFound = false;
                                string Name = "";
                                string PIMSTag = "";
                                for (int k = 0; k < 7; k++)
                                {
                                    Object nameCell = xls.GetCellValue(sheetIndex, j, i + k, ref XF);
                                    Object yearCell = xls.GetCellValue(sheetIndex, j + 2, i + k, ref XF);

                                    if (nameCell != null && k < 2)
                                    {
                                        // Each part goes through getName; the space this puts
                                        // before the first part is trimmed below.
                                        Name = Name + " " + getName(nameCell.ToString());
                                    }

                                    if (yearCell != null)
                                    {
                                        if (!yearFound)
                                        {
                                            Year = yearCell.ToString();
                                            if (Year.Contains("-"))
                                            {
                                                yearFound = true;
                                                Year = getYear(Year);
                                            }
                                        }
                                    }
                                }

                                Name = Name.Trim(); //name got a space on start

                                // Example: cells "ARABIAN" and "LIGHT", with "03-98" two rows
                                // below, give Name "Arabian Light-1998", PIMSTag "ARL" from
                                // _AssignPIMSTag and TradedName "Arabian Light".
                                AttrCol["Name"].Value = Name + "-" + Year;
                                // The table is looked up with the name without its year. On a miss
                                // the out value is null, so getPIMSTag supplies a tag built from
                                // the first usable characters, for example "ZET" for "Zeta Field".
                                if (!_AssignPIMSTag.TryGetValue(Name, out PIMSTag))

                                    PIMSTag = getPIMSTag(Name);

                                AttrCol["PIMSTag"].Value = PIMSTag;
                                AttrCol["TradedName"].Value = getTradedName(Name);
                                itemsFound = itemsFound + 1;
                            }
                            else
                            {
                                // An origin label starts a country search from this row down and
                                // this column rightwards, for a label with "ountry" or "azione";
                                // the country is the cell just right of that label. Labels that
                                // mention "nalyzed" do not start this search and go on to the date
                                // checks.
                                if (cellText.Contains("rigine") || cellText.Contains("from") || cellText.Contains("ource"))
                                {
                                    if (!cellText.Contains("nalyzed") && countryFlag <= 1)
                                    {

                                        // Rows up to 49 and columns up to 19 are searched. If no
                                        // country is found countryFlag stays 0, so the next origin
                                        // label starts the search again.
                                        for (int k = j; k < 50; k++)
                                        {
                                            if (countryFlag >= 2) { break; }
                                            else
                                            {
                                                for (int l = i; l < 20; l++)
                                                {
                                                    if (countryFlag >= 2) { break; }
                                                    else
                                                    {
                                                        Object labelCell = xls.GetCellValue(sheetIndex, k, l, ref XF);
                                                        Object countryCell = xls.GetCellValue(sheetIndex, k, l + 1, ref XF);
                                                        if (labelCell != null)
                                                        {
                                                            var labelText = labelCell.ToString();
                                                            if (labelText.Contains("ountry") || labelText.Contains("azione"))
                                                            {
                                                                if (countryCell != null)
                                                                {

                                                                    string country = countryCell.ToString();
                                                                    // On a miss TryGetValue sets country to null, so
                                                                    // "Unknown" is assigned explicitly. The text must
                                                                    // match a key exactly: "ITALIA" gives "Italy", but
                                                                    // "Italia" gives "Unknown".
                                                                    if (!_countryTable.TryGetValue(country, out country)) { country = "Unknown"; }// Try to change country based on data matrix_countryTable

                                                                    string region;
                                                                    if (!_countryToRegionTable.TryGetValue(country, out region)) { region = "Unknown"; }
                                                                    AttrCol["Country"].Value = country;
                                                                    AttrCol["Region"].Value = region;

                                                                    // Country and region count as two items.
                                                                    itemsFound = itemsFound + 2;
                                                                    countryFlag = countryFlag + 2;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The row is finished whether or not a country was found;
                                        // the date checks are not tried on an origin label.
                                        continue;
                                    }
                                }

                                // A sampling label starts a search, from this cell down and
                                // rightwards, for a date label containing "ate" or "ata". The
                                // first numeric cell right of that label, up to column 15, is read
                                // as an OLE Automation date serial.
                                if (cellText.Contains("ample") || cellText.Contains("ampling") || cellText.Contains("ampionamento"))
                                {
                                    if (sampleflag <= 0)
                                    {
                                        for (int k = j; k < 50; k++)
                                        {
                                            if (sampleflag >= 1) { break; }
                                            else
                                            {
                                                for (int l = i; l < 20; l++)
                                                {
                                                    if (sampleflag >= 1) { break; }
                                                    else
                                                    {
                                                        if (xls.GetCellValue(sheetIndex, k, l, ref XF) != null)
                                                        {
                                                            string dateLabelText = (xls.GetCellValue(sheetIndex, k, l, ref XF)).ToString();
                                                            if (dateLabelText.Contains("ate") || dateLabelText.Contains("ata")) //from "Sampling date:" OR "Data campionamento:"
                                                            {
                                                                for (int m = l; m < 15; m++)
                                                                {
                                                                    if (sampleflag >= 1) { break; }
                                                                    else
                                                                    {
                                                                        Object sampleDate = xls.GetCellValue(sheetIndex, k, m + 1, ref XF);
                                                                        if (sampleDate != null)
                                                                        {
                                                                            string sampleDateText = sampleDate.ToString();
                                                                            double sampleDateSerial;
                                                                            // A "0" cell is skipped rather than read as serial
                                                                            // day zero, and the search moves on to the next
                                                                            // column.
                                                                            if (sampleDateText != "0" && double.TryParse(sampleDateText, out sampleDateSerial))
                                                                            {
                                                                                // ToShortDateString follows the current culture, so
                                                                                // the format of the attribute depends on the
                                                                                // machine's settings.
                                                                                AttrCol["SampleDate"].Value = DateTime.FromOADate(sampleDateSerial).ToShortDateString();
                                                                                itemsFound = itemsFound + 1;
                                                                                sampleflag = sampleflag + 1;
                                                                            }
                                                                        }
                                                                        else
                                                                            if (m >= 14)
                                                                            {
                                                                                // When the cell at column 15 is empty, the sample
                                                                                // date is counted as found with the attribute left
                                                                                // empty, which ends the search.
                                                                                itemsFound = itemsFound + 1;
                                                                                sampleflag = sampleflag + 1;
                                                                            }
                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                    if (cellText.Contains("nalysis") || cellText.Contains("nalyzed") || cellText.Contains("nalizzato") || cellText.Contains("nalysed"))
                                    {
                                        // The assay date is the first numeric cell found just
                                        // right of any column, in rows from here to 49. Unlike the
                                        // sample date, no date label is required, so the first
                                        // number met in that area is used.
                                        if (assayflag <= 0)
                                        {
                                            for (int k = j; k < 50; k++)
                                            {
                                                if (assayflag >= 1) { break; }
                                                else
                                                {
                                                    for (int l = i; l < 20; l++)
                                                    {
                                                        if (assayflag >= 1) { break; }
                                                        else
                                                        {
                                                            Object assayDateCell = xls.GetCellValue(sheetIndex, k, l + 1, ref XF);
                                                            double assayDateSerial;
                                                            if (assayDateCell != null && (double.TryParse(assayDateCell.ToString(), out assayDateSerial)))
                                                            {
                                                                AttrCol["AssayDate"].Value = DateTime.FromOADate(assayDateSerial).ToShortDateString();
                                                                itemsFound = itemsFound + 1;
                                                                assayflag = assayflag + 1;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the crude characteristics table. A "DENSITY @ 15°C" cell fixes the name column and
        /// the header row. The next filled cell to its right becomes the value column, with the
        /// parameter column just left of it, and a "Kg/l" cell fixes the unit column. Rows naming a
        /// known component go to the crude GC block; all other rows become bulk properties.
        /// </summary>
        private void CrudeSheet(int sheetIndex, int crsInitRow, int crsInitCol)
        {
            int headerRow = 0;
            int emptyRows = 0;

            int nameCol = 0;
            int paramCol = 0;
            int valueCol = 0;
            int unitCol = 0;
            string name = "";
            string componentLabel = "";
            // The header search stops once the name, value and unit columns are all set, or after
            // row 29.
            for (int i = crsInitRow; i < 30 && (nameCol == 0 || valueCol == 0 || unitCol == 0); i++)
            {
                for (int j = crsInitCol; j < 15; j++)
                {
                    Object cell = xls.GetCellValue(sheetIndex, i, j, ref XF);

                    if (cell != null)
                    {
                        string cellText = cell.ToString();

                        // headerRow records the header row and is the row where data reading begins.
                        if (cellText.Contains("DENSITY @ 15°C") && headerRow == 0)
                        {
                            nameCol = j;
                            headerRow = i;
                        }
                        else if (j > nameCol && headerRow != 0 && paramCol == 0)
                        {
                            // Example: "DENSITY @ 15°C" in column 2, an empty column 3, "0.8512"
                            // in column 4 and "Kg/l" in column 5 give nameCol 2, paramCol 3,
                            // valueCol 4 and unitCol 5.
                            valueCol = j;
                            paramCol = j - 1;
                        }
                        else if (cellText.Contains("Kg/l") && headerRow != 0 && unitCol == 0)
                        {
                            unitCol = j;

                            if (nameCol != 0 || valueCol != 0 || unitCol != 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (headerRow != 0 || nameCol != 0 || paramCol != 0 || valueCol != 0 || unitCol != 0)
            {

                // Reading starts on the header row itself, so the density row is the first
                // property. It stops after four consecutive rows with an empty name cell, or at
                // row 99.
                for (int k = headerRow; k < 100 && emptyRows < 4; k++)
                {
                    Object nameCell = xls.GetCellValue(sheetIndex, k, nameCol, ref XF);
                    Object paramCell = xls.GetCellValue(sheetIndex, k, paramCol, ref XF);
                    Object valueCell = xls.GetCellValue(sheetIndex, k, valueCol, ref XF);
                    Object unitCell = xls.GetCellValue(sheetIndex, k, unitCol, ref XF);

                    string propName = null;
                    string param = null;
                    string value = null;
                    string unit = null;
                    bool paraFlag = false;

                    if (nameCell != null && valueCell != null)
                    {
                        propName = nameCell.ToString();

                        // A name cell containing a double quote is a ditto mark and takes the name
                        // of the row above. An empty name row clears the remembered name, so a
                        // ditto right after a gap yields no property.
                        if (propName.Contains("\""))
                        {
                            propName = name;
                        }
                        else
                        {
                            name = propName;
                        }

                        if (paramCell != null)
                        {
                            param = paramCell.ToString();
                        }
                        else
                        {
                            param = null;
                        }
                        if (valueCell != null)
                        {
                            value = valueCell.ToString();

                        }
                        else
                        {
                            value = null;
                        }
                        if (unitCell != null)
                        {
                            unit = unitCell.ToString();
                            // Values in "dmm" are divided by ten and given the unit "mm". Rows
                            // with unit "VBN" are dropped, and their continue skips the emptyRows
                            // reset below.
                            if (unit == "dmm")
                            {
                                unit = "mm";
                                paraFlag = true;
                            }
                            else if (unit == "VBN")
                                continue;
                        }
                        else
                        {
                            unit = null;
                        }
                        emptyRows = 0;
                    }
                    else
                    {
                        // A named row without a value resets the empty-row count but stores
                        // nothing.
                        if (nameCell != null) { emptyRows = 0; }
                        else
                        {
                            emptyRows++;
                            propName = null;
                            name = null;
                        }
                        param = null;
                        value = null;
                        unit = null;
                    }

                    // The cleaned name is tried against _componentTable first. For example, a name
                    // such as "HYDROGEN SULPHIDE (Dissolved)" cleans to
                    // "HYDROGENSULPHIDEDissolved" and is stored as HYDROGEN-SULFIDE in the "Crude"
                    // GC block.
                    if (propName != null && value != null && _componentTable.TryGetValue(NameNodeStringFixUp(propName), out componentLabel))
                    {
                        string gcKey = ("Crude" + "|1|" + "% m/m" + "|2|" + "" + "|3|");
                        addGCPropDicDicEntry(ref _assayGCDataTableFromCuts, gcKey, componentLabel, fixEntryValue(value));
                    }
                    else if (propName != null && value != null)
                    {
                        // Everything else is a bulk property, stored under the cleaned name plus
                        // the cleaned parameter. Concatenating a null parameter adds nothing, so
                        // "DENSITY @ 15°C" with no parameter is keyed "DENSITY15C".
                        BulkCrudeProperties bulkProperty = new BulkCrudeProperties();

                        propName = NameNodeStringFixUp(propName);
                        unit = UnitNodeStringFixUp(unit);
                        if (paraFlag == false)
                        {
                            // ValueNodeStringFixUp strips spaces, signs and brackets, and converts
                            // a value still containing "F" from Fahrenheit: "50°F" becomes "10".
                            value = ValueNodeStringFixUp(value);
                        }
                        else
                        {
                            // Penetration given in dmm, for example "85", becomes "8.5".
                            value = ConvertDMMUnitToMMForPenetration(ValueNodeStringFixUp(value));
                        }
                        // The parameter goes through the unit clean-up, which removes spaces, "°"
                        // and "-". A remaining "F" marks Fahrenheit, so "100°F" gives ParamVal
                        // "100" with ParamUnits "F". Any other text is kept whole, "C" included,
                        // with ParamUnits "C": "40°C" gives ParamVal "40C".
                        param = UnitNodeStringFixUp(param);

                        bulkProperty.Units = unit;
                        bulkProperty.Value = value;

                        if (param != null)
                        {
                            if (param.Contains("F"))
                            {
                                bulkProperty.ParamUnits = "F";
                                bulkProperty.ParamVal = param.Replace("F", "");
                            }
                            else
                            {
                                bulkProperty.ParamVal = param;
                                bulkProperty.ParamUnits = "C";
                            }
                        }
                        else { bulkProperty.ParamVal = null; bulkProperty.ParamUnits = null; }
                        // Add throws ArgumentException when the same cleaned name and parameter
                        // occur twice on the sheet.
                        _bulkPropTable.Add(propName + param, bulkProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the distillation elaboration table into the five _dist tables, keyed by cut-point
        /// label. An N-BUTANE or GPL row also becomes a light-end gas cut in the cut list.
        /// </summary>
        private void DistillationSheet(int sheetIndex, int disInitRow, int disInitCol, ref int totalCutNumber)
        {
            int headerMark = 0;
            int firstDataRow = 0;

            int emptyRows = 0;
            int nameMatchCount = 0;
            int cutPointCol = 0;
            int disMMCol = 0;
            int disVVCol = 0;
            int cummmCol = 0;
            int cumvvCol = 0;
            int densCol = 0;
            // Rows from the title down to 79 are searched. Each cell is read together with the
            // cell below it, because the headers span two rows, and the search stops once every
            // column is set.
            for (int i = disInitRow; i < 80; i++)
            {
                if (headerMark == 0 || cutPointCol == 0 || disVVCol == 0 || cumvvCol == 0 || densCol == 0)
                {
                    for (int j = disInitCol; j < 15; j++)
                    {
                        Object headerCell = xls.GetCellValue(sheetIndex, i, j, ref XF);
                        string headerText = "";
                        Object subHeaderCell = xls.GetCellValue(sheetIndex, i + 1, j, ref XF); //header continues on the next row
                        string subHeaderText = "";
                        if (headerCell != null || subHeaderCell != null)
                        {
                            if (headerCell != null)
                            {
                                headerText = headerCell.ToString();
                            }
                            if (subHeaderCell != null)
                            {
                                subHeaderText = subHeaderCell.ToString();
                            }

                            // headerMark only marks that the header was found. Data reading begins at
                            // firstDataRow.
                            if (subHeaderText.Contains("CUT POINT") && headerMark == 0)
                            {
                                // CUT POINT sits on the lower header row (i + 1); data starts two
                                // rows below it, at i + 3.
                                cutPointCol = j;
                                headerMark = i + 2;
                                firstDataRow = i + 3;
                            }

                            if (headerText.Contains("DISTILLATE") && subHeaderText.Contains("% ON CRUDE") && disVVCol == 0)
                            {
                                // The two "% ON CRUDE" columns under DISTILLATE sit side by side:
                                // the left one fills _distDISmmTable, the right one
                                // _distDISvvTable. The CUMULATIVE pair below works the same way.
                                disMMCol = j;
                                disVVCol = j + 1;
                            }

                            if (headerText.Contains("CUMULATIVE") && subHeaderText.Contains("% ON CRUDE") && cumvvCol == 0)
                            {
                                cummmCol = j;
                                cumvvCol = j + 1;
                            }

                            if (headerText.Contains("DENSITY") && subHeaderText.Contains("15") && densCol == 0)
                            {
                                densCol = j;
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            if (headerMark != 0 || cutPointCol != 0 || disVVCol != 0 || cumvvCol != 0 || densCol != 0)
            {
                // Rows from firstDataRow to 99 are read until four consecutive rows have an empty
                // cut-point cell. Only the cut-point cell decides whether a row counts as empty.
                for (int k = firstDataRow; k < 100 && emptyRows < 4; k++)
                {
                    Object cutPoint = xls.GetCellValue(sheetIndex, k, cutPointCol, ref XF);
                    Object disMM = xls.GetCellValue(sheetIndex, k, disMMCol, ref XF);
                    Object disVV = xls.GetCellValue(sheetIndex, k, disVVCol, ref XF);
                    Object cumMM = xls.GetCellValue(sheetIndex, k, cummmCol, ref XF);
                    Object cumVV = xls.GetCellValue(sheetIndex, k, cumvvCol, ref XF);
                    Object dens = xls.GetCellValue(sheetIndex, k, densCol, ref XF);
                    if (cutPoint != null)
                    {
                        string cutPointLabel = cutPoint.ToString();
                        string disMMText = "";
                        string disVVText = "";
                        string cumMMText = "";
                        string cumVVText = "";
                        string densText = "";
                        if (disMM != null)
                        {
                            disMMText = disMM.ToString();
                            // Labels are translated through _componentTable, for example "NC4" to
                            // "N-BUTANE", only until three consecutive misses. After the third
                            // miss nameMatchCount is above 2, so no later label is looked up at
                            // all. A hit resets the count, and only rows with a left distillate
                            // value are looked up.
                            if (nameMatchCount <= 2)
                            {
                                if (_componentTable.TryGetValue(cutPointLabel, out cutPointLabel))
                                {
                                    nameMatchCount = 0;
                                }
                                else
                                {
                                    // TryGetValue sets cutPointLabel to null on a miss, so the raw label
                                    // is restored.
                                    cutPointLabel = cutPoint.ToString();
                                    nameMatchCount++;
                                }
                            }
                            // Add throws ArgumentException if a cut-point label occurs twice.
                            _distDISmmTable.Add(cutPointLabel, disMMText);
                        }
                        if (disVV != null)
                        {
                            disVVText = disVV.ToString();
                            _distDISvvTable.Add(cutPointLabel, disVVText);
                        }
                        if (cumMM != null)
                        {
                            cumMMText = cumMM.ToString();
                            _distCUMmmTable.Add(cutPointLabel, cumMMText);
                        }
                        if (cumVV != null)
                        {
                            cumVVText = cumVV.ToString();
                            _distCUMvvTable.Add(cutPointLabel, cumVVText);
                        }
                        if (dens != null)
                        {
                            densText = dens.ToString();
                            _distDensTable.Add(cutPointLabel, densText);
                        }

                        // An N-BUTANE row becomes a light-end gas cut: its yields are the row's
                        // cumulative percentages and its density is the row's density. Empty cells
                        // give empty strings, which the yield writer later skips. totalCutNumber
                        // is advanced only after the cut has taken its P-index.
                        if (cutPointLabel == "N-BUTANE")
                        {//8.88889
                            enterLightEndGasCutFromDistillationSheet("IBP-8.8889", cumMMText, cumVVText, densText, ref totalCutNumber);
                            totalCutNumber++;
                        }
                        else if (cutPointLabel == "GPL")
                        {
                            // "GPL" is matched on its raw text, since the label has no
                            // _componentTable entry, and it makes the "IBP-15.0" gas cut in the
                            // same way.
                            enterLightEndGasCutFromDistillationSheet("IBP-15.0", cumMMText, cumVVText, densText, ref totalCutNumber);
                            totalCutNumber++;
                        }
                        emptyRows = 0;
                    }
                    else { emptyRows++; }

                }
            }
        }

        /// <summary>
        /// Reads a carbon-number table: one block for a cut with its TBP range, and optionally a
        /// second block for the crude further down. Each value is keyed by carbon number and column
        /// header: "6" and "Napht." give "6 Napht.", which _componentTable maps to "C6-NAPHTHENES".
        /// </summary>
        private void GasChromatographySheet(int sheetIndex, int gacInitRow, int gacInitCol)
        {
            int carbonNumberCol = 1;
            int cutTbpCol = 1;
            int cutDataRow = 0;
            int crudeDataRow = 0;
            int crudeHeaderRow = 0;
            int crudeColCount = 0;
            int cutColCount = 0;
            int cutHeaderRow = 0;
            int cutEmptyRows = 0;
            int headersFound = 0;
            int emptyCols = 0;
            string cutRange = "";
            bool cutDataFound = false;
            int crudeColsSearched = 0; //tbp rows
            int crudeEmptyRows = 0;
            string crudeRange = "";
            bool crudeDataFound = false;
            // Columns from one left of the title up to 14 are scanned down to row 26 until two
            // headers are counted: the cut's "Carbon number" cell and its "TBP RANGE" cell.
            for (int i = gacInitCol - 1; i < 15; i++)
            {
                if (headersFound >= 2) { break; }
                else
                {
                    for (int j = gacInitRow; j < 27; j++)
                    {
                        if (headersFound >= 2) { break; }
                        else
                        {
                            Object val = xls.GetCellValue(sheetIndex, j, i, ref XF);
                            string cellText = "";
                            if (val != null)
                            {
                                cellText = val.ToString();
                                if (cellText.Contains("Carbon number")) //carbon sums
                                {
                                    carbonNumberCol = i;
                                    cutHeaderRow = j;
                                    bool inCutGroup = false;
                                    bool inCrudeGroup = false;
                                    // The row above the header row holds group labels. A column
                                    // with "cut" starts the cut group and sets cutTbpCol, so
                                    // cutTbpCol ends as the last column labelled "cut". A column
                                    // with only a header cell extends the current group. Two
                                    // consecutive columns empty in both rows end the scan.
                                    for (int k = i; k < 30; k++)
                                    {
                                        if (emptyCols > 1) { break; }
                                        else
                                        {
                                            Object groupLabelCell = xls.GetCellValue(sheetIndex, cutHeaderRow - 1, k, ref XF);
                                            Object headerCell = xls.GetCellValue(sheetIndex, cutHeaderRow, k, ref XF);
                                            if (groupLabelCell != null)
                                            {
                                                string groupLabel = groupLabelCell.ToString();
                                                if (groupLabel.Contains("cut"))
                                                {
                                                    cutTbpCol = k;
                                                    cutColCount++;
                                                    inCutGroup = true;
                                                    inCrudeGroup = false;
                                                    emptyCols = 0;
                                                }
                                                else if (groupLabel.Contains("crude"))
                                                {
                                                    crudeColCount++;
                                                    inCutGroup = false;
                                                    inCrudeGroup = true;
                                                    emptyCols = 0;
                                                }
                                            }
                                            else
                                                if (headerCell != null)
                                                {
                                                    if (inCutGroup) { cutColCount++; emptyCols = 0; }
                                                    if (inCrudeGroup) { crudeColCount++; emptyCols = 0; }
                                                }
                                                else { emptyCols++; }
                                        }
                                    }

                                    // The first non-empty carbon-number cell below the header, up
                                    // to row 49, is the first data row.
                                    for (int l = (j + 1); l < 50; l++)
                                    {
                                        if (cutDataFound) { break; }
                                        else
                                        {
                                            if (xls.GetCellValue(sheetIndex, l, carbonNumberCol, ref XF) != null)
                                            {
                                                cutDataRow = l;
                                                cutDataFound = true;
                                            }
                                        }
                                    }

                                    headersFound++;
                                }
                                if (cellText.Contains("TBP RANGE"))  //tbpRows
                                {
                                    for (int k = i; k < 15; k++)
                                    {
                                        Object rangeCell = xls.GetCellValue(sheetIndex, j, k, ref XF);
                                        if (rangeCell != null)
                                        {
                                            string rangeText = rangeCell.ToString();
                                            // The first cell right of TBP RANGE that holds "-" or
                                            // "+" is the cut range, cleaned by fixCutTempRange.
                                            if (rangeText.Contains("-") || rangeText.Contains("+"))
                                            {
                                                cutRange = fixCutTempRange(rangeText);
                                                headersFound++;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The crude block is searched for from seven rows below the cut data, in
            // carbonNumberCol and the columns to its right. crudeColsSearched counts the columns
            // searched: up to four are tried, the count restarts when the crude data row is found,
            // and finding the crude TBP range adds 10 so both loops end. The crude "Carbon number"
            // header must therefore be met before its TBP RANGE cell in this column-by-column,
            // top-down order.
            if (cutDataFound)
            {
                for (int m = 0; m < 15; m++)
                {
                    if (crudeColsSearched >= 4) { break; }
                    else
                    {
                        for (int n = cutDataRow + 7; n < 38 + cutDataRow; n++)
                        {
                            if (crudeColsSearched >= 4) { break; }
                            else
                            {
                                Object blockCell = xls.GetCellValue(sheetIndex, n, (carbonNumberCol + m), ref XF);
                                string blockText = "";
                                if (blockCell != null)
                                {
                                    blockText = blockCell.ToString();

                                    if (blockText.Contains("Carbon number"))
                                    {
                                        crudeHeaderRow = n;
                                        for (int q = n + 1; q < 50; q++)
                                        {
                                            if (crudeDataFound) { break; }
                                            else
                                            {
                                                if (xls.GetCellValue(sheetIndex, q, carbonNumberCol, ref XF) != null)
                                                {

                                                    crudeDataRow = q;
                                                    crudeColsSearched = 0;
                                                    crudeDataFound = true;
                                                }
                                            }
                                        }
                                    }
                                    if (blockText.Contains("TBP RANGE"))
                                    {

                                        for (int p = m; p < 15; p++)
                                        {
                                            Object rangeCell = xls.GetCellValue(sheetIndex, n, p, ref XF);
                                            if (rangeCell != null)
                                            {
                                                string rangeText = rangeCell.ToString();
                                                if (rangeText.Contains("-") || rangeText.Contains("+"))
                                                {
                                                    crudeRange = fixCutTempRange(rangeText);
                                                    crudeColsSearched += 10;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        crudeColsSearched++;
                    }
                }
            }
            // The cut block is read from cutDataRow to 99. cutEmptyRows is not reset when a filled
            // row follows, so the fourth empty carbon-number cell in total ends the block.
            for (int r = cutDataRow; r < 100; r++)
            {
                if (cutEmptyRows >= 4) { break; }
                else
                {
                    Object carbonCell = xls.GetCellValue(sheetIndex, r, carbonNumberCol, ref XF);
                    if (carbonCell != null)
                    {
                        string carbonNumber = carbonCell.ToString();

                        // Values are read across cutColCount columns starting at cutTbpCol, with
                        // headers from cutHeaderRow, and each one is stored under the cut range on
                        // a "% m/m" basis.
                        for (int s = 0; s < cutColCount; s++)
                        {
                            Object headerCell = xls.GetCellValue(sheetIndex, cutHeaderRow, (cutTbpCol + s), ref XF);
                            Object valueCell = xls.GetCellValue(sheetIndex, r, (cutTbpCol + s), ref XF);
                            if (valueCell != null)
                            {
                                string header = headerCell.ToString();
                                string value = valueCell.ToString();

                                string component = carbonNumber + " " + header;
                                string gcKey = (cutRange + "|1|" + "% m/m" + "|2|" + "" + "|3|");

                                // TryGetValue clears component on a miss, so the text is
                                // rebuilt.
                                if (!_componentTable.TryGetValue(component, out component))
                                {//this is to keep the old prop from before we added the Total and don't make new cut or add the result together
                                    component = carbonNumber + " " + header;
                                    if (component.Contains("Total"))
                                    {
                                        // Totals are also stored as a cut property under their own
                                        // name. They stay in the GC table but are filtered out by
                                        // "Total" when the XML is written. A Total column is named
                                        // "Total 6", not "6 Total": the name becomes an element
                                        // name, which cannot begin with a digit.
                                        addCutPropDicDicEntry((header.Contains("Total") ? header + " " + carbonNumber : component) + "|1|" + "% m/m" + "|2|" + "" + "|3|", cutRange, value);
                                    }
                                    else
                                    {
                                        // Labels that are neither known nor totals get a
                                        // "_NOTFOUND" suffix; they are kept in the table but left
                                        // out of the GC cuts written later.
                                        component = component + "_NOTFOUND";
                                    }
                                }

                                addGCPropDicDicEntry(ref _assayGCDataTableFromGCSummary, gcKey, component, value);
                            }
                        }
                    }
                    else
                    {
                        cutEmptyRows++;
                    }
                }
            }

            if (crudeDataFound)
            {
                // The crude block reads the same columns as the cut block, cutTbpCol and
                // cutColCount, with headers from crudeHeaderRow and keys under crudeRange.
                // crudeEmptyRows likewise counts empty rows in total.
                for (int t = crudeDataRow; t < 100; t++)
                {
                    if (crudeEmptyRows >= 4) { break; }
                    else
                    {
                        Object carbonCell = xls.GetCellValue(sheetIndex, t, carbonNumberCol, ref XF);
                        if (carbonCell != null)
                        {
                            string carbonNumber = carbonCell.ToString();

                            for (int u = 0; u < cutColCount; u++)
                            {
                                Object headerCell = xls.GetCellValue(sheetIndex, crudeHeaderRow, (cutTbpCol + u), ref XF);
                                Object valueCell = xls.GetCellValue(sheetIndex, t, (cutTbpCol + u), ref XF);
                                if (valueCell != null)
                                {
                                    string header = headerCell.ToString();
                                    string value = valueCell.ToString();
                                    string gcKey = (crudeRange + "|1|" + "% m/m" + "|2|" + "" + "|3|");
                                    string component = (carbonNumber + " " + header);
                                    if (!_componentTable.TryGetValue(component, out component))
                                    {//this is to keep the old prop from before we added the Total and don't make new cut or add the result together
                                        component = carbonNumber + " " + header;
                                        if (component.Contains("Total"))
                                        {
                                            addCutPropDicDicEntry((header.Contains("Total") ? header + " " + carbonNumber : component) + "|1|" + "% m/m" + "|2|" + "" + "|3|", crudeRange, value);
                                        }
                                        else
                                        {
                                            component = component + "_NOTFOUND";
                                        }
                                    }
                                    addGCPropDicDicEntry(ref _assayGCDataTableFromGCSummary, gcKey, component, value);
                                }
                            }
                        }
                        else
                        {
                            crudeEmptyRows++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a per-component list: component names run down the TBP RANGE column and values sit
        /// in cut and crude columns to the right. Crude columns go to the "Crude" block and cut
        /// columns to the sheet's one cut range, and the unit text under each header is part of the
        /// key.
        /// </summary>
        private void GasChromatographyComponentSheet(int sheetIndex, int gccInitRow, int gccInitCol)
        {
            string cutRange = "";
            int unitRow = 0;
            int valueColCount = 0;
            int headerRow = 0;
            int firstDataRow = 0;
            int emptyRows = 0;

            int cutTbpCol = 1;
            int carbonCol = 1;

            int colFlag = 0;
            // Columns from one left of the title to 14, and rows from the title to 14, are scanned
            // for the layout.
            for (int i = gccInitCol - 1; i < 15; i++)
            {
                for (int j = gccInitRow; j < 15; j++)
                {
                    Object val = xls.GetCellValue(sheetIndex, j, i, ref XF);
                    if (val != null)
                    {
                        string cellText = val.ToString();
                        // The TBP RANGE cell fixes the name column. Every cell to its right
                        // containing "-" overwrites cutRange, so the rightmost range on that row
                        // wins.
                        if (cellText.Contains("TBP RANGE") || cellText.Contains("TBP Range"))
                        {
                            cutTbpCol = i;

                            for (int k = i; k < 15; k++)
                            {
                                Object rangeCell = xls.GetCellValue(sheetIndex, j, k, ref XF);
                                if (rangeCell != null)
                                {
                                    string rangeText = rangeCell.ToString();
                                    if (rangeText.Contains("-"))
                                    {
                                        cutRange = fixCutTempRange(rangeText);
                                        colFlag++;
                                    }
                                    else if (rangeText.Contains("°"))
                                    {
                                        if (rangeText.Contains("F"))
                                        {
                                            colFlag++;
                                        }
                                        else if (rangeText.Contains("C"))
                                        {
                                            colFlag++;
                                        }
                                        else if (rangeText.Contains("R"))
                                        {
                                            colFlag++;
                                        }
                                    }
                                    else if (rangeText.Contains("K")) //K is for "VBN"
                                    {
                                        colFlag++;
                                    }
                                }
                            }
                        }
                        else if (cellText.Contains("Gas Chromatography"))
                        {//compColSize
                            // On the "Gas Chromatography" header row, a column counts as a value
                            // column when its header contains "ut" or "rude" and the cell below is
                            // not a "v/v" unit. The first such column becomes carbonCol and
                            // valueColCount counts them; values are later read from carbonCol
                            // across that many adjacent columns.
                            headerRow = j;
                            for (int l = 1; l < 15; l++)
                            {
                                Object headerCell = xls.GetCellValue(sheetIndex, j, l, ref XF);
                                if (headerCell != null)
                                {
                                    string headerText = headerCell.ToString();
                                    Object unitCell = xls.GetCellValue(sheetIndex, j + 1, l, ref XF);

                                    if (unitCell != null)
                                    {
                                        string unitText = unitCell.ToString();
                                        if (!unitText.Contains("v/v"))
                                        {
                                            if (unitRow == 0)
                                            {
                                                // unitRow is the row just below the header row, set
                                                // by the first value column found.
                                                unitRow = j + 1;
                                            }
                                            if (headerText.Contains("ut")) //cut
                                            {
                                                if (carbonCol == 1)
                                                {
                                                    carbonCol = l;
                                                    colFlag++;
                                                }
                                                valueColCount++;
                                            }
                                            else if (headerText.Contains("rude"))
                                            {
                                                if (carbonCol == 1)
                                                {
                                                    carbonCol = l;
                                                    colFlag++;
                                                }
                                                valueColCount++;
                                            }
                                        }
                                    }
                                }
                            }

                            // The first non-empty cell below the header row in the scanned column,
                            // up to row 19, is the first data row.
                            for (int m = j + 1; m < 20; m++) //handles sheets where there is no space between the tbp range and the col with the carbon sums
                            {
                                if (firstDataRow != 0) { break; }
                                else
                                {
                                    if (xls.GetCellValue(sheetIndex, m, i, ref XF) != null)
                                    {
                                        firstDataRow = m;
                                        colFlag++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Rows are read until four consecutive rows have no component name, or up to row 299.
            for (int n = firstDataRow; n < 300; n++)
            {
                if (emptyRows >= 4) { break; }
                else
                {
                    Object componentCell = xls.GetCellValue(sheetIndex, n, cutTbpCol, ref XF); //Component
                    if (componentCell != null)
                    {
                        for (int o = 0; o < valueColCount; o++)
                        {
                            Object nameCell = xls.GetCellValue(sheetIndex, n, cutTbpCol, ref XF);//Component
                            Object valueCell = xls.GetCellValue(sheetIndex, n, (carbonCol + o), ref XF);//Val
                            if (valueCell != null)
                            {
                                string componentName = nameCell.ToString();
                                string value = valueCell.ToString();

                                Object headerCell = xls.GetCellValue(sheetIndex, headerRow, carbonCol + o, ref XF);
                                Object unitCell = xls.GetCellValue(sheetIndex, unitRow, carbonCol + o, ref XF);
                                if (headerCell != null && unitCell != null)
                                {
                                    string header = headerCell.ToString();
                                    string unit = unitCell.ToString();

                                    // Each value's column header decides its block: "rude" columns
                                    // go under "Crude", "ut" columns under cutRange, each keyed
                                    // with that column's own unit text. So different units of one
                                    // component land in separate blocks, and a name missing from
                                    // _componentTable gets "_NOTFOUND".
                                    if (header.Contains("rude"))
                                    {
                                        string gcKey = ("Crude" + "|1|" + unit + "|2|" + "" + "|3|");
                                        string componentLabel;
                                        if (!_componentTable.TryGetValue(componentName, out componentLabel))
                                        { componentLabel = componentName + "_NOTFOUND"; }
                                        addGCPropDicDicEntry(ref _assayGCDataTableFromGCComponents, gcKey, componentLabel, value);
                                    }
                                    else if (header.Contains("ut"))
                                    {
                                        string gcKey = (cutRange + "|1|" + unit + "|2|" + "" + "|3|");
                                        string componentLabel;
                                        if (!_componentTable.TryGetValue(componentName, out componentLabel)) { componentLabel = componentName + "_NOTFOUND"; }
                                        addGCPropDicDicEntry(ref _assayGCDataTableFromGCComponents, gcKey, componentLabel, value);
                                    }
                                }
                            }
                        }
                        emptyRows = 0;
                    }
                    else
                    {
                        emptyRows++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads table 2c. It works like GasChromatographyComponentSheet, but the value columns are
        /// those whose header on the "Gas Chromatography" row contains "m/m", and every value goes
        /// under cutRange with the fixed unit "%m/m"; there is no crude block.
        /// </summary>
        private void GasChromatographyComponentSheet2(int sheetIndex, int gccInitRow, int gccInitCol)
        {
            string cutRange = "";
            int valueColCount = 0;
            int headerRow = 0;
            int firstDataRow = 0;
            int emptyRows = 0;

            int cutTbpCol = 1;
            int carbonCol = 1;

            int colFlag = 0;

            for (int i = gccInitCol - 1; i < 15; i++)
            {
                for (int j = gccInitRow; j < 15; j++)
                {
                    Object val = xls.GetCellValue(sheetIndex, j, i, ref XF);
                    if (val != null)
                    {
                        string cellText = val.ToString();
                        if (cellText.Contains("TBP RANGE") || cellText.Contains("TBP Range"))
                        {
                            cutTbpCol = i;

                            for (int k = i; k < 15; k++)
                            {
                                Object rangeCell = xls.GetCellValue(sheetIndex, j, k, ref XF);
                                if (rangeCell != null)
                                {
                                    string rangeText = rangeCell.ToString();
                                    if (rangeText.Contains("-"))
                                    {
                                        cutRange = fixCutTempRange(rangeText);
                                        colFlag++;
                                    }
                                    else if (rangeText.Contains("°"))
                                    {
                                        if (rangeText.Contains("F"))
                                        {
                                            colFlag++;
                                        }
                                        else if (rangeText.Contains("C"))
                                        {
                                            colFlag++;
                                        }
                                        else if (rangeText.Contains("R"))
                                        {
                                            colFlag++;
                                        }
                                    }
                                    else if (rangeText.Contains("K")) //K is for "VBN"
                                    {
                                        colFlag++;
                                    }
                                }
                            }
                        }
                        else if (cellText.Contains("Gas Chromatography"))
                        {//compColSize
                            headerRow = j;
                            for (int l = 1; l < 15; l++)
                            {
                                Object headerCell = xls.GetCellValue(sheetIndex, j, l, ref XF);
                                if (headerCell != null)
                                {
                                    string headerText = headerCell.ToString();

                                    if (headerText.Contains("m/m"))
                                    {
                                        // carbonCol ends at the last m/m column found. Value
                                        // columns are read rightward from there, valueColCount of
                                        // them.
                                        carbonCol = l;

                                        colFlag++;
                                        valueColCount++;
                                    }
                                }
                            }

                            // The first non-empty cell below the header row in the scanned column,
                            // within the next 14 rows, starts the data.
                            for (int m = j + 1; m < (15 + j); m++) //handles sheets where there is no space between the tbp range and the col with the carbon sums
                            {

                                if (firstDataRow != 0) { break; }
                                else
                                {
                                    if (xls.GetCellValue(sheetIndex, m, i, ref XF) != null)
                                    {
                                        firstDataRow = m;

                                        colFlag++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int n = firstDataRow; n < 300; n++)
            {
                if (emptyRows >= 4) { break; }
                else
                {
                    Object componentCell = xls.GetCellValue(sheetIndex, n, cutTbpCol, ref XF); //Component
                    if (componentCell != null)
                    {
                        for (int o = 0; o < valueColCount; o++)
                        {
                            Object nameCell = xls.GetCellValue(sheetIndex, n, cutTbpCol, ref XF);//Component
                            Object valueCell = xls.GetCellValue(sheetIndex, n, (carbonCol + o), ref XF);//Val
                            if (valueCell != null)
                            {
                                string componentName = nameCell.ToString();
                                string value = valueCell.ToString();

                                Object headerCell = xls.GetCellValue(sheetIndex, headerRow, carbonCol + o, ref XF);


                                if (headerCell != null)
                                {
                                    string header = headerCell.ToString();


                                    // The key uses "%m/m" without a space; UnitNodeStringFixUp
                                    // turns both spellings into "wt %" when the XML is written.
                                    string gcKey = (cutRange + "|1|" + "%m/m" + "|2|" + "" + "|3|");
                                    string componentLabel;
                                    if (!_componentTable.TryGetValue(componentName, out componentLabel)) { componentLabel = componentName + "_NOTFOUND"; }
                                    addGCPropDicDicEntry(ref _assayGCDataTableFromGCComponents, gcKey, componentLabel, value);

                                }
                            }
                        }
                        emptyRows = 0;
                    }
                    else
                    {
                        emptyRows++;
                    }
                }
            }
        }

        private void SulphurCompoundSheet(int sheetIndex, int scsInitRow, int scsInitCol)
        {
        }

        /// <summary>
        /// Reads a cut table, made of a TBP range header row followed by property rows. headerMarks
        /// counts 7 header markers: range column, density column pair, range data column, name
        /// column and yield columns. Rows are read only when the count is exactly 7.
        /// </summary>
        private void CutSheet(int sheetIndex, int cusInitRow, int cusInitCol, ref int totalCutNumber)//sheetIndex is for Assay Sheet, cusInitCol is the column body, totalCutNumber is the total number of cuts
        {
            // Despite its name, cutRangeCol holds the row of the TBP RANGE cell: cut ranges are
            // read from that row, and the data scan starts there.
            int cutRangeCol = 0;
            int nameColumn = 1;
            int densityCol = 1;
            // ccvColumn and ctpColumn start at 1, and that value doubles as the "not yet found"
            // mark in the header scan.
            int ctpColumn = 1;
            int ccvColumn = 1;
            int extraColumn = 1;
            int firstCutCol = 0;

            int cutColSpan = 0;
            int yieldRowsLeft = 0;
            int unmatchedRows = 0;
            int headerMarks = 0;

            bool aromaTics = false;
            bool distillateTics = false;

            string comp = "";
            string yield = "";
            string prop = "";

            int emptyCells = 0;
            // Columns from cusInitCol to 14 are scanned top-down to row 29. The marks come from:
            // the TBP RANGE cell itself (1), the next cell with "C" (2), the first range (1), the
            // DENSITY cell (1) and the YIELD % ON CRUDE cell (2).
            for (int i = cusInitCol; i < 15 && headerMarks < 7; i++)
            {
                for (int j = cusInitRow; j < 30 && headerMarks < 7; j++)
                {
                    string cell = ""; //Value of Object Matrix
                    Object cellValue = xls.GetCellValue(sheetIndex, j, i, ref XF); //pulled

                    if (cellValue != null)
                    {
                        cell = cellValue.ToString();

                        if (cell.Contains("TBP RANGE"))//contains TRP Ranges
                        {
                            cutRangeCol = j;
                            for (int k = i; k < 27; k++)
                            {
                                if (emptyCells >= 3) { break; }
                                else
                                {
                                    string headerText = "";
                                    Object headerCell = xls.GetCellValue(sheetIndex, j, k, ref XF);
                                    if (headerCell != null)
                                    {
                                        headerText = headerCell.ToString();
                                        // k starts at the TBP RANGE column, so the first filled
                                        // cell met is the TBP RANGE cell itself. It holds
                                        // ccvColumn until a YIELD % ON CRUDE cell replaces it.
                                        if (ccvColumn == 1)
                                        {
                                            ccvColumn = k; headerMarks++; 
                                        }
                                        else if (headerText.Contains("C") && ctpColumn == 1)
                                        {
                                            // The next cell containing "C" is the unit column that
                                            // the row collectors read as UnitColInt, and the
                                            // column left of it is their parameter column.
                                            densityCol = k;
                                            ctpColumn = k - 1;
                                            headerMarks = headerMarks + 2;
                                        }
                                        else if (headerText.Contains("-") || headerText.Contains("+"))
                                        {
                                            if (cutColSpan == 0)
                                            {
                                                // firstCutCol is the first range column. Cut values
                                                // are read from there across cutColSpan columns, up to
                                                // the last range, empty columns between included.
                                                firstCutCol = k; headerMarks++;
                                            }
                                            cutColSpan = k - firstCutCol + 1;

                                            // Ranges are cleaned before being registered, and the
                                            // collectors clean the same header cells, so both use
                                            // the same keys.
                                            headerText = fixCutTempRange(headerText);

                                            // The range takes the current shared number as its
                                            // P-index; a range already in the list is given the
                                            // new number.
                                            addDicEntry(ref _assayCutList, headerText, totalCutNumber);
                                            totalCutNumber++;
                                            emptyCells = 0; //counter to end index search
                                        }
                                    }

                                    else
                                    {
                                        // Once ranges have started, three consecutive empty cells
                                        // end the row; empty cells before the first range are
                                        // passed over.
                                        if (cutColSpan > 0) { emptyCells++; }//Apparently Spread, So finish on empty
                                    }
                                }
                            }
                        }
                        else if (cell.Contains("DENSITY")) { nameColumn = i; headerMarks++; }
                        else if (cell.Contains("YIELD % ON CRUDE"))
                        {
                            // YIELD % ON CRUDE moves ccvColumn to its own column and makes the
                            // column right of it the extra column, used for aromatic
                            // sub-properties.
                            ccvColumn = i; extraColumn = i + 1; headerMarks = headerMarks + 2;
                        }
                    }
                }
            }

            // Rows from the range row to 99 are classified until four consecutive rows go
            // unmatched; after that the loop runs on without reading.
            for (int n = cutRangeCol; n < 100; n++)
            {
                if (headerMarks == 7 && unmatchedRows < 4)
                {
                    Object nameCell = xls.GetCellValue(sheetIndex, n, nameColumn, ref XF); //property name
                    Object yieldCell = xls.GetCellValue(sheetIndex, n, ccvColumn, ref XF);
                    Object extraCell = xls.GetCellValue(sheetIndex, n, extraColumn, ref XF);

                    if (nameCell != null)
                    {//gets all values for cut data matrixs

                        comp = nameCell.ToString();

                        // Section titles in the name column switch between aromatic and
                        // distillation handling for the unnamed rows that follow. On named rows,
                        // yield and prop keep their values from the last unnamed row.
                        if (comp.Contains("AROMATICS") || comp.Contains("PNA ANALYSIS"))
                        {
                            aromaTics = true;
                            distillateTics = false;
                        }
                        else if (comp.Contains("DISTILLATION"))
                        {
                            aromaTics = false;
                            distillateTics = true;
                        }
                    }
                    else
                    {
                        comp = null;
                        if (yieldCell != null)
                        {
                            yield = yieldCell.ToString();
                            // yieldRowsLeft is set on the row holding the YIELD text, and the
                            // yield branch below runs on that same row first. So that row and the
                            // next are read as yields, unless the distillation branch takes them.
                            if(yield.Contains("YIELD")){ yieldRowsLeft = 2; } // For Aromatics Sheets
                        }
                        else { yield = null; }

                        if (extraCell != null)
                        {
                            prop = "Aromatic" + extraCell.ToString();
                        }
                        else { prop = null; }
                    }

                    string componentLabel;
                    // Branch order matters: a known component name sends the row to the cut-sheet
                    // GC table, and the following branch stores other named rows as cut
                    // properties. The remaining branches all require an empty name cell.
                    if (comp != null && _componentTable.TryGetValue(NameNodeStringFixUp(comp), out componentLabel))
                    {//sends to gcdata
                        collectGCDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, componentLabel);
                        unmatchedRows = 0;
                    }
                    else if (comp != null && (!comp.Contains("DISTILLATION") || !comp.Contains("AROMATICS")))
                    {//sends to selfproperty                        
                        collectCutPropDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, comp, ctpColumn, densityCol);
                        unmatchedRows = 0;
                    }
                    else if (distillateTics && comp == null && yield != null)
                    {//send to distribution
                        // In a distillation section, an unnamed row with text in the yield column
                        // is a distribution point labelled by that text.
                        collectCutDistDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, yield);
                        unmatchedRows = 0;
                    }
                    else if (comp == null && yieldRowsLeft > 0) // pick up on aromatics
                    {//send to yield
                        // Yield rows use the text in the unit column, for example "% m/m", as the
                        // yield table key.
                        collectCutYieldDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, densityCol);
                        yieldRowsLeft--;
                        unmatchedRows = 0;
                    }
                    else if (aromaTics && comp == null && yield != null)
                    {//send to selfprops for "extra" aromatic info
                        // In an aromatic section, an unnamed row becomes a cut property named by
                        // its yield-column text or, failing that, by "Aromatic" plus the extra
                        // column's text.
                        collectCutPropDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, yield, ctpColumn, densityCol);
                        unmatchedRows = 0;
                    }
                    else if (aromaTics && comp == null && yield == null && prop != null)
                    {
                        collectCutPropDataInRow(sheetIndex, firstCutCol, cutColSpan, cutRangeCol, n, prop, ctpColumn, densityCol);
                        unmatchedRows = 0;
                    }
                    else { unmatchedRows++; }
                }
            }
        }

        /// <summary>
        /// Registers a light-end gas cut from the distillation sheet. The range enters the cut list
        /// with the current number, which the caller then advances; the two cumulative percentages
        /// enter the yield table under "% m/m" and "% v/v"; the density becomes a "DENSITY @ 15°C"
        /// property in Kg/l.
        /// </summary>
        private void enterLightEndGasCutFromDistillationSheet(string CutRange, string YieldByWt, string YieldByVol,
                                                              string Density, ref int totalCutNumber)
        {
            addDicEntry(ref _assayCutList, CutRange, totalCutNumber);
            addYieldCutDicDicEntry("% m/m", CutRange, YieldByWt);
            addYieldCutDicDicEntry("% v/v", CutRange, YieldByVol);
            addCutPropDicDicEntry("DENSITY @ 15°C" + "|1|" + "Kg/l" + "|2|" + "" + "|3|", CutRange, Density);
        }

        #endregion //Tab Categorizing Evaluations

        #region add to Table Boiler Plates
        private void addDicDicEntry(ref Dictionary<string, Dictionary<string, string>> myTable, string myKey1, string myKey2, string myValue)
        {
            if (!myTable.ContainsKey(myKey1)) { myTable.Add(myKey1, new Dictionary<string, string>()); }
            if (!myTable[myKey1].ContainsKey(myKey2)) { myTable[myKey1].Add(myKey2, null); }
            myTable[myKey1][myKey2] = myValue;
        }

        /// <summary>
        /// "0" values are never stored. An empty stored value is replaced. Otherwise a repeat is
        /// summed through AddEntriesTogether, except for BENZENE, where the first value is kept.
        /// Example: "1.2" and then "0,3" for the same key and label give "1.5".
        /// </summary>
        private void addGCPropDicDicEntry(ref Dictionary<string, Dictionary<string, string>> myTable, string myKey1, string myKey2, string myValue)
        {
            if (myValue != "0") /*fix bloat*/
            {
                if (!myTable.ContainsKey(myKey1)) { myTable.Add(myKey1, new Dictionary<string, string>()); }
                if (!myTable[myKey1].ContainsKey(myKey2)) { myTable[myKey1].Add(myKey2, ""); }
                if (myTable[myKey1][myKey2] == "") { myTable[myKey1][myKey2] = myValue; }
                else if (myTable[myKey1][myKey2] != "" && myKey2 != "BENZENE") //sums them if the compount has two rows defined for a single cut AKA:Aromatics
                {
                    myTable[myKey1][myKey2] = AddEntriesTogether(myTable[myKey1][myKey2], myValue);
                }
            }
        }
        //Convert strings to doubles, add them, return a string
        private string AddEntriesTogether(string myTableValue, string myEntryValue)
        {
            // Cleaned as the XML values are ("<", ">", "[C]" dropped, decimal comma made a point)
            // and parsed culture-invariant. Text that is still not a number throws FormatException.
            double myTblVal = Convert.ToDouble(fixEntryValue(myTableValue), CultureInfo.InvariantCulture);
            double myEntVal = Convert.ToDouble(fixEntryValue(myEntryValue), CultureInfo.InvariantCulture);

            // Formatted with the invariant culture, so a stored sum always uses a decimal point.
            return Convert.ToString(myTblVal + myEntVal, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A later value for the same property and range overwrites the earlier one, so the last
        /// row read wins.
        /// </summary>
        private void addCutPropDicDicEntry(string myKey1, string myKey2, string myValue)
        {
            //skips "-2146826265", which comes from "#VALUE!"
            if (myValue != "-2146826265")
            {
                if (!_assayCutPropTable.ContainsKey(myKey1)) { _assayCutPropTable.Add(myKey1, new Dictionary<string, string>()); }
                if (!_assayCutPropTable[myKey1].ContainsKey(myKey2)) { _assayCutPropTable[myKey1].Add(myKey2, ""); }
                _assayCutPropTable[myKey1][myKey2] = myValue;
            }
        }

        /// <summary>
        /// The same error value is skipped here, and a later value for the same unit and range
        /// overwrites the earlier one.
        /// </summary>
        private void addYieldCutDicDicEntry(string myKey1, string myKey2, string myValue)
        {
            if (myValue != "-2146826265")
            {
                if (!_assayCutYieldTable.ContainsKey(myKey1)) { _assayCutYieldTable.Add(myKey1, new Dictionary<string, string>()); }
                if (!_assayCutYieldTable[myKey1].ContainsKey(myKey2))
                {
                    _assayCutYieldTable[myKey1].Add(myKey2, null);
                }
                _assayCutYieldTable[myKey1][myKey2] = myValue;
            }
        }

        private void addDistCutDicDicEntry(string myKey1, string myKey2, string myValue)
        {
            if (!_assayCutDistTable.ContainsKey(myKey1)) { _assayCutDistTable.Add(myKey1, new Dictionary<string, string>()); }
            if (!_assayCutDistTable[myKey1].ContainsKey(myKey2)) { _assayCutDistTable[myKey1].Add(myKey2, null); }
            _assayCutDistTable[myKey1][myKey2] = myValue;
        }

        private void addDicEntry(ref Dictionary<string, string> myDictionary, string mycomponent, string myvalue)
        {
            if (!myDictionary.ContainsKey(mycomponent)) { myDictionary.Add(mycomponent, null); }
            myDictionary[mycomponent] = myvalue;
        }

        /// <summary>
        /// Sets the P-index for a range, overwriting any existing one; DistillationSheet and
        /// CutSheet both register their ranges through here.
        /// </summary>
        private void addDicEntry(ref Dictionary<string, int> myDictionary, string mycomponent, int myvalue)
        {
            if (!myDictionary.ContainsKey(mycomponent)) { myDictionary.Add(mycomponent, 0); }
            myDictionary[mycomponent] = myvalue;
        }
        #endregion //add to Table BoilerPlates

        #region Tab 3: CUTS evaluation/collection
        /// <summary>
        /// Stores one property row of a cut table: the unit from UnitColInt, the parameter from
        /// TempColInt, and one value per cut column. Example: "KINEMATIC VISCOSITY" with "50°C" and
        /// "mm²/s" gives the key "KINEMATIC VISCOSITY|1|mm²/s|2|C|3|50".
        /// </summary>
        private void collectCutPropDataInRow(int sheetIndex, int FirstCutCol, int NumOfCuts, int TitleRow, int CurrentRow,
                                             string PropertyName, int TempColInt, int UnitColInt)
        {
            Object paramCell = xls.GetCellValue(sheetIndex, CurrentRow, TempColInt, ref XF); //required
            Object unitCell = xls.GetCellValue(sheetIndex, CurrentRow, UnitColInt, ref XF); //required
            string paramValue;
            string unit;
            string tempUnit = "";
            bool paraFlag = false; // set when the unit is "dmm"
            if (unitCell != null)
            {
                unit = unitCell.ToString();
                if (unit.Contains("VBN"))
                    return; //skip rows with a "VBN" unit
                if (unit.Contains("dmm"))
                {
                    unit = "mm";
                    paraFlag = true;
                }
            }
            else { unit = ""; }

            if (paramCell != null)
            {
                paramValue = paramCell.ToString();
                paramValue = paramValue.Replace("°", "");//for KVIS

                // The tests run in order. A "C" in the parameter, or a KINEMATIC property, means
                // Celsius, and every "C" is removed. A name with two double quotes means Celsius
                // with the text left as it is. Then come "F", "K" and "R". A parameter matching
                // none keeps its text and gets no temperature unit.
                if (paramValue.Contains("C") || PropertyName.Contains("KINEMATIC")) { tempUnit = "C"; paramValue = paramValue.Replace("C", ""); }//for KVIS
                else if (PropertyName.Contains("\"\"")) { tempUnit = "C"; } //for GCC and kv
                else if (paramValue.Contains("F")) { tempUnit = "F"; paramValue = paramValue.Replace("F", ""); }
                else if (paramValue.Contains("K")) { tempUnit = "K"; paramValue = paramValue.Replace("K", ""); }
                else if (paramValue.Contains("R")) { tempUnit = "R"; paramValue = paramValue.Replace("R", ""); }

            }
            else { paramValue = ""; tempUnit = ""; }

            // With no unit, parameter or temperature unit, the property name itself is searched:
            // "VISCOSITY 210F" gives tempUnit "F" and parameter "210". The unit returned by
            // FindParametersInPropertyName is always empty.
            if (unit == "" && paramValue == "" && tempUnit == "") //for Kinimatic viscosity 210F also works on gcc
            {
                string[] parms = FindParametersInPropertyName(PropertyName);
                unit = parms[0];
                tempUnit = parms[1];
                paramValue = parms[2];
            }

            string myKey1 = PropertyName + "|1|" + unit + "|2|" + tempUnit + "|3|" + paramValue;

            // Columns from the first to the last range column; one without a range title is
            // skipped, whatever it holds.
            for (int k = FirstCutCol; k < FirstCutCol + NumOfCuts; k++)
            {
                Object cutrange = xls.GetCellValue(sheetIndex, TitleRow, k, ref XF);
                Object cutval = xls.GetCellValue(sheetIndex, CurrentRow, k, ref XF);

                if (cutval != null && cutrange != null)
                {
                    string myKey2 = cutrange.ToString();
                    string myValue = cutval.ToString();
                    myKey2 = fixCutTempRange(myKey2);
                    // Penetration values are cleaned by fixEntryValue and divided by ten, so "12"
                    // becomes "1.2".
                    if (paraFlag) //for the Numeric Penetration "DMM"
                    {
                        myValue = ConvertDMMUnitToMMForPenetration(fixEntryValue(myValue));
                    }
                    addCutPropDicDicEntry(myKey1, myKey2, myValue);
                }
            }
        }

        /// <summary>
        /// Stores a yield row: the text in PropertyColInt, the unit column, is the yield table key,
        /// and each cut column gives one value.
        /// </summary>
        private void collectCutYieldDataInRow(int sheetIndex, int FirstCutCol, int NumOfCuts, int TitleRow, int CurrentRow, int PropertyColInt)
        {
            for (int k = FirstCutCol; k < FirstCutCol + NumOfCuts; k++)
            {
                Object myProp = xls.GetCellValue(sheetIndex, CurrentRow, PropertyColInt, ref XF);
                Object cutrange = xls.GetCellValue(sheetIndex, TitleRow, k, ref XF);
                Object cutval = xls.GetCellValue(sheetIndex, CurrentRow, k, ref XF);

                if (cutval != null && cutrange != null)
                {
                    string myKey1 = myProp.ToString();
                    string myKey2 = cutrange.ToString();
                    string myValue = cutval.ToString();

                    myKey2 = fixCutTempRange(myKey2);

                    addYieldCutDicDicEntry(myKey1, myKey2, myValue);
                }
            }
        }

        private void collectCutDistDataInRow(int sheetIndex, int FirstCutCol, int NumOfCuts, int TitleRow, int CurrentRow, string PropertyName)
        {
            for (int k = FirstCutCol; k < FirstCutCol + NumOfCuts; k++)
            {
                Object cutrange = xls.GetCellValue(sheetIndex, TitleRow, k, ref XF);
                Object cutval = xls.GetCellValue(sheetIndex, CurrentRow, k, ref XF);

                if (cutval != null && cutrange != null)
                {
                    string myKey2 = cutrange.ToString();
                    string myValue = cutval.ToString();

                    myKey2 = fixCutTempRange(myKey2);

                    addDistCutDicDicEntry(myKey2, PropertyName, myValue);
                }
            }
        }

        /// <summary>
        /// Stores a component row from a cut sheet under each cut range on a "% m/m" basis; repeats
        /// of the component in the same range are summed by addGCPropDicDicEntry.
        /// </summary>
        private void collectGCDataInRow(int sheetIndex, int FirstCutCol, int NumOfCuts, int TitleRow, int CurrentRow, string PropertyName)
        {
            for (int k = FirstCutCol; k < FirstCutCol + NumOfCuts; k++)
            {
                Object cutrange = xls.GetCellValue(sheetIndex, TitleRow, k, ref XF);
                Object cutval = xls.GetCellValue(sheetIndex, CurrentRow, k, ref XF);

                if (cutval != null && cutrange != null)
                {
                    string myKey1 = cutrange.ToString();
                    string myValue = cutval.ToString();
                    myKey1 = fixCutTempRange(myKey1) + "|1|" + "% m/m" + "|2|" + "" + "|3|";
                    addGCPropDicDicEntry(ref _assayGCDataTableFromCuts, myKey1, PropertyName, myValue);
                }
            }
        }
        #endregion //Tab 3: Cuts evaluation/collection

        #region Tool boxish
        /// <summary>
        /// Collects every digit of the trimmed name, and after the first digit every letter from
        /// 'C' to 'R'. Example: "KINEMATIC VISCOSITY 210 F" gives {"", "F", "210"}: the letters
        /// before the first digit are ignored.
        /// </summary>
        private string[] FindParametersInPropertyName(string PropertyName)
        {
            string[] strings = new string[3];
            PropertyName = PropertyName.Trim();//space starts

            char[] bufferStringArray = PropertyName.ToCharArray();

            char[] returnStringArray = new char[20];
            char[] returnStringArrayNum = new char[20];
            char[] returnStringArrayAlpha = new char[20];

            int digitCount = 0;
            int letterCount = 0;
            for (int i = 0; i < bufferStringArray.Length; i++) //count the length of the string
            {
                if (bufferStringArray[i] >= '0' && bufferStringArray[i] <= '9')//if its a number
                {
                    returnStringArrayNum[digitCount] = bufferStringArray[i];
                    digitCount++;
                }
                else if (digitCount >= 1 && bufferStringArray[i] >= 'C' && bufferStringArray[i] <= 'R')//catch parameter units, end on catch
                {
                    returnStringArrayAlpha[letterCount] = bufferStringArray[i];
                    letterCount++;
                }
            }

            strings[0] = new string(returnStringArray, 0, returnStringArray.Length);
            strings[1] = new string(returnStringArrayAlpha, 0, returnStringArrayAlpha.Length);
            strings[2] = new string(returnStringArrayNum, 0, returnStringArrayNum.Length);

            // The unused tail of each 20-character array is '\0', so each string is cut at its
            // first '\0'.
            strings[0] = strings[0].Substring(0, strings[0].IndexOf("\0"));
            strings[1] = strings[1].Substring(0, strings[1].IndexOf("\0"));
            strings[2] = strings[2].Substring(0, strings[2].IndexOf("\0"));
            return strings;
        }

        /// <summary>
        /// Parses and formats in the current culture; an empty string comes back unchanged, and
        /// "120" becomes "12".
        /// </summary>
        private string ConvertDMMUnitToMMForPenetration(string Value) { //converts decimillimetres to millimetres for Numeric Penetration Values
			if(Value != "")
				Value = Convert.ToString(Convert.ToDouble(Value)/ 10);
            return Value;
        }
        #endregion

        #region XML Node setting
        /// <summary>
        /// Writes one "Whole Crude" cut under DistillationInput with one DistPoint per table entry.
        /// Value is the cut-point label, with N-BUTANE and N-PENTANE replaced by numbers, and Yield
        /// is the cleaned cumulative value. With an empty table the input node is never attached.
        /// </summary>
        private void ProcessDistillationForXML(Dictionary<string, string> _disTable, XmlNode disNode, int disNumber, string compBasis)
        {
            XmlNode discutnode;
            XmlNode root = doc.DocumentElement;
            XmlNode crdNode = root.SelectSingleNode("Crude");

            discutnode = AppendAttr("Cut",
                        new string[] { "Name", "CompBasis", "Method", "FBP", "IBP", "Unit", "TempUnit" },
                        new string[] { "Whole Crude", compBasis, "TBP", "FBP", "IBP", "%", "C" });
            foreach (KeyValuePair<string, string> kvp in _disTable)
            {
                string dis = TranslateDistillationCStringToNumber(kvp.Key);
                XmlNode dispt = AppendAttr("DistPoint",
                        new string[] { "Value", "Yield" },
                        new string[] { dis, fixEntryValue(kvp.Value) });
                // Appending a node that is already in the tree moves it, so repeating these
                // appends on each pass leaves one Cut and one DistillationInput, now the last
                // child of Crude.
                discutnode.AppendChild(dispt);
                disNode.AppendChild(discutnode);
                crdNode.AppendChild(disNode);
            }
        }

        /// <summary>
        /// Writes one element per bulk property under BulkProperty, named by its table key.
        /// Example: "KINEMATIC VISCOSITY" with parameter "50" becomes an element
        /// KINEMATICVISCOSITY50 with ParameterValue "50" and ParameterUnit "C".
        /// </summary>
        private void ProcessBulkPropForXML(Dictionary<string, BulkCrudeProperties> _bulkTable, XmlNode bulkNode)
        {
            XmlNode bulkProp; XmlNode root = doc.DocumentElement;
            XmlNode crdNode = root.SelectSingleNode("Crude");

            foreach (KeyValuePair<string, BulkCrudeProperties> kvp in _bulkTable)
            {
                bool canGoToBulk = true;
                // The key compared is the name plus the parameter, so a listed property matches
                // only when it had no parameter.
                if (_DNRCalculatedProperties.Contains(kvp.Key)) { canGoToBulk = false; }
                if (canGoToBulk)
                {
                    BulkCrudeProperties bcp = kvp.Value;
                    bulkProp = AppendAttr(kvp.Key,
                        new string[] { "Value", "Unit", "ParameterValue", "ParameterUnit" },
                        new string[] { fixEntryValue(bcp.Value), bcp.Units, bcp.ParamVal, bcp.ParamUnits } );
                    bulkNode.AppendChild(bulkProp);
                    crdNode.AppendChild(bulkNode);
                }
                else
                {//to check into the calculated properties
                    BulkCrudeProperties bcp = kvp.Value;
                    // Listed properties are written only when the raw value has no "[C]" or "[c]",
                    // no "<", and is not "0". The value is tested before fixEntryValue removes
                    // those markers. CrudeSheet stores only rows with a value, so Value is not
                    // null here.
                    if (!bcp.Value.Contains("[C]") && !bcp.Value.Contains("[c]") && !bcp.Value.Contains("<") && bcp.Value != "0")
                    {
                        bulkProp = AppendAttr(kvp.Key,
                        new string[] { "Value", "Unit", "ParameterValue", "ParameterUnit" },
                        new string[] { fixEntryValue(bcp.Value), bcp.Units, bcp.ParamVal, bcp.ParamUnits });
                        bulkNode.AppendChild(bulkProp);
                        crdNode.AppendChild(bulkNode);
                    }
                }
            }
        }

        /// <summary>
        /// Declares the cuts on the Cut element. Each range with a yield gets an attribute P plus
        /// its index, valued "Cut" plus the index plus one, and a child of the same P name under
        /// IBP and EBP holding the range ends. Example: "80-160" with index 4 gives P4="Cut5", IBP
        /// P4 "80" and EBP P4 "160"; "350+" gives EBP "EBP".
        /// </summary>
        private void ProcessNumberOfCuts(Dictionary<string, int> _assayCutList, XmlNode propNode)   //only adding all cuts
        {
            string cutIBP;
            string cutEBP;
            XmlAttribute attr;
            XmlNode ibpEntry;
            XmlNode ebpEntry;
            XmlNode IBPNode = AppendAttr("IBP",
                        new string[] { "ParameterUnit", "ParameterValue", "Unit" },
                        new string[] { "", "", "C" });
            XmlNode EBPNode = AppendAttr("EBP",
                        new string[] { "ParameterUnit", "ParameterValue", "Unit" },
                        new string[] { "", "", "C" });
            foreach (KeyValuePair<string, int> kvp in _assayCutList)
            {

                attr = doc.CreateAttribute("P" + kvp.Value.ToString());
                attr.Value = "Cut" + (kvp.Value + 1).ToString();
                ibpEntry = doc.CreateNode("element", "P"+ kvp.Value.ToString(), "");
                cutIBP = getCutIBP(kvp.Key);
                ibpEntry.InnerText = cutIBP;

                ebpEntry = doc.CreateNode("element", "P" + kvp.Value.ToString(), "");
                cutEBP = getCutEBP(kvp.Key);
                ebpEntry.InnerText = cutEBP;

                // Ranges with no entry in any yield table are left out of the declaration, even
                // when they have properties; ProcessCutPropForXML still writes their values under
                // the same P names.
                foreach (KeyValuePair<string, Dictionary<string, string>> kvp2 in _assayCutYieldTable)
                {
                    bool found = false;
                    foreach (KeyValuePair<string, string> kvp3 in kvp2.Value)
                    {
                        if (kvp.Key == kvp3.Key) //compares names
                        {
                            propNode.Attributes.Append(attr); //makes new Attributes for Crude(X)
                            EBPNode.AppendChild(ebpEntry);
                            IBPNode.AppendChild(ibpEntry);//makes new nodes for OverviewNode
                            found = true;
                            break;
                        }
                    }
                    if (found) { break; }
                }
            }
            // IBP and EBP are appended after the loop, so they come before the Yield and property
            // elements that the later writers add.
            propNode.AppendChild(IBPNode);
            propNode.AppendChild(EBPNode);
        }

        /// <summary>
        /// Writes one Yield element per unit key, with Unit set to the raw unit text, and one
        /// P-index child for each listed range with a non-blank value. Values are trimmed but not
        /// passed through fixEntryValue, and a Yield element is kept even when it ends up with no
        /// children.
        /// </summary>
        private void ProcessCutYieldForXML(XmlNode propNode, Dictionary<string, int> _assayCutList, Dictionary<string, Dictionary<string, string>> _assayCutYieldTable)
        {
            XmlNode yieldNode;
            XmlNode crdNode = doc.DocumentElement.SelectSingleNode("Crude");
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp2 in _assayCutYieldTable)
            {
                yieldNode = AppendAttr("Yield", new string[] { "ParameterUnit", "ParameterValue", "Unit" }, new string[] { "", "", kvp2.Key });
                propNode.AppendChild(yieldNode);
                // Re-appending the Cut node to Crude moves it to the end of Crude's children on
                // each pass.
                crdNode.AppendChild(propNode);

                foreach (KeyValuePair<string, string> kvp3 in kvp2.Value)
                {
                    foreach (KeyValuePair<string, int> kvp in _assayCutList)
                    {
                        // The whole cut list is walked for every value, to find the P-index whose
                        // range text matches.
                        if (kvp3.Key == kvp.Key && kvp3.Value.Trim() != null && kvp3.Value.Trim() != "")
                        {
                            XmlNode crdPropNode = doc.CreateNode("element", "P" + kvp.Value.ToString(), "");
                            crdPropNode.InnerText = (kvp3.Value.Trim());

                            yieldNode.AppendChild(crdPropNode);
                            propNode.AppendChild(yieldNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one element per cut property under the Cut node, named by the cleaned property
        /// name, with unit, parameter value and parameter unit taken from the key. Example:
        /// "KINEMATIC VISCOSITY|1|mm²/s|2|C|3|50" becomes element KINEMATICVISCOSITY with
        /// ParameterUnit "C", ParameterValue "50" and Unit "mm²/s", with one P-index child per cut.
        /// </summary>
        private void ProcessCutPropForXML(XmlNode propNode, Dictionary<string, int> _assayCutList, Dictionary<string, Dictionary<string, string>> _assayCutPropTable)
        {
            XmlNode propertyNode;
            XmlNode root = doc.DocumentElement;
            XmlNode crdNode = root.SelectSingleNode("Crude");
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp2 in _assayCutPropTable)
            {
                bool nodeIsGood = true;

                //see if name(k[0])/Units(k[1]) should change
                string[] keyEnties = ParseKey(kvp2.Key);
                // Keys whose names clean to the same text, such as "DENSITY @ 15°C" and "DENSITY
                // 15 C", become two separate elements with the same name.
                keyEnties[0] = NameNodeStringFixUp(keyEnties[0]);
                keyEnties[1] = UnitNodeStringFixUp(keyEnties[1]);
                keyEnties[2] = ValueNodeStringFixUp(keyEnties[2]);
                keyEnties[3] = UnitNodeStringFixUp(keyEnties[3]);

                // A listed property still gets its element, but its "[C]", "[c]" and "0" values
                // are held back; unlike the bulk filter, values with "<" are written.
                if (_DNRCalculatedProperties.Contains(keyEnties[0])) { nodeIsGood = false; }

                propertyNode = AppendAttr(keyEnties[0], new string[] { "ParameterUnit", "ParameterValue", "Unit" },
                      new string[] { keyEnties[3], keyEnties[2], keyEnties[1] });
                propNode.AppendChild(propertyNode);
                crdNode.AppendChild(propNode);

                foreach (KeyValuePair<string, string> kvp3 in kvp2.Value)
                {
                    foreach (KeyValuePair<string, int> kvp in _assayCutList)
                    {//compare entries in all cut arrays to a particular cut and guarantee that they match, then add that value to match the xml
                        if (kvp3.Key == kvp.Key && kvp3.Value.Trim() != null && kvp3.Value.Trim() != "")
                        {
                            if (nodeIsGood)
                            {
                                XmlNode crdPropNode = doc.CreateNode("element", "P" + kvp.Value.ToString(), "");
                                crdPropNode.InnerText = fixEntryValue(kvp3.Value.Trim());

                                propertyNode.AppendChild(crdPropNode);
                                propNode.AppendChild(propertyNode);
                            }
                            else if (!nodeIsGood && !kvp3.Value.Contains("[c]") && !kvp3.Value.Contains("[C]") && kvp3.Value != "0")
                            {
                                XmlNode crdPropNode = doc.CreateNode("element", "P" + kvp.Value.ToString(), "");
                                crdPropNode.InnerText = fixEntryValue(kvp3.Value.Trim());

                                propertyNode.AppendChild(crdPropNode);
                                propNode.AppendChild(propertyNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one Component per entry of the left distillate "% ON CRUDE" table, labelled by its
        /// translated or raw cut-point label and carrying the cleaned value. BulkLightEndInfo is
        /// attached only if at least one entry exists, and ProcessGCDataForXML may add more
        /// components to the same node afterwards.
        /// </summary>
        private void ProcessBulkLightEndInfoForXML(Dictionary<string, string> _bulkLightEndTable, XmlNode lightEndInfoNode)
        {
            XmlNode lightEndNode;
            XmlNode crdNode = doc.DocumentElement.SelectSingleNode("Crude");

            foreach (KeyValuePair<string, string> kvp in _bulkLightEndTable)
            {
                string relabeledLightEnd = kvp.Key;
                lightEndNode = AppendAttr("Component",
                        new string[] { "Label", "Value" },
                        new string[] { relabeledLightEnd, fixEntryValue(kvp.Value) });
                lightEndInfoNode.AppendChild(lightEndNode);
                crdNode.AppendChild(lightEndInfoNode);
            }
        }

        private void ProcessDistillationCutsForXML(Dictionary<string, Dictionary<string, string>> _assayCutDistTable, XmlNode disNode, string compBasis)
        {
            XmlNode discutnode;
            XmlNode root = doc.DocumentElement;
            XmlNode crdNode = root.SelectSingleNode("Crude");

            int distCutNumber = 5;
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayCutDistTable)
            {
                distCutNumber++;

                discutnode = AppendAttr("Cut",
                            new string[] { "Name", "CompBasis", "Method", "FBP", "IBP", "Unit", "TempUnit" },
                            new string[] { "Dist" + Convert.ToString(distCutNumber), compBasis, "TBP", getCutEBP(kvp.Key), getCutIBP(kvp.Key), "%", "C" });

                foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                {//In System, These are For Distribution Cut Values
                    XmlNode dispt = AppendAttr("DistPoint",
                            new string[] { "Value", "Yield" },
                            new string[] { fixEntryValue(kvp2.Value), fixDisCutEntryKey(kvp2.Key) });
                    discutnode.AppendChild(dispt);
                    disNode.AppendChild(discutnode);
                    crdNode.AppendChild(disNode);
                }
            }
        }

        /// <summary>
        /// Drops overlapping GC blocks so each key is written from one source: component-sheet data
        /// wins over summary data, and both win over cut-sheet data. Keys must match exactly, unit
        /// text included.
        /// </summary>
        private void ProcessGCDictionaryForXML(List<string> _assayGCStatus)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayGCDataTableFromGCComponents)
            {
                if (_assayGCDataTableFromGCSummary.ContainsKey(kvp.Key))
                {
                    _assayGCDataTableFromGCSummary.Remove(kvp.Key);
                    _assayGCStatus.Add(kvp.Key + " was deleted from GCSummary for a GCComponent.");
                }
                if (_assayGCDataTableFromCuts.ContainsKey(kvp.Key))
                {
                    if (_assayGCDataTableFromCuts[kvp.Key].ContainsKey("HYDROGEN-SULFIDE"))
                    {//Should only be the Dissolved H2S of the Crude
                        // Before a cut-sheet block is dropped, its HYDROGEN-SULFIDE value is
                        // carried over through addGCPropDicDicEntry, so it is added to any value
                        // already there. Only inner dictionaries of existing keys change inside
                        // this loop, which keeps the outer enumeration valid.
                        addGCPropDicDicEntry(ref _assayGCDataTableFromGCComponents, kvp.Key, "HYDROGEN-SULFIDE", _assayGCDataTableFromCuts[kvp.Key]["HYDROGEN-SULFIDE"]);
                    }
                    _assayGCDataTableFromCuts.Remove(kvp.Key);
                    _assayGCStatus.Add(kvp.Key + " was deleted from GCCutfor a GCComponent.");
                }
            }

            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayGCDataTableFromGCSummary)
            {
                if (_assayGCDataTableFromCuts.ContainsKey(kvp.Key))
                {
                    if (_assayGCDataTableFromCuts[kvp.Key].ContainsKey("HYDROGEN-SULFIDE"))
                    {//Should only be the Dissolved H2S of the Crude
                        addGCPropDicDicEntry(ref _assayGCDataTableFromGCSummary, kvp.Key, "HYDROGEN-SULFIDE", _assayGCDataTableFromCuts[kvp.Key]["HYDROGEN-SULFIDE"]);
                    }
                    _assayGCDataTableFromCuts.Remove(kvp.Key);
                    _assayGCStatus.Add(kvp.Key + " was deleted from GCCutfor a GCSummary.");
                }
            }
        }

        /// <summary>
        /// Writes the GC data. "Crude" ranges become light-end components. Other ranges become
        /// GCData&lt;n&gt; cuts. gcCutNumber runs across all three tables, so the cut names stay
        /// unique.
        /// </summary>
        private void ProcessGCDataForXML(XmlNode gcNode, XmlNode lightEndInfoNode, XmlNode bulkNode, XmlNode propNode,
                                         Dictionary<string, int> _assayCutList)
        {
            XmlNode componentNode;
            XmlNode root = doc.DocumentElement;
            XmlNode crdNode = root.SelectSingleNode("Crude");
            int gcCutNumber = 0;
            //kvp.Key is formatted as; "BROADCUT NAME|1|% m/m|2||3|"
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayGCDataTableFromGCComponents)
            {
                // Example: the key "80-160|1|% m/m|2||3|" gives the name "80-160" and, after
                // clean-up, the unit "wt %", so the cut gets IBP "80" and FBP "160".
                string[] keyParts = ParseKey(kvp.Key);
                keyParts[1] = UnitNodeStringFixUp(keyParts[1]);

                // A key counts as crude when it contains "Crude" anywhere. Its components join
                // BulkLightEndInfo after any distillate components, and only "Total" labels are
                // filtered out there.
                if (kvp.Key.Contains("Crude"))
                {//collects Lightends, Components, SpecialValues, etc
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total"))//this is to ignore totals
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            lightEndInfoNode.AppendChild(componentNode);
                            crdNode.AppendChild(lightEndInfoNode);
                        }
                    }
                }
                else if (!kvp.Key.Contains("Crude"))
                {
                    // The cut number is taken before its components are checked. A cut whose
                    // labels are all totals or unknown is not written but still uses up a number,
                    // so the written names can skip one: GCData0 may be missing while GCData1 is
                    // written.
                    XmlNode gcCutNode = AppendAttr("Cut", new string[]{"Name", "CompBasis", "IBP", "FBP", "TempUnit"},
                                new string[] { "GCData" + Convert.ToString(gcCutNumber), keyParts[1], getCutIBP(keyParts[0]), getCutEBP(keyParts[0]), "C" });
                    gcCutNumber++;
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total") && !kvp2.Key.Contains("NOTFOUND"))//this is to ignore totals
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            gcCutNode.AppendChild(componentNode);
                            // The cut and GCInput are attached with the first component written
                            // and moved again with each later one, which leaves GCInput as the
                            // last child of Crude.
                            gcNode.AppendChild(gcCutNode);
                            crdNode.AppendChild(gcNode);
                        }
                    }
                }
            }

            // Summary blocks are written with the same rules, and the cut numbers continue from
            // the component blocks.
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayGCDataTableFromGCSummary)
            {
                string[] keyParts = ParseKey(kvp.Key);
                keyParts[1] = UnitNodeStringFixUp(keyParts[1]);

                if (kvp.Key.Contains("Crude"))
                {//collects Light ends, components, special values, etc
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total"))
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            lightEndInfoNode.AppendChild(componentNode);
                            crdNode.AppendChild(lightEndInfoNode);
                        }
                    }
                }
                else if (!kvp.Key.Contains("Crude"))
                {
                    XmlNode gcCutNode = AppendAttr("Cut",
                                new string[] { "Name", "CompBasis", "IBP", "FBP", "TempUnit" },
                                new string[] { "GCData" + Convert.ToString(gcCutNumber), keyParts[1], getCutIBP(keyParts[0]), getCutEBP(keyParts[0]), "C" });
                    gcCutNumber++;
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total") && !kvp2.Key.Contains("NOTFOUND"))
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            gcCutNode.AppendChild(componentNode);
                            gcNode.AppendChild(gcCutNode);
                            crdNode.AppendChild(gcNode);
                        }
                    }
                }
            }

            // Cut-sheet blocks come last; after ProcessGCDictionaryForXML, only keys absent from
            // both other tables remain here.
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in _assayGCDataTableFromCuts)
            {
                string[] keyParts = ParseKey(kvp.Key);
                keyParts[1] = UnitNodeStringFixUp(keyParts[1]);

                if (kvp.Key.Contains("Crude"))
                {//collects Light ends, components, special values, etc
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total"))
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            lightEndInfoNode.AppendChild(componentNode);
                            crdNode.AppendChild(lightEndInfoNode);
                        }
                    }
                }
                else if (!kvp.Key.Contains("Crude"))
                {
                    XmlNode gcCutNode = AppendAttr("Cut",
                                new string[] { "Name", "CompBasis", "IBP", "FBP", "TempUnit" },
                                new string[] { "GCData" + Convert.ToString(gcCutNumber), keyParts[1], getCutIBP(keyParts[0]), getCutEBP(keyParts[0]), "C" });
                    gcCutNumber++;
                    foreach (KeyValuePair<string, string> kvp2 in kvp.Value)
                    {
                        string relabeledLightEnd = kvp2.Key;
                        if (!kvp2.Key.Contains("Total") && !kvp2.Key.Contains("NOTFOUND"))
                        {
                            componentNode = AppendAttr("Component",
                                        new string[] { "Label", "Value" },
                                        new string[] { relabeledLightEnd, fixEntryValue(kvp2.Value) });
                            gcCutNode.AppendChild(componentNode);
                            gcNode.AppendChild(gcCutNode);
                            crdNode.AppendChild(gcNode);
                        }
                    }
                }
            }
        }
        #endregion

        #region Label and key translation
        //make it say normal phrase
        private string TranslateDistillationCStringToNumber(string oldDistillationCutPointLabel)
        {
            // Only labels containing "E" can change: N-BUTANE and N-PENTANE become fixed numbers.
            // Any other label, such as "ISOBUTANE" or "80", comes back unchanged.
            if (oldDistillationCutPointLabel.Contains("E"))
            {
                if (oldDistillationCutPointLabel == "N-BUTANE")
                {
                    oldDistillationCutPointLabel = "8.88889";
                    return oldDistillationCutPointLabel;
                }
                if (oldDistillationCutPointLabel == "N-PENTANE")
                {
                    oldDistillationCutPointLabel = "36.05";
                    return oldDistillationCutPointLabel;
                }
                return oldDistillationCutPointLabel;
            }

            return oldDistillationCutPointLabel;
        }
        private string RelabelComponent(string oldLightEndString)
        {
            if (oldLightEndString.Contains("C"))
            {
                oldLightEndString = oldLightEndString.Replace("C1", "METHANE");
                oldLightEndString = oldLightEndString.Replace("C2", "ETHANE");
                oldLightEndString = oldLightEndString.Replace("C3", "PROPANE");
                oldLightEndString = oldLightEndString.Replace("IC4", "ISOBUTANE");
                oldLightEndString = oldLightEndString.Replace("NC4", "N-BUTANE");
                oldLightEndString = oldLightEndString.Replace("IC5", "ISOPENTANE");
                oldLightEndString = oldLightEndString.Replace("NC5", "N-PENTANE");
            }
            else { oldLightEndString = null; }
            return oldLightEndString;
        }
        //splits a key into name, unit, value and temperature unit
        private string[] ParseKey(string cutPropEntryKey)
        {
            string name;
            string unit;
            string value;
            string tempUnit;

            // The key must contain "|1|", "|2|" and "|3|" in that order; a missing marker makes
            // IndexOf return -1 and Substring throw. The result is ordered name, unit, value,
            // tempUnit, unlike the key's own order. Example: "DENSITY @ 15°C|1|Kg/l|2||3|" gives
            // {"DENSITY @ 15°C", "Kg/l", "", ""}.
            int idxOne = cutPropEntryKey.IndexOf("|1|");//length
            int idxTwo = cutPropEntryKey.IndexOf("|2|");//length
            int idxThree = cutPropEntryKey.IndexOf("|3|"); //length

            name = cutPropEntryKey.Substring(0, idxOne) ?? ""; //name
            unit = cutPropEntryKey.Substring((idxOne + 3), (idxTwo - idxOne - 3)) ?? "";//unit
            tempUnit = cutPropEntryKey.Substring((idxTwo + 3), (idxThree - idxTwo - 3)) ?? ""; //tempUnit
            value = cutPropEntryKey.Substring((idxThree + 3), (cutPropEntryKey.Length - idxThree - 3)) ?? ""; //val

            return new string[] { name, unit, value, tempUnit };
        }

        private string fixDisCutEntryKey(string EntryKey)
        {
            if (EntryKey.Contains("0"))
            {
                return EntryKey;
            }
            else if (EntryKey.Contains("IBP"))
            {
                return EntryKey = "0";
            }
            else if (EntryKey.Contains("FBP"))
            {
                return EntryKey = "100";

            }
            return EntryKey;
        }
        #endregion

        //Helpings
        #region Custom XML Node creation
        private XmlNode AppendAttr(string nodeName, string[] attrName, string[] attrVal)
        {
            // Creates a detached element and adds its attributes in array order, pairing
            // attrName[i] with attrVal[i]; attrVal must be at least as long as attrName, and the
            // caller attaches the element.
            XmlNode el = doc.CreateNode(XmlNodeType.Element, nodeName, "");
            {
                XmlAttribute attri;
                for (int i = 0; i < attrName.Length; i++)
                {
                    attri = doc.CreateAttribute(attrName[i]);
                    attri.Value = attrVal[i];
                    el.Attributes.Append(attri);
                }
            }
            return el;
        }

        private string getCutIBP(string cutRange)
        {
            // Returns the text before the first '-', or failing that before the first '+', and
            // then turns "M" into a minus sign. A negative bound has to be written as "M", since a
            // real '-' would be taken as the separator: "M12.0-80" gives "-12.0" and "350+" gives
            // "350".
            if (cutRange.Contains("-"))
            {
                int index = cutRange.IndexOf('-');
                cutRange = cutRange.Substring(0, index);
            }
            else if (cutRange.Contains("+"))
            {
                int index = cutRange.IndexOf('+');
                cutRange = cutRange.Substring(0, index);
            }
            cutRange = cutRange.Replace("M", "-");
            return cutRange;
        }

        private string getCutEBP(string cutRange)
        {
            // Returns the text after the first '-', or "EBP" for an open-ended range such as
            // "350+"; "M" becomes a minus sign as in getCutIBP. "IBP-M12.0" gives "-12.0", and a
            // range with neither sign comes back whole.
            if (cutRange.Contains("-"))
            {
                int index = cutRange.IndexOf('-');
                cutRange = cutRange.Substring(index + 1, (cutRange.Length - index - 1));
            }
            else if (cutRange.Contains("+"))
            {
                int index = cutRange.IndexOf('+');
                cutRange = "EBP";
            }
            cutRange = cutRange.Replace("M", "-");
            return cutRange;
        }

        /// <summary>
        /// Takes the text after the last '-'. Two-digit years up to 50 become 20xx, and 51 to 1900
        /// get 1900 added. For example "03-98" and "12-03-98" give "1998". Non-numeric text, or text
        /// beyond the Int16 range, throws.
        /// </summary>
        private string getYear(string Year)
        {
            int index = Year.LastIndexOf('-');
            Year = Year.Substring((index + 1), (Year.Length - index - 1));

            int yearInt = Convert.ToInt16(Year);
            if (yearInt <= 50) { yearInt = yearInt + 2000; }
            else if (yearInt <= 1900 && yearInt > 50) { yearInt = yearInt + 1900; }

            Year = Convert.ToString(yearInt);
            return Year;
        }

        private string getTradedName(string TradedName)
        {
            // Strips a trailing "A" or "B", so "Ekofisk A" gives "Ekofisk". It drops ")" and turns
            // "(" into "/ ", so "Sahara Blend (Bejaia)" gives "Sahara Blend / Bejaia". Unless the
            // name contains "B1NC41" it removes every digit, then it removes "from" and collapses
            // double spaces.
            if (TradedName.LastIndexOf("A") == TradedName.Length - 1 || TradedName.LastIndexOf("B") == TradedName.Length - 1)
            {
                TradedName = TradedName.Substring(0, TradedName.Length - 1);
            }
            TradedName = TradedName.Replace(")", "");
            TradedName = TradedName.Replace("(", "/ ");
            if (!TradedName.Contains("B1NC41"))
            {
                TradedName = TradedName.Replace("1", ""); TradedName = TradedName.Replace("2", ""); TradedName = TradedName.Replace("3", "");
                TradedName = TradedName.Replace("4", ""); TradedName = TradedName.Replace("5", ""); TradedName = TradedName.Replace("6", "");
                TradedName = TradedName.Replace("7", "");
                TradedName = TradedName.Replace("8", ""); TradedName = TradedName.Replace("9", ""); TradedName = TradedName.Replace("0", "");
            }
            TradedName = TradedName.Replace("from", "");
            TradedName = TradedName.Replace("  ", " ");
            TradedName = TradedName.Trim();
            return TradedName;
        }

        private string getName(string Name)
        {
            // The removals are case-sensitive. After them, every capital that follows a character
            // other than space, '_', apostrophe, '(', '-' or '/' is lower-cased, unless the next
            // character is '.'. "BONNY LIGHT" gives "Bonny Light". "SAN_SALVO" keeps the S after
            // '_' and gives "SanSalvo" once the underscores are removed.
            Name = Name.Replace("Crude", "");
            Name = Name.Replace("Oil", "");
            Name = Name.Replace("C.O.", "");
            Name = Name.Trim();
            char[] letters = Name.ToCharArray();
            for (int i = 1; i < letters.Length; i++)
            {
                if (letters[i] >= 'A' && letters[i] <= 'Z' && letters[i - 1] != ' ' && letters[i - 1] != '_'
                    && letters[i - 1] != '\'' && letters[i - 1] != '(' && letters[i - 1] != '-' && letters[i - 1] != '/')
                {
                    if (i != (letters.Length - 1))
                    {
                        if (letters[i + 1] != '.')
                        {
                            letters[i] = Convert.ToChar(letters[i] + 32);
                        }
                    }
                    else
                    {
                        letters[i] = Convert.ToChar(letters[i] + 32);
                    }
                }
            }
            string casedName = new string(letters, 0, letters.Length);
            return casedName.Replace("_", "");
        }

        private string getPIMSTag(string Name)
        {
            // Takes the first three characters that are not space, apostrophe, '-' or '(',
            // upper-casing ASCII letters; digits and other signs count too. "Al-Rayyan" gives
            // "ALR", and a name with fewer usable characters gives a shorter tag.
            Name = Name.Trim();
            char[] PIMSName = Name.ToCharArray();
            string PIMSTag = "";
            for (int i = 0; i < PIMSName.Length; i++)
            {
                if (PIMSTag.Length >= 3) { break; }
                else
                {
                    if (PIMSName[i] != ' ' && PIMSName[i] != '\'' && PIMSName[i] != '-' && PIMSName[i] != '(')
                    {
                        if (PIMSName[i] >= 'a' && PIMSName[i] <= 'z')
                        {
                            PIMSName[i] = Convert.ToChar(PIMSName[i] - 32);
                        }
                        PIMSTag = PIMSTag + Convert.ToString(PIMSName[i]);
                    }
                }
            }
            return PIMSTag;
        }
        private string getAPI(string API)
        {
            API = API.Trim();
            string truncatedAPI = "";

            if (API.Contains("."))
            {
                int index = API.IndexOf(".");
                if ((index + 2) < API.Length)
                {
                    truncatedAPI = API.Substring(0, (index + 2));
                }
                else
                {
                    truncatedAPI = API;
                }
            }
            else if (API.Contains(","))
            {
                int index = API.IndexOf(",");
                if ((index + 2) < API.Length)
                {
                    truncatedAPI = API.Substring(0, (index + 2));
                }
                else
                {
                    truncatedAPI = API;
                }
                truncatedAPI = truncatedAPI.Replace(",", "."); //Changes "," to "." for all API
            }
            else
            {
                truncatedAPI = API;
            }
            return truncatedAPI;
        }

        private string fixCutTempRange(string CutTempRange)
        {
            // Replacement order matters: C5 and C4 must be replaced before C1. "C1" also matches
            // inside "C10". Spaces are removed last, so "C5 - 80" gives "8.88889-80". C4 becomes
            // "M12.0", which getCutIBP writes as -12.0.
            CutTempRange = CutTempRange.Replace("C5", "8.88889"); CutTempRange = CutTempRange.Replace("C4", "M12.0");
            // Example: "C1 - C4" becomes "IBP-M12.0", and "80 - 160 [C]" becomes "80-160".
            CutTempRange = CutTempRange.Replace("C1", "IBP"); CutTempRange = CutTempRange.Replace("[C]", "");
            CutTempRange = CutTempRange.Replace("[c]", ""); CutTempRange = CutTempRange.Replace(" ", "");
            return CutTempRange;
        }

        private string fixEntryValue(string EntryValue) //xml fix
        {
            // Example: "<0,05 [C]" becomes "0.05". Every comma is taken as a decimal point, and
            // the result is not checked to be a number.
            EntryValue = EntryValue.Replace("[C]", ""); EntryValue = EntryValue.Replace("[c]", "");
            EntryValue = EntryValue.Replace("<", ""); EntryValue = EntryValue.Replace(">", "");
            EntryValue = EntryValue.Replace(",", "."); EntryValue = EntryValue.Replace(" ", "");
            return EntryValue;
        }

        //for sanatizing common inputs
        private string NameNodeStringFixUp(string fixString)
        {
            // Builds element names and lookup text from property names. "% " is removed before
            // plain spaces; two double quotes, the ditto mark, become "KINEMATICVISCOSITY";
            // abbreviations such as "Napht." and "Aromat." lose their final dot. Example: "Total
            // Napht." gives "TotalNapht".
            if (fixString != null)
            {
                fixString = fixString.Replace("% ", "");
                fixString = fixString.Replace(" ", "");
                fixString = fixString.Replace("@", ""); fixString = fixString.Replace("&", "");
                fixString = fixString.Replace("°", ""); fixString = fixString.Replace("*", "");
                fixString = fixString.Replace("/", ""); fixString = fixString.Replace("(", "");
                fixString = fixString.Replace(")", ""); fixString = fixString.Replace("-", "");
                fixString = fixString.Replace("\"\"", "KINEMATICVISCOSITY"); fixString = fixString.Replace("+", ""); fixString = fixString.Replace("P.", "P"); fixString = fixString.Replace("ht.", "ht");
                fixString = fixString.Replace("at.", "at"); fixString = fixString.Replace("vg.", "vg");
            }
            return fixString;
        }

        private string ValueNodeStringFixUp(string fixString)
        {
            if (fixString != null)
            {
                // A value that still contains "F" after this clean-up goes to ChangeFtoC, which
                // throws FormatException when the rest is not a number in the current culture.
                fixString = fixString.Replace(" ", "");
                fixString = fixString.Replace("@", "");
                fixString = fixString.Replace("°", "");
                fixString = fixString.Replace("*", "");
                fixString = fixString.Replace("/", "");
                fixString = fixString.Replace("(", "");
                fixString = fixString.Replace(")", "");
                if (fixString.Contains("F")) { fixString = ChangeFtoC(fixString); }//changes F to C for old Pour points and what not
            }
            return fixString;
        }

        private string UnitNodeStringFixUp(string fixString)
        {
            if (fixString != null)
            {
                // Spaces go first, so "% m/m" and "%m/m" both become "wt %", and "% v/v" becomes
                // "vol %". "°", "*", brackets and "-" are removed, so "°C" gives "C".
                fixString = fixString.Replace(" ", "");
                fixString = fixString.Replace("°", "");
                fixString = fixString.Replace("*", "");
                fixString = fixString.Replace("(", "");
                fixString = fixString.Replace(")", "");
                fixString = fixString.Replace("-", "");
                fixString = fixString.Replace("%m/m", "wt %");
                fixString = fixString.Replace("%v/v", "vol %");
                fixString = fixString.Replace("Kg/cm²", "kg/cm2");
            }
            return fixString;
        }

        private string ChangeFtoC(string fixString)
        {
            // Removes every "F" and applies (x - 32) * 5 / 9, parsing and formatting in the
            // current culture: "50F" gives "10" and "0F" gives about -17.78.
            fixString = fixString.Replace("F", "");
            fixString = Convert.ToString(((Convert.ToDouble(fixString) - 32) * 5 / 9));
            return fixString;
        }

        private string GenericNodeStringFixUp(string fixString)
        {
            if (fixString != null)
            {
                fixString = fixString.Replace(" ", "");
                fixString = fixString.Replace("@", "");
                fixString = fixString.Replace("°", "");
                fixString = fixString.Replace("*", "");
                fixString = fixString.Replace("/", "");
                fixString = fixString.Replace("(", "");
                fixString = fixString.Replace(")", "");
                fixString = fixString.Replace("-", "");
                fixString = fixString.Replace("\"\"", "KINEMATICVISCOSITY");
                fixString = fixString.Replace("+", "");
                fixString = fixString.Replace("P.", "P");
            }
            return fixString;
        }
        #endregion
    }
}
