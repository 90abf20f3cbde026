/*
 * Callback signature that carries a file name, index, cout and progress value.
 */
namespace dravolio_manager.Utility
{
    public delegate void ProgressChangedDelegate(string fileName, int index, int cout, int progress);
}
