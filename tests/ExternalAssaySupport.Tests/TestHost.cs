using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Services;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// The host's part for tests: a Unity container with the host stand-in's services, a fresh
    /// temp folder and an ExternalAssayProcessor logging to Folder\log.log. Dispose deletes the folder.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public TestHost()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ExternalAssaySupport.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            UnitTable = new VALVARIAUnitTable();
            PropertyList = new VALVARIAPropertyList(UnitTable);
            IValvariaCaseManager caseManager = new VALVARIACaseManager(PropertyList, UnitTable);
            Document = new VALVARIADocument(caseManager);
            EventAggregator = new EventAggregator();
            Container = new UnityContainer();
            Container.RegisterInstance<IValvariaUnitTable>(UnitTable);
            Container.RegisterInstance<IValvariaPropertyList>(PropertyList);
            Container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList());
            Container.RegisterInstance<IValvariaCaseManager>(caseManager);
            Container.RegisterInstance<IValvariaDocument>(Document);
            Container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions(Folder));
            Container.RegisterInstance<IEventAggregator>(EventAggregator);
            Container.RegisterInstance<IScreenFactoryCatalog>(new ScreenFactoryCatalog(Container));
            Container.RegisterInstance<ICommonShellViewRegistry>(new CommonShellViewRegistry());
            VALVARIAGlobalObjectAccessor.Instance.UnityContainer = Container;
            Processor = new ExternalAssayProcessor(Container, EventAggregator, Folder, "log");
        }

        public string Folder { get; private set; }

        public IUnityContainer Container { get; private set; }

        public IEventAggregator EventAggregator { get; private set; }

        public IValvariaUnitTable UnitTable { get; private set; }

        public IValvariaPropertyList PropertyList { get; private set; }

        public IValvariaDocument Document { get; private set; }

        /// <summary>The document's current case, where imports land.</summary>
        public IValvariaCase Case
        {
            get { return Document.GetCurrentCase(); }
        }

        public ExternalAssayProcessor Processor { get; private set; }

        /// <summary>The processor's log text; empty before anything is written.</summary>
        public string Log
        {
            get
            {
                string path = Path.Combine(Folder, "log.log");
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            }
        }

        /// <summary>
        /// Adds a "Crudes" document to the processor's read list and imports it as the program
        /// does after converting a file (ProceedProcessXMLs); returns the assays added.
        /// </summary>
        public List<IValvariaAssay> Import(string crudesXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(crudesXml);
            Processor.ReadAssayDataLst.Clear();
            Processor.ReadAssayDataLst.Add(new VALVARIAReadingAssayData { ConvertedXmlDoc = doc, AssaySource = "Test", DownloadxlsFileName = "test.xls" });
            Processor.ProceedProcessXMLs(false);
            return Processor.ParsedAssayIDs.Select(id => Case.Assays.First(a => a.uuid == id)).ToList();
        }

        /// <summary>
        /// The value of property in the named cut of the assay's "Input" table, in unit; null when
        /// the table holds none.
        /// </summary>
        public double? Value(IValvariaAssay assay, string cutName, string property, string unit)
        {
            IValvariaPropertiesForCutsTable table = assay.namedRawDataCuts["Input"];
            IValvariaCutDescription cut = table.Cuts.Cuts.First(c => c.Name == cutName);
            IValvariaPropertyInstance instance = table.Properties.PropertyInstancesForProperty(property).FirstOrDefault();
            IValvariaPropertyValue value = instance == null ? null : table[cut, instance];
            if (value == null)
                return null;
            IValvariaUnitDimension dimension = instance.UnitDimension;
            return value.GetValueInUnits(dimension == null ? null : dimension.FindValue(unit));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
