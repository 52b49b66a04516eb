/*
 * Keeps the most recent observation from up to five feeds: 2D position, elevation, heading,
 * pitch/roll and USBL. The constructor wraps each non-null source in an ObservationObserver and
 * hands it a private handler that overwrites the matching Last* property. The four
 * IObservationSource feeds are observed through their RawDataSource, while the USBL feed is
 * observed directly. The name properties and DataSources report only feeds that currently have an
 * observer. Dispose releases and clears the observers, but the Last* values are left as they were.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;

namespace ElleVo.UsblCal.Models
{
    // Inside the namespace so that its IObservationSource<T> (with RawDataSource) wins over NavViewCore's.
    using ElleVo.Calculations.Models;

    public class DataObserver : IDisposable, IUsblCalDataObserver
    {
        /// <summary>
        /// Any argument may be null; that feed then gets no observer, its Last* property stays null
        /// unless set from outside, and its name reads "--".
        /// </summary>
        public DataObserver(IObservationSource<Geographic2DObservation> geoSource,
                            IObservationSource<ElevationObservation> elevSource,
                            IObservationSource<HeadingObservation> headingSource,
                            IObservationSource<PitchRollObservation> pitchRollSource,
                            DataSource<UsblObservation> usblDataSource)
        {
            if (geoSource != null)
            {
                // RawDataSource is resolved on the IObservationSource<T> brought in by the using
                // inside the namespace, so the observer watches the underlying raw data source
                // rather than the wrapper itself.
                positionObserver = new ObservationObserver<Geographic2DObservation>(geoSource.RawDataSource,
                                                                                    OnGeo2DObservation);
            }

            if (elevSource != null)
            {
                elevationObserver = new ObservationObserver<ElevationObservation>(elevSource.RawDataSource,
                                                                                    OnElevationObservation);
            }

            if (headingSource != null)
            {
                headingObserver = new ObservationObserver<HeadingObservation>(headingSource.RawDataSource,
                                                                              OnHeadingObservation);
            }

            if (pitchRollSource != null)
            {
                pitchRollObserver = new ObservationObserver<PitchRollObservation>(pitchRollSource.RawDataSource,
                                                                                    OnPitchRollObservation);
            }

            if (usblDataSource != null)
            {
                // The USBL feed is already a DataSource<UsblObservation>, so it is observed as
                // given with no RawDataSource step.
                usblObserver = new ObservationObserver<UsblObservation>(usblDataSource,
                                                                        OnUsblObservation);
            }
        }

        #region Properties 

        /// <summary>
        /// Null until the first position observation is handled; each later one replaces it. The
        /// public setter also lets callers overwrite or clear it.
        /// </summary>
        public Geographic2DObservation LastGeographic2d { get; set; }

        public ElevationObservation LastElevation { get; set; }

        public HeadingObservation LastHeading { get; set; }

        public PitchRollObservation LastPitchRoll { get; set; }

        public UsblObservation LastUsbl { get; set; }

        /// <summary>
        /// Returns the placeholder "--" when the feed was never given, after Dispose, or when the
        /// observer holds no DataSource.
        /// </summary>
        public string Geo2DName
        {
            get
            {
                if (positionObserver != null && positionObserver.DataSource != null)
                {
                    return positionObserver.DataSource.FullName;
                }

                return "--";
            }
        }

        public string ElevationName
        {
            get
            {
                if (elevationObserver != null && elevationObserver.DataSource != null)
                {
                    return elevationObserver.DataSource.FullName;
                }

                return "--";
            }
        }

        public string HeadingName
        {
            get
            {
                if (headingObserver != null && headingObserver.DataSource != null)
                {
                    return headingObserver.DataSource.FullName;
                }

                return "--";
            }
        }

        public string PitchRollName
        {
            get
            {
                if (pitchRollObserver != null && pitchRollObserver.DataSource != null)
                {
                    return pitchRollObserver.DataSource.FullName;
                }

                return "--";
            }
        }


        public string UsblName
        {
            get
            {
                if (usblObserver != null && usblObserver.DataSource != null)
                {
                    return usblObserver.DataSource.FullName;
                }

                return "--";
            }
        }

        /// <summary>
        /// A lazy iterator that reads the fields on each enumeration, so it reflects Dispose. It
        /// yields in the fixed order position, elevation, heading, pitch/roll, USBL. Unlike the
        /// name properties it does not check DataSource for null, so a null DataSource is yielded
        /// as is.
        /// </summary>
        public IEnumerable<DataSource> DataSources
        {
            get
            {
                if (positionObserver != null)
                {
                    yield return positionObserver.DataSource;
                }

                if (elevationObserver != null)
                {
                    yield return elevationObserver.DataSource;
                }

                if (headingObserver != null)
                {
                    yield return headingObserver.DataSource;
                }

                if (pitchRollObserver != null)
                {
                    yield return pitchRollObserver.DataSource;
                }

                if (usblObserver != null)
                {
                    yield return usblObserver.DataSource;
                }
            }
        }

        #endregion Properties 

        #region Methods 

        /// <summary>
        /// Each handler ignores the sender and keeps only the observation it was given, so the
        /// latest delivered observation replaces the previous one.
        /// </summary>
        private void OnGeo2DObservation(object sender, Geographic2DObservation obs)
        {
            LastGeographic2d = obs;
        }

        private void OnElevationObservation(object sender, ElevationObservation obs)
        {
            LastElevation = obs;
        }

        private void OnHeadingObservation(object sender, HeadingObservation obs)
        {
            LastHeading = obs;
        }

        private void OnPitchRollObservation(object sender, PitchRollObservation obs)
        {
            LastPitchRoll = obs;
        }

        private void OnUsblObservation(object sender, UsblObservation obs)
        {
            LastUsbl = obs;
        }

        #endregion Methods 

        #region IDispose 

        /// <summary>
        /// Each observer is disposed and then set to null. This makes a second Dispose call do
        /// nothing, and afterwards the name properties return "--" and DataSources yields nothing.
        /// </summary>
        public void Dispose()
        {
            if (positionObserver != null)
            {
                positionObserver.Dispose();
                positionObserver = null;
            }

            if (elevationObserver != null)
            {
                elevationObserver.Dispose();
                elevationObserver = null;
            }

            if (headingObserver != null)
            {
                headingObserver.Dispose();
                headingObserver = null;
            }

            if (pitchRollObserver != null)
            {
                pitchRollObserver.Dispose();
                pitchRollObserver = null;
            }

            if (usblObserver != null)
            {
                usblObserver.Dispose();
                usblObserver = null;
            }
        }

        #endregion IDispose 

        #region Fields

        /// <summary>
        /// The observer fields are null when the matching source was not supplied, or after
        /// Dispose. The properties and Dispose use null to mean the feed is absent.
        /// </summary>
        private ObservationObserver<Geographic2DObservation> positionObserver;

        private ObservationObserver<ElevationObservation> elevationObserver;

        private ObservationObserver<PitchRollObservation> pitchRollObserver;

        private ObservationObserver<UsblObservation> usblObserver;

        private ObservationObserver<HeadingObservation> headingObserver;

        #endregion
    }
}
