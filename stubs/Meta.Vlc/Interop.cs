// Stands in for the enums of Meta.Vlc.Interop (libvlc's media state and audio output channel),
// with the values libvlc gives them.
namespace Meta.Vlc.Interop.Media
{
    public enum MediaState
    {
        NothingSpecial = 0,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error
    }
}

namespace Meta.Vlc.Interop.MediaPlayer
{
    public enum AudioOutputChannel
    {
        Error = -1,
        Stereo = 1,
        RStereo,
        Left,
        Right,
        Dolbys
    }
}
