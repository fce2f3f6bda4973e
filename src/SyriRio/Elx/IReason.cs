/*
 * Exposes a reason as a single read-only string.
 */
namespace SyriRio.Elx
{
    public interface IReason
    {
        string Value { get; }
    }
}
