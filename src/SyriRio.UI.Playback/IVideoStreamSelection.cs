/*
 * Adds a subtitle flag and an optional subtitle URI to a stream selection, and the two are set
 * separately.
 */
namespace SyriRio.UI.Playback
{
    using System;
    using SuccincT.Options;

    public interface IVideoStreamSelection : IStreamSelection
    {
        bool HasSubtitles { get; }

        Option<Uri> SubtitlesUri { get; }
    }
}
