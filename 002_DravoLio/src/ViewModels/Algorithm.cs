/*
 * Algorithm adds only constructors to ModuleGroup; the parameterised one sets the inherited Name,
 * Key, ModuleKey and DescriptionDic in one call.
 */
using System.Collections.Generic;

namespace DravoLio.ViewModels
{
    public class Algorithm: ModuleGroup
    {
        public Algorithm()
        {

        }
        public Algorithm(string name, string key, string moduleKey, Dictionary<string, string> descriptionDic)
        {
            Name = name;
            Key = key;
            ModuleKey = moduleKey;
            DescriptionDic = descriptionDic;
        }
    }
}
