/*
 * Maps a recording-event XML document onto objects for XmlSerializer. RecordingEvent is the root
 * and holds an optional event group of devices, linked event ids, officer and department info, a
 * tag list, and video streams whose files carry tick ranges in their names. Nullable numbers and
 * flags, the DVR model, the USB video mode and the department Guid each have a string or int twin
 * that the serializer reads and writes, while the typed property is marked XmlIgnore. The
 * StringExtensions helpers do the parsing and formatting for those twins. Most types keep
 * attributes that map to no member in UnknownXmlAttributes, so they survive a read-then-write, and
 * durations are derived from tick counts assuming two ticks per second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SyriRio.Dvr.Event.Xml
{
    /// <summary>
    /// Root of a recording-event document; the serializer uses the XML-named properties, and the
    /// XmlIgnore properties are the typed views that code uses.
    /// </summary>
    [XmlRoot("recording-event")]
    public class RecordingEvent
    {
        /// <summary>
        /// The backing fields hold the values exactly as set; conversion to UTC happens only in the
        /// getters, and the StopTime getter may replace _stopTime with a time derived from ticks.
        /// </summary>
        private DateTime _startTime;
        private DateTime _stopTime;

        [XmlAttribute("reid")]
        public string Id { get; set; }

        [XmlAttribute("start-tick")]
        public long StartTick { get; set; }

        [XmlAttribute("stop-tick")]
        public long StopTick { get; set; }

        [XmlAttribute("state")]
        public string State { get; set; }

        [XmlIgnore]
        public bool? TagsComplete { get; set; }

        /// <summary>
        /// A missing attribute leaves TagsComplete null and empty text also sets null; other text
        /// goes through bool.Parse, so "true" or "FALSE" work but "1" or "yes" throw
        /// FormatException. The value is written back as "True" or "False".
        /// </summary>
        [XmlAttribute("tagsComplete")]
        public string TagsCompleteStr
        {
            get => TagsComplete.NullableAsString();
            set => value.ParseValue( x => this.TagsComplete = x, bool.Parse);
        }

        [XmlIgnore]
        public bool? TagsLocked { get; set; }

        /// <summary>
        /// Same twin pattern as TagsCompleteStr, applied to TagsLocked.
        /// </summary>
        [XmlAttribute("tagsLocked")]
        public string TagsLockedStr
        {
            get => TagsLocked.NullableAsString();
            set => value.ParseValue(x => this.TagsLocked = x, bool.Parse );
        }

        [XmlIgnore]
        public bool? ForcedRoutine { get; set; }

        [XmlAttribute("forcedRoutine")]
        public string ForcedRoutineStr
        {
            get => ForcedRoutine.NullableAsString();
            set => value.ParseValue(x => this.ForcedRoutine = x, bool.Parse);
        }

        [XmlAttribute("actualStreamState")]
        public string ActualStreamState { get; set; }

        [XmlAttribute("desiredStreamState")]
        public string DesiredStreamState { get; set; }
        
        /// <summary>
        /// Defaults to NoEncryption (1), which is written when nothing sets the value.
        /// </summary>
        [XmlIgnore]
        public UsbEncryptionMode NonplayableUsbVideo { get; set; } = UsbEncryptionMode.NoEncryption;

        /// <summary>
        /// The XML carries the enum's underlying number, and the setter casts any integer straight
        /// to UsbEncryptionMode.
        /// </summary>
        [XmlAttribute("NonplayableUSBVideo")]
        public int NonplayableUsbVideoInt
        {
            get => (int)NonplayableUsbVideo;
            set => NonplayableUsbVideo = (UsbEncryptionMode)value;
        }

        /// <summary>
        /// A value whose Kind is Local or Unspecified is treated as local time and shifted to UTC;
        /// a value already Utc is returned unchanged.
        /// </summary>
        [XmlAttribute("start-time")]
        public DateTime StartTime
        {
            get => _startTime.ToUniversalTime();
            set => _startTime = value;
        }

        /// <summary>
        /// The getter passes both raw times to GetRecordingStop, which may compute the stop from
        /// ticks, and then converts the result to UTC like StartTime.
        /// </summary>
        [XmlAttribute("stop-time")]
        public DateTime StopTime
        {
            get => GetRecordingStop(this._startTime, this._stopTime).ToUniversalTime();
            set => _stopTime = value;
        }

        /// <summary>
        /// Defaults to Ferrari, which DvrTypeStr writes as "4re".
        /// </summary>
        [XmlIgnore]
        public DvrType DvrType { get; set; } = DvrType.Ferrari;

        [XmlAttribute("dvr")]
        public string DvrTypeStr
        {
            // Ferrari, and any numeric value not named in DvrType, falls to the default branch and
            // is written as "4re".
            get
            {
                switch (DvrType)
                {
                    case DvrType.Vista:
                        return "vista";
                    case DvrType.V300:
                        return "v300";
                    case DvrType.M500:
                        return "m500";
                    case DvrType.V700:
                        return "v700";
                    case DvrType.M200:
                        return "m200";
                    case DvrType.Mjay:
                        return "mjay";
                    default:
                        return "4re";
                }
            }
            // Matching is case-insensitive; any text not in the list, "4re" included, maps to
            // Ferrari, so "4re" round-trips.
            set
            {
                if (value.Equals("vista", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.Vista;
                else if (value.Equals("v300", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.V300;
                else if (value.Equals("m500", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.M500;
                else if (value.Equals("v700", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.V700;
                else if (value.Equals("m200", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.M200;
                else if (value.Equals("mjay", StringComparison.InvariantCultureIgnoreCase))
                    DvrType = DvrType.Mjay;
                else
                    DvrType = DvrType.Ferrari;
            }
        }

        /// <summary>
        /// Part, PartNumber and TotalParts start at 1 and keep that value when their attribute is
        /// absent, because the serializer then never calls the string setter; an attribute that is
        /// present but empty sets them to null.
        /// </summary>
        [XmlIgnore]
        public int? Part { get; set; } = 1;

        [XmlAttribute("part")]
        public string PartStr
        {
            get => Part.NullableAsString();
            set => value.ParseValue( x => this.Part = x, int.Parse );
        }

        [XmlIgnore]
        public int? PartNumber { get; set; } = 1;

        [XmlAttribute("partNumber")]
        public string PartNumberStr
        {
            get => PartNumber.NullableAsString();
            set => value.ParseValue( x => this.PartNumber = x, int.Parse);
        }
        
        [XmlIgnore]
        public int? TotalParts { get; set; } = 1;

        [XmlAttribute("totalParts")]
        public string TotalPartsStr
        {
            get => TotalParts.NullableAsString();
            set => value.ParseValue(x => this.TotalParts = x, int.Parse);
        }

        [XmlElement("eventGroup")]
        public EventGroup EventGroup { get; set; }

        /// <summary>
        /// Defaults to empty rather than null, so a groupid attribute is written even when no group
        /// is set.
        /// </summary>
        [XmlAttribute("groupid")]
        public string GroupId { get; set; } = string.Empty;

        [XmlElement("info")]
        public Info Info { get; set; }

        // Maintain order of elements as below for validating schema
        [XmlElement("etl")]
        public EventTagList EventTagList { get; set; } = new EventTagList();

        [XmlElement("video")]
        public Video Video { get; set; }

        [XmlElement("links")]
        public EventLinkList EventLinks { get; set; }

        /// <summary>
        /// Collects each attribute on recording-event that no property maps and writes it back on
        /// serialization.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }

        /// <summary>
        /// Add the reid if doesn't exist.
        /// Create EventLinkList if null.
        /// </summary>
        /// <param name="reid"></param>
        public void AddLink(string reid)
        {
            // The list is created lazily, and RemoveLink sets it back to null once it is empty, so
            // a links element is present only while it has entries.
            if (EventLinks == null)
                EventLinks = new EventLinkList();

            // The duplicate check uses AreReidEqual, so "ABC" and "abc" count as one link and the
            // spelling added first is kept.
            if (EventLinks.Items.All(i => !AreReidEqual(i.RecordingEventId, reid)))
                EventLinks.Items.Add(new EventLink () { RecordingEventId = reid } );
        }

        /// <summary>
        /// Remove the link to other recording event
        /// </summary>
        /// <param name="reid"></param>
        public void RemoveLink(string reid)
        {
            if (EventLinks == null)
                return;

            // Removes every matching entry, not just the first.
            EventLinks.Items.RemoveAll(x => AreReidEqual(x.RecordingEventId, reid));

            // remove/nullify the element if it's empty
            if (!EventLinks.Items.Any())
                EventLinks = null;
        }

        /// <summary>
        /// Compares Rei values
        /// </summary>
        /// <param name="reid1"></param>
        /// <param name="reid2"></param>
        /// <returns></returns>
        public bool AreReidEqual(string reid1, string reid2)
        {
            // Uses invariant culture and ignores case; two null ids compare equal, and null never
            // equals a non-null id.
            return string.Equals(reid1, reid2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Chooses between the stored stop time and one computed from the tick range. Shift binds
        /// looser than + and -, so with StartTick 10 and StopTick 19 the result is (19 + 1 - 10)
        /// &gt;&gt; 1 = 5, giving start plus 5 seconds.
        /// </summary>
        internal DateTime GetRecordingStop(DateTime start, DateTime stop)
        {
            // Stop times later than this cutoff are used as given; any at or before it, including
            // the unset DateTime.MinValue, are replaced by the tick-derived time.
            var cutoff = new DateTime(2005, 10, 1);

            // To support legacy data stop-time where StopTick parsing is not reliable
            if (stop > cutoff)
                return stop;

            // To handle StopTick returning 0 for legacy data
            // Assumes half-second ticks
            long seconds = StopTick + 1 - StartTick >> 1;

            // start here is the raw _startTime, not the UTC StartTime; the StopTime getter
            // converts the sum to UTC afterwards.
            return start.AddSeconds(seconds);
        }
    }

    /// <summary>
    /// One entry of the links element, referring to another recording event by its reid; AddLink
    /// and RemoveLink maintain these entries.
    /// </summary>
    public class EventLink
    {
        [XmlAttribute("reid")]
        public string RecordingEventId { get; set; }
    }

    public class Info
    {
        /// <summary>
        /// VehicleId starts empty rather than null, so a vehicle element is written even when it is
        /// unset.
        /// </summary>
        public Info()
        {
            VehicleId = string.Empty;
        }

        [XmlElement("officer")]
        public Officer Officer { get; set; }

        [XmlIgnore]
        public Guid DepartmentId { get; set; }

        /// <summary>
        /// Guid.Empty produces no dept element at all. On reading, empty or unparsable text becomes
        /// Guid.Empty without throwing, through the TryParse overload of ParseValue.
        /// </summary>
        [XmlElement("dept")]
        public string DepartmentIdStr
        {
            get => DepartmentId == Guid.Empty ? null : DepartmentId.ToString();
            set => value.ParseValue(x => this.DepartmentId = x);
        }

        [XmlElement("vehicle")]
        public string VehicleId { get; set; }

        /// <summary>
        /// Purge protection.
        /// </summary>
        [XmlElement("protected")]
        public bool IsPurgeProtected { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    /// <summary>
    /// The id is an attribute and the name is the element's text, as in &lt;officer
    /// id="7"&gt;text&lt;/officer&gt;.
    /// </summary>
    public class Officer
    {
        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlText]
        public string Name { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    /// <summary>
    /// One tag: the field label in the fld attribute and the answer as the element's text.
    /// </summary>
    public class EventTagItem
    {
        [XmlAttribute("fld")]
        public string FieldLabel { get; set; }

        [XmlText]
        public string Answer { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public class Video
    {
        /// <summary>
        /// HashType stays "md5" when the document has no hashType attribute, and it is written out
        /// either way.
        /// </summary>
        public Video()
        {
            HashType = "md5";
        }

        [XmlAttribute("hashType")]
        public string HashType { get; set; }

        [XmlElement("metadata")]
        public Metadata Metadata { get; set; }

        /// <summary>
        /// Streams are wrapped: one streams element that contains a stream element per entry.
        /// </summary>
        [XmlArray("streams")]
        [XmlArrayItem("stream")]
        public List<Stream> Streams { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public class Metadata
    {
        public Metadata()
        {
            // Empty rather than null, so the hashCode attribute is always written.
            HashCode = string.Empty;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("hashCode")]
        public string HashCode { get; set; }
        [XmlAnyAttribute]

        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public class Stream
    {
        /// <summary>
        /// Files starts empty, so GetDuration on a stream with no file elements returns zero.
        /// </summary>
        public Stream()
        {
            Files = new List<File>();
        }

        [XmlAttribute("num")]
        public int Number { get; set; }  // Stream number

        [XmlAttribute("start-tick")]
        public long StartTick { get; set; }

        [XmlAttribute("stop-tick")]
        public long StopTick { get; set; }

        [XmlAttribute("audio-left")]
        public string AudioLeft { get; set; }

        [XmlAttribute("audio-right")]
        public string AudioRight { get; set; }

        /// <summary>
        /// Files are direct file children of stream, with no wrapper element, unlike Streams in
        /// Video.
        /// </summary>
        [XmlElement("file")]
        public List<File> Files { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }

        /// <summary>
        /// This class has no recording stop in it.  It only has the "file" elements which contain
        /// both start and stop ticks of each file.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetDuration()
        {
            // Assumes half-second ticks
            var ticks = Files.Select(file => file.Name).Select(StringExtensions.ParseTicks).Sum( videoTicks => videoTicks.StopTick - videoTicks.StartTick );

            // The duration comes from the tick range in each file's name through ParseTicks, not
            // from the stream's own StartTick and StopTick. ticks is an int, so halving truncates:
            // files tick100-tick160 and tick200-tick241 sum to 60 + 41 = 101 ticks, which gives 50
            // seconds, not 50.5.
            var seconds = ticks / 2;  

            return TimeSpan.FromSeconds(seconds);
        }
    }

    public class File
    {
        public File()
        {
            HashCode = string.Empty;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlIgnore]
        public int? Source { get; set; }

        /// <summary>
        /// An absent src attribute leaves Source null and empty text sets null; other text goes
        /// through int.Parse, which throws FormatException on non-integers.
        /// </summary>
        [XmlAttribute("src")]
        public string SourceStr
        {
            get => Source.NullableAsString();
            set => value.ParseValue(x => this.Source = x, int.Parse);
        }

        [XmlAttribute("hashCode")]
        public string HashCode { get; set; }

        [XmlIgnore]
        public long? StartOffset { get; set; }

        /// <summary>
        /// The offsets use long.Parse, so values beyond the int range are accepted; null and empty
        /// text are handled the same way as in SourceStr.
        /// </summary>
        [XmlAttribute("start-offset")]
        public string StartOffsetStr
        {
            get => StartOffset.NullableAsString();
            set => value.ParseValue(x => this.StartOffset = x, long.Parse);
        }

        [XmlIgnore]
        public long? StopOffset { get; set; }

        [XmlAttribute("stop-offset")]
        public string StopOffsetStr
        {
            get => StopOffset.NullableAsString();
            set => value.ParseValue(x => this.StopOffset = x, long.Parse);
        }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    /// <summary>
    /// Groups devices as repeated device elements directly under eventGroup, each listing event
    /// reids.
    /// </summary>
    public class EventGroup
    {
        public EventGroup()
        {
            Devices = new List<Device>();
        }

        [XmlElement("device")]
        public List<Device> Devices { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public class Device
    {
        public Device()
        {
            Vehicle = string.Empty;
            Events = new List<Event>();
        }

        /// <summary>
        /// The raw dvr text is kept as a string; unlike RecordingEvent.DvrTypeStr it is not mapped
        /// to DvrType.
        /// </summary>
        [XmlAttribute("dvr")]
        public string Source { get; set; }

        [XmlAttribute("vehicle")]
        public string Vehicle { get; set; }

        [XmlAttribute("eventCreated")]
        public string EventCreated { get; set; }

        [XmlElement("event")]
        public List<Event> Events { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public class Event
    {
        [XmlAttribute("reid")]
        public string Reid { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Null or empty text sets the nullable to null; otherwise the result of parseFunc is set,
        /// and any exception it throws propagates, so with XmlSerializer the deserialization fails.
        /// </summary>
        public static void ParseValue<T>( this string Value, Action<T?> setter, Func<string, T> parseFunc  ) where T : struct   // nullable primitives cannot be used as generic constraints
        {
            if (string.IsNullOrEmpty(Value))
                setter(null);
            else
                setter(parseFunc(Value));
        }

        /// <summary>
        /// Guid variant with a caller-supplied parser: null or empty text gives Guid.Empty, and
        /// other text is parsed and may throw.
        /// </summary>
        public static void ParseValue( this string Value, Action<Guid> setter, Func<string, Guid> parseFunc)
        {
            if (string.IsNullOrEmpty(Value))
                setter(Guid.Empty);
            else
                setter(parseFunc(Value));
        }

        /// <summary>
        /// Guid variant used by Info.DepartmentIdStr: bad text does not throw, and any text that
        /// Guid.TryParse rejects becomes Guid.Empty.
        /// </summary>
        public static void ParseValue(this string Value, Action<Guid> setter)
        {
            if (string.IsNullOrEmpty(Value) || !Guid.TryParse(Value, out Guid result) )
                setter(Guid.Empty);
            else
                setter(result);
        }

        /// <summary>
        /// Will return the underlying type when not empty, otherwise returns null.
        /// When serializing to XML, if the value returned is null, the entire element and/or attribute will not be serialized.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static string NullableAsString<T>( this T? Value ) where T : struct   // nullable primitives cannot be used as generic constraints
        {
            // bool values format as "True" or "False", which bool.Parse reads back; numbers use
            // their own ToString.
            return Value.HasValue ? Value.Value.ToString() : null;
        }

        /// <summary>
        /// Parse Video ticks from video file name
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static VideoTicks ParseTicks( this string value )
        {
            var result = new VideoTicks();
            // The pattern is anchored at the start of the name, ignores case and captures the
            // digits after "tick" and after "-tick", so "tick120-tick360.mp4" gives StartTick 120
            // and StopTick 360.
            var regex = new System.Text.RegularExpressions.Regex(@"^tick([\d]*)-tick([\d]*)", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match match = regex.Match(value);
            if (match.Groups.Count < 3)
                return result;

            // int.Parse limits each tick to the int range; a larger number throws
            // OverflowException.
            result.StartTick = int.Parse(match.Groups[1].Value);
            result.StopTick = int.Parse(match.Groups[2].Value);

            return result;
        }

        /// <summary>
        /// Both ticks stay 0 unless ParseTicks sets them.
        /// </summary>
        public class VideoTicks
        {
            public int StartTick { get; set; }

            public int StopTick { get; set; }
        }
    }

    /// <summary>
    /// The values are not consecutive; RecordingEvent writes the model as text through DvrTypeStr,
    /// not as these numbers.
    /// </summary>
    public enum DvrType
    {
        Ferrari = 0,
        Vista = 1,
        V300 = 4,
        M500 = 10,
        V700 = 12,
        M200 = 16,
        Mjay = 17,
    }

    /// <summary>
    /// Unlike DvrType, these numbers are what the NonplayableUSBVideo attribute holds, so
    /// renumbering them changes what stored documents mean.
    /// </summary>
    public enum UsbEncryptionMode
    {
        Unknown = 0,
        NoEncryption = 1,
        Obfuscated = 2
    }
}
