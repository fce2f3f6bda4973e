/*
 * Starts the export player: it reads an export folder from the first command-line argument, sets
 * up logging and crash logging, and hands off to an already running instance when there is one.
 * Otherwise it fills an Autofac container with settings, services, MediatR request handlers and
 * view models, then shows the shell window and passes the folder to the recorded-event service.
 * The single-instance check looks for another process with the same name, writes the path to it
 * over a named pipe and shuts this one down. Run needs Application.Current to exist, because the
 * exception handlers and the shutdown both go through it.
 */
namespace SyriRio.ExportPlayer
{
   using Autofac;
   using System.IO.Abstractions;
   using log4net;
   using MediatR;
   using ReactiveUI;
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Configuration;
   using System.Diagnostics;
   using System.IO;
   using System.IO.Pipes;
   using System.Linq;
   using System.Net;
   using System.Net.Sockets;
   using System.Reflection;
   using System.Runtime.InteropServices;
   using System.Security.Principal;
   using System.Threading;
   using System.Threading.Tasks;
   using System.Windows;
   using System.Windows.Threading;
   using TestableXmlSerialization;
   using SyriRio.Dvr;
   using SyriRio.Elx;
   using SyriRio.Elx.Subtitles;
   using SyriRio.ExportPlayer.Audit;
   using SyriRio.ExportPlayer.Playback;
   using SyriRio.Sync.TimelineCreation;
   using SyriRio.UI;
   using SyriRio.UI.Playback;
   using SyriRio.UI.Reactive;

   public class AppBootstrapper
    {
        /// <summary>
        /// Win32 call that brings the running instance's main window to the front once the path has
        /// been handed over.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Order matters here. Logging comes first so that the single-instance check can log pipe
        /// failures. The check comes before the container is built, so a second launch does no
        /// further work.
        /// </summary>
        public void Run(StartupEventArgs e)
        {
            // The path is read before anything else. An empty string means no export was given,
            // and the step at the end is skipped.
            var exportFolderPath = GetExportFolderPath(e.Args);

            InitializeLogging(); 
            RegisterExceptionHandlers();
            if (ShutdownIfOtherInstancesAreRunning(exportFolderPath))
            {
                return;
            }

            RxApp.SupportsRangeNotifications = false;

            // Splat and ReactiveUI register their defaults in Splat's locator here. The view
            // locator is added to the same locator later, in RegisterViewsAndViewModels.
            Splat.Locator.CurrentMutable.InitializeSplat(); 
            Splat.Locator.CurrentMutable.InitializeReactiveUI();

            var builder = new ContainerBuilder();

            RegisterInfrastructural(builder);
            RegisterViewsAndViewModels(builder);
            RegisterMediatorHandlers(builder);

            var container = builder.Build();
            var scopeBuilder = new ContainerBuilder();

            // Resolver to create child container lifetimes
            scopeBuilder.Register(c => container);
            // Adds the built container to itself as an IContainer component, so classes that ask
            // for it can create child lifetime scopes.
            scopeBuilder.Update(container); 

            // The shell view model is a single instance, so this is the same object any other
            // component gets when it resolves ShellViewModel.
            var shellViewModel = container.Resolve<ShellViewModel>();
            new ShellView { ViewModel = shellViewModel }.Show();

            if( string.IsNullOrEmpty(exportFolderPath) == false)
            {
                // The service is one shared instance registered as itself and as
                // IPlaybackRecordedEventService, so the path reaches the object handed out
                // wherever that interface is requested.
                container.Resolve<ExportPlayerRecordedEventService>().NotifyOfPath(exportFolderPath);
            }
        }

