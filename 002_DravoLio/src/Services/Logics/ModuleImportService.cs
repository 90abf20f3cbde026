using CookComputing.XmlRpc;
using DravoLio.Services.Contracts;
using DravoLio.Utilities.Handlers;
using static DravoLio.Utilities.Handlers.XmlRpcHandler;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// Declares IModuleImportService with no members of its own.
    /// </summary>
    public class ModuleImportService : IModuleImportService
    {

    }
}
