/*
 * Each test points Commons.UserInfoJsonPath at a new temporary User.json and connects StateManager
 * before any InitConfig. One test sets the name and skipped version on a view model, saves with
 * LoginComplete, then reloads with InitConfig and reads them from a new view model. The other
 * reloads with no file present and expects the trial account.
 */
using dravolio_manager.Manager;
using dravolio_manager.Utility;
using dravolio_manager.ViewModel;
using NUnit.Framework;
using System;
using System.IO;

namespace DravoLio.Manager.Tests
{
    /// <summary>
    /// User.json: StateManager reads it (InitConfig) and writes it (LoginComplete); the user center
    /// keeps the user name DES-encrypted and the skipped version as it is.
    /// </summary>
    [TestFixture]
    public class UserConfigTests
    {
        private string _work;

        [SetUp]
        public void SetUp()
        {
            _work = Path.Combine(Path.GetTempPath(), "manager-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_work);
            // This must be set before InitConfig runs, or the tests would read and write the real
            // User.json.
            Commons.UserInfoJsonPath = Path.Combine(_work, "User.json");
            StateManager.Instance.ConnectServer();
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_work, true);
        }

        [Test]
        public void UserAndSkippedVersionSurviveARestart()
        {
            StateManager.Instance.InitConfig();
            UserCenterViewModel userCenter = new UserCenterViewModel();
            userCenter.UserName = "alice";
            userCenter.SkipVersion = "1.3.0.0";
            // LoginComplete writes the file, and the following InitConfig acts as the restart that
            // reads it back.
            StateManager.Instance.LoginComplete();

            StateManager.Instance.InitConfig();
            UserCenterViewModel restarted = new UserCenterViewModel();

            Assert.AreEqual("alice", restarted.UserName);
            Assert.AreEqual("1.3.0.0", restarted.SkipVersion);
            // The plain text never contains "alice", showing the name is stored only in encrypted
            // form.
            StringAssert.DoesNotContain("alice", File.ReadAllText(Commons.UserInfoJsonPath));
        }

        [Test]
        public void WithoutAUserFileTheTrialAccountIsUsed()
        {
            StateManager.Instance.InitConfig();

            Assert.AreEqual(Commons.TEST_ACCOUNT, new UserCenterViewModel().UserName);
        }
    }
}