        /// <summary>
        /// Turns either a scheme-style argument or a path to a .wgplayer file into a folder. No
        /// argument, any other argument, or a folder that does not exist yields string.Empty. Only
        /// the first argument is read.
        /// </summary>
        private string GetExportFolderPath(string[] args)
        {
            if (args == null || args.Any() == false)
            {
                return string.Empty;
            }

            var fileOrFolder = args[0];

            if(fileOrFolder.ToLower().Contains("wgvplayer:") )
            {
                // Example: wgvplayer:C%3A%5CExports%5CCase1 unescapes to
                // wgvplayer:C:\Exports\Case1, is lowercased, and loses the prefix, giving
                // c:\exports\case1. The last Replace uses a verbatim string, so it removes the
                // four characters backslash, r, backslash, n, not a line break.
                fileOrFolder = Uri.UnescapeDataString(fileOrFolder)
                                            .ToLower()
                                            .Replace("wgvplayer:", "")
                                            .Replace(@"\r\n", "");

                return Directory.Exists(fileOrFolder)
                    ? fileOrFolder
                    : string.Empty;
            }
            else if (File.Exists(fileOrFolder) && Path.GetExtension(fileOrFolder) == ".wgplayer")
            {
                // Example: D:\Export\case.wgplayer gives D:\Export. The extension test is
                // case-sensitive, so a file ending in .WGPLAYER falls through to string.Empty.
                return new FileInfo(fileOrFolder).DirectoryName;
            }

            return string.Empty;
        }

        private void RegisterInfrastructural(ContainerBuilder builder)
        {
            // Settings and toggles are read once from the app config and registered as fixed
            // instances. Scrub runs on the settings before any consumer can resolve them.
            var appSettings = AppSettingsProvider.Get<ExportPlayerAppSettings>(ConfigurationManager.AppSettings);
            appSettings.Scrub();

            var featureToggles = AppSettingsProvider.Get<AllFeatureToggles>(ConfigurationManager.AppSettings);

            builder.Register(ctx => appSettings).As<IPlaybackAppSettings>().SingleInstance();
            builder.Register(ctx => featureToggles).As<IPlaybackFeatureToggles>().SingleInstance();

            var environment = new EnvironmentFacade(Assembly.GetExecutingAssembly());
            builder.Register(ctx => environment).As<IEnvironmentFacade>().SingleInstance();

            builder.RegisterType<AsyncMemoryCache>().As<IAsyncCache>().SingleInstance();

            // MediatR finds handlers through these two delegates. Each one captures an
            // IComponentContext resolved from ctx rather than ctx itself, because the context
            // passed to a registration lambda is only valid while that lambda runs, and the
            // delegate is called later.
            builder.Register<SingleInstanceFactory>(
                ctx => 
                {
                    var locator = ctx.Resolve<IComponentContext>();
                    return type => locator.Resolve(type);
                });

            builder.Register<MultiInstanceFactory>(ctx =>
            {
                var locator = ctx.Resolve<IComponentContext>();
                return type =>
                {
                    // For a type T this resolves IEnumerable<T>, which Autofac fills with every
                    // registration of T and leaves empty when there is none.
                    var enumerableType = typeof(IEnumerable<>).MakeGenericType(type);
                    return (IEnumerable<object>)(locator.Resolve(enumerableType));
                };
            });

            builder.RegisterType<Mediator>()
                        .As<IMediator>()
                        .SingleInstance();

            builder.RegisterType<ModalController>()
                        .As<IModalController>()
                        .SingleInstance();

            // Registrations without SingleInstance, such as this one, give a new object on every
            // resolve.
            builder.RegisterType<FileSystem>()
                        .As<IFileSystem>();

            builder.RegisterType<SyriRioXmlSerializer>()
                        .As<IXmlSerializer>();

            builder.RegisterType<ExportPlayerRecordedEventService>()
                        .As<IPlaybackRecordedEventService>()
                        .AsSelf()
                        .SingleInstance();

            builder.RegisterType<PlaybackTimerService>()
                        .AsSelf()
                        .SingleInstance();

            builder.RegisterType<TimelineService>()
                        .AsSelf()
                        .SingleInstance();

            builder.RegisterType<TimelineBuilder>()
                        .As<ITimelineBuilder>()
                        .SingleInstance();

            builder.RegisterType<VttParser>().As<IVttParser>();
            builder.RegisterType<OverlayGenerator>().As<IOverlayGenerator>();
            builder.RegisterType<Subtitles.VttGenerator>().As<Subtitles.IVttGenerator>();
            
            builder.RegisterType<ShellObjectWrapper>().As<IShellObject>();
        }

