/*
 * Shows or hides a field by checking whether the converter parameter names one of the arguments of
 * the bound structure type. The first instance fills the type table over XML-RPC from the local
 * service and keeps it in a static field of this class. That table is separate from the ones in
 * the other structure converters. ConvertBack throws, so the binding must be one-way.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BE_StructTypeToVisibleConvert : IValueConverter
    {
        /// <summary>
        /// Maps each structure type to the argument names from the reply. A type without arguments
        /// maps to an empty array, so it hides every field.
        /// </summary>
        private static Dictionary<string, string[]> _supportedStructures;

        public BE_StructTypeToVisibleConvert()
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
            // The result is Collapsed unless the value and the parameter are both strings and the
            // type is in the table. For example, a type with arguments "a" and "b" shows the field
            // whose parameter is "b" and hides the one whose parameter is "c".
            if (value is string && parameter is string)
            {
                string type = (string)value;
                if (!_supportedStructures.ContainsKey(type))
                {
                    return Visibility.Collapsed;
                }
                else if (_supportedStructures[type].Contains((string)parameter))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
