// Stands in for Microsoft.WindowsAPICodePack.Shell (the Windows shell property store). There is no
// shell here, so no property is found: GetProperty gives null and the callers' own fallbacks apply.
namespace Microsoft.WindowsAPICodePack.Shell
{
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    public class ShellObject
    {
        public ShellProperties Properties { get; } = new ShellProperties();

        public static ShellObject FromParsingName(string parsingName)
        {
            return new ShellObject();
        }
    }

    public class ShellProperties
    {
        public IShellProperty<T> GetProperty<T>(string canonicalName)
        {
            return null;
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
