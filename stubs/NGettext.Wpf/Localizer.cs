// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace NGettext.Wpf
{
    /// <summary>Holds the domain, the locale folder, the current culture and its NGettext catalog.</summary>
    internal static class Localizer
    {
        private static readonly object Gate = new object();
        private static string _domain;
        private static string _localeFolder;
        private static CultureInfo _culture;
        private static volatile ICatalog _catalog;

        /// <summary>Raised after the culture changed and the catalog was reloaded (hook for UI refresh).</summary>
        internal static event EventHandler CultureChanged;

        internal static void Configure(string domain, string localeFolder)
        {
            lock (Gate)
            {
                _domain = domain;
                _localeFolder = localeFolder;
                _culture = Thread.CurrentThread.CurrentUICulture;
                _catalog = LoadCatalog(_culture);
            }
        }

        internal static void ChangeCulture(CultureInfo culture)
        {
            lock (Gate)
            {
                _culture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
                _catalog = LoadCatalog(culture);
            }
            CultureChanged?.Invoke(null, EventArgs.Empty);
        }

        internal static string GetString(string msgid)
        {
            if (string.IsNullOrEmpty(msgid)) return msgid;
            ICatalog catalog = _catalog;
            if (catalog == null) return msgid;
            try { return catalog.GetString(msgid); }
            catch (Exception) { return msgid; }
        }

        private static string LocaleFolder()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            if (string.IsNullOrEmpty(_localeFolder)) return Path.Combine(baseDir, "Locale");
            return Path.IsPathRooted(_localeFolder) ? _localeFolder : Path.Combine(baseDir, _localeFolder);
        }

        // Looks for <folder>/<name>/LC_MESSAGES/<domain>.mo with name = en_US, en-US, then en.
        private static ICatalog LoadCatalog(CultureInfo culture)
        {
            try
            {
                string[] names = { culture.Name.Replace('-', '_'), culture.Name, culture.TwoLetterISOLanguageName };
                foreach (string name in names.Where(n => !string.IsNullOrEmpty(n)).Distinct())
                {
                    string path = Path.Combine(Path.Combine(Path.Combine(LocaleFolder(), name), "LC_MESSAGES"), _domain + ".mo");
                    if (string.IsNullOrEmpty(_domain) || !File.Exists(path)) continue;
                    using (FileStream stream = File.OpenRead(path))
                        return new Catalog(stream, culture);
                }
            }
            catch (Exception)
            {
                // An unreadable catalog leaves texts as written.
            }
            return new Catalog(culture);
        }
    }
}
