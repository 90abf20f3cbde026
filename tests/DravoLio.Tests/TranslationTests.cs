using NGettext.Wpf;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DravoLio.Tests
{
    /// <summary>
    /// The language switch the studio makes at start-up for any saved language but zh-CN.
    /// </summary>
    [TestFixture]
    public class TranslationTests
    {
        private string _catalogDirectory;

        [SetUp]
        public void SetUp()
        {
            _catalogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locale", "en-US", "LC_MESSAGES");
            Directory.CreateDirectory(_catalogDirectory);
            WriteCatalog(Path.Combine(_catalogDirectory, "dravolio-studio.mo"), new Dictionary<string, string>
            {
                { "", "Content-Type: text/plain; charset=UTF-8\n" },
                { "警告", "Warning" },
            });
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locale"), true);
        }

        [Test]
        public void SwitchingToEnglishAnswersFromTheCatalog()
        {
            CompositionRoot.Compose("dravolio-studio", null);
            ChangeCultureCommand setCulture = new ChangeCultureCommand();

            setCulture.Execute("en-US");
            Assert.AreEqual("Warning", Translation._("警告"));
            Assert.AreEqual("未知", Translation._("未知"));

            setCulture.Execute("zh-CN");
            Assert.AreEqual("警告", Translation._("警告"));
        }

        /// <summary>
        /// A gettext .mo file: header, the two tables of (length, offset), then the strings.
        /// </summary>
        private static void WriteCatalog(string path, Dictionary<string, string> entries)
        {
            var keys = entries.Keys.OrderBy(k => Encoding.UTF8.GetBytes(k), Comparer<byte[]>.Create((a, b) =>
            {
                for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
                {
                    if (a[i] != b[i]) return a[i].CompareTo(b[i]);
                }
                return a.Length.CompareTo(b.Length);
            })).ToList();
            var strings = new MemoryStream();
            int stringsStart = 28 + 16 * keys.Count;
            var originals = new List<int[]>();
            var translations = new List<int[]>();
            foreach (var list in new[] { keys, keys.Select(k => entries[k]).ToList() })
            {
                foreach (var text in list)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    (list == keys ? originals : translations).Add(new[] { bytes.Length, stringsStart + (int)strings.Length });
                    strings.Write(bytes, 0, bytes.Length);
                    strings.WriteByte(0);
                }
            }
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                foreach (int value in new[] { unchecked((int)0x950412de), 0, keys.Count, 28, 28 + 8 * keys.Count, 0, stringsStart })
                {
                    writer.Write(value);
                }
                foreach (var pair in originals.Concat(translations))
                {
                    writer.Write(pair[0]);
                    writer.Write(pair[1]);
                }
                writer.Write(strings.ToArray());
            }
        }
    }
}
