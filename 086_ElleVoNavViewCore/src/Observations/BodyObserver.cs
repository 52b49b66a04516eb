/*
 * Base for objects that follow one BodyStateDataSource and receive its seven streams of body-state
 * observations. Assigning DataSource rebuilds one ObservationObserver per stream. Each stream is
 * routed to a virtual On...Observation method, which drops null readings and passes the rest to an
 * abstract OnObservationReceived overload that the subclass implements. The source can also be
 * kept as XML: the element constructor or FromXElement stores a DataSourcePersistence, Load turns
 * it into a live source, and ToXElement writes it back. Unload drops the subscriptions but keeps
 * DataSource, and Dispose unloads and then clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public abstract class BodyObserver : IDisposable
    {
        /// <summary>
        /// Persisted description of the source read from XML. Only Load uses it, and ToXElement
        /// falls back to it when no live source is set.
        /// </summary>
        DataSourcePersistence dataSourcePersistence;
        ObservationObserver<Geographic2DObservation> geographic2DObserver;
        ObservationObserver<HeadingObservation> headingObserver;
        ObservationObserver<ElevationObservation> elevationObserver;
        ObservationObserver<PitchRollObservation> pitchRollObserver;
        ObservationObserver<VelocityHorizontalObservation> velocityHorzObserver;
        ObservationObserver<VelocityVerticalObservation> velocityVertObserver;
        ObservationObserver<LinearVelocityObservation> linearVelocityObservation;
        BodyStateDataSource dataSource;
        /// <summary>
        /// Set by Unload so that reassigning the same source still resubscribes; cleared by every
        /// assignment the DataSource setter accepts.
        /// </summary>
        bool observersDropped;

        protected BodyObserver()
        {
        }

        protected BodyObserver(XElement element)
        {
            dataSourcePersistence = DataSourcePersistence.Create(element);
        }

        /// <summary>
        /// Prefers the live source, then the stored persistence, then an empty element with the
        /// given name, so an observer that was never configured still writes an element.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return dataSource != null ? new DataSourcePersistence(dataSource).ToXElement(name) :
                                        dataSourcePersistence != null ? dataSourcePersistence.ToXElement(name) : new XElement(name);
        }

        public BodyStateDataSource DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // Assigning the same instance again does nothing unless Unload dropped the
                // subscriptions, so the observers are not rebuilt and no readings are lost to a resubscribe.
                if (!ReferenceEquals(dataSource, value) || observersDropped)
                {
                    dataSource = value;
                    observersDropped = false;
                    UpdateObservers(dataSource);
                }
            }
        }

        /// <summary>
        /// Snapshot of every BodyStateDataSource registered with the real-time service, sorted by
        /// FullName. The ToArray copy keeps later registrations from changing a list already handed
        /// out.
        /// </summary>
        public static IEnumerable<DataSource> HostDataSources
        {
            get
            {
                return RealTimeObservationService.Instance.Where(d => d is BodyStateDataSource).OrderBy(i => i.FullName).ToArray();
            }
        }

        /// <summary>
        /// The null test here means the abstract overloads are reached only with non-null
        /// observations along this path. An override of this method that skips the test loses that
        /// guarantee.
        /// </summary>
        protected virtual void OnGeographic2DObservation(object sender, Geographic2DObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnElevationObservation(object sender, ElevationObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnHeadingObservation(object sender, HeadingObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnPitchRollObservation(object sender, PitchRollObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnVelocityHorizontalObservation(object sender, VelocityHorizontalObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnVelocityVerticalObservation(object sender, VelocityVerticalObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        protected virtual void OnLinearVelocityObservation(object sender, LinearVelocityObservation observation)
        {
            if (observation != null)
            {
                OnObservationReceived(sender, observation);
            }
        }

        /// <summary>
        /// One overload per observation kind. The compiler picks the overload from the argument's
        /// static type, so each On...Observation method reaches exactly its own overload.
        /// </summary>
        protected abstract void OnObservationReceived(object sender, Geographic2DObservation observation);
        protected abstract void OnObservationReceived(object sender, ElevationObservation observation);
        protected abstract void OnObservationReceived(object sender, HeadingObservation observation);
        protected abstract void OnObservationReceived(object sender, PitchRollObservation observation);
        protected abstract void OnObservationReceived(object sender, VelocityHorizontalObservation observation);
        protected abstract void OnObservationReceived(object sender, VelocityVerticalObservation observation);
        protected abstract void OnObservationReceived(object sender, LinearVelocityObservation observation);

        /// <summary>
        /// Replaces the stored persistence without touching the current DataSource. Call Load to
        /// switch to the source it describes; until then ToXElement keeps writing the live source.
        /// </summary>
        public void FromXElement(XElement element)
        {
            dataSourcePersistence = DataSourcePersistence.Create(element);
        }

        /// <summary>
        /// Each call gets the matching sub-source and handler. With a null bodyStateDataSource the
        /// ?. operators pass null for every stream, which is how Unload detaches them.
        /// </summary>
        void UpdateObservers(BodyStateDataSource bodyStateDataSource)
        {
            ObservationObserver.Update(ref geographic2DObserver, bodyStateDataSource?.Geo2DDataSource, OnGeographic2DObservation);
            ObservationObserver.Update(ref headingObserver, bodyStateDataSource?.HeadingDataSource, OnHeadingObservation);
            ObservationObserver.Update(ref elevationObserver, bodyStateDataSource?.ElevationDataSource, OnElevationObservation);
            ObservationObserver.Update(ref pitchRollObserver, bodyStateDataSource?.PitchRollDataSource, OnPitchRollObservation);
            ObservationObserver.Update(ref velocityHorzObserver, bodyStateDataSource?.VelocityHorzDataSource, OnVelocityHorizontalObservation);
            ObservationObserver.Update(ref velocityVertObserver, bodyStateDataSource?.VelocityVertDataSource, OnVelocityVerticalObservation);
            ObservationObserver.Update(ref linearVelocityObservation, bodyStateDataSource?.LinearVelocityDataSource, OnLinearVelocityObservation);
        }

        /// <summary>
        /// Does nothing when there is no persistence. Otherwise the as cast makes DataSource null
        /// when the found source is missing or is not a BodyStateDataSource, and that also detaches
        /// any earlier source.
        /// </summary>
        public void Load()
        {
            if (dataSourcePersistence != null)
            {
                DataSource = dataSourcePersistence.FindDataSource() as BodyStateDataSource;
            }
        }

        /// <summary>
        /// Drops the subscriptions but keeps DataSource; assigning that same instance again
        /// resubscribes.
        /// </summary>
        public void Unload()
        {
            UpdateObservers(null);
            // Update keeps the disposed observers, still naming the old source; clearing them lets
            // the same source subscribe again.
            geographic2DObserver = null;
            headingObserver = null;
            elevationObserver = null;
            pitchRollObserver = null;
            velocityHorzObserver = null;
            velocityVertObserver = null;
            linearVelocityObservation = null;
            observersDropped = true;
        }

        /// <summary>
        /// Unload leaves observersDropped true, so the null assignment always passes the setter's
        /// guard and runs UpdateObservers(null) once more.
        /// </summary>
        public void Dispose()
        {
            Unload();
            DataSource = null;
        }
    }
}
