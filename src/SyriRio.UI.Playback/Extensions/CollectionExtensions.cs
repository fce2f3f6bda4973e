namespace SyriRio.UI.Playback.Extensions
{
  using System.Linq;

  /// <summary>
  /// A set of extensions methods for <see cref="System.Collections.IEnumerable"/>.
  /// </summary>
  internal static class CollectionExtensions
  {
    /// <summary>
    /// Checks to see if the subject is one of the options provided.
    /// </summary>
    /// <typeparam name="T">comparable type</typeparam>
    /// <param name="subject">Subject to compare.</param>
    /// <param name="items">Params of type option.</param>
    /// <returns>Result indicating whether or not an confirmation occured.</returns>
    internal static bool IsOneOf<T>(this T subject, params T[] items)
    {
      // Uses the default equality of T through Contains.
      return items.Contains(subject);
    }

    /// <summary>
    /// Checks to see if the subject is none of the options provided.
    /// </summary>
    /// <typeparam name="T">comparable type</typeparam>
    /// <param name="subject">Subject to compare.</param>
    /// <param name="items">Params of type option.</param>
    /// <returns>Result indicating whether or not an confirmation occured.</returns>
    internal static bool IsNoneOf<T>(this T subject, params T[] items)
    {
      // This is the exact negation of IsOneOf, so it gives the opposite answer for every subject.
      return !subject.IsOneOf(items);
    }
  }
}
