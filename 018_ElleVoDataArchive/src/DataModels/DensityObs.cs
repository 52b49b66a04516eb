/*
 * Holds a single density value with an optional sigma, formats it for display and builds aggregate
 * statistics from a query of densities. GetRollUpAsync reduces the whole query to one value and a
 * row count in a single database round trip. RollUp combines several of those results into one
 * observation with a caller-supplied function and keeps the first entry's data source and time.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.DataArchive.DataModels
{
    public class DensityObs : BaseObs
    {
        public double Density { get; set; }
        public double? DensitySigma { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// The density always prints with six decimals. The sigma follows after a space only when
        /// it is present, so 1.025 and 0.002 give "1.025000 0.002000".
        /// </summary>
        public override string GetDisplayText()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0:0.000000}", Density);

            if (DensitySigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", DensitySigma);
            }

            return sb.ToString();
        }

        public static async Task<RollUpObservation<DensityObs>> GetRollUpAsync(IQueryable<DensityObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> queryRollUp = null;
            if (outputType == StatOption.Average)
            {
                // The constant group key folds all rows into one group, so the query yields one
                // row, or none for an empty input.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Average(s => s.Density),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Min)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Min(s => s.Density),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Max)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Max(s => s.Density),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The standard deviation comes back nullable, and ?? 0.0 maps a null result to 0
                // so it fits the non-nullable Value.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = DbFunctions.StandardDeviation(g.Select(s => s.Density)) ?? 0.0,
                                   Count = g.Count()
                               });
            }

            var first = await queryRollUp.ToListAsync();

            // With no rows there is nothing to summarise, so null is returned.
            if (!first.Any())
            {
                return null;
            }

            var computed = first.First();

            return new RollUpObservation<DensityObs>(
                new DensityObs()
                {
                    Density = computed.Value,
                },
                outputType,
                computed.Count);
        }

        /// <summary>
        /// roll gets one (density, count) pair per entry. For an empty input the method returns
        /// null before roll is called.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<DensityObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            var Density = roll(typed.Select(s => (s.Obs.Density, s.Count)));

            // The sigma is not combined and stays null.
            var d = new DensityObs()
            {
                DataSourceId = first.DataSourceId,
                Density = Density,
                UtcTime = first.UtcTime
            };

            return d;
        }
    }
}
