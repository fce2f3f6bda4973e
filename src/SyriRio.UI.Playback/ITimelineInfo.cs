/*
 * Publishes three timeline streams: the current timeline, the timeline for the current selection,
 * and the collapsed timeline.
 */
namespace SyriRio.UI.Playback
{
  using System;
  using System.Reactive.Linq;
  using SyriRio.Sync.Core;

  /// <summary>
  /// <see cref="Sync.Core.Timeline"/>
  /// </summary>
  public interface ITimelineInfo
  {
    IObservable<Timeline> CurrentTimeline { get; }

    IObservable<Timeline> CurrentSelectionTimeline { get; }

    IObservable<Timeline> CurrentCollapsedTimeline { get; }
  }
}
