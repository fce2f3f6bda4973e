/*
 * Drives a playback subtitle overlay from an assignable playback-state stream, runtime-info stream
 * and camera role. The selected video stream's subtitle file is parsed through the mediator and
 * cached by URI, which yields VttEntries. Every half second, the entry covering the current
 * playback offset is split into text and flag properties. Visibility requires subtitles shown, a
 * VTT subtitle type and a non-empty entry list. A separate pipeline sets vehicle status indicators
 * from the recorded event matching the stream's Reid.
 */
namespace SyriRio.UI.Playback;

using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MediatR;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Elx.Subtitles;
using Extensions;
using SyriRio.Elx;
using SyriRio.Elx.Enumerations;
using SyriRio.UI.Reactive;

public class SubtitlesOverlayViewModel : ReactiveObject
{
    #region Constructors

    public SubtitlesOverlayViewModel(IMediator mediator, IPlaybackRecordedEventService recordedEventService, IAsyncCache cache)
    {
        _cache = cache;

        // Seeds a single Empty state so the combined pipelines emit before a caller assigns a real
        // stream; WhenAnyObservable moves to any stream assigned later.
        PlaybackStateStream = Observable.Return(PlaybackState.Empty);

        // A missing main event maps to DateTime.MinValue rather than leaving StartTime unset.
        recordedEventService.MainEvent
            .Select(x => x?.StartTime ?? DateTime.MinValue)
            .ApplyUiSchedulers()
            .ToPropertyEx(this, x => x.StartTime);

        // StartWith prepends the default role ahead of WhenAnyValue's own emissions, so
        // CombineLatest has a role paired with the first state.
        var stateRoleInfo = this.WhenAnyObservable(x => x.PlaybackStateStream)
            .CombineLatest(this.WhenAnyValue(x => x.Role).StartWith(default(CameraPlaybackRole)), (state, role) => new { state, role });

        // Selections that are not video streams, or have no stream id, fall back to Reid.Empty.
        var reid = stateRoleInfo.Select(x => (x.state.GetStreamSelectionForRole(x.role) as IVideoStreamSelection)?.StreamId.Reid ?? Reid.Empty);

        var subtitleType = stateRoleInfo
            .ApplyUiSchedulers()
            .Select(x => x.state.GetStreamSelectionForRole(x.role).GetSubtitleType())
            .DistinctUntilChanged();

        // If no event matches the Reid, the null-conditional yields null, which is not Vista, so
        // indicators still show; only a matched Vista device hides them.
        recordedEventService.AllEvents.CombineLatest(reid, (allEvents, reid) => allEvents.FirstOrDefault(x => x.Reid == reid))
            .Select(x => x?.DvrDeviceType != DvrDeviceType.Vista)
            .ApplyUiSchedulers()
            .ToPropertyEx(this, x => x.ShowVehicleStatusIndicators);

        // Throttle waits for the selection to stay unchanged for one second before parsing, so
        // rapid stream switches trigger only one fetch. Null or empty selections are dropped, so
        // VttEntries keeps its last value rather than clearing. Switch drops a fetch for an
        // earlier selection that finishes late.
        stateRoleInfo
            .Select(x => x.state.GetStreamSelectionForRole(x.role) as IVideoStreamSelection)
            .DistinctUntilChanged()
            .Throttle(TimeSpan.FromMilliseconds(1000))
            .Where(videoStreamSelection => videoStreamSelection is not null && !videoStreamSelection.IsEmpty())
            .Select(videoStreamSelection => Observable.FromAsync(() => FetchActiveEntries(mediator, videoStreamSelection)))
            .Switch()
            .ApplyUiSchedulers()
            .ToPropertyEx(this, x => x.VttEntries, Enumerable.Empty<VttEntry>());

        // Shown, VTT type and a non-empty entry list must all hold; losing any one makes IsVisible
        // false.
        stateRoleInfo
            .Select(x => x.state.Subtitles)
            .CombineLatest(this.WhenAnyValue(x => x.VttEntries).Select(x => x.Any()), subtitleType, (subtitles, vttEntriesExist, type) => new { subtitles, type, vttEntriesExist })
            .DistinctUntilChanged()
            .Do(x => this.Log().Debug($"[Subtitle Overlay View] [Subtitle Type] = {x.type.ToString()}, [State] = {x.subtitles.ToString()}"))
            .Select(x => x.subtitles == StreamSubtitles.Shown && x.type == Extensions.SubtitleType.Vtt && x.vttEntriesExist)
            .Do(x => this.Log().Info($"[Subtitle Overlay View] [Shown] = {x}"))
            .ApplyUiSchedulers()
            .ToPropertyEx(this, x => x.IsVisible);

        // Nothing passes while subtitles are not Shown, so the text and flag properties keep their
        // last values. Sample emits the latest combination every 0.5 seconds, and the entry chosen
        // satisfies Start < offset <= Finish. For an entry running from 10s to 15s, offset 10s
        // misses it and 12s or 15s matches. A miss yields a blank VttEntry so the fields clear,
        // and DistinctUntilChanged drops repeats by VttEntry's equality.
        var entries = this.WhenAnyObservable(x => x.PlaybackStateStream).CombineLatest(this.WhenAnyObservable(x => x.PlaybackRuntimeInfoStream), this.WhenAnyValue(x => x.VttEntries), (playbackState, runtimeInfo, entries) => new { playbackState, runtimeInfo, entries })
            .Where(x => x.playbackState.Subtitles == StreamSubtitles.Shown)
            .Sample(TimeSpan.FromSeconds(0.5))
            .Select(x => x.entries.FirstOrDefault(e => e.Start < x.runtimeInfo.VlcOffset && e.Finish >= x.runtimeInfo.VlcOffset))
            .Select(x => x ?? new VttEntry())
            .DistinctUntilChanged()
            .ApplyUiSchedulers();

        // Blank or whitespace fields become null rather than empty text.
        entries.Select(x => x.DateTime.ToNullIfEmptyOrWhiteSpace()).ToPropertyEx(this, x => x.CurrentTime);

        entries.Select(x => x.Officer.ToNullIfEmptyOrWhiteSpace()).ToPropertyEx(this, x => x.Officer);

        entries.Select(x => x.Department.ToNullIfEmptyOrWhiteSpace()).ToPropertyEx(this, x => x.Department);

        entries.Select(x => x.Vehicle.ToNullIfEmptyOrWhiteSpace()).ToPropertyEx(this, x => x.DeviceName);

        entries.Select(x => x.Gps.ToNullIfEmptyOrWhiteSpace()).ToPropertyEx(this, x => x.GpsCoordinates);

        // The speed display string passes through unchanged only when it has non-whitespace
        // content; otherwise the property is null.
        entries.Select(x => x.PatrolSpeedDisplay.ToNullIfEmptyOrWhiteSpace() is not null ? x.PatrolSpeedDisplay : null).ToPropertyEx(this, x => x.PatrolSpeed);

        entries.Select(x => x.RadarSpeedDisplay.ToNullIfEmptyOrWhiteSpace() is not null ? x.RadarSpeedDisplay : null).ToPropertyEx(this, x => x.TargetSpeed);

        entries.Select(x => x.LockSpeedDisplay.ToNullIfEmptyOrWhiteSpace() is not null ? x.LockSpeedDisplay : null).ToPropertyEx(this, x => x.FastLockSpeed);

        // The status flags are copied directly, so a blank fallback entry supplies the type's
        // default values.
        entries.Select(x => x.Brakes).ToPropertyEx(this, x => x.BrakesOn);

        entries.Select(x => x.Mic).ToPropertyEx(this, x => x.MicOn);

        entries.Select(x => x.Siren).ToPropertyEx(this, x => x.SirenOn);

        entries.Select(x => x.Lights).ToPropertyEx(this, x => x.LightsOn);
    }

