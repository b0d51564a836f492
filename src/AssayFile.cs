using System.IO;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// A file listed in the import dialog: Name is the file name shown and compared, FullPath is
    /// what the import reads.
    /// </summary>
    public class AssayFile
    {
        public string Name { get; set; }

        public string FullPath { get; set; }

        public static AssayFile CreateAssayFile(string path)
        {
            return new AssayFile { Name = Path.GetFileName(path), FullPath = path };
        }
    }
}
