/*
 * Collects one snapshot of per-sensor states for a connection, dropping null entries and exposing
 * the list read-only.
 */
using System.Collections.Generic;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class MagneticFieldConnectionState
{
    private readonly List<MagneticFieldSensorState> _states = [];

    public MagneticFieldConnectionState()
    {
    }

    public IReadOnlyList<MagneticFieldSensorState> SensorStates => _states;

    public void AddSensorState(MagneticFieldSensorState state)
    {
        if (state == null)
            return;

        _states.Add(state);
    }
}
