/*
 * Builds a Timeline either from JSON sync data in a request or by narrowing an existing Timeline
 * to named streams. The request path reads each existing file, then each non-blank inline JSON
 * text, into named sync data and turns each item into a stream. The span runs from the earliest
 * start to the latest stop: of the sync data for requests, or of the kept streams' intervals when
 * narrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SyriRio.Sync.Core;

namespace SyriRio.Sync.TimelineCreation
{
    public class TimelineBuilder : ITimelineBuilder
    {
        public Timeline Create( TimelineRequest request )
        {
            var timeline = new Timeline();
            var data = DeserializeJson( request );
            // Materialized once so Any, Min, Max and Select below don't each re-enumerate the
            // source.
            var syncData = data as NamedSyncData[] ?? data.ToArray();
            if ( !syncData.Any() )
                return timeline;

            timeline.Start = syncData.Min( d => d.Start );
            timeline.Stop = syncData.Max( d => d.Stop );
            // Select is deferred, so each enumeration of Streams calls DetermineIntervals again
            // and yields new StreamTimeline objects.
            timeline.Streams = syncData.Select( DetermineIntervals );
            return timeline;
        }

        public Timeline Create( Timeline original, params string[] streamNames )
        {
            var streams = streamNames.ToList();
            // Where is deferred, so the name filter is run again by Any and by both span queries
            // below.
            var timeline = new Timeline
            {
                Streams = original.Streams.Where( s => streams.Contains( s.Name ) )
            };
            if ( !timeline.Streams.Any() )
                return timeline;

            timeline.Start = timeline.Streams
                .SelectMany( s => s.Intervals )
                .ToArray()
                .Min( i => i.Start );
            timeline.Stop = timeline.Streams
                .SelectMany( s => s.Intervals )
                .ToArray()
                .Max( i => i.Stop );
            return timeline;
        }

        private IEnumerable<NamedSyncData> DeserializeJson( TimelineRequest request )
        {
            var output = new List<NamedSyncData>();

            // Files are read first, so their entries come before inline data in the output.
            GetDataFromFiles( request, output );
            GetDataFromFileData( request, output );

            return output;
        }

        private void GetDataFromFiles( TimelineRequest request, List<NamedSyncData> data )
        {
            foreach (var file in request.Files)
            {
                // Missing files are skipped silently rather than failing the build.
                if ( !File.Exists( file.FilePath ) )
                    continue;
                using ( var sourceReader = File.OpenText( file.FilePath ) )
                {
                    var d = ( NamedSyncData )new JsonSerializer()
                        .Deserialize( sourceReader, typeof( NamedSyncData ) );
                    // The name comes from the request entry, replacing any name held in the JSON.
                    d.Name = file.Name;
                    data.Add( d );
                }
            }
        }

        private void GetDataFromFileData( TimelineRequest request, List<NamedSyncData> data )
        {
            foreach ( var fileDatum in request.FileData )
            {
                if ( string.IsNullOrWhiteSpace( fileDatum.FileDatum ) )
                    continue;

                var d = JsonConvert
                        .DeserializeObject<NamedSyncData>( fileDatum.FileDatum );
                d.Name = fileDatum.Name;
                data.Add( d );
            }
        }

        private StreamTimeline DetermineIntervals( NamedSyncData data )
        {
            return new StreamTimeline
            {
                Name = data.Name,
                Intervals = data.Intervals.ToList()
            };
        }
    }
}
