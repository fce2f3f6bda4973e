/*
 * Renders one FrameContent as a cue: the timeframe line followed by a JSON object whose values are
 * all quoted strings, which VttParser later collects between its "{" and "}" lines and
 * OverlayGenerator deserializes into VttEntry. Booleans are written in their ToString form, and
 * values are inserted as they are, without escaping.
 */
using System;
using System.Text;

namespace SyriRio.Elx.Subtitles
{
    public class FrameGenerator
    {
		public string TransformText(FrameContent context)
        {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(context.Timeframe);
			sb.AppendLine("{");
			sb.AppendFormat("    \"eventDate\": \"{0}\",\n", context.DateTime);
			sb.AppendFormat("    \"gpsCoordinates\": \"{0}\",\n", context.Gps);
			sb.AppendFormat("    \"patrolSpeed\": \"{0}\",\n", context.PatrolSpeed);
			// Radar and fast-lock members appear only for frames with radar data, so readers must
			// treat them as optional.
			if (context.HasRadar)
            {
				sb.AppendFormat("    \"radarSpeed\": \"{0}\",\n", context.RadarSpeed);
				sb.AppendFormat("    \"fastLockSpeed\": \"{0}\",\n", context.FastLockSpeed);
			}
			sb.AppendFormat("    \"speedUnit\": \"{0}\",\n", context.SpeedUnit);
			sb.AppendFormat("    \"department\": \"{0}\",\n", context.DepartmentName);
			sb.AppendFormat("    \"officer\": \"{0}\",\n", context.OfficerName);
			sb.AppendFormat("    \"vehicle\": \"{0}\",\n", context.Vehicle);
			sb.AppendFormat("    \"aux\": \"{0}\",\n", context.Aux);
			sb.AppendFormat("    \"bookmark\": \"{0}\",\n", context.Bookmark);
			sb.AppendFormat("    \"crash\": \"{0}\",\n", context.CrashDetect);
			sb.AppendFormat("    \"siren\": \"{0}\",\n", context.Siren);
			sb.AppendFormat("    \"mic\": \"{0}\",\n", context.Mic);
			sb.AppendFormat("    \"brakes\": \"{0}\",\n", context.Brakes);
			// The last member carries no trailing comma, keeping the object valid JSON.
			sb.AppendFormat("    \"lights\": \"{0}\"\n", context.Lights);
			sb.AppendLine("}");
			return sb.ToString();
		}
    }
}
