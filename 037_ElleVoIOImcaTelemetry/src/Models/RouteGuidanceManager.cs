using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;

namespace ElleVo.IO.ImcaTelemetry.Models
{
    /// <summary>
    /// Manages available route guidance.
    /// </summary>
    static class RouteGuidanceManager
    {
        /// <summary>
        /// Get a set of all available route guidance calculations.
        /// </summary>
        public static IEnumerable<PointToRouteGuidance> AvailableRouteGuidanceCalculations()
        {
            var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();
            // The None entry always comes first, so the list offers a "no guidance" choice even
            // when no services are registered.
            yield return PointToRouteGuidance.None;
            foreach (var guidance in guidanceServices.SelectMany(i => i.Items).OfType<PointToRouteGuidance>())
            {
                yield return guidance;
            }
        }

        /// <summary>
        /// Find a route guidance calculation with a specified identifier.
        /// </summary>
        public static PointToRouteGuidance FindRouteGuidanceCalculation(Guid id)
        {
            var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();
            var guidanceCalculations =
                from item in guidanceServices.SelectMany(i => i.Items)
                where item is PointToRouteGuidance
                select item as PointToRouteGuidance;

            // An unknown id resolves to None rather than null, so callers need no null check.
            return guidanceCalculations.FirstOrDefault(i => i.Id == id) ?? PointToRouteGuidance.None;
        }
    }
}
