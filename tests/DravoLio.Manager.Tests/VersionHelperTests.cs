using dravolio_manager.Utility;
using NUnit.Framework;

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
    }
}
