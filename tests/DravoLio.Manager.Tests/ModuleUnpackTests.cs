/*
 * Builds small module zips in a fresh temporary folder, unpacks them with
 * DownloadHelper.ZIPDecompress and checks what lands on disk. One test compares each md5sum line
 * with VersionHelper.getMD5Hash of the unpacked file. The other checks that an entry whose name
 * climbs out with "../" is not written beside the module folder. SetUp gives each test its own
 * folder and reuses that folder's name as the download version. That lets TearDown delete both the
 * folder and the download folder DownloadHelper creates under DefaultDownloadDic.
 */
using dravolio_manager.Utility;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DravoLio.Manager.Tests
{
    /// <summary>
    /// A downloaded module zip unpacked by DownloadHelper and checked against its md5sum file
    /// (lines "&lt;md5&gt; *&lt;relative path&gt;") with VersionHelper.getMD5Hash, as the manager does
    /// before it asks for a licence.
    /// </summary>
    [TestFixture]
    public class ModuleUnpackTests
    {
        private string _work;
        private string _downloadName;

        [SetUp]
        public void SetUp()
        {
            // The hyphen-free GUID keeps repeated or parallel runs from sharing a folder, and with
            // it a download folder.
            _work = Path.Combine(Path.GetTempPath(), "manager-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_work);
            // This name is later passed to DownloadHelper as its version argument, which ties the
            // download folder to this test.
            _downloadName = Path.GetFileName(_work);
        }

        [TearDown]
        public void TearDown()
        {
            // The recursive delete removes the zips and every unpacked module folder made under
            // _work.
            Directory.Delete(_work, true);
            // DownloadHelper creates its download folder for the "version" it is given.
            Directory.Delete(DownloadHelper.DefaultDownloadDic + _downloadName, true);
        }

        [Test]
        public void AnUnpackedModuleMatchesItsMd5sum()
        {
            WriteZip("pk.zip", new Dictionary<string, string>
            {
                { "lib/model.txt", "abc" },
                { "version.ini", "1.3.0.0" },
                { "md5sum", "900150983cd24fb0d6963f7d28e17f72 *lib/model.txt\n4d5de0fcf0e673cd1f2d1fffe5820476 *version.ini\n" },
            });
            string module = Path.Combine(_work, "pk");

            Unpack("pk.zip", module);

            foreach (string line in File.ReadAllText(Path.Combine(module, "md5sum")).Split('\n'))
            {
                // The md5sum text ends in '\n', so Split leaves an empty last element; without
                // this skip, parts[1] would be out of range.
                if (line.Length == 0) continue;
                // A line "<hash> *<path>" splits into the hash plus a trailing space and the
                // relative path, both trimmed below; the expected hash is upper-cased to compare
                // with getMD5Hash, and the path serves as the failure message.
                string[] parts = line.Split('*');
                Assert.AreEqual(parts[0].Trim().ToUpper(), VersionHelper.getMD5Hash(Path.Combine(module, parts[1].Trim())), parts[1]);
            }
        }

        [Test]
        public void EntriesThatPointOutsideTheModuleFolderAreNotWritten()
        {
            // "../escaped.txt" resolves from the nca module folder to _work itself, which is
            // exactly where the last assertion looks.
            WriteZip("nca.zip", new Dictionary<string, string>
            {
                { "../escaped.txt", "outside" },
                { "inside.txt", "inside" },
            });
            string module = Path.Combine(_work, "nca");

            Unpack("nca.zip", module);

            Assert.IsTrue(File.Exists(Path.Combine(module, "inside.txt")));
            Assert.IsFalse(File.Exists(Path.Combine(_work, "escaped.txt")));
        }

        private void Unpack(string zipName, string module)
        {
            // The test sets only the module folder and _downloadName; the remaining arguments are
            // an empty list and nulls.
            DownloadHelper helper = new DownloadHelper(module, _downloadName, new List<string>(), null, null, null, null);
            // The zip is read from _work and unpacked into module, and its name is given both
            // alone and as a one-element array.
            helper.ZIPDecompress(_work, module, zipName, new[] { zipName });
        }

        private void WriteZip(string zipName, Dictionary<string, string> entries)
        {
            // Disposing the stream finishes the archive and closes the file before Unpack opens
            // it.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(_work, zipName))))
            {
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    // The md5sum lines are checked against these UTF-8 bytes as written to disk.
                    byte[] data = Encoding.UTF8.GetBytes(entry.Value);
                    zip.Write(data, 0, data.Length);
                }
            }
        }
    }
}
