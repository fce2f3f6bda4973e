/*
 * Collects timestamped QoS samples into a SyncData and splits them into stream intervals wherever
 * one sample is more than one second after the previous. Each interval's offset is the summed
 * length of all intervals before it. The last interval stays open until GetSyncData adds it.
 */
using System;
using SyriRio.Sync.Core;

namespace SyriRio.SyncPlayback
{
    public class SyncDataAccumulator
    {
        private DateTime _prevDateTime = Constants.BaseTime;
        private StreamInterval _currentInterval = new StreamInterval();
        private readonly SyncData _syncData = new SyncData();

        public void AddDataPoint(DateTime timeStamp, int qos)
        {
            // BaseTime means no sample has been seen yet, so the first sample opens the first
            // interval.
            if (_prevDateTime == Constants.BaseTime)
            {
                _prevDateTime = timeStamp;
                _currentInterval.Start = timeStamp;
            }

            // check to see if we have overlapping time values. if so,
            //see if we need to store previous stream and start a new stream
            if (timeStamp - _prevDateTime > TimeSpan.FromSeconds(1))
            {
                // The interval closes at the last sample before the gap. A backward jump never
                // splits, since only a forward gap is tested.
                _currentInterval.Stop = _prevDateTime;
                _syncData.Intervals.Add(_currentInterval);
                // Example: offset 0 with a span from 10:00:00 to 10:00:05 gives the next interval
                // offset 5 s.
                TimeSpan offset = _currentInterval.Offset.Add(_currentInterval.Stop - _currentInterval.Start);
                _currentInterval = new StreamInterval()
                {
                    Offset = offset,
                    Start = timeStamp,
                };
            }

            var dataPoint = new SyncDataPoint(timeStamp)
            {
                NtpOffset = QualityOfService.GetNtpOffset(qos),
                GpsLockLevel = QualityOfService.GetGpsLockLevel(qos),
                ConfidenceScore = QualityOfService.GetConfidenceScore(qos)
            };
            _syncData.DataPoints.Add(dataPoint);

            _prevDateTime = timeStamp;
            _currentInterval.Stop = timeStamp;
        }

        public void SetStart(DateTime start)
        {
            _syncData.Start = start;
        }

        public void SetStop(DateTime stop)
        {
            _syncData.Stop = stop;
        }

        public SyncData GetSyncData()
        {
            // Each call appends the open interval again, so call this once, after the last data
            // point.
            _syncData.Intervals.Add(_currentInterval);
            return _syncData;
        }
    }
}
