// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Reflection;

namespace CookComputing.XmlRpc
{
    /// <summary>What every generated proxy offers besides its interface methods.</summary>
    public interface IXmlRpcProxy
    {
        /// <summary>Endpoint; defaults to the [XmlRpcUrl] of the proxy interface.</summary>
        string Url { get; set; }

        /// <summary>Request timeout in milliseconds.</summary>
        int Timeout { get; set; }
    }

    /// <summary>
    /// Base class of generated proxies: sends one call per request by HTTP POST and converts the
    /// reply to the return type of the interface method.
    /// </summary>
    public class XmlRpcClientProtocol : IXmlRpcProxy
    {
        private string _url;

        public string Url
        {
            get => string.IsNullOrEmpty(_url) ? (_url = FindInterfaceUrl()) : _url;
            set => _url = value;
        }

        public int Timeout { get; set; } = 100000;

        /// <summary>Calls the remote method named by the [XmlRpcMethod] of <paramref name="method"/>.</summary>
        protected object Invoke(MethodInfo method, object[] args)
        {
            var attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
            var name = string.IsNullOrEmpty(attr?.Method) ? method.Name : attr.Method;
            var result = Call(name, args ?? new object[0]);
            return method.ReturnType == typeof(void) ? null : ConvertTo(result, method.ReturnType);
        }

        /// <summary>Sends methodCall <paramref name="methodName"/> and returns the reply value.</summary>
        protected object Call(string methodName, object[] args)
        {
            var url = Url;
            if (string.IsNullOrEmpty(url))
                throw new XmlRpcException("No URL: set Url or put [XmlRpcUrl] on the proxy interface.");
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            request.ServicePoint.Expect100Continue = false;
            using (var body = request.GetRequestStream())
                XmlRpcSerializer.WriteRequest(body, methodName, args);
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse http)
            {
                // Like the library: a status other than 200 is raised with its description as
                // the message (400 as XmlRpcException, any other as XmlRpcServerException).
                var description = http.StatusDescription;
                var status = http.StatusCode;
                http.Close();
                if (status == HttpStatusCode.BadRequest) throw new XmlRpcException(description);
                throw new XmlRpcServerException(description);
            }
            using (response)
            using (var stream = response.GetResponseStream())
                return XmlRpcSerializer.ReadResponse(stream);
        }

        private string FindInterfaceUrl()
        {
            foreach (var iface in GetType().GetInterfaces())
            {
                var attr = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(iface, typeof(XmlRpcUrlAttribute));
                if (attr != null) return attr.Uri;
            }
            var own = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(GetType(), typeof(XmlRpcUrlAttribute));
            return own?.Uri;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                if (!type.IsValueType || Nullable.GetUnderlyingType(type) != null) return null;
                throw new XmlRpcException("The response is nil but " + type + " was expected.");
            }
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsArray && value is IList list)
            {
                var elementType = type.GetElementType();
                var array = Array.CreateInstance(elementType, list.Count);
                for (var i = 0; i < list.Count; i++) array.SetValue(ConvertTo(list[i], elementType), i);
                return array;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsPrimitive && value is IConvertible && !(value is string))
            {
                try { return Convert.ChangeType(value, target, CultureInfo.InvariantCulture); }
                catch (OverflowException) { }
            }
            throw new XmlRpcException("The response holds " + value.GetType() + " but " + type + " was expected.");
        }
    }
}
