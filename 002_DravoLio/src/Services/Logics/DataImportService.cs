/*
 * Declares the data import service, which has only a parameterless constructor.
 */
namespace DravoLio.Services.Logics
{
    public class DataImportService : IDataImportService
    {
        public DataImportService() 
        {
        }
    }
}
