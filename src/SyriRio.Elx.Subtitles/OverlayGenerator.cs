/*
 * Turns a previously written subtitle file back into VttEntry objects: the parser hands over each
 * timeframe line and JSON body, the body is deserialized, and the timeframe is reparsed into Start
 * and Finish plus a comma-separated display form.
 */
namespace SyriRio.Elx.Subtitles
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class OverlayGenerator : IOverlayGenerator
    {
        private readonly IVttParser _parser;

        public OverlayGenerator(IVttParser parser)
        {
            _parser = parser;
        }

        public IReadOnlyCollection<VttEntry> Create(string sourceFileName)
        {
            var entries = new List<VttEntry>();

            _parser.Parse(sourceFileName, (timeFrame, value) =>
            {
                var entry = JsonConvert.DeserializeObject<VttEntry>(value);
                // "00:00:01.500 --> 00:00:02.000" splits into 1.5 s and 2 s and becomes
                // "0:00:01.50,0:00:02.00"; the format keeps hundredths only.
                var timeFrames = timeFrame.Split(new[] { " --> " }, StringSplitOptions.RemoveEmptyEntries);
                var from = TimeSpan.Parse(timeFrames[0]);
                var to = TimeSpan.Parse(timeFrames[1]);
                entry.Timeframe = string.Format("{0:h\\:mm\\:ss\\.ff},{1:h\\:mm\\:ss\\.ff}",
                    from, to);
                entry.Start = from;
                entry.Finish = to;

                entries.Add(entry);
            });
            

            return entries.AsReadOnly();
        }
    }
}
