using System.IO;

namespace SyriRio.Elx.Cryptography
{
	public static class XmlDecrypter
	{
		/// <summary>
		/// Returns the content unchanged as a new seekable stream at position 0: plain XML reads as
		/// it is, and an encrypted file fails later in the XML parse.
		/// </summary>
		public static Stream SafelyDecrypt(Stream stream)
		{
			var copy = new MemoryStream();
			stream.CopyTo(copy);
			copy.Position = 0;
			return copy;
		}
	}
}
