/*
 * Maps the model calculation state to the protobuf DitGoState message and back, for sending and
 * receiving over the network. On the way out, invalid counts, speeds, distances and times become
 * null fields. On the way in, a missing TimeTo becomes TimeSpan.MinValue, and nullable lengths and
 * speeds are passed straight to the unit factories.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.DitGo.Models;
using Google.Protobuf.WellKnownTypes;
using ModelCalculationState = ElleVo.ConnectionService.DitGo.Models.CalculationState;
using ModelDitGo = ElleVo.ConnectionService.DitGo.DitGo;
using DtoDitGoState = ElleVo.NavViewCore.Protobuf.State.DitGoState;

namespace ElleVo.ConnectionService.DitGo.NetworkServices
{
	internal static class CalculationStateExtensions
	{

		/// <summary>
		/// Null fields let the receiver tell "no value" apart from zero; LastModified is sent as a
		/// UTC timestamp.
		/// </summary>
		public static DtoDitGoState ToDto(this ModelCalculationState state)
		{
			var result = new DtoDitGoState
			{
				LastModified = state.LastModified.UtcDateTime.ToUniversalTime().ToTimestamp(),
				CurrentCableCount = state.CurrentCableCount.IsValid ? state.CurrentCableCount.Metres : null,
				CurrentCableSpeed = state.CurrentCableSpeed.IsValid ? state.CurrentCableSpeed.MetresPerSecond : null,
				NextCableBodyIndex = state.NextCableBodyIndex,
				DistanceTo = state.DistanceTo.IsValid ? state.DistanceTo.Metres : null,
				TimeTo = ModelCalculationState.IsValid(state.TimeTo) ? state.TimeTo.TotalSeconds : null,
				TimeOf = state.TimeOf.ToTimestamp(),
				IsMarkTriggerEnabled = state.IsMarkTriggerEnabled
			};
			return result;
		}
		/// <summary>
		/// TimeTo falls back to TimeSpan.MinValue when absent, so whatever the sender treated as
		/// invalid arrives as MinValue here.
		/// </summary>
		public static ModelCalculationState FromDto(this DtoDitGoState dto)
		{
			var result = new ModelCalculationState
			{
				LastModified = dto.LastModified.ToDateTimeOffset(),
				CurrentCableCount = Common.Units.Length.FromMetres(dto.CurrentCableCount),
				CurrentCableSpeed = Common.Units.Speed.FromMetersPerSecond(dto.CurrentCableSpeed),
				NextCableBodyIndex = dto.NextCableBodyIndex,
				DistanceTo = Common.Units.Length.FromMetres(dto.DistanceTo),
				TimeTo = dto.TimeTo.HasValue ? TimeSpan.FromSeconds(dto.TimeTo.Value) :  TimeSpan.MinValue,
				TimeOf = dto.TimeOf.ToDateTime(),
				IsMarkTriggerEnabled = dto.IsMarkTriggerEnabled
			};
			return result;
		}
	}
}
