/*
 * Each test points the Modules view model at a temporary model file, builds one argument view
 * model, changes its settings or types into its preview, and then checks both that view model and
 * the command strings Modules exposes. SetUp must set the selected model before any argument view
 * model is built, because the commands expect its file name and the DV alias from its $INPUT line.
 * Each test gets its own folder, so the result-folder numbering sees only folders that test made.
 */
using DravoLio.ViewModels;
using NUnit.Framework;
using System;
using System.IO;

namespace DravoLio.Tests
{
    /// <summary>
    /// The command lines of the NONMEM tools dialog: each argument view model builds its preview
    /// from its settings and the selected model, and hands it to ModulesViewModel
    /// (PsnExecuteArguments / WfnBootstrapArguments), which sends it to the terminal.
    /// </summary>
    [TestFixture]
    public class NonmemCommandLineTests
    {
        private string _directory;
        private ModulesViewModel _modules;

        [SetUp]
        public void SetUp()
        {
            // A fresh GUID-named folder per test keeps one test's result folders from raising the
            // numbers another test expects.
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            string model = Path.Combine(_directory, "run1.mod");
            // The CONC=DV alias on $INPUT is where the expected -dv=CONC in the NPC command comes
            // from.
            File.WriteAllText(model, "$PROBLEM pk\n$INPUT ID TIME AMT CONC=DV MDV\n$DATA pk.csv IGNORE=@\n");
            // The dialog reads the selected model from the shared Modules view model.
            _modules = new ViewModelLocator().Modules;
            _modules.SelectedFilePath = model;
            _modules.SelectedFileName = "run1.mod";
        }

        [TearDown]
        public void TearDown()
        {
            // The recursive delete also removes any result folders a test created beside the
            // model.
            Directory.Delete(_directory, true);
        }

        [Test]
        public void NpcCommandComesFromTheModelAndGoesToTheDialog()
        {
            NpcArgumentsViewModel npc = new NpcArgumentsViewModel();

            // With no setting changed, the defaults alone give 1000 samples, npc_dir and a 95
            // confidence interval.
            Assert.AreEqual("npc run1.mod -samples=1000 -dv=CONC -directory=npc_dir -confidence_interval=95", npc.PsnPreviewArguments);
            Assert.AreEqual(npc.PsnPreviewArguments, _modules.PsnExecuteArguments);

            // Samples are kept as text and go into the command unchanged.
            npc.PsnSamples = "500";
            Assert.AreEqual("npc run1.mod -samples=500 -dv=CONC -directory=npc_dir -confidence_interval=95", _modules.PsnExecuteArguments);
        }

        [Test]
        public void WfnBootstrapCommandFollowsTheSamples()
        {
            BootstrapArgumentsViewModel bootstrap = new BootstrapArgumentsViewModel();
            Assert.AreEqual("nmbs run1.mod -samples=1000", _modules.WfnBootstrapArguments);

            bootstrap.WfnSamples = "200";
            Assert.AreEqual("nmbs run1.mod -samples=200", _modules.WfnBootstrapArguments);

            // Text typed into the preview flows back into the setting.
            bootstrap.WfnPreviewArguments = "nmbs run1.mod -samples=50";
            // The preview is parsed back, so -samples=50 sets WfnSamples to "50".
            Assert.AreEqual("50", bootstrap.WfnSamples);
        }

        [Test]
        public void ResultFoldersOfEarlierRunsAreNotReused()
        {
            Directory.CreateDirectory(Path.Combine(_directory, "vpc_dir"));
            Directory.CreateDirectory(Path.Combine(_directory, "vpc_dir2"));
            Directory.CreateDirectory(Path.Combine(_directory, "npc_dir"));
            Directory.CreateDirectory(Path.Combine(_directory, "npc_dir2"));
            // npc_dir1.old does not count as a result folder; npc_dir1 is free, yet the expected
            // name is npc_dir3, one past the highest number in use.
            Directory.CreateDirectory(Path.Combine(_directory, "npc_dir1.old"));

            Assert.AreEqual("vpc_dir3", new VpcArgumentsViewModel().PsnDirectory);
            Assert.AreEqual("npc_dir3", new NpcArgumentsViewModel().PsnDirectory);
        }

