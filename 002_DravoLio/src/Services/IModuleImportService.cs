namespace DravoLio.Services
{
    /// <summary>
    /// Service of the module import wizard. ModuleImportViewModel takes it but calls no member yet.
    /// </summary>
    public interface IModuleImportService
    {
    }
}
