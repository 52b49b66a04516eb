/*
 * Merges satellite data from buffered GSV, GSA and GRS sentences into per-satellite records and
 * publishes them across a bank of slot data sources. Callers queue sentences with AddGsv, AddGsa
 * and AddGrs, then call Publish. Publish flattens each buffer, marks a satellite as tracked when
 * its PRN has a matching residual, and publishes satellites in order to the slots. It then raises
 * NewData with the full list and empties all three buffers, so each Publish covers only the
 * sentences queued since the previous one. SatelliteDataSource splits one SatelliteInfo into six
 * child streams that share a single timestamp.
 */
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.NmeaInput.Models
{
    public class SatelliteDataSource : DataSource
    {
        public SatelliteDataSource(IUniqueName source) 
            : base(source)
        {
            PrnDataSource = AddChild<IntegerObservation>("PRN");
            AzimuthSource = AddChild<AngleObservation>("Azimuth");
            ElevationSource = AddChild<AngleObservation>("Elevation");
            SnrSource = AddChild<DoubleObservation>("SNR");
            ResidualSource = AddChild<DistanceObservation>("Residual");
            IsTrackedSource = AddChild<BooleanObservation>("IsTracked");
        }


        public DataSource<IntegerObservation> PrnDataSource { get; set; }

        public DataSource<AngleObservation> AzimuthSource { get; set; }

        public DataSource<AngleObservation> ElevationSource { get; set; }

        public DataSource<DoubleObservation> SnrSource { get; set; }

        public DataSource<DistanceObservation> ResidualSource { get; set; }

        public DataSource<BooleanObservation> IsTrackedSource { get; set; }


        public void Publish(TimeSpan systemTime, SatelliteInfo info)
        {
            // int.Parse throws if Prn is not an integer string; the publishes after it in this
            // call are then skipped.
            PrnDataSource.Publish(new IntegerObservation(systemTime, int.Parse(info.Prn)));
            AzimuthSource.Publish(new AngleObservation(systemTime, info.Azimuth));
            ElevationSource.Publish(new AngleObservation(systemTime, info.Elevation));
            SnrSource.Publish(new DoubleObservation(systemTime, info.Snr));

            // The residual stream only gets a value when a residual was matched in
            // CombinedNmeaStrategy.Publish, so untracked satellites emit nothing on it at this
            // time.
            if (info.Residual.IsValid)
            {
                ResidualSource.Publish(new DistanceObservation(systemTime, info.Residual));
            }

            IsTrackedSource.Publish(new BooleanObservation(systemTime, info.Tracked));
        }
    }


    public class CombinedNmeaStrategy : IDisposable
    {
        private List<NmeaGsv> gsvList;
        private List<NmeaGsa> gsaList;
        private List<NmeaGrs> grsList;



        public CombinedNmeaStrategy(IUniqueName parent)
        {
            DataSource = new DataSource(UniqueName.CreateForNamespace(parent.Id, "Combined"));

            SatelliteDataSources = new List<SatelliteDataSource>();
            gsvList = new List<NmeaGsv>();
            gsaList = new List<NmeaGsa>();
            grsList = new List<NmeaGrs>();

            // Thirty-five slot sources are created once, here, and are reused by every Publish.
            for (int i = 0; i < 35; i++)
            {
                var ds = new SatelliteDataSource(
                        UniqueName.CreateForNamespace(parent.Id, $"Slot {i}"));
                SatelliteDataSources.Add(ds);
                DataSource.AddChild(ds);
            }
        }

        public DataSource DataSource { get; set; }

        private List<SatelliteDataSource> SatelliteDataSources { get; set; }


        public void Publish(TimeSpan systemTime)
        {
            List<double> rangeResiduals = new List<double>();
            List<string> satellitesUsed = new List<string>();
            List<SatelliteInfo> satInfo = new List<SatelliteInfo>();

            foreach (var grs in grsList)
            {
                rangeResiduals.AddRange(grs.RangeResiduals);
            }

            foreach (var gsa in gsaList)
            {
                satellitesUsed.AddRange(gsa.SatellitesUsed);
            }

            foreach (var gsv in gsvList)
            {
                satInfo.AddRange(gsv.SatelliteInfo);
            }

            foreach (var info in satInfo)
            {
                // Pairing is by position: the Nth PRN across all GSA sentences takes the Nth
                // residual across all GRS sentences. For example, with used PRNs "05","12","24"
                // and residuals 1.2 and -0.4, satellite "12" gets index 1 and -0.4 m, while "24"
                // has index 2, which is not below the count of 2, so it stays untracked.
                int index = satellitesUsed.IndexOf(info.Prn);
                if (index > -1 && rangeResiduals.Count > index)
                {
                    // SatelliteInfo must be a reference type for this assignment on the loop
                    // variable to compile, so the objects held by the queued GSV sentences are
                    // updated too.
                    info.Tracked = true;
                    double res = rangeResiduals.ElementAt(index);
                    info.Residual = Length.FromMetres(res);
                }
            }

            // At most 34 satellites reach slots 0 to 33, in GSV order; any extra satellites are
            // still included in NewData.
            int number = Math.Min(satInfo.Count, 34);
            for (int i = 0; i < number; i++)
            {
                SatelliteDataSources[i].Publish(systemTime, satInfo[i]);
            }

            // Notify subscribers
            NotifyNewData(satInfo);

            // Clearing comes after notification, so subscribers see the data first; satInfo is a
            // new list and is not emptied by this.
            ClearData();
        }


        /// <summary>
        /// Clears the collected sentence lists.
        /// </summary>
        private void ClearData()
        {
            gsvList.Clear();
            gsaList.Clear();
            grsList.Clear();
        }


        public void AddGsv(NmeaGsv gsv)
        {
            gsvList.Add(gsv);
        }

        public void AddGsa(NmeaGsa gsa)
        {
            gsaList.Add(gsa);
        }

        public void AddGrs(NmeaGrs grs)
        {
            grsList.Add(grs);
        }

        public void Dispose()
        {
        }


        public event EventHandler<EventArgs<List<SatelliteInfo>>> NewData;
        private void NotifyNewData(List<SatelliteInfo> info)
        {
            NewData?.Invoke(this, info);
        }
    }

}
