/*
 * Pairs an Observation with a data source Id as two settable properties.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class ObservationDto
    {
        public Observation Obs { get; set; }

        public Guid DataSourceId { get; set; }
    }
}
