/*
 * Contract for a disposable angle source that can be loaded, written to XML and asked for an angle
 * given a maximum age.
 */
using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    internal interface IObservableAngle : IDisposable
    {

        XElement ToXElement(XName name);
        void Load();

        Angle GetAngle(TimeSpan maxAge);
    }
}
