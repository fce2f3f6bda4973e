/*
 * Turns one recorded camera stream into display values and live flags for a playback view. The
 * constructor fixes the static text, channel names and access once, then derives each selection
 * and message flag from the latest PlaybackState and the event's IsOnline stream.
 * PlaybackStateStream starts as a single empty state, and assigning a new stream moves every
 * state-derived property onto it. The commands here only toggle ShowViewportSelector.
 */
namespace SyriRio.UI.Playback {
    using System;
    using System.Reactive.Linq;
    using Elx;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Reactive;
    using UI;

    public class CameraViewModel : ReactiveObject {
        readonly bool hasTwoChannels;
        readonly string leftChannelName;
        readonly bool hasSyncData;
        readonly bool hasAccess;
        readonly bool showViewPortSelector;
        readonly PlaybackMode playbackMode;
        readonly bool isVideoSelected;
        readonly bool isAudioSelected;
        readonly bool isLeftAudioSelected;
        readonly bool isRightAudioSelected;
        readonly bool streamEnabled;
        bool showViewportSelector_;
        IObservable<PlaybackState> playbackStateStream_;
        ObservableAsPropertyHelper<bool> isVideoSelected_;
        ObservableAsPropertyHelper<string> viewPortRoleLetter_;
        ObservableAsPropertyHelper<bool> isAudioSelected_;
        ObservableAsPropertyHelper<bool> isLeftAudioSelected_;
        ObservableAsPropertyHelper<bool> isRightAudioSelected_;
        ObservableAsPropertyHelper<PlaybackMode> playbackMode_;
        ObservableAsPropertyHelper<bool> streamEnabled_;
        ObservableAsPropertyHelper<bool> showAudioChannels_;
        ObservableAsPropertyHelper<bool> showNoSyncDataMessage_;
        ObservableAsPropertyHelper<bool> showOfflineMessage_;
        ObservableAsPropertyHelper<bool> showNoAccessMessage_;

        public CameraViewModel(PlaybackAuthorization authorization, RecordedEvent recordedEvent, CameraStream cameraStream) {
            RecordedEvent = recordedEvent;
            Stream = cameraStream;
            CameraName = string.Format("Camera {0}", cameraStream.StreamNumber);
            ThumbnailUri = cameraStream.ThumbnailUri.HasValue ? cameraStream.ThumbnailUri.Value : null;
            Duration = cameraStream.Duration.ToString();
            StartTime = cameraStream.StartTime.ToString(System.Globalization.CultureInfo.CurrentCulture);
            DvrDeviceType = recordedEvent.DvrDeviceType;
            HasSyncData = cameraStream.HasSyncData.ToBool();
            HasTwoChannels = cameraStream.AudioChannels == AudioChannels.Stereo;
            // Null or empty channel names fall back to the fixed labels, so the view always has
            // text for both channels.
            LeftChannelName = string.IsNullOrEmpty(cameraStream.AudioLeftChannelName)
                ? "Wireless"
                : cameraStream.AudioLeftChannelName;
            RightChannelName = string.IsNullOrEmpty(cameraStream.AudioRightChannelName)
                ? "Cabin"
                : cameraStream.AudioRightChannelName;
            // Only the Authorized value grants access. Every other authorization shows the
            // no-access message, and StreamEnabled stays false.
            HasAccess = authorization == PlaybackAuthorization.Authorized;

            // Seeds the state-derived properties with one empty state, so they have a value before
            // a real stream is assigned.
            PlaybackStateStream = Observable.Return(PlaybackState.Empty);
            VideoSelection = ReactiveCommand.Create();
            LeftVideoSelection = ReactiveCommand.Create();
            RightVideoSelection = ReactiveCommand.Create();
            AudioSelected = ReactiveCommand.Create();
            LeftAudioSelected = ReactiveCommand.Create();
            RightAudioSelected = ReactiveCommand.Create();

            // Shows Single until the first state arrives, then follows the PlaybackMode of each
            // state.
            playbackMode_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.PlaybackMode)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.PlaybackMode, PlaybackMode.Single);

