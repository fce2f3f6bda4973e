/*
 * Contract that reads a stream and returns the generated result as one string.
 */
using System.IO;

namespace SyriRio.Elx.Subtitles
{
    public interface IVttGenerator
    {
        string Create(Stream source);
    }
}
