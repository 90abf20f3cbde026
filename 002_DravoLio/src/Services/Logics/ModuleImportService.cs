/*
 * Declares an empty implementation of IModuleImportService that has no members or state.
 */
namespace DravoLio.Services.Logics
{
    public class ModuleImportService : IModuleImportService
    {

    }
}
