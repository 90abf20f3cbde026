using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    /*
     * ID 数据列名（映射表的行标题），创建后不变
     * Unit 数据列的单位，没有单位时为空字符串
     * HorizontalRadioInfos 该数据列的一行映射选项，每个模块参数一个，包括 "none"
     */
    /// <summary>
    /// One row of a module's mapping table: a data column and the radio options that map it to the
    /// module's parameters. The values are fixed when the row is built, so no change is raised.
    /// </summary>
    public class MappingItemObject
    {
        public string ID { get; private set; }

        public string Unit { get; private set; }

        public ObservableCollection<RadioInfo> HorizontalRadioInfos { get; private set; }

        public MappingItemObject(string id, string unit, ObservableCollection<RadioInfo> horizontalRadioInfos)
        {
            this.ID = id;
            this.Unit = unit;
            this.HorizontalRadioInfos = horizontalRadioInfos;
        }
    }
}
