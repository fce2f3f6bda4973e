/*
 * Contract for turning a text reader of cues into parsed subtitle entries.
 */
using System.Collections.Generic;
using System.IO;

namespace SyriRio.Subtitles.Parse
{
    public interface IOverlayGenerator
    {
        IReadOnlyCollection<VttEntry> ParseVttEntries(TextReader source);
    }
}
