namespace DravoLio.Utilities.Helpers
{
    public static class StringExtension
    {
        /// <summary>
        /// string.Format with the string as the format, e.g. "http://{0}:{1}/pk".F(host, port).
        /// </summary>
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
