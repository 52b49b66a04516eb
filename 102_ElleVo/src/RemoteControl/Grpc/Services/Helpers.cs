/*
 * Converts a calibration control and one measurement epoch into the gRPC logging-state message, so
 * a remote client can follow logging progress and the latest beacon and transceiver positions.
 */
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;

namespace ElleVo.RemoteControl.Grpc.Services
{
   internal static class Helpers
   {
      /// <summary>
      /// numObs comes from the caller, while ObservationsRequired is the auto-stop count, so a
      /// client can show progress such as 12 of 50. Angles are sent in decimal degrees and
      /// distances in metres, and StdSlantRange takes the epoch's SigmaObservedX.
      /// </summary>
      public static UsblCalLoggingState GetState(this UsblCalibrationControl control, UsblEpoch epoch, int numObs)
      {
         return new UsblCalLoggingState()
         {
            CalId = control.DatabaseId,
            StationId = control.CurrentLoggingStation.Id,

            NumObservations = numObs,
            ObservationsRequired = control.ControlConfig.AutoStopCount,

            BeaconLat = epoch.BeaconGeo2D.Lat.DecimalDegrees,
            BeaconLon = epoch.BeaconGeo2D.Lon.DecimalDegrees,
            BeaconElev = epoch.BeaconElevation.Metres,
            TcvrLat = epoch.HydrophoneGeographic2D.Lat.DecimalDegrees,
            TcvrLon = epoch.HydrophoneGeographic2D.Lon.DecimalDegrees,
            TcvrElev = epoch.HydrophoneElevation.Metres,

            ShipHeading = epoch.VesselHeading.DecimalDegrees,
            SlantRange = epoch.SlantRange.Metres,
            StdSlantRange = epoch.SigmaObservedX.Metres
         };
      }
   }
}
