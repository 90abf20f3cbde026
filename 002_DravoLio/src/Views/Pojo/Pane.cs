/*
 * Settings for one document pane: header, icon, content object, close icon, and a flag marking it
 * as saved.
 */
namespace DravoLio.Views.Pojo
{
    /// <summary>
    /// 用于设置DocumentPane的窗口属性
    /// </summary>
    internal class Pane
    {
        public string Header { get; set; }

        public string Icon { get; set; }

        public object Content { get; set; }

        public string CloseIcon { get; set; }

        public bool IsSaved { get; set; }
    }
}
