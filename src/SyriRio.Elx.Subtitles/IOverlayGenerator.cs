/*
 * Contract that turns a source file name into a read-only collection of VttEntry values.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SyriRio.Elx.Core;

namespace SyriRio.Elx.Subtitles
{
    public interface IOverlayGenerator
    {
        IReadOnlyCollection<VttEntry> Create(string sourceFileName);
    }
}
