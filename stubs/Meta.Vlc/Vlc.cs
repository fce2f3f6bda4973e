// Stands in for Meta.Vlc (the managed libvlc wrapper). No libvlc is loaded here: LoadLibVlc finds
// nothing to load, and a parsed media has no tracks. VlcMediaPlayer keeps the subtitle files it is
// given as tracks and which one is selected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meta.Vlc.Interop.Media;

namespace Meta.Vlc
{
    public static class LibVlcManager
    {
        public static void LoadLibVlc(string libVlcDirectory)
        {
        }
    }

    public class ObjectEventArgs<T> : EventArgs
    {
        public ObjectEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class Vlc
    {
        public Vlc(string[] arguments)
        {
        }

        public VlcMedia CreateMediaFromLocation(string location)
        {
            return new VlcMedia();
        }
    }

    public class VlcMedia : IDisposable
    {
        public void Parse()
        {
        }

        public void Dispose()
        {
        }

        public IEnumerable<MediaTrack> GetTracks()
        {
            return Enumerable.Empty<MediaTrack>();
        }
    }

    public class MediaTrack
    {
    }

    public class SubtitleTrack : MediaTrack
    {
    }

    public class TrackDescription
    {
        public TrackDescription(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    public class TrackDescriptionList : List<TrackDescription>, IDisposable
    {
        public void Dispose()
        {
            Clear();
        }
    }

    public class VlcMediaPlayer
    {
        /// <summary>
        /// Track -1 means no subtitle, as in libvlc; loaded files get ids from 1 up.
        /// </summary>
        readonly List<string> _subtitleFiles = new List<string>();

        public event EventHandler<ObjectEventArgs<MediaState>> EndReached;

        public int Subtitle { get; private set; } = -1;

        public bool SetSubtitleFile(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            _subtitleFiles.Add(path);
            return true;
        }

        public TrackDescriptionList SubtitleTrackDescriptions
        {
            get
            {
                var list = new TrackDescriptionList { new TrackDescription(-1) };
                list.AddRange(_subtitleFiles.Select((file, index) => new TrackDescription(index + 1)));
                return list;
            }
        }

        /// <summary>
        /// 0 when the id is a known track, -1 otherwise.
        /// </summary>
        public int SetSubtitle(int id)
        {
            if (id != -1 && (id < 1 || id > _subtitleFiles.Count))
            {
                return -1;
            }
            Subtitle = id;
            return 0;
        }
    }
}
