/*
 * Gives each recorded event source a fixed integer value.
 */
namespace SyriRio.Elx.Enumerations
{
    public enum RecordedEventSource
    {
        Dvr4Re = 0,
        Vista = 1,
        /// <summary>
        /// The values are explicit and skip numbers, so casting an integer outside this set gives a
        /// value with no name.
        /// </summary>
        V300 = 4,
        M500 = 10,
        V700 = 12,
        M200 = 16,
        Mjay = 17
    }
}
