// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
using System;

namespace CookComputing.XmlRpc
{
    /// <summary>Malformed responses, unsupported values and type mismatches.</summary>
    public class XmlRpcException : Exception
    {
        public XmlRpcException(string message) : base(message) { }
        public XmlRpcException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The server answered with an HTTP status other than 200 (and 400).</summary>
    public class XmlRpcServerException : XmlRpcException
    {
        public XmlRpcServerException(string message) : base(message) { }
    }

    /// <summary>The server answered with a fault response.</summary>
    public class XmlRpcFaultException : XmlRpcException
    {
        public XmlRpcFaultException(int faultCode, string faultString)
            : base("Server returned a fault exception: [" + faultCode + "] " + faultString)
        {
            FaultCode = faultCode;
            FaultString = faultString;
        }

        public int FaultCode { get; }
        public string FaultString { get; }
    }
}
