/*
 * Holds a text observation that displays as its raw value. Rolling several up keeps the first
 * entry's value, source and time unchanged, since text has nothing numeric to combine.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.DataArchive.DataModels
{
    public class StringObs : BaseObs
    {
        public string Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            return Value;
        }

        /// <summary>
        /// The roll function is ignored here, and an empty input returns null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<StringObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            var d = new StringObs()
            {
                DataSourceId = first.DataSourceId,
                Value = first.Value,
                UtcTime = first.UtcTime
            };

            return d;
        }
    }
}
