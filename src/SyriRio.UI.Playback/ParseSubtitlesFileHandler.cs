/*
 * Turns a request holding optional subtitle and video URIs into parsed VTT entries through
 * MediatR. The handler returns an empty sequence and logs a warning when the subtitle path is
 * absent, contains ".ssa", or sits in a folder that does not exist. If the VTT file itself is
 * missing but a video path is given, it first sends a GenerateSubtitlesFile request. It then hands
 * the same path to the overlay generator to read the entries.
 */
namespace SyriRio.UI.Playback {

    using System;
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Linq;

    using MediatR;

    using SuccincT.Options;

    using Elx;
    using Elx.Subtitles;


    public class ParseSubtitlesFile : IRequest<IEnumerable<VttEntry>> {

        public ParseSubtitlesFile(Option<Uri> subtitlesPath, Option<Uri> videoPath) {
            SubtitlesPath = subtitlesPath;
            VideoPath = videoPath;
        }

        public Option<Uri> SubtitlesPath { get; }
        public Option<Uri> VideoPath { get; }

    }

    public class ParseSubtitlesFileHandler
            : RequestHandler<ParseSubtitlesFile, IEnumerable<VttEntry>> {

        public ParseSubtitlesFileHandler(
            IMediator mediator,
            IFileSystem fileSystem,
            IOverlayGenerator generator) {

            // The work is a delegate assigned in the constructor, so it captures the mediator,
            // file system and generator passed in here.
            Handler = message => {
                var noEntriesFound = Enumerable.Empty<VttEntry>();
                if(!message.SubtitlesPath.HasValue) {
                    this.Log().Warn("The vtt file path was empty.");
                    return noEntriesFound;
                }

                // This is a substring test on the URI's absolute path, so any path containing
                // ".ssa", not only one ending in it, yields no entries.
                if(message.SubtitlesPath.Value.AbsolutePath.Contains(".ssa")) {
                    this.Log().Warn($"subtitles using an SSA file.");
                    return noEntriesFound;
                }

                // LocalPath turns the file URI into an operating-system path. The folder is
                // checked before the file so that a missing folder ends the request without trying
                // to generate anything.
                var path = new PathString(message.SubtitlesPath.Value.LocalPath);
                var streamFolder = path.GetDirectoryPath();
                if(!fileSystem.Directory.Exists(streamFolder)) {
                    this.Log().Warn($"Could not find the stream folder where the VTT file would live: {streamFolder}");
                    return noEntriesFound;
                }

                this.Log().Debug($"Looking for existing vtt file at {path}");
                if(!fileSystem.File.Exists(path)) {
                    // Without a video path there is nothing to generate subtitles from, so the
                    // request ends here.
                    if(!message.VideoPath.HasValue) {
                        this.Log()
                            .Warn($"No vtt file was found at {path} and the video path was empty. Subtitles will not be available.");
                        return noEntriesFound;
                    }

                    this.Log().Debug($"No vtt file was found at {path}. Generating a new one...");
                    mediator.Send(new GenerateSubtitlesFile(message.VideoPath.Value));
                    this.Log().Info($"No existing vtt file was found at {path}. We have generated a new one.");
                }

                this.Log().Debug("Parsing vtt file");
                var entries = generator.Create(path).AsEnumerable();
                this.Log().Debug($"Found {entries.Count()} entries in the vtt file");
                
                return entries;

            };
        }

    }


}
