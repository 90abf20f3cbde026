/*
 * Declares three internal delegate signatures, each taking only string arguments and returning
 * void.
 */
namespace DravoLio.ViewModels
{
    internal delegate void SendOpenMessageDelegate(string target, string content);
    internal delegate void SendUpdateSelectedMessageDelegate(string content);
    internal delegate void SetWorkDictionaryDelegate(string dictionary);
}
