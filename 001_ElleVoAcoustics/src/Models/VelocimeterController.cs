/*
 * Tracks the latest sound-velocity reading from a configurable data source and turns it into a
 * one-point sound velocity profile on request. An observer wraps the data source and is saved to
 * and restored from XML. For each reading it calls OnVelocimeterObservation, which caches the
 * value and raises NewObservation. The observer is started in OnLoaded, stopped in Unload and
 * released by Dispose.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.Events;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Extensions;

using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Models
{
    using Context;
    using Interfaces;
    
    public class VelocimeterController : IVelocimeterController, IDisposable, ILoadable, IXSerializable
    {
        #region Fields

        /// <summary>
        /// Holds the last non-null reading. It stays null until the first reading arrives, and is
        /// kept when the data source changes or the controller is disposed.
        /// </summary>
        private SpeedObservation lastSoundVelocityObservation;

        private ObservationObserver<SpeedObservation> velocimeterObserver;
        #endregion
        
        #region Ctors

        public VelocimeterController()
        {
            ;
        }

        #endregion

        #region IXSerializable Implementation

        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name);

            // Without an observer only the empty named element is written, so a later FromXElement
            // finds no DataSource child.
            if (velocimeterObserver != null)
            {
                element.Add(velocimeterObserver.ToXElement("DataSource"));
            }
            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            
            // Any existing observer is replaced by one created from the DataSource child, wired to
            // OnVelocimeterObservation.
            velocimeterObserver = ObservationObserver<SpeedObservation>.Create(element.Element("DataSource"), OnVelocimeterObservation);
        }

        #endregion

        #region Public Methods

        public DataSource<SpeedObservation> VelocimeterDataSource
        {
            get
            {
                return (velocimeterObserver == null) ? null : velocimeterObserver.DataSource;                    
            }

            set
            {
                // The field is passed by reference so Update may replace the observer instance,
                // with OnVelocimeterObservation as its callback.
                ObservationObserver.Update(ref velocimeterObserver, value, OnVelocimeterObservation);
            }
        }
        
        public SpeedObservation SoundVelocityObservation
        {
            get { return lastSoundVelocityObservation; }
        }

        public bool IsIoOk
        {
            get { return true; }
        }        

        public SoundVelocityProfile GetSoundVelocityProfile(Geographic2D location, Length depth, Speed sigmaSoundVelocity)
        {
            // Returns null when there is no data source or no reading has arrived yet. Otherwise
            // the profile holds one point: depth 10 m with a last reading of 1490 m/s gives a
            // single entry at 10 m and 1490 m/s.
            if (VelocimeterDataSource != null)
            {
                SoundVelocityProfile profile = new SoundVelocityProfile();

                // The name is the source name followed by the current UTC time as formatted by
                // ToUserString.
                profile.Name = VelocimeterDataSource.Name + " " + DateTime.UtcNow.ToUserString();

                profile.Geographic2D = location;
                profile.SigmaSoundVelocity = sigmaSoundVelocity;

                SpeedObservation velocityObservation = this.SoundVelocityObservation;
                if (velocityObservation != null)
                {
                    profile.Add(new SoundVelocity() { Depth = depth, Velocity = velocityObservation.Speed });
                    return profile;
                }
            }
            return null;
        }

        #endregion
        
        #region Event Handlers

        private void OnVelocimeterObservation(object sender, SpeedObservation obs)
        {
            // Null readings are ignored, so the cache and NewObservation subscribers only ever see
            // non-null observations.
            if (obs != null)
            {
                lastSoundVelocityObservation = obs;
                NotifyNewObservation(obs);
            }
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> Changed;
        public void NotifyChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            var signal = Changed;
            if (signal != null)
            {
                signal(this, EventArgs.Empty);
            }
        }
        
        public event EventHandler<EventArgs<SpeedObservation>> NewObservation;
        internal void NotifyNewObservation(SpeedObservation item)
        {
            var signal = NewObservation;
            if (signal != null)
            {
                // Exceptions from subscribers are caught and discarded, so they never propagate
                // back into the observer that delivered the reading.
                try
                {
                    signal(this, new EventArgs<SpeedObservation>(item));
                }
                catch { }
            }
        }

        #endregion
        
        #region ILoadable

        public void Load()
        {
            ;
        }
        
        public void OnLoaded()
        {
            // The observer is started only after loading completes. With no data source
            // configured, this does nothing.
            if (velocimeterObserver != null)
            {
                velocimeterObserver.Load();
            }
        }

        public void Unload()
        {
            if (velocimeterObserver != null)
            {
                velocimeterObserver.Unload();
            }
        }

        public void OnUnloaded()
        {
            ;
        }

        #endregion
        
        #region IDisposable

        public void Dispose()
        {
            if (velocimeterObserver != null)
            {
                // Clearing the field makes a second Dispose a no-op. Afterwards
                // VelocimeterDataSource reads null, so GetSoundVelocityProfile returns null.
                velocimeterObserver.Dispose();
                velocimeterObserver = null;
            }
        }

        #endregion
    }
}
