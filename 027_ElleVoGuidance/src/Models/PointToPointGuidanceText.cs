/*
 * Shows a point-to-point guidance calculation as a From point, a To point and the tracking result
 * between them, each in its own child text. The constructor builds the children, subscribes to
 * Updated and fills them once. Every update stamps all three children with one clock reading.
 * Exceptions during an update are swallowed, configuration opens a supervisor-only dialog on a
 * view model for the calculation, and OnCleanup unsubscribes.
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
    public class PointToPointGuidanceText : GuidanceCalculationText
    {
        private readonly PointToPointGuidance guidanceCalc;
        private readonly GuidancePointText fromPointText;
        private readonly GuidancePointText toPointText;
        private readonly PointToPointTrackingText pointToPointTrackingText;

        public PointToPointGuidanceText(PointToPointGuidance item)
            : base(item)
        {
            this.guidanceCalc = item;

            this.fromPointText = new GuidancePointText(UniqueName.CreateForNamespace(Id, "From"));
            this.toPointText = new GuidancePointText(UniqueName.CreateForNamespace(Id, "To"));
            this.pointToPointTrackingText = new PointToPointTrackingText(UniqueName.CreateForNamespace(Id, "Guidance"), true);

            AddItem(fromPointText);
            AddItem(toPointText);
            AddItem(pointToPointTrackingText);

            // Subscribing after the AddItem calls means any event raised from here on finds all
            // three children in place.
            guidanceCalc.Updated += this.OnGuidanceCalculationUpdated;
            IsTemplateable = true;

            UpdateCalculation(guidanceCalc);
        }

        public PointToPointGuidance GuidanceCalculation => this.guidanceCalc;

        public PointToPointTrackingText PointToPointTrackingText => this.pointToPointTrackingText;

        public override string DisplayName => "P->P Guidance";

        private void OnGuidanceCalculationUpdated(object sender, EventArgs e)
        {
            // The as cast turns a sender of another type into null, which invalidates the whole
            // subtree.
            UpdateCalculation(sender as PointToPointGuidance);
        }

        private void UpdateCalculation(PointToPointGuidance calc)
        {
            // An exception from any child stops the remaining updates, so children already updated
            // keep their new values and later ones keep what they showed before.
            try
            {
                if (calc != null)
                {
                    // Read once so that the From, To and tracking texts share one timestamp, even
                    // if the clock moves between calls.
                    var now = TimeController.SystemNow;
                    // FromItem and ToItem are cast with as, so an item that does not implement
                    // IGuidancePoint reaches the point text as null.
                    this.fromPointText.UpdateData(now, calc.FromItem as IGuidancePoint);
                    this.toPointText.UpdateData(now, calc.ToItem as IGuidancePoint);
                    this.pointToPointTrackingText.UpdateData(now, calc.PointToPointTracking);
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

        public override string ConfigureItemLabel
        {
            get
            {
                if (IsTemplateable)
                {
                    return "Configure Point to Point Guidance";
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
                ConfigurePointToPointGuidanceViewModel viewModel = new ConfigurePointToPointGuidanceViewModel(guidanceCalc);

                // The options are keyed by WPF window property names: hidden from the taskbar,
                // owned by the application's main window, and sized to fit its content.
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
            return Common.Security.IsSupervisor;
        }

        protected override void OnCleanup()
        {
            // Removing the handler stops the calculation from holding this item and updating it
            // after cleanup.
            this.guidanceCalc.Updated -= this.OnGuidanceCalculationUpdated;
        }
    }
}
