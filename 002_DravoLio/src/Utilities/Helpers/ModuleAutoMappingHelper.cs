/*
 * Pre-selects mapping radio buttons by matching column headers against fixed alias tables. Each
 * table maps a target key to the lowercase header names that count as that key, listed from best
 * to worst match. The Default table serves general data, and the BE table covers subject,
 * sequence, period and formulation. AutoMapMappingItemPanes walks every header and every key and
 * uses the membership test to decide whether a header fits a key. When another header already
 * holds that key, it uses alias positions to decide which header keeps it.
 */
using DravoLio.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoLio.Utilities.Helpers
{
    public class ModuleAutoMappingHelper
    {
        /// <summary>
        /// Maps each key to its aliases in priority order: a header matching an earlier alias beats
        /// one matching a later alias for the same key.
        /// </summary>
        private static Dictionary<string, List<string>> autoMappingTable;

        private static Dictionary<string, List<string>> beMappingTable;


        private static readonly Logger _logger;
        //如果想要自动映射，则第一个需要属性是Key，第二个属性是
        static ModuleAutoMappingHelper()
        {
            _logger = LogManager.GetCurrentClassLogger();
            if (autoMappingTable == null)
            {
                autoMappingTable = new Dictionary<string, List<string>>();
                autoMappingTable.Add("sort", new List<string>() { "id", "cid" });
                autoMappingTable.Add("time", new List<string>() { "time" });
                autoMappingTable.Add("dv", new List<string>() { "dv", "conc", "concerntration" });
                autoMappingTable.Add("dose", new List<string>() { "dose", "amount", "amt" });
                autoMappingTable.Add("parameter", new List<string>() { "parameter" });
                autoMappingTable.Add("initial_name", new List<string>() { "value" });
                autoMappingTable.Add("bound_l", new List<string>() { "lower" });
                autoMappingTable.Add("bound_u", new List<string>() { "upper" });
                autoMappingTable.Add("tau", new List<string>() { "tau" });
                autoMappingTable.Add("duration", new List<string>() { "duration", "dur" });
            }
            if (beMappingTable == null)
            {
                beMappingTable = new Dictionary<string, List<string>>();
                // Some aliases are Chinese column titles, which ToLower leaves unchanged, so they
                // must match exactly.
                beMappingTable.Add("subject", new List<string>() { "随机号", "subject", "id", "randno" });
                beMappingTable.Add("sequence", new List<string>() { "序列", "sequence", "seq" });
                beMappingTable.Add("period", new List<string>() { "周期", "period" });
                beMappingTable.Add("formulation", new List<string>() { "药物", "formulation", "trtp" });
            }
        }
        //根据字段的匹配返回字段所属的是不是
        private static bool AutoMappingRadioByHeader(string header, string key, MapKey mapKey)
        {
            Dictionary<string, List<string>> map;
            switch (mapKey)
            {
                case MapKey.Default:
                    map = autoMappingTable;
                    break;
                case MapKey.BE:
                    map = beMappingTable;
                    break;
                default:
                    return false;
            }
            try
            {
                // Lowercasing makes matching case-insensitive, so "AMT" matches "amt" under key
                // "dose". A null header throws here, is logged, and gives false.
                header = header.ToLower();
                if (map != null && map.Keys.Contains(key))
                {
                    return map[key].Contains(header);

                }
                else
                    return false;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                return false;
            }
        }

        //优先级匹配
        private static int AutoMappingPriorityLevelByHeader(string header, string key, MapKey mapKey)
        {
            Dictionary<string, List<string>> map;
            switch (mapKey)
            {
                case MapKey.Default:
                    map = autoMappingTable;
                    break;
                case MapKey.BE:
                    map = beMappingTable;
                    break;
                default:
                    return 9999;
            }
            try
            {
                header = header.ToLower();
                if (map != null && map.Keys.Contains(key))
                {
                    // Lower is better: for key "dose", "dose" gives 0, "amount" 1 and "amt" 2. A
                    // header not in the list gives -1, and an unknown key or map gives 9999.
                    return map[key].IndexOf(header);
                }
                else
                    return 9999;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                return 9999;
            }
        }

        public static void AutoMapMappingItemPanes(System.Collections.ObjectModel.ObservableCollection<MappingItemObject> targetMappingItemPanes, MapKey mapKey = MapKey.Default)
        {
            try
            {
                foreach (var item in targetMappingItemPanes)
                {
                    foreach (var radioInfo in item.HorizontalRadioInfos)
                    {
                        // item.ID is matched as the header and radioInfo.Key as the key.
                        bool hasMatched = ModuleAutoMappingHelper.AutoMappingRadioByHeader(item.ID, radioInfo.Key, mapKey);
                        //纵向RadioInfo
                        RadioInfo selectedVerticalRadioInfo = null;
                        if (hasMatched)
                        {
                            // Finds the selected radio in this radio's vertical group; if several
                            // are selected, the last one found wins.
                            foreach (var verticalRadioInfo in radioInfo.GetVerticalRadioInfos())
                            {
                                if (verticalRadioInfo.IsSelected)
                                {
                                    selectedVerticalRadioInfo = verticalRadioInfo;

                                }

                            }
                            if (selectedVerticalRadioInfo == null)
                            {
                                // No radio in the group is selected yet, so this matching header
                                // takes it.
                                radioInfo.IsSelected = true;
                            }
                            else
                            {
                                MappingItemObject sourceMappingItemObject = null;

                                // Finds the item whose horizontal radios contain the selected one,
                                // to get the header that currently holds it.
                                foreach (var tmp in targetMappingItemPanes)
                                {
                                    if (tmp.HorizontalRadioInfos.Contains(selectedVerticalRadioInfo))
                                    {
                                        sourceMappingItemObject = tmp;
                                        break;
                                    }
                                }
                                int currentPriorityLevel = ModuleAutoMappingHelper.AutoMappingPriorityLevelByHeader(item.ID, radioInfo.Key, mapKey);
                                int previousPriorityLevel = ModuleAutoMappingHelper.AutoMappingPriorityLevelByHeader(sourceMappingItemObject.ID, selectedVerticalRadioInfo.Key, mapKey);

                                // Strictly lower wins, so on a tie the current holder keeps the
                                // key. For example, if a column "AMT" (2) already holds "dose", a
                                // column "Dose" (0) takes it over.
                                if (currentPriorityLevel < previousPriorityLevel)
                                {
                                    radioInfo.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and ends the rest of the pass; selections already made
                // remain.
                _logger.Error(e.Message);
            }
        }

        public enum MapKey
        {
            Default,
            BE
        }
    }

}
