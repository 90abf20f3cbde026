namespace DravoLio.Services
{
    /// <summary>
    /// Service of the output pane. OutputViewModel takes it but calls no member yet.
    /// </summary>
    public interface IOutputService
    {
    }
}
