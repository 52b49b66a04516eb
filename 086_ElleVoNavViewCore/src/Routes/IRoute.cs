/*
 * A uniquely named route exposing its ordered nodes and a Changed event.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRoute : IUniqueName
    {
        IReadOnlyList<Node> Nodes { get; }

        event EventHandler<EventArgs> Changed;
    }
}
