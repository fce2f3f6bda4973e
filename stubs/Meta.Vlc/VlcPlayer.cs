// Stands in for Meta.Vlc.Wpf.VlcPlayer (the VLC video control). Nothing is decoded or drawn: it
// keeps its media, state, time, position, length, volume and rate, raises StateChanged when Play,
// Stop or PauseOrResume change the state and TimeChanged/PositionChanged when those are set, and
// its picture is a blank frame while media is loaded.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meta.Vlc.Interop.MediaPlayer;
using MediaState = Meta.Vlc.Interop.Media.MediaState;

namespace Meta.Vlc.Wpf
{
    public enum EndBehavior
    {
        Nothing,
        Stop,
        Repeat
    }

    public class VlcPlayer : Control, IDisposable
    {
        MediaState _state = MediaState.NothingSpecial;
        string _media;
        TimeSpan _time;
        float _position;

        /// <summary>
        /// The dispatcher argument is ignored in this stub; nothing is decoded, so no frames are
        /// handed to a display thread.
        /// </summary>
        public VlcPlayer(Dispatcher displayThreadDispatcher)
        {
            VlcMediaPlayer = new VlcMediaPlayer();
        }

        public event EventHandler PositionChanged;
        public event EventHandler TimeChanged;
        public event EventHandler LengthChanged;
        public event EventHandler<ObjectEventArgs<MediaState>> StateChanged;

        public VlcMediaPlayer VlcMediaPlayer { get; }
        public TimeSpan Length { get; private set; }
        public AudioOutputChannel AudioOutputChannel { get; set; } = AudioOutputChannel.Stereo;
        public int Volume { get; set; } = 100;
        public float Rate { get; set; } = 1;
        /// <summary>
        /// EndBehavior is only stored here: nothing plays, so no end is ever reached and Stop or
        /// Repeat never takes effect.
        /// </summary>
        public EndBehavior EndBehavior { get; set; }
        public BitmapSource VideoSource { get; private set; }

        public TimeSpan Time
        {
            get => _time;
            set
            {
                _time = value;
                TimeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public float Position
        {
            get => _position;
            set
            {
                _position = value;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void LoadMedia(string uri)
        {
            _media = uri;
            // VideoSource is a fixed 1x1 image that never changes, whereas the real player draws
            // each decoded frame into it.
            VideoSource = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgr24, null, new byte[3], 3);
            // Length stays zero in this stub; the real player reports the media's duration.
            Length = TimeSpan.Zero;
            LengthChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Play()
        {
            if (_media != null)
            {
                SetState(MediaState.Playing);
            }
        }

        public void Stop()
        {
            if (_media != null)
            {
                SetState(MediaState.Stopped);
                Time = TimeSpan.Zero;
                Position = 0;
            }
        }

        public void PauseOrResume()
        {
            if (_state == MediaState.Playing)
            {
                SetState(MediaState.Paused);
            }
            else if (_state == MediaState.Paused)
            {
                SetState(MediaState.Playing);
            }
        }

        void SetState(MediaState state)
        {
            if (_state == state)
            {
                return;
            }
            _state = state;
            StateChanged?.Invoke(this, new ObjectEventArgs<MediaState>(state));
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _media = null;
                VideoSource = null;
            }
        }
    }
}
