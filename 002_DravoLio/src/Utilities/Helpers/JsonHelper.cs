/*
 * Loads JSON files into Newtonsoft JObject or JArray values and writes objects back as indented
 * text. It also converts JSON objects to and from Hashtable and XML-RPC struct trees. DeepCopy
 * chains JObjectToHashtable into HashTableToJObject, so the value kinds a copy keeps depend on
 * both staying in step. JSON parse and serialise errors are logged and reported as null or an
 * empty string instead of being thrown.
 */
using CookComputing.XmlRpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Json帮助类
    /// </summary>
    public class JsonHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public static JObject GetJsonObject(string path)
        {
            JObject jsonObj = null;
            // Only malformed JSON is caught, giving a null result. A missing or unreadable file
            // still throws from the StreamReader.
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    jsonObj = JObject.Parse(sr.ReadToEnd());
                }
            }
            catch (JsonReaderException jre)
            {
                _logger.Error(jre.Message);
            }
            return jsonObj;
        }

        public static JArray GetJsonArrayObject(string path)
        {
            JArray jArray = null;
            // As in GetJsonObject, a parse error is logged and gives null, while file errors reach
            // the caller.
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    jArray = JArray.Parse(sr.ReadToEnd());
                }
            }
            catch (JsonReaderException jre)
            {
                _logger.Error(jre.Message);
            }
            return jArray;
        }

        public static string JsonToStr(JObject obj)
        {
            // Returns an empty string if serialisation throws, and the error goes only to the log.
            string str = "";
            try
            {
                str = JsonConvert.SerializeObject(obj, Formatting.Indented);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
            return str;
        }

        /// <summary>
        /// Fills the given table in place. Arrays become string[] of their scalar elements,
        /// nested objects become nested Hashtables, and scalars become their raw CLR value. Does
        /// nothing if either argument is null.
        /// </summary>
        public static void JObjectToHashtable(JObject jObject, Hashtable hashtable)
        {
            if (jObject == null || hashtable == null) return;
            var jEnum = jObject.GetEnumerator();
            while (jEnum.MoveNext())
            {
                // Array elements that are not plain values, such as nested objects or arrays, are
                // dropped. Each kept value is converted to a string.
                if (jEnum.Current.Value is JArray)
                {
                    List<string> value = new List<string>();
                    foreach (JToken s in (JArray)jEnum.Current.Value)
                    {
                        if (s is JValue) value.Add((string)s);
                    }
                    hashtable[jEnum.Current.Key] = value.ToArray();
                }

                else if (jEnum.Current.Value is JObject)
                {
                    // The child table is stored before the recursive call fills it, so the nesting
                    // mirrors the JSON.
                    hashtable[jEnum.Current.Key] = new Hashtable();
                    JObjectToHashtable((JObject)jEnum.Current.Value, (Hashtable)hashtable[jEnum.Current.Key]);
                }

                else if (jEnum.Current.Value is JValue)
                {
                    JValue v = (JValue)jEnum.Current.Value;
                    // The raw value keeps Newtonsoft's type, for example long for JSON integers
                    // and double for decimals. A JSON null becomes a null entry.
                    hashtable[jEnum.Current.Key] = v.Value;
                }
            }
        }

        /// <summary>
        /// Walks the object the same way as JObjectToHashtable but fills an XmlRpcStruct. Array
        /// elements the loop recognises are kept as raw values or nested structs instead of
        /// strings, and each array becomes object[].
        /// </summary>
        public static void JObjectToXmlRpcStruct(JObject jObject, XmlRpcStruct xmlRpcStruct)
        {
            if (jObject == null || xmlRpcStruct == null) return;
            var jEnum = jObject.GetEnumerator();
            while (jEnum.MoveNext())
            {
                if (jEnum.Current.Value is JArray)
                {
                    List<object> value = new List<object>();
                    foreach (var s in ((JArray)jEnum.Current.Value).Values<object>())
                    {
                        if (s is JValue)
                        {
                            value.Add(((JValue)s).Value);
                        }
                        else if (s is JObject)
                        {
                            XmlRpcStruct x = new XmlRpcStruct();
                            JObjectToXmlRpcStruct((JObject)s, x);
                            value.Add(x);
                        }
                    }
                    xmlRpcStruct[jEnum.Current.Key] = value.ToArray();
                }

                else if (jEnum.Current.Value is JObject)
                {
                    // As with Hashtables, the empty struct is put in place first and then filled
                    // by the recursion.
                    xmlRpcStruct[jEnum.Current.Key] = new XmlRpcStruct();
                    JObjectToXmlRpcStruct((JObject)jEnum.Current.Value, (XmlRpcStruct)xmlRpcStruct[jEnum.Current.Key]);
                }

                else if (jEnum.Current.Value is JValue)
                {
                    JValue v = (JValue)jEnum.Current.Value;
                    xmlRpcStruct[jEnum.Current.Key] = v.Value;
                }
            }
        }

        /// <summary>
        /// Writes into the existing JObject and merges nested tables into any child object already
        /// present. Values of types not listed here are skipped silently.
        /// </summary>
        public static void HashTableToJObject(Hashtable hashtable, JObject jObject)
        {
            if (jObject == null || hashtable == null) return;
            foreach (var key in hashtable.Keys)
            {
                // The type checks run in a fixed order and the first match wins. JSON integers
                // from JObjectToHashtable arrive as long and take that branch.
                if (hashtable[key] is int)
                {
                    jObject[key] = (int)hashtable[key];
                }
                else if (hashtable[key] is long)
                {
                    jObject[key] = (long)hashtable[key];
                }
                else if (hashtable[key] == null)
                {
                    jObject[key] = null;
                }
                else if (hashtable[key] is float)
                {
                    jObject[key] = (float)hashtable[key];
                }
                else if (hashtable[key] is double)
                {
                    jObject[key] = (double)hashtable[key];
                }
                else if (hashtable[key] is string)
                {
                    jObject[key] = (string)hashtable[key];
                }
                else if (hashtable[key] is bool)
                {
                    jObject[key] = (bool)hashtable[key];
                }
                else if (hashtable[key] is Object[])
                {
                    // A string[] from JObjectToHashtable also passes the Object[] test through
                    // array covariance, so DeepCopy keeps string arrays. Each element goes in
                    // through JArray.Add.
                    jObject[key] = new JArray();
                    foreach (var v in hashtable[key] as Object[])
                    {
                        ((JArray)jObject[key]).Add(v);
                    }
                }
                else if (hashtable[key] is Hashtable)
                {
                    // An existing child object is reused, so its keys that are not in the table
                    // survive the merge.
                    if (jObject[key] == null)
                    {
                        jObject[key] = new JObject();
                    }
                    HashTableToJObject((Hashtable)hashtable[key], (JObject)jObject[key]);
                }
            }
        }

        /// <summary>
        /// Copies by round-tripping through a Hashtable. The result keeps only the value kinds
        /// HashTableToJObject recognises. For example, objects inside arrays do not survive.
        /// </summary>
        public static JObject DeepCopy(JObject jObject)
        {
            // For example, {"n":1,"a":[1,2]} comes back with n as 1 and a as ["1","2"], because
            // array elements are stored as strings on the way out.
            Hashtable hashtable = new Hashtable();
            JObjectToHashtable(jObject, hashtable);
            JObject newJObject = new JObject();
            HashTableToJObject(hashtable, newJObject);
            return newJObject;
        }

        public static bool CompareJObject(JObject obj1, JObject obj2)
        {
            // Objects with different property counts are unequal at once. The loop then only needs
            // to check each key of obj1 against obj2.
            if (obj1.Count != obj2.Count) return false;
            var enu = obj1.GetEnumerator();
            while (enu.MoveNext())
            {
                var key = enu.Current.Key;
                if (!obj2.ContainsKey(key))
                {
                    return false;
                }
                else if (obj1[key].HasValues)
                {
                    // A value with children is compared recursively as an object on both sides.
                    // Key order does not matter, because obj2 is looked up by name.
                    if (!obj2[key].HasValues) return false;
                    else if (!CompareJObject((JObject)obj1[key], (JObject)obj2[key]))
                    {
                        return false;
                    }
                }
                else
                {
                    JValue v1 = (JValue)obj1[key];
                    JValue v2 = (JValue)obj2[key];
                    // Leaves are compared by raw value with object.Equals, so a long 1 and a
                    // double 1.0 count as different, while two JSON nulls are equal.
                    if (!object.Equals(v1.Value, v2.Value)) return false;
                }
            }
            return true;
        }
    }
}
