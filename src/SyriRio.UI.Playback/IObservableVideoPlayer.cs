namespace SyriRio.UI.Playback
{
    using Meta.Vlc.Interop.MediaPlayer;
    using SuccincT.Options;
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Reactive wrapper around one media player. Commands return observables that signal when each
    /// operation finishes.
    /// </summary>
    public interface IObservableVideoPlayer : IDisposable
    {
        /// <summary>
        /// Gets an whether the current state of
        /// media can be snapshotted.
        /// </summary>
        IObservable<bool> CanSnapshot { get; }

        /// <summary>
        /// Gets an notification that media has reached the
        /// end of its playback.
        /// </summary>
        IObservable<Unit> EndReachedStream { get; }

        /// <summary>
        /// Gets a historical record of the time the media has progressed to
        /// in its playback.
        /// </summary>
        IObservable<Timestamped<TimeSpan>> TimeChangedStream { get; }

        /// <summary>
        /// Gets a historical record of the position (percent complete)
        /// that the media has progressed to in its playback.
        /// </summary>
        IObservable<double> PositionChangedStream { get; }

        /// <summary>
        /// Gets the length in time of the media currently playing.
        /// </summary>
        IObservable<TimeSpan> LengthChangedStream { get; }

        /// <summary>
        /// Gets a historical record of media playback states.
        /// </summary>
        IObservable<ObservableVideoPlayerMediaState> StateChangedStream { get; }

        /// <summary>
        /// Subject responsible for informing listeners the currently loaded media.
        /// </summary>
        ISubject<Option<Uri>> MediaChanged { get; }

        /// <summary>
        /// Loads the media at the given location.
        /// </summary>
        /// <param name="videoUri">Video location.</param>
        /// <param name="subtitleUri">Subtitle location.</param>
        /// <returns>Represents the result of the load.</returns>
        IObservable<Unit> LoadMediaAsync(Uri videoUri, Option<Uri> subtitleUri);

        /// <summary>
        /// Plays the currently loaded media.
        /// </summary>
        /// <returns>Represents the result of the play.</returns>
        IObservable<Unit> PlayAsync();

        /// <summary>
        /// Pauses the currently loaded media.
        /// </summary>
        /// <returns>Represents the result of the pause.</returns>
        IObservable<Unit> PauseAsync();

        /// <summary>
        /// Stops the currently loaded media.
        /// </summary>
        /// <returns>Represents the result of the stop.</returns>
        IObservable<Unit> StopAsync();

        /// <summary>
        /// Takes a snapshot of the currently loaded media and returns the
        /// bitmapFrame.
        /// </summary>
        /// <returns>Represents the result of the snapshot.</returns>
        IObservable<BitmapFrame> SnapshotAsync();

        /// <summary>
        /// Sets the media playback position to the given (percentage) location.
        /// </summary>
        /// <param name="position">Percent complete to seek against.</param>
        void SetPosition(double position);

        /// <summary>
        /// Sets the audio channel for the media to be played.
        /// </summary>
        /// <param name="audioChannel">Audio channel to play.</param>
        void SetAudioChannel(MediaAudioChannel audioChannel);

        /// <summary>
        /// Whether or not the player is already on the given channel.
        /// </summary>
        /// <param name="audioChannel">Audio channel to check.</param>
        /// <returns>Result indicating whether or not the audio channel provided equals the current.</returns>
        bool AlreadyOnAudioChannel(MediaAudioChannel audioChannel);

        /// <summary>
        /// The location of the subtitles applied to the current media.
        /// </summary>
        Uri SubtitlePath { get; set; }

        /// <summary>
        /// The output channel, separate from the MediaAudioChannel selection.
        /// </summary>
        AudioOutputChannel AudioOutputChannel { get; set; }

        /// <summary>
        /// Tells player instances apart when several are running.
        /// </summary>
        int InstanceId { get; }

        int Volume { get; set; }

        /// <summary>
        /// Playback speed multiplier.
        /// </summary>
        float Rate { get; set; }

        /// <summary>
        /// Lets subscribers ignore events raised while the player is being torn down.
        /// </summary>
        bool IsDisposing { get; }

        void SetSubtitleState(StreamSubtitles subtitleState);

        /// <summary>
        /// Seeks to an absolute time, unlike the fractional SetPosition.
        /// </summary>
        void SetTime(TimeSpan time);
    }
}
