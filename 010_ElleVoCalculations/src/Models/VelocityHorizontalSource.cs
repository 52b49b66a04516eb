/*
 * Builds horizontal velocity sources from XML and turns incoming velocity observations into
 * corrected, body-frame observations. The factory only creates a source for a "Real-Time" strategy
 * and gives it the body state provider's heading provider; every other Type returns null. After
 * loading, the source looks up its velocity configuration by walking up the real-time strategy's
 * data source tree. Each new observation is corrected with that configuration. Observations
 * already in the Body frame are passed through, and others are rotated by the heading observed at
 * the same system time. Setting a base observation records X and Y velocity and time differences
 * against the current corrected observation.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public static class VelocityHorizontalSourceFactory
    {
        public static VelocityHorizontalSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            IObservationStrategy<VelocityHorizontalObservation> defaultObservationStrategy = null;

            var xElementStrategy = element.Element("Strategy");
            var type = xElementStrategy.Attribute("Type").Value;
            switch (type)
            {
                case "Real-Time":
                    defaultObservationStrategy = new RealTimeObservationStrategy<VelocityHorizontalObservation>(xElementStrategy);
                    break;
                case "Simulated":
                    var xElementStrgy = xElementStrategy.Element("Strategy");
                    var sType = xElementStrgy.Attribute("Type").Value;
                    break;
            }

            // Only the "Real-Time" branch assigns a strategy, so a simulated strategy element
            // still ends here with null.
            if (defaultObservationStrategy != null)
            {
                // The Guid? conversion of Id gives null for a missing attribute, and a new Guid is
                // used instead; the heading provider is kept for rotating velocities.
                var source = new VelocityHorizontalSource((Guid?)element.Attribute("Id") ?? Guid.NewGuid(), defaultObservationStrategy, bodyStateObservationProvider.HeadingDataProvider);
                source.FromXElement(element);
                return source;
            }

            return null;
        }
    }
    public class VelocityHorizontalSource : ObservationSource<VelocityHorizontalObservation>
    {
        /// <summary>
        /// Queried by system time in GetCorrectedObservation to rotate velocities that are not yet
        /// in the Body frame.
        /// </summary>
        ObservationProvider<HeadingObservation> headingDataProvider;

        public VelocityHorizontalSource(Guid id, IObservationStrategy<VelocityHorizontalObservation> observationStrategy, ObservationProvider<HeadingObservation> headingDataProvider)
            : base(id, observationStrategy)
        {
            this.headingDataProvider = headingDataProvider;

            // Both deltas stay invalid until UpdateComparison has a current and a base
            // observation.
            DeltaVelocityX = Speed.Invalid;
            DeltaVelocityY = Speed.Invalid;
        }

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

            var xElementConfig = xElement.Element("Config");
        }

        public VelocityHorizontalObservation BaseObservation { get; private set; }

        public TimeSpan DeltaTime { get; private set; }

        public Speed DeltaVelocityX { get; private set; }

        public Speed DeltaVelocityY { get; private set; }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Until this runs, configuration is null and GetCorrectedObservation passes null to
            // ApplyCorrection.
            GetConfiguration();
        }

        void GetConfiguration() {
            // Only a real-time strategy exposes a data source tree; for any other strategy the
            // configuration is left as it was.
            if (ObservationStrategy is RealTimeObservationStrategy < VelocityHorizontalObservation > realTimeStrategy)
            {
                DataSource dataSource = realTimeStrategy.DataSource;
                // Walks from the strategy's own data source up through its parents, and the first
                // context that is an IVelocityHorizontalConfiguration wins; if none is found the
                // field keeps its previous value.
                while (dataSource != null)
                {
                    // A data source without a ViewConfigurationContext delegate yields null here
                    // and the search moves on to its parent.
                    if (dataSource.ViewConfigurationContext?.Invoke() is IVelocityHorizontalConfiguration vhConfiguration)
                    {
                        configuration = vhConfiguration;
                        break;
                    }
                    dataSource = dataSource.Parent;
                }

            }
        }

        /// <summary>
        /// Set only by GetConfiguration; read on each correction.
        /// </summary>
        IVelocityHorizontalConfiguration configuration;

        public CorrectedObservation<VelocityHorizontalObservation> GetCorrectedObservation(VelocityHorizontalObservation item)
        {
            // The correction is applied first, so both the frame check and the rotation work on
            // corrected components.
            var correctedItem = item.ApplyCorrection(configuration);

            // An observation that is already in the Body frame needs no heading and is returned
            // with its corrected values unchanged.
            if (correctedItem.ReferenceFrame == ReferenceFrame.Body)
            {
                var correctedObs = new CorrectedObservation<VelocityHorizontalObservation>(item, correctedItem, this);
                return correctedObs;
            }
            else
            {
                // The heading is looked up at the raw observation's system time so that velocity
                // and heading refer to the same moment.
                var headingObs = headingDataProvider.GetObservation(item.SystemTime);

                if (headingObs != null)
                {
                    // A missing or invalid heading skips the rotation and falls through to return
                    // null, which makes ProcessNewObservation clear IsValid.
                    if (headingObs.Heading.IsValid)
                    {
                        double rotatedVelX = 0;
                        double rotatedVelY = 0;
                        double rotatedSigmaVelX = 0;
                        double rotatedSigmaVelY = 0;

                        // The velocity components are rotated by the negative heading into the
                        // body axes.
                        Rotator.Rotate(correctedItem.VelocityX.MetresPerSecond, correctedItem.VelocityY.MetresPerSecond, -headingObs.Heading.DecimalDegrees, out rotatedVelX, out rotatedVelY);
                        // Sigmas are carried through the same rotation as variances so their components
                        // line up with the rotated velocity axes and stay non-negative.
                        double headingRadians = headingObs.Heading.DecimalDegrees * Math.PI / 180.0;
                        // Only squares of cos and sin are used, so the positive heading here
                        // matches the negative angle used for the velocity. Example: at 45° both
                        // squares are 0.5, so sigmas of 3 and 4 m/s each become sqrt(0.5·9 +
                        // 0.5·16) ≈ 3.54 m/s; at 90° the two sigmas simply swap.
                        double cosSq = Math.Cos(headingRadians) * Math.Cos(headingRadians);
                        double sinSq = Math.Sin(headingRadians) * Math.Sin(headingRadians);
                        double varX = correctedItem.SigmaVelocityX.MetresPerSecond * correctedItem.SigmaVelocityX.MetresPerSecond;
                        double varY = correctedItem.SigmaVelocityY.MetresPerSecond * correctedItem.SigmaVelocityY.MetresPerSecond;
                        rotatedSigmaVelX = Math.Sqrt(cosSq * varX + sinSq * varY);
                        rotatedSigmaVelY = Math.Sqrt(sinSq * varX + cosSq * varY);

                        // The result is labelled Body frame and keeps the raw system time, with
                        // the rotated velocities and sigmas in metres per second.
                        var rotatedCorrectedItem = new VelocityHorizontalObservation(item.SystemTime, ReferenceFrame.Body, Speed.FromMetersPerSecond(rotatedVelX), Speed.FromMetersPerSecond(rotatedVelY), Speed.FromMetersPerSecond(rotatedSigmaVelX), Speed.FromMetersPerSecond(rotatedSigmaVelY));

                        // The heading observation used is kept on the corrected observation as a
                        // record of the rotation.
                        var correctedObs = new CorrectedObservation<VelocityHorizontalObservation>(item, rotatedCorrectedItem, this)
                        {
                            Rotations = new Rotations
                            {
                                HeadingObservation = headingObs
                            }
                        };

                        return correctedObs;
                    }
                }
            }
            // Reached only when a non-body observation has no usable heading at its system time.
            return null;
        }

        public override CorrectedObservation<VelocityHorizontalObservation> ProcessNewObservation(VelocityHorizontalObservation item)
        {
            // Both velocity components must be valid before correction; the sigmas are not
            // checked.
            if (IsObservationValid(item))
            {
                var correctedObs = GetCorrectedObservation(item);
                // The corrected observation is checked again, so a null result from a missing
                // heading also clears IsValid.
                IsValid = IsObservationValid(correctedObs?.Corrected);
                return correctedObs;
            }

            // Invalid raw input clears IsValid and skips correction entirely.
            IsValid = false;

            return null;
        }

        static bool IsObservationValid(VelocityHorizontalObservation observation)
        {
            if (observation != null)
            {
                if (observation.VelocityX.IsValid)
                {
                    return observation.VelocityY.IsValid;
                }
            }
            return false;
        }

        void UpdateComparison(VelocityHorizontalObservation currentObs, VelocityHorizontalObservation baseObs)
        {
            if ((currentObs != null) && (baseObs != null))
            {
                DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
                // Differences are taken per component on corrected, body-frame velocities, and
                // they are only stored in the properties, not published.
                DeltaVelocityX = currentObs.VelocityX - baseObs.VelocityX;
                DeltaVelocityY = currentObs.VelocityY - baseObs.VelocityY;
            }
        }

        public override void SetBaseObservation(VelocityHorizontalObservation value)
        {
            BaseObservation = value;

            // Uses the current corrected observation, so with none yet the base is only stored and
            // the deltas keep their previous values.
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }
    }
}
