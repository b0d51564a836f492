using System;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using Xunit;
namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    public class ZzDebugCrudes
    {
        [Fact]
        public void Dump()
        {
            using (TestHost host = new TestHost())
            {
                var m = typeof(CrudesTemplateTests).GetMethod("ChevronWorkbook", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                string path = (string)m.Invoke(null, new object[] { host.Folder, 36 });
                try {
                    var d = host.Processor.ProcessSingleAssay(path, VALVARIAAssayTemplate.Chevron);
                    var p = new ParseToAssayManager(host.Container, host.EventAggregator);
                    p.ConvertXMLToAssay(new VALVARIAReadingAssayData { ConvertedXmlDoc = d, AssaySource = "Chevron", DownloadxlsFileName = path }, false, host.Processor.LogFile, false);
                }
                catch (Exception e) { File.WriteAllText("/tmp/crudes-dbg/chevron.err", e.ToString()); }
                File.WriteAllText("/tmp/crudes-dbg/chevron.log", host.Log);
            }
        }
    }
}
