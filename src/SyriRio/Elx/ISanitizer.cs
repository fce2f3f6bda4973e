/*
 * Scrubs a value of type T and returns a value of the same type.
 */
namespace SyriRio.Elx
{
    public interface ISanitizer<T>
    {
        T Scrub(T settings);
    }
}
