/*
 * Declares the read-only application settings, such as paths, limits, polling, logging and
 * playback tolerances, along with an audio channel mode enum.
 */
namespace SyriRio.Elx
{
	public interface IAppSettings
	{
		bool KeepTranscodedFiles { get; }
		int MaxWorkload { get; }
		int PollingInterval { get; }
		bool VerboseLogging { get; }
		string StagingDirectory { get; }
		string FleetConfigRepository { get; }
		string RecordedEventsRepository { get; }
		string ConnectionString { get; }
		string FirmwareRepository { get; }
		string AppDataDirectory { get; }
		string DatabaseFileName { get; }
		int MaxSelectableImportCount { get; }
		string DefaultDvdMenuTitle { get; }
		int DefaultPlaybackVolume { get; }
		/// <summary>
		/// Both sync tolerances are in milliseconds, and the critical one has its own setting.
		/// </summary>
		long SyncPlaybackToleranceMilliseconds { get; }
		long CriticalSyncPlaybackToleranceMilliseconds { get; }
	}

	/// <summary>
	/// Members have no explicit values, so they number from 0 (Stereo) to 3 (None).
	/// </summary>
	public enum AudioChannels
	{
		Stereo,
		SplitChannels,
		Mono,
		None
	};
}
