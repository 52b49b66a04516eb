/*
 * The constructor fills the working fields from the background through RevertChanges. The view
 * then edits those fields, HasChanges compares them with the background, and SaveChanges writes
 * them back. FileName and IsFileLoaded are only copied for display and are never written back.
 * Derived dialogs hook in through Reset and Type.
 */
using ElleVo.Backgrounds.Models;
using ElleVo.Framework;

namespace ElleVo.Backgrounds.ViewModels
{
    /// <summary>
    /// Edits the name, description and opacity of one background on working copies; the background
    /// changes only on SaveChanges, which marks it updated so that it is saved and shared again.
    /// </summary>
    internal class ConfigureBackgroundViewModel : SaveableScreen
    {
        /// <summary>
        /// Protected, so a derived dialog can read the same background in its Reset.
        /// </summary>
        protected readonly Background background;
        private string name;
        private string description;
        private double opacity;
        private string fileName;
        private bool isFileLoaded;

        public ConfigureBackgroundViewModel(Background background, DialogButtons buttons)
            : base(buttons)
        {
            this.background = background;
            DisplayName = background.Name;
            // Reset is virtual and called from here, so an override runs before the derived
            // class's constructor body does.
            RevertChanges();
        }

        public virtual string Type => "AutoCAD";

        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                opacity = value;
                NotifyOfPropertyChange(() => Opacity);
            }
        }

        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                NotifyOfPropertyChange(() => FileName);
            }
        }

        public bool IsFileLoaded
        {
            get => isFileLoaded;
            set
            {
                isFileLoaded = value;
                NotifyOfPropertyChange(() => IsFileLoaded);
            }
        }

        public override bool HasChanges()
        {
            // FileName and IsFileLoaded are not compared, and Opacity is compared exactly as a
            // double, so 0.5 against 0.5000001 counts as a change.
            return Name != background.Name || Description != background.Description || Opacity != background.Opacity;
        }

        public override void SaveChanges()
        {
            // When nothing differs it returns without writing or notifying, so no save or
            // re-render follows.
            if (!HasChanges())
                return;

            background.Name = Name;
            background.Description = Description;
            background.Opacity = Opacity;
            background.IsUpdated = true;
            // Notified after all values and IsUpdated are written, so listeners see the complete
            // new settings.
            background.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            Name = background.Name;
            Description = background.Description;
            Opacity = background.Opacity;
            FileName = background.FileName;
            IsFileLoaded = background.IsFileLoaded;
            // Runs last, after the base values are restored, so derived settings are reset on top
            // of them.
            Reset();
        }

        /// <summary>
        /// Restores the settings that a kind of background adds.
        /// </summary>
        protected virtual void Reset()
        {
        }
    }
}
