/*
 * Pairs one reference position fix with a DVL-derived displacement so that a fitted transform can
 * be compared against the reference. Each constructor projects the reference fix with the given
 * IReprojector. It takes the observed east/north displacement from a DvlObservation or from a
 * projected DVL position, chooses sigmas with fallbacks, and records the latency and the
 * displacement's bearing. It then marks the pair as used. CalculateResidual applies
 * DvlCalibration.Fx and Fy with a rotation, scale and offsets, and stores the difference from the
 * projected reference. Most values are properties that raise PropertyChanged when assigned.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Models
{
    public class DvlPositionObservation : BindableObject
    {
        /// <summary>
        /// Uses the displacement already held on the DvlObservation. The reference sigmas fall back
        /// to 3 m when they are not valid. The track sigmas are copied with no validity check and
        /// no fallback.
        /// </summary>
        public DvlPositionObservation(Geographic2DObservation referencePosition, DvlObservation dvlObs, IReprojector reprojector)
        {
            UtcTime = referencePosition.UtcTime;
            // Latency is the reference time minus the DVL time. A reference fix 0.2 s after the
            // DVL sample gives +0.2 s, and an earlier fix gives a negative span.
            Latency = UtcTime - dvlObs.UtcTime;

            VelocityX = dvlObs.VelocityX;
            VelocityY = dvlObs.VelocityY;
            Heading = dvlObs.Heading;

            // The explicit cast throws InvalidCastException if Reproject returns anything that is
            // not a Projected2D.
            ReferenceProjected2D = (Projected2D)reprojector.Reproject(referencePosition.Geographic2D);

            SigmaReferenceEasting = referencePosition.SigmaLongitude.IsValid ? referencePosition.SigmaLongitude : Length.FromMetres(3.0);
            SigmaReferenceNorthing = referencePosition.SigmaLatitude.IsValid ? referencePosition.SigmaLatitude : Length.FromMetres(3.0);

            ObservedDisplacementE = dvlObs.DisplacementE;
            ObservedDisplacementN = dvlObs.DisplacementN;

            SigmaComputedDvlTrackE = dvlObs.SigmaDisplacementE;
            SigmaComputedDvlTrackN = dvlObs.SigmaDisplacementN;

            // The bearing is computed from the displacement components, with the east value passed
            // first.
            ObservedVelocityBearing = Angle.Bearing(ObservedDisplacementE, ObservedDisplacementN);

            IsUsed = true;
        }

        /// <summary>
        /// Handles an absolute DVL position: it is projected like the reference, and its easting
        /// and northing become the observed displacement. VelocityX, VelocityY and Heading are left
        /// at their defaults. Missing sigmas fall back to 5 m for the reference and 10 m for the
        /// track.
        /// </summary>
        public DvlPositionObservation(Geographic2DObservation referencePosition, Geographic2DObservation dvlPosition, IReprojector reprojector)
        {
            UtcTime = referencePosition.UtcTime;
            Latency = UtcTime - dvlPosition.UtcTime;

            ReferenceProjected2D = (Projected2D)reprojector.Reproject(referencePosition.Geographic2D);
            ObservedDvlTrackProjected2D = (Projected2D)reprojector.Reproject(dvlPosition.Geographic2D);

            // Here the projected coordinates themselves, not a difference of two positions, act as
            // the displacement that Fx and Fy later transform.
            ObservedDisplacementE = ObservedDvlTrackProjected2D.Easting;
            ObservedDisplacementN = ObservedDvlTrackProjected2D.Northing;

            SigmaReferenceEasting = referencePosition.SigmaLongitude.IsValid ? referencePosition.SigmaLongitude : DefaultSigmaReference;
            SigmaReferenceNorthing = referencePosition.SigmaLatitude.IsValid ? referencePosition.SigmaLatitude : DefaultSigmaReference;
            SigmaComputedDvlTrackE = dvlPosition.SigmaLongitude.IsValid ? dvlPosition.SigmaLongitude : DefaultSigmaComputedTrack;
            SigmaComputedDvlTrackN = dvlPosition.SigmaLatitude.IsValid ? dvlPosition.SigmaLatitude : DefaultSigmaComputedTrack;

            ObservedVelocityBearing = Angle.Bearing(ObservedDisplacementE, ObservedDisplacementN);

            IsUsed = true;
        }

        /// <summary>
        /// Relies on a constructor having set the observed displacement and ReferenceProjected2D.
        /// It sets only ResidualE, ResidualN and TotalResidual and leaves the along-track,
        /// cross-track and w-test values as they were. A positive ResidualE means the transformed
        /// point lies east of the reference.
        /// </summary>
        public void CalculateResidual(Angle alpha, double scale, Length x0, Length y0)
        {
            // Fx yields east with x0 and Fy north with y0, both from the same displacement, as
            // in DvlCalibration.
            ResidualE = DvlCalibration.Fx(observedDisplacementE, observedDisplacementN, alpha, scale, x0) -
                        ReferenceProjected2D.Easting;

            ResidualN = DvlCalibration.Fy(observedDisplacementE, observedDisplacementN, alpha, scale, y0) -
                        ReferenceProjected2D.Northing;

            // This is the horizontal length of the residual vector, so the sign is lost. For
            // example, ResidualE 3 m and ResidualN -4 m give 5 m.
            TotalResidual = Length.FromMetres(Math.Sqrt(Math.Pow(ResidualE.Metres, 2) + Math.Pow(ResidualN.Metres, 2)));
        }

        /// <summary>
        /// These are static, so all instances share them. Only the second constructor reads them.
        /// </summary>
        private static Length DefaultSigmaReference = Length.FromMetres(5);
        private static Length DefaultSigmaComputedTrack = Length.FromMetres(10);

        public DateTime UtcTime { get; set; }

        public TimeSpan Latency { get; set; }

        public Speed VelocityX { get; set; }

        public Speed VelocityY { get; set; }

        public Angle Heading { get; set; }

        #region Observation Quantities

        /// <summary>
        /// Every setter in this region stores the value and then raises PropertyChanged with its
        /// own property name. There is no equality check, so assigning an unchanged value still
        /// sends a notification.
        /// </summary>
        private Length deltaReferencePositionRange;

        public Length DeltaReferencePositionRange
        {
            get => deltaReferencePositionRange;
            set
            {
                deltaReferencePositionRange = value;
                RaisePropertyChanged(nameof(DeltaReferencePositionRange));
            }
        }

        private Angle deltaReferencePositionBearing;

        public Angle DeltaReferencePositionBearing
        {
            get => deltaReferencePositionBearing;
            set
            {
                deltaReferencePositionBearing = value;
                RaisePropertyChanged(nameof(DeltaReferencePositionBearing));
            }
        }


        /// <summary>
        /// Like the range and bearing above, the delta-reference values are never assigned in this
        /// class. They hold their defaults until a caller sets them.
        /// </summary>
        private Length deltaRefEast;

        public Length DeltaRefEast
        {
            get => deltaRefEast;
            set
            {
                deltaRefEast = value;
                RaisePropertyChanged(nameof(DeltaRefEast));
            }
        }


        private Length deltaRefNorth;

        public Length DeltaRefNorth
        {
            get => deltaRefNorth;
            set
            {
                deltaRefNorth = value;
                RaisePropertyChanged(nameof(DeltaRefNorth));
            }
        }


        public Angle ObservedVelocityBearing { get; set; }
        public Projected2D ReferenceProjected2D { get; set; }
        /// <summary>
        /// Only the second constructor sets this; after the first constructor it keeps its default.
        /// </summary>
        public Projected2D ObservedDvlTrackProjected2D { get; set; }

        private Projected2D computedDvlTrackProjected2D;

        /// <summary>
        /// This class never assigns it, so callers must set it.
        /// </summary>
        public Projected2D ComputedDvlTrackProjected2D
        {
            get => computedDvlTrackProjected2D;
            set
            {
                computedDvlTrackProjected2D = value;
                RaisePropertyChanged(nameof(ComputedDvlTrackProjected2D));
            }
        }

        private Length sigmaReferenceNorthing;

        /// <summary>
        /// Both constructors write the reference sigmas: northing from SigmaLatitude and easting
        /// from SigmaLongitude, or a default when that sigma is not valid.
        /// </summary>
        public Length SigmaReferenceNorthing
        {
            get => sigmaReferenceNorthing;
            set
            {
                sigmaReferenceNorthing = value;
                RaisePropertyChanged(nameof(SigmaReferenceNorthing));
            }
        }

        private Length sigmaReferenceEasting;

        public Length SigmaReferenceEasting
        {
            get => sigmaReferenceEasting;
            set
            {
                sigmaReferenceEasting = value;
                RaisePropertyChanged(nameof(SigmaReferenceEasting));
            }
        }


        private Length observedDisplacementE;

        public Length ObservedDisplacementE
        {
            get => observedDisplacementE;
            set
            {
                observedDisplacementE = value;
                RaisePropertyChanged(nameof(ObservedDisplacementE));
            }
        }


        private Length observedDisplacementN;

        public Length ObservedDisplacementN
        {
            get => observedDisplacementN;
            set
            {
                observedDisplacementN = value;
                RaisePropertyChanged(nameof(ObservedDisplacementN));
            }
        }


        /// <summary>
        /// ComputedDisplacementE and ComputedDisplacementN are also never written in this class.
        /// </summary>
        private Length computedDisplacementE;

        public Length ComputedDisplacementE
        {
            get => computedDisplacementE;
            set
            {
                computedDisplacementE = value;
                RaisePropertyChanged(nameof(ComputedDisplacementE));
            }
        }


        private Length computedDisplacementN;

        public Length ComputedDisplacementN
        {
            get => computedDisplacementN;
            set
            {
                computedDisplacementN = value;
                RaisePropertyChanged(nameof(ComputedDisplacementN));
            }
        }

        /// <summary>
        /// Backs SigmaComputedDvlTrackE. In the first constructor it comes straight from
        /// DvlObservation.SigmaDisplacementE.
        /// </summary>
        private Length sigmaDvlTrackE;

        public Length SigmaComputedDvlTrackE
        {
            get => sigmaDvlTrackE;
            set
            {
                sigmaDvlTrackE = value;
                RaisePropertyChanged(nameof(SigmaComputedDvlTrackE));
            }
        }

        private Length sigmaDvlTrackN;

        public Length SigmaComputedDvlTrackN
        {
            get => sigmaDvlTrackN;
            set
            {
                sigmaDvlTrackN = value;
                RaisePropertyChanged(nameof(SigmaComputedDvlTrackN));
            }
        }

        /// <summary>
        /// This class does not derive it from the E/N track sigmas, and no code here assigns it.
        /// </summary>
        private Length sigmaComputedDvlTrackPosition;

        public Length SigmaComputedDvlTrackPosition
        {
            get => sigmaComputedDvlTrackPosition;
            set
            {
                sigmaComputedDvlTrackPosition = value;
                RaisePropertyChanged(nameof(SigmaComputedDvlTrackPosition));
            }
        }

        private Length residualE;

        public Length ResidualE
        {
            get => residualE;
            set
            {
                residualE = value;
                RaisePropertyChanged(nameof(ResidualE));
            }
        }


        private Length residualN;

        public Length ResidualN
        {
            get => residualN;
            set
            {
                residualN = value;
                RaisePropertyChanged(nameof(ResidualN));
            }
        }

        /// <summary>
        /// Along-track and cross-track residuals have no computation here, unlike ResidualE and
        /// ResidualN, which CalculateResidual fills.
        /// </summary>
        private Length alongTrackResidual;

        public Length AlongTrackResidual
        {
            get => alongTrackResidual;
            set
            {
                alongTrackResidual = value;
                RaisePropertyChanged(nameof(AlongTrackResidual));
            }
        }

        private Length crossTrackResidual;

        public Length CrossTrackResidual
        {
            get => crossTrackResidual;
            set
            {
                crossTrackResidual = value;
                RaisePropertyChanged(nameof(CrossTrackResidual));
            }
        }

        private bool isUsed;

        /// <summary>
        /// Both constructors set this to true, so each new pair starts out included. The flag is
        /// only stored and announced here.
        /// </summary>
        public bool IsUsed
        {
            get => isUsed;
            set
            {
                isUsed = value;
                RaisePropertyChanged(nameof(IsUsed));
            }
        }

        private Length totalResidual;

        public Length TotalResidual
        {
            get => totalResidual;
            set
            {
                totalResidual = value;
                RaisePropertyChanged(nameof(TotalResidual));
            }
        }

        /// <summary>
        /// These are plain doubles, not Length values, so no unit conversion applies. They are
        /// stored and announced but never computed in this class.
        /// </summary>
        private double wTestE;

        public double WTestE
        {
            get => wTestE;
            set
            {
                wTestE = value;
                RaisePropertyChanged(nameof(WTestE));
            }
        }

        private double wTestN;

        public double WTestN
        {
            get => wTestN;
            set
            {
                wTestN = value;
                RaisePropertyChanged(nameof(WTestN));
            }
        }

        private double wTestTotal;

        public double WTestTotal
        {
            get => wTestTotal;
            set
            {
                wTestTotal = value;
                RaisePropertyChanged(nameof(WTestTotal));
            }
        }
        #endregion
    }
}
