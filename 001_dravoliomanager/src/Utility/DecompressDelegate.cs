/*
 * Parameterless callback signatures for the start, end and failure of decompression.
 */
namespace dravolio_manager.Utility
{
    public delegate void DecompressStartDelegate();

    public delegate void DecompressEndDelegate();

    public delegate void DecompressFailDelegate();
}
