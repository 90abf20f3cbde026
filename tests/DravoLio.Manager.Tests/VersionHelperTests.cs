using dravolio_manager.Utility;
using NUnit.Framework;
using System;
using System.Diagnostics;
using System.IO;

namespace DravoLio.Manager.Tests
{
    /// <summary>
    /// The version comparison the update panel uses (remote DravoLio version: four parts; ebt
    /// backend version: three parts).
    /// </summary>
    [TestFixture]
    public class VersionHelperTests
    {
        [Test]
        public void TheHigherOfTwoThreePartVersionsIsAnswered()
        {
            Assert.AreEqual("1.2.4", VersionHelper.GetHigherVersion("1.2.3", "1.2.4"));
            Assert.AreEqual("1.2.4", VersionHelper.GetHigherVersion("1.2.4", "1.2.3"));
        }

        [Test]
        public void AnEmptyVersionLosesToAWellFormedOne()
        {
            Assert.AreEqual("1.3.0.0", VersionHelper.GetHigherVersion("", "1.3.0.0"));
        }

        [Test]
        public void TheAppReleaseLineIsTheStudiosFileVersion()
        {
            // The manager sits beside DravoLio.exe; any versioned program stands in for it here.
            string appDirectory = Path.Combine(Path.GetTempPath(), "manager-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appDirectory);
            string studio = typeof(Assert).Assembly.Location;
            File.Copy(studio, Path.Combine(appDirectory, "DravoLio.exe"));
            string savedDirectory = Commons.AppDirectory;
            Commons.AppDirectory = appDirectory;
            try
            {
                Assert.AreEqual(FileVersionInfo.GetVersionInfo(studio).FileVersion, VersionHelper.GetAppReleaseLine());
            }
            finally
            {
                Commons.AppDirectory = savedDirectory;
                Directory.Delete(appDirectory, true);
            }
        }
    }
}
