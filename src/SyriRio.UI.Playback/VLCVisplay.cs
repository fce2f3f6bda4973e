/*
 * Mutable struct pairing two integer settings, Hidden and Shown, set together by its constructor.
 */
namespace SyriRio.UI.Playback
{
    public struct VLCVisplay
    {
        public int Hidden { get; set; }
        public int Shown { get; set; }

        public VLCVisplay(int hidden, int shown)
        {
            this.Hidden = hidden;
            this.Shown = shown;
        }
    }
}
