/*
 * Base data source for a tracked point: it owns a position stream and an elevation stream and
 * turns raw values into observations that share one system time. Derived sources call its Publish
 * first and then add their own streams.
 */
using System;
using Geodetics = ElleVo.Geodetics;
using Common = ElleVo.Common;
using Observations = ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.PipelayInput.Models
{
    class PipelayPointDataSource : Observations.DataSource
    {
        public Observations.Geographic2DDataSource Geographic2D { get; set; }
        public Observations.ElevationDataSource Elevation { get; set; }


        public PipelayPointDataSource(Common.Interfaces.IUniqueName source) : base(source)
        {
            // The CRS is supplied as a delegate over the current geodesy settings, not as a fixed
            // value.
            Geographic2D = Observations.Geographic2DDataSource.Create(Id, "Position", () => Geodetics.Geodesy.Instance.Working.SourceGeographic2DCrs, "(Working datum)");
            AddChild(Geographic2D);

            Elevation = Observations.ElevationDataSource.Create(Id, "Elevation", () => Geodetics.Geodesy.Instance.VerticalCrs, null, 5);
            AddChild(Elevation);
         }
         
        protected void PublishObs(Observations.Geographic2DObservation geo2D, Observations.ElevationObservation elevation)
        {
            // A position is dropped when the observation, its coordinate or the coordinate's
            // validity check fails; elevation is checked on its own, so either can publish without
            // the other.
            if (geo2D != null)
                if (geo2D.Geographic2D != null)
                    if (geo2D.Geographic2D.IsValid)
                        Geographic2D.Publish(geo2D);

            if (elevation != null)
                if (elevation.Elevation.IsValid)
                    Elevation.Publish(elevation);
        } 

        public void Publish(TimeSpan systemTime, Common.Coordinates.Geographic2D geo, Common.Units.Length elevation)
        {
            var geo2D = new Observations.Geographic2DObservation(systemTime, geo);
            var elev = new Observations.ElevationObservation(systemTime, elevation);

            PublishObs(geo2D, elev);
        }
    }
}
