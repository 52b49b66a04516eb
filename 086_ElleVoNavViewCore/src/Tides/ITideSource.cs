/*
 * A named tide source raising NewObservation with a TideRecord, a Length and a Pressure together.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using System;

namespace ElleVo.NavViewCore.Tides
{
    public interface ITideSource
    {
        string Name { get; set; }
        event EventHandler<EventArgs<Tuple<TideRecord, Length, Pressure>>> NewObservation;
    }
}
