/*
 * Calibrates a DVL against reference positions by fitting a rotation angle, a scale factor and an
 * east/north offset with iterative least squares. The first constructor sets up velocity mode,
 * where SetupCalculation pairs each horizontal velocity with the nearest heading, dead-reckons
 * displacements, then pairs each reference position with the nearest DVL epoch. The second
 * constructor sets up track mode, where the caller runs SetupDvlPositionObservationsWithPositions
 * instead. Calculate then works only on DvlPositionObservations, so one of these setups must run
 * first. It stores the solution, residuals, accuracy measures and a record for each iteration on
 * this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Models
{
    /// <summary>
    /// The setup methods and Calculate read and rewrite the same DvlPositionObservations list, so
    /// its items carry results from whichever method ran last.
    /// </summary>
    public class DvlCalibration
    {
        private readonly IReprojector reprojector;
        /// <summary>
        /// Filled by both constructors. The as cast keeps the caller's own list when it is a
        /// List&lt;T&gt; and gives null for any other IList implementation; the same holds for the
        /// other list fields.
        /// </summary>
        private readonly List<Geographic2DObservation> referencePositionObservations;
        private readonly List<HeadingObservation> headingObservations;
        /// <summary>
        /// Set only by the velocity constructor; in track mode this field and headingObservations
        /// stay null.
        /// </summary>
        private readonly List<VelocityHorizontalObservation> velocityHorizontalObservations;
        /// <summary>
        /// Set only by the track constructor; in velocity mode it stays null.
        /// </summary>
        private readonly List<Geographic2DObservation> dvlTrackObservations;
        /// <summary>
        /// Decides whether SetupCalculation does anything: true for the velocity constructor, false
        /// for the track constructor.
        /// </summary>
        private readonly bool useVelocities;

        public DvlCalibration(IList<Geographic2DObservation> positionObservations, IList<HeadingObservation> headingObservations, IList<VelocityHorizontalObservation> velocityHorizontalObservations, IReprojector reprojector)
        {
            this.reprojector = reprojector;
            referencePositionObservations = positionObservations as List<Geographic2DObservation>;
            this.headingObservations = headingObservations as List<HeadingObservation>;
            this.velocityHorizontalObservations = velocityHorizontalObservations as List<VelocityHorizontalObservation>;
            DvlObservations = new List<DvlObservation>();
            DvlPositionObservations = new List<DvlPositionObservation>();
            IterationResults = new List<DvlIterationResult>();
            // Both constructors default this to zero. It is copied into each DvlObservation during
            // setup, so a new value must be set before SetupCalculation to take effect.
            GrossMisalignment = Angle.FromDegrees(0);
            useVelocities = true;
        }

        public DvlCalibration(IList<Geographic2DObservation> referencePositionObservations, IList<Geographic2DObservation> dvlTrackObservations, IReprojector reprojector)
        {
            this.reprojector = reprojector;
            DvlObservations = new List<DvlObservation>();
            DvlPositionObservations = new List<DvlPositionObservation>();
            this.referencePositionObservations = referencePositionObservations as List<Geographic2DObservation>;
            this.dvlTrackObservations = dvlTrackObservations as List<Geographic2DObservation>;
            IterationResults = new List<DvlIterationResult>();
            GrossMisalignment = Angle.FromDegrees(0);
            useVelocities = false;
        }

        public List<DvlObservation> DvlObservations { get; set; }
        public List<DvlPositionObservation> DvlPositionObservations { get; set; }

        /// <summary>
        /// Changing it after setup has no effect until SetupCalculation runs again.
        /// </summary>
        public Angle GrossMisalignment { get; set; }

        /// <summary>
        /// Together with Alpha, X0 and Y0, written by Calculate as the model solution: E = s·(x·cos
        /// a + y·sin a) + X0 and N = s·(y·cos a − x·sin a) + Y0, where x and y are the DVL
        /// displacements.
        /// </summary>
        public double ScaleFactor { get; set; }

        public Angle Alpha { get; set; }

        public Length X0 { get; set; }

        public Length Y0 { get; set; }

        /// <summary>
        /// A posteriori variance factor: residuals squared and divided by the squared reference
        /// sigmas, summed, then divided by the redundancy (equations minus 4).
        /// </summary>
        public double UnitVariance { get; set; }

        public Length ReferenceStandardDeviation { get; set; }

        public Length RootMeanSquare { get; set; }

        /// <summary>
        /// Two equations (east and north) for each used position pair.
        /// </summary>
        public int NumberOfObservations { get; set; }
        public int NumberOfUnknowns { get; set; }

        /// <summary>
        /// One entry per Gauss-Newton pass, plus one more when Calculate flips a negative scale
        /// factor.
        /// </summary>
        public List<DvlIterationResult> IterationResults { get; set; }

        #region methods

        /// <summary>
        /// Only velocity mode prepares data here, in a fixed order: build DVL epochs, then
        /// integrate their displacements, then pair them with reference positions. Track mode needs
        /// SetupDvlPositionObservationsWithPositions instead.
        /// </summary>
        public void SetupCalculation()
        {
            if (useVelocities)
            {
                SetupDvlObservations();
                CalculatePositionsOfDvlObs();
                SetupDvlPositionObservations();
            }
        }

        private void SetupDvlObservations()
        {
            // Rebuilds the list from scratch, so calling SetupCalculation again does not add
            // duplicates.
            DvlObservations.Clear();
            // Min throws on an empty reference list. refP is the first item in list order, which
            // may not be the earliest; its position alone is used for every true-to-grid heading
            // conversion.
            var firstPositionTime = referencePositionObservations.Min(s => s.UtcTime);
            var refP = referencePositionObservations.First();

            // Velocities stamped before the earliest reference position are dropped.
            foreach (var velH in velocityHorizontalObservations.Where(s => s.UtcTime >= firstPositionTime))
            {
                var trueHeadingObs = ClosestHeadingObs(headingObservations, velH.UtcTime);
                // ClosestHeadingObs returns null when every heading is older than the velocity, so
                // such late velocities get no DVL epoch.
                if (trueHeadingObs != null)
                {
                    var heading = GetGridHeading(trueHeadingObs, refP);
                    DvlObservations.Add(new DvlObservation(velH, heading, GrossMisalignment));
                }
            }
        }

        /// <summary>
        /// Converts a true heading to a grid heading at the given position, using the working
        /// geodesy settings.
        /// </summary>
        private static Angle GetGridHeading(HeadingObservation trueHeadingObs, Geographic2DObservation position)
        {
            return Geodesy.Instance.Working.TrueToGridHeading(trueHeadingObs.Heading, position.Geographic2D);
        }

        /// <summary>
        /// Dead-reckons each DVL epoch from the one before it. It assumes DvlObservations are in
        /// time order; otherwise the time steps turn negative.
        /// </summary>
        private void CalculatePositionsOfDvlObs()
        {
            // Only checks that a non-null first reference position exists and that there is at
            // least one DVL epoch.
            if (referencePositionObservations.OrderBy(s => s.UtcTime).FirstOrDefault() != null
                && DvlObservations != null
                && DvlObservations.Any())
            {
                var firstDvlObs = DvlObservations.First();

                // The first epoch is the origin, with zero displacement and zero uncertainty;
                // every later displacement is relative to it.
                firstDvlObs.DisplacementE = Length.FromMetres(0);
                firstDvlObs.DisplacementN = Length.FromMetres(0);
                firstDvlObs.SigmaDisplacementE = Length.FromMetres(0);
                firstDvlObs.SigmaDisplacementN = Length.FromMetres(0);

                var next = DvlObservations.Skip(1);

                foreach (var dvlObsCurrent in next)
                {
                    // firstDvlObs works as the previous epoch here, because it is moved forward at
                    // the end of each pass.
                    var delta = dvlObsCurrent.UtcTime - firstDvlObs.UtcTime;
                    // The earlier epoch's velocity is applied over the whole interval. Example:
                    // previous E displacement 10 m, previous VelocityE 2 m/s and a 0.5 s step give
                    // 11 m.
                    dvlObsCurrent.DisplacementE = firstDvlObs.DisplacementE + Length.FromMetres(firstDvlObs.VelocityE.MetresPerSecond * delta.TotalSeconds);
                
                    dvlObsCurrent.DisplacementN = firstDvlObs.DisplacementN + Length.FromMetres(firstDvlObs.VelocityN.MetresPerSecond * delta.TotalSeconds);

                    // Uncertainty grows in quadrature. Example: previous sigma 0.3 m and
                    // SigmaVelocityE 0.8 m/s over 0.5 s give √(0.3² + 0.4²) = 0.5 m.
                    dvlObsCurrent.SigmaDisplacementE = Length.FromMetres(Math.Sqrt(Math.Pow(firstDvlObs.SigmaDisplacementE.Metres, 2)
                                                                            + Math.Pow(firstDvlObs.SigmaVelocityE.MetresPerSecond * delta.TotalSeconds, 2)));

                    dvlObsCurrent.SigmaDisplacementN = Length.FromMetres(Math.Sqrt(Math.Pow(firstDvlObs.SigmaDisplacementN.Metres, 2)
                                                                            + Math.Pow(firstDvlObs.SigmaVelocityN.MetresPerSecond * delta.TotalSeconds, 2)));
                    firstDvlObs = dvlObsCurrent;
                }
            }
        }

        /// <summary>
        /// Pairs every reference position with its nearest DVL epoch and computes residuals before
        /// calibration: the reference shift from the first pair minus the raw DVL displacement.
        /// </summary>
        private void SetupDvlPositionObservations()
        {
            IterationResults.Clear();
            DvlPositionObservations.Clear();
            if (referencePositionObservations.Any())
            {
                foreach (var refObs in referencePositionObservations)
                {
                    var timeStamp = refObs.UtcTime;
                    var dvlObs = ClosestDvlObservation(DvlObservations, timeStamp);

                    // Reference positions later than the last DVL epoch get no match and are left
                    // out.
                    if (dvlObs != null)
                    {
                        var dvlPosObs = new DvlPositionObservation(refObs, dvlObs, reprojector);
                        DvlPositionObservations.Add(dvlPosObs);
                    }
                }

                // The bearing from the first used to the last used reference position serves as
                // the overall track direction. Last and First with a predicate throw when no pair
                // is used.
                Length deltaDistE = DvlPositionObservations.Last(s => s.IsUsed).ReferenceProjected2D.Easting - DvlPositionObservations.First(s=>s.IsUsed).ReferenceProjected2D.Easting;
                Length deltaDistN = DvlPositionObservations.Last(s => s.IsUsed).ReferenceProjected2D.Northing - DvlPositionObservations.First(s=>s.IsUsed).ReferenceProjected2D.Northing;
                Angle refAngle = Angle.Bearing(deltaDistE, deltaDistN);

                double residualAlong = 0;
                double residualCross = 0;
                // The origin is the first pair, used or not; the DVL displacements share that
                // origin.
                var firstDvlPosObs = DvlPositionObservations.FirstOrDefault();

                foreach (var dvlPosObs in DvlPositionObservations)
                {
                    dvlPosObs.DeltaRefEast  = dvlPosObs.ReferenceProjected2D.Easting - firstDvlPosObs.ReferenceProjected2D.Easting;
                
                    dvlPosObs.DeltaRefNorth = dvlPosObs.ReferenceProjected2D.Northing - firstDvlPosObs.ReferenceProjected2D.Northing;
                
                    dvlPosObs.DeltaReferencePositionBearing = Angle.Bearing(dvlPosObs.DeltaRefEast, dvlPosObs.DeltaRefNorth);

                    dvlPosObs.ResidualE = dvlPosObs.DeltaRefEast - dvlPosObs.ObservedDisplacementE;

                    dvlPosObs.ResidualN = dvlPosObs.DeltaRefNorth - dvlPosObs.ObservedDisplacementN;

                    // Splits the east/north residual into components across and along the overall
                    // track direction; Rotator returns cross first, then along.
                    Rotator.Rotate((dvlPosObs.ResidualE).Metres, (dvlPosObs.ResidualN).Metres, refAngle.DecimalDegrees, out residualCross, out residualAlong);

                    dvlPosObs.CrossTrackResidual = Length.FromMetres(residualCross);

                    dvlPosObs.AlongTrackResidual = Length.FromMetres(residualAlong);
                }

                // The last pair's residuals are forced to zero after the loop, overwriting what
                // was computed for it.
                var lastDvlPosObs = DvlPositionObservations.LastOrDefault();
                lastDvlPosObs.ResidualE = Length.FromMetres(0);
                lastDvlPosObs.ResidualN = Length.FromMetres(0);
                lastDvlPosObs.CrossTrackResidual = Length.FromMetres(0);
                lastDvlPosObs.AlongTrackResidual = Length.FromMetres(0);
            }
        }

        /// <summary>
        /// Setup for track mode: each reference position is paired with the nearest DVL track
        /// position. Unlike the velocity path, it neither clears IterationResults nor computes
        /// pre-fit residuals.
        /// </summary>
        public void SetupDvlPositionObservationsWithPositions()
        {
            DvlPositionObservations.Clear();
            foreach (var refObs in referencePositionObservations)
            {
                // The track list is cast and copied again for every reference position. When no
                // track position lies at or after the reference time, null is passed on to the
                // DvlPositionObservation constructor.
                DvlPositionObservations.Add(new DvlPositionObservation(refObs, ClosestObs(dvlTrackObservations.Cast<Observation>().ToList(), refObs.UtcTime) as Geographic2DObservation, reprojector));
            }
        }

        /// <summary>
        /// Gauss-Newton fit of alpha, scale, x0 and y0 to the used pairs. It starts from the
        /// identity transform (s = 1, alpha = 0, zero offsets) and uses unweighted normal equations
        /// (LᵀL)⁻¹Lᵀl.
        /// </summary>
        public void Calculate()
        {
            IterationResults.Clear();

            // With zero or one pair it returns without error, and Alpha, ScaleFactor, X0 and Y0
            // keep their previous values.
            if (DvlPositionObservations.Count() <= 1) { return; }

            var dvlPositionObsUsed = DvlPositionObservations.Where(s => s.IsUsed).ToList();

            double scaleFactor = 1;
            Angle alpha = Angle.FromDegrees(0);
            Length x0 = Length.FromMetres(0);
            Length y0 = Length.FromMetres(0);
            int numObsEquations = dvlPositionObsUsed.Count() * 2;
            int numUnknowns = 4;

            NumberOfObservations = numObsEquations;
            NumberOfUnknowns = numUnknowns;

            // At least three used pairs are needed. Two pairs give 4 equations, which is not more
            // than 4 unknowns, so this throws; three pairs give 6.
            if (NumberOfObservations <= NumberOfUnknowns) throw new Exception("Number of observations must exceed number of exceptions");

            // L is the Jacobian, one row per equation: columns for alpha, scale, x0 and y0. l
            // holds the misclosure (model minus reference) for each row.
            Matrix L = new Matrix(numObsEquations, numUnknowns);
            Matrix l = new Matrix(numObsEquations, 1);

            for (int i = 0; i < 5; i++)
            {
                foreach (var posObsPair in dvlPositionObsUsed)
                {
                    // Pair k fills rows 2k (east) and 2k+1 (north); the later covariance loop
                    // depends on this same order.
                    var row = dvlPositionObsUsed.IndexOf(posObsPair) * 2;
                    var row2 = row + 1;

                    var xDist = posObsPair.ObservedDisplacementE;
                    var yDist = posObsPair.ObservedDisplacementN;

                    L[row, 0] = Diff_Fx_alpha(xDist, yDist, alpha, scaleFactor);
                    L[row, 1] = Diff_Fx_s(xDist, yDist, alpha);
                    L[row, 2] = 1.0;
                    L[row, 3] = 0.0;

                    L[row2, 0] = Diff_Fy_alpha(xDist, yDist, alpha, scaleFactor);
                    L[row2, 1] = Diff_Fy_s(xDist, yDist, alpha);
                    L[row2, 2] = 0.0;
                    L[row2, 3] = 1.0;

                    l[row, 0] = Fx(xDist, yDist, alpha, scaleFactor, x0).Metres - posObsPair.ReferenceProjected2D.Easting.Metres;
                    l[row2, 0] = Fy(xDist, yDist, alpha, scaleFactor, y0).Metres - posObsPair.ReferenceProjected2D.Northing.Metres;
                }

                var matL = L.Transpose();

                var invMat = (matL * L).Inverse;

                var mX = invMat * matL * l;

                // The misclosure is model minus observed, so the corrections are subtracted rather
                // than added.
                alpha -= Angle.FromRadians(mX[0, 0]);
                scaleFactor -= mX[1, 0];
                x0 -= Length.FromMetres(mX[2, 0]);
                y0 -= Length.FromMetres(mX[3, 0]);

                double rmsSquare = 0;
                double varUnitWeight = 0;

                //calculate external accuracy
                DvlPositionObservation prevDvlPosObs = DvlPositionObservations.FirstOrDefault(s => s.IsUsed);

                Length deltaDistE = DvlPositionObservations.Last(s => s.IsUsed).ReferenceProjected2D.Easting - DvlPositionObservations.First(s => s.IsUsed).ReferenceProjected2D.Easting;
                Length deltaDistN = DvlPositionObservations.Last(s => s.IsUsed).ReferenceProjected2D.Northing - DvlPositionObservations.First(s => s.IsUsed).ReferenceProjected2D.Northing;
                Angle refAngle = Angle.Bearing(deltaDistE, deltaDistN);

                var firstRefPosDvlObs = Geodesy.Instance.Working.MeridianConvergence(DvlPositionObservations.FirstOrDefault().ReferenceProjected2D.ToGeographic2D());

                var firstDvlPosObs = DvlPositionObservations.FirstOrDefault();

                // Every pair, used or not, gets a computed track position and residuals; only used
                // pairs add to RMS and unit variance below.
                foreach (var dvlPosObs in DvlPositionObservations)
                {
                    var obsE = dvlPosObs.ObservedDisplacementE;

                    var obsN = dvlPosObs.ObservedDisplacementN;

                    var xd = Fx(obsE, obsN, alpha, scaleFactor, x0);

                    var yd = Fy(obsE, obsN, alpha, scaleFactor, y0);

                    dvlPosObs.ComputedDvlTrackProjected2D = new Projected2D(xd, yd);
                    
                    dvlPosObs.ResidualE = xd - dvlPosObs.ReferenceProjected2D.Easting;
                    
                    dvlPosObs.ResidualN = yd - dvlPosObs.ReferenceProjected2D.Northing;

                    dvlPosObs.TotalResidual = Length.FromMetres(Math.Sqrt(Math.Pow(dvlPosObs.ResidualE.Metres, 2) + Math.Pow(dvlPosObs.ResidualN.Metres, 2)));

                    double residualAlong = 0;
                    double residualCross = 0;

                    if (dvlPosObs.IsUsed)
                    {
                        // On the first used pair, prev is the pair itself, so its range comes out
                        // as zero.
                        Length deltaRefE = prevDvlPosObs.ReferenceProjected2D.Easting - dvlPosObs.ReferenceProjected2D.Easting;
                        
                        Length deltaRefN = prevDvlPosObs.ReferenceProjected2D.Northing - dvlPosObs.ReferenceProjected2D.Northing;

                        dvlPosObs.DeltaRefEast = dvlPosObs.ReferenceProjected2D.Easting - firstDvlPosObs.ReferenceProjected2D.Easting;
                        dvlPosObs.DeltaRefNorth = dvlPosObs.ReferenceProjected2D.Northing - firstDvlPosObs.ReferenceProjected2D.Northing;
                        dvlPosObs.DeltaReferencePositionBearing = Angle.Bearing(dvlPosObs.DeltaRefEast, dvlPosObs.DeltaRefNorth);

                        // Each used pair's range becomes the distance to the next used pair. The
                        // last used pair gets no new range or cross/along residual in this loop.
                        prevDvlPosObs.DeltaReferencePositionRange = Length.FromMetres(Math.Sqrt(Math.Pow(deltaRefE.Metres, 2) + Math.Pow(deltaRefN.Metres, 2)));

                        // prev's residuals were already recomputed earlier in this same loop, so
                        // these are current-iteration values.
                        Rotator.Rotate((prevDvlPosObs.ResidualE).Metres, (prevDvlPosObs.ResidualN).Metres, refAngle.DecimalDegrees, out residualCross, out residualAlong);

                        prevDvlPosObs.CrossTrackResidual = Length.FromMetres(residualCross);

                        prevDvlPosObs.AlongTrackResidual = Length.FromMetres(residualAlong);

                        rmsSquare += Math.Pow(dvlPosObs.ResidualE.Metres, 2);
                        rmsSquare += Math.Pow(dvlPosObs.ResidualN.Metres, 2);

                        // Weighted by the reference position sigmas; a zero sigma makes this term
                        // infinite.
                        varUnitWeight += Math.Pow(dvlPosObs.ResidualE.Metres, 2) / Math.Pow(dvlPosObs.SigmaReferenceEasting.Metres, 2);
                        varUnitWeight += Math.Pow(dvlPosObs.ResidualN.Metres, 2) / Math.Pow(dvlPosObs.SigmaReferenceNorthing.Metres, 2);

                        prevDvlPosObs = dvlPosObs;
                    }
                }

                // Example: three used pairs with squared residuals summing to 0.06 m² give √(0.06
                // / 6) = 0.1 m.
                RootMeanSquare = Length.FromMetres(Math.Sqrt(rmsSquare / numObsEquations));

                UnitVariance = varUnitWeight / (numObsEquations - numUnknowns);

                // Scaled projector L(LᵀL)⁻¹Lᵀ·σ0², the covariance of the fitted positions. Its
                // diagonal gives the east and north sigmas of each computed track point.
                var cofMat = L * invMat * matL * UnitVariance;

                int obsNumber = 0;
                foreach (DvlPositionObservation obs in dvlPositionObsUsed)
                {
                    // obsNumber follows the order of dvlPositionObsUsed, matching the rows of L.
                    int i1 = obsNumber * 2;
                    var i2 = i1 + 1;

                    obs.SigmaComputedDvlTrackE = Length.FromMetres(Math.Sqrt(cofMat[i1, i1]));
                    
                    obs.SigmaComputedDvlTrackN = Length.FromMetres(Math.Sqrt(cofMat[i2, i2]));
                    
                    obs.SigmaComputedDvlTrackPosition = Length.FromMetres(Math.Sqrt(cofMat[i1, i1] + cofMat[i2, i2]));
                    
                    // w-test: residual divided by its own sigma, so values far from zero mark
                    // outlying pairs.
                    obs.WTestE = obs.ResidualE.Metres / obs.SigmaComputedDvlTrackE.Metres;
                    
                    obs.WTestN = obs.ResidualN.Metres / obs.SigmaComputedDvlTrackN.Metres;
                    
                    obs.WTestTotal = obs.TotalResidual.Metres / obs.SigmaComputedDvlTrackPosition.Metres;
                    obsNumber += 1;
                }

                if (DvlPositionObservations.Where(s => s.IsUsed == false).Count() > 0)
                {
                    // Unused pairs take no part in the fit, so their sigmas are marked invalid and
                    // their w-tests reset.
                    foreach (var obs in DvlPositionObservations.Where(s => s.IsUsed == false))
                    {
                        obs.SigmaComputedDvlTrackE = Length.Invalid;
                        obs.SigmaComputedDvlTrackN = Length.Invalid;
                        obs.WTestE = 0;
                        obs.WTestN = 0;
                    }
                }

                double refSigma = Math.Sqrt(this.UnitVariance);

                // Parameter sigmas below are σ0·√(diagonal of (LᵀL)⁻¹).
                ReferenceStandardDeviation = Length.FromMetres(refSigma);
                IterationResults.Add(new DvlIterationResult
                {
                    Iteration = i + 1,
                    Alpha = alpha,
                    ScaleFactor = scaleFactor,
                    X0 = x0,
                    Y0 = y0,
                    AlphaShift = Angle.FromRadians(mX[0, 0]),
                    ScaleFactorShift = mX[1, 0],
                    X0Shift = Length.FromMetres(mX[2, 0]),
                    Y0Shift = Length.FromMetres(mX[3, 0]),
                    SigmaAlpha = Angle.FromRadians(refSigma * Math.Sqrt(invMat[0, 0])),
                    SigmaScaleFactor = refSigma * Math.Sqrt(invMat[1, 1]),
                    SigmaX0 = Length.FromMetres(refSigma * Math.Sqrt(invMat[2, 2])),
                    SigmaY0 = Length.FromMetres(refSigma * Math.Sqrt(invMat[3, 3])),
                    RootMeanSquare = this.RootMeanSquare,
                    UnitVariance = this.UnitVariance,
                });

                // Stops early once every correction is under its threshold: 1e-7 rad, 1e-5 scale,
                // 1e-4 m for each offset. Otherwise it stops after the fifth pass.
                if (Math.Abs(mX[0, 0]) < 0.0000001 && Math.Abs(mX[1, 0]) < 0.00001 && Math.Abs(mX[2, 0]) < 0.0001 && Math.Abs(mX[3, 0]) < 0.0001)
                {
                    break;
                }
            }

            // A negative scale with angle a gives the same transform as a positive scale with a +
            // 180°, since cos and sin both change sign. The fit is reported in that positive form
            // and recorded as an extra iteration.
            if (IterationResults.Last().ScaleFactor < 0)
            {
                //gotta flip things around
                var flipper = IterationResults.Last();

                Alpha = (flipper.Alpha + Angle.FromDegrees(180)).NormalizePositive();
                
                ScaleFactor = -flipper.ScaleFactor;

                IterationResults.Add(new DvlIterationResult
                {
                    Alpha = Alpha,
                    ScaleFactor = ScaleFactor,
                    Iteration = flipper.Iteration + 1,
                    AlphaShift = Angle.FromDegrees(180),
                    ScaleFactorShift = 0,
                    RootMeanSquare = flipper.RootMeanSquare,
                    SigmaAlpha = flipper.SigmaAlpha,
                    SigmaScaleFactor = flipper.SigmaScaleFactor,
                    SigmaX0 = flipper.SigmaX0,
                    SigmaY0 = flipper.SigmaY0,
                    UnitVariance = flipper.UnitVariance,
                    X0 = flipper.X0,
                    Y0 = flipper.Y0,
                    Y0Shift = flipper.Y0Shift,
                    X0Shift = flipper.X0Shift

                });
            }
            else
            {
                ScaleFactor = scaleFactor;
                Alpha = alpha.NormalizePositive();
            }
            // The offsets do not depend on the flip, so they are taken from the last iteration in
            // both branches.
            X0 = x0;
            Y0 = y0;
        }

        /// <summary>
        /// Model east coordinate: DVL displacement rotated by a, scaled, then shifted by x0.
        /// </summary>
        public static Length Fx(Length xd, Length yd, Angle a, double scaleFactor, Length x0)
        {
            return Length.FromMetres(scaleFactor * (xd.Metres * Math.Cos(a.Radians) + yd.Metres * Math.Sin(a.Radians)) + x0.Metres);
        }

        /// <summary>
        /// Model north coordinate; with Fx it forms a rotation by a applied to (x, y).
        /// </summary>
        public static Length Fy(Length xd, Length yd, Angle a, double scaleFactor, Length y0)
        {
            return Length.FromMetres(scaleFactor * (yd.Metres * Math.Cos(a.Radians) - xd.Metres * Math.Sin(a.Radians)) + y0.Metres);
        }

        /// <summary>
        /// Partial derivative of Fx with respect to the scale factor.
        /// </summary>
        public static double Diff_Fx_s(Length xd, Length yd, Angle a)
        {
            return (xd.Metres * Math.Cos(a.Radians) + yd.Metres * Math.Sin(a.Radians));
        }

        /// <summary>
        /// Partial derivative of Fx with respect to a, in metres per radian.
        /// </summary>
        public static double Diff_Fx_alpha(Length xd, Length yd, Angle a, double s)
        {
            return s * (yd.Metres * Math.Cos(a.Radians) - xd.Metres * Math.Sin(a.Radians));
        }

        /// <summary>
        /// Partial derivative of Fy with respect to the scale factor.
        /// </summary>
        public static double Diff_Fy_s(Length xd, Length yd, Angle a)
        {
            return (yd.Metres * Math.Cos(a.Radians) - xd.Metres * Math.Sin(a.Radians));
        }

        /// <summary>
        /// Partial derivative of Fy with respect to a: −s(y·sin a + x·cos a).
        /// </summary>
        public static double Diff_Fy_alpha(Length xd, Length yd, Angle a, double s)
        {
            return -1 * s * (yd.Metres * Math.Sin(a.Radians) + xd.Metres * Math.Cos(a.Radians));
        }

        /// <summary>
        /// Nearest-in-time lookup that assumes dvlObs is sorted by UtcTime. Times before the first
        /// epoch get the first epoch; times after the last epoch get null. A tie goes to the later
        /// epoch: with epochs at 10.0 s and 10.4 s, a time of 10.2 s returns the 10.4 s one.
        /// </summary>
        private DvlObservation ClosestDvlObservation(List<DvlObservation> dvlObs, DateTime timeStamp)
        {
            var indexNext = dvlObs.FindIndex(i => i.UtcTime >= timeStamp);
            if (indexNext >= 0)
            {
                if (indexNext == 0)
                {
                    return dvlObs.First();
                }
                var prev = dvlObs[indexNext - 1];
                var next = dvlObs[indexNext];
                var prevDiff = timeStamp - prev.UtcTime;
                var nextDiff = next.UtcTime - timeStamp;
                return prevDiff < nextDiff ? prev : next;
            }
            return null;
        }

        /// <summary>
        /// Same nearest-time rule for headings: the list must be in time order, ties go to the
        /// later heading, and null comes back when the time is past the last heading.
        /// </summary>
        private HeadingObservation ClosestHeadingObs(List<HeadingObservation> headings, DateTime timeStamp)
        {
            var indexNext = headings.FindIndex(i => i.UtcTime >= timeStamp);
            if (indexNext >= 0)
            {
                if (indexNext == 0)
                {
                    return headings.First();
                }
                var prev = headings[indexNext - 1];
                var next = headings[indexNext];
                var prevDiff = timeStamp - prev.UtcTime;
                var nextDiff = next.UtcTime - timeStamp;
                return prevDiff < nextDiff ? prev : next;
            }
            return null;
        }

        /// <summary>
        /// Generic form used in track mode; the result is typed Observation and is cast by the
        /// caller. The same ordering, tie and null rules apply.
        /// </summary>
        private Observation ClosestObs(List<Observation> observations, DateTime timeStamp)
        {
            var indexNext = observations.FindIndex(i => i.UtcTime >= timeStamp);
            if (indexNext >= 0)
            {
                if (indexNext == 0)
                {
                    return observations.First();
                }
                var prev = observations[indexNext - 1];
                var next = observations[indexNext];
                var prevDiff = timeStamp - prev.UtcTime;
                var nextDiff = next.UtcTime - timeStamp;
                return prevDiff < nextDiff ? prev : next;
            }
            return null;
        }

        #endregion methods
    }
}
