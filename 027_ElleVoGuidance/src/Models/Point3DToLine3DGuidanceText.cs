/*
 * Displays a Point3D-to-Line3D guidance calculation and refreshes it whenever the calculation
 * raises Updated. One Point3DToPoint3DTrackingText child receives the calculation's TrackingData:
 * once in the constructor, then on every event. A null calculation clears the display by
 * invalidating this item and its children. Supervisors can open a configuration dialog for the
 * calculation, and OnCleanup unsubscribes from the event.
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
    internal class Point3DToLine3DGuidanceText : GuidanceCalculationText
    {
        private readonly Point3DToLine3DGuidance guidanceCalc;
        private readonly Point3DToPoint3DTrackingText point3DToLine3DTrackingText;

        public Point3DToLine3DGuidanceText(Point3DToLine3DGuidance item)
            : base(item)
        {
            this.guidanceCalc = item;
            // Holds a Point3DToPoint3DTrackingText, the same child type the Line3D guidance text
            // uses, fed from TrackingData.
            this.point3DToLine3DTrackingText = new Point3DToPoint3DTrackingText(UniqueName.CreateForNamespace(Id, "Guidance"));
            AddItem(this.point3DToLine3DTrackingText);

            guidanceCalc.Updated += this.OnGuidanceCalculationUpdated;

            this.IsTemplateable = true;

            // Called directly so the text shows the current result before the first Updated event
            // arrives.
            UpdateCalculation(guidanceCalc);
        }

        public Point3DToLine3DGuidance GuidanceCalculation => this.guidanceCalc;

        public Point3DToPoint3DTrackingText Point3DToPoint3DTrackingText => this.point3DToLine3DTrackingText;

        public override String DisplayName => "Point3D->Line3D Guidance";


        private void OnGuidanceCalculationUpdated(object sender, EventArgs e)
        {
            // An as cast: a sender that is not a Point3DToLine3DGuidance arrives as null and takes
            // the invalidate branch.
            UpdateCalculation(sender as Point3DToLine3DGuidance);
        }

        private void UpdateCalculation(Point3DToLine3DGuidance calc)
        {
            if (calc != null)
            {
                this.point3DToLine3DTrackingText.UpdateData(calc.TrackingData);
            }
            else
            {
                this.InvalidateSelfAndChildren();
            }
        }


        /// <summary>
        /// While IsTemplateable is true, as the constructor leaves it, the label is the fixed
        /// string below.
        /// </summary>
        public override string ConfigureItemLabel
        {
            get
            {
                if (IsTemplateable)
                {
                    return "Configure Point3D to Line3D Guidance";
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
                ConfigurePoint3DToLine3DGuidanceViewModel viewModel = new ConfigurePoint3DToLine3DGuidanceViewModel(guidanceCalc);

                // The options are keyed by WPF window property names: no taskbar entry, owned by
                // the application's main window, and sized to its content.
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
            // Only the supervisor flag decides this, whatever IsTemplateable holds.
            return Common.Security.IsSupervisor;
        }

        /// <summary>
        /// Must remove the same handler that the constructor added, or the calculation keeps a
        /// reference to this item.
        /// </summary>
        protected override void OnCleanup()
        {
            this.guidanceCalc.Updated -= this.OnGuidanceCalculationUpdated;
        }
    }
}
