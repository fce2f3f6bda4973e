/*
 * Contract for any type that exposes one read-only DisplayName string.
 */
namespace SyriRio.UI
{
    public interface IHasDisplayName
    {
        string DisplayName { get; }
    }
}
