// Stand-in for the host's assay (VALVARIA.UI.Infrastructure): its description, its named raw-data
// tables, the component, distillation and RefSYS tables.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The descriptive fields of an assay.
    /// </summary>
    public interface IValvariaAssayDescription
    {
        string Region { get; set; }

        string Country { get; set; }

        string Description { get; set; }

        string Well { get; set; }

        string SampleDateAsString { get; set; }

        string AssayDateAsString { get; set; }

        string SourceReference { get; set; }

        string PIMSTag { get; set; }

        string FromSource { get; set; }

        /// <summary>
        /// Properties shown with the description.
        /// </summary>
        IValvariaPropertyInstanceList DetailProperties { get; }
    }

    /// <summary>
    /// An assay of a case.
    /// </summary>
    public interface IValvariaAssay
    {
        Guid uuid { get; }

        string Name { get; set; }

        IValvariaAssayDescription Description { get; }

        /// <summary>
        /// The raw-data tables by name ("Input" for the assay's input data).
        /// </summary>
        IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; }

        IValvariaPropertiesForCutsTable CreateRawDataTable(string name);

        /// <summary>
        /// The light-ends and GC table.
        /// </summary>
        IValvariaPropertiesForCutsTable ComponentData { get; }

        IValvariaPropertiesForCutsTable DistillationData { get; }

        IValvariaPropertiesForCutsTable RefSYSPropertyTable { get; }

        IList<IValvariaPropertyInstance> PureRefsysCompProps { get; }

        /// <summary>
        /// Rebuilds the RefSYS table on the cuts of the "Input" table.
        /// </summary>
        void ReCutRefSYSPropertyTable();

        UI.Infrastructure.DataType.VALVARIAAssayOverWriteType OverWriteType { get; set; }
    }

    public class VALVARIAAssayDescription : IValvariaAssayDescription
    {
        public VALVARIAAssayDescription(IValvariaPropertyList propertyList)
        {
            DetailProperties = new VALVARIAPropertyInstanceList(propertyList);
        }

        public string Region { get; set; }

        public string Country { get; set; }

        public string Description { get; set; }

        public string Well { get; set; }

        public string SampleDateAsString { get; set; }

        public string AssayDateAsString { get; set; }

        public string SourceReference { get; set; }

        public string PIMSTag { get; set; }

        public string FromSource { get; set; }

        public IValvariaPropertyInstanceList DetailProperties { get; private set; }
    }

    public class VALVARIAAssay : IValvariaAssay
    {
        private readonly IValvariaPropertyList _propertyList;

        public VALVARIAAssay(string name, IValvariaPropertyList propertyList)
        {
            _propertyList = propertyList;
            uuid = Guid.NewGuid();
            Name = name;
            Description = new VALVARIAAssayDescription(propertyList);
            namedRawDataCuts = new Dictionary<string, IValvariaPropertiesForCutsTable>();
            ComponentData = new VALVARIAPropertiesForCutsTable(propertyList);
            DistillationData = new VALVARIAPropertiesForCutsTable(propertyList);
            RefSYSPropertyTable = new VALVARIAPropertiesForCutsTable(propertyList);
            PureRefsysCompProps = new List<IValvariaPropertyInstance>();
        }

        public Guid uuid { get; private set; }

        public string Name { get; set; }

        public IValvariaAssayDescription Description { get; private set; }

        public IDictionary<string, IValvariaPropertiesForCutsTable> namedRawDataCuts { get; private set; }

        public IValvariaPropertiesForCutsTable CreateRawDataTable(string name)
        {
            IValvariaPropertiesForCutsTable table = new VALVARIAPropertiesForCutsTable(_propertyList);
            namedRawDataCuts[name] = table;
            return table;
        }

        public IValvariaPropertiesForCutsTable ComponentData { get; private set; }

        public IValvariaPropertiesForCutsTable DistillationData { get; private set; }

        public IValvariaPropertiesForCutsTable RefSYSPropertyTable { get; private set; }

        public IList<IValvariaPropertyInstance> PureRefsysCompProps { get; private set; }

        public void ReCutRefSYSPropertyTable()
        {
            RefSYSPropertyTable = new VALVARIAPropertiesForCutsTable(_propertyList);
            IValvariaPropertiesForCutsTable input;
            if (!namedRawDataCuts.TryGetValue("Input", out input))
                return;
            foreach (IValvariaCutDescription cut in input.Cuts.Cuts)
            {
                IValvariaCutDescription recut = RefSYSPropertyTable.Cuts.CreateCut();
                recut.Name = cut.Name;
                recut.LowerTemperature.ValueSI = cut.LowerTemperature.ValueSI;
                recut.UpperTemperature.ValueSI = cut.UpperTemperature.ValueSI;
            }
        }

        public UI.Infrastructure.DataType.VALVARIAAssayOverWriteType OverWriteType { get; set; }
    }
}

namespace BelneLia.TorroRex.UI.Infrastructure.DataType
{
    /// <summary>
    /// What an import does with an assay of the same name.
    /// </summary>
    public enum VALVARIAAssayOverWriteType
    {
        OverWrite,
        DoNotOverWrite
    }
}
