using System;
using System.Windows.Forms;

namespace SyriRio.UI.FolderBrowser
{
    /// <summary>
    /// Folder picker opened through CommonDialog.ShowDialog; it shows the system folder browser
    /// and keeps the folder chosen in SelectedPath.
    /// </summary>
    public class CustomFolderBrowserDialog : CommonDialog
    {
        public CustomFolderBrowserDialog()
        {
            Reset();
        }

        public string Description { get; set; }

        public bool UseDescriptionForTitle { get; set; }

        public bool ShowNewFolderButton { get; set; }

        public string SelectedPath { get; set; }

        public override void Reset()
        {
            Description = string.Empty;
            UseDescriptionForTitle = false;
            ShowNewFolderButton = true;
            SelectedPath = string.Empty;
        }

        /// <summary>
        /// SelectedPath is both where the browser starts and, after OK, the folder chosen.
        /// </summary>
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (var dialog = new FolderBrowserDialog
            {
                Description = Description,
                UseDescriptionForTitle = UseDescriptionForTitle,
                ShowNewFolderButton = ShowNewFolderButton,
                SelectedPath = SelectedPath,
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
