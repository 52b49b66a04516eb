/*
 * Holds a nullable boolean reading and merges several counted readings into one. Each true or
 * false becomes 1 or 0 and goes to a caller-supplied roll function, and the number it returns is
 * turned back into a bool.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.DataArchive.DataModels
{
    public class BooleanObs : BaseObs
    {
        public bool? Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Returns null when the input is empty or when any entry's value is null. The source id
        /// and time of the result come from the first entry.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<BooleanObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;

            if (first == null)
            {
                return null;
            }

            if (typed.Any(s => s.Obs.Value == null))
            {
                return null;
            }

            var x = roll(typed.Select(s => (s.Obs.Value.Value ? 1.0 : 0, s.Count)));

            // A rolled value of 0.5 or more becomes true. For example, a count-weighted mean over
            // true×3 and false×1 gives 0.75, which becomes true.
            var obs = new BooleanObs()
            {
                DataSourceId = first.DataSourceId,
                Value = x >= 0.5,
                UtcTime = first.UtcTime
            };

            return obs;
        }
    }
}
