using NGettext.Wpf;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DravoLio.Tests
{
    /// <summary>
    /// The language switch the studio makes at start-up for any saved language but zh-CN, against
    /// the en-US catalog the studio ships (Locale\en-US\LC_MESSAGES beside the program).
    /// </summary>
    [TestFixture]
    public class TranslationTests
    {
        [SetUp]
        public void SetUp()
        {
            CompositionRoot.Compose("dravolio-studio", null);
        }

        [Test]
        public void SwitchingToEnglishAnswersFromTheCatalog()
        {
            ChangeCultureCommand setCulture = new ChangeCultureCommand();

            setCulture.Execute("en-US");
            Assert.AreEqual("Warning", Translation._("警告"));
            Assert.AreEqual("未知", Translation._("未知"));
            // The start-up message: the format string is translated, then filled (App.xaml.cs).
            Assert.AreEqual("PK algorithms loaded...\n", string.Format(Translation._("{0} 算法加载成功...{1}"), "PK", "\n"));

            setCulture.Execute("zh-CN");
            Assert.AreEqual("警告", Translation._("警告"));
        }

        /// <summary>
        /// The built .mo must answer every entry of its .po source, with the same placeholders,
        /// so that a .po edited without rebuilding the .mo, or a translation that drops or adds a
        /// {n}, shows up here and not as Chinese text or a FormatException in the studio.
        /// </summary>
        [Test]
        public void EveryCatalogEntryIsBuiltAndKeepsItsPlaceholders()
        {
            new ChangeCultureCommand().Execute("en-US");
            string po = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locale", "en-US", "LC_MESSAGES", "dravolio-studio.po");
            var entries = ReadPo(po);

            Assert.That(entries.Count, Is.GreaterThan(300));
            foreach (var entry in entries)
            {
                Assert.AreEqual(entry.Value, Translation._(entry.Key), entry.Key);
                CollectionAssert.AreEquivalent(Placeholders(entry.Key), Placeholders(entry.Value), entry.Key);
            }
        }

        private static List<string> Placeholders(string text)
        {
            return Regex.Matches(text, @"\{\d+\}").Cast<Match>().Select(m => m.Value).Distinct().ToList();
        }

        /// <summary>
        /// msgid/msgstr pairs of a .po file whose strings each sit on one line (the header,
        /// msgid "", is skipped).
        /// </summary>
        private static Dictionary<string, string> ReadPo(string path)
        {
            var entries = new Dictionary<string, string>();
            string msgid = null;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("msgid \""))
                {
                    msgid = Unquote(line.Substring(6));
                }
                else if (line.StartsWith("msgstr \"") && !string.IsNullOrEmpty(msgid))
                {
                    entries.Add(msgid, Unquote(line.Substring(7)));
                }
            }
            return entries;
        }

        private static string Unquote(string quoted)
        {
            return Regex.Replace(quoted.Substring(1, quoted.Length - 2), @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
        }
    }
}
