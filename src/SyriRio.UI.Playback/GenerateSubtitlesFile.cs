/*
 * Resolves a WebVTT subtitles file next to a video, reusing one already on disk or generating it
 * from the video's contents, and returns its absolute Uri.
 */
namespace SyriRio.UI.Playback {
    using System;
    using System.IO.Abstractions;
    using MediatR;
    using Elx;
    using Subtitles;

    public class GenerateSubtitlesFile : IRequest<Uri> {
        public GenerateSubtitlesFile(Uri videoPath) {
            VideoPath = videoPath;
        }

        public Uri VideoPath { get; }
    }

    public class GenerateSubtitlesFileHandler : RequestHandler<GenerateSubtitlesFile, Uri> {
        public GenerateSubtitlesFileHandler(IFileSystem fileSystem, IVttGenerator generator) {
            Handler = msg => {
                var sourcePath = new PathString(msg.VideoPath.LocalPath);
                var dest = sourcePath.ChangeExtension("vtt");

                this.Log().Debug(string.Format("Looking for existing vtt file at {0}", dest));

                // An existing file is returned as is, without being regenerated. The generator
                // runs only when no file exists at the destination.
                if (!fileSystem.File.Exists(dest)) {
                    this.Log().Info("Did not find existing vtt file. Generating a new one.");

                    string vttData;
                    using (var stream = fileSystem.File.OpenRead(sourcePath))
                        vttData = generator.GenerateVttStringFrom(stream);

                    // The destination was just found to be absent, so opening it for writing
                    // starts from an empty file.
                    using (var writer = new System.IO.StreamWriter(fileSystem.File.OpenWrite(dest)))
                        writer.Write(vttData);
                }
                return new Uri(dest, UriKind.Absolute);
            };
        }
    }
}
