// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
//
// Some callers import Kveer.XmlRPC and Kveer.XmlRPC.Server (another XML-RPC library) without
// using any type from them. These markers only make those namespaces exist; they define no
// name that CookComputing.XmlRpc also defines, so files importing both stay unambiguous.

namespace Kveer.XmlRPC
{
    /// <summary>Placeholder so that the namespace exists; not used by callers.</summary>
    public static class KveerXmlRpcNamespace { }
}

namespace Kveer.XmlRPC.Server
{
    /// <summary>Placeholder so that the namespace exists; not used by callers.</summary>
    public static class KveerXmlRpcServerNamespace { }
}
