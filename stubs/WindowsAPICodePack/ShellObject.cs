// Stands in for Microsoft.WindowsAPICodePack.Shell (the Windows shell property store). There is no
// shell here, so TagLibSharp reads the media file's header: a video's duration and its frame width
// and height. A file TagLib cannot read (a transport stream, an empty or corrupt file) has no
// property, as the shell gives none, and the callers' own fallbacks apply.
namespace Microsoft.WindowsAPICodePack.Shell
{
    using System;
    using System.Collections.Generic;
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    public class ShellObject : IDisposable
    {
        ShellObject(TagLib.Properties media)
        {
            Properties = new ShellProperties(media);
        }

        public ShellProperties Properties { get; }

        // TagLib's file is closed once read, so there is nothing left to release.
        public void Dispose()
        {
        }

        public static ShellObject FromParsingName(string parsingName)
        {
            try
            {
                using (var file = TagLib.File.Create(parsingName))
                {
                    return new ShellObject(file.Properties);
                }
            }
            catch (Exception)
            {
                // TagLib throws its own exceptions for unsupported or corrupt files, and others
                // for truncated boxes.
                return new ShellObject(null);
            }
        }
    }

    public class ShellProperties
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal ShellProperties(TagLib.Properties media)
        {
            if (media == null)
            {
                return;
            }

            // The shell gives the duration in 100-ns units, which are TimeSpan ticks.
            values["System.Media.Duration"] = (ulong)media.Duration.Ticks;
            if (media.VideoWidth > 0)
            {
                values["System.Video.FrameWidth"] = (uint)media.VideoWidth;
                values["System.Video.FrameHeight"] = (uint)media.VideoHeight;
            }
        }

        public IShellProperty<T> GetProperty<T>(string canonicalName)
        {
            return values.TryGetValue(canonicalName, out var value) ? new ShellProperty<T>((T)value) : null;
        }

        public IShellProperty<T> GetProperty<T>(PropertyKey key)
        {
            return GetProperty<T>(key.CanonicalName);
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public interface IShellProperty<T>
    {
        T Value { get; }
    }

    class ShellProperty<T> : IShellProperty<T>
    {
        public ShellProperty(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public struct PropertyKey
    {
        public PropertyKey(string canonicalName)
        {
            CanonicalName = canonicalName;
        }

        public string CanonicalName { get; }
    }

    public static class SystemProperties
    {
        public static class System
        {
            public static class Media
            {
                public static PropertyKey Duration => new PropertyKey("System.Media.Duration");
            }
        }
    }
}
