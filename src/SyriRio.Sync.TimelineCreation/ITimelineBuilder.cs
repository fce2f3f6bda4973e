using SyriRio.Sync.Core;

namespace SyriRio.Sync.TimelineCreation
{
    /// <summary>
    /// Builds timelines from recorded interval data, or narrows an existing timeline to chosen
    /// streams.
    /// </summary>
    public interface ITimelineBuilder
    {
        /// <summary>
        /// Create a Timeline from the given files.
        /// </summary>
        Timeline Create(TimelineRequest request);

        /// <summary>
        /// Create a Timeline from the given stream names and original Timeline.
        /// </summary>
        Timeline Create(Timeline original, params string[] streamNames);
    }
}
