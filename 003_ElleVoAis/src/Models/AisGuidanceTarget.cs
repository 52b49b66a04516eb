/*
 * Wraps one AIS target as a guidance body by copying the target's outline, position, elevation,
 * heading and east/north velocity into the base class, and refreshes these whenever the target
 * raises Updated. The AisTarget setter does the first copy and also holds the event subscription.
 * It detaches from the previous target, copies the new target's state, calls NotifyUpdated, and
 * only then attaches OnChanged. OnChanged repeats the dynamic part of that copy and also refreshes
 * Name, but it does nothing unless the sender is an AisTarget instance.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.Geodetics;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Single position and orientation guidance target.
    /// </summary>
    internal class AisGuidanceTarget : GuidanceBody
    {
        private IAisTarget aisTarget;

        public AisGuidanceTarget(IAisTarget aisTarget)
            : base(aisTarget)
        {
            AisTarget = aisTarget;
        }

        /// <summary>
        /// Assigning the same reference returns early, so OnChanged is never subscribed twice. A
        /// replaced target is unsubscribed first and cannot keep updating this body.
        /// </summary>
        protected IAisTarget AisTarget
        {
            get { return aisTarget; }
            set
            {
                if (ReferenceEquals(aisTarget, value))
                {
                    return;
                }

                if (aisTarget != null)
                {
                    aisTarget.Updated -= OnChanged;
                }

                aisTarget = value;

                if (aisTarget != null)
                {
                    Item = aisTarget;

                    // The outline is measured around the reference point, with port and bow
                    // negated and starboard and stern positive. For example, port 5, bow 20,
                    // starboard 5 and stern 80 give a rect from (-5,-20) to (5,80), which is 10
                    // wide and 100 long. Missing static data gives a zero-size rect at the origin.
                    var bounds = new Rect(
                        new Point(
                            -(aisTarget.StaticData?.DimensionToPort.Projected2DValue ?? 0),
                            -(aisTarget.StaticData?.DimensionToBow.Projected2DValue ?? 0)
                        ),
                        new Point(
                            aisTarget.StaticData?.DimensionToStarboard.Projected2DValue ?? 0,
                            aisTarget.StaticData?.DimensionToStern.Projected2DValue ?? 0)
                        );

                    Bounds = bounds;
                    
                    Geographic2D = (LazyGeographic2D) aisTarget.DynamicData.WorkingGeographic2D;
                    Elevation = aisTarget.DynamicData.Altitude;

                    Heading = aisTarget.DynamicData.Heading;
                    // Course is measured clockwise from north, so east = speed·sin(course) and
                    // north = speed·cos(course). For example, 10 m/s on a course of 90° gives east
                    // 10 and north about 0.
                    var vEast = Speed.FromMetersPerSecond(aisTarget.DynamicData.Speed.MetresPerSecond * Math.Sin(aisTarget.DynamicData.Course.Radians));
                    var vNorth = Speed.FromMetersPerSecond(aisTarget.DynamicData.Speed.MetresPerSecond * Math.Cos(aisTarget.DynamicData.Course.Radians));
                    VelocityEast = vEast;
                    VelocityNorth = vNorth;                    

                    NotifyUpdated();

                    aisTarget.Updated += OnChanged;
                }
            }
        }

        /// <summary>
        /// Name, position and elevation are read from the sender, but heading and velocity are read
        /// from the stored aisTarget field. A sender that is not an AisTarget is ignored.
        /// </summary>
        protected virtual void OnChanged(object sender, EventArgs e)
        {
            var target = sender as AisTarget;

            if (target != null)
            {
                Name = target.Name;
                Geographic2D = (LazyGeographic2D) target.DynamicData.WorkingGeographic2D;
                Elevation = target.DynamicData.Altitude;
                Heading = aisTarget.DynamicData.Heading;
                var vEast = Speed.FromMetersPerSecond(aisTarget.DynamicData.Speed.MetresPerSecond * Math.Sin(aisTarget.DynamicData.Course.Radians));
                var vNorth = Speed.FromMetersPerSecond(aisTarget.DynamicData.Speed.MetresPerSecond * Math.Cos(aisTarget.DynamicData.Course.Radians));
                VelocityEast = vEast;
                VelocityNorth = vNorth;                
                NotifyUpdated();
            }
        }
    }
}
