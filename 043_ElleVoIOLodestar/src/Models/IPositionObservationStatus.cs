/*
 * Read-only view of one position observation: its times, whether it is enabled and valid, its
 * latitude, longitude and depth residuals, its Mahalanobis distance, and a rejection message.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Models
{
    public interface IPositionObservationStatus
    {
        TimeSpan SystemTime { get; }
        bool IsEnabled { get; }
        TimeSpan SonSystemTimeOfValidity { get; }
        Angle ResidualLat { get; }
        Angle ResidualLon { get; }
        float MahalanobisDistance { get; }
        bool IsValid { get; }
        string RejectionStatusMessage { get; }
        Length ResidualDepth { get; }
    }
}
