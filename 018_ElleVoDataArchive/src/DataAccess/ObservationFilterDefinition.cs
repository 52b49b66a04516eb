/*
 * Holds the criteria for an observation query: one or several data sources by id or guid, a time
 * window with timestamp limits, a minimum spacing between results, sort direction, tracking and
 * the statistic to output. The time window and the minimum interval each come with a separate
 * boolean flag. Nothing here checks the properties against one another.
 */
using System;
using System.Collections.Generic;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.DataAccess
{
    public class ObservationFilterDefinition
    {
        public int? DataSourceId { get; set; }
        public List<int> DataSourceIds { get; set; }
        public Guid? DataSourceGuid { get; set; }
        public bool FilterByTime { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeStampLimits TimeStampLimits { get; set; }
        public bool FilterByMinimumInterval { get; set; }
        public TimeSpan MinimumInterval { get; set; }
        public bool? Ascending { get; set; }
        public bool AsTracking { get; set; }
        public StatOption OutputType { get; set; }
    }
}
