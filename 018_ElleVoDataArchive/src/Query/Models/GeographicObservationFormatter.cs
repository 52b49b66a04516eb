using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Formats positions into the output CRS. The formatting function depends on the source CRS of
    /// the observation, so it is built from the first observation of each source CRS and reused.
    /// </summary>
    public class GeographicObservationFormatter : IObservationFormatter
    {
        private readonly Func<Geographic2DObservation, IHorizontalCrs, List<FormattableItem>, Func<Geographic2DObservation, IEnumerable<string>>> factory;
        private readonly Dictionary<int, Func<Geographic2DObservation, IEnumerable<string>>> functions = new Dictionary<int, Func<Geographic2DObservation, IEnumerable<string>>>();

        public GeographicObservationFormatter(IHorizontalCrs outputCrs, List<FormattableItem> items,
            Func<Geographic2DObservation, IHorizontalCrs, List<FormattableItem>, Func<Geographic2DObservation, IEnumerable<string>>> factory)
        {
            OutputCrs = outputCrs;
            Items = items;
            this.factory = factory;
        }

        public IHorizontalCrs OutputCrs { get; }

        public List<FormattableItem> Items { get; }

        public string[] FormatObs(Observation obs)
        {
            var observation = (Geographic2DObservation)obs;
            if (!functions.TryGetValue(observation.CrsCode, out var function))
                functions[observation.CrsCode] = function = factory(observation, OutputCrs, Items);
            return function(observation).ToArray();
        }
    }

    /// <summary>
    /// Formats event observations (a position with its event data) into the output CRS, building
    /// the formatting function for each source CRS as <see cref="GeographicObservationFormatter"/> does.
    /// </summary>
    public class EventFormatter : IObservationFormatter
    {
        private readonly Func<EventObservation, IHorizontalCrs, List<FormattableItem>, Func<EventObservation, IEnumerable<string>>> factory;
        private readonly Dictionary<int, Func<EventObservation, IEnumerable<string>>> functions = new Dictionary<int, Func<EventObservation, IEnumerable<string>>>();

        public EventFormatter(IHorizontalCrs outputCrs, List<FormattableItem> items,
            Func<EventObservation, IHorizontalCrs, List<FormattableItem>, Func<EventObservation, IEnumerable<string>>> factory)
        {
            OutputCrs = outputCrs;
            Items = items;
            this.factory = factory;
        }

        public IHorizontalCrs OutputCrs { get; }

        public List<FormattableItem> Items { get; }

        public string[] FormatObs(Observation obs)
        {
            var observation = (EventObservation)obs;
            var crsCode = observation.Position.CrsCode;
            if (!functions.TryGetValue(crsCode, out var function))
                functions[crsCode] = function = factory(observation, OutputCrs, Items);
            return function(observation).ToArray();
        }
    }
}
