/*
 * Mutable state for the current subtitle cue, reused for every packet of one stream: VoxMetadata
 * writes fields into it, VttGenerator listens to PropertyChanged around each parse to decide
 * whether a new cue is due, and FrameGenerator renders it. Only setters routed through
 * NotifyPropertyChanged raise that event, so changes to FrameNumber, From, To, SystemTick, the two
 * speed units, DepartmentName, OfficerName or Vehicle alone never mark a cue as modified. Values
 * persist between parses, so a field a packet leaves untouched keeps the previous packet's value.
 */
namespace SyriRio.Elx.Subtitles
{
    using Core;
    using System;
    using System.Diagnostics;

	[DebuggerDisplay("From:{From} To:{To} Frame:{FrameNumber} DateTime:{DateTime}")]
    public class FrameContent : ObservableObject
    {
		private string _dateTime;
		private string _gps;
		private string _patrolSpeed;
		private string _radarSpeed;
		private string _fastLockSpeed;
		private string _speedUnit;
		private bool _siren;
		private bool _mic;
		private bool _brakes;
		private bool _lights;
		private bool _bookmark;
		private bool _crashDetect;
		private bool _aux;
		private bool _hasRadar;
		

		public FrameContent()
		{
			this.FrameNumber = 1;
			// Strings start empty rather than null, so the SpeedUnit comparison against
			// string.Empty and the text FrameGenerator writes begin from empty values.
			this.RadarSpeedUnit = this.FastLockSpeed = this.RadarSpeed = this.Vehicle = this.DateTime = this.DepartmentName = this.OfficerName = this.PatrolSpeedUnit = this.PatrolSpeed = this.Gps = string.Empty;
		}
		
		public int FrameNumber { get; set; }
		
		public TimeSpan From { get; set; }

		public TimeSpan To { get; set; }
		public uint SystemTick { get; set; }

		public string Timeframe
		{
			// Formats both bounds as hours, minutes, seconds and milliseconds: From 1.5 s and To 2
			// s give "00:00:01.500 --> 00:00:02.000", the form OverlayGenerator and VttParser
			// split on " --> ".
			get { return string.Format(@"{0:hh\:mm\:ss\.fff} --> {1:hh\:mm\:ss\.fff}", this.From, this.To); }
		}

		public string DateTime
		{
			get { return _dateTime; }
			set { NotifyPropertyChanged(ref _dateTime, value); }
		}

		public string Gps
		{
			get { return _gps; }
			set { NotifyPropertyChanged(ref _gps, value); }
		}

		public bool HasRadar
		{
			get { return _hasRadar; }
			set { NotifyPropertyChanged(ref _hasRadar, value); }
		}

		public string PatrolSpeed
		{
			get { return _patrolSpeed; }
			set { NotifyPropertyChanged(ref _patrolSpeed, value); }
		}
		public string PatrolSpeedUnit { get; set; }


		public string RadarSpeed
		{
			get { return _radarSpeed; }
			set { NotifyPropertyChanged(ref _radarSpeed, value); }
		}
		public string RadarSpeedUnit { get; set; }
		

		public string SpeedUnit
		{
			get
			{
				// The getter recomputes the value on every read and overwrites whatever the setter
				// stored: PatrolSpeedUnit "" with RadarSpeedUnit "MPH" yields "MPH".
				_speedUnit = this.PatrolSpeedUnit != string.Empty ? this.PatrolSpeedUnit : this.RadarSpeedUnit;
				return _speedUnit;
			}
			set
			{
				_speedUnit = value;
			}
		}

		public string FastLockSpeed
		{
			get { return _fastLockSpeed; }
			set { NotifyPropertyChanged(ref _fastLockSpeed, value); }
		}

		
		public string DepartmentName { get; set; }


		public string OfficerName { get; set; }


		public string Vehicle { get; set; }


		public bool Aux
		{
			get { return _aux; }
			set { NotifyPropertyChanged(ref _aux, value); }
		}

		public bool Bookmark
		{
			get { return _bookmark; }
			set { NotifyPropertyChanged(ref _bookmark, value); }
		}


		public bool Brakes
		{
			get { return _brakes; }
			set { NotifyPropertyChanged(ref _brakes, value); }
		}


		public bool CrashDetect
		{
			get { return _crashDetect; }
			set { NotifyPropertyChanged(ref _crashDetect, value); }
		}


		public bool Lights
		{
			get { return _lights; }
			set { NotifyPropertyChanged(ref _lights, value); }
		}
		

		public bool Mic
		{
			get { return _mic; }
			set { NotifyPropertyChanged(ref _mic, value); }
		}


		public bool Siren
		{
			get { return _siren; }
			set { NotifyPropertyChanged(ref _siren, value); }
		}
    }
}
