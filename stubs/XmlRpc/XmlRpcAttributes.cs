// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
using System;

namespace CookComputing.XmlRpc
{
    /// <summary>Default endpoint of a proxy interface.</summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class XmlRpcUrlAttribute : Attribute
    {
        public XmlRpcUrlAttribute(string url) { Uri = url; }
        public string Uri { get; }
    }

    /// <summary>Name sent in methodName when the marked proxy method is called.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute(string name) { Method = name; }
        public string Method { get; }
    }
}
