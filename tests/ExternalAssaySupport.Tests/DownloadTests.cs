/*
 * Drives the download view model and the static VALVARIAExternalAssaysReader against files the
 * tests write themselves. Catalogue URLs are file URIs to workbooks built in the TestHost folder.
 * The constructor snapshots the catalogue beside the assembly, the download history and whether
 * the download folder exists, and Dispose puts all three back, so tests that overwrite these
 * shared files do not leak into one another. CreateViewModel initialises the Module so the view
 * model is resolved as the module registers it. Any container registration meant to reach the view
 * model, such as RecordingCaseManager, must come before that call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Unity;
using Xunit;

namespace BelneLia.TorroRex.ExternalAssaySupport.Tests
{
    /// <summary>
    /// The download screen's view model over a catalogue whose URLs point at local files, and the
    /// reader's catalogue, history and bulk list. The catalogue beside the assembly and the files of
    /// the download folder are put back as they were after each test.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// The reader's catalogue sits beside its own assembly, and the tests overwrite this one
        /// shared file.
        /// </summary>
        private static readonly string CatalogueFile = Path.Combine(
            Path.GetDirectoryName(typeof(VALVARIAExternalAssaysReader).Assembly.Location), "ExternalAssaysSummary.xml");

        /// <summary>
        /// Catalogue text before the test, written back in Dispose.
        /// </summary>
        private readonly string _catalogue;
        /// <summary>
        /// Decides whether Dispose may delete the download folder.
        /// </summary>
        private readonly bool _downloadFolderExisted;
        /// <summary>
        /// History text before the test, or null when there was no history file.
        /// </summary>
        private readonly string _history;
        private readonly TestHost _host = new TestHost();

        /// <summary>
        /// xUnit builds one instance per test and disposes it afterwards, so each snapshot covers a
        /// single test.
        /// </summary>
        public DownloadTests()
        {
            _catalogue = File.ReadAllText(CatalogueFile);
            _downloadFolderExisted = Directory.Exists(ExternalAssayProcessor.DownloadAssaysFolder);
            _history = File.Exists(VALVARIADownloadHistory.DownloadHistoryFileName) ? File.ReadAllText(VALVARIADownloadHistory.DownloadHistoryFileName) : null;
        }

        public void Dispose()
        {
            File.WriteAllText(CatalogueFile, _catalogue);
            // The history is deleted first, so a file a test created is removed when none existed
            // before.
            File.Delete(VALVARIADownloadHistory.DownloadHistoryFileName);
            if (_history != null)
                File.WriteAllText(VALVARIADownloadHistory.DownloadHistoryFileName, _history);
            // Downloading leaves a copy named like the workbook in the download folder, and it is
            // removed here.
            File.Delete(Path.Combine(ExternalAssayProcessor.DownloadAssaysFolder, "DownloadTest.xls"));
            // The folder is removed only if this test created it, so a folder that already existed
            // is left in place.
            if (!_downloadFolderExisted && Directory.Exists(ExternalAssayProcessor.DownloadAssaysFolder))
                Directory.Delete(ExternalAssayProcessor.DownloadAssaysFolder, true);
            _host.Dispose();
        }

        /// <summary>Writes a catalogue of one source with one assay beside the assembly.</summary>
        private static void WriteCatalogue(string source, string assay, string file)
        {
            // Names are inserted without XML escaping, so they must not contain quotes or angle
            // brackets. The path becomes a file URI through Uri.AbsoluteUri after backslashes are
            // turned into slashes.
            File.WriteAllText(CatalogueFile, "<ArrayOfSource><Source Name=\"" + source + "\"><Assays><Assay Name=\"" + assay + "\">"
                + "<Region>Asia</Region><Country>Chad</Country><downloadURL>" + new Uri(file.Replace('\\', '/')).AbsoluteUri + "</downloadURL>"
                + "</Assay></Assays></Source></ArrayOfSource>");
        }

        /// <summary>The download view model as the module registers it.</summary>
        private VALVARIADownloadAssayViewModel CreateViewModel()
        {
            // Initialize registers the screens and view models in the host container, and the view
            // model is then fetched by its registration name.
            new Module(_host.Container, _host.Container.Resolve<IScreenFactoryCatalog>(), _host.Container.Resolve<ICommonShellViewRegistry>()).Initialize();
            return (VALVARIADownloadAssayViewModel)_host.Container.Resolve<IValvariaViewModel>("VALVARIADownloadAssayViewModel");
        }

        /// <summary>
        /// A workbook in the Chevron layout (named DownloadTest.xls): sheet 1 holds the crude's name,
        /// its assay date, the whole-crude values in column 2 and the nine cuts in columns 3 to 11
        /// (values in the first) under the row labels of column 1; sheet 2 the nine distillation cuts.
        /// </summary>
        private string BuildChevronWorkbook()
        {
            // Empty strings rather than nulls, so every row from 26 gets a label cell, blank ones
            // included.
            string[] labels =
            {
                "TBP Temp At Start, °C", "TBP Temp At End, °C", "", "", "", "Yield at End, vol%", "Yield of Cut (wt% of Crude)",
                "Yield of Cut (vol% of Crude)", "Gravity, °API", "Specific Gravity", "Sulfur, wt%", "Mercaptan Sulfur, ppm",
                "Nitrogen, ppm", "Hydrogen, wt%", "Viscosity @ 40 °C (104 °F), cSt", "Viscosity @ 50 °C (122 °F), cSt",
                "Viscosity @ 100 °C (212 °F), cSt", "Viscosity @ 135 °C (275 °F), cSt", "Freeze Point, °C", "", "Pour Point, °C", "",
                "Smoke Point, mm (ASTM)", "Aniline Point, °C", "", "Total Acid Number, mg KOH/g", "Cetane Index, ASTM D4737",
                "Diesel Index", "Characterization Factor (K Factor)", "Research Octane Number, Clear", "Motor Octane Number, Clear",
                "Paraffins, vol%", "Naphthenes, vol%", "Aromatics, vol%", "Thiophenes, vol%", "Molecular Weight", "",
                "Gross Heating Value, kcal/kg", "", "Heptane Asphaltenes, wt%", "Micro Carbon Residue, wt%", "Ramsbottom Carbon, wt%",
                "Vanadium, ppm", "Nickel, ppm", "Iron, ppm"
            };
            WorkbookBuilder builder = new WorkbookBuilder().Sheet("Summary").Set(2, 1, "Test Crude").Set(74, 10, 43831, "dd-mmm-yy");
            for (int i = 0; i < labels.Length; i++)
                builder.Set(26 + i, 1, labels[i]);
            // Row 35 is specific gravity and row 36 sulfur. Only the first cut (column 3) gets a
            // sulfur value, and its range is "Start" to 150.
            builder.Set(35, 2, 0.85).Set(36, 2, 1.2)
                   .Set(26, 3, "Start").Set(27, 3, 150).Set(36, 3, 0.01);
            // Columns 4 to 11 run from col * 50 - 50 to col * 50, so column 4 is 150 to 200 and
            // column 11 is 500 to 550. The first cut's end and the second's start both come out at
            // 150.
            for (int col = 4; col < 12; col++)
                builder.Set(26, col, col * 50 - 50).Set(27, col, col * 50);
            builder.Sheet("Distillation");
            // Nine label rows, 15 to 23, for 10% to 90%.
            for (int row = 15; row < 24; row++)
                builder.Set(row, 1, "TBP °C @ " + (row - 14) * 10 + "%");
            for (int col = 3; col < 12; col++)
            {
                // Cut col spans col * 20 to col * 20 + 20, and row r holds col * 20 + r - 14.
                // Column 3, for example, reads 61 to 69.
                builder.Set(4, col, "Cut " + col).Set(7, col, col * 20).Set(8, col, col * 20 + 20);
                for (int row = 15; row < 24; row++)
                    builder.Set(row, col, col * 20 + row - 14);
            }
            return builder.Save(Path.Combine(_host.Folder, "DownloadTest.xls"));
        }

        [Fact]
        public void DownloadAssays_FetchesTheCatalogueAssayAndAddsItToTheCurrentCase()
        {
            WriteCatalogue("Chevron", "Kern River", BuildChevronWorkbook());
            VALVARIADownloadAssayViewModel viewModel = CreateViewModel();
            List<double> progress = new List<double>();
            // Records every progress value the view model reports, so the first and last can be
            // checked.
            viewModel.DownloadProgressChanged += (sender, e) => progress.Add(e.Assay.DownLoadProgress);
            string downloadLog = Path.Combine(ExternalAssayProcessor.DownloadAssaysFolder, "AssayDownload.log");
            // The log may already hold earlier runs, so only the text appended after this length
            // is searched.
            string logged = File.Exists(downloadLog) ? File.ReadAllText(downloadLog) : string.Empty;

            // false asks for an import into the current case; the bulk test passes true.
            viewModel.DownloadAssays(viewModel.AssaySourceList.SelectMany(s => s.Assays).ToList(), false);

            IValvariaAssay assay = _host.Case.Assays.Single();
            // Named after the catalogue entry, not the sheet, and marked with its source.
            Assert.Equal("Kern River (Chevron)", assay.Name);
            Assert.Equal(1.2, _host.Value(assay, "Whole Crude", "SulfurByWt", "wt %").Value, 6);
            // Progress is expected to start at 0 and end at 100.
            Assert.Equal(0d, progress.First());
            Assert.Equal(100d, progress.Last());
            Assert.Contains("Chevron - Kern River: Completed", File.ReadAllText(downloadLog).Substring(logged.Length));
        }

        [Fact]
        public void DownloadAssays_InBulk_AddsToANewCaseAndPublishesTheEnd()
        {
            WriteCatalogue("Chevron", "Kern River", BuildChevronWorkbook());
            // The wrapper is registered before CreateViewModel, so the view model resolves it
            // instead of the host's own manager.
            RecordingCaseManager caseManager = new RecordingCaseManager(_host.Container.Resolve<IValvariaCaseManager>());
            _host.Container.RegisterInstance<IValvariaCaseManager>(caseManager);
            VALVARIADownloadAssayViewModel viewModel = CreateViewModel();
            bool listSaved = false;
            // The bulk list file has to exist while progress is reported, and is gone once the
            // download ends.
            viewModel.DownloadProgressChanged += (sender, e) => listSaved = File.Exists(ExternalAssayProcessor.BulkDownloadTemporaryFile);
            VALVARIABulkDownloadFinishEventArgs finish = null;
            _host.EventAggregator.GetEvent<VALVARIABulkDownloadFinishEvent>().Subscribe(args => finish = args);

            viewModel.DownloadAssays(viewModel.AssaySourceList.SelectMany(s => s.Assays).ToList(), true);

            // A bulk download leaves the current case untouched and fills one new case from the
            // manager.
            Assert.Empty(_host.Case.Assays);
            Assert.Equal("Kern River (Chevron)", caseManager.Cases.Single().Assays.Single().Name);
            Assert.True(finish.IsBulkDownloadCompleteOK);
            Assert.True(listSaved);
            Assert.False(File.Exists(ExternalAssayProcessor.BulkDownloadTemporaryFile));
        }

        [Fact]
        public void DownloadAssays_DatesTheAssayInTheHistoryAndKeepsTheOtherEntries()
        {
            string file = Path.Combine(_host.Folder, "DownloadTest.xls");
            // The downloaded content is not a workbook, yet the test expects the history entry to
            // be dated.
            File.WriteAllText(file, "not a workbook");
            WriteCatalogue("BP", "Forties", file);
            // The folder is created before the history is written. Dispose removes it again if it
            // did not exist before.
            Directory.CreateDirectory(ExternalAssayProcessor.DownloadAssaysFolder);
            // Seeded history with two sources, one of which (Total) has nothing in the catalogue;
            // all entries carry the same old date.
            File.WriteAllText(VALVARIADownloadHistory.DownloadHistoryFileName, "<DownloadHistory>"
                + "<Source Name=\"BP\"><Assay Name=\"Forties\" DownloadDate=\"2001-02-03T00:00:00\"/><Assay Name=\"Brent\" DownloadDate=\"2001-02-03T00:00:00\"/></Source>"
                + "<Source Name=\"Total\"><Assay Name=\"Zafiro\" DownloadDate=\"2001-02-03T00:00:00\"/></Source></DownloadHistory>");
            VALVARIADownloadAssayViewModel viewModel = CreateViewModel();

            viewModel.DownloadAssays(viewModel.AssaySourceList.SelectMany(s => s.Assays).ToList(), false);

            VALVARIADownloadHistory history = VALVARIAExternalAssaysReader.GetDownloadHistory();
            // Sources and assays keep their order, and entries not downloaded keep their seeded
            // date.
            Assert.Equal(new[] { "BP", "Total" }, history.SourcesList.Select(s => s.Name));
            Assert.Equal(new[] { "Forties", "Brent" }, history.SourcesList[0].AssaysList.Select(a => a.Name));
            // Only the day is compared, since the stored value carries the time of the download.
            Assert.Equal(DateTime.Today, history.SourcesList[0].AssaysList[0].DownloadDate.Date);
            Assert.Equal(new DateTime(2001, 2, 3), history.SourcesList[0].AssaysList[1].DownloadDate);
        }

        [Fact]
        public void GetExternalAssays_KeepsOnlyTheSevenSourcesInFileOrder()
        {
            // Five sources in the catalogue. The test expects Shell and lower-case "bp" to be
            // dropped and the rest kept in file order.
            File.WriteAllText(CatalogueFile, "<ArrayOfSource><Source Name=\"US DOE\"><Assays/></Source><Source Name=\"Shell\"><Assays/></Source>"
                + "<Source Name=\"bp\"><Assays/></Source><Source Name=\"Equinor\"><Assays/></Source><Source Name=\"Statoil\"><Assays/></Source></ArrayOfSource>");

            ArrayOfSource sources = VALVARIAExternalAssaysReader.GetExternalAssays();

            Assert.Equal(new[] { "US DOE", "Equinor", "Statoil" }, sources.AssayOfSource.Select(s => s.Name));
        }

        [Fact]
        public void BulkList_SavedAndReadBack_GroupsBySourceAndDropsStatoil()
        {
            // Saves a list to a file, reads it back, and expects the assays grouped by source.
            string file = Path.Combine(_host.Folder, "bulk.xml");
            // Sources are interleaved, so grouping must collect A and B under BP while keeping
            // their order. Statoil is expected to be dropped.
            var assays = new List<VALVARIAExternalAssay_Assay>
            {
                new VALVARIAExternalAssay_Assay { Name = "A", BindSourceName = "BP", DownloadURL = "http://127.0.0.1/a.xls" },
                new VALVARIAExternalAssay_Assay { Name = "S", BindSourceName = "Statoil" },
                new VALVARIAExternalAssay_Assay { Name = "C", BindSourceName = "Chevron" },
                new VALVARIAExternalAssay_Assay { Name = "B", BindSourceName = "BP" }
            };

            VALVARIAExternalAssaysReader.SaveDownloadedAssayForBulkDownload(file, assays);
            ArrayOfSource sources = VALVARIAExternalAssaysReader.GetBulkDownloadAssays(file);

            Assert.Equal(new[] { "BP", "Chevron" }, sources.AssayOfSource.Select(s => s.Name));
            Assert.Equal(new[] { "A", "B" }, sources.AssayOfSource[0].Assays.Select(a => a.Name));
            // URL and source binding must survive the save and read.
            Assert.Equal("http://127.0.0.1/a.xls", sources.AssayOfSource[0].Assays[0].DownloadURL);
            Assert.Equal("BP", sources.AssayOfSource[0].Assays[0].BindSourceName);
        }

        /// <summary>The host's case manager, keeping the cases it creates.</summary>
        private sealed class RecordingCaseManager : IValvariaCaseManager
        {
            /// <summary>
            /// The host's own manager, which does the actual work for every call.
            /// </summary>
            private readonly IValvariaCaseManager _caseManager;

            public RecordingCaseManager(IValvariaCaseManager caseManager)
            {
                _caseManager = caseManager;
            }

            public List<IValvariaCase> Cases { get; } = new List<IValvariaCase>();

            /// <summary>
            /// Records each new case so the bulk test can find the case a download created.
            /// </summary>
            public IValvariaCase NewCase()
            {
                IValvariaCase newCase = _caseManager.NewCase();
                Cases.Add(newCase);
                return newCase;
            }

            /// <summary>
            /// Forwarded unchanged; only NewCase is recorded.
            /// </summary>
            public List<string> GetAssayNamesInFile(string path)
            {
                return _caseManager.GetAssayNamesInFile(path);
            }

            public List<IValvariaAssay> ImportAssaysFromFile(IValvariaCase acase, string path, List<string> names)
            {
                return _caseManager.ImportAssaysFromFile(acase, path, names);
            }
        }
    }
}
