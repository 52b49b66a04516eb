/*
 * Holds a pending name and offsets for one reference system config. The model changes only when
 * SaveChanges runs, RevertChanges reloads the values from it, and HasChanges compares the pending
 * values with it.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class ReferenceSystemViewModel : BindableObject
    {
        private readonly ReferenceSystemConfig systemConfig;
        private string name;

        public ReferenceSystemViewModel(ReferenceSystemConfig systemConfig)
        {
            this.systemConfig = systemConfig;
            name = systemConfig.Name;
            // Offsets is built from the config's offsets, so edits stay separate until saved.
            Offsets = new Engineering3D(systemConfig.Offsets);
            RevertChanges();
        }

        public ReferenceSystemConfig Model
        {
            get { return systemConfig; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public Engineering3D Offsets { get; set; }

        public void RevertChanges()
        {
            // Going through the property raises a notification only when the name actually
            // differs.
            if (name != systemConfig.Name)
            {
                Name = systemConfig.Name;
            }

            if (Offsets != systemConfig.Offsets)
            {
                Offsets = new Engineering3D(systemConfig.Offsets);
            }
        }

        public void SaveChanges()
        {
            if (name != systemConfig.Name)
            {
                systemConfig.Name = Name;
            }

            // The config receives an Engineering3D built from the edited offsets, not the edited
            // instance itself.
            if (Offsets != systemConfig.Offsets)
            {
                systemConfig.Offsets = new Engineering3D(Offsets);
            }
        }

        /// <summary>
        /// Uses the same comparisons as SaveChanges, so it returns true exactly when a save would
        /// write something.
        /// </summary>
        public bool HasChanges()
        {
            if (name != systemConfig.Name) { return true; }

            if (Offsets != systemConfig.Offsets) { return true; }

            return false;
        }
    }
}
