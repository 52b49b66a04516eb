/*
 * Backs the offline-display settings dialog. The user picks a point-to-route guidance calculation,
 * edits a working copy of the gauge's threshold brushes and sets whether the true tracking
 * distance is shown. The constructor gathers the point-to-route items from all registered guidance
 * services and copies the caller's brushes, so the dialog only ever changes its own selector. Add
 * and Remove are reached through the add/remove button bar and change that copy. The caller reads
 * the selection, brushes, maximum and true-distance flag back after the dialog closes.
 */
#region Using Directives

using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Framework.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Guidance.Calculations;
using Caliburn.Micro;

#endregion

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigureOfflineDisplayToolViewModel : SaveableScreen, IAddRemove
    {
        #region Constructors

        public ConfigureOfflineDisplayToolViewModel(GuidanceCalculation selectedGuidanceCalculation, AbsoluteRangeBrushSelector offlineGaugeBrushSelector, Length maxValue)
            : base(DialogButtons.OkCancelApply)
        {
            DisplayName = LocalizedResources.Strings.ConfigureOffline;

            // Passing this instance lets the button bar call CanAdd, Add, CanRemove and Remove
            // below.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);

            //
            //SelectedGuidanceCalculation
            //

            SelectedGuidanceCalculation = selectedGuidanceCalculation;

            //
            //MaxValue
            //

            MaxValue = maxValue;

            //
            //GuidanceCalculations
            //

            var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();
            // Only PointToRouteGuidance items from each registered guidance service are offered;
            // OfType drops every other calculation type.
            GuidanceCalculations = new ObservableCollection<GuidanceCalculation>(guidanceServices.SelectMany(i => i.Items).OfType<PointToRouteGuidance>());

            //
            //RangeBrushSelector
            //

            //Make copies of each brush in selector because we don't want to affect the original.
            RangeBrushSelector = new AbsoluteRangeBrushSelector();
            // Clearing first leaves the copy holding exactly the source brushes, in their original
            // order.
            RangeBrushSelector.ClearBrushes();
            foreach (var rangeBrush in offlineGaugeBrushSelector.RangeBrushes)
            {
                // Each copy gets a new Length built from the source threshold and keeps the
                // source's read-only flag and colour.
                RangeBrushSelector.AddBrush(new RangeBrush(false)
                {
                    ThreshHold = new Length(rangeBrush.ThreshHold),
                    IsReadOnly = rangeBrush.IsReadOnly,
                    Color = rangeBrush.Color
                });
            }
        }

        #endregion

        #region Properties

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public ObservableCollection<GuidanceCalculation> GuidanceCalculations { get; set; }

        private GuidanceCalculation selectedGuidanceCalculation;
        public GuidanceCalculation SelectedGuidanceCalculation
        {
            get { return selectedGuidanceCalculation; }
            set
            {
                selectedGuidanceCalculation = value;
                NotifyOfPropertyChange(nameof(SelectedGuidanceCalculation));
                // CanSelectTrueDistance depends on the chosen route, so the view is told to read
                // it again whenever the selection changes.
                NotifyOfPropertyChange(nameof(CanSelectTrueDistance));
            }
        }

        public Length MaxValue { get; set; }

        public AbsoluteRangeBrushSelector RangeBrushSelector { get; set; }

        private RangeBrush selectedRangeBrush;

        public RangeBrush SelectedRangeBrush
        {
            get { return selectedRangeBrush; }
            set
            {
                selectedRangeBrush = value;
                NotifyOfPropertyChange(nameof(SelectedRangeBrush));

            }
        }

        public bool DisplayTrueDistance { get; set; }

        /// <summary>
        /// Reading this property also clears DisplayTrueDistance when true distance is not allowed,
        /// so a flag carried in from the caller cannot stay on for an unsupported route.
        /// </summary>
        public bool CanSelectTrueDistance
        {
            get
            {
                // if route has curvy lines, don't allow to use true distance.
                if (!(SelectedGuidanceCalculation?.ToItem is NavViewCore.Guidance.IGuidanceRoute guidanceRoute))
                {
                    DisplayTrueDistance = false;
                    return false;
                }
                // The route segments are flattened to a polyline in metres, and any node with a
                // radius counts as an arc. A missing selection, or a target that is not an
                // IGuidanceRoute, already returned false above.
                var hasCircularArc = NavViewCore.Routes.RouteHelpers.ToPolyline(guidanceRoute.Segments, ElleVo.Common.Units.LengthUnit.Metre).Any(i => i.HasRadius);
                if (hasCircularArc)
                    DisplayTrueDistance = false;
                return !hasCircularArc;
            }
        }

        #endregion

        #region Methods

        public override bool HasChanges() => false;

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }

        public bool CanRemove()
        {
            // Brushes flagged read-only, including copies of read-only source brushes, cannot be
            // removed.
            return SelectedRangeBrush != null && !SelectedRangeBrush.IsReadOnly;
        }

        public void Remove()
        {
            RangeBrushSelector.RemoveBrush(SelectedRangeBrush);
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // A new threshold starts at 10 when the list is empty; otherwise it is double the
            // largest existing one, so brushes at 5 and 20 give a new brush at 40.
            var threshhold = Length.FromDistance(10);
            if (RangeBrushSelector.RangeBrushes.Any())
            {
                var maxThreshhold = RangeBrushSelector.RangeBrushes.Select(s => s.ThreshHold).Max();
                threshhold = maxThreshhold.Multiply(2);
            }

            RangeBrushSelector.AddBrush(new RangeBrush(false)
            {
                ThreshHold = threshhold,
                Brush = System.Windows.Media.Brushes.Red
            });
        }


        #endregion
    }
}
