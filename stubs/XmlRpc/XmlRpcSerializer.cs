// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    /// <summary>Writes methodCall documents and reads methodResponse documents.</summary>
    internal static class XmlRpcSerializer
    {
        private const string DateFormat = "yyyyMMdd'T'HH':'mm':'ss";

        public static void WriteRequest(Stream stream, string methodName, object[] args)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                NewLineHandling = NewLineHandling.Entitize,
            };
            using (var w = XmlWriter.Create(stream, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("methodCall");
                w.WriteElementString("methodName", methodName);
                w.WriteStartElement("params");
                foreach (var arg in args)
                {
                    w.WriteStartElement("param");
                    WriteValue(w, arg);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        private static void WriteValue(XmlWriter w, object value)
        {
            w.WriteStartElement("value");
            switch (value)
            {
                case null:
                    w.WriteElementString("nil", "");
                    break;
                case string s:
                    w.WriteElementString("string", s);
                    break;
                case bool b:
                    w.WriteElementString("boolean", b ? "1" : "0");
                    break;
                case int _: case short _: case ushort _: case byte _: case sbyte _:
                    w.WriteElementString("i4", Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case long _: case uint _: case ulong _:
                    var big = Convert.ToDecimal(value);
                    var tag = big >= int.MinValue && big <= int.MaxValue ? "i4" : "i8";
                    w.WriteElementString(tag, big.ToString(CultureInfo.InvariantCulture));
                    break;
                case double _: case float _: case decimal _:
                    w.WriteElementString("double",
                        Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
                    break;
                case DateTime d:
                    w.WriteElementString("dateTime.iso8601", d.ToString(DateFormat, CultureInfo.InvariantCulture));
                    break;
                case byte[] bytes:
                    w.WriteElementString("base64", Convert.ToBase64String(bytes));
                    break;
                case IDictionary dict:
                    w.WriteStartElement("struct");
                    foreach (DictionaryEntry e in dict)
                    {
                        w.WriteStartElement("member");
                        w.WriteElementString("name", Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                        WriteValue(w, e.Value);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    break;
                case IEnumerable list:
                    w.WriteStartElement("array");
                    w.WriteStartElement("data");
                    foreach (var item in list) WriteValue(w, item);
                    w.WriteEndElement();
                    w.WriteEndElement();
                    break;
                default:
                    throw new XmlRpcException("Cannot send a value of type " + value.GetType() + " over XML-RPC.");
            }
            w.WriteEndElement();
        }

        /// <summary>Returns the single result of a methodResponse, or throws its fault.</summary>
        public static object ReadResponse(Stream stream)
        {
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try
            {
                doc.Load(stream);
            }
            catch (XmlException e)
            {
                throw new XmlRpcException("The response is not well-formed XML.", e);
            }
            var root = doc.DocumentElement;
            if (root == null || root.LocalName != "methodResponse")
                throw new XmlRpcException("The response has no methodResponse element.");
            var body = Single(root, null);
            if (body.LocalName == "fault")
            {
                var fault = ReadValue(Single(body, "value")) as IDictionary;
                if (fault == null) throw new XmlRpcException("The fault response holds no struct.");
                var code = fault["faultCode"];
                int faultCode;
                if (code is int i) faultCode = i;
                else int.TryParse(Convert.ToString(code, CultureInfo.InvariantCulture), out faultCode);
                throw new XmlRpcFaultException(faultCode, Convert.ToString(fault["faultString"]));
            }
            if (body.LocalName != "params")
                throw new XmlRpcException("Unexpected element <" + body.Name + "> in methodResponse.");
            var param = Single(body, "param");
            return ReadValue(Single(param, "value"));
        }

        private static object ReadValue(XmlElement value)
        {
            XmlElement typed = null;
            foreach (var child in Children(value))
            {
                typed = child;
                break;
            }
            if (typed == null) return value.InnerText; // no type tag: string
            var text = typed.InnerText;
            var inv = CultureInfo.InvariantCulture;
            switch (typed.LocalName)
            {
                case "string": return text;
                case "i4":
                case "int": return int.Parse(text.Trim(), inv);
                case "i8": return long.Parse(text.Trim(), inv);
                case "boolean":
                    switch (text.Trim())
                    {
                        case "1": case "true": return true;
                        case "0": case "false": return false;
                        default: throw new XmlRpcException("Invalid boolean value '" + text + "'.");
                    }
                case "double": return double.Parse(text.Trim(), NumberStyles.Float, inv);
                case "dateTime.iso8601":
                    return DateTime.ParseExact(text.Trim(),
                        new[] { DateFormat, "yyyy-MM-dd'T'HH':'mm':'ss", "yyyyMMdd'T'HH':'mm':'ss'Z'", "yyyy-MM-dd'T'HH':'mm':'ss'Z'" },
                        inv, DateTimeStyles.None);
                case "base64": return Convert.FromBase64String(text.Trim());
                case "nil": return null;
                case "array":
                    var items = new ArrayList();
                    foreach (var v in Children(Single(typed, "data"))) items.Add(ReadValue(v));
                    // Like the library: an array whose items all have one type comes back as an
                    // array of that type (string[], int[], ...), any other as object[].
                    var itemType = items.Count > 0 && items[0] != null ? items[0].GetType() : null;
                    foreach (var item in items)
                        if (item == null || item.GetType() != itemType) itemType = null;
                    return itemType == null ? items.ToArray() : items.ToArray(itemType);
                case "struct":
                    var result = new XmlRpcStruct();
                    foreach (var member in Children(typed))
                    {
                        string name = null;
                        XmlElement memberValue = null;
                        foreach (var part in Children(member))
                        {
                            if (part.LocalName == "name") name = part.InnerText;
                            else if (part.LocalName == "value") memberValue = part;
                        }
                        if (name == null || memberValue == null)
                            throw new XmlRpcException("A struct member lacks its name or value.");
                        result[name] = ReadValue(memberValue);
                    }
                    return result;
                default:
                    throw new XmlRpcException("Unsupported XML-RPC type <" + typed.Name + ">.");
            }
        }

        private static IEnumerable<XmlElement> Children(XmlElement parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
                if (node is XmlElement e) yield return e;
        }

        private static XmlElement Single(XmlElement parent, string name)
        {
            foreach (var e in Children(parent))
                if (name == null || e.LocalName == name) return e;
            throw new XmlRpcException("Element <" + parent.Name + "> has no " + (name == null ? "child" : "<" + name + ">") + ".");
        }
    }
}
