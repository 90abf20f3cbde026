namespace DravoLio.Services
{
    /// <summary>
    /// Service of the editor pane. EditorViewModel takes it but calls no member yet.
    /// </summary>
    public interface IEditorService
    {
    }
}
