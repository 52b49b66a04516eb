using System;

namespace ElleVo.NetworkService.SerialTelemetry.Models {
	public interface ITelemetryControl {
		/// <summary>
		/// Sends an unsolicited one way message. The local end will not blocked waiting for a response.
		/// </summary>
		void BroadcastMessage(TelemetryBroadcast message);

		Action<TelemetryBroadcast> OnBroadcastReceived { get; set; }

		/// <summary>
		/// A null timeout leaves the wait length to the implementation.
		/// </summary>
		TelemetryResponse SendCommand(TelemetryCommand command, TimeSpan? timeout = null);

		/// <summary>
		/// The returned response is sent back to the peer that issued the command.
		/// </summary>
		Func<TelemetryCommand, TelemetryResponse> OnCommandReceived { get; set; }

		Action<TelemetryResponse> OnResponseReceived { get; set; }
	}
}
