// Stands in for TestableXmlSerialization's IXmlSerializer (not served): the five members that
// SyriRio.Dvr.SyriRioXmlSerializer implements.
using System.IO;

namespace TestableXmlSerialization
{
    public interface IXmlSerializer
    {
        void Serialize(Stream stream, object o);

        void Serialize(TextWriter textWriter, object o);

        T Deserialize<T>(string path);

        T Deserialize<T>(TextReader textReader);

        T Deserialize<T>(Stream stream);
    }
}