        private void RegisterMediatorHandlers(ContainerBuilder builder)
        {            
            // Each handler is registered under the exact IRequestHandler<request, response> pair
            // that the Mediator asks the SingleInstanceFactory for. A request whose pair is
            // missing here has no handler to resolve.
            builder.RegisterType<ParseSubtitlesFileHandler>().As<IRequestHandler<ParseSubtitlesFile, IEnumerable<VttEntry>>>();
            builder.RegisterType<RetrieveRecordedEventHandler>().As<IRequestHandler<RetrieveRecordedEventRequest, RecordedEvent>>();
            builder.RegisterType<RetrieveRecordedEventsHandler>().As<IRequestHandler<RetrieveRecordedEventsRequest, IEnumerable<RecordedEvent>>>();
            builder.RegisterType<CreateMasterTimelineHandler>().As<IRequestHandler<CreateMasterTimeline, PlaybackTimeline>>();
            builder.RegisterType<GenerateSubtitlesFileHandler>().As<IRequestHandler<GenerateSubtitlesFile, Uri>>();
        }

        private void RegisterViewsAndViewModels(ContainerBuilder builder)
        {
            // The view locator goes into Splat rather than Autofac, because ReactiveUI looks up
            // IViewLocator there.
            Splat.Locator.CurrentMutable.RegisterConstant(new ConventialViewLocator(), typeof(IViewLocator));

            builder.RegisterType<ShellView>().AsSelf().SingleInstance();
            builder.RegisterType<ShellViewModel>().AsSelf().SingleInstance();

            builder.RegisterType<AboutViewModel>().AsSelf();
            builder.RegisterType<CleanSlateViewModel>().AsSelf();
            builder.RegisterType<AuditViewModel>().AsSelf();
            builder.RegisterType<AuditHeaderViewModel>().AsSelf();

            builder.RegisterType<PlaybackViewModel>().AsSelf().SingleInstance();
            builder.RegisterType<HeaderEventInfoViewModel>().AsSelf();
            // This is not a single instance, so resolving IPlaybackHeader and resolving the class
            // itself yield separate objects.
            builder.RegisterType<PlaybackHeaderViewModel>().As<IPlaybackHeader>().AsSelf();
            builder.RegisterType<ViewPortViewModel>().AsSelf();
            builder.RegisterType<VideoPlayerControlsViewModel>().AsSelf().SingleInstance();
            builder.RegisterType<TimelineViewModel>().AsSelf().SingleInstance();

            builder.RegisterType<VideoPlayerViewModel>().AsSelf().SingleInstance();

            // One shared object is returned whether it is resolved as itself or as IPlaylist.
            builder.RegisterType<PlaylistViewModel>()
                .AsSelf()
                .As<IPlaylist>()
                .SingleInstance();

            builder.RegisterType<RecordedEventCamerasViewModel>().AsSelf();
            builder.RegisterType<CameraViewModel>().AsSelf();
            builder.RegisterType<EventDetailsModalViewModel>().AsSelf();
            builder.RegisterType<Playback.ReadOnlyEventDetailsViewModel>().AsSelf();
            builder.RegisterType<SnapshotViewModel>().AsSelf();
            builder.RegisterType<SubtitlesOverlayViewModel>().AsSelf();
        }       

        private void InitializeLogging()
        {
            // Naming the thread lets log lines written from the UI thread show it by name.
            Thread.CurrentThread.Name = "UI";
            Log.InitializeWith<Log4NetLog>();

            // A text banner marks the start of each run in the log.
            this.Log().Info( @"__________                           _____     ______________                           ");
            this.Log().Info( @"___  ____/___  ________________________  /_    ___  __ \__  /_____ _____  ______________");
            this.Log().Info( @"__  __/  __  |/_/__  __ \  __ \_  ___/  __/    __  /_/ /_  /_  __ `/_  / / /  _ \_  ___/");
            this.Log().Info( @"_  /___  __>  < __  /_/ / /_/ /  /   / /_      _  ____/_  / / /_/ /_  /_/ //  __/  /    ");
            this.Log().Info( @"/_____/  /_/|_| _  .___/\____//_/    \__/      /_/     /_/  \__,_/ _\__, / \___//_/     ");
            this.Log().Info( @"                /_/                                                /____/               ");
            this.Log().Info("");
            this.Log().Info("Starting SyriRio Export Player");
            this.Log().Info("");

            var assemblyLocation = AppBootstrapper.GetAssemblyDirectory();
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            var productVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            string identityName = WindowsIdentity.GetCurrent().IfNotNull(x => x.Name, "[Unknown]");
            var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
            var hostName = string.Format("{0} ({1})", Environment.MachineName, ip);
            var osVersion = string.Format("{0} {1}", Environment.OSVersion, Environment.Is64BitOperatingSystem ? "64bit" : "32bit");

            this.Log().Info("Assembly location: {0}", assemblyLocation);
            this.Log().Info("Assembly version: {0}", assemblyVersion);
            this.Log().Info("File version: {0}", fileVersion);
            this.Log().Info("Product version: {0}", productVersion);
            this.Log().Info("Running as: {0}", identityName);
            this.Log().Info("Network Host: {0}", hostName);
            this.Log().Info("Windows Version: {0}", osVersion);
        }
        public static string GetAssemblyDirectory()
        {
            var codeBase = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(codeBase.Path));
        }

