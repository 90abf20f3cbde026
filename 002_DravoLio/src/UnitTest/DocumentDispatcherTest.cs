/*
 * Tests DocumentUIDispatcher against a Moq mock of IDocumentManagerService, so any service result
 * the dispatcher sees is whatever the mock's setups return. The constructor builds the mock and
 * the dispatcher once, and every test in the fixture shares that one dispatcher. Each test makes
 * one dispatcher call and compares its bool result with a fixed expectation.
 */
using System.Collections.ObjectModel;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.ViewModels;
using Moq;
using NUnit.Framework;
using Telerik.Windows.Controls;

namespace DravoLio.UnitTest
{
    /// <summary>
    /// Document dispatcher的測試案例
    /// 有少部分的case執行結果是錯的，這是為了測試overload mechanism
    /// 其他錯誤的Case都是略過的，不代表沒有做測試。
    /// </summary>
    [TestFixture]
    public class DocumentDispatcherTest
    {
        private DocumentUIDispatcher documentUIDispatcher;
        private Mock<IDocumentManagerService> mock;

        public DocumentDispatcherTest()
        {
            IDocumentManagerService mockService = GetDocumentManagerService();
            documentUIDispatcher = new DocumentUIDispatcher(mockService);
        }

        private IDocumentManagerService GetDocumentManagerService()
        {
            mock = new Mock<IDocumentManagerService>();
            // Moq uses the last matching setup, so the two false setups below override this
            // catch-all true for a null collection or an empty name; for example, ("Other", null)
            // matches the null-collection setup and returns false.
            mock.Setup(m => m.RegistWorkArea(It.IsAny<string>(), It.IsAny<ObservableCollection<RadPane>>()))
                .Returns(true);
            mock.Setup(m => m.RegistWorkArea(It.IsAny<string>(), null))
                .Returns(false);
            mock.Setup(m => m.RegistWorkArea(string.Empty, It.IsAny<ObservableCollection<RadPane>>()))
                .Returns(false);
            // Only "Editor" is set up for unregistering, so any other name gets the loose mock's
            // default for bool, which is false.
            mock.Setup(m => m.UnregistWorkArea("Editor"))
                .Returns(true);
            // This setup matches only the RadPane overload of CloseDocument.
            mock.Setup(m => m.CloseDocument(It.IsAny<RadPane>()))
                .Returns(false);
            return mock.Object;
        }

        [Test]
        public void Test_GetStarted_RegistLegalWorkArea()
        {
            Assert.AreEqual(documentUIDispatcher.RegistWorkArea("Editor",
                    new ObservableCollection<RadPane>()),
                true);
        }

        [Test]
        public void Test_GetStarted_RegistIllegalWorkArea()
        {
            var a = documentUIDispatcher.RegistWorkArea(string.Empty, null);
            var b = documentUIDispatcher.RegistWorkArea(string.Empty,
                new ObservableCollection<RadPane>());
            var c = documentUIDispatcher.RegistWorkArea("Other", null);
            // The OR is false only when all three calls return false.
            Assert.AreEqual(a | b | c, false);
        }

        [Test]
        public void Test_GetEnded_UnregistExistWorkArea()
        {
            Assert.AreEqual(
                documentUIDispatcher.UnregistWorkArea("Editor"),
                true);
        }

        [Test]
        public void Test_GetEnded_UnregistUnexitedWorkArea()
        {
            Assert.AreEqual(
                documentUIDispatcher.UnregistWorkArea("Other"),
                false);
        }

        [Test]
        public void Test_UserEvent_OpenDocumentInRegistedArea()
        {
            Assert.AreEqual(
                documentUIDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "Editor", null, null),
                true);
        }

        [Test]
        public void Test_UserEvent_OpenDocumentInUnregistedArea()
        {
            Assert.AreEqual(
                documentUIDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "Other", null, null),
                false);
        }

        [Test]
        public void Test_UserEvent_CloseUnexitedDocument()
        {
            // The cast picks the string overload of CloseDocument, not the RadPane overload that
            // the mock sets up.
            Assert.AreEqual(documentUIDispatcher.CloseDocument((string)null), false);
        }
    }
}
