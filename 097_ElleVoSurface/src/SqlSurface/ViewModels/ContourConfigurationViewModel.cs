/*
 * Edits a contour configuration in a dialog with OK and Cancel buttons. RevertChanges copies the
 * configuration's enabled flag, interval and grid spacing, along with two polyline style view
 * models, into the dialog. HasChanges compares these back against the configuration. SaveChanges
 * writes them to the configuration and then either regenerates contours in the background or only
 * signals a change.
 */
using Caliburn.Micro;
using ElleVo.Maps.ViewModels;
using ElleVo.Framework;
using ElleVo.Common.Units;
using System.Threading.Tasks;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Dialog for showing contour entity properties.
    /// </summary>
    public class ContourConfigurationViewModel : SaveableScreen
    {
        /// <summary>
        /// The configuration must be stored before RevertChanges runs, since RevertChanges returns
        /// without populating anything when it is null.
        /// </summary>
        public ContourConfigurationViewModel(ContourConfiguration configuration) : base(DialogButtons.OKCancel)
        {
            this.configuration = configuration;
            this.RevertChanges();
        }

        public bool ContoursEnabled
        {
            get { return contoursEnabled; }
            set
            {
                contoursEnabled = value;
                NotifyOfPropertyChange(() => ContoursEnabled);
            }
        }
        public PolylineEntityConfigViewModel OddContourConfigVM { get; private set; }
        public PolylineEntityConfigViewModel EvenContourConfigVM { get; private set; }

        public Length Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                NotifyOfPropertyChange(() => Interval);
            }
        }

        public Length GridSpacing
        {
            get { return gridSpacing; }
            set
            {
                gridSpacing = value;
                NotifyOfPropertyChange(() => GridSpacing);
            }
        }

        /// <summary>
        /// Determine if there are unsaved changes.
        /// </summary>
        /// <returns></returns>
        public override bool HasChanges()
        {
            // Edits to the odd or even line styles count as changes as well as the three scalar
            // settings. Both style view models must exist, which RevertChanges ensures whenever
            // the configuration is non-null.
            if (configuration.ContoursEnabled != ContoursEnabled ||
                configuration.Interval != Interval ||
                configuration.GridSpacing != GridSpacing ||
                OddContourConfigVM.HasChanges() ||
                EvenContourConfigVM.HasChanges())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Apply pending changes.
        /// </summary>
        public override void SaveChanges()
        {
            // Create contours if the contour settings have changed
            bool createContours = false;
            // This comparison must happen before the values are copied back below, because
            // afterwards they would always be equal. Only the interval, grid spacing or enabled
            // flag force regeneration, not style-only edits.
            if (this.configuration.Interval != this.Interval ||
                this.configuration.GridSpacing != this.GridSpacing ||
                this.configuration.ContoursEnabled != this.ContoursEnabled)
            {
                createContours = true;
            }

            // Save settings and polylines
            configuration.ContoursEnabled = ContoursEnabled;
            configuration.Interval = Interval;
            configuration.GridSpacing = GridSpacing;
            OddContourConfigVM.SaveChanges();
            EvenContourConfigVM.SaveChanges();

            // Contours are saved through the provider only when the container returns one.
            var wrapOverlay = IoC.Get<IContourProvider>();
            if (wrapOverlay != null)
            {
                wrapOverlay.SaveContours();
            }

            if (createContours)
            {
                // Regeneration runs on the thread pool and is not awaited, so SaveChanges returns
                // before the new contours exist.
                Task t = Task.Run(() =>
                {
                    configuration.CreateContours(null);
                });
            }
            else
            {
                // Style-only changes skip regeneration and just notify listeners.
                configuration.NotifyChanged();
            }
        }

        /// <summary>
        /// Revert any changes.
        /// </summary>
        public override void RevertChanges()
        {
            if (configuration == null)
            {
                return;
            }
            ContoursEnabled = configuration.ContoursEnabled;
            Interval = configuration.Interval;
            GridSpacing = configuration.GridSpacing;            
            // New style view models are built on each revert, which discards any edits made in the
            // previous ones.
            OddContourConfigVM = new PolylineEntityConfigViewModel(configuration.Graphics.OddContourConfig);
            EvenContourConfigVM = new PolylineEntityConfigViewModel(configuration.Graphics.EvenContourConfig);
        }

        // Release the contour config view models.
        public void Dispose()
        {
            // This only drops the references to the style view models and calls nothing on them.
            this.OddContourConfigVM = null;
            this.EvenContourConfigVM = null;
        }

        private ContourConfiguration configuration;
        private bool contoursEnabled;
        private Length interval;
        private Length gridSpacing;
    }
}
