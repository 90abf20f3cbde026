using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using NUnit.Framework;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// The .masproj archive: created by the environment set-up, validated, backed up and
    /// recovered at start-up, and updated entry by entry.
    /// </summary>
    [TestFixture]
    public class ProjectFileTests
    {
        private string _directory;
        private string _projectPath;

        [SetUp]
        public void SetUp()
        {
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            _projectPath = Path.Combine(_directory, "study.masproj");
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_directory, true);
        }

        private string[] EntryNames(string path)
        {
            using (ZipArchive archive = ZipFile.OpenRead(path))
            {
                return archive.Entries.Select(e => e.FullName).ToArray();
            }
        }

        [Test]
        public void NewProjectArchiveHoldsTheProjectFilesAndValidates()
        {
            new ProjectEnvironment().Init(_projectPath);

            CollectionAssert.IsSubsetOf(new[] { "manifest.xml", "assets.xml", "workspace.xml", "extensions/psn-runrecord.xml", "config/", "data/" }, EntryNames(_projectPath));
            // The scaffold is removed; export and report stay beside the archive.
            CollectionAssert.AreEquivalent(new[] { "study.masproj", "export", "report" },
                Directory.GetFileSystemEntries(_directory).Select(Path.GetFileName));
            XDocument manifest = ProjectHelper.GetInstance().OpenFile(_projectPath, "manifest.xml");
            Assert.AreEqual(EnvironmentManager.ProjectVersion.ToString(), manifest.Root.Attribute("version").Value);
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateMasproj(_projectPath, null, EnvironmentMode.Project));
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(_projectPath, EnvironmentMode.Project));
        }

        [Test]
        public void GlobalArchiveHasNoRunRecordSoItIsNoValidProject()
        {
            new GlobalEnvironment().Init(_projectPath);

            CollectionAssert.DoesNotContain(EntryNames(_projectPath), "extensions/psn-runrecord.xml");
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateMasproj(_projectPath, null, EnvironmentMode.Global));
            Assert.IsFalse(ProjectFileRecoveryHelper.ValidateMasproj(_projectPath, null, EnvironmentMode.Project));
        }

        [Test]
        public void ABrokenArchiveIsRecoveredFromItsBackup()
        {
            new ProjectEnvironment().Init(_projectPath);
            Assert.IsTrue(ProjectFileRecoveryHelper.BackUpMasproj(_projectPath));

            File.WriteAllText(_projectPath, "not a zip");
            // At the first start an archive that cannot be opened fails the check.
            Assert.IsFalse(ProjectFileRecoveryHelper.ValidateMasproj(_projectPath, null, EnvironmentMode.Project, true));

            Assert.IsTrue(ProjectFileRecoveryHelper.RecoveryMasproj(_projectPath));
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(_projectPath, EnvironmentMode.Project));
        }

        [Test]
        public void SavingTheRunRecordReplacesTheOldEntry()
        {
            new ProjectEnvironment().Init(_projectPath);
            string runRecord = Path.Combine(_directory, "psn-runrecord.xml");
            File.WriteAllText(runRecord, "<extension name=\"psn-runrecord\"><models><model abs-path=\"a.mod\"/></models></extension>");

            ProjectHelper.GetInstance().SavePsNRunrecordFile(_projectPath, runRecord, "psn-runrecord.xml");

            Assert.AreEqual(1, EntryNames(_projectPath).Count(n => n == "extensions/psn-runrecord.xml"));
            XDocument saved = ProjectHelper.GetInstance().OpenFile(_projectPath, "extensions/psn-runrecord.xml");
            Assert.AreEqual("a.mod", saved.Root.Element("models").Element("model").Attribute("abs-path").Value);
        }

        [Test]
        public void AFailedSaveKeepsTheEntryItWouldReplace()
        {
            new ProjectEnvironment().Init(_projectPath);
            string source = Path.Combine(_directory, "d1.xml");
            File.WriteAllText(source, "<data/>");
            ProjectHelper.GetInstance().SaveFile(_projectPath, source, "data/d1.xml");

            // The temp file to store is gone; the caller learns of it.
            Assert.Catch(() => ProjectHelper.GetInstance().SaveFile(_projectPath, Path.Combine(_directory, "missing.xml"), "manifest.xml"));
            // The document cannot be staged: the temp folder has no data subfolder.
            Assert.Catch(() => ProjectHelper.GetInstance().Save(_projectPath, "data/d1.xml", new XDocument(new XElement("other"))));

            Assert.AreEqual("data", ProjectHelper.GetInstance().OpenFile(_projectPath, "data/d1.xml").Root.Name.LocalName);
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(_projectPath, EnvironmentMode.Project));
        }

        [Test]
        public void AFailedProjectSetUpReleasesTheArchiveLock()
        {
            // The archive's folder does not exist, so the skeleton cannot be zipped.
            Assert.Catch(() => ProjectHelper.GetInstance().InitProjectEnvironment(Path.Combine(_directory, "missing", "study.masproj"), _directory, "study"));

            // An archive operation on another thread still gets the lock.
            Assert.IsTrue(Task.Run(() => ProjectHelper.GetInstance().ExistsFile(_projectPath, "manifest.xml")).Wait(5000));
        }

        [Test]
        public void ACopiedDatasetKeepsItsDataWhenTheOriginalIsDeleted()
        {
            // The archive side of the project tree's copy and delete: ProjectExplorerViewModel's
            // handlers move a node's data/<id>.* entries through ProjectHelper (the tree nodes carry
            // Telerik menus, so the handlers themselves do not load here).
            new ProjectEnvironment().Init(_projectPath);
            // A dataset as the data import stores it.
            string source = Path.Combine(_directory, "import.csv");
            File.WriteAllText(source, "ID,TIME,DV\n1,0,0.5\n");
            ProjectHelper.GetInstance().SaveDatasetFile(_projectPath, source, "d1", ".csv");
            File.WriteAllText(source, "{\"ID\":\"ID\"}");
            ProjectHelper.GetInstance().SaveDatasetFile(_projectPath, source, "d1", ".json");

            // Copy (CopyHandler): extract each entry and store it under the new id.
            string newId = LinqToXmlHelper.GetNewUuid();
            foreach (string suffix in new[] { ".csv", ".json" })
            {
                string outPath = Common.AllTempDirectory + "\\" + newId + suffix;
                Assert.IsTrue(ProjectHelper.GetInstance().ExtractFile(_projectPath, "data/d1" + suffix, outPath));
                ProjectHelper.GetInstance().SaveDatasetFile(_projectPath, outPath, newId, suffix);
            }
            // Delete (DeleteHandler) of the original.
            ProjectHelper.GetInstance().Delete(_projectPath, "data/", "d1.json");
            ProjectHelper.GetInstance().Delete(_projectPath, "data/", "d1.csv");

            CollectionAssert.AreEqual(new[] { "data/" + newId + ".csv", "data/" + newId + ".json" }, EntryNames(_projectPath).Where(n => n.StartsWith("data/") && n != "data/").OrderBy(n => n));
            string copied = Path.Combine(_directory, "copied.csv");
            Assert.IsTrue(ProjectHelper.GetInstance().ExtractFile(_projectPath, "data/" + newId + ".csv", copied));
            Assert.AreEqual("ID,TIME,DV\n1,0,0.5\n", File.ReadAllText(copied));
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(_projectPath, EnvironmentMode.Project));
        }
    }
}
