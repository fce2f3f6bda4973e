/*
 * Contract for parsing a named file and handing each entry to a callback as a pair of strings;
 * SeekParse also takes a from and a to TimeSpan.
 */
using System;

namespace SyriRio.Elx.Subtitles
{
    public interface IVttParser
    {
        void Parse(string fileName, Action<string, string> entryCallback);
        void SeekParse(string fileName, TimeSpan from, TimeSpan to, Action<string, string> entryCallback);
    }
}
