using DravoLio.Utilities.Commons;

namespace DravoLio.Utilities.Helpers
{
    public class ModuleOptionsHelper
    {
        /// <summary>
        /// Whether the licensed module behind a module key may be used. The key is lower case,
        /// with or without the "module-" prefix ("pk", "module-pk"). PK and BE answer with the flags
        /// set when their modules were imported at start-up, and NCA comes with the PK module;
        /// every other module (NONMEM tools, data processing) is not licensed separately and is
        /// always enabled.
        /// </summary>
        public static bool ModuleIsEnable(string moduleKey)
        {
            switch (moduleKey.Replace("module-", ""))
            {
                case "pk":
                case "nca":
                    return Common.PkEnabled;
                case "be":
                    return Common.BeEnabled;
                default:
                    return true;
            }
        }
    }
}
