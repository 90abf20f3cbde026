using DravoLio.Services.Logics;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// The settings the module documents are built from and check before a step: the module
    /// catalogue, the column-to-role mapping, the dose table checks and the order of the BQL
    /// rules and BE random structures. The document view models themselves hold WPF controls
    /// (CsvGridView, RadPane) and do not load under Mono, so the parts they hand the work to are
    /// tested.
    /// </summary>
    [TestFixture]
    public class ModuleSettingsTests
    {
        private TestBackend _backend;

        [SetUp]
        public void SetUp()
        {
            // Setting a unit asks the backend whether it knows it (/utils unit_check).
            _backend = new TestBackend();
            _backend.Reply = call => call.Method == "get_supported_structures"
                ? TestBackend.Ok("supported_structures", new object[] { TestBackend.Struct("type", "DiagonalIdentity", "args", new string[0]) })
                : TestBackend.Ok("valid", true);
        }

        [TearDown]
        public void TearDown()
        {
            _backend.Dispose();
        }

        private static ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> LoadCatalogue()
        {
            return new ModuleImportDocumentService().LoadModuleList(AppDomain.CurrentDomain.BaseDirectory + @"Views\Resources\ModuleList.xml");
        }

        private static IEnumerable<ModuleGroup> Algorithms(ObservableCollection<ModuleGroup> module)
        {
            return module.SelectMany(group => group.Algorithms.Count == 0 ? new[] { group } : group.Algorithms.Cast<ModuleGroup>());
        }

        /// <summary>
        /// What the module document asks of the catalogue it opens with: modules named as their
        /// keys without "module-", algorithms the backend knows (Common.ModuleHashDic), and for
        /// each the mapping lists its module's steps read, each with the "none" role.
        /// </summary>
        [Test]
        public void TheShippedCatalogueHoldsEveryAlgorithmWithTheMappingListsItsStepsRead()
        {
            var catalogue = LoadCatalogue();

            CollectionAssert.AreEqual(new[] { "pk", "nca", "be", "data" }, catalogue.Select(m => m.Key));
            var lists = new Dictionary<string, string[]>
            {
                { "pk", new[] { "data", "dose", "initial" } },
                { "nca", new[] { "data", "dose" } },
                { "be", new[] { "crossover", "parallel" } },
                { "data", new[] { "data" } },
            };
            foreach (var module in catalogue)
            {
                foreach (ModuleGroup algorithm in Algorithms(module.Value))
                {
                    Assert.AreEqual("module-" + module.Key, algorithm.ModuleKey, algorithm.Name);
                    Assert.IsTrue(Common.ModuleHashDic.ContainsKey(algorithm.Key), algorithm.Name);
                    CollectionAssert.AreEquivalent(lists[module.Key], algorithm.ModuleMapDic.Keys, algorithm.Name);
                    foreach (var list in algorithm.ModuleMapDic.Values)
                    {
                        Assert.AreEqual("None", list.Single(p => p.Key == "none").Name, algorithm.Name);
                    }
                }
            }
            Assert.AreEqual(15, Algorithms(catalogue[0].Value).Count());
            CollectionAssert.AreEquivalent(new[] { "7511394060500855282", "4705280565519751535" }, Algorithms(catalogue[3].Value).Select(a => a.Key));
            // The BE lists are built without a JSON for their units, so no BE role takes a unit.
            Assert.IsFalse(Algorithms(catalogue[2].Value).Single().ModuleMapDic.Values.SelectMany(l => l).Any(p => p.HasUnit));
        }

        /// <summary>One mapping table as the module documents build it: a row per column, a radio per role.</summary>
        private static List<MappingItemObject> MappingTable(JObject section, ObservableCollection<ModuleMapParam> roles, params string[] columns)
        {
            List<MappingItemObject> rows = new List<MappingItemObject>();
            List<RadioInfo> radios = new List<RadioInfo>();
            foreach (string column in columns)
            {
                ObservableCollection<RadioInfo> row = new ObservableCollection<RadioInfo>(
                    roles.Select(role => new RadioInfo(role.Name, role.Key, "mg", role.Key == "none")));
                MappingItemObject item = new MappingItemObject(column, "mg", row);
                foreach (RadioInfo radio in row)
                {
                    radio.SetHorizontalRadioInfos(row);
                    radio.SetModuleMapParam(roles);
                    radio.SetMappingItemObject(item);
                }
                radios.AddRange(row);
                rows.Add(item);
            }
            foreach (RadioInfo radio in radios)
            {
                radio.SetVerticalRadioInfos(new ObservableCollection<RadioInfo>(radios.Where(r => r.Key == radio.Key)));
                radio.SetJsonData(section);
            }
            return rows;
        }

        private static RadioInfo Radio(List<MappingItemObject> rows, string column, string role)
        {
            return rows.Single(r => r.ID == column).HorizontalRadioInfos.Single(r => r.Key == role);
        }

        /// <summary>
        /// PK and NCA keep a copy of the saved dose mapping to restore when the dose source
        /// switches back.
        /// </summary>
        [Test]
        public void ASavedMappingIsCopiedWhole()
        {
            JObject mapping = JObject.Parse("{\"ID\":\"ID\",\"dose_unit\":null,\"cmt\":1,\"covariates\":[\"AGE\",\"WT\"],\"time\":{\"name\":\"TIME\"}}");

            JObject copy = JsonHelper.DeepCopy(mapping);

            Assert.IsTrue(JToken.DeepEquals(mapping, copy), copy.ToString());
            Assert.AreNotSame(mapping["time"], copy["time"]);
        }

        /// <summary>
        /// A single-choice role belongs to one column (choosing it elsewhere sends the first
        /// column back to "none"); a multi-choice role collects columns; a role counts as set
        /// while a column holds it, and takes the column's unit.
        /// </summary>
        [Test]
        public void MappingARoleRecordsItsColumnsAndWhetherItIsSet()
        {
            ObservableCollection<ModuleMapParam> roles = new ObservableCollection<ModuleMapParam>
            {
                new ModuleMapParam("None", "none", false, true, false, ""),
                new ModuleMapParam("Sort", "sort", false, true, false, ""),
                new ModuleMapParam("Dose", "dose", true, false, true, ""),
            };
            JObject section = new JObject { { "dict_var_names", new JObject() }, { "dict_units", new JObject() } };
            roles[2].SetJsonData((JObject)section["dict_units"]);
            List<MappingItemObject> rows = MappingTable(section, roles, "ID", "AMT", "AMT2");
            JObject names = (JObject)section["dict_var_names"];

            Radio(rows, "AMT", "dose").IsSelected = true;
            Radio(rows, "AMT2", "dose").IsSelected = true;
            Assert.AreEqual("AMT2", names["dose"].ToString());
            Assert.IsTrue(Radio(rows, "AMT", "none").IsSelected);
            Assert.IsFalse(Radio(rows, "AMT", "dose").IsSelected);
            Assert.IsTrue(roles[2].HasSet);
            Assert.AreEqual("mg", section["dict_units"]["dose"].ToString());

            Radio(rows, "ID", "sort").IsSelected = true;
            Radio(rows, "AMT", "sort").IsSelected = true;
            CollectionAssert.AreEqual(new[] { "ID", "AMT" }, names["sort"].Values<string>());
            Radio(rows, "ID", "none").IsSelected = true;
            CollectionAssert.AreEqual(new[] { "AMT" }, names["sort"].Values<string>());
            Assert.IsTrue(roles[1].HasSet);
            Radio(rows, "AMT", "none").IsSelected = true;
            Assert.IsFalse(roles[1].HasSet);

            Radio(rows, "AMT2", "none").IsSelected = true;
            Assert.IsFalse(names.ContainsKey("dose"));
            Assert.IsFalse(roles[2].HasSet);
        }

        private static ObservableCollection<ModuleMapParam> NcaDoseRoles()
        {
            ModuleGroup nca = Algorithms(LoadCatalogue()[1].Value).First();
            return new ObservableCollection<ModuleMapParam>(nca.ModuleMapDic["dose"].Select(p => p.CopySelf()));
        }

        /// <summary>
        /// A dose dataset (import mode) must map every required role, with a unit where the role
        /// takes one; the dosing interval tau only at steady state ("ss").
        /// </summary>
        [Test]
        public void ImportedDoseNeedsItsRequiredRolesWithUnitsAndTauOnlyAtSteadyState()
        {
            ModuleImportDocument_NCAService service = new ModuleImportDocument_NCAService();
            ObservableCollection<ModuleMapParam> roles = NcaDoseRoles();
            ModuleMapParam time = roles.Single(p => p.Key == "time");
            ModuleMapParam dose = roles.Single(p => p.Key == "dose");
            ModuleMapParam tau = roles.Single(p => p.Key == "tau");
            string message = null;

            time.HasSet = true;
            time.Unit = "h";
            Assert.IsFalse(service.ValidateNewFileDoseInImportMode(roles, "ns", ref message), "dose not mapped");
            dose.HasSet = true;
            Assert.IsFalse(service.ValidateNewFileDoseInImportMode(roles, "ns", ref message), "dose without unit");
            dose.Unit = "mg";
            Assert.IsTrue(service.ValidateNewFileDoseInImportMode(roles, "ns", ref message));
            Assert.IsFalse(service.ValidateNewFileDoseInImportMode(roles, "ss", ref message), "tau not mapped at steady state");
            tau.HasSet = true;
            Assert.IsFalse(service.ValidateNewFileDoseInImportMode(roles, "ss", ref message), "tau without unit at steady state");
            tau.Unit = "h";
            Assert.IsTrue(service.ValidateNewFileDoseInImportMode(roles, "ss", ref message));
        }

        /// <summary>
        /// A dose table typed in (input mode) must be filled in and its roles must carry units.
        /// </summary>
        [Test]
        public void TypedDoseTableWithAnEmptyDoseCellOrUnitIsIncomplete()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Dose");
            table.Rows.Add("1", "");
            ObservableCollection<ModuleMapParam> roles = NcaDoseRoles();
            ModuleImportDocument_NCAService service = new ModuleImportDocument_NCAService();
            string message = null;

            Assert.IsFalse(service.ValidateNewFileDoseInInputMode(table, roles, "ns", ref message));
            table.Rows[0]["Dose"] = "100";
            Assert.IsFalse(service.ValidateNewFileDoseInInputMode(table, roles, "ns", ref message), "units missing");
            foreach (ModuleMapParam role in roles.Where(p => p.HasUnit && p.Key != "tau"))
            {
                role.Unit = "mg";
            }
            Assert.IsTrue(service.ValidateNewFileDoseInInputMode(table, roles, "ns", ref message));
        }

        /// <summary>
        /// A rule (or random structure) added after another is saved right after it, in the order
        /// the panes show, and one deleted leaves both lists alike.
        /// </summary>
        [Test]
        public void AddedBqlRulesAndBeRandomStructuresAreSavedInTheOrderShown()
        {
            BqlRuleStructParent rules = new BqlRuleStructParent { RuleArray = new JArray(), BqlRuleStructurePanes = new ObservableCollection<BqlRuleStructPojo>() };
            foreach (string code in new[] { "BQL", "ALQ" })
            {
                JObject rule = new JObject { { "code", code } };
                rules.RuleArray.Add(rule);
                BqlRuleStructPojo pane = new BqlRuleStructPojo(rule);
                pane.SetBqlRuleStructParent(rules);
                rules.BqlRuleStructurePanes.Add(pane);
            }

            rules.BqlRuleStructurePanes[0].AddStructCommand.Execute(null);
            rules.BqlRuleStructurePanes[1].Code = "NEW";

            CollectionAssert.AreEqual(new[] { "BQL", "NEW", "ALQ" }, rules.RuleArray.Select(r => r["code"].ToString()));
            rules.BqlRuleStructurePanes[1].DeleteStructCommand.Execute(null);
            CollectionAssert.AreEqual(new[] { "BQL", "ALQ" }, rules.RuleArray.Select(r => r["code"].ToString()));

            RandomVarianceStructureParent random = new RandomVarianceStructureParent { RandomArray = new JArray(), RandomVarianceStructurePanes = new ObservableCollection<VarianceStructurePojo>() };
            foreach (string formula in new[] { "TRT", "PER" })
            {
                JObject structure = new JObject { { "formula", formula } };
                random.RandomArray.Add(structure);
                VarianceStructurePojo pane = new VarianceStructurePojo(structure, new[] { "TRT", "PER" });
                pane.SetRandomVarianceStructureParent(random);
                random.RandomVarianceStructurePanes.Add(pane);
            }

            random.RandomVarianceStructurePanes[0].AddStructCommand.Execute(null);
            random.RandomVarianceStructurePanes[1].Formula = "SEQ";

            CollectionAssert.AreEqual(new[] { "TRT", "SEQ", "PER" }, random.RandomArray.Select(r => r["formula"].ToString()));
        }
    }
}
