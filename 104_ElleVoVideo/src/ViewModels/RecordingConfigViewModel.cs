/*
 * Edits a RecordingConfig through a private copy. The constructor copies the shared config into
 * local, and every bound property reads and writes local only. The shared object changes only when
 * SaveChanges copies local back with UpdateFrom. HasChanges compares the two with Equals, and
 * RevertChanges copies the shared values over local and then calls Refresh so bindings re-read
 * them.
 */
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Video.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using ElleVo.Common.Commands;

namespace ElleVo.Video.ViewModels
{
    class RecordingConfigViewModel : SaveableScreen
    {
        private readonly RecordingConfig config;
        /// <summary>
        /// This stays the same instance for the screen's lifetime, because RevertChanges overwrites
        /// its values in place.
        /// </summary>
        private RecordingConfig local;

        public RecordingConfigViewModel(
            RecordingConfig config,
            DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            DisplayName = "Recording Config";
            this.config = config;
            local = new RecordingConfig(config);
        }

        public string Folder
        {
            get => local.BaseFolder;
            set
            {
                local.BaseFolder = value;
                NotifyOfPropertyChange(() => Folder);
            }
        }

        private RelayCommand browseCommand;

        public ICommand BrowseCommand =>
            browseCommand ?? (browseCommand = new RelayCommand(param => Browse(), param => CanBrowse()));

        private void Browse()
        {
            var dlg = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            };
            // Folder changes only when the picker returns Ok with a non-empty path. Cancelling
            // leaves the current value untouched.
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok && !string.IsNullOrEmpty(dlg.FileName))
            {
                Folder = dlg.FileName;
            }
        }

        public bool CanBrowse()
        {
            return true;
        }

        public string ConfigString
        {
            get => local.ConfigString;
            set
            {
                local.ConfigString = value;
                NotifyOfPropertyChange(() => ConfigString);
            }
        }

        public bool LimitTime
        {
            get => local.LimitTime;
            set
            {
                local.LimitTime = value;
                NotifyOfPropertyChange(() => LimitTime);
            }
        }

        public System.TimeSpan MaxDuration
        {
            get => local.MaxDuration;
            set
            {
                local.MaxDuration = value;
                NotifyOfPropertyChange(() => MaxDuration);
            }
        }

        public override bool HasChanges()
        {
            return !local.Equals(config);
        }

        public override void SaveChanges()
        {
            config.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(config);
            // Refresh raises change notification for every property. It is needed because
            // UpdateFrom changed local without going through the individual setters.
            Refresh();
        }
    }
}
