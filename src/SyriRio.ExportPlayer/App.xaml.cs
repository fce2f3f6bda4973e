using System.Windows;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// No StartupUri: the bootstrapper builds the container and shows the shell itself.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            new AppBootstrapper().Run(e);
        }
    }
}
