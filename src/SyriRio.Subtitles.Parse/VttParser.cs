/*
 * Scans cue text line by line, treating each block from a line starting with "{" through the next
 * line starting with "}" as a cue body. Each body is paired with the line read just before it as
 * its timing line. Both public methods wrap the private scanner in a callback that returns whether
 * to continue. Parse accepts every cue, while SeekParse delivers only cues whose start falls in a
 * shifted window and stops at the first cue that starts at or after the window's end.
 */
using System;
using System.IO;

namespace SyriRio.Subtitles.Parse
{
    public class VttParser
    {
        public void Parse(TextReader source, Action<string, string> entryCallback)
        {
            if (entryCallback == null)
            {
                throw new ArgumentNullException(nameof(entryCallback), @"Must provide a callback");
            }

            InternalParse(source, (timeframe, body) =>
            {
                entryCallback(timeframe, body);
                // Returning true keeps the scan going until input ends.
                return true;
            });
        }

        public void SeekParse(TextReader source, System.TimeSpan from, System.TimeSpan to, Action<string, string> entryCallback)
        {
            if (entryCallback == null)
            {
                throw new ArgumentNullException(nameof(entryCallback), @"Must provide a callback");
            }

            // The window is moved back by half a second, e.g. from 10s to 20s becomes 9.5s to
            // 19.5s. A zero start is not moved, so it never goes negative.
            System.TimeSpan offset = System.TimeSpan.FromMilliseconds(500);
            if (from != System.TimeSpan.Zero)
            {
                from = from.Subtract(offset);
            }

            to = to.Subtract(offset);

            InternalParse(source, (timeframe, body) =>
            {
                var fromTo = timeframe.Split(new[] { " --> " }, System.StringSplitOptions.RemoveEmptyEntries);
                var currTime = System.TimeSpan.Parse(fromTo[0]);

                // For window 9.5s to 19.5s, a cue starting at 5s is skipped but scanning
                // continues, 12s is delivered, and 19.5s returns false and ends the scan. Stopping
                // this way assumes cues come in ascending start order.
                if (currTime >= from && currTime < to)
                {
                    entryCallback(timeframe, body);
                    return true;
                }

                return currTime < to;
            });
        }

        private static void InternalParse(TextReader source, Func<string, string, bool> entryCallback)
        {
            string vttTime = null;
            var sb = new System.Text.StringBuilder();

            // Peek gives -1 at end of input, which ends the loop.
            while (source.Peek() > 0)
            {
                var currentLine = source.ReadLine();
                if (currentLine == null)
                {
                    break;
                }

                // The body keeps its braces and line breaks so it can be read as JSON. If input
                // ends before a closing line, the null appends only a line break and the partial
                // body is still reported.
                if (currentLine.StartsWith("{"))
                {
                    do
                    {
                        sb.AppendLine(currentLine);
                        currentLine = source.ReadLine();
                    } while (currentLine != null && !currentLine.StartsWith("}"));
                    sb.AppendLine(currentLine);

                    if (!entryCallback(vttTime, sb.ToString()))
                    {
                        return;
                    }

                    // Cleared only after the callback, so the string passed is complete and the
                    // next body starts empty.
                    sb.Clear();
                }

                // Every non-body line is remembered, so the line directly above an opening brace
                // becomes that cue's timing line.
                vttTime = currentLine;
            }
        }
    }
}
