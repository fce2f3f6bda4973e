namespace SyriRio.Elx.MediaInfo
{
    /// <summary>
    /// Width and height of a video in pixels.
    /// </summary>
    public class VideoResolution
    {
        public VideoResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
