/*
 * Identifies a recorded event by its Reid, with a device id that can be set.
 */
namespace SyriRio.Elx
{
    public interface IRecordedEvent
    {
        Reid Reid { get; }
        string DeviceId { get; set; }
    }
}
