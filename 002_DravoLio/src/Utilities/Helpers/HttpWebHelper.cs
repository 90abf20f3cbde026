using System;
using System.Net;

namespace DravoLio.Utilities.Helpers
{
    public class HttpWebHelper
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns the response's status code. Any failure is logged and reported as BadRequest,
        /// including error statuses that GetResponse raises as WebException.
        /// </summary>
        public static HttpStatusCode GetRequest(string url)
        {
            HttpStatusCode httpStatusCode = HttpStatusCode.BadRequest;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                // Closed, so its connection goes back to the pool (two per host); else the third
                // request waits until it times out.
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                    httpStatusCode = response.StatusCode;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }

            return httpStatusCode;
        }
    }
}
