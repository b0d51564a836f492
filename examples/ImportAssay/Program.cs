/*
 * Parses a template name and a spreadsheet path from the command line, registers the host's
 * services in a Unity container and publishes that container through the global accessor before
 * starting the module. It then resolves the import service and runs a silent import, which fills a
 * list with the ids of the new assays. Each id is looked up in the current case, and that assay's
 * cut tables are printed. The exit code is 2 for bad arguments, 1 when nothing was imported and 0
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Services;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace BelneLia.TorroRex.ExternalAssaySupport.Examples
{
    /// <summary>
    /// Does the host's part: builds the container with the host stand-in's services, starts the
    /// module, imports one spreadsheet silently through the resolved import service and prints
    /// what the case holds.
    /// Usage: ImportAssay.exe TEMPLATE SPREADSHEET
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            VALVARIAAssayTemplate template;
            // Enum.TryParse here is case-sensitive, so the template name must match its enum
            // member exactly.
            if (args.Length != 2 || !Enum.TryParse(args[0], out template))
            {
                Console.WriteLine("Usage: ImportAssay TEMPLATE SPREADSHEET");
                Console.WriteLine("Templates: " + string.Join(", ", Enum.GetNames(typeof(VALVARIAAssayTemplate))));
                return 2;
            }
            // The host hands the module Windows paths: the processor names its temp file after the
            // part behind the last backslash, and MONO_IOMAP maps backslashes back here.
            string file = Path.GetFullPath(args[1]).Replace('/', '\\');

            string tempPath = Path.Combine(Path.GetTempPath(), "VALVARIA");
            IUnityContainer container = new UnityContainer();
            // Built in dependency order: the property list takes the unit table, the case manager
            // takes both, and the document takes the case manager.
            IValvariaUnitTable unitTable = new VALVARIAUnitTable();
            IValvariaPropertyList propertyList = new VALVARIAPropertyList(unitTable);
            IValvariaCaseManager caseManager = new VALVARIACaseManager(propertyList, unitTable);
            container.RegisterInstance<IValvariaUnitTable>(unitTable);
            container.RegisterInstance<IValvariaPropertyList>(propertyList);
            container.RegisterInstance<IValvariaComponentList>(new VALVARIAComponentList());
            container.RegisterInstance<IValvariaCaseManager>(caseManager);
            container.RegisterInstance<IValvariaDocument>(new VALVARIADocument(caseManager));
            // The options hold the temp folder, and the import log printed at the end sits under
            // it.
            container.RegisterInstance<IValvariaOptions>(new VALVARIAOptions(tempPath));
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IScreenFactoryCatalog>(new ScreenFactoryCatalog(container));
            container.RegisterInstance<ICommonShellViewRegistry>(new CommonShellViewRegistry());
            // Set while every service is registered and before Initialize runs, so the container
            // is complete by the time the module starts.
            VALVARIAGlobalObjectAccessor.Instance.UnityContainer = container;

            container.Resolve<Module>().Initialize();

            // No registration above provides this interface, so it can only be resolved after
            // Initialize.
            IValvariaImportExternalAssay import = container.Resolve<IValvariaImportExternalAssay>();
            // The import appends the id of each assay it adds; an empty list afterwards means
            // nothing was imported.
            List<Guid> ids = new List<Guid>();
            import.ExecuteImportExternalAssaySilence(template, file, new List<string>(), ids);

            IValvariaCase acase = container.Resolve<IValvariaDocument>().GetCurrentCase();
            Console.WriteLine("Imported " + ids.Count + " assay(s) from " + file);
            foreach (Guid id in ids)
                PrintAssay(acase.Assays.First(a => a.uuid == id));
            Console.WriteLine("Log: " + Path.Combine(tempPath, "Import Assays", "AssayImport.log"));
            return ids.Count > 0 ? 0 : 1;
        }

        /// <summary>
        /// Walks every named cut table, printing each cut's temperature range in current units and
        /// then, for each property instance, the value held at that cut.
        /// </summary>
        private static void PrintAssay(IValvariaAssay assay)
        {
            Console.WriteLine();
            Console.WriteLine("Assay: " + assay.Name + "  (source: " + assay.Description.SourceReference + ")");
            foreach (var entry in assay.namedRawDataCuts)
            {
                IValvariaPropertiesForCutsTable table = entry.Value;
                Console.WriteLine("Table " + entry.Key + ":");
                for (int i = 0; i < table.Cuts.Length; i++)
                {
                    IValvariaCutDescription cut = table.Cuts[i];
                    Console.WriteLine("  Cut " + cut.Name + " [" + cut.LowerTemperature.ValueInCurrentUnitsString + " .. " + cut.UpperTemperature.ValueInCurrentUnitsString + "]");
                    foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                    {
                        IValvariaPropertyValue value = table[cut, instance];
                        // Null and Empty cells are skipped, so only filled values are listed.
                        if (value != null && value.VType != ValvariaValueType.Empty)
                            Console.WriteLine("    " + instance.Property.Name + " = " + value.ValueInCurrentUnitsString);
                    }
                }
            }
        }
    }
}
