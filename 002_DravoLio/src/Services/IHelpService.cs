namespace DravoLio.Services
{
    /// <summary>
    /// Service of the help pane. HelpViewModel takes it but calls no member yet.
    /// </summary>
    public interface IHelpService
    {
    }
}
