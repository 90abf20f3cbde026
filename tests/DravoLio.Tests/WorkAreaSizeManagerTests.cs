/*
 * Exercises WorkAreaSizeManager on one registered column, "left", holding three panes within a
 * height limit of 600. The tests cover maximising and restoring a pane, the guard that keeps a
 * column from being fully minimised, and how registration answers duplicate or unknown keys. Each
 * test gets a fresh manager from SetUp, so states set in one test do not carry into another.
 */
using DravoLio.Managers;
using NUnit.Framework;

namespace DravoLio.Tests
{
    /// <summary>
    /// The max/normal/min rules of the docked panes in one column (job: work-area sizing).
    /// </summary>
    [TestFixture]
    public class WorkAreaSizeManagerTests
    {
        private WorkAreaSizeManager _manager;

        [SetUp]
        public void SetUp()
        {
            _manager = new WorkAreaSizeManager();
            _manager.RegistWorkAreasColumn("left");
            _manager.CreateInfoToWorkArea("explorer", "left");
            _manager.CreateInfoToWorkArea("files", "left");
            _manager.CreateInfoToWorkArea("output", "left");
            // Sets the height the column's panes share; the expected 536 and 28 in the first test
            // are derived from this 600.
            _manager.ResetLimitedHeight(600);
        }

        [Test]
        public void MaximisingAPaneMinimisesTheRestOfItsColumnAndToggleRestoresAll()
        {
            _manager.ChangeSizeState("files");

            Assert.AreEqual(WorkAreaSizeState.Max, _manager.GetSizeInfo("files").SizeState);
            Assert.AreEqual(WorkAreaSizeState.Min, _manager.GetSizeInfo("explorer").SizeState);
            Assert.AreEqual(28, _manager.GetSizeInfo("explorer").MaxHeight);
            // 600 less two minimised panes of 28 + 4 pixels.
            Assert.AreEqual(536, _manager.GetSizeInfo("files").MinHeight);

            // A pane opened in the column leaves the maximised one as it is.
            _manager.CreateInfoToWorkArea("plots", "left");
            Assert.AreEqual(WorkAreaSizeState.Max, _manager.GetSizeInfo("files").SizeState);
            Assert.AreEqual(WorkAreaSizeState.Min, _manager.GetSizeInfo("explorer").SizeState);

            // A second ChangeSizeState on the maximised pane toggles back: the asserted panes
            // return to Normal, and a Normal pane may then range from 28 up to 536.
            _manager.ChangeSizeState("files");

            Assert.AreEqual(WorkAreaSizeState.Normal, _manager.GetSizeInfo("explorer").SizeState);
            Assert.AreEqual(WorkAreaSizeState.Normal, _manager.GetSizeInfo("output").SizeState);
            Assert.AreEqual(536, _manager.GetSizeInfo("output").MaxHeight);
            Assert.AreEqual(28, _manager.GetSizeInfo("output").MinHeight);
        }

        [Test]
        public void TheLastOpenPaneOfAColumnCannotBeMinimised()
        {
            // Minimises all three panes in turn. Reading the last one back shows the manager keeps
            // it Normal rather than leave the column with every pane minimised.
            _manager.GetSizeInfo("explorer").SizeState = WorkAreaSizeState.Min;
            _manager.GetSizeInfo("files").SizeState = WorkAreaSizeState.Min;
            _manager.GetSizeInfo("output").SizeState = WorkAreaSizeState.Min;

            Assert.AreEqual(WorkAreaSizeState.Normal, _manager.GetSizeInfo("output").SizeState);
        }

        [Test]
        public void RegistrationRefusesDuplicateAndUnknownKeys()
        {
            // Each registration call reports success as a bool: false for a column or pane key
            // already present, and false for a pane aimed at an unregistered column.
            Assert.IsFalse(_manager.RegistWorkAreasColumn("left"));
            Assert.IsFalse(_manager.CreateInfoToWorkArea("files", "left"));
            Assert.IsFalse(_manager.CreateInfoToWorkArea("plots", "right"));
            // Unregistering a column also drops the size info of its panes.
            Assert.IsTrue(_manager.UnregistWorkAreasColumn("left"));
            Assert.IsNull(_manager.GetSizeInfo("files"));
        }
    }
}
