/*
 * Tests DocumentManagerStub built over a Moq factory mock with no setups and a null size manager.
 * NUnit makes one fixture instance, so the manager built in the constructor keeps its registered
 * areas from test to test. SetUp registers "Default" before each test, and the two TearDown
 * methods run after it: they assert true for unregistering "Default" and false for the
 * never-registered "Other". "Editor" stays registered once its test has run.
 */
using System.Collections.ObjectModel;
using DravoLio.Factorys.Services;
using DravoLio.ViewModels;
using Moq;
using NUnit.Framework;
using Telerik.Windows.Controls;

namespace DravoLio.UnitTest
{
    /// <summary>
    /// Document manager的測試案例
    /// 有少部分的case執行結果是錯的，這是為了測試overload mechanism
    /// 其他錯誤的Case都是略過的，不代表沒有做測試。
    /// </summary>
    [TestFixture]
    public class DocumentManagerTest
    {
        private DocumentManagerStub documentManager;
        private RadPane nullPane;
        private Mock<IDocumentFactoryService> mock;

        public DocumentManagerTest()
        {
            IDocumentFactoryService mockService = GetDocumentFactoryService();
            documentManager = new DocumentManagerStub(mockService, null);
        }

        private IDocumentFactoryService GetDocumentFactoryService()
        {
            // No setups are added, so every factory call returns Moq's default value.
            mock = new Mock<IDocumentFactoryService>();
            return mock.Object;
        }

        [SetUp]
        public void Test_GetStarted_Init()
        {
            // The add-document test and the duplicate-registration test both rely on "Default"
            // being present at this point.
            documentManager.RegistWorkArea("Default", new ObservableCollection<RadPane>());
        }

        [Test]
        public void Test_GetStarted_RegistLegalWorkArea()
        {
            Assert.AreEqual(documentManager.RegistWorkArea("Editor", new ObservableCollection<RadPane>()),
                true);
        }

        [Test]
        public void Test_GetStarted_RegistIllegalWorkArea()
        {
            var a = documentManager.RegistWorkArea(string.Empty, new ObservableCollection<RadPane>());
            var b = documentManager.RegistWorkArea("Other", null);
            var c = documentManager.RegistWorkArea(null, null);
            var d = documentManager.RegistWorkArea(null, new ObservableCollection<RadPane>());
            // The OR is true if any of the four calls succeeds, so the assertion passes only if
            // every case is rejected.
            Assert.AreEqual(a | b | c | d, false);
        }

        [Test]
        public void Test_GetStarted_RegistExitWorkArea()
        {
            // SetUp has already registered "Default", so a second registration of the same name is
            // expected to fail.
            Assert.AreEqual(documentManager.RegistWorkArea("Default", new ObservableCollection<RadPane>()),
                false);
        }

        [Test]
        public void Test_UserEvent_AddLegalDocInExitedArea()
        {
            Assert.AreEqual(documentManager.AddDocument(DocumentViewModelBase.DocumentType.NONMEM, "Default", null),
                true);
        }

        [Test]
        public void Test_UserEvent_AddIllegalDocument()
        {
            var a = documentManager.AddDocument(DocumentViewModelBase.DocumentType.NONMEM, string.Empty, null);
            var b = documentManager.AddDocument(DocumentViewModelBase.DocumentType.NONMEM, null, null);
            // "Other" is never registered, so the stub's key lookup fails.
            var c = documentManager.AddDocument(DocumentViewModelBase.DocumentType.NONMEM, "Other", null);
            Assert.AreEqual(a | b | c, false);
        }

        [Test]
        public void Test_UserEvent_CloseUnexitedDocument()
        {
            // The cast selects the string overload of CloseDocument.
            Assert.AreEqual(documentManager.CloseDocument((string)null), false);
        }

        [TearDown]
        public void Test_GetEnded_UnregistExitWorkArea()
        {
            // If this assertion fails, the failure is reported against whichever test has just
            // run.
            Assert.AreEqual(
                documentManager.UnregistWorkArea("Default"),
                true);
        }

        [TearDown]
        public void Test_GetEnded_UnregistUnexitWorkArea()
        {
            Assert.AreEqual(
                documentManager.UnregistWorkArea("Other"),
                false);
        }
    }
}
