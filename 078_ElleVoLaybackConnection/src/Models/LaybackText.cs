/*
 * Builds a tree of display text items for one layback: its attributes, the layback value, a
 * vessel-tracking subtree, and four guidance text items that wrap the layback's own guidance
 * objects. The private Layback property subscribes to the layback's StateChanged event. Each event
 * reads the layback's value, reference and target positions, headings and offline distance. It
 * then pushes them down through LaybackVesselText into LaybackVesselPositionText and
 * LaybackVesselHeadingText, and every level forwards the same system time to its children.
 * Configure opens a dialog chosen by the layback's runtime type. OnCleanup clears the property,
 * which detaches the event handler.
 */
using System;
using System.Collections.Generic;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.LaybackConnection.LocalizedResources;
using ElleVo.LaybackConnection.ViewModels;

namespace ElleVo.LaybackConnection.Models
{
    internal class LaybackText : TextItem
    {
        private readonly AttributesText attributesText;
        private readonly TextItem<Length> laybackValueText;
        private readonly LaybackVesselText pipelineLaybackVesselText;
        private readonly PointToRouteGuidanceText vehicleGuidanceText;
        private readonly PointToRouteGuidanceText laybackGuidanceText;
        private readonly PointToRouteGuidanceText monitorGuidanceText;
        private readonly PointToPointGuidanceText referenceToMonitorGuidanceText;

        /// <summary>
        /// Backing field for Layback; it is assigned only through the property so that the
        /// StateChanged subscription always follows the current value.
        /// </summary>
        private Layback layback;

        public LaybackText(Layback item)
            : base(item)
        {
            // Child names are built from this item's Id plus a child key, so each child's name is
            // scoped under its parent.
            attributesText = new AttributesText(UniqueName.CreateForNamespace(Id, "Attributes", null, null), item);
            laybackValueText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Layback", "Layback Value", null), o => o.ToDistanceString());
            pipelineLaybackVesselText = new LaybackVesselText(UniqueName.CreateForNamespace(Id, "Vessel Tracking", null, null));
            // The guidance text items take the layback's guidance objects directly and are not
            // templateable, while the parent itself is made templateable at the end of the
            // constructor.
            vehicleGuidanceText = new PointToRouteGuidanceText(item.VehicleRouteGuidance) { IsTemplateable = false };
            laybackGuidanceText = new PointToRouteGuidanceText(item.LaybackGuidance) { IsTemplateable = false };
            monitorGuidanceText = new PointToRouteGuidanceText(item.TouchdownMonitorGuidance) { IsTemplateable = false };
            referenceToMonitorGuidanceText = new PointToPointGuidanceText(item.ReferenceToMonitorGuidance) { IsTemplateable = false };

            AddItem(attributesText);
            AddItem(laybackValueText);
            AddItem(pipelineLaybackVesselText);
            AddItem(vehicleGuidanceText);
            AddItem(laybackGuidanceText);
            AddItem(monitorGuidanceText);
            AddItem(referenceToMonitorGuidanceText);

            // Assigned through the property, after all children exist, so that the StateChanged
            // subscription is made and any event raised afterwards finds every child text item
            // ready.
            Layback = item;
            IsTemplateable = true;
        }

        public override string DisplayName
        {
            get { return Strings.Layback; }
        }

        private Layback Layback
        {
            get { return layback; }

            set
            {
                // The equality check stops a second subscription when the same layback is assigned
                // again. The old layback is unsubscribed before the swap so it no longer drives
                // this item, and a null on either side is skipped.
                if (layback != value)
                {
                    if (layback != null)
                        layback.StateChanged -= OnPipelineLaybackStateChanged;

                    layback = value;

                    if (layback != null)
                        layback.StateChanged += OnPipelineLaybackStateChanged;
                }
            }
        }

        public override string ConfigureItemLabel
        {
            get { return "Configure Layback"; }
        }

        public override void Configure()
        {
            object viewModel = null;
            // The dialog is chosen by runtime type: RemoteLayback is tested first, then
            // LocalLayback. Any other type, or a null layback after cleanup, leaves viewModel null
            // and no dialog is shown.
            var remoteLayback = layback as RemoteLayback;
            if (remoteLayback != null)
            {
                viewModel = new ConfigureRemoteLaybackViewModel(remoteLayback, DialogButtons.Ok | DialogButtons.Cancel);
            }
            else
            {
                var localLayback = layback as LocalLayback;
                if (localLayback != null)
                    viewModel = new ConfigureLocalLaybackViewModel(localLayback, DialogButtons.Ok | DialogButtons.Cancel);
            }

            if (viewModel != null)
            {
                // The dialog is kept out of the taskbar and owned by the application's main
                // window.
                DialogHelper.ShowDialog(viewModel, null, new Dictionary<string, object>
                                                             {
                                                                 { "ShowInTaskbar", false }, 
                                                                 { "Owner", System.Windows.Application.Current.MainWindow }
                                                             });
            }
        }

        protected override void OnCleanup()
        {
            base.OnCleanup();

            // Setting null after base cleanup unsubscribes from the layback's StateChanged.
            Layback = null;
        }

