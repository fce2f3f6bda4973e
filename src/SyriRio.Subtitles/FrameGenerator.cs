/*
 * Renders one FrameContent as the text of a WebVTT cue: the timing line, then a brace-wrapped
 * block of quoted "name": "value" pairs, one per line.
 */
namespace SyriRio.Subtitles
{
    using System.Text;

    internal class FrameGenerator
    {
        /// <summary>
        /// Every value, booleans included, is written inside quotes, so Aux true appears as "aux":
        /// "True". The radar lines appear only when HasRadar is true, and the final lights line
        /// carries no trailing comma because it is the last pair before the closing brace.
        /// </summary>
        public string TransformText(FrameContent context)
        {
            StringBuilder builder = new StringBuilder();

            // The timing line and braces end with AppendLine's Environment.NewLine while each pair
            // ends with "\n"; the blank line that ends the cue is appended by VttGenerator.
            builder.AppendLine(context.Timeframe);
            builder.AppendLine("{");

            builder.AppendFormat("    \"eventDate\": \"{0}\",\n", context.DateTime);
            builder.AppendFormat("    \"gpsCoordinates\": \"{0}\",\n", context.Gps);
            builder.AppendFormat("    \"patrolSpeed\": \"{0}\",\n", context.PatrolSpeed);
            if (context.HasRadar)
            {
                builder.AppendFormat("    \"radarSpeed\": \"{0}\",\n", context.RadarSpeed);
                builder.AppendFormat("    \"fastLockSpeed\": \"{0}\",\n", context.FastLockSpeed);
            }
            builder.AppendFormat("    \"speedUnit\": \"{0}\",\n", context.SpeedUnit);
            builder.AppendFormat("    \"department\": \"{0}\",\n", context.DepartmentName);
            builder.AppendFormat("    \"officer\": \"{0}\",\n", context.OfficerName);
            builder.AppendFormat("    \"vehicle\": \"{0}\",\n", context.Vehicle);
            builder.AppendFormat("    \"aux\": \"{0}\",\n", context.Aux);
            builder.AppendFormat("    \"bookmark\": \"{0}\",\n", context.Bookmark);
            builder.AppendFormat("    \"crash\": \"{0}\",\n", context.CrashDetect);
            builder.AppendFormat("    \"siren\": \"{0}\",\n", context.Siren);
            builder.AppendFormat("    \"mic\": \"{0}\",\n", context.Mic);
            builder.AppendFormat("    \"brakes\": \"{0}\",\n", context.Brakes);
            builder.AppendFormat("    \"lights\": \"{0}\"\n", context.Lights);
        
            builder.AppendLine("}");

            return builder.ToString();
        }
    }
}
