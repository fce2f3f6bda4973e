/*
 * Holds a status and file path fixed at construction, plus an exception list.
 */
using System;
using System.Collections.Generic;

namespace SyriRio.SyncPlayback
{
    public class SyncDataResult
    {
        public SyncDataResultStatus Status { get; private set; }
        public string FilePath { get; private set; }
        public List<Exception> Exceptions { get; set; }

        public SyncDataResult(SyncDataResultStatus status, string filePath)
        {
            Status = status;
            FilePath = filePath;
            // The list starts empty, so callers can add exceptions without a null check.
            Exceptions = new List<Exception>();
        }
    }
}
