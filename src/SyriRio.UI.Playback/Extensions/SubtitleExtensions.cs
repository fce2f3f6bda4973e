/*
 * Works out where a stream selection's subtitles are and which format they use. Both public
 * methods first narrow the selection to a non-empty IVideoStreamSelection through
 * GetVideoStreamSelection, and give None or an empty path when that fails. GetSubtitleType then
 * takes the file extension of the subtitle URI's local path and maps it to a SubtitleType.
 */
namespace SyriRio.UI.Playback.Extensions
{
  using System;
  using SuccincT.Options;
  using SyriRio.Elx;
  using SyriRio.Subtitles;

  /// <summary>
  /// <see cref="IStreamSelection" />
  /// </summary>
  public static class SubtitleExtensions
  {
    public static Option<Uri> GetSubtitleUri(this IStreamSelection requestedMedia)
    {
      var videoStreamOption = requestedMedia.GetVideoStreamSelection();

      if (!videoStreamOption.HasValue)
      {
        return Option<Uri>.None();
      }

      // A non-empty video selection can still give None here when it has no subtitle URI.
      return videoStreamOption.Value.SubtitlesUri;
    }

    public static SubtitleType GetSubtitleType(this IStreamSelection requestedMedia)
    {
      var subtitlePath = requestedMedia.GetSubtitlePathString();

      var extension = subtitlePath.GetFileExtension();
      if (string.IsNullOrEmpty(extension))
      {
        // With no extension, a video selection that reports HasSubtitles is treated as SSA.
        // Otherwise control reaches the switch, where a null or empty extension gives None.
        var hasSubtitles = requestedMedia is IVideoStreamSelection videoStreamSelection &&
                           videoStreamSelection.HasSubtitles;

        if (hasSubtitles)
        {
          return SubtitleType.Ssa;
        }
      }

      // Matching ignores case, as the loader does, so ".VTT" gives Vtt.
      switch (extension?.ToLowerInvariant())
      {
        case ".ssa":
        {
          return SubtitleType.Ssa;
        }

        case ".vtt":
        {
          return SubtitleType.Vtt;
        }

        default:
        {
          return SubtitleType.None;
        }
      }
    }

    private static PathString GetSubtitlePathString(this IStreamSelection requestedMedia)
    {
      var videoStreamOption = requestedMedia.GetVideoStreamSelection();

      if (!videoStreamOption.HasValue)
      {
        return PathString.Empty;
      }

      return videoStreamOption.Value.GetSubtitlePathString();
    }

    private static Option<IVideoStreamSelection> GetVideoStreamSelection(this IStreamSelection streamSelection)
    {
      if (!(streamSelection is IVideoStreamSelection videoStreamSelection))
      {
        return Option<IVideoStreamSelection>.None();
      }

      if (videoStreamSelection.IsEmpty())
      {
        return Option<IVideoStreamSelection>.None();
      }

      return Option<IVideoStreamSelection>.Some(videoStreamSelection);
    }

    private static PathString GetSubtitlePathString(this IVideoStreamSelection videoStreamSelection)
    {
      if (videoStreamSelection.IsEmpty())
      {
        return PathString.Empty;
      }

      if (!videoStreamSelection.SubtitlesUri.HasValue)
      {
        return PathString.Empty;
      }

      return new PathString(videoStreamSelection.SubtitlesUri.Value.LocalPath);
    }
  }
}
