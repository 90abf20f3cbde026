/*
 * Declares the code template import service, which has only a parameterless constructor.
 */
namespace DravoLio.Services.Logics
{
    public class CodeTemplateImportService : ICodeTemplateImportService
    {
	public CodeTemplateImportService()
        {
        }
    }
}
