/*
 * Read-only view of application preferences: two configuration toggles, an event categorization
 * preference, an officer assignment preference, and true/false switches for automatic actions and
 * docking behaviour.
 */
using SyriRio.Elx.Enumerations;

namespace SyriRio.Elx
{
    public interface IApplicationPreferencesViewModel
    {
        bool VistaConfigurationEnabled { get; }
        bool FerrariConfigurationEnabled { get; }

        /// <summary>
        /// These two preferences come from the SyriRio.Elx.Enumerations namespace imported above.
        /// </summary>
        EventCategorizationPreference EventCategorization { get; }
        OfficerAssignementPreference OfficerAssignment { get; }

        bool AutoAssignOfficer { get; }
        bool AutoLinkEvents { get; }
        bool AutoUpdateFirmware { get; }
        bool DockAndGoEnabled { get; }
        bool AutoEjectDeviceEnabled { get; }
    }
}
