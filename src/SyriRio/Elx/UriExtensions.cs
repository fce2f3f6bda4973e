using System;

namespace SyriRio.Elx
{
	public static class UriExtensions
	{
		/// <summary>
		/// The percent-encoded form of an absolute uri, e.g. "file:///C:/My%20Export/1.ts".
		/// </summary>
		public static string ToHttpEncodeString(this Uri uri) => uri.AbsoluteUri;
	}
}
