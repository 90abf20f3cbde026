/*
 * Tests PsNRunRecordsService against a throwaway project folder. SetUp creates a fresh temp folder
 * holding study.masproj and uses EnvironmentScope to point EnvironmentManager's private static
 * fields at it. TearDown puts those fields back and deletes the folder. Each test writes .mod
 * files and PsN run output beside the project, then checks the grid rows, the psn-runrecord.xml
 * entries and assets.xml.
 */
using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Services.Logics;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using NUnit.Framework;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// Puts EnvironmentManager into a mode on a given archive, as InitMode does at start-up
    /// (InitMode runs once per process, so the tests set its fields) and restores it afterwards.
    /// </summary>
    internal sealed class EnvironmentScope : IDisposable
    {
        /// <summary>
        /// The order of these names must match the values array in the constructor, since both are
        /// walked by the same index.
        /// </summary>
        private static readonly string[] FIELDS = { "_zipFilePath", "_currentEnvironmentMode", "_projectWorkingDirectory", "_dravolioEnvironment" };
        /// <summary>
        /// Holds each field's previous value at the same index so Dispose can restore it.
        /// </summary>
        private readonly object[] _saved = new object[FIELDS.Length];

        public EnvironmentScope(string projectPath, EnvironmentMode mode = EnvironmentMode.Project)
        {
            // The working directory is the folder holding the project file, so
            // "/tmp/x/study.masproj" gives "/tmp/x".
            object[] values = { projectPath, mode, Path.GetDirectoryName(projectPath), DravoLioEnvironment.GetInstance() };
            for (int i = 0; i < FIELDS.Length; i++)
            {
                // GetField returns null for a renamed or missing field, so the next line then
                // throws and the test fails in SetUp.
                FieldInfo field = typeof(EnvironmentManager).GetField(FIELDS[i], BindingFlags.NonPublic | BindingFlags.Static);
                // The old value is read before it is overwritten; Dispose depends on this.
                _saved[i] = field.GetValue(null);
                field.SetValue(null, values[i]);
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < FIELDS.Length; i++)
            {
                // Each call writes back the same saved values, so a second Dispose changes
                // nothing.
                typeof(EnvironmentManager).GetField(FIELDS[i], BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _saved[i]);
            }
        }
    }

    /// <summary>
    /// The PsN run-record grid of a project: PsNRunRecordsService scanning the models and PsN run
    /// folders beside the .masproj and keeping extensions/psn-runrecord.xml and assets.xml.
    /// (GetModelList sorts several models with Shlwapi's StrCmpLogicalW, so the scans here hold one
    /// model.)
    /// </summary>
    [TestFixture]
    public class RunRecordTests
    {
        private string _directory;
        private string _projectPath;
        private EnvironmentScope _scope;
        private PsNRunRecordsService _service;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without hyphens, so every test gets its own
            // folder.
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            _projectPath = Path.Combine(_directory, "study.masproj");
            // The project file is set up before the scope points EnvironmentManager at it.
            new ProjectEnvironment().Init(_projectPath);
            _scope = new EnvironmentScope(_projectPath);
            _service = new PsNRunRecordsService();
        }

        [TearDown]
        public void TearDown()
        {
            // The fields are restored first, so they are back even if the folder delete throws.
            _scope.Dispose();
            // A recursive delete also removes the run folders and model files.
            Directory.Delete(_directory, true);
        }

        private void WriteModel(string name, string text)
        {
            // Models go beside the .masproj, which is where the service scans.
            File.WriteAllText(Path.Combine(_directory, name + ".mod"), text);
        }

        private XElement[] StoredModels()
        {
            // Returns the model elements in document order, so tests can index them.
            return ProjectHelper.GetInstance().Open(_projectPath, "extensions/", "psn-runrecord.xml").Root.Element("models").Elements("model").ToArray();
        }

        [Test]
        public void APsNRunOfAModelReachesItsRowAndTheProject()
        {
            // The "Description:" header line becomes Description, and the first token after $DATA
            // becomes the dataset ("pk.csv IGNORE=@" gives "pk.csv").
            WriteModel("run1", ";; 1. Based on:\n;; 2. Description: base model\n$INPUT ID TIME AMT CONC=DV\n$DATA pk.csv IGNORE=@\n");
            string runDirectory = Path.Combine(_directory, "run1.dir1");
            Directory.CreateDirectory(Path.Combine(runDirectory, "NM_run1"));
            File.WriteAllText(Path.Combine(runDirectory, "version_and_option_info.txt"),
                "Command:\r\nexecute run1.mod\r\n\r\nRun started: 2024-01-02 at 10:11:12\r\n");
            File.WriteAllText(Path.Combine(runDirectory, "command.txt"), "execute run1.mod\n");
            // Minimization 1 and covariance 1 give S and C, boundary 0 leaves B null, and ofv
            // 123.4567 is expected back as 123.457.
            File.WriteAllText(Path.Combine(runDirectory, "raw_results_run1.csv"),
                "model,minimization_successful,covariance_step_successful,estimate_near_boundary,significant_digits,est_methods,ofv\n"
                + "1,1,1,0,3.4,FOCEI,123.4567\n");
            // The individual and observation totals, 10 and 120, are expected to come out as "10 /
            // 120".
            File.WriteAllText(Path.Combine(runDirectory, "NM_run1", "psn.lst"),
                " TOT. NO. OF INDIVIDUALS:       10\n TOT. NO. OF OBS RECS:      120\n");
            File.WriteAllText(Path.Combine(runDirectory, "NM_run1", "psn.xml"), "<output/>");

            // Single fails unless the scan yields exactly one row.
            RunRecordsDataPojo row = _service.GetModelList().Single();

            Assert.AreEqual("1", row.Mod);
            Assert.AreEqual("base model", row.Description);
            Assert.AreEqual("pk.csv", row.Dataset);
            // Parsing as decimal compares values, so "123.457" and "123.4570" both pass.
            Assert.AreEqual(123.457m, decimal.Parse(row.Ofv));
            Assert.AreEqual(new[] { "S", "C", null }, new[] { row.S, row.C, row.B });
            Assert.AreEqual("10 / 120", row.IDAndObs);
            XElement model = StoredModels().Single();
            Assert.AreEqual("run1", model.Attribute("name").Value);
            Assert.AreEqual("pk.csv", model.Attribute("dataset-path").Value);
            // The project tree finds the model's PsN report through the lst node of assets.xml.
            XDocument assets = ProjectHelper.GetInstance().OpenFile(_projectPath, "assets.xml");
            XElement lst = assets.Descendants("lst").Single();
            Assert.AreEqual("psn", lst.Attribute("from").Value);
            Assert.AreEqual("10", lst.Attribute("no-id").Value);
            // The row's model path is mapped through the assets.xml lst node to the report file.
            string report = new ProjectExplorerService().GetLstPathByModelPath(assets, _service.GetModelFilePath(row));
            StringAssert.EndsWith("psn.xml", report);
            Assert.IsTrue(File.Exists(report));
        }

        [Test]
        public void AVpcRunFolderGivesTheSubjectAndObservationCounts()
        {
            WriteModel("run1", "$DATA pk.csv\n");
            // A vpc run keeps its fit one level deeper, under modelfit_dir1, and the counts are
            // read from there.
            string runDirectory = Path.Combine(_directory, "vpc_dir1");
            Directory.CreateDirectory(Path.Combine(runDirectory, "modelfit_dir1", "NM_run1"));
            File.WriteAllText(Path.Combine(runDirectory, "version_and_option_info.txt"),
                "Command:\r\nvpc run1.mod\r\n\r\nRun started: 2024-01-02 at 10:11:12\r\n");
            File.WriteAllText(Path.Combine(runDirectory, "command.txt"), "vpc run1.mod\n");
            File.WriteAllText(Path.Combine(runDirectory, "modelfit_dir1", "raw_results.csv"), "model,ofv\n1,123.4567\n");
            File.WriteAllText(Path.Combine(runDirectory, "modelfit_dir1", "NM_run1", "psn.lst"),
                " TOT. NO. OF INDIVIDUALS:       10\n TOT. NO. OF OBS RECS:      120\n");

            RunRecordsDataPojo row = _service.GetModelList().Single();

            Assert.AreEqual("10 / 120", row.IDAndObs);
            // The expected paths use backslashes, so these asserts assume Windows path separators.
            StringAssert.EndsWith(@"vpc_dir1\modelfit_dir1\NM_run1\psn.xml", row.PsnXmlRelPath);
            Assert.AreEqual(runDirectory + @"\modelfit_dir1\NM_run1\psn.xml", row.PsnXmlAbsPath);
        }

        [Test]
        public void NewAndCopiedModelsAreAddedToTheRecordedOnes()
        {
            WriteModel("run1", "$DATA pk.csv\n");
            WriteModel("run12", "$DATA pk.csv\n");
            // "run3.1" does not raise the maximum, and the assert expects 12, taken from run12.
            WriteModel("run3.1", "$DATA pk.csv\n");
            // The grid proposes "run" + (highest number + 1).
            int max = _service.GetMaxModelNoIndex();
            Assert.AreEqual(12, max);

            RunRecordsDataPojo added = _service.AddNewModel(max, 0, "run13");
            RunRecordsDataPojo copied = _service.AddCopyModel("run14", new RunRecordsDataPojo { Name = "run13", Dataset = "pk.csv", RowIndex = 0, RootNumber = 1 });

            Assert.AreEqual("13", added.Mod);
            // The copy comes back as a child row with the tree prefix and its own number.
            Assert.AreEqual("    └ 14", copied.Mod);
            CollectionAssert.AreEqual(new[] { "run13", "run14" }, StoredModels().Select(m => m.Attribute("name").Value));
            // The copy keeps its source row's dataset.
            Assert.AreEqual("pk.csv", StoredModels()[1].Attribute("dataset-path").Value);
            // At the next start the grid is read back from psn-runrecord.xml.
            CollectionAssert.AreEqual(new[] { "run13", "run14" }, _service.InitPsNRunrecord().Select(r => r.Name));
        }
    }
}
