/*
 * Reads the video resolution and duration of a media file given by name.
 */
using System;

namespace SyriRio.Elx.MediaInfo
{
    public interface IMediaInspector
    {
        VideoResolution GetVideoResolution(string fileName);
        TimeSpan GetVideoDuration(string fileName);
    }
}
