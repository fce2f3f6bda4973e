/*
 * Read-only access to a department's name and id and a device id.
 */
namespace SyriRio.Elx.Configuration
{
    public interface IDvrConfiguration
    {
        DepartmentName Department { get; }
        DepartmentId DepartmentId { get; }
        DeviceId DeviceId { get; }
    }
}
