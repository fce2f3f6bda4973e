/*
 * Runs cue text through the parser, deserializes each cue body as JSON into an entry, and stamps
 * it with parsed start and finish times plus a formatted timeframe string. Entries are collected
 * in the order cues are read and returned as a read-only view.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SyriRio.Subtitles.Parse
{
    public class OverlayGenerator : IOverlayGenerator
    {
        private readonly VttParser _parser;

        public OverlayGenerator()
        {
            _parser = new VttParser();
        }

        public IReadOnlyCollection<VttEntry> ParseVttEntries(TextReader source)
        {
            var entries = new List<VttEntry>();

            _parser.Parse(source, (timeFrame, value) =>
            {
                var entry = JsonConvert.DeserializeObject<VttEntry>(value);
                // The timing line must have both sides of " --> ", e.g. "00:00:01.000 -->
                // 00:00:02.500" gives start 1s and finish 2.5s.
                var fromTo = timeFrame.Split(new[] {" --> "}, System.StringSplitOptions.RemoveEmptyEntries);

                var start = System.TimeSpan.Parse(fromTo[0]);
                var finish = System.TimeSpan.Parse(fromTo[1]);

                // Hours are unpadded and fractions cut to hundredths, so 1s to 2.5s becomes
                // "0:00:01.00,0:00:02.50".
                entry.Timeframe = $"{start:h\\:mm\\:ss\\.ff},{finish:h\\:mm\\:ss\\.ff}";
                entry.Start = start;
                entry.Finish = finish;

                entries.Add(entry);
            });

            return entries.AsReadOnly();
        }
    }
}
