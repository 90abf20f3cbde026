namespace DravoLio.Services
{
    /// <summary>
    /// Service of the code template and sample project dialogs. CodeTemplateImportViewModel and SampleProjectViewModel take it but call no member yet.
    /// </summary>
    public interface ICodeTemplateImportService
    {
    }
}
