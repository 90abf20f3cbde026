namespace dravolio_manager.Utility
{
    /// <summary>
    /// Values are 0, 1 and 16, not consecutive. Any stored or compared number must use these exact
    /// values.
    /// </summary>
    public enum DownloadState
    {

        /// <summary>
        /// Download has not been started yet. It's just created.
        /// </summary>
        Ready = 0,

        /// <summary>
        /// Download is started and is running now
        /// </summary>
        Runing = 1,

        /// <summary>
        /// Download is completed.
        /// </summary>
        Completed = 16
    }
}
