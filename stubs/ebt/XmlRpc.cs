// A plain stand-in for the vendor's analysis backend (ebt), written for this project; not the
// vendor's code. Minimal XML-RPC server side: reads the method name of a methodCall and writes a
// methodResponse (or a fault); the parameters are not read, as the stand-in computes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Ebt
{
    internal static class XmlRpc
    {
        /// <summary>
        /// The methodResponse document for the methodCall in <paramref name="request"/>: the value
        /// <paramref name="dispatch"/> gives for its method name, or a fault when reading the call
        /// or dispatching it throws.
        /// </summary>
        public static string Answer(Stream request, Func<string, object> dispatch)
        {
            object value;
            try
            {
                var call = new XmlDocument { XmlResolver = null };
                call.Load(request);
                XmlNode name = call.SelectSingleNode("/methodCall/methodName");
                if (name == null)
                    throw new FormatException("no methodCall/methodName");
                value = dispatch(name.InnerText.Trim());
            }
            catch (Exception ex)
            {
                return Write(w =>
                {
                    w.WriteStartElement("fault");
                    WriteValue(w, new Dictionary<string, object> { { "faultCode", 1 }, { "faultString", ex.Message } });
                    w.WriteEndElement();
                });
            }
            return Write(w =>
            {
                w.WriteStartElement("params");
                w.WriteStartElement("param");
                WriteValue(w, value);
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        private static string Write(Action<XmlWriter> body)
        {
            var text = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("methodResponse");
                body(w);
                w.WriteEndElement();
            }
            return "<?xml version=\"1.0\"?>" + text;
        }

        private static void WriteValue(XmlWriter w, object value)
        {
            w.WriteStartElement("value");
            switch (value)
            {
                case bool b:
                    w.WriteElementString("boolean", b ? "1" : "0");
                    break;
                case int i:
                    w.WriteElementString("int", i.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case string s:
                    w.WriteElementString("string", s);
                    break;
                case Dictionary<string, object> members:
                    w.WriteStartElement("struct");
                    foreach (KeyValuePair<string, object> member in members)
                    {
                        w.WriteStartElement("member");
                        w.WriteElementString("name", member.Key);
                        WriteValue(w, member.Value);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    break;
                default:
                    throw new ArgumentException("no XML-RPC form for " + value);
            }
            w.WriteEndElement();
        }
    }
}
