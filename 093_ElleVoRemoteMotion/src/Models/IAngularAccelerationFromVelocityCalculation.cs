/*
 * Contract for turning angular velocity observations into angular acceleration observations, with
 * XML persistence of its settings and an event when they change.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RemoteMotion.Models
{
    internal interface IAngularAccelerationFromVelocityCalculation
    {
        XElement ToXElement(XName name);
        AngularAccelerationObservation Add(AngularVelocityObservation observation);

        event EventHandler ConfigChanged;
    }
}
