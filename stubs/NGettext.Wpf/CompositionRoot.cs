// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

namespace NGettext.Wpf
{
    /// <summary>Sets up the translation domain, the catalog folder and the starting culture.</summary>
    public static class CompositionRoot
    {
        /// <param name="domainName">Gettext domain; catalogs are named &lt;domainName&gt;.mo.</param>
        /// <param name="dependencyResolver">Ignored (callers pass null).</param>
        /// <param name="localeFolder">
        /// Folder holding &lt;culture&gt;/LC_MESSAGES/&lt;domain&gt;.mo; relative paths are taken from the
        /// program folder; null means "Locale" beside the program.
        /// </param>
        public static void Compose(string domainName, NGettextWpfDependencyResolver dependencyResolver = null, string localeFolder = null)
        {
            Localizer.Configure(domainName, localeFolder);
        }
    }
}
