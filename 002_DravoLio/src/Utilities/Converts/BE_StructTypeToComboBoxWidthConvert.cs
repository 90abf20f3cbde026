/*
 * Picks a combo box width from the number of arguments a structure type takes. It uses the same
 * one-time XML-RPC fetch of supported structures as the key-to-name converter, but keeps the
 * result in its own static table. It converts only toward the view, and ConvertBack throws.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BE_StructTypeToComboBoxWidthConvert : IValueConverter
    {
        /// <summary>
        /// The first instance loads this table once per process. It stays empty if the reply is
        /// missing or reports a non-zero status, and every type then gets the full width.
        /// </summary>
        private static Dictionary<string, string[]> _supportedStructures;

        public BE_StructTypeToComboBoxWidthConvert()
        {
            if (_supportedStructures == null)
            {
                _supportedStructures = new Dictionary<string, string[]>();
                var _moduleImporterProxy = XmlRpcHandler.GetModuleImporterProxy();
                _moduleImporterProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/stats";
                var xrs = _moduleImporterProxy.GetSupportedStructures();
                if (xrs != null && xrs.ContainsKey("status") && xrs.ContainsKey("status") && (int)xrs["status"] == 0)
                {
                    foreach (var supportedStructures in (Object[])xrs["supported_structures"])
                    {
                        var struc = (Hashtable)(XmlRpcStruct)supportedStructures;
                        string type = (string)struc["type"];
                        Object[] args = (Object[])struc["args"];
                        if (args.Length > 0)
                        {
                            _supportedStructures.Add(type, (string[])args);
                        }
                        else
                        {
                            _supportedStructures.Add(type, new string[0]);
                        }
                    }
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string type = (string)value;
                // Only types with one or two arguments narrow the box. One argument gives 395 -
                // 195 = 200, and two arguments give 395 - 390 = 5.
                if (_supportedStructures.ContainsKey(type) && _supportedStructures[type].Count() > 0 && _supportedStructures[type].Count() <= 2)
                {
                    return 395 - 195 * _supportedStructures[type].Count();
                }
            }
            // Non-strings, unknown types, and types with no arguments or more than two all get
            // 395.
            return 395;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
