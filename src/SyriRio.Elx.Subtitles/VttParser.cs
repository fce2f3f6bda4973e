/*
 * Reads a subtitle text file line by line and hands each cue to a callback as its timeframe line
 * and JSON body. A body starts at a line beginning with "{" and runs through the next line
 * beginning with "}", and its timeframe is the last line read before it. The internal callback
 * returns false to stop reading: Parse always continues, while SeekParse passes cues whose start
 * lies in a half-second-shifted window and stops at the first cue starting at or after the
 * window's end.
 */
namespace SyriRio.Elx.Subtitles
{
    using System;
    using System.IO;
    using System.Text;

    public class VttParser : IVttParser
    {
        public void Parse(string fileName, Action<string, string> entryCallback)
        {
            if (entryCallback == null)
                throw new ArgumentNullException("entryCallback", "Must provide a callback");

            InternalParse(fileName, (timeframe, body) =>
            {
                entryCallback.Invoke(timeframe, body);
                return true;
            });
        }

        public void SeekParse(string fileName, TimeSpan from, TimeSpan to, Action<string, string> entryCallback)
        {
            if (entryCallback == null)
                throw new ArgumentNullException("entryCallback", "Must provide a callback");

			// From 10 s and to 20 s select starts in [9.5 s, 19.5 s); a from of zero stays zero.
			TimeSpan offset = TimeSpan.FromMilliseconds(500);
			if (from != TimeSpan.Zero)
			{
				from = from.Subtract(offset);
			}
			to = to.Subtract(offset);

            InternalParse(fileName, (timeframe, body) =>
            {
                var time = TimeSpan.Parse(timeframe.Split(new string[] { " --> " }, StringSplitOptions.RemoveEmptyEntries)[0]);
                if (time >= from && time < to)
                {
                    entryCallback.Invoke(timeframe, body);
                    return true;
                }

                // Stopping at the first start at or past the end relies on cues appearing in
                // ascending time order.
                return time < to;
            });
        }

        private static void InternalParse(string fileName, Func<string, string, bool> entryCallback)
        {
            using (StreamReader reader = File.OpenText(fileName))
            {
                String timeframe = null;
                var builder = new StringBuilder();
                while (reader.Peek() > 0)
                {
                    String current = reader.ReadLine();
                    if (current == null)
                        return;
                    if (current.StartsWith("{"))
                    {
                        do
                        {
                            builder.AppendLine(current);
                            current = reader.ReadLine();
                        } while (current != null && !current.StartsWith("}"));
                        // Adds the closing "}" line, or an empty line when the file ended inside
                        // the body.
                        builder.AppendLine(current);
                        if (!entryCallback.Invoke(timeframe, builder.ToString()))
                            break;
                        builder.Clear();
                    }
                    // Every non-body line replaces the timeframe, so blank lines between cues are
                    // overwritten before the next "{" arrives.
                    timeframe = current;
                }
            }
        }
    }
}
