/*
 * Value type pairing a module key string with an algorithm key string, copied whole on assignment.
 */
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows.Media.Effects;
using System.Xml.Serialization;

namespace DravoLio.ViewModels.ModuleImport.pojo
{
    /// <summary>
    /// 模块与算法结构体
    /// </summary>
    public struct ModuleAlgorithmStruct
    {
        public string ModuleKey;
        public string AlgorithmKey;
    }
}
