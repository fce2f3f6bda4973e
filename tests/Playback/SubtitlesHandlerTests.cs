/*
 * Runs ParseSubtitlesFileHandler against a real temp folder. The mediator resolves only the
 * GenerateSubtitlesFile handler and counts every lookup in _sent. One test lets the handler
 * generate a missing vtt from the .ts beside it. The other checks that a null subtitle path, a
 * non-vtt one or one in a missing folder returns no entries and sends nothing.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using MediatR;
using SuccincT.Options;
using SyriRio.Elx.Subtitles;
using SyriRio.Tests.Support;
using SyriRio.UI.Playback;
using Xunit;

namespace SyriRio.Tests.Playback
{
    public class SubtitlesHandlerTests : IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("playback").FullName;
        /// <summary>
        /// Incremented on every handler lookup, so a value of zero proves that no request went
        /// through the mediator.
        /// </summary>
        int _sent;

        public void Dispose() => Directory.Delete(_folder, true);

        ParseSubtitlesFileHandler Handler()
        {
            var fileSystem = new FileSystem();
            var generate = new GenerateSubtitlesFileHandler(fileSystem, new SyriRio.Subtitles.VttGenerator());
            // Every other request type resolves to null.
            var mediator = new Mediator(t => { _sent++; return t == typeof(IRequestHandler<GenerateSubtitlesFile, Uri>) ? generate : null; }, t => Enumerable.Empty<object>());
            return new ParseSubtitlesFileHandler(mediator, fileSystem, new OverlayGenerator(new VttParser()));
        }

        // Visibility 0x1 shows the time, 0x1000 the mic.
        static byte[] Mic(uint tick, bool on) => TransportStream.MetadataPacket(tick, on ? 0x1001u : 0x1u);

        static Option<Uri> PathOf(string path) => path == null ? Option<Uri>.None() : Option<Uri>.Some(new Uri(path));

        [Fact]
        public void Generates_the_missing_vtt_from_the_video_then_reads_its_entries()
        {
            var video = Path.Combine(_folder, "cam1.ts");
            var vtt = Path.Combine(_folder, "cam1.vtt");
            TransportStream.WriteFile(video, new[] { Mic(1000, true), Mic(1001, true), Mic(1002, false), Mic(1004, true) });

            // Handle is called directly. The vtt does not exist yet, so it has to be generated
            // from cam1.ts before it can be read.
            var entries = Handler().Handle(new ParseSubtitlesFile(PathOf(vtt), PathOf(video))).ToList();

            Assert.True(File.Exists(vtt));
            // The four packets give two cues, 0-1.5 s and 1.5-2.0 s, which are checked by their
            // times only.
            Assert.Equal(new[] { (0.0, 1.5), (1.5, 2.0) }, entries.Select(e => (e.Start.TotalSeconds, e.Finish.TotalSeconds)));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("cam1.ssa")]
        [InlineData("missing/cam1.vtt")]
        public void Returns_no_entries_and_generates_nothing(string subtitles)
        {
            var video = Path.Combine(_folder, "cam1.ts");
            TransportStream.WriteFile(video, new[] { Mic(1000, true) });

            // A null subtitle name becomes an empty option; the other names become full paths
            // under the folder.
            var entries = Handler().Handle(new ParseSubtitlesFile(PathOf(subtitles == null ? null : Path.Combine(_folder, subtitles)), PathOf(video)));

            Assert.Empty(entries);
            // Nothing was requested, not even for the vtt under a missing subfolder.
            Assert.Equal(0, _sent);
            // The folder still holds only the video, so nothing was written.
            Assert.Equal(new[] { video }, Directory.GetFiles(_folder));
        }
    }
}