        private void OnPipelineLaybackStateChanged(object sender, EventArgs e)
        {
            var systemTime = TimeController.SystemNow;
            // The sender is cast instead of reading the field, and an event from anything that is
            // not a Layback updates nothing.
            var layback = sender as Layback;

            if (layback != null)
            {
                laybackValueText.UpdateData(TimeController.SystemNow, layback.LaybackValue);

                // The target heading is the forward bearing converted to true at the reference
                // position, minus the layback heading offset; for example, a true forward bearing
                // of 90° with an offset of 10° gives a target heading of 80°.
                pipelineLaybackVesselText.UpdateData(systemTime,
                                                     layback.ReferencePosition.Geographic2D,
                                                     layback.ReferenceHeading,
                                                     layback.ReferenceTargetPosition.Geographic2D, 
                                                     layback.ForwardBearing.ToTrue(layback.ReferencePosition.Geographic2D).Subtract(layback.LaybackHeadingOffset),
                                                     layback.VesselOfflineDistance,
                                                     layback.ReferenceName);
            }
        }
    }

    /// <summary>
    /// Groups the vessel name with the position and heading subtrees under one parent, and fans a
    /// single update out to all three.
    /// </summary>
    internal class LaybackVesselText : TextItem
    {
        private readonly TextItem<string> attributesText;
        private readonly LaybackVesselPositionText pipelineLaybackVesselPositionText;
        private readonly LaybackVesselHeadingText pipelineLaybackVesselHeadingText;

        public LaybackVesselText(IUniqueName item)
            : base(item)
        {
            attributesText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Name", null, null), o => o);
            pipelineLaybackVesselPositionText = new LaybackVesselPositionText(UniqueName.CreateForNamespace(Id, "Position", "Position", null));
            pipelineLaybackVesselHeadingText = new LaybackVesselHeadingText(UniqueName.CreateForNamespace(Id, "Heading", "Heading", null));

            AddItem(attributesText);
            AddItem(pipelineLaybackVesselPositionText);
            AddItem(pipelineLaybackVesselHeadingText);
        }

        public void UpdateData(TimeSpan systemTime,
                               Geographic2D currentPosition,
                               Angle currentHeading,
                               Geographic2D targetPosition,
                               Angle targetHeading,
                               Length offline,
                               string vesselName)
        {
            attributesText.UpdateData(systemTime, vesselName);
            pipelineLaybackVesselPositionText.UpdateData(systemTime, currentPosition, targetPosition, offline);
            // Meridian convergence is computed once, at the current position, from the working
            // geodesy in degrees. The same value is passed for both the current and the target
            // azimuth.
            pipelineLaybackVesselHeadingText.UpdateData(systemTime, currentHeading, targetHeading, Angle.FromDegrees(Geodesy.Instance.Working.MeridianConvergence(currentPosition)));
        }
    }

    /// <summary>
    /// Shows the current and target vessel positions and the offline distance.
    /// </summary>
    internal class LaybackVesselPositionText : TextItem
    {
        private readonly Coordinate2DText currentVesselPositionText;
        private readonly Coordinate2DText targetVesselPositionText;
        private readonly TextItem<Length> vesselOfflineText;

        public LaybackVesselPositionText(IUniqueName item)
            : base(item)
        {
            // The WGS84 datum is supplied as a delegate, so it is read whenever the coordinate
            // text calls it rather than once here.
            currentVesselPositionText = new Coordinate2DText(UniqueName.CreateForNamespace(Id, "Current", null, null), () => Geodesy.Instance.WGS84);
            targetVesselPositionText = new Coordinate2DText(UniqueName.CreateForNamespace(Id, "Target", null, null), () => Geodesy.Instance.WGS84);
            vesselOfflineText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "Offline", null, null), o => o.ToDistanceString());
            AddItem(currentVesselPositionText);
            AddItem(targetVesselPositionText);
            AddItem(vesselOfflineText);
        }

        public void UpdateData(TimeSpan systemTime,
                               Geographic2D currentPosition,
                               Geographic2D targetPosition,
                               Length offline)
        {
            // Each position is given both as geographic and as its projected form, converted here.
            currentVesselPositionText.UpdateData(systemTime, currentPosition, currentPosition.ToProjected2D());
            targetVesselPositionText.UpdateData(systemTime, targetPosition, targetPosition.ToProjected2D());
            vesselOfflineText.UpdateData(systemTime, offline);
        }
    }

    /// <summary>
    /// Shows the current and target true azimuths, each with the convergence, and their difference.
    /// </summary>
    internal class LaybackVesselHeadingText : TextItem
    {
        private readonly AzimuthText currentVesselAzimuthText;
        private readonly AzimuthText targetVesselAzimuthText;
        private readonly TextItem<Angle> deltaAzimuthText;

        public LaybackVesselHeadingText(IUniqueName item)
            : base(item)
        {
            currentVesselAzimuthText = new AzimuthText(UniqueName.CreateForNamespace(Id, "Current", null, null));
            targetVesselAzimuthText = new AzimuthText(UniqueName.CreateForNamespace(Id, "Target", null, null));
            deltaAzimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(Id, "Delta", null, null), o => o.ToDisplayAngleString());

            AddItem(currentVesselAzimuthText);
            AddItem(targetVesselAzimuthText);
            AddItem(deltaAzimuthText);
        }

        public void UpdateData(TimeSpan systemTime,
                               Angle currentTrueAzimuth,
                               Angle targetTrueAzimuth,
                               Angle convergence)
        {
            currentVesselAzimuthText.UpdateData(systemTime, currentTrueAzimuth, convergence);
            targetVesselAzimuthText.UpdateData(systemTime, targetTrueAzimuth, convergence);
            // The delta is target minus current, as computed by Angle subtraction; for example, a
            // target of 80° and a current of 70° give 10°.
            deltaAzimuthText.UpdateData(systemTime, targetTrueAzimuth - currentTrueAzimuth);
        }
    }
}
