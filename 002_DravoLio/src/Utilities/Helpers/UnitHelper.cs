using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using NLog;
using System;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Checks unit spellings with the backend ("/utils" unit_check).
    /// </summary>
    public class UnitHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True when the backend knows the unit. A refused or failed call counts as unknown.
        /// </summary>
        public static bool CheckUnit(string unit)
        {
            try
            {
                var utilsProxy = XmlRpcHandler.GetUtilsProxy();
                utilsProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";
                XmlRpcStruct result = utilsProxy.CheckUnit(unit);
                if (!XmlRpcHandler.ValidateXmlRpcResult(result))
                {
                    return false;
                }
                // As with validate_unit_row, a reply that carries "valid" says whether the unit is
                // known.
                return !result.ContainsKey("valid") || (bool)result["valid"];
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                return false;
            }
        }
    }
}
