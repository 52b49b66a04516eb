using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.StraightLineConnection.ViewModels
{
    /// <summary>
    ///     ConfigureStraightLineViewModel view model for screens that
    ///     configure a Straight Line.
    /// </summary>
    internal class ConfigureStraightLineViewModel : SaveableScreen
    {
        /// <summary>
        /// The edited configuration lives in local and is copied into model only by SaveChanges;
        /// the child graphics view models are built over local's sub-configs.
        /// </summary>
        protected readonly StraightLine straightLine;
        private GraphicsViewModel graphicsViewModel;
        private Graphics3DViewModel graphics3DViewModel;
        private StraightLineConfig model;
        private StraightLineConfig local;

        /// <summary>
        ///     Constructor
        /// </summary>
        public ConfigureStraightLineViewModel(StraightLine straightLine, DialogButtons buttons) : base(buttons) 
        {
            this.straightLine = straightLine;

            model = straightLine.Config;
            // Working copy: bindings edit this, so model stays untouched until SaveChanges and can
            // be compared with Equals to detect changes.
            local = new StraightLineConfig(model);

            this.GraphicsViewModel = new GraphicsViewModel(local.GraphicsConfig);
            this.Graphics3DViewModel = new Graphics3DViewModel(local.Graphics3DConfig);

            // Only guidance points are offered as ends; both lists are separate snapshots taken
            // once at construction, so points added later do not appear until the screen is
            // rebuilt.
            this.FromItems = new BindableCollection<IGuidanceObject>(from i in IoC.Get<IGuidanceObjectService>().AllItems where i is IGuidancePoint select i);
            this.ToItems = new BindableCollection<IGuidanceObject>(from i in IoC.Get<IGuidanceObjectService>().AllItems where i is IGuidancePoint select i);
        }

        /// <summary>
        /// Only users with the Supervisor role are allowed to alter connections.
        /// </summary>
        public bool HasSupervisorRole => Security.IsSupervisor;

        /// <summary>
        /// Only users with the Administrator role may setup import settings.
        /// </summary>
        public bool HasAdminRole => Security.IsAdministrator;

        /// <summary>
        ///     Gets or sets the network object's name
        /// </summary>
        public string Name
        {
            get => local.Name;
            set
            {
                if (value != local.Name)
                {
                    local.Name = value;
                    NotifyOfPropertyChange(nameof(Name));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the network object's description
        /// </summary>
        public string Description
        {
            get => local.Description;
            set
            {
                if (value != local.Description)
                {
                    local.Description = value;
                    NotifyOfPropertyChange(nameof(Description));
                }
            }
        }

        /// <summary>
        ///     Gets the view model for the graphic settings
        /// </summary>
        public GraphicsViewModel GraphicsViewModel
        {
            get => graphicsViewModel;
            set
            {
                if (graphicsViewModel != value)
                {
                    graphicsViewModel = value;
                    NotifyOfPropertyChange(nameof(GraphicsViewModel));
                }
            }
        }

        /// <summary>
        ///     Gets the view model for the 3D graphics settings
        /// </summary>
        public Graphics3DViewModel Graphics3DViewModel
        {
            get => graphics3DViewModel;
            set
            {
                if (graphics3DViewModel != value)
                {
                    graphics3DViewModel = value;
                    NotifyOfPropertyChange(nameof(Graphics3DViewModel));
                }
            }
        }

        /// <summary>
        ///     Gets the list of guidance points that may be used to
        ///     construct a straight line.
        /// </summary>
        public BindableCollection<IGuidanceObject> FromItems { get; }

        /// <summary>
        ///     Gets the list of guidance points that may be used to
        ///     construct a straight line.
        /// </summary>
        public BindableCollection<IGuidanceObject> ToItems { get; }

        /// <summary>
        ///     Gets or sets the selected from item
        /// </summary>
        public IGuidanceObject SelectedFromItem
        {
            // Returns null when the stored id is Guid.Empty or no longer matches any listed point.
            get => FromItems.FirstOrDefault(s => s.Id == local.FromGuid);
            set
            {
                // Clearing the selection stores Guid.Empty rather than null.
                local.FromGuid = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(SelectedFromItem));
            }
        }

        /// <summary>
        ///     Gets or sets the selected to item
        /// </summary>
        public IGuidanceObject SelectedToItem
        {
            get => ToItems.FirstOrDefault(s => s.Id == local.ToGuid);
            set
            {
                local.ToGuid = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(SelectedToItem));
            }
        }

        /// <summary>
        ///     When the screen is shown, revert to the model parameters.  Discarding
        ///     parameters changed in a previous screen that were never applied.
        /// </summary>
        protected override void OnActivate()
        {
            // Runs before base activation so every showing starts from the saved model values.
            RevertChanges();
            base.OnActivate();
        }

        /// <summary>
        ///     Returns true if something was changed in this or a child screen.
        /// </summary>
        public override bool HasChanges()
        {
            // Non supervisors may not update connections.
            if (!HasSupervisorRole)
                return false;

            // Child screens are checked first because their edits may sit in their own fields
            // rather than in local.
            if (GraphicsViewModel.HasChanges())
                return true;

            if (Graphics3DViewModel.HasChanges())
                return true;

            return !local.Equals(model);
        }

        /// <summary>
        ///     Save changes made to this screen and all child screens.
        /// </summary>
        public override void SaveChanges()
        {
            // Only process for supervisors.
            if (!HasSupervisorRole)
                return;

            // Children write into local's sub-configs first, so the following UpdateFrom copies
            // their edits into model too.
            GraphicsViewModel.SaveChanges();
            Graphics3DViewModel.SaveChanges();

            model.UpdateFrom(local);
            // The order matters: IsUpdated is set and the config applied before listeners are
            // notified, so handlers of ConfigChanged see the new values.
            straightLine.IsUpdated = true;
            straightLine.UpdateConfig(model, false);
            straightLine.NotifyConfigChanged();
        }

        /// <summary>
        ///     Throw away changes made to this screen and all child screens.  Reset
        ///     all the fields to the values in the model.
        /// </summary>
        public override void RevertChanges()
        {
            // Children are reverted after local is overwritten, so they reload the model's values
            // that UpdateFrom copied into local's sub-configs.
            local.UpdateFrom(model);

            GraphicsViewModel.RevertChanges();
            Graphics3DViewModel.RevertChanges();
            NotifyOfPropertyChange(string.Empty);
        }

    }
}
