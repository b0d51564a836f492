/*
 * Checks the external assay import service and the import view model against a TestHost, by their
 * effect on the host's case. The service tests start the module, resolve
 * IValvariaImportExternalAssay and import Chevron workbooks or small host-format files that
 * HostAssayFile writes. The view model tests build VALVARIAReadExternalAssayViewModel directly and
 * drive its import command and its single-assay check without starting the module.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility.LoggingService;
using Unity;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// The import service as other modules resolve it after the module starts, and the rules of
    /// the import view model behind it.
    /// </summary>
    public class ImportServiceTests
    {
        /// <summary>
        /// The module is initialized before the resolve, so the service is taken from the container
        /// in the state it has after module start-up.
        /// </summary>
        private static IValvariaImportExternalAssay StartModule(TestHost host)
        {
            host.Container.Resolve<Module>().Initialize();
            return host.Container.Resolve<IValvariaImportExternalAssay>();
        }

        /// <summary>A file of the host's own format, as the host stand-in reads it.</summary>
        private static string HostAssayFile(TestHost host, params string[] names)
        {
            // Every call writes the same path, so a later call replaces the content of an earlier
            // one; ("Brent", "Forties") gives <Assays><Assay Name="Brent"/><Assay
            // Name="Forties"/></Assays>.
            string path = Path.Combine(host.Folder, "assays.valvaria");
            File.WriteAllText(path, "<Assays>" + string.Concat(names.Select(n => "<Assay Name=\"" + n + "\"/>")) + "</Assays>");
            return path;
        }

        [Fact]
        public void ExecuteImportExternalAssaySilence_AddsTheWorkbooksAssayAndItsId_AndNothingForAMissingFile()
        {
            using (TestHost host = new TestHost())
            {
                // The first call imports the workbook's assay and appends its id to ids. The
                // second call points at a file that is never written, and the assertions require
                // it to add neither an assay nor an id.
                IValvariaImportExternalAssay import = StartModule(host);
                List<Guid> ids = new List<Guid>();

                import.ExecuteImportExternalAssaySilence(VALVARIAAssayTemplate.Chevron, CrudesTemplateTests.ChevronWorkbook(host.Folder, 36), new List<string>(), ids);
                import.ExecuteImportExternalAssaySilence(VALVARIAAssayTemplate.Chevron, host.Folder + @"\missing.xls", new List<string>(), ids);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal(new[] { assay.uuid }, ids);
                Assert.Equal("Sample Crude 2A", assay.Name);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
            }
        }

        [Fact]
        public void ProcessorBuiltWithoutArguments_ImportsTheWorkbookIntoTheCurrentCase()
        {
            using (TestHost host = new TestHost())
            {
                // The processor gets no container or case argument, yet the assertions require the
                // workbook's assay to land in the host's case.
                ExternalAssayProcessor processor = new ExternalAssayProcessor();

                // The workbook is processed first and ProceedProcessXMLs runs afterwards; only
                // after both calls does the case hold the assay and ParsedAssayIDs its id.
                processor.ProcessAssayFiles(CrudesTemplateTests.ChevronWorkbook(host.Folder, 36), VALVARIAAssayTemplate.Chevron);
                processor.ProceedProcessXMLs(false);

                IValvariaAssay assay = host.Case.Assays.Single();
                Assert.Equal(new[] { assay.uuid }, processor.ParsedAssayIDs);
                Assert.Equal(1.5, host.Value(assay, "Whole Crude", "SulfurByWt", "wt %"));
            }
        }

        [Fact]
        public void GetAssayNameFromFile_GivesTheNamesOfAHostFileOnly()
        {
            using (TestHost host = new TestHost())
            {
                IValvariaImportExternalAssay import = StartModule(host);
                string path = HostAssayFile(host, "Brent", "Forties");

                // Under the VALVARIA template the same file lists its names in file order, while
                // the Chevron template yields an empty result.
                Assert.Equal(new[] { "Brent", "Forties" }, import.GetAssayNameFromFile(VALVARIAAssayTemplate.VALVARIA, path));
                Assert.Empty(import.GetAssayNameFromFile(VALVARIAAssayTemplate.Chevron, path));
            }
        }

        [Fact]
        public void ImportAssayCommand_CanExecuteOnlyWithASelection_AndTakesTheNamedAssaysOfAHostFile()
        {
            using (TestHost host = new TestHost())
            {
                VALVARIAReadExternalAssayViewModel vm = new VALVARIAReadExternalAssayViewModel(host.Container, host.EventAggregator, null);
                int changes = 0;
                vm.ImportAssayCommand.CanExecuteChanged += (s, e) => changes++;
                AssayFile file = AssayFile.CreateAssayFile(HostAssayFile(host, "Brent", "Forties"));
                vm.CurrentAssayCollection.Add(file);
                // A file that is only listed, not selected, leaves the command disabled.
                Assert.False(vm.ImportAssayCommand.CanExecute(null));

                vm.CurrentSelectedAssayCollection.Add(file);
                // UpdateCommandStatus re-evaluates the command after the selection change, and
                // here it raises CanExecuteChanged exactly once.
                vm.UpdateCommandStatus();
                Assert.True(vm.ImportAssayCommand.CanExecute(null));
                Assert.Equal(1, changes);

                vm.CurrentSelectedAssayTemplate = VALVARIAAssayTemplate.VALVARIA;
                // The parameter names the assays to take from the selected file: of Brent and
                // Forties only Forties is imported, and ImportAssays receives its id.
                vm.ImportAssayCommand.Execute(new List<string> { "Forties" });
                Assert.Equal("Forties", host.Case.Assays.Single().Name);
                Assert.Equal(host.Case.Assays.Single().uuid, vm.ImportAssays.Single());
            }
        }

        [Fact]
        public void DoBelneliaSingleAssaySelection_TakesOneFileHoldingOneAssay_AndTellsTheUserOtherwise()
        {
            using (TestHost host = new TestHost())
            {
                // With IsMultiAssaysRestricted set, the check is expected to accept one file
                // holding one assay and to reject both cases below.
                VALVARIAReadExternalAssayViewModel vm = new VALVARIAReadExternalAssayViewModel(host.Container, host.EventAggregator, new VALVARIANewAssaysOptions { IsMultiAssaysRestricted = true });
                vm.CurrentSelectedAssayTemplate = VALVARIAAssayTemplate.VALVARIA;
                vm.CurrentSelectedAssayCollection.Add(AssayFile.CreateAssayFile(HostAssayFile(host, "Brent")));
                Assert.True(vm.DoBelneliaSingleAssaySelection());

                // HostAssayFile rewrites the same path, so the replacement file now holds two
                // assays; the rejection must add exactly one message to VALVARIAMessageLog.
                vm.CurrentSelectedAssayCollection[0] = AssayFile.CreateAssayFile(HostAssayFile(host, "Brent", "Forties"));
                int messages = VALVARIAMessageLog.Messages.Count;
                Assert.False(vm.DoBelneliaSingleAssaySelection());
                Assert.Equal(messages + 1, VALVARIAMessageLog.Messages.Count);

                vm.CurrentSelectedAssayTemplate = VALVARIAAssayTemplate.Chevron;
                // Two files are now selected under the Chevron template, and the check again
                // returns false.
                vm.CurrentSelectedAssayCollection.Add(AssayFile.CreateAssayFile(host.Folder + @"\b.xls"));
                Assert.False(vm.DoBelneliaSingleAssaySelection());
            }
        }
    }
}
