using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using NUnit.Framework;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// The archive side of the project tree's copy and delete: ProjectExplorerViewModel's handlers
    /// move a node's data/&lt;id&gt;.* entries through ProjectHelper (the tree nodes themselves
    /// carry Telerik menus and are written by ProjectExplorerService.UpdateTreeView, which needs
    /// them).
    /// </summary>
    [TestFixture]
    public class ProjectTreeTests
    {
        private string _directory;
        private string _projectPath;

        [SetUp]
        public void SetUp()
        {
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            _projectPath = Path.Combine(_directory, "study.masproj");
            new ProjectEnvironment().Init(_projectPath);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_directory, true);
        }

        private string ReadEntry(string entryName)
        {
            using (ZipArchive archive = ZipFile.OpenRead(_projectPath))
            using (StreamReader reader = new StreamReader(archive.GetEntry(entryName).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        private string[] DataEntries()
        {
            using (ZipArchive archive = ZipFile.OpenRead(_projectPath))
            {
                return archive.Entries.Select(e => e.FullName).Where(n => n.StartsWith("data/") && n != "data/").OrderBy(n => n).ToArray();
            }
        }

        [Test]
        public void ACopiedDatasetKeepsItsDataWhenTheOriginalIsDeleted()
        {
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

            CollectionAssert.AreEqual(new[] { "data/" + newId + ".csv", "data/" + newId + ".json" }, DataEntries());
            Assert.AreEqual("ID,TIME,DV\n1,0,0.5\n", ReadEntry("data/" + newId + ".csv"));
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(_projectPath, DravoLio.Managers.EnvironmentMode.Project));
        }
    }
}
