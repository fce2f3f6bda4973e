/*
 * Mutable per-cue state that VttGenerator keeps in one instance for a whole stream:
 * VoxMetadata.ParseHeader overwrites its properties from each subtitle payload, and FrameGenerator
 * renders it as one cue. VttGenerator subscribes to PropertyChanged around each parse to decide
 * whether the packet changed anything. Only setters that call NotifyPropertyChanged can raise that
 * event; FrameNumber, From, To, SystemTick, the unit properties, DepartmentName, OfficerName and
 * Vehicle raise nothing. A property that a packet does not touch keeps the value an earlier packet
 * left.
 */
namespace SyriRio.Subtitles
{
    using System;
    using System.Diagnostics;
    using Elx.Core;

    [DebuggerDisplay("From:{From} To:{To} Frame:{FrameNumber} DateTime:{DateTime}")]
    internal class FrameContent : ObservableObject
    {
        #region private_fields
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
        #endregion private_fields

        /// <summary>
        /// Strings start empty rather than null; SpeedUnit compares PatrolSpeedUnit with
        /// string.Empty, so a null there would be returned as the unit.
        /// </summary>
        public FrameContent()
        {
            FrameNumber = 1;
            DateTime = Gps = PatrolSpeed = PatrolSpeedUnit = RadarSpeed = RadarSpeedUnit = FastLockSpeed = Vehicle = OfficerName = DepartmentName = string.Empty;   
        }

        public int FrameNumber { get; set; }

        /// <summary>
        /// Zero for the first cue; afterwards VttGenerator sets it to the previous written cue's
        /// To.
        /// </summary>
        public TimeSpan From { get; set; }

        public TimeSpan To { get; set; }

        /// <summary>
        /// Tick from payload bytes 2–5, stored on every parse; VttGenerator reads the previous
        /// value to compute cue end times.
        /// </summary>
        public uint SystemTick { get; set; }

        /// <summary>
        /// WebVTT cue timing line, e.g. From zero and To 1.5 s give "00:00:00.000 --&gt;
        /// 00:00:01.500".
        /// </summary>
        public string Timeframe { get { return string.Format("{0:hh\\:mm\\:ss\\.fff} --> {1:hh\\:mm\\:ss\\.fff}", From, To); } }

        public string DateTime
        {
            get { return _dateTime; }
            set { this.NotifyPropertyChanged(ref _dateTime, value); }
        }

        public string Gps
        {
            get { return _gps; }
            set { this.NotifyPropertyChanged(ref _gps, value); }
        }

        /// <summary>
        /// Decides whether FrameGenerator writes the radarSpeed and fastLockSpeed lines;
        /// ParseHeader derives it from which radar speeds came out non-empty.
        /// </summary>
        public bool HasRadar
        {
            get { return _hasRadar; }
            set { this.NotifyPropertyChanged(ref _hasRadar, value); }
        }

        public string PatrolSpeed
        {
            get { return this._patrolSpeed; }
            set { this.NotifyPropertyChanged(ref _patrolSpeed, value); }
        }

        public string PatrolSpeedUnit { get; set; }

        public string RadarSpeed
        {
            get { return _radarSpeed; }
            set { this.NotifyPropertyChanged(ref _radarSpeed, value); }
        }

        public string RadarSpeedUnit { get; set; }

        /// <summary>
        /// The getter recomputes and stores the unit on every read, preferring the patrol unit:
        /// patrol "" and radar "MPH" give "MPH". A value given to the setter therefore lasts only
        /// until the next read.
        /// </summary>
        public string SpeedUnit
        {
            get
            {
                _speedUnit = PatrolSpeedUnit != string.Empty ? PatrolSpeedUnit : RadarSpeedUnit;
                return _speedUnit;
            }
            set { _speedUnit = value; }
        }

        public string FastLockSpeed
        {
            get { return _fastLockSpeed; }
            set { this.NotifyPropertyChanged(ref _fastLockSpeed, value); }
        }

        public string DepartmentName { get; set; }

        public string OfficerName { get; set; }

        public string Vehicle { get; set; }

        public bool Aux
        {
            get { return _aux; }
            set { this.NotifyPropertyChanged(ref _aux, value); }
        }

        public bool Bookmark
        {
            get { return _bookmark; }
            set { this.NotifyPropertyChanged(ref _bookmark, value); }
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
