// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

namespace NGettext.Wpf
{
    /// <summary>Looks texts up in the catalog of the current culture. No WPF types are touched.</summary>
    public static class Translation
    {
        /// <summary>Returns the translation of <paramref name="msgid"/>, or msgid itself when there is none.</summary>
        public static string _(string msgid)
        {
            return Localizer.GetString(msgid);
        }
    }
}
