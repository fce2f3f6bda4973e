/*
 * Holds a captured frame as a Bitmap and lets the user save it as a file. The Save command opens a
 * save dialog in the folder of the last successful save, writes SnapshotBitmap to the chosen path,
 * remembers that path's folder and then runs the inherited Close command. BitmapImage gives the
 * view the same bitmap in a form WPF can display.
 */
namespace SyriRio.UI.Playback
{
    using System;
    using System.Drawing;
    using System.IO.Abstractions;
    using System.Reactive.Linq;
    using System.Windows.Media.Imaging;
    using Extensions;
    using Microsoft.Win32;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using SyriRio.UI.Reactive;

    public class SnapshotViewModel : ReactiveModal
    {
        private Bitmap snapshotBitmap;
        private string lastSnapshotSavedFolder;

        public SnapshotViewModel(IFileSystem fileSystem)
        {
            this.Save = ReactiveCommand.Create();
            this.Save.ApplyUiSchedulers().Subscribe(_ =>
            {
                // When LastSnapshotSavedFolder does not name an existing directory, as before the
                // first save, the dialog opens in the user's Personal folder instead.
                var saveFileDialog = new SaveFileDialog
                {
                    InitialDirectory = fileSystem.Directory.Exists(this.LastSnapshotSavedFolder) ? this.LastSnapshotSavedFolder : System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                    Filter = "PNG Image|*.png",
                    Title = "Please select where the snapshot should be saved...",
                };
                saveFileDialog.ShowDialog();

                // A cancelled dialog leaves FileName empty, so nothing is written and the view
                // stays open.
                if (string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    return;
                }

                try
                {
                    this.SaveSnapshot(saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    // The view stays open, so another place can be picked.
                    this.Log().Error(ex, "[Save] Could not save the snapshot to {0}", saveFileDialog.FileName);
                    return;
                }

                // This is set only after a successful save. For example, saving to C:\Clips\a.png
                // makes the next dialog open in C:\Clips.
                this.LastSnapshotSavedFolder = fileSystem.FileInfo.FromFileName(saveFileDialog.FileName).DirectoryName;

                // Close the view
                this.Close.Execute(null);
            });
        }

        public BitmapImage BitmapImage => this.SnapshotBitmap.ToBitmapImage();

        [Reactive]
        public Bitmap SnapshotBitmap
        {
            get => this.snapshotBitmap;
            set => this.RaiseAndSetIfChanged(ref this.snapshotBitmap, value);
        }

        [Reactive]
        public string LastSnapshotSavedFolder
        {
            get => this.lastSnapshotSavedFolder;
            set => this.RaiseAndSetIfChanged(ref this.lastSnapshotSavedFolder, value);
        }

        public ReactiveCommand<object> Save { get; }

        private void SaveSnapshot(string path)
        {
            this.SnapshotBitmap.Save(path);
        }
    }
}
