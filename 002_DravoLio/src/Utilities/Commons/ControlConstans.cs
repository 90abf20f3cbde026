/*
 * Holds the single string key for the work-area control group.
 */
namespace DravoLio.Utilities.Commons
{
    public class ControlConstans
    {
        /// <summary>
        /// 工作区部分的Control组的名称
        /// </summary>
        public const string WORKAREA_CONTROL_KEY = "ControlGroupArea";
    }
}
