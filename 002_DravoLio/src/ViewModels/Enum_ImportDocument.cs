using System.ComponentModel;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// 输入模式 ，导入模式
    /// </summary>
    public enum DoseImportMode
    {

        /// <summary>
        /// The explicit values 0 and 1 are the stored numbers, so reordering the members will not
        /// change them.
        /// </summary>
        [Description("输入模式")]
        InputMode=0,

        [Description("导入模式")]
        ImportMode=1

    }

    /// <summary>
    /// 表格模式  图形模式
    /// </summary>
    public enum SlopeMode
    {

        /// <summary>
        /// Description texts are the labels shown for each mode, so keep them in step with the UI
        /// wording.
        /// </summary>
        [Description("表格模式")]
        FormMode = 0,

        [Description("图形模式")]
        GraphMode = 1


    }


    /// <summary>
    /// 方差模式
    /// </summary>
    public enum VarianceStructureMode
    {
        /// <summary>
        /// These members have no explicit values, so adding or reordering them shifts any stored
        /// number.
        /// </summary>
        Repeat,
        Random
    }

    /// <summary>
    /// 模块类型
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// The explicit numbers are the stored module kinds; keep them unchanged when adding new
        /// kinds.
        /// </summary>
        PK = 0,
        NCA = 1,
        BE = 2,
        Data = 3
    }
}
