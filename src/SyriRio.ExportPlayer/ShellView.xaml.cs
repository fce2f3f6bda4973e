using System;
using System.ComponentModel;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using log4net;
using ReactiveUI;
using SyriRio.Elx;
using SyriRio.ExportPlayer.Properties;
using SyriRio.UI.FolderBrowser;
using SyriRio.UI.Reactive;
using CommonDialog = System.Windows.Forms.CommonDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace SyriRio.ExportPlayer
{
    public partial class ShellView : IViewFor<ShellViewModel>
    {
        /// <summary>
        /// Backing store for ViewModel so it can be set and bound like any WPF property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(ShellViewModel), typeof(ShellView));

        public ShellView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.ActiveItem, v => v.ActiveItem.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.ModalController.Modal, v => v.ModalHost.ViewModel));
                d(this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.WaitIndicator.Visibility));

                // The menu is hidden while playback is full screen and shown again when it leaves
                // full screen.
                d(this.OneWayBind(ViewModel, vm => vm.PlaybackViewModel.Controls.FullScreenToggled,
                                                        v => v.MainMenu.Visibility,
                                                        BooleanToVisibilityHint.Inverse));

                //Show modal view over the window once a modal has been set to the modal presenter modal vm
                d(this.WhenAnyValue(x => x.ViewModel.ModalController.Modal)
                      .Where(modal => modal != null)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(_ => ModalPresenter.ShowModalContent()));

                //Hide modal view over the window once the modal has been cleared from the modal presenter
                d(this.WhenAnyValue(x => x.ViewModel.ModalController.Modal)
                      .Where(modal => modal == null)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(_ => ModalPresenter.HideModalContent()));

                // Escape closes only the current modal; with no modal open the key press is
                // ignored.
                d(this.Events().KeyUp
                          .Where(x => x.Key == System.Windows.Input.Key.Escape)
                          .Select(_ => ViewModel.ModalController.Modal)
                          .Where(x => x != null)
                          .Subscribe(x => x.Close.Execute(null)));

                //Route Menu Clicks to VM
                d(this.BindCommand(ViewModel, vm => vm.OpenFile, v => v.OpenFileMenuItem));
                d(this.BindCommand(ViewModel, vm => vm.OpenFolder, v => v.OpenFolderMenuItem));
                d(this.BindCommand(ViewModel, vm => vm.ShowHelp, v => v.HelpMenuItem));
                d(this.BindCommand(ViewModel, vm => vm.ShowAbout, v => v.AboutMenuItem));
                d(this.BindCommand(ViewModel, vm => vm.ExitApp, v => v.ExitMenuItem));

                //Prompt for a file to load when the VM command has been invoked with a file argument
                d(this.WhenAnyObservable(x => x.ViewModel.OpenFile)
                      .Select(ShowFileBrowserDialog)
                      .WhereNotNull()
                      .Do(x => SaveLastFolder(x))
                      .Do(_ => this.Log().Debug($"[OpenFile] Preparing to invoke the load command @ {DateTimeOffset.Now:HH:mm:ss.f}"))
                      .InvokeCommand(ViewModel.Load));

                //Prompt for a folder to load when the VM command has been invoked with a directory argument
                d(this.WhenAnyObservable(x => x.ViewModel.OpenFolder)
                      .Select(ShowFolderBrowserDialog)
                      .WhereNotNull()
                      .Do(x => SaveLastFolder(x))
                      .Do(_ => this.Log().Debug($"[OpenFolder] Preparing to invoke the load command @ {DateTimeOffset.Now:HH:mm:ss.f}"))
                      .InvokeCommand(ViewModel.Load));

                //Update mouse cursor based on state in the VM
                d(this.WhenAnyValue(x => x.ViewModel.IsBusy)
                      .DistinctUntilChanged()
                      .Select(isRefreshing => isRefreshing ? Cursors.Wait : Cursors.Arrow)
                      .Do(x => this.Log().Debug($"[IsBusy] Changing the UI Cursor to {x.ToString()} @ {DateTimeOffset.Now:HH:mm:ss.f}"))
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(cursor => this.Cursor = cursor));

                //Show the about dialog when the VM requests it
                d(this.WhenAnyObservable(x => x.ViewModel.ShowAbout).Subscribe(_ =>
                {
                    // Owner is set so the about box centres on and stays above the main window.
                    var view = new AboutView();
                    view.Owner = Window.GetWindow(this);
                    view.ViewModel = ViewModel.AboutViewModel;

                    //Kind of a hack, but this disables the main window with an overlay while
                    //the about dialog is shown
                    IsEnabled = false;
                    // The overlay and disabled state are set before ShowDialog blocks, and are
                    // restored only after it returns, so the main window stays inert for the whole
                    // time the dialog is open.
                    WaitIndicator.Visibility = Visibility.Visible;
                    view.ShowDialog();
                    IsEnabled = true;
                    WaitIndicator.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private static async Task SaveLastFolder(string lastFolder)
        {
            // Settings are saved on a thread-pool thread so the dialog pipeline is not held up by
            // disk I/O; the returned task is not awaited by the Do callers, so failures only
            // surface through the log below.
            await Task.Run(() =>
            {
                var log = typeof(ShellView).Log();

                try
                {
                    log.Debug($"Saving last folder browsed to as {lastFolder}.");
                    Settings.Default.LastFolderBrowsed = lastFolder;
                    Settings.Default.Save();
                }
                catch (Exception exception)
                {
                    // A failed save only loses the remembered folder, so it is logged and
                    // swallowed rather than breaking the open flow.
                    log.Warn(exception, $"Failed to save the last folder browsed to {lastFolder}.");
                }
            });
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            //We need to wait til the window is actually visible to move it
            WindowPlacement.RestorePlacement(this);

            // Other instances connect by this pipe name to hand over files, so both sides must use
            // the same string.
            MessageServer.PipeName = "wgvplayerrequest";
            MessageServer.Owner = this;
            // The server runs off the UI thread and must marshal requests such as
            // NewPlayerFileRequest through this invoker to touch the window.
            MessageServer.OwnerInvoker = new Invoker(this);

            // Runs on its own STA background thread so the blocking pipe loop never stalls the
            // dispatcher and does not keep the process alive after the window closes.
            var serverThread = new System.Threading.Thread(MessageServer.CreatePipeServer);
            serverThread.SetApartmentState(System.Threading.ApartmentState.STA);
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Placement is saved before the base close handling so the last position is stored
            // even if closing proceeds.
            WindowPlacement.SavePlacement(this);


            base.OnClosing(e);
        }


        public void NewPlayerFileRequest(string filename)
        {
            // The filename from another instance is passed on to the view model's service as a
            // path.
            this.ViewModel.ExportPlayerRecordedEventService.NotifyOfPath(filename);
        }

        //Show a file browser and return the folder of the .wgplayer file the user selected
        private string ShowFileBrowserDialog(object commandArgument)
        {
            // Called on every open so a folder deleted since the last run falls back to the
            // Personal folder.
            string initialDirectory = GetInitialDirectory();

            this.Log().Info($"Opening file browser to initial director {initialDirectory}...");

            var dlg = new OpenFileDialog
            {
                Title = "Please select a '.wgplayer' file to open...",
                Filter = "SyriRio Video Player Files|*.wgplayer",
                Multiselect = false,
                InitialDirectory = initialDirectory
            };

            // ShowDialog returns null or false on cancel; only true counts as a choice, and null
            // is returned so WhereNotNull drops the request.
            if (dlg.ShowDialog(Window.GetWindow(this)) != true)
            {
                this.Log().Info("Cancelled the file browser.");
                return null;
            }

            // The load command receives the directory containing the chosen .wgplayer file, not
            // the file path itself, so picking C:\Exports\a.wgplayer loads C:\Exports.
            PathString fileDirectory = new PathString(dlg.FileName).GetDirectoryPath();

            this.Log().Info($"Chose file {dlg.FileName} in the file browser.");

            return fileDirectory;
        }

        //Show a folder browser and return the path the user selected
        private string ShowFolderBrowserDialog(object commandArgument)
        {
            string initialDirectory = GetInitialDirectory();

            this.Log().Info($"Opening folder browser to initial directory {initialDirectory}...");

            var dlg = new CustomFolderBrowserDialog
            {
                Description = "Please select a folder that contains exported content...",
                UseDescriptionForTitle = true,
                ShowNewFolderButton = false,
                SelectedPath = initialDirectory,
            };

            // The cast selects the Windows Forms CommonDialog.ShowDialog, so the result is
            // compared with the Windows Forms DialogResult rather than a nullable bool.
            if (((CommonDialog)dlg).ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                this.Log().Info("Cancelled the folder browser.");
                return null;
            }

            // The selected folder is passed through GetDirectoryPath like a file path, so the
            // value handed to Load depends on how PathString treats a folder path.
            PathString directory = new PathString(dlg.SelectedPath).GetDirectoryPath();

            this.Log().Info($"Chose folder {dlg.SelectedPath} in the folder browser.");

            return directory;
        }

        private string GetInitialDirectory()
        {
            // Personal is the default whenever no usable last folder is stored.
            string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string lastFolderBrowsed = Settings.Default.LastFolderBrowsed;

            //If a past folder is set and exists, use that as the initial folder
            //for open file/folder browsing
            if (!string.IsNullOrWhiteSpace(lastFolderBrowsed) && Directory.Exists(lastFolderBrowsed))
            {
                initialDirectory = lastFolderBrowsed;
            }

            return initialDirectory;
        }

        object IViewFor.ViewModel
        {
            get
            {
                return ViewModel;
            }
            set
            {
                ViewModel = (ShellViewModel)value;
            }
        }

        public ShellViewModel ViewModel
        {
            get => (ShellViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