            // && binds tighter than ||, so channels show when this camera's video is selected, or
            // in any multi-view mode while the stream is enabled. Both cases also need audio data.
            // Example: TwoUp, not selected, enabled, with audio gives true.
            showAudioChannels_ = this.WhenAnyValue(x => x.PlaybackMode, x => x.IsVideoSelected, x => x.StreamEnabled,
                    (mode, selected, enabled) =>
                        (selected || mode != PlaybackMode.Single && enabled) && cameraStream.HasAudioData)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowAudioChannels);

            // True only in a multi-view mode where this camera is not selected and has no sync
            // data to align it with the others.
            var noSyncDataForSyncMode = this.WhenAnyValue(
                x => x.PlaybackMode,
                x => x.IsVideoSelected,
                x => x.HasSyncData,
                (mode, selected, hasSyncData) => !selected && mode != PlaybackMode.Single && !hasSyncData);

            // CombineLatest emits only after IsOnline has produced a value, so the message stays
            // false until then. It also needs access.
            showNoSyncDataMessage_ = RecordedEvent.IsOnline.CombineLatest(noSyncDataForSyncMode, (online, sync) => new {online, sync})
                .Select(x => x.sync && x.online && HasAccess)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowNoSyncDataMessage);

            // PlaybackMode is read when the command runs, so opening the viewport selector only
            // happens while the mode is TwoUp at that moment.
            VideoSelection.Where(x => PlaybackMode == PlaybackMode.TwoUp).ApplyUiSchedulers().Subscribe(x => ShowViewportSelector = true);
            // Picking either viewport closes the selector that VideoSelection opened.
            LeftVideoSelection.Merge(RightVideoSelection).ApplyUiSchedulers().Subscribe(x => ShowViewportSelector = false);

            // DistinctUntilChanged drops repeated equal selections, so mode-only changes don't
            // re-run the match. The camera counts as selected if either viewport shows its stream.
            isVideoSelected_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.SelectedStreams)
                .DistinctUntilChanged()
                .Select(x => x.LeftVideo.StreamId == Stream.StreamId || x.RightVideo.StreamId == Stream.StreamId)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsVideoSelected);

            // The left viewport wins if both sides hold this stream. A camera in neither viewport
            // gets an empty string, and it gets null before the first selection arrives.
            viewPortRoleLetter_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.SelectedStreams)
                .DistinctUntilChanged()
                .Select(
                    x =>
                        x.LeftVideo.StreamId == Stream.StreamId
                            ? "L"
                            : x.RightVideo.StreamId == Stream.StreamId ? "R" : string.Empty)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ViewPortRoleLetter, null);

            // These three flags check the same audio stream id against different channels. Since a
            // selection carries one AudioChannel, at most one of them is true.
            isAudioSelected_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.SelectedStreams)
                .DistinctUntilChanged()
                .Select(
                    x => x.Audio.StreamId == Stream.StreamId && x.Audio.AudioChannel == MediaAudioChannel.Stereo)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsAudioSelected);

            isLeftAudioSelected_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.SelectedStreams)
                .DistinctUntilChanged()
                .Select(x => x.Audio.StreamId == Stream.StreamId && x.Audio.AudioChannel == MediaAudioChannel.Left)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsLeftAudioSelected);

            isRightAudioSelected_ = this.WhenAnyObservable(x => x.PlaybackStateStream)
                .Select(x => x.SelectedStreams)
                .DistinctUntilChanged()
                .Select(x => x.Audio.StreamId == Stream.StreamId && x.Audio.AudioChannel == MediaAudioChannel.Right)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.IsRightAudioSelected);

            // HasAccess is set once in the constructor, so this flag never changes after
            // construction.
            showNoAccessMessage_ = this.WhenAnyValue(x => x.HasAccess)
                .Invert()
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowNoAccessMessage);

            showOfflineMessage_ = this.WhenAnyObservable(x => x.RecordedEvent.IsOnline)
                .Invert()
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.ShowOfflineMessage);

            // Example: TwoUp with no sync data gives false whatever the access. Single mode with
            // access gives true, but only once IsOnline reports true.
            streamEnabled_ = this.WhenAnyValue(x => x.PlaybackMode)
                .Select(x => (x == PlaybackMode.Single || HasSyncData) && HasAccess)
                .CombineLatest(RecordedEvent.IsOnline, (a, b) => new {a, b})
                .Select(x => x.a && x.b)
                .ApplyUiSchedulers()
                .ToPropertyEx(this, x => x.StreamEnabled);
        }

        /// <summary>
        /// Stereo cameras start on their left channel. Other cameras use the whole Stereo channel.
        /// </summary>
        public MediaAudioChannel GetDefaultChannel() {
            if (!HasTwoChannels)
                return MediaAudioChannel.Stereo;

            return MediaAudioChannel.Left;
        }

        /// <summary>
        /// The null checks matter because the WhenAnyValue pipelines above read these properties
        /// before every helper exists. For example, ShowAudioChannels reads IsVideoSelected before
        /// isVideoSelected_ is assigned, and the default value covers that gap.
        /// </summary>
        [ObservableAsProperty]
        public bool IsVideoSelected { get { return isVideoSelected_?.Value ?? false; } }
        [ObservableAsProperty]
        public string ViewPortRoleLetter { get { return viewPortRoleLetter_?.Value; } }
        [ObservableAsProperty]
        public bool IsAudioSelected { get { return isAudioSelected_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool IsLeftAudioSelected { get { return isLeftAudioSelected_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool IsRightAudioSelected { get { return isRightAudioSelected_?.Value ?? false; } }
        [ObservableAsProperty]
        public PlaybackMode PlaybackMode { get { return playbackMode_?.Value ?? default(PlaybackMode); } }
        [ObservableAsProperty]
        public bool StreamEnabled { get { return streamEnabled_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool ShowAudioChannels { get { return showAudioChannels_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool ShowNoSyncDataMessage { get { return showNoSyncDataMessage_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool ShowOfflineMessage { get { return showOfflineMessage_?.Value ?? false; } }
        [ObservableAsProperty]
        public bool ShowNoAccessMessage { get { return showNoAccessMessage_?.Value ?? false; } }

        [Reactive]
        public bool ShowViewportSelector {
            get { return showViewportSelector_; }
            set { this.RaiseAndSetIfChanged(ref showViewportSelector_, value); }
        }

        /// <summary>
        /// Each WhenAnyObservable above switches to the newly assigned stream, so replacing it
        /// re-wires every state-derived flag.
        /// </summary>
        [Reactive]
        public IObservable<PlaybackState> PlaybackStateStream {
            get { return playbackStateStream_; }
            set { this.RaiseAndSetIfChanged(ref playbackStateStream_, value); }
        }

        public bool HasAccess { get; }
        public bool HasTwoChannels { get; }
        public bool HasSyncData { get; }
        public RecordedEvent RecordedEvent { get; }
        public Elx.CameraStream Stream { get; }
        public string CameraName { get; }
        public Uri ThumbnailUri { get; }
        public string StartTime { get; }
        public string Duration { get; }
        public Elx.DvrDeviceType DvrDeviceType { get; }
        public string LeftChannelName { get; }
        public string RightChannelName { get; }
        public ReactiveCommand<object> VideoSelection { get; }
        public ReactiveCommand<object> LeftVideoSelection { get; }
        public ReactiveCommand<object> RightVideoSelection { get; }
        public ReactiveCommand<object> AudioSelected { get; }
        public ReactiveCommand<object> LeftAudioSelected { get; }
        public ReactiveCommand<object> RightAudioSelected { get; }
    }
}
