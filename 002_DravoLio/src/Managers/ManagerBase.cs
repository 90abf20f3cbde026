namespace DravoLio.Managers
{
    /// <summary>
    /// 各种manager基类（不包含属性）
    /// </summary>
    public class ManagerBase
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ManagerBase()
        {
            
        }
    }
}
