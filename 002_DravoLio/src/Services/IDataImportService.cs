namespace DravoLio.Services
{
    /// <summary>
    /// Service of the data import dialog. DataImportViewModel takes it but calls no member yet.
    /// </summary>
    public interface IDataImportService
    {
    }
}
