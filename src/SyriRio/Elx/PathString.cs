/*
 * Wraps a file-system path string, replacing alternate separators with the primary one before the
 * base type stores it. Its methods hand the value to System.IO.Path for classification, component
 * lookup and edits, and each edit returns a new PathString. The implicit conversions to and from
 * string let an instance be passed straight to those Path methods. Combine joins segments with
 * Path.Combine and falls back to plain concatenation when that throws ArgumentException. Equality
 * is ordinal and ignores case.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SuccincT.Options;

namespace SyriRio.Elx
{
	public class PathString : StringEquivalent<PathString>
	{
		public static PathString Empty = new PathString(string.Empty);

		/// <summary>
		/// Normalization runs before the base constructor sees the value, and null passes through
		/// as null; on Windows, "C:/a/b" becomes "C:\a\b".
		/// </summary>
		public PathString(string pathString)
			: base(NormalizePath(pathString))
		{ }

		/// <summary>
		/// Only the extension decides this, so "C:\rec\clip.mp4" is a file and "C:\rec" a
		/// directory.
		/// </summary>
		public bool IsDirectoryPath()
		{
			return string.IsNullOrEmpty(Path.GetExtension(this));
		}

		public bool IsFilePath()
		{
			return !IsDirectoryPath();
		}

		public PathString GetDirectoryPath()
		{
			// For a file path this returns the parent, so "C:\a\b.txt" gives "C:\a"; a directory
			// path returns this same instance.
			return IsDirectoryPath() ? this : new PathString(Path.GetDirectoryName(this));
		}

		public PathString GetDriveName()
		{
			return new PathString(Path.GetPathRoot(this));
		}

		public string GetFileName()
		{
			return IsDirectoryPath() ? string.Empty : Path.GetFileName(this);
		}

		public Option<Uri> ToUri()
		{
			// Only a value equal to Empty gives None, and any other value must parse as an
			// absolute URI or the Uri constructor throws.
			return this == Empty ? Option<Uri>.None() : Option<Uri>.Some(new Uri(this, UriKind.Absolute));
		}

		public PathString Combine(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}
			// Path.Combine returns a rooted second argument on its own, so one leading backslash
			// is removed first; "C:\a" with "\b.txt" then gives "C:\a\b.txt".
			if (path.StartsWith("\\", StringComparison.Ordinal))
			{
				path = path.Substring(1);
			}

			try
			{
				return Path.Combine(Value, path);
			}
			catch (ArgumentException)
			{

				// https://github.com/dotnet/runtime/issues/18719
				// Moniker asset paths can contain a colon before the extension, causing Path.Combine to throw.
				return AppendPath(Value, path);
			}
		}

		/// <summary>
		/// Adds "/" unless the source already ends with the separator, and drops one leading "/"
		/// from the addition. Either string being empty makes Last or First throw
		/// InvalidOperationException.
		/// </summary>
		private static string AppendPath(string source, string addition)
		{
			if (source.Last() != Path.DirectorySeparatorChar)
			{
				source += "/";
			}

			if (addition.First() == '/')
			{
				addition = addition.Substring(1);
			}

			return source + addition;
		}
		/// <summary>
		/// Same as Combine, so a null right-hand side throws ArgumentNullException.
		/// </summary>
		public static PathString operator +(PathString a, string b)
		{
			return a.Combine(b);
		}

		public static implicit operator PathString(string value)
		{
			// Null maps to null in both directions instead of throwing.
			return value == null ? null : new PathString(value);
		}

		public static implicit operator string(PathString path)
		{
			return path == null ? null : path.Value;
		}

		private static string NormalizePath(string path)
		{
			return path?.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// "C:\A" equals "c:\a"; a null string is never equal.
		/// </summary>
		public override bool Equals(string other) => other != null && Value.Equals(other, StringComparison.OrdinalIgnoreCase);

		public PathString ChangeDrive(PathString newDrivePath)
		{
			// Only the leading root is removed (a relative path has none), and Combine then strips a
			// leading backslash from the remainder.
			return newDrivePath.Combine(Value.Substring(Path.GetPathRoot(this).Length));
		}

		public PathString ChangeExtension(string extension)
		{
			return new PathString(Path.ChangeExtension(this, extension));
		}

		public PathString ChangeFileName(string fileName)
		{
			var currentFileName = GetFileName();

			// GetFileName is empty for directory paths, so the name searched for depends on
			// IsDirectoryPath.
			return new PathString(Value.ReplaceLastOccurrence(currentFileName, fileName));
		}

		public string GetFileExtension()
		{
			return Path.GetExtension(Value);
		}

		public bool IsSameDriveAs(PathString pathString)
		{
			var driveName = Path.GetPathRoot(Value);
			var otherDriveName = Path.GetPathRoot(pathString);

			// Roots are compared ignoring case, so "C:\" matches "c:\", and two relative paths,
			// both with empty roots, count as the same drive.
			return string.Equals(driveName, otherDriveName, StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool IsValidPath(string path)
		{
			// Only checks that the string parses as an absolute URI, not that its characters are
			// valid for the file system.
			return Uri.TryCreate(path, UriKind.Absolute, out var _);
		}

		public PathString StripInvalidCharacters(string replaceWith)
		{
			// Separators are excluded from the set so the folder structure survives the
			// replacement.
			var invalidChars = new string(Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars())
				.Except(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }).ToArray());

			var invalidString = new Regex($"[{Regex.Escape(invalidChars)}]");

			// The root (a drive such as "C:\") and the separators between folders are kept.
			var root = Path.GetPathRoot(Value);
			// With "_", the value "C:\a?b\c" becomes "C:\a_b\c", and the root's colon is left
			// alone.
			return new PathString(root + invalidString.Replace(Value.Substring(root.Length), replaceWith));
		}

		/// <summary>
		/// A null or blank extension is never a match.
		/// </summary>
		public bool HasExtension(string extension) => !string.IsNullOrWhiteSpace(extension) && HasExtension(new [] { extension });

		public bool HasExtension(System.Collections.Generic.IEnumerable<string> extensions)
		{
			// Only the text after the last dot is compared, upper-cased, so "mp4", ".mp4" and
			// "MP4" all match "clip.mp4".
			var actual = GetFileExtension().Split('.').Last().ToUpperInvariant();

			// A null list gives false.
			return extensions != null && extensions.Any(extension =>
			{
				var expected = extension.Split('.').Last().ToUpperInvariant();
				return actual.Equals(expected);
			});
		}
	}
}
