/*
 * Reads every about fact once from the environment facade, turning versions into text, so the
 * properties stay fixed for the view model's life and never raise change notices.
 */
using SyriRio.Elx;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The facts the about box shows: the same ones the bootstrapper logs at startup.
    /// </summary>
    public class AboutViewModel : ReactiveViewModel
    {
        public AboutViewModel(IEnvironmentFacade environment)
        {
            // A null version stays null through the ?. operator instead of throwing.
            AssemblyVersion = environment.GetAssemblyVersion()?.ToString();
            FileVersion = environment.GetAssemblyFileVersion()?.ToString();
            AssemblyLocation = environment.GetAssemblyLocation();
            RunningAs = environment.GetPrincipalName();
            // For a host with no IPv4 address this gives "name ()", because string.Format writes a
            // null argument as empty text.
            NetworkHost = string.Format("{0} ({1})", environment.GetHostName(), environment.GetCurrentIpV4Address());
            WindowsVersion = environment.GetWindowsVersionName();
        }

        public string AssemblyVersion { get; }
        public string FileVersion { get; }
        public string AssemblyLocation { get; }
        public string RunningAs { get; }
        public string NetworkHost { get; }
        public string WindowsVersion { get; }
    }
}
