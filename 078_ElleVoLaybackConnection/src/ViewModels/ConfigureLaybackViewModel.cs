/*
 * Dialog screen that edits a layback's name, description and graphics settings through buffered
 * copies, which are written back only by SaveChanges. Assigning Layback loads the copies and
 * either creates or reverts the graphics sub-view model, and RevertChanges relies on this by
 * assigning the same layback again. HasChanges compares the copies with the layback. SaveChanges
 * writes the differences, marks the layback updated and raises its config-changed notification.
 */
namespace ElleVo.LaybackConnection.ViewModels
{
    using ElleVo.Framework;
    using ElleVo.LaybackConnection.Models;

    internal class ConfigureLaybackViewModel : SaveableScreen
    {
        private Layback layback;

        private string name;

        private string description;

        public ConfigureLaybackViewModel(Layback layback, DialogButtons buttons = DialogButtons.Ok) : base(buttons)
        {
            this.DisplayName = "Configure  Layback";
            this.Layback = layback;
        }

        public Layback Layback
        {
            get
            {
                return this.layback;
            }
            // Reloads the buffered values even when the same instance is assigned, which
            // RevertChanges relies on; a null layback loads nothing.
            set
            {
                if (this.layback != value)
                {
                    this.layback = value;
                }

                if (this.layback != null)
                {
                    this.Name = this.layback.Name;
                    this.Description = this.layback.Description;

                    // The graphics view model is built once, for the first non-null layback; later
                    // assignments revert it instead of creating a new one.
                    if (this.LaybackGraphicsConfigViewModel == null)
                    {
                        this.LaybackGraphicsConfigViewModel = new LaybackGraphicsConfigViewModel(this.layback.LaybackGraphics);
                    }
                    else
                    {
                        this.LaybackGraphicsConfigViewModel.RevertChanges();
                    }
                }
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.NotifyOfPropertyChange("Name");
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                this.NotifyOfPropertyChange("Description");
            }
        }

        public LaybackGraphicsConfigViewModel LaybackGraphicsConfigViewModel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has changes.
        /// </summary>
        public override bool HasChanges()
        {
            // Uses LaybackGraphicsConfigViewModel, so a non-null layback must have been assigned
            // first.
            return this.layback.Name != this.name || this.layback.Description != this.description || this.LaybackGraphicsConfigViewModel.HasChanges();
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public override void SaveChanges()
        {
            if (this.layback.Name != this.name)
            {
                this.layback.Name = this.name;
            }

            if (this.layback.Description != this.description)
            {
                this.layback.Description = this.description;
            }

            if (this.LaybackGraphicsConfigViewModel.HasChanges())
            {
                this.LaybackGraphicsConfigViewModel.SaveChanges();
            }

            // Runs even when nothing differed, so every save marks the layback updated and
            // notifies listeners.
            this.layback.IsUpdated = true;
            this.layback.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // Reassigning the current layback discards edits by re-reading the name and
            // description and reverting the graphics view model.
            this.Layback = this.layback;
        }
    }
}
