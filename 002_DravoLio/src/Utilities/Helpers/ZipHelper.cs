using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace DravoLio.Utilities.Helpers
{
    public class ZipHelper
    {
        /// <summary>
        /// Packs every file and folder under the directory into a zip archive. Entry names are
        /// relative to the directory and use "/", folders get their own entries ("data/"), and
        /// the archive itself is left out when it lies inside the directory.
        /// </summary>
        /// <param name="directory">Folder whose content is packed.</param>
        /// <param name="zipFilePath">Archive to create or overwrite.</param>
        /// <param name="level">Compression level, 0 (store) to 9 (best).</param>
        public static void ZipFileFromDirectory(string directory, string zipFilePath, int level)
        {
            string root = Path.GetFullPath(directory).TrimEnd('\\', '/');
            string zipFullPath = Path.GetFullPath(zipFilePath);
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFilePath)))
            {
                zipStream.SetLevel(level);
                foreach (string entry in Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories))
                {
                    string fullPath = Path.GetFullPath(entry);
                    if (string.Equals(fullPath, zipFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string name = fullPath.Substring(root.Length + 1).Replace('\\', '/');
                    if (Directory.Exists(fullPath))
                    {
                        zipStream.PutNextEntry(new ZipEntry(name + "/"));
                        continue;
                    }
                    zipStream.PutNextEntry(new ZipEntry(name) { DateTime = File.GetLastWriteTime(fullPath) });
                    using (FileStream fileStream = File.OpenRead(fullPath))
                    {
                        fileStream.CopyTo(zipStream);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a zip archive into the directory, which is created when missing.
        /// </summary>
        public static void Unzip(string zipFilePath, string directory)
        {
            new FastZip().ExtractZip(zipFilePath, directory, null);
        }
    }
}
