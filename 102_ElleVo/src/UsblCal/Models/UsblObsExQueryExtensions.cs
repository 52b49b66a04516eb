/*
 * Loads USBL observations from the data archive through Entity Framework, filtered by data source
 * and time window, and pairs each with its modified record if one exists. The query runs untracked
 * and executes once in ToListAsync, then the pairs are wrapped in memory. A second method fetches
 * modified records for a list of observation ids.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.DataAccess;

namespace ElleVo.UsblCal.Models
{
    static class UsblObsExQueryExtensions
    {
        public static async Task<List<UsblObsWithEx>> GetUsblObservations(this DataArchiveContext context, ObservationFilterDefinition filter)
        {
            IQueryable<UsblObs> obs = context.Set<UsblObs>().AsNoTracking();
            // A single DataSourceId takes precedence, then a non-empty DataSourceIds list;
            // otherwise a subquery matches data sources whose DataSourceId equals the filter's
            // Guid.
            if (filter.DataSourceId != null)
            {
                obs = obs.Where(o => o.DataSourceId == filter.DataSourceId.Value);
            }
            else
                if (filter.DataSourceIds != null && filter.DataSourceIds.Any())
            {
                obs = obs.Where(o => filter.DataSourceIds.Contains(o.DataSourceId));
            }
            else
            {
                var dataSources = context.DataSources.Where(ds => ds.DataSourceId == filter.DataSourceGuid);
                obs = obs.Where(o => dataSources.Any(ds => (ds.Id == o.DataSourceId)));
            }
            switch (filter.TimeStampLimits)
            {
                // Exclusive drops rows exactly at StartTime but keeps EndTime; any other value
                // keeps both ends.
                case TimeStampLimits.Exclusive:
                    obs = obs.Where(i => i.UtcTime > filter.StartTime && i.UtcTime <= filter.EndTime);
                    break;
                case TimeStampLimits.Inclusive:
                default:
                    obs = obs.Where(i => i.UtcTime >= filter.StartTime && i.UtcTime <= filter.EndTime);
                    break;
            }

            // Left outer join through into/DefaultIfEmpty, so observations without a modified
            // record still appear, with uex null.
            var result =
                from uo in obs
                join uWithEx in context.ModifiedUsblObsevations on uo.Id equals uWithEx.UsblObsId into grp
                from uex in grp.DefaultIfEmpty()
                select new { uo, uex };

            return (await result.ToListAsync()).Select(s => new UsblObsWithEx(s.uo, s.uex)).ToList();
        }

        public static async Task<List<UsblObsEx>> GetUsblModifiedObservations(this DataArchiveContext context, List<int> ids)
        {
            return await context.ModifiedUsblObsevations
                .Where(s => ids.Contains(s.UsblObsId)).ToListAsync();
        }
    }
}
