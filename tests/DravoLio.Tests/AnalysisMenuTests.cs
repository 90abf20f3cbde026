using DravoLio.Services.Logics;
using DravoLio.Views.Pojo;
using NUnit.Framework;
using System.Collections.ObjectModel;
using System.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// The Analysis menu, read from Views\Resources\Module_Headers.xml beside the program.
    /// </summary>
    [TestFixture]
    public class AnalysisMenuTests
    {
        [Test]
        public void MenuEntriesCarryTheKeysTheShortcutHandlerDispatchesOn()
        {
            ObservableCollection<ModuleHeadPojo> heads = new HeaderService().GetModuleHeaders();

            // A module entry opens that module's document with its own key as module key.
            ModuleHeadPojo pk = heads.Single(h => h.Name == "PK");
            Assert.AreEqual("module-pk", pk.ModuleKey);

            // The NONMEM tools are keyed as ModuleShortcutHandler switches on, under the nonmem module.
            ModuleHeadPojo nonmem = heads.Single(h => h.Key == "nonmem");
            CollectionAssert.AreEqual(new[] { "wfn-run", "wfn-bootstrap", "psn-run", "psn-vpc", "psn-bootstrap", "psn-runrecord" },
                nonmem.Child.Select(c => c.Key));
            Assert.IsTrue(nonmem.Child.All(c => c.ModuleKey == "nonmem" && c.Parent == nonmem));
        }
    }
}
