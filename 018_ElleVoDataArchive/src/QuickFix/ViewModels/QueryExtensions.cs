/*
 * Extension methods that connect stored fix queries, their parsed configuration, output formatters
 * and the archive database. FromDb turns the XML kept on a FixQuery into a QuickFixQueryConfig.
 * FormatResults reads that configuration's formatter entries, building a data source provider and
 * a formatter for each one. GetOneObservationAsync uses a data source's observation type code to
 * choose the matching table and reads one row from it as an Observation. The methods keep no
 * shared state and may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal static class QueryExtensions
    {
        /// <summary>
        /// Rebuilds a query configuration from the XML text in query.Data. A fresh
        /// QuickFixQueryConfig is created on each call, so changes to the returned object are never
        /// written back to the FixQuery.
        /// </summary>
        public static QuickFixQueryConfig FromDb(this FixQuery query)
        {
            // XElement.Parse throws XmlException when Data is not well-formed XML, and
            // ArgumentNullException when it is null. In either case no configuration is returned.
            XElement config = XElement.Parse(query.Data);
            QuickFixQueryConfig queryConfig = new QuickFixQueryConfig();
            // The new config is filled in from the parsed element. Any value it does not read from
            // the XML keeps the default set by its constructor.
            queryConfig.FromXElement(config);
            return queryConfig;
        }

        public static void PublishResults(this QuickFixQueryConfig config, List<string> formattedRows, string filePath)
        {
        }
        /// <summary>
        /// Handles each formatter entry in the order FormatterConfigs gives them, so formatters are
        /// created and configured in that same order.
        /// </summary>
        public static string FormatResults(this Dictionary<Guid, Observation> observations, QuickFixQueryConfig queryConfig)
        {
            var sb = new StringBuilder();
            //Now create the proper formatters for the observations type
            foreach (var formatterConfig in queryConfig.FormatterConfigs)
            {
                // A provider is built from the entry's observation type and its data provider's
                // source id, name and path. That provider is then passed to
                // FormatterFactory.Create together with a false flag.
                var formatter =
                    FormatterFactory.Create(
                        QueryDataSourceProviderFactory.Create(formatterConfig.GetObservationType(),
                            formatterConfig.DataProvider.DataSourceId, formatterConfig.DataProvider.Name,
                            formatterConfig.DataProvider.Path), false);
                // The new formatter is created without the entry's settings, so UpdateConfig must
                // run before the formatter is used.
                formatter.UpdateConfig(formatterConfig);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns one stored observation for the data source, or null when its table has no row
        /// for ds.Id. The query sets no ordering, so the database decides which matching row is
        /// returned.
        /// </summary>
        public static async Task<Observation> GetOneObservationAsync(this DataArchiveContext context, DataSource ds)
        {
            // ObservationTypeId is nullable, and calling .Value on a null id throws
            // InvalidOperationException before any query is sent. The integer is cast directly to
            // DbObservationType, so the stored codes must match the enum's numeric values.
            switch ((DbObservationType)ds.ObservationTypeId.Value)
            {
                case DbObservationType.Geographic2DObs:
                    // Every case follows this pattern: filter that type's table by DataSourceId
                    // and take the first row. If a row is found it is converted with ToObs, and if
                    // none is found the ?. operator gives null without calling ToObs. Adding a new
                    // observation type needs a new case like this one, or the call falls through
                    // to the default.
                    return (await context.Geographic2DObs.Where(s=>s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.ElevationObs:
                    return (await context.ElevationObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.HeadingObs:
                    return (await context.HeadingObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.PitchRollObs:
                    return (await context.PitchRollObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.VelocityHorizontalObs:
                    return (await context.VelocityHorizontalObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.VelocityVerticalObs:
                    return (await context.VelocityVerticalObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.SurgeSwayObs:
                    return (await context.SurgeSwayObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.HeaveObs:
                    return (await context.HeaveObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.ForceObs:
                    return (await context.ForceObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.OnePpsObs:
                    return (await context.OnePpsObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.DistanceObs:
                    return (await context.DistanceObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.AngleObs:
                    return (await context.AngleObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.PressureObs:
                    return (await context.PressureObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.YawObs:
                    return (await context.YawObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.TemperatureObs:
                    return (await context.TemperatureObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.IntegerObs:
                    return (await context.IntegerObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.DoubleObs:
                    return (await context.DoubleObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.UsblObs:
                    return (await context.UsblObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.SpeedObs:
                    return (await context.SpeedObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.ConductivityObs:
                    return (await context.ConductivityObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.RelativePositionObs:
                    return (await context.RelativePositionObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.TorqueObs:
                    return (await context.TorqueObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.BooleanObs:
                    return (await context.BooleanObs.Where(s => s.DataSourceId == ds.Id)
                        .FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.LinearVelocityObs:
                    return (await context.LinearVelocityObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.LinearAccelerationObs:
                    return (await context.LinearAccelerationObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.AngularVelocityObs:
                    return (await context.AngularVelocityObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.AngularAccelerationObs:
                    return (await context.AngularAccelerationObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.LeverArmObs:
                    return (await context.LeverArmObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.DensityObs:
                    return (await context.DensityObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.StringObs:
                    return (await context.StringObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.TimeSpanObs:
                    return (await context.TimeSpanObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();
                case DbObservationType.DistanceAngleObs:
                    return (await context.DistanceAngleObs.Where(s => s.DataSourceId == ds.Id).FirstOrDefaultAsync())?.ToObs();

                // Any code that casts to a value with no case here, including a value the enum
                // does not define, throws ArgumentOutOfRangeException instead of returning null.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
