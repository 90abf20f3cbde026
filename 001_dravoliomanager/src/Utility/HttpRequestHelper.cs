using System.IO;
using System.Net;
using System.Text;

namespace dravolio_manager.Utility
{
    public static class HttpRequestHelper
    {
        /// <summary>
        /// Posts the JSON body (UTF-8) to the url and returns the server's response.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, string jsonBody)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            byte[] data = Encoding.UTF8.GetBytes(jsonBody);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// Reads the whole body of the response as UTF-8 text and closes the response.
        /// </summary>
        public static string GetResponseString(HttpWebResponse response)
        {
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
