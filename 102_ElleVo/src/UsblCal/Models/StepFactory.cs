/*
 * Builds calibration step configurations and waypoint positions around a center point. The
 * locations are the center, when over-top collection is on, and four cardinal points at the
 * configured radius, offset 0, 90, 180 and 270 degrees from the primary heading. Each location
 * gets one, two or four headed steps, depending on its collection option. Steps are matched by
 * generated name in the supplied existing list and reused, with only their location and heading
 * overwritten, so regenerating keeps existing step objects. The combined list is then colored by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.UsblCal.Models
{
    internal static class StepFactory
    {
        /// <summary>
        /// Order is Center, then Top, Right, Bottom and Left. With over-top on, Top and Bottom are
        /// reversed; with it off, Right and Left are. Example, over-top on with
        /// PrimaryAndReciprocal: Center +0, +180; Top +180, +0; Right +0, +180; Bottom +180, +0;
        /// Left +0, +180.
        /// </summary>
        public static IList<StationDataConfig> GenerateSteps(string calibrationName, IHaveCollectionSettings controlConfig, Geographic2D centerPoint, List<StationDataConfig> stations)
        {
            var result = new List<StationDataConfig>();
            if (controlConfig.CollectOverTop)
            {
                result.AddRange(CreateStepsAtLocation(calibrationName, "Center", StepLocation.Center, controlConfig.OverTopOption, controlConfig.AutoStop ? controlConfig.AutoStopCount : null, centerPoint, controlConfig.PrimaryHeading, stations));
            }

            if (controlConfig.CollectAtCardinals)
            {
                // Each cardinal point comes from Direct, using the center, the radius and the
                // primary heading plus 0, 90, 180 or 270 degrees, the same offsets GetOffset
                // supplies.
                var geographic2D = Geodesy.Instance.Working.Direct(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading);
                result.AddRange(CreateStepsAtLocation(calibrationName, "Top", StepLocation.Top, controlConfig.CardinalOption, controlConfig.AutoStop ? controlConfig.AutoStopCount : null, geographic2D, controlConfig.PrimaryHeading, stations, controlConfig.CollectOverTop));

                geographic2D = Geodesy.Instance.Working.Direct(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading + Angle.FromDegrees(90));
                result.AddRange(CreateStepsAtLocation(calibrationName, "Right", StepLocation.Right, controlConfig.CardinalOption, controlConfig.AutoStop ? controlConfig.AutoStopCount : null, geographic2D, controlConfig.PrimaryHeading, stations, !controlConfig.CollectOverTop));

                geographic2D = Geodesy.Instance.Working.Direct(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading + Angle.FromDegrees(180));
                result.AddRange(CreateStepsAtLocation(calibrationName, "Bottom", StepLocation.Bottom, controlConfig.CardinalOption, controlConfig.AutoStop ? controlConfig.AutoStopCount : null, geographic2D, controlConfig.PrimaryHeading, stations, controlConfig.CollectOverTop));

                geographic2D = Geodesy.Instance.Working.Direct(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading + Angle.FromDegrees(270));
                result.AddRange(CreateStepsAtLocation(calibrationName, "Left", StepLocation.Left, controlConfig.CardinalOption, controlConfig.AutoStop ? controlConfig.AutoStopCount : null, geographic2D, controlConfig.PrimaryHeading, stations, !controlConfig.CollectOverTop));
            }

            // Colors follow the final list position, so reused steps are recolored and any change
            // in order or in options shifts every later color.
            int i = 0;
            foreach (var step in result)
            {
                step.Color = StationData.GetStationColor(i);
                i++;
            }

            return result;
        }

        /// <summary>
        /// Yields lazily the same locations, in the same order, as GenerateSteps, named like "Cal1
        /// - Center" or "Cal1 - Left".
        /// </summary>
        public static IEnumerable<(string Name, Geographic2D Position)> GenerateWaypointLocations(string calibrationName, IHaveCollectionSettings controlConfig, Geographic2D centerPoint)
        {
            if (controlConfig.CollectOverTop)
            {
                yield return (WaypointName(calibrationName, StepLocation.Center), centerPoint);
            }

            if (controlConfig.CollectAtCardinals)
            {
                yield return (WaypointName(calibrationName, StepLocation.Top), GetGeographic2D(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading, StepLocation.Top));
                yield return (WaypointName(calibrationName, StepLocation.Right), GetGeographic2D(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading, StepLocation.Right));
                yield return (WaypointName(calibrationName, StepLocation.Bottom), GetGeographic2D(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading, StepLocation.Bottom));
                yield return (WaypointName(calibrationName, StepLocation.Left), GetGeographic2D(centerPoint, controlConfig.Radius, controlConfig.PrimaryHeading, StepLocation.Left));
            }
        }

        static string WaypointName(string calName, StepLocation loc)
        {
            return $"{calName} - {loc}";
        }

        static Geographic2D GetGeographic2D(Geographic2D center, Length radius, Angle primaryHeading, StepLocation loc)
        {
            return Geodesy.Instance.Working.Direct(center, radius, primaryHeading + GetOffset(loc));
        }

        /// <summary>
        /// Center and Top both get a zero offset; a value outside the enum throws.
        /// </summary>
        static Angle GetOffset(StepLocation loc)
        {
            switch (loc)
            {
                case StepLocation.Top:
                    return Angle.Empty;
                case StepLocation.Right:
                    return Angle.FromDegrees(90);
                case StepLocation.Bottom:
                    return Angle.FromDegrees(180);
                case StepLocation.Left:
                    return Angle.FromDegrees(270);
                case StepLocation.Center:
                    return Angle.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(loc), loc, null);
            }
        }

        /// <summary>
        /// Names follow "calName: locationName +N⁰". Example, calName "Cal1", location "Top" and
        /// FourHeadings give +0⁰, +90⁰, +180⁰ and +270⁰, with headings of the primary heading plus
        /// those angles. PrimaryAndReciprocal gives only +0⁰ and +180⁰, and any other option gives
        /// +0⁰ alone.
        /// </summary>
        public static List<StationDataConfig> CreateStepsAtLocation(string calName, string locationName, StepLocation location, UsblCalDataCollectionOption option, int? autoStop, Geographic2D targetlocation, Angle primaryHeading, List<StationDataConfig> existingSteps, bool reverseOrder = false)
        {
            var result = new List<StationDataConfig>();

            var steps = existingSteps;

            var stationName = $"{calName}: {locationName} +{0}⁰";
            // Exact name match; a reused step keeps its StepLocation and other settings. New steps
            // go only into the returned list and are not added to existingSteps.
            var existingStep = steps.FirstOrDefault(s => s.Name == stationName);
            var station = existingStep ?? new StationDataConfig { Name = stationName, StepLocation = location };
            station.Location = new Geographic2D(targetlocation);
            station.TargetHeading = primaryHeading;
            result.Add(station);

            if (option == UsblCalDataCollectionOption.FourHeadings)
            {
                stationName = $"{calName}: {locationName} +{90}⁰";
                existingStep = steps.FirstOrDefault(s => s.Name == stationName);
                station = existingStep ?? new StationDataConfig { Name = stationName, StepLocation = location };
                station.Location = new Geographic2D(targetlocation);
                station.TargetHeading = primaryHeading + Angle.FromDegrees(90);
                result.Add(station);
            }

            if (option == UsblCalDataCollectionOption.PrimaryAndReciprocal || option == UsblCalDataCollectionOption.FourHeadings)
            {
                stationName = $"{calName}: {locationName} +{180}⁰";
                existingStep = steps.FirstOrDefault(s => s.Name == stationName);
                station = existingStep ?? new StationDataConfig { Name = stationName, StepLocation = location };
                station.Location = new Geographic2D(targetlocation);
                station.TargetHeading = primaryHeading + Angle.FromDegrees(180);
                result.Add(station);
            }

            if (option == UsblCalDataCollectionOption.FourHeadings)
            {
                stationName = $"{calName}: {locationName} +{270}⁰";
                existingStep = steps.FirstOrDefault(s => s.Name == stationName);
                station = existingStep ?? new StationDataConfig { Name = stationName, StepLocation = location };
                station.Location = new Geographic2D(targetlocation);
                station.TargetHeading = primaryHeading + Angle.FromDegrees(270);
                result.Add(station);
            }

            // Reverses the whole list, e.g. +270, +180, +90, +0 for FourHeadings.
            if (reverseOrder)
            {
                result.Reverse();
            }
            return result;
        }
    }
}
