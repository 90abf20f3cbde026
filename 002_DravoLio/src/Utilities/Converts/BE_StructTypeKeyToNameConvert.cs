/*
 * Shows structure type keys with their argument names appended, such as "foo(a,b)", and strips the
 * parenthesised part again on the way back. The first instance built fetches the table of types
 * and arguments over XML-RPC from a local service on port Common.EbtPort. Every instance of this
 * class then shares that table. Convert reads the table, while ConvertBack uses only the regex, so
 * it also handles types missing from the table.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BE_StructTypeKeyToNameConvert : IValueConverter
    {
        private Regex regex = new Regex(@"\([a-zA-Z,]+\)");
        /// <summary>
        /// The field is static, so only the first instance makes the remote call. If the reply is
        /// missing or its status is not 0, the table stays empty and is not fetched again, and
        /// every type then passes through unchanged.
        /// </summary>
        private static Dictionary<string, string[]> _supportedStructures;

        public BE_StructTypeKeyToNameConvert()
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
                            // A type listed twice in the reply makes Add throw.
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
            if (value is string && _supportedStructures.ContainsKey((string)value))
            {
                return convertType((string)value);
            }
            else if (value is ObservableCollection<string>)
            {
                // The collection passed in is rewritten in place and returned. Entries that
                // already carry arguments are not keys in the table, so a second pass leaves them
                // unchanged.
                var list = (ObservableCollection<string>)value;
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = convertType(list[i]);
                }
                return list;
            }
            return value;
        }

        private string convertType(string type)
        {
            if (_supportedStructures.ContainsKey(type))
            {
                var args = _supportedStructures[type];
                if (args.Length > 0)
                {
                    // Adds "(" before the first argument, "," between arguments and ")" after the
                    // last. A type with no arguments keeps its bare key.
                    for (int i = 0; i < args.Length; i++)
                    {
                        if (i == 0) type += '(';
                        type += args[i];
                        if (i != args.Length - 1) type += ',';
                        else type += ')';
                    }
                }
            }
            return type;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string type = (string)value;
                if (regex.IsMatch(type))
                {
                    // Only a parenthesised group of letters and commas is recognised. Replace then
                    // removes every occurrence of that matched text, so "foo(a,b)" becomes "foo".
                    Match m = regex.Match(type);
                    return type.Replace(m.Value, string.Empty);
                }
            }
            return value;
        }
    }
}
