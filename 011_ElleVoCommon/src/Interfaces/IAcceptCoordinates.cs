/*
 * A disposable consumer of projected 2D coordinates that has a display name and may hold child
 * consumers. CanProcess and Process each come in a single-point form and a list form, so every
 * action has a matching check.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;

namespace ElleVo.Common.Interfaces
{
    public interface IAcceptCoordinates : IDisposable
    {
        string DisplayName { get; }
        IReadOnlyList<IAcceptCoordinates> Children { get; }
        bool CanProcess(Projected2D coordinate);
        void Process(Projected2D coordinate);
        bool CanProcess(IList<Projected2D> coordinates);
        void Process(IList<Projected2D> coordinates);
    }
}
