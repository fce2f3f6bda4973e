/*
 * Internal contract that reads a header from a raw byte pointer into a FrameContent.
 */
using SyriRio.Elx.Core;

namespace SyriRio.Elx.Subtitles
{
    internal interface IVoxMetadata
    {
        unsafe void ParseHeader(byte* buffer, FrameContent content);
    }
}
