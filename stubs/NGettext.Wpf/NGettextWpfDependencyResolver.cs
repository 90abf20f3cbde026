// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

namespace NGettext.Wpf
{
    /// <summary>
    /// Accepted by <see cref="CompositionRoot.Compose"/> for call-shape compatibility; the callers
    /// only ever pass null, so it carries no services.
    /// </summary>
    public class NGettextWpfDependencyResolver
    {
    }
}
