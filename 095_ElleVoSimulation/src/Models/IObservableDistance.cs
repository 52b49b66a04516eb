/*
 * Contract for a disposable distance source that can be loaded, asked for a length given a maximum
 * age and written to XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    internal interface IObservableDistance : IDisposable
    {
        void Load();
        Length GetDistance(TimeSpan maxAge);
        XElement ToXElement(XName name);
    }
}