    /// <summary>
    /// Resolves a selection to its parsed entries and returns an empty sequence when the selection
    /// has no subtitle URI. The result for a given URI string comes from the shared cache. The
    /// parse request is issued on RxApp.TaskpoolScheduler, off the UI scheduler.
    /// </summary>
    private async Task<IEnumerable<VttEntry>> FetchActiveEntries(
        IMediator mediator, 
        IVideoStreamSelection videoStreamSelection)
    {
        if (!videoStreamSelection.SubtitlesUri.HasValue)
            return Enumerable.Empty<VttEntry>();

        var subtitlesUri = videoStreamSelection.SubtitlesUri.Value;
        var value = await _cache.GetOrAdd(subtitlesUri.ToString(), async () => await Observable.Start(() =>
        {
            var request = new ParseSubtitlesFile(videoStreamSelection.SubtitlesUri, videoStreamSelection.StreamUri);
            return mediator.Send(request);
        }, RxApp.TaskpoolScheduler));
        this.Log().Debug($"[FetchActiveEntries] Finished fetching active entries from the cache.");
        return value;
    }

    #endregion

    #region Fields and Properties

    /// <summary>
    /// Shared by every fetch, so switching back to a stream reuses the entries stored under its URI
    /// string.
    /// </summary>
    private readonly IAsyncCache _cache;

    private IObservable<PlaybackRuntimeInfo> _playbackRuntimeInfoStream;
    private IObservable<PlaybackState> _playbackStateStream;
    private CameraPlaybackRole _role;

    /// <summary>
    /// Raising change notification here is what lets WhenAnyObservable in the constructor follow a
    /// newly assigned stream.
    /// </summary>
    [Reactive] public IObservable<PlaybackRuntimeInfo> PlaybackRuntimeInfoStream
    {
        get => _playbackRuntimeInfoStream;
        set => this.RaiseAndSetIfChanged(ref _playbackRuntimeInfoStream, value);
    }
    [Reactive] public IObservable<PlaybackState> PlaybackStateStream
    {
        get => _playbackStateStream;
        set => this.RaiseAndSetIfChanged(ref _playbackStateStream, value);
    }
    [Reactive] public CameraPlaybackRole Role
    {
        get => _role;
        set => this.RaiseAndSetIfChanged(ref _role, value);
    }

    /// <summary>
    /// Starts as an empty sequence, and after that only non-empty selections update it.
    /// </summary>
    [ObservableAsProperty]
    public IEnumerable<VttEntry> VttEntries { get; }
    [ObservableAsProperty]
    public DateTime StartTime { get; }
    [ObservableAsProperty]
    public bool IsVisible { get; }
    [ObservableAsProperty]
    public bool ShowVehicleStatusIndicators { get; }
    [ObservableAsProperty]
    public string CurrentTime { get; }
    [ObservableAsProperty]
    public string Officer { get; }
    [ObservableAsProperty]
    public string Department { get; }
    [ObservableAsProperty]
    public string GpsCoordinates { get; }
    [ObservableAsProperty]
    public string PatrolSpeed { get; }
    [ObservableAsProperty]
    public string TargetSpeed { get; }
    [ObservableAsProperty]
    public string FastLockSpeed { get; }
    [ObservableAsProperty]
    public string DeviceName { get; }
    [ObservableAsProperty]
    public bool BrakesOn { get; }
    [ObservableAsProperty]
    public bool MicOn { get; }
    [ObservableAsProperty]
    public bool SirenOn { get; }
    [ObservableAsProperty]
    public bool LightsOn { get; }
    [ObservableAsProperty]
    public bool ShowStatusIndicators { get; }

    #endregion
}
