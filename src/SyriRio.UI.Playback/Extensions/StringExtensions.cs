/*
 * Turns null, empty and whitespace-only strings into null and returns any other string unchanged.
 */
namespace SyriRio.UI.Playback.Extensions
{
  public static class StringExtensions
  {
    public static string ToNullIfEmptyOrWhiteSpace(this string value)
    {
      return !string.IsNullOrWhiteSpace(value) ? value : null;
    }
  }
}
