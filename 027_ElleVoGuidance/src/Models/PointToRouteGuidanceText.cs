/*
 * Shows a point-to-route guidance calculation: a reference point, the route name, and the route
 * tracking data, each in its own child text. The constructor builds the children, subscribes to
 * the calculation's Updated event and fills them once. Each update reads the clock once and
 * refreshes all three. A missing route clears only the name line, and a missing calculation clears
 * the whole subtree. Exceptions during an update are swallowed. Supervisors may open a
 * configuration dialog, and OnCleanup detaches the handler.
 */
using System;
using System.Collections.Generic;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Views;
using ElleVo.Guidance.ViewModels;
using ElleVo.Framework;
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Guidance.Models
{
    public class PointToRouteGuidanceText : GuidanceCalculationText
    {
        private readonly PointToRouteGuidance guidanceCalc;
        private readonly GuidancePointText fromPointText;
        private readonly TextItem<string> nameText;
        private readonly TrackingDataText trackingDataText;

        public PointToRouteGuidanceText(PointToRouteGuidance item)
            : base(item)
        {
            this.guidanceCalc = item;
            // The calculation's FromItem is shown under the name Reference.
            this.fromPointText = new GuidancePointText(UniqueName.CreateForNamespace(Id, "Reference"));
            this.nameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Route Name"), o => o);
            this.trackingDataText = new TrackingDataText(UniqueName.CreateForNamespace(Id, "Segment Tracking Data", "Tracking Data"));

            AddItem(fromPointText);
            AddItem(nameText);
            AddItem(trackingDataText);

            // The handler is named OnPtoRGuidanceUpdated; OnCleanup must remove this same
            // delegate.
            guidanceCalc.Updated += this.OnPtoRGuidanceUpdated;
            IsTemplateable = true;
            UpdateCalculation(guidanceCalc);
        }

        public override string DisplayName => "P->R Guidance";

        public PointToRouteGuidance GuidanceCalculation => this.guidanceCalc;

        public TrackingDataText PointToRouteTrackingText => this.trackingDataText;

        private void OnPtoRGuidanceUpdated(object sender, EventArgs e)
        {
            // A sender that is not a PointToRouteGuidance becomes null under the as cast and
            // invalidates everything.
            UpdateCalculation(sender as PointToRouteGuidance);
        }

        private void UpdateCalculation(PointToRouteGuidance calc)
        {
            // With exceptions swallowed, a failure part-way, such as in fromPointText, leaves the
            // name and tracking lines showing their earlier values.
            try
            {
                if (calc != null)
                {
                    var now = TimeController.SystemNow;
                    this.fromPointText.UpdateData(now, calc.FromItem as IGuidancePoint);
                    // With no ToItem, only the name line is invalidated; the reference point and
                    // tracking data are still refreshed.
                    if (calc.ToItem != null)
                    {
                        this.nameText.UpdateData(now, calc.ToItem.Path);
                    }
                    else
                    {
                        this.nameText.InvalidateSelfAndChildren();
                    }
                    // Not guarded here, because TrackingDataText.UpdateData checks for a null
                    // tracking result or missing segment data and invalidates its own subtree.
                    this.trackingDataText.UpdateData(now, calc.PointToRouteTracking);                
                }
                else
                {
                    this.InvalidateSelfAndChildren();
                }
            }
            catch
            {
                // just catch the exception so we don't completely fail
            }
        }

        /// <summary>
        /// The constructor sets IsTemplateable to true, so the fixed label is returned unless that
        /// flag is cleared later.
        /// </summary>
        public override string ConfigureItemLabel
        {
            get
            {
                if (IsTemplateable)
                {
                    return "Configure Route Guidance";
                }
                else
                {
                    return base.ConfigureItemLabel;
                }
            }
        }

        public override void Configure()
        {
            if (IsTemplateable)
            {
                ConfigurePointToRouteGuidanceViewModel viewModel = new ConfigurePointToRouteGuidanceViewModel(guidanceCalc);

                DialogHelper.ShowDialog(viewModel, null,
                    new Dictionary<string, object>()
                        {
                            { "ShowInTaskbar", false },
                            { "Owner", System.Windows.Application.Current.MainWindow },
                            { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight }
                        });
            }
            else
            {
                base.Configure();
            }
        }

        public override bool CanConfigure()
        {
            // Configuration rights depend only on the supervisor flag.
            return Common.Security.IsSupervisor;
        }

        protected override void OnCleanup()
        {
            this.guidanceCalc.Updated -= this.OnPtoRGuidanceUpdated;
        }
    }
}
