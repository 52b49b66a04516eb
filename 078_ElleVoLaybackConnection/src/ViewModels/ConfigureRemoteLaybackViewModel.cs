/*
 * Shows a RemoteLayback's settings for viewing. Assigning RemotePipelineLayback copies the host
 * source path, route, corridor width, layback value, touchdown flag, touchdown source path and
 * heading offset into properties whose setters are private. A missing guidance source is shown as
 * "--". HasChanges and SaveChanges only defer to the base class. RevertChanges assigns the same
 * layback again to reload the shown values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.LaybackConnection.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.LaybackConnection.ViewModels
{
    internal class ConfigureRemoteLaybackViewModel : ConfigureLaybackViewModel
    {
        public ConfigureRemoteLaybackViewModel(RemoteLayback remotePipelineLayback, DialogButtons buttons = DialogButtons.Close)
            : base(remotePipelineLayback, buttons)
        {
            DisplayName = "Configure Remote Layback";

            RemotePipelineLayback = remotePipelineLayback;
        }

        public Boolean IsEnabled => Common.Security.IsSupervisor;

        private RemoteLayback remotePipelineLayback;
        public RemoteLayback RemotePipelineLayback
        {
            get { return remotePipelineLayback; }
            set
            {
                // The reference is replaced only when it differs, but the refresh below runs on
                // every assignment, and RevertChanges relies on that to reload from an unchanged
                // layback.
                if (remotePipelineLayback != value)
                {
                    remotePipelineLayback = value;
                }

                // A null layback leaves the previously shown values in place.
                if (remotePipelineLayback != null)
                {
                    HostGuidanceSourceName = remotePipelineLayback.ReferenceGuidanceSource != null ? remotePipelineLayback.ReferenceGuidanceSource.Path : "--";
                    // A route that is not a GuidanceObject is shown as no route.
                    SelectedRoute = remotePipelineLayback.Route as GuidanceObject;
                    CorridorWidth = remotePipelineLayback.CorridorWidth;
                    LaybackValue = remotePipelineLayback.LaybackValue;
                    MonitorTouchdown = remotePipelineLayback.MonitorTouchdown;
                    TouchdownMonitorGuidanceSourceName = remotePipelineLayback.TouchdownMonitorGuidanceSource != null ? remotePipelineLayback.TouchdownMonitorGuidanceSource.Path : "--";
                    LaybackHeadingOffset = remotePipelineLayback.LaybackHeadingOffset;
                }
            }
        }

        private String hostGuidanceSourceName;
        public String HostGuidanceSourceName
        {
            get { return hostGuidanceSourceName; }
            private set
            {
                hostGuidanceSourceName = value;
                NotifyOfPropertyChange(() => HostGuidanceSourceName);
            }
        }
        
        private String touchdownMonitorGuidanceSourceName;
        public String TouchdownMonitorGuidanceSourceName
        {
            get { return touchdownMonitorGuidanceSourceName; }
            private set
            {
                touchdownMonitorGuidanceSourceName = value;
            }
        }

        public IEnumerable<IGuidanceObject> Routes => IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidanceRoute);

        private IGuidanceRoute selectedRoute = null;
        /// <summary>
        /// The route is stored as IGuidanceRoute and read back as GuidanceObject, so a value that
        /// is not both reads back as null.
        /// </summary>
        public GuidanceObject SelectedRoute
        {
            get { return selectedRoute as GuidanceObject; }
            set
            {
                selectedRoute = value as IGuidanceRoute;
                NotifyOfPropertyChange(() => SelectedRoute);
            }
        }

        /// <summary>
        /// This is computed from SelectedRoute on each read and shows "--" when there is no route.
        /// </summary>
        public String SelectedRouteName => SelectedRoute == null ? "--" : SelectedRoute.Name;

        private Boolean monitorTouchdown = false;
        public Boolean MonitorTouchdown
        {
            get { return monitorTouchdown; }
            private set
            {
                // MonitorTouchdown and CorridorWidth notify only on a real change.
                // LaybackHeadingOffset and LaybackValue notify on every set.
                if (value != monitorTouchdown)
                {
                    monitorTouchdown = value;
                    NotifyOfPropertyChange(() => MonitorTouchdown);
                }
            }
        }

        private Length corridorWidth;
        public Length CorridorWidth
        {
            get { return corridorWidth; }
            private set
            {
                if (value != corridorWidth)
                {
                    corridorWidth = value;
                    NotifyOfPropertyChange(() => CorridorWidth);
                }
            }
        }
        
        private Angle laybackHeadingOffset;
        public Angle LaybackHeadingOffset
        {
            get { return laybackHeadingOffset; }
            private set
            {
                laybackHeadingOffset = value;
                NotifyOfPropertyChange(() => LaybackHeadingOffset);
            }
        }

        private Length laybackValue;
        public Length LaybackValue
        {
            get { return laybackValue; }
            private set
            {
                laybackValue = value;
                NotifyOfPropertyChange(() => LaybackValue);
            }
        }

        public override Boolean HasChanges()
        {
            return base.HasChanges();
        }

        public override void SaveChanges()
        {
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            base.RevertChanges();

            // Assigning the held layback to itself re-runs the setter's refresh of every shown
            // value.
            RemotePipelineLayback = remotePipelineLayback;
        }
    }
}
