/*
 * Holds the data for one recorded event: its Reid, timing, officer, category and device, optional
 * URI locations, an observable online flag, split details, cameras, secondary tags and linked
 * events. The constructor only assigns its arguments, apart from replacing missing links with an
 * empty list. AuditLogPath, LegacyAuditLogPath and IsOnline can be set after construction, while
 * the other properties are fixed. WithLinkedEvent builds a new instance from the current values
 * plus one extra link.
 */
using System;
using System.Collections.Generic;
using SuccincT.Options;
using SyriRio.Elx.Enumerations;

namespace SyriRio.Elx
{
	public class RecordedEvent
	{
		public Reid Reid { get; }
		public DateTime StartTime { get; }
		public TimeSpan Duration { get; }
		public Officer Officer { get; }
		public EventCategory Category { get; }
		public DeviceId DeviceId { get; }
		public DvrDeviceType DvrDeviceType { get; }
		public Option<Uri> RootPath { get; }
		public Option<Uri> EventXmlPath { get; }
		/// <summary>
		/// Settable, so WithLinkedEvent copies whatever values these hold at the time of the call.
		/// </summary>
		public Option<Uri> AuditLogPath { get; set; }
		public Option<Uri> LegacyAuditLogPath { get; set; }
		public IObservable<bool> IsOnline { get; set; }
		public Option<SplitInformation> SplitInformation { get; }
		public IReadOnlyCollection<CameraStream> Cameras { get; }
		public IReadOnlyCollection<EventTagAnswer> SecondaryTags { get; }
		public IReadOnlyCollection<RecordedEvent> Links { get; }

		public RecordedEvent(Reid reid, DateTime startTime, TimeSpan duration, Officer officer, EventCategory category,
			DeviceId deviceId, DvrDeviceType dvrDeviceType, Option<Uri> rootPath, Option<Uri> eventXmlPath, Option<Uri> auditLogPath,
			Option<Uri> legacyAuditLogPath, IObservable<bool> isOnline, Option<SplitInformation> splitInformation,
			IReadOnlyCollection<CameraStream> cameras, IReadOnlyCollection<EventTagAnswer> secondaryTags,
			IReadOnlyCollection<RecordedEvent> links = default)
		{
			Reid = reid;
			StartTime = startTime;
			Duration = duration;
			Officer = officer;
			Category = category;
			DeviceId = deviceId;
			DvrDeviceType = dvrDeviceType;
			RootPath = rootPath;
			EventXmlPath = eventXmlPath;
			AuditLogPath = auditLogPath;
			LegacyAuditLogPath = legacyAuditLogPath;
			IsOnline = isOnline;
			SplitInformation = splitInformation;
			Cameras = cameras;
			SecondaryTags = secondaryTags;
			// Links is never null after construction, even when the argument is omitted.
			Links = links ?? new List<RecordedEvent>();
		}

		public RecordedEvent WithLinkedEvent(RecordedEvent link)
		{
			// Every property is passed back in constructor order, with the result of
			// Links.Add(link) as the new link collection.
			return new RecordedEvent(
				Reid, StartTime, Duration, Officer, Category, DeviceId, DvrDeviceType,
				RootPath, EventXmlPath, AuditLogPath, LegacyAuditLogPath, IsOnline,
				SplitInformation, Cameras, SecondaryTags, Links.Add(link));
		}
	}
}
