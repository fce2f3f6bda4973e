/*
 * Public entry point that turns a transport stream into the text of a WebVTT subtitle file.
 */
namespace SyriRio.Subtitles
{
    using System.IO;

    public interface IVttGenerator
    {
        string GenerateVttStringFrom(Stream source);
    }
}
