// Stand-in for the host's import service interface (VALVARIA.UI.Infrastructure), which this
// module implements and other modules resolve.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Imports assays from partner and host files into the current case.
    /// </summary>
    public interface IValvariaImportExternalAssay
    {
        /// <summary>
        /// Shows the import dialog; adds the ids of the imported assays to assayIDLst.
        /// </summary>
        bool ExecuteImportExternalAssay(ref List<Guid> assayIDLst, VALVARIANewAssaysOptions newAssayOption);

        /// <summary>
        /// Imports the named assays of a file without a dialog; adds their ids to assayIDLst.
        /// </summary>
        void ExecuteImportExternalAssaySilence(VALVARIAAssayTemplate importtype, string fullpath, List<string> assayname, List<Guid> assayIDLst);

        /// <summary>
        /// The names of the assays in a file.
        /// </summary>
        List<string> GetAssayNameFromFile(VALVARIAAssayTemplate importtype, string fullpath);
    }
}
