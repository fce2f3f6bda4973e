using System.IO;

namespace SyriRio.Elx.Cryptography
{
	public static class XmlDecrypter
	{
		/// <summary>
		/// Returns the content as a new seekable stream at position 0. The encryption scheme is not
		/// part of this code base, so the content is passed through unchanged: plain XML reads as
		/// before, and an encrypted file fails later in the XML parse.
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
