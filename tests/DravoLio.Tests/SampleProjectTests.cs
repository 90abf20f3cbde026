using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using NUnit.Framework;
using System;
using System.IO;

namespace DravoLio.Tests
{
    /// <summary>
    /// The sample project dialog: a shipped sample is unpacked from ebt\resources\sample_projects
    /// and opened as a project, as SampleProjectViewModel joins the paths.
    /// </summary>
    [TestFixture]
    public class SampleProjectTests
    {
        private string _directory;

        [SetUp]
        public void SetUp()
        {
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_directory, true);
        }

        [Test]
        public void ShippedSampleUnpacksToAProjectThatPassesTheStartUpChecks()
        {
            string sampleName = "NONMEM_Sample";
            Assert.IsTrue(File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"ebt\resources\sample_projects\NONMEM\" + sampleName + ".xml"));

            ZipHelper.Unzip(AppDomain.CurrentDomain.BaseDirectory + @"ebt\resources\sample_projects\NONMEM\" + sampleName + ".zip", _directory);

            // The unpacked folder holds <name>.masproj, which the new studio instance opens.
            string projectPath = Path.Combine(_directory, sampleName + ".masproj");
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateMasproj(projectPath, null, EnvironmentMode.Project, true));
            Assert.IsTrue(ProjectFileRecoveryHelper.ValidateXmlInMasproj(projectPath, EnvironmentMode.Project, true));
        }
    }
}
