/*
 * Converts magnetic field connection state between the model types and their protobuf DTOs in both
 * directions. The connection-level ToDto and FromDto walk the sensor states in order and pass each
 * one to the sensor-level overload, so sensor order is kept. A sensor Id travels as a string and
 * its heat map as bytes.
 */
using System;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;
using Google.Protobuf;
using MagneticFieldConnectionStateDto = ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionState;
using MagneticFieldSensorStateDto = ElleVo.NavViewCore.Protobuf.State.MagneticFieldSensorState;

namespace ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices
{
    internal static class CalculationStateExtensions
    {
        public static MagneticFieldConnectionStateDto ToDto(this MagneticFieldConnectionState state)
        {
            MagneticFieldConnectionStateDto dto = new();

            foreach (MagneticFieldSensorState sensorState in state.SensorStates)
            {
                dto.MagneticFieldSensorStates.Add(sensorState.ToDto());
            }

            return dto;
        }

        public static MagneticFieldConnectionState FromDto(this MagneticFieldConnectionStateDto dto)
        {
            MagneticFieldConnectionState state = new();

            foreach (MagneticFieldSensorStateDto sensorState in dto.MagneticFieldSensorStates)
            {
                state.AddSensorState(sensorState.FromDto());
            }

            return state;
        }

        public static MagneticFieldSensorStateDto ToDto(this MagneticFieldSensorState state)
        {
            return new MagneticFieldSensorStateDto()
            {
                Id = state.Id.ToString(),
                Version = state.Version,
                HeatMapData = ByteString.CopyFrom(state.HeatMapData),
                RangeMin = state.RangeMin,
                RangeMax = state.RangeMax
            };
        }

        public static MagneticFieldSensorState FromDto(this MagneticFieldSensorStateDto dto)
        {
            // Guid.Parse throws a FormatException for an Id that is not a Guid string, which
            // aborts the whole connection-level FromDto loop.
            return new MagneticFieldSensorState(Guid.Parse(dto.Id), dto.Version, 
                dto.RangeMin, dto.RangeMax, dto.HeatMapData.ToByteArray());
        }
    }
}
