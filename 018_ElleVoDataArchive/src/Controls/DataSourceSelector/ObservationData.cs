using ElleVo.DataArchive.DataModels;
using System;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    /// <summary>
    /// A wrapper for a BaseObs record, to simplify interactions between
    /// the DataArchive and TimePeriodParser
    /// </summary>
    public class ObservationData
    {
        private readonly BaseObs _baseObs;

        public ObservationData(BaseObs obs)
        {
            _baseObs = obs;
        }

        /// <summary>
        /// UTC time of BaseObs
        /// </summary>
        public DateTime UtcTime { get { return _baseObs.UtcTime; } }

        /// <summary>
        /// Display text of BaseObs, for e.g. DialogView tooltip
        /// </summary>
        public string DisplayText { get { return _baseObs.GetDisplayText(); } }

    }
}
