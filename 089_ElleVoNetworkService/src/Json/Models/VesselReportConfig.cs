/*
 * Names one vessel report and the body-state data source it is built from. It provides copying,
 * equality and a helper that creates the next entry for a list.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ElleVo.Common.Extensions;
    using ElleVo.NavViewCore.Observations;

    internal class VesselReportConfig : IEquatable<VesselReportConfig>
    {
        public static VesselReportConfig CreateNext(IEnumerable<VesselReportConfig> existing)
        {
            // The new Id comes from the last entry's Id, or from "0" for an empty list, passed
            // through IncrementAlphanumeric. Its DataSourceId stays Guid.Empty until a source is
            // chosen.
            var lastId = existing.LastOrDefault()?.Id ?? "0";

            return new VesselReportConfig
            {
                Id = lastId.IncrementAlphanumeric(),
            };
        }

        public VesselReportConfig()
        {
            this.Id = string.Empty;
            this.DataSourceId = Guid.Empty;
        }

        public VesselReportConfig(VesselReportConfig other)
        {
            this.Id = other.Id;
            this.DataSourceId = other.DataSourceId;
        }

        public string Id { get; set; }
        public Guid DataSourceId { get; set; }

        /// <summary>
        /// Every body-state data source that the real-time observation service knows, offered as
        /// choices for DataSourceId.
        /// </summary>
        public static IEnumerable<BodyStateDataSource> BodyStateDataSource => RealTimeObservationService.Instance.AllBodyStateDataSources();

        public bool Equals(VesselReportConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.Id == other.Id &&
                   this.DataSourceId.Equals(other.DataSourceId);
        }
    }
}
