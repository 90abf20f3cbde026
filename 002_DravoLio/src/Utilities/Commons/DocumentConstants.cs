/*
 * Holds the prefix for untitled documents and the unsaved-marker suffix.
 */
namespace DravoLio.Utilities.Commons
{
    public class DocumentConstants
    {
        public const string UNTITLED_TEXT = "Untitled-";
        public const string UNSAVED_TEXT = " *";
    }
}