        private void RegisterExceptionHandlers()
        {
            // Under the Visual Studio hosting process no handlers are attached, which leaves
            // exceptions to the debugger.
            if(AppDomain.CurrentDomain.FriendlyName.EndsWith("vshost.exe"))
            {
                return;
            }

            // Each handler only logs, under the sender's type, or under the bootstrapper's when
            // the sender is null. None marks the exception as handled, so the runtime's usual
            // outcome still follows.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                // ExceptionObject is typed as object, so a thrown value that is not an Exception
                // leaves ex null.
                var ex = args.ExceptionObject as Exception;
                (sender ?? this).Log().Fatal(ex, "Unhandled exception in the app domain.");
            };

            TaskScheduler.UnobservedTaskException += (sender, args) => 
                (sender ?? this).Log().Fatal(args.Exception, "Unhandled exception in the task scheduler.");

            Application.Current.DispatcherUnhandledException += (sender, args) =>
                (sender ?? this).Log().Fatal(args.Exception, "Unhandled exception in the application dispatcher.");
        }

        /// <summary>
        /// Returns true when another instance owns a main window, after handing it the path and
        /// asking WPF to shut down. The caller must then stop.
        /// </summary>
        private static bool ShutdownIfOtherInstancesAreRunning(string exportFolderPath)
        {
            var existingInstance = GetExistingInstanceHandle();
            if (existingInstance == IntPtr.Zero)
            {
                return false;
            }

            //Notify the other instance that we tried to run a second instance 
            //and passed our arguments to it
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".","wgvplayerrequest",PipeDirection.Out, PipeOptions.Asynchronous ))
            {
                try
                 {
                    // Waits at most two seconds for the running instance to accept the connection.
                    // A timeout or any other failure is only logged, and this instance still shuts
                    // down, so in that case the path never reaches the other instance.
                    pipeClient.Connect(2000);
                     // Disposing the writer flushes the path and closes the pipe, which ends the
                     // message for the reading side. For an empty path nothing is written before
                     // the pipe closes.
                     using( StreamWriter sw = new StreamWriter(pipeClient) )
                     {
                         sw.Write(exportFolderPath);
                     }
                }
                catch( Exception ex)
                {
                    typeof(AppBootstrapper).Log().Warn(ex, "Could not hand the path to the running instance.");
                }
            }

            // The other window is raised whether or not the handover succeeded.
            SetForegroundWindow(existingInstance);
            // Shutdown only asks WPF to stop, so Run returns at once rather than build the
            // container and shell window for the second instance.
            Application.Current.Shutdown();
            return true;
        }

        /// <summary>
        /// Returns IntPtr.Zero when there is no other instance, when running in the designer, or
        /// under the Visual Studio hosting process. Otherwise it returns the main window handle of
        /// another process with this process's name.
        /// </summary>
        private static IntPtr GetExistingInstanceHandle()
        {
            if (Splat.ModeDetector.InDesignMode())
            {
                return IntPtr.Zero;
            }

            var currentProcess = Process.GetCurrentProcess();
            var processName = currentProcess.ProcessName;

            if (processName.EndsWith("vshost"))
            {
                return IntPtr.Zero;
            }

            // When no other handle matches, SingleOrDefault yields IntPtr.Zero, which the caller
            // treats as no instance. The comparison with the current process's own handle keeps
            // this process from counting itself.
            return Process.GetProcessesByName(processName)
                          .Select(x => x.MainWindowHandle)
                          .SingleOrDefault(x => x != currentProcess.MainWindowHandle);
        }
    }
}
