/*
 * Lets a dialog edit logging roll-over settings on a cloned copy of the model, so bound setters
 * only touch the copy and raise change notifications. HasChanges compares the copy with the model
 * by value, so setting a value back to its original clears the change. IsValid checks only the
 * limit of the chosen mode. SaveChanges and RevertChanges copy all four settings one way or the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Framework.Framework.ViewModels
{
    /// <summary>
    /// Edits a FileControl as a draft: the model only changes in SaveChanges, and RevertChanges
    /// reloads the draft from it. MaxFileTime is offered in minutes and MaxFileSize in megabytes.
    /// </summary>
    public class FileControlViewModel : SaveableScreen
    {
        private readonly FileControl fileControl;
        private readonly FileControl draft;

        public FileControlViewModel(FileControl fileControl, DialogButtons buttons = DialogButtons.OKCancel)
            : base(buttons)
        {
            this.fileControl = fileControl ?? throw new ArgumentNullException(nameof(fileControl));
            draft = fileControl.Clone();
            DisplayName = "File Control";
        }

        public FileControl FileControl => fileControl;

        public IEnumerable<FileControlMode> FileControlModeOptions => Enum.GetValues(typeof(FileControlMode)).Cast<FileControlMode>();

        public IEnumerable<FileIncrementMode> FileIncrementModeOptions => Enum.GetValues(typeof(FileIncrementMode)).Cast<FileIncrementMode>();

        public FileControlMode FileControlMode
        {
            get { return draft.FileControlMode; }
            set
            {
                if (draft.FileControlMode == value)
                    return;
                draft.FileControlMode = value;
                // IsTimeControl and IsSizeControl derive from the mode, so bound views are told
                // about them too.
                NotifyOfPropertyChange(() => FileControlMode);
                NotifyOfPropertyChange(() => IsTimeControl);
                NotifyOfPropertyChange(() => IsSizeControl);
            }
        }

        public bool IsTimeControl => draft.FileControlMode == FileControlMode.TimeControl;

        public bool IsSizeControl => draft.FileControlMode == FileControlMode.SizeControl;

        public FileIncrementMode FileIncrementMode
        {
            get { return draft.FileIncrementMode; }
            set
            {
                if (draft.FileIncrementMode == value)
                    return;
                draft.FileIncrementMode = value;
                NotifyOfPropertyChange(() => FileIncrementMode);
            }
        }

        public double MaxFileTimeMinutes
        {
            get { return draft.MaxFileTime.TotalMinutes; }
            set
            {
                // For example, 90 minutes becomes 01:30:00; the getter returns TotalMinutes, so
                // 0.5 stands for 30 seconds.
                var time = TimeSpan.FromMinutes(value);
                if (draft.MaxFileTime == time)
                    return;
                draft.MaxFileTime = time;
                NotifyOfPropertyChange(() => MaxFileTimeMinutes);
            }
        }

        public double MaxFileSizeMegabytes
        {
            // For example, 10485760 bytes shows as 10 megabytes.
            get { return draft.MaxFileSize / (1024.0 * 1024.0); }
            set
            {
                // Rounded to whole bytes: 2.5 gives 2621440 bytes.
                var size = (long)Math.Round(value * 1024.0 * 1024.0);
                if (draft.MaxFileSize == size)
                    return;
                draft.MaxFileSize = size;
                NotifyOfPropertyChange(() => MaxFileSizeMegabytes);
            }
        }

        public override bool IsValid()
        {
            switch (draft.FileControlMode)
            {
                case FileControlMode.TimeControl:
                    // Only the active mode's limit is checked, so a zero size passes in time mode
                    // and any values pass with None.
                    return draft.MaxFileTime > TimeSpan.Zero;
                case FileControlMode.SizeControl:
                    return draft.MaxFileSize > 0;
                default:
                    return true;
            }
        }

        public override bool HasChanges()
        {
            return !draft.Equals(fileControl);
        }

        public override void SaveChanges()
        {
            // Copies into the instance passed to the constructor, so every holder of that object
            // sees the saved settings.
            fileControl.UpdateFrom(draft);
        }

        public override void RevertChanges()
        {
            draft.UpdateFrom(fileControl);
            // UpdateFrom bypasses the setters, so Refresh raises change notification for every
            // property to update the bindings.
            Refresh();
        }
    }
}
