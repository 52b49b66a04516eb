/*
 * Receives POS sentences for one tracked object and fans their fields out to child data sources.
 * The position goes through a Geographic2DInputDataSource whose CRS is replaced on each config
 * update. Depth is published as elevation only when valid, and RMS only when not NaN, while
 * station count and GSUP are always published. Last of all, the whole sentence is published on the
 * report's own data source.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IO.Nasnet.DataSentences;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Nasnet.Models
{
    public class PosReceiveReport : IUniqueName
    {
        private readonly Geographic2DInputDataSource geographic2DDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<DoubleObservation> rmsDataSource;
        private readonly DataSource<IntegerObservation> numberOfStationsDataSource;
        private readonly DataSource<IntegerObservation> gsupDataSource;

        public PosReceiveReport(ReceiveReportConfig config, IGeographic2DCrs inputGeographic2DCrs)
        {
            this.Config = config;
            // The child data sources below all hang under this report-level source, which the
            // decode strategy attaches to its Tracked Objects group.
            this.DataSource = DataSourceFactory.CreateForDataSentence(this, typeof(NasnetPosDataSentence));

            this.geographic2DDataSource = new Geographic2DInputDataSource(this.DataSource, inputGeographic2DCrs);
            this.elevationDataSource = this.DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            this.rmsDataSource = this.DataSource.AddChild<DoubleObservation>("RMS", "RMS");
            this.numberOfStationsDataSource = this.DataSource.AddChild<IntegerObservation>("NumberOfStations", "Number of Stations");
            this.gsupDataSource = this.DataSource.AddChild<IntegerObservation>("GSUP", "GSUP");
        }

        public ReceiveReportConfig Config { get; private set; }
        /// <summary>
        /// Id, Name, Description and Descriptor all read from Config, so replacing Config renames
        /// the report immediately; the owning dictionary is re-keyed separately by the caller.
        /// </summary>
        public Guid Id => this.Config.Id;
        public string Name => this.Config.Descriptor;
        public string Description => this.Config.Descriptor;
        public string Descriptor => this.Config.Descriptor;
        public DataSource DataSource { get; private set; }

        public void UpdateConfig(ReceiveReportConfig config, IGeographic2DCrs inputGeographic2DCrs)
        {
            this.Config = config;
            // Positions from later sentences are interpreted in the new CRS.
            this.geographic2DDataSource.InputGeographic2DCrs = inputGeographic2DCrs;
        }

        public NasnetPosDataSentence LatestSentence { get; private set; }

        public void Publish(NasnetPosDataSentence sentence)
        {
            // LatestSentence is set before the null check, so publishing null clears it without
            // publishing anything.
            this.LatestSentence = sentence;

            if (sentence == null)
                return;

            // Invalid positions, as produced when any latitude or longitude token was empty, are
            // not published.
            if (sentence.InputGeographic2D != null && sentence.InputGeographic2D.IsValid)
                this.geographic2DDataSource.Publish(sentence.ActualSystemTime, sentence.InputGeographic2D);

            // Depth is converted with Inverse into an elevation observation, stamped with the
            // sentence's system time.
            if (sentence.Depth.IsValid)
                this.elevationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.Depth.Inverse()));

            if (!double.IsNaN(sentence.Rms))
                this.rmsDataSource.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.Rms));

            // There is no validity check here, so a token that failed to parse is published as 0.
            this.numberOfStationsDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.NumberOfStations));
            this.gsupDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.Gsup));

            this.DataSource.PublishDataSentence(sentence);
        }
    }
}
