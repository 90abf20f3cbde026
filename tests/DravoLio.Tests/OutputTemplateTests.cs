/*
 * Writes a small NONMEM result XML into a temporary folder made for each test and renders it to
 * HTML with HtmlHelper.XmlTransToHtml, using a template found under the application's base
 * directory. The test then checks that the HTML holds the objective function, a theta estimate,
 * the "final" element id and the stylesheet path of the current theme. SetUp sets up a global
 * environment only when none exists yet, because the theme is read from it.
 */
using DravoLio.Helpers;
using DravoLio.Managers;
using NUnit.Framework;
using System;
using System.IO;

namespace DravoLio.Tests
{
    /// <summary>
    /// The output pane: a NONMEM result file rendered to HTML through the templates under
    /// Views\Web\Output, as FilesViewModel joins their paths.
    /// </summary>
    [TestFixture]
    public class OutputTemplateTests
    {
        /// <summary>
        /// The test looks for the values -1234.56789 and 15.4 in the rendered HTML.
        /// </summary>
        private const string RESULT =
            "<?xml version=\"1.0\" encoding=\"ASCII\"?>\n" +
            "<!DOCTYPE nm:output SYSTEM \"output.dtd\">\n" +
            "<nm:output xmlns:nm=\"http://namespaces.oreilly.com/xmlnut/address\">\n" +
            "<nm:nonmem nm:version='7.5.0'><nm:problem nm:number='1'><nm:problem_title>run1</nm:problem_title>\n" +
            "<nm:estimation nm:number='1' nm:type='0'><nm:estimation_method>focei</nm:estimation_method>\n" +
            "<nm:final_objective_function>-1234.56789</nm:final_objective_function>\n" +
            "<nm:theta><nm:val nm:name='1'>3.21</nm:val><nm:val nm:name='2'>15.4</nm:val></nm:theta>\n" +
            "<nm:omega><nm:row nm:rname='1'><nm:col nm:cname='1'>0.09</nm:col></nm:row></nm:omega>\n" +
            "</nm:estimation></nm:problem></nm:nonmem>\n" +
            "</nm:output>\n";

        private string _directory;
        private string _resultPath;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives a GUID of bare hex digits, so each test gets its own folder.
            _directory = Path.Combine(Path.GetTempPath(), "dravolio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            _resultPath = Path.Combine(_directory, "run1.xml");
            File.WriteAllText(_resultPath, RESULT);
            // The theme of the stylesheet link comes from the environment the start-up sets.
            if (EnvironmentManager.DravolioEnvironment == null)
            {
                // This runs only while no environment has been set up yet, so whichever test sets
                // up first decides the theme for all later tests.
                EnvironmentManager.InitMode(EnvironmentMode.Global, Path.Combine(_directory, "global.masproj"));
            }
        }

        [TearDown]
        public void TearDown()
        {
            // The recursive delete removes the folder together with everything written into it.
            Directory.Delete(_directory, true);
        }

        private string Render(string template)
        {
            // The template path is built by joining strings with backslash separators, not with
            // Path.Combine.
            string htmlPath = HtmlHelper.XmlTransToHtml(_resultPath, AppDomain.CurrentDomain.BaseDirectory + @"Views\Web\Output\" + template);
            // An empty path means no HTML was produced.
            Assert.IsNotEmpty(htmlPath);
            return File.ReadAllText(htmlPath);
        }

        [Test]
        public void SimplifiedOutputShowsObjectiveFunctionAndEstimatesInTheTheme()
        {
            string html = Render("simplified.xslt");

            StringAssert.Contains("-1234.56789", html);
            StringAssert.Contains("15.4", html);
            StringAssert.Contains("id=\"final\"", html);
            StringAssert.Contains(@"Output\Css\" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + @"\style.css", html);
        }
    }
}
