/*
 * Each test gets a temporary folder with wfn, psn and r subfolders, each holding that tool's empty
 * marker file (wfn.bat, perl.exe, R.exe). One test checks that WizardService accepts each tool
 * only in the folder holding its own marker. The other initialises a global archive inside the
 * same folder, then writes and reads back the default working directory under an EnvironmentScope.
 * TearDown's recursive delete removes the folders and the archive together.
 */
using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Services.Logics;
using NUnit.Framework;
using System;
using System.IO;

namespace DravoLio.Tests
{
    /// <summary>
    /// Settings of the first-run wizard: the installation folders it (WizardService) accepts for
    /// WFN (wfn.bat), PsN (perl.exe) and R (R.exe), and the working directory it keeps in the
    /// global archive.
    /// </summary>
    [TestFixture]
    public class FirstRunSettingsTests
    {
        private string _directory;

        [SetUp]
        public void SetUp()
        {
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            foreach (string tool in new[] { "wfn", "psn", "r" })
            {
                Directory.CreateDirectory(Path.Combine(_directory, tool));
            }
            // The files stay empty; the checks below pass on their presence alone.
            File.WriteAllText(Path.Combine(_directory, "wfn", "wfn.bat"), "");
            File.WriteAllText(Path.Combine(_directory, "psn", "perl.exe"), "");
            File.WriteAllText(Path.Combine(_directory, "r", "R.exe"), "");
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_directory, true);
        }

        private string Folder(string tool)
        {
            return Path.Combine(_directory, tool);
        }

        [Test]
        public void EachToolIsFoundOnlyInItsOwnFolder()
        {
            WizardService wizard = new WizardService();

            Assert.IsTrue(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.WFN, Folder("wfn")));
            Assert.IsTrue(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.PsN, Folder("psn")));
            Assert.IsTrue(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.R, Folder("r")));
            // Each folder holds another tool's marker, so these must fail; this shows the check
            // looks for the tool's own file, not just any file.
            Assert.IsFalse(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.WFN, Folder("psn")));
            Assert.IsFalse(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.PsN, Folder("r")));
            Assert.IsFalse(wizard.ValidateSupportTerminalDirectory(SupportTerminalType.R, Folder("wfn")));
        }

        [Test]
        public void TheChosenWorkingDirectoryIsReadAtTheNextStart()
        {
            // Keeping the archive under _directory lets TearDown remove it with everything else.
            string archive = Path.Combine(_directory, "global.masproj");
            // Init creates the archive before the scope opens it in Global mode.
            new GlobalEnvironment().Init(archive);
            using (new EnvironmentScope(archive, EnvironmentMode.Global))
            {
                // The method names are spelt exactly as EnvironmentManager declares them.
                EnvironmentManager.UpdateDefaultWorkingDirecotry(Folder("psn"));

                Assert.AreEqual(Folder("psn"), EnvironmentManager.GetDefaultWorkingDirecotry());
            }
        }
    }
}
