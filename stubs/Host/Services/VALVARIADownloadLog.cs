// Stand-in for the host's download log (VALVARIA.UI.Infrastructure): a text file, each line
// indented by the tabs that PushTab/PopTab set. Lines written before a file is opened are dropped.
using System;
using System.Collections.Generic;
using System.IO;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIADownloadLog
    {
        private string _path;
        private int _tabs;

        /// <summary>
        /// Opens (appends to) the log file at path, creating its folder.
        /// </summary>
        public void OpenFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _path = path;
        }

        public void AddLine(string line)
        {
            if (_path != null)
                File.AppendAllText(_path, new string('\t', _tabs) + line + Environment.NewLine);
        }

        public void AddEmptyLine()
        {
            if (_path != null)
                File.AppendAllText(_path, Environment.NewLine);
        }

        public void PushTab()
        {
            _tabs++;
        }

        public void PopTab()
        {
            if (_tabs > 0)
                _tabs--;
        }

        /// <summary>
        /// Logs the conversion of one file.
        /// </summary>
        public void AddConvertInfo(string source, string fileName, string status, string error)
        {
            AddLine(string.Format("Convert {0} ({1}): {2}", fileName, source, status));
            if (!string.IsNullOrEmpty(error))
                AddLine(error);
        }

        /// <summary>
        /// Starts the list of assays read.
        /// </summary>
        public void AddAssayHeader()
        {
            AddEmptyLine();
            AddLine("Assays read " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Logs one assay read, with the items it holds that were not read.
        /// </summary>
        public void AddAssayInfo(string source, string assayName, string status, string error, List<string> notSupportedItems)
        {
            AddLine(string.Format("{0} - {1}: {2}", source, assayName, status));
            PushTab();
            if (!string.IsNullOrEmpty(error))
                AddLine(error);
            foreach (string item in notSupportedItems)
                AddLine(item);
            PopTab();
        }
    }
}
