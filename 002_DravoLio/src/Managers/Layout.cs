using System.ComponentModel;

namespace DravoLio.Managers
{
    /// <summary>
    /// Layout level for viewing GUI
    /// </summary>
    public enum Layout
    {
        /// <summary>
        ///     精简模式
        /// </summary>
        [Description("精简模式")] Simple = 0,
        /// <summary>
        ///     专业模式
        /// </summary>
        [Description("专业模式")] Profession = 1
    }
}
