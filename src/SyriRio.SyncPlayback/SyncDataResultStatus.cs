namespace SyriRio.SyncPlayback
{
    /// <summary>
    /// The result status of the sync playback file generation operation.
    /// </summary>
    public enum SyncDataResultStatus
    {
        /// <summary>
        /// The operation completed successfully and no synchronization data is available for the video file.
        /// </summary>
        NoSyncData,
        /// <summary>
        /// The operation completed successfully and was able to extract synchronization data from the video file.
        /// </summary>
        SyncData,
        /// <summary>
        /// The operation failed. Check <see cref="SyncDataResult"/> for additional information.
        /// </summary>
        Failure,
    }
}