        [Test]
        public void RunrecordOpensTheResultFileLastChosen()
        {
            RunrecordArgumentsViewModel runrecord = new RunrecordArgumentsViewModel();
            // The runrecord command carries no model name, and a relative result file resolves
            // against the model's folder.
            Assert.AreEqual("runrecord  -sep=, -res_file=runrecord.csv", _modules.PsnExecuteArguments);
            Assert.AreEqual(_directory + "\\runrecord.csv", _modules.PsnRunrecordResFilePath);

            runrecord.PsnResFile = "models.csv";

            Assert.AreEqual("runrecord  -sep=, -res_file=models.csv", _modules.PsnExecuteArguments);
            Assert.AreEqual(_directory + "\\models.csv", _modules.PsnRunrecordResFilePath);

            // A path with a space goes into the command quoted and stays whole.
            runrecord.PsnResFile = @"C:\my runs\models.csv";

            // The quotes keep the space inside one argument, while the resolved path stays
            // unquoted because it is absolute.
            Assert.AreEqual(@"runrecord  -sep=, -res_file=""C:\my runs\models.csv""", _modules.PsnExecuteArguments);
            Assert.AreEqual(@"C:\my runs\models.csv", _modules.PsnRunrecordResFilePath);
        }

        [Test]
        public void ScmKeepsANegativeBaseObjectiveApartFromTheConfigFile()
        {
            ScmArgumentsViewModel scm = new ScmArgumentsViewModel();

            scm.PsnConfigFile = @"C:\cfg\scm.scm";
            scm.PsnBaseOfv = "-1234.5";
            // Changing the config file after the base objective must not reparse the negative
            // value as part of the path.
            scm.PsnConfigFile = @"C:\cfg\other.scm";

            Assert.AreEqual("-1234.5", scm.PsnBaseOfv);
            Assert.AreEqual(@"scm run1.mod -config_file=""C:\cfg\other.scm"" -base_ofv=-1234.5", _modules.PsnExecuteArguments);
        }

        [Test]
        public void QaCategoricalCovariatesTypedInThePreviewStayCategorical()
        {
            QaArgumentsViewModel qa = new QaArgumentsViewModel();

            // Only categorical covariates are typed, so the continuous setting stays null rather
            // than becoming empty.
            qa.PsnPreviewArguments = "qa run1.mod -dvid=DVID -categorical_covariates=SEX";

            Assert.AreEqual("SEX", qa.PsnCategoricalCovariates);
            Assert.IsNull(qa.PsnContinuousCovariates);
            Assert.AreEqual("qa run1.mod -dvid=DVID -categorical_covariates=SEX", _modules.PsnExecuteArguments);
        }

        [Test]
        public void OptionValuesAreReplacedWhole()
        {
            // A list is changed and cleared as one value.
            QaArgumentsViewModel qa = new QaArgumentsViewModel();
            qa.PsnCategoricalCovariates = "AGE,WT";
            Assert.AreEqual("AGE,WT", qa.PsnCategoricalCovariates);
            qa.PsnCategoricalCovariates = "SEX";
            Assert.AreEqual("qa run1.mod -dvid=DVID -categorical_covariates=SEX", _modules.PsnExecuteArguments);
            // An empty value drops the whole option instead of leaving an empty
            // -categorical_covariates=.
            qa.PsnCategoricalCovariates = "";
            Assert.AreEqual("qa run1.mod -dvid=DVID", _modules.PsnExecuteArguments);

            // A model name with a hyphen.
            MimpArgumentsViewModel mimp = new MimpArgumentsViewModel();
            // The hyphen in run-1.mod must not be read as the start of another option.
            mimp.PsnBaseModel = "run-1.mod";
            Assert.AreEqual("run-1.mod", mimp.PsnBaseModel);
            Assert.AreEqual("mimp  -base_model=run-1.mod", _modules.PsnExecuteArguments);
        }
    }
}
