/*
 * Edits the settings of a file I/O strategy: a base file name held locally and a nested
 * file-control view model. Edits stay in the fileName field and the nested model until
 * SaveChanges, which stops the strategy, writes the name and nested changes, and starts it again
 * only if it is enabled. RevertChanges reloads both from the strategy. The browse command fills
 * FileName from a save dialog. IsOpen and IsNotOpen read the strategy's live state and are
 * re-announced after each save attempt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework.Framework.ViewModels;
using ElleVo.Framework;
using Microsoft.Win32;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.IODevice.IO.ViewModels
{
    public class FileIOStrategyViewModel : IOChannelViewModel
    {
        private string fileName;
        private RelayCommand browseCommand;

        public FileIOStrategyViewModel(FileIOStrategy fileIoStrategy)
        {
            FileIOStrategy = fileIoStrategy;
            // The local copy is what the view edits; HasChanges compares it against the strategy's
            // BaseFileName.
            fileName = fileIoStrategy.BaseFileName;
            FileControlVM = new FileControlViewModel(fileIoStrategy.FileControl, DialogButtons.None);
        }

        public FileIOStrategy FileIOStrategy { get; private set; }

        public FileControlViewModel FileControlVM { get; set; }

        public string FileName
        {
            get { return fileName; }
            set
            {
                if (value != fileName)
                {
                    fileName = value;
                    NotifyOfPropertyChange("FileName");
                }
            }
        }

        /// <summary>
        /// Value and label pairs for an on/off selector, built anew on each get.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> EnabledOptions
        {
            get
            {
                yield return Tuple.Create(false, "Off");
                yield return Tuple.Create(true, "On");
            }
        }

        public override bool IsOpen { get { return FileIOStrategy.IsOpen(); } }
        public override bool IsNotOpen { get { return !IsOpen; } }
        public override void Update() { }

        public override bool HasChanges()
        {
            return fileName != FileIOStrategy.BaseFileName
                || FileControlVM.HasChanges();
        }

        public override void SaveChanges()
        {
            try
            {
                // The strategy is stopped before the name and file settings change and is
                // restarted only when Enabled, so a disabled strategy stays stopped after saving.
                FileIOStrategy.Stop();
                FileIOStrategy.BaseFileName = fileName;
                if (FileControlVM.HasChanges())
                {
                    FileControlVM.SaveChanges();
                }
                if (FileIOStrategy.Enabled)
                {
                    FileIOStrategy.Start();
                }
            }
            catch (Exception e)
            {
                // A failure in stopping, saving or starting is shown as a warning instead of
                // propagating, and the open-state notifications below still run.
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            NotifyOfPropertyChange(() => IsOpen);
            NotifyOfPropertyChange(() => IsNotOpen);
        }

        private void UpdateFromModel()
        {
            if (FileIOStrategy != null)
            {
                FileName = FileIOStrategy.BaseFileName;
                if (FileControlVM.HasChanges())
                {
                    FileControlVM.RevertChanges();
                }
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        public ICommand BrowseCommand
        {
            get
            {
                if (browseCommand == null)
                {
                    browseCommand = new RelayCommand((param) => Browse(), (param) => CanBrowse());
                }
                return this.browseCommand;
            }
        }

        private void Browse()
        {
            var filedialog = new SaveFileDialog
            {
                FileName = fileName,
                AddExtension = true,
                DefaultExt = ".txt",
                Filter = "All Files (*.*)|*.*"
            };
            var result = filedialog.ShowDialog();
            if (result.GetValueOrDefault())
            {
                // The chosen path is stored relative to the process's current directory rather
                // than as the absolute path the dialog returned.
                FileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), filedialog.FileName);
            }
        }

        private bool CanBrowse()
        {
            return true;
        }
    }
}
