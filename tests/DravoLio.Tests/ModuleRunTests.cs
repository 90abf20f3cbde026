/*
 * Each test runs one module service against a fresh TestBackend and checks the backend calls it
 * recorded, in order, with their XML-RPC parameters. Reply lets a test choose the answer for each
 * call by its method name. Trace lists the calls as "path method", and Calls gives their
 * parameters, which Member walks by struct member name. The result-writing methods take the same
 * workflow name as MakeModel, so their calls go to the same "/env/wf" object.
 */
using CookComputing.XmlRpc;
using DravoLio.Services.Logics;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace DravoLio.Tests
{
    /// <summary>
    /// What the Run button of each module document sends to the backend, built from the
    /// workflow's settings (the module services the documents hand MakeModel to). The PK service
    /// is left out: its interface method ValidateNewFileDoseInInputMode takes a CsvSpreadsheet, a
    /// WPF control, so the class does not load under Mono.
    /// </summary>
    [TestFixture]
    public class ModuleRunTests
    {
        /// <summary>
        /// The services only pass this path on to the backend, and the tests compare it there.
        /// </summary>
        private const string Project = @"C:\study\study.masproj";

        /// <summary>
        /// Created again before every test and disposed after it, so one test's replies and
        /// recorded calls cannot carry into the next.
        /// </summary>
        private TestBackend _backend;

        [SetUp]
        public void SetUp()
        {
            _backend = new TestBackend();
        }

        [TearDown]
        public void TearDown()
        {
            _backend.Dispose();
        }

        [Test]
        public void NcaRunUpdatesComputesSavesAndWritesItsResultTables()
        {
            // Newtonsoft's JObject.Parse accepts the unquoted keys and single-quoted strings used
            // in these workflow literals.
            JObject workflow = JObject.Parse(@"{
                model_code: '-2256451426975163961',
                dict_data: { data_id: 'd1', dict_var_names: { sort: ['ID'], time: 'TIME', dv: 'CONC' }, dict_units: { time: 'h', dv: 'ng/mL' } },
                dict_data_dose: { data_id: 'dose1', dict_var_names: { time: 'TIME', dose: 'AMT' }, dict_units: { time: 'h', dose: 'mg' } },
                dict_data_slope_selector: { data_id: 'slope1' },
                dict_setting_params: { dict_admin: { dose_type: 'ns', admin_type: 'iv-bolus' } } }");
            // Only nca_result_to_file gets an answer with a "tables" array; update, compute and
            // json_serialize each get a plain success.
            _backend.Reply = call => call.Method == "nca_result_to_file" ? TestBackend.Ok("tables", new[] { "Summary", "Parameters" }) : TestBackend.Ok();
            ModuleImportDocument_NCAService service = new ModuleImportDocument_NCAService();
            string message = null;

            Assert.IsTrue(service.MakeModel(Project, workflow, "wf", ref message));
            XmlRpcStruct result = service.NcaResultToFile(@"C:\temp\", Project, "res", "0.00", "wf");

            // The four calls are expected in exactly this order: update, then compute, then
            // json_serialize, then the result write, which is the only call NcaResultToFile is
            // expected to add.
            CollectionAssert.AreEqual(new[] { "/env/wf update", "/env/wf compute", "/env/wf json_serialize", "/env/wf nca_result_to_file" }, _backend.Trace());
            TestBackend.Call update = _backend.Calls[0];
            // The update call takes the project path as its first parameter and the dose section
            // as its third (Params[2]).
            Assert.AreEqual(Project, update.Text(0));
            // "AMT" comes from dict_data_dose.dict_var_names.dose in the workflow, so the third
            // parameter is the dose section.
            Assert.AreEqual("AMT", TestBackend.Member(TestBackend.Member(update.Params[2], "dict_var_names"), "dose").Value);
            // The dose maps carry tau and duration even when the table has no such columns.
            Assert.AreEqual("", TestBackend.Member(TestBackend.Member(update.Params[2], "dict_var_names"), "tau").Value);
            Assert.AreEqual("", TestBackend.Member(TestBackend.Member(update.Params[2], "dict_units"), "duration").Value);
            // The fourth call, nca_result_to_file, carries the result name "res" as its third
            // parameter.
            Assert.AreEqual("res", _backend.Calls[3].Text(2));
            // The "tables" value the backend returned reaches the caller as a string array, with
            // its order kept.
            CollectionAssert.AreEqual(new[] { "Summary", "Parameters" }, result["tables"] as string[]);
        }

        /// <summary>
        /// The first run of a workflow: the backend does not know its object yet and answers the
        /// update with 404 "NOT FOUND", so the object is created from the same settings.
        /// </summary>
        [Test]
        public void BeRunCreatesTheWorkflowObjectTheBackendDoesNotKnow()
        {
            JObject workflow = JObject.Parse(@"{
                model_code: '-7254898871119695283',
                dict_data: { data_id: 'd1', study_design: 'crossover', dict_var_names: { subject: 'SUBJ', formulation: 'TRT', dv: ['AUC'] } },
                dict_fixed_effects: { dv: { transformation: 'ln' }, fixed: { formula: 'SEQ + TRT + PER' } },
                dict_variance_structure: { random: [] },
                dict_options: { eval: { reml: true } } }");
            // update gets null, and create_obj answers with the path "/env/wf" of the new object.
            // Every other call succeeds.
            _backend.Reply = call => call.Method == "update" ? null : call.Method == "create_obj" ? TestBackend.Response("/env/wf") : TestBackend.Ok();
            string message = null;

            Assert.IsTrue(new ModuleImportDocument_BEService().MakeModel(Project, workflow, "wf", ref message));

            // create_obj goes to "/env" itself; fit_rpc and json_serialize then go to "/env/wf".
            CollectionAssert.AreEqual(new[] { "/env/wf update", "/env create_obj", "/env/wf fit_rpc", "/env/wf json_serialize" }, _backend.Trace());
            TestBackend.Call create = _backend.Calls[1];
            // The parameters of create_obj: the model kind, then the workflow name, then the
            // project path; Params[4] carries the fixed-effects settings.
            Assert.AreEqual("model-be", create.Text(0));
            Assert.AreEqual("wf", create.Text(1));
            Assert.AreEqual(Project, create.Text(2));
            Assert.AreEqual("SEQ + TRT + PER", TestBackend.Member(TestBackend.Member(create.Params[4], "fixed"), "formula").Value);
        }

        [Test]
        public void BqlRunProcessesTheDataAndWritesTheResult()
        {
            JObject workflow = JObject.Parse(@"{
                model_code: '7511394060500855282',
                dict_data: { data_id: 'd1', dict_var_names: { sort: ['ID'], concentration: 'CONC' } },
                settings: { lloq: { fixed: false, value: '' }, column_names: { concentration: 'conc' }, rules: [ { code: 'BQL' }, { code: 'ALQ' } ] } }");
            ModuleImportDocument_BQLService service = new ModuleImportDocument_BQLService();
            string message = null;

            Assert.IsTrue(service.MakeModel(Project, workflow, "wf", ref message));
            service.BqlResultToFile(@"C:\temp\", Project, "res", "0.00", "wf");

            // The BQL run has no compute or json_serialize step; process_bql_data takes their
            // place between update and the result write.
            CollectionAssert.AreEqual(new[] { "/env/wf update", "/env/wf process_bql_data", "/env/wf bql_result_to_file" }, _backend.Trace());
            XElement rules = TestBackend.Member(_backend.Calls[0].Params[2], "rules");
            // Only members named "code" are taken, so the check reads the rule codes in the order
            // they were sent: BQL before ALQ.
            CollectionAssert.AreEqual(new[] { "BQL", "ALQ" }, rules.Descendants("member").Where(m => m.Element("name").Value == "code").Select(m => m.Element("value").Value));
        }

        [Test]
        public void AFailedBqlRunReportsTheBackendMessageOfTheUserLanguage()
        {
            // Empty sections are enough here, because the failure comes from the answer to
            // process_bql_data and not from the settings.
            JObject workflow = JObject.Parse("{ model_code: '7511394060500855282', dict_data: {}, settings: {} }");
            // Status 1 marks the call as failed, and the message is a struct with one entry per
            // language.
            _backend.Reply = call => call.Method == "process_bql_data"
                ? TestBackend.Response(TestBackend.Struct("status", 1, "message", TestBackend.Struct("en_US", "no BQL rows", "zh_CN", "没有 BQL 行")))
                : TestBackend.Ok();
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            // Under the en-US UI culture the test expects the en_US text, "no BQL rows", to reach
            // message.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            try
            {
                string message = null;

                Assert.IsFalse(new ModuleImportDocument_BQLService().MakeModel(Project, workflow, "wf", ref message));
                Assert.AreEqual("no BQL rows", message);
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving en-US on
                // the test thread for later tests.
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Test]
        public void SplitRunSplitsTheDataAndWritesTheResult()
        {
            JObject workflow = JObject.Parse("{ model_code: '4705280565519751535', dict_data: { data_id: 'd1', dict_var_names: { sort: ['STUDY'], ignore: [] } } }");
            ModuleImportDocument_SplitService service = new ModuleImportDocument_SplitService();
            string message = null;

            Assert.IsTrue(service.MakeModel(Project, workflow, "wf", ref message));
            service.SplitResultToFile(@"C:\temp\", Project, "res", "0.00", "wf");

            CollectionAssert.AreEqual(new[] { "/env/wf update", "/env/wf split_data", "/env/wf split_result_to_file" }, _backend.Trace());
            // For split, the update call carries the data section as its second parameter
            // (Params[1]), not its third as in NCA. Its sort list holds just "STUDY".
            Assert.AreEqual("STUDY", TestBackend.Member(TestBackend.Member(_backend.Calls[0].Params[1], "dict_var_names"), "sort").Descendants("string").Single().Value);
        }

        /// <summary>
        /// The levels of the BE categorical columns arrive as one string array per column, in
        /// the order the columns were asked for.
        /// </summary>
        [Test]
        public void BeCategoricalLevelsPairWithTheColumnsAskedFor()
        {
            // Every call gets the same answer: two level arrays, one per column asked for.
            _backend.Reply = call => TestBackend.Ok("levels", new object[] { new[] { "R", "T" }, new[] { "1", "2", "3" } });

            Dictionary<string, string[]> levels = new ModuleImportDocument_BEService().GetCategoricalLevels(Project, "d1", new[] { "TRT", "PER" });

            // The levels query is a single call to "/utils" and does not touch any workflow
            // object.
            Assert.AreEqual("/utils get_categorical_levels", _backend.Trace().Single());
            CollectionAssert.AreEqual(new[] { "R", "T" }, levels["TRT"]);
            CollectionAssert.AreEqual(new[] { "1", "2", "3" }, levels["PER"]);
        }
    }
}
