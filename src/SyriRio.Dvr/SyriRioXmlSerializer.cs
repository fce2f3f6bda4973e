/*
 * Serializes objects to XML and back with XmlSerializer, building one for the runtime or requested
 * type on each call, and opens files through the injected IFileSystem. Writes are plain; path
 * reads pass through XmlDecrypter.SafelyDecrypt, and both path and stream reads strip trailing
 * zero bytes before parsing.
 */
using System.IO;
using System.IO.Abstractions;
using System.Xml.Serialization;
using TestableXmlSerialization;
using SyriRio.Dvr.Extensions;
using SyriRio.Elx;
using SyriRio.Elx.Cryptography;

namespace SyriRio.Dvr
{
    public class SyriRioXmlSerializer : IXmlSerializer
    {
        private readonly IFileSystem _fileSystem;

        public SyriRioXmlSerializer(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void Serialize(PathString path, object o)
        {
            var xmlSerializer = GetSerializerFor(o.GetType());
            // FileMode.Create truncates any existing file, so a shorter document leaves no old
            // bytes behind.
            using (var stream = _fileSystem.File.Open(path, FileMode.Create, FileAccess.Write))
            {
                xmlSerializer.Serialize(stream, o);
            }
        }

        public void Serialize(Stream stream, object o)
        {
            var xmlSerializer = GetSerializerFor(o.GetType());
            xmlSerializer.Serialize(stream, o);
        }

        public void Serialize(TextWriter textWriter, object o)
        {
            var xmlSerializer = GetSerializerFor(o.GetType());
            xmlSerializer.Serialize(textWriter, o);
        }

        public T Deserialize<T>(string path)
        {
            var xmlSerializer = GetSerializerFor<T>();
            // The streams are chained open, decrypt, trim; the using blocks dispose them in
            // reverse order once parsing ends.
            using (var fileStream = _fileSystem.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var decryptedStream = XmlDecrypter.SafelyDecrypt(fileStream))
            using (var cleanedStream = decryptedStream.TrimTrailingNulls())
            {
                return (T) xmlSerializer.Deserialize(cleanedStream);
            }
        }

        public T Deserialize<T>(TextReader textReader)
        {
            var xmlSerializer = GetSerializerFor<T>();
            return (T) xmlSerializer.Deserialize(textReader);
        }

        public T Deserialize<T>(Stream stream)
        {
            var xmlSerializer = GetSerializerFor<T>();
            // Trimming seeks to position 0, so the stream must be seekable and is read from its
            // start; the caller's stream is left at position 0.
            using (var cleanedStream = stream.TrimTrailingNulls())
            {
                return (T) xmlSerializer.Deserialize(cleanedStream);
            }
        }


        private static XmlSerializer GetSerializerFor<T>()
        {
            return GetSerializerFor(typeof(T));
        }

        private static XmlSerializer GetSerializerFor(System.Type t)
        {
            return new XmlSerializer(t);
        }
    }
}
