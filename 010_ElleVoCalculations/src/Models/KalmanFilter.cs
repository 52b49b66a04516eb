/*
 * A four-state Kalman filter tracks horizontal position and velocity: state rows 0 and 2 hold
 * latitude and longitude in radians, and rows 1 and 3 hold north and east velocity in m/s, with
 * pMatrix as their covariance. PropogateStates advances the states by a time step, grows the
 * covariance with process noise and fills predictedStates, which AddObservation later subtracts
 * when forming residuals. AddObservation takes either a geographic position or a horizontal
 * velocity observation, gates it by normalized innovation, applies the gain and returns a
 * KalmanFilterState built by ParseState. A position observation moves the filter to Tracking, and
 * a velocity observation returns null until that has happened. Conversions between metres and
 * radians use the working geodesy's metres-per-degree at the current latitude.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using static ElleVo.Calculations.Models.KalmanFilter;
using static ElleVo.Calculations.Models.KalmanFilter.InitializationStatus;

namespace ElleVo.Calculations.Models
{
    public class KalmanFilter
    {
        #region Class Constants
        /// <summary>
        /// Used as the measurement sigma when an observation's own sigma is invalid or outside the
        /// floor-to-ceiling range, so R gets a variance of 5² = 25 m² on each axis.
        /// </summary>
        private Length DefaultSigmaGeographic = Length.FromMetres(5);
        /// <summary>
        /// The floor and ceiling bound accepted observation sigmas to 0.1 m to 20 m; for example, a
        /// reported 30 m sigma falls back to the 5 m default rather than being clipped to 20 m.
        /// </summary>
        private Length SigmaGeographicFloor = Length.FromMetres(0.1);
        private Length SigmaGeographicCeiling = Length.FromMetres(20);
        #endregion

        #region Member Variables
        /// <summary>
        /// Column vector in the order latitude (radians), north velocity (m/s), longitude
        /// (radians), east velocity (m/s); every matrix index in this class follows that order.
        /// </summary>
        private Matrix states;
        /// <summary>
        /// Starts as identity; PropogateStates writes dt into [0,1] and [2,3] so each position row
        /// picks up velocity times dt.
        /// </summary>
        private Matrix transitionMatrix;
        /// <summary>
        /// State covariance in the same order as states; its diagonal is reported as sigmas by
        /// ParseState after a square root.
        /// </summary>
        private Matrix pMatrix;
        /// <summary>
        /// After propagation, rows 0 and 2 hold the step displacement in metres and rows 1 and 3
        /// the velocities; AddObservation subtracts H times this from its innovation, so it
        /// reflects the most recent PropogateStates call.
        /// </summary>
        private Matrix predictedStates;
        /// <summary>
        /// Process noise, rebuilt from S and dt on every propagation step.
        /// </summary>
        private Matrix qMatrix;
        /// <summary>
        /// Used in the covariance update P = (I − K·H)·P.
        /// </summary>
        private Matrix identity;
        private InitializationStatus initializationStatus;
        /// <summary>
        /// Advanced by each PropogateStates step and overwritten with TimeController.SystemNow at
        /// the start of every AddObservation call.
        /// </summary>
        private TimeSpan systemTime;
        private DateTime utcTime;
        private TimeSpan cumulativeDt;
        private TimeSpan timeError;
        /// <summary>
        /// Fixed at 2.7 by the constructor with no setter, unlike the position threshold, which is
        /// a public property.
        /// </summary>
        private double velocityInnovationRejectionLevel;
        #endregion

        #region Constructor
        public KalmanFilter()
        {
            initializationStatus = InitializationStatus.UnInitialized;
            // A threshold of 2.7 means any axis whose innovation exceeds 2.7 standard deviations
            // of S is rejected by exception.
            PositionInnovationRejectionLevel = 2.7;
            velocityInnovationRejectionLevel = 2.7;
            EnableInnovationFilter = true;

            this.states = new Matrix(4, 1);
            this.transitionMatrix = new Matrix(4, 4);

            this.pMatrix = new Matrix(4, 4);
            this.predictedStates = new Matrix(4, 1);
            this.qMatrix = new Matrix(4, 4);
            this.identity = new Matrix(4, 4);
            for (int i = 0; i < 4; i++)
            {
                this.identity[i, i] = 1.0;
            }
            KalmanGainMultiplier = 0.1;
            // Scales every term of the process-noise matrix, so a larger value lets the covariance
            // grow faster between observations.
            S = 0.1;
            // Runs last so the transition and covariance matrices are seeded before the first
            // propagation or observation.
            Initialize();
        }
        #endregion

        #region Public Properties
        public double PositionInnovationRejectionLevel { get; set; }
        public TimeSpan SystemTime { get { return this.systemTime; } }
        public bool IsInitialized { get { return this.initializationStatus == InitializationStatus.Tracking; } }
        public double KalmanGainMultiplier { get; set; }
        public double KalmanGainVelocityMultiplier { get; set; }       
        public double S { get; set; }
        public bool EnableInnovationFilter { get; set; }
        public bool CustomAccuracy { get; set; }
        public bool CustomSpeedAccuracy { get; set; }
        public Length PositionAccuracy { get; set; }
        public Speed VelocityAccuracy { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resets the diagonal of the transition matrix to 1; any dt entries left from an earlier
        /// propagation stay until PropogateStates overwrites them.
        /// </summary>
        private void Initialize()
        {
            // The transition matrix is used to propagate the state (Position and Velocity) in time.
            for (int i = 0; i < this.transitionMatrix.Columns; i++)
            {
                this.transitionMatrix[i, i] = 1.0;
            }

            for (int i = 0; i < this.pMatrix.Rows; i++)
            {
                for (int j = 0; j < this.pMatrix.Columns; j++)
                {
                    this.pMatrix[i, j] = 0.0;
                }
            }

            // These diagonal entries are variances, so ParseState reports sqrt(1e4) = 100 m for
            // the position sigmas and sqrt(100) = 10 m/s for the velocity sigmas right after a
            // reset.
            pMatrix[0, 0] = 1e4;//Sigma of latitude//
            pMatrix[1, 1] = 100;//Sigma of velocity along lat//
            pMatrix[2, 2] = 1e4; //Sigma of longitude//
            pMatrix[3, 3] = 100;   //Sigma of velocity along long//
        }
        #region SetPosition
        private void SetPosition(Latitude latitude, Longitude longitude)
        {
            // The bounds are strict, so a latitude of exactly ±90° or a longitude of exactly ±180°
            // seeds the position at 0,0 instead.
            if (latitude.DecimalDegrees > -90 && latitude.DecimalDegrees < 90 &&
                longitude.DecimalDegrees > -180 && longitude.DecimalDegrees < +180)
            {
                this.states[0, 0] = latitude.Radians;
                this.states[2, 0] = longitude.Radians;
            }
            else
            {
                this.states[0, 0] = 0;
                this.states[2, 0] = 0;
            }
            // Velocity always starts at zero when a position is seeded, whatever the previous
            // state held.
            this.states[1, 0] = this.states[3, 0] = 0;
        }
        #endregion SetPosition

        /// <summary>
        /// Only the status, transition diagonal and covariance are reset; the states keep their
        /// values until the next position observation re-seeds them through SetPosition.
        /// </summary>
        public void Reset()
        {
            initializationStatus = InitializationStatus.UnInitialized;

            Initialize();
        }

        #region PropogateStates
        /// <summary>
        /// Any NaN state raises an exception that the catch block absorbs, so the caller gets null;
        /// any other exception in the step also ends in null.
        /// </summary>
        public KalmanFilterState PropogateStates(TimeSpan tsDeltaTime)
        {
            /*Position and Velocity are propogated based on time*/
            try
            {
                if (double.IsNaN(this.states[0, 0]) || double.IsNaN(this.states[1, 0]) || double.IsNaN(this.states[2, 0]) || double.IsNaN(this.states[3, 0]))
                {
                    throw new System.Exception();
                }

                int crsCode = Geodesy.Instance.Working.Geog2DCrsCode;
                TimeSpan sysNow = TimeController.SystemNow;

                // timeError is taken before systemTime is advanced, so it measures the drift of
                // the previous filter time against the clock.
                this.timeError = this.systemTime - sysNow;
                this.cumulativeDt += tsDeltaTime;
                this.systemTime += tsDeltaTime;
                this.utcTime = TimeController.UtcFromSystem(this.systemTime);

                double dt = tsDeltaTime.TotalSeconds;

                double lat = 0;
                double lon = 0;
                double latMeters = 0;
                double lonMeters = 0;
                // Converts the latitude state from radians to degrees before passing it to
                // MetersPerDegree.
                double currentLatitudeRadians = this.states[0, 0] * (180.0 / Math.PI);
                Geodesy.Instance.Working.MetersPerDegree(currentLatitudeRadians, ref latMeters, ref lonMeters);
                // Each factor is metres per degree times π/180, and Radians multiplies a metre
                // value by it.
                lat = latMeters * (Math.PI / 180.0);
                lon = lonMeters * (Math.PI / 180.0);


                this.transitionMatrix[0, 1] = dt;
                this.transitionMatrix[2, 3] = dt;

                // Zeroing the position rows makes the product give displacement only; for example,
                // a north velocity of 2 m/s with dt 0.5 s leaves predictedStates[0,0] = 1 and
                // predictedStates[1,0] = 2.
                this.predictedStates[0, 0] = 0;
                this.predictedStates[1, 0] = this.states[1, 0];
                this.predictedStates[2, 0] = 0;
                this.predictedStates[3, 0] = this.states[3, 0];

                this.predictedStates = this.transitionMatrix * this.predictedStates;

                // Q follows the white-noise-acceleration model per axis; with S = 0.1 and dt = 1 s
                // the entries are 0.0333 for position, 0.05 for the cross terms and 0.1 for
                // velocity.
                this.qMatrix[0, 0] = this.qMatrix[2, 2] = this.S * Math.Pow(dt, 3) / 3;
                this.qMatrix[0, 1] = this.qMatrix[1, 0] = this.qMatrix[2, 3] = this.qMatrix[3, 2] = this.S * Math.Pow(dt, 2) / 2;
                this.qMatrix[1, 1] = this.qMatrix[3, 3] = this.S * dt;

                // Covariance prediction P = F·P·Fᵀ + Q, which the diagonal floors below then
                // adjust.
                this.pMatrix = this.transitionMatrix * this.pMatrix * this.transitionMatrix.Transpose() + this.qMatrix;

                // A diagonal below its floor is raised to a larger value than the floor itself;
                // for example, a position variance of 0.05 becomes 1.0, not 0.1.
                if (this.pMatrix[0, 0] < 0.1) this.pMatrix[0, 0] = 1.0;
                if (this.pMatrix[2, 2] < 0.1) this.pMatrix[2, 2] = 1.0;
                if (this.pMatrix[1, 1] < 0.01) this.pMatrix[1, 1] = 0.1;
                if (this.pMatrix[3, 3] < 0.01) this.pMatrix[3, 3] = 0.1;

                // Adds the predicted displacement, scaled by the conversion factor, to the
                // position; velocities are copied over unchanged.
                this.states[0, 0] += Radians(this.predictedStates[0, 0], lat);
                this.states[1, 0] = this.predictedStates[1, 0];

                this.states[2, 0] += Radians(this.predictedStates[2, 0], lon);
                this.states[3, 0] = this.predictedStates[3, 0];

                // Residuals are Invalid because no measurement was involved, and the state is
                // stamped with the clock time sysNow rather than the advanced systemTime.
                return ParseState(this.states, this.pMatrix, Length.Invalid, Length.Invalid, sysNow, crsCode);
            }
            catch (Exception ex)
            {

            }

            return null;
        }

        /// <summary>
        /// Radians and Metres use the same factor in opposite directions, so Metres(Radians(x, c),
        /// c) returns x.
        /// </summary>
        private static double Radians(double meters, double conversion)
        {
            return meters * conversion;
        }
        private static double Metres(double radians, double conversion)
        {
            return radians / conversion;
        }
        #endregion PropogateStates

        /// <summary>
        /// Returns null for null inputs, for a state that is not 4×1 or for a covariance that is
        /// not 4×4; otherwise the sigmas are square roots of the absolute diagonal values and
        /// covariance is the latitude–longitude term [0,2].
        /// </summary>
        private static KalmanFilterState ParseState(Matrix stateMatrix, Matrix covarianceMatrix,
            Length residualLat, Length residualLong, TimeSpan sysTime, int crsId)
        {
            if (stateMatrix == null || covarianceMatrix == null)
            {
                return null;
            }
            if (stateMatrix.Columns != 1 || stateMatrix.Rows != 4)
            {
                return null;
            }
            if (covarianceMatrix.Columns != 4 || covarianceMatrix.Rows != 4)
            {
                return null;
            }

            KalmanFilterState state = new KalmanFilterState
            {
                SystemTime = sysTime,
                Geographic2D = new Geographic2D(Latitude.FromRadians(stateMatrix[0, 0]), Longitude.FromRadians(stateMatrix[2, 0]))
                {
                    CrsCode = crsId
                },
                ResidualLatitude = residualLat,
                ResidualLongitude = residualLong,
                PositionResidual = Length.FromMetres(Math.Sqrt((residualLat.Metres * residualLat.Metres) + (residualLong.Metres * residualLong.Metres))),
                SigmaLatitude = Length.FromMetres(Math.Sqrt(Math.Abs(covarianceMatrix[0, 0]))),
                //Velocity North in m/s
                SigmaVelocityNorth = Speed.FromMetersPerSecond(Math.Sqrt(Math.Abs(covarianceMatrix[1, 1]))),
                SigmaLongitude = Length.FromMetres(Math.Sqrt(Math.Abs(covarianceMatrix[2, 2]))),
                //Velocity East in m/s
                SigmaVelocityEast = Speed.FromMetersPerSecond(Math.Sqrt(Math.Abs(covarianceMatrix[3, 3]))),
                covariance = covarianceMatrix[0, 2],
                PositionCalculationTime = TimeController.SystemNow,
                VelocityNorth = Speed.FromMetersPerSecond(stateMatrix[1, 0]),
                VelocityEast = Speed.FromMetersPerSecond(stateMatrix[3, 0])
            };
            // Speed over ground is the hypotenuse of the two velocity components; for example,
            // east 3 m/s and north 4 m/s give 5 m/s, with the course taken from Angle.Bearing of
            // east and north.
            state.SOG = Speed.FromMetersPerSecond(Math.Sqrt(Math.Pow(state.VelocityEast.MetresPerSecond, 2) +
                Math.Pow(state.VelocityNorth.MetresPerSecond, 2)));
            state.COG = Angle.Bearing(state.VelocityEast, state.VelocityNorth);

            return state;
        }

        /// <summary>
        /// Zeroes only the velocity states; the position states and the covariance are left as they
        /// are.
        /// </summary>
        public void ClearSpeedState()
        {
            this.states[1, 0] = 0;
            this.states[3, 0] = 0;
        }
        #endregion

        #region AddObservation
        /// <summary>
        /// Throws KalmanFilterRejectedDataException when the innovation gate fails, and returns
        /// null for a velocity observation before tracking, for an oversized correction or for any
        /// other observation type.
        /// </summary>
        public KalmanFilterState AddObservation(Observation obs, TimeSpan deltaTime)
        {
            this.systemTime = TimeController.SystemNow;
            KalmanFilterState state = new KalmanFilterState();
            // A latitude state beyond ±π/2, a longitude state beyond ±π or a NaN in either is
            // reset to 0,0 before the conversion factors are computed.
            if (Math.Abs(this.states[0, 0]) > (Math.PI / 2) || double.IsNaN(this.states[0, 0]) || double.IsNaN(this.states[2, 0]) || (Math.Abs(this.states[2, 0]) > Math.PI))
            {
                this.states[0, 0] = 0;
                this.states[2, 0] = 0;
            }

            double radiansToRadLat = 0;
            double radiansToRadLon = 0;
            double latMeters = 0;
            double lonMeters = 0;
            // Despite its name, this holds the latitude in degrees, which is the input
            // MetersPerDegree is given.
            double currentLatitudeRadians = this.states[0, 0] * (180.0 / Math.PI);

            Geodesy.Instance.Working.MetersPerDegree(currentLatitudeRadians, ref latMeters, ref lonMeters);
            radiansToRadLat = latMeters * (Math.PI / 180.0);
            radiansToRadLon = lonMeters * (Math.PI / 180.0);

            int crsId = Geodesy.Instance.Working.Geog2DCrsCode;

            if (obs is Geographic2DObservation)
            {
                Geographic2DObservation o = obs as Geographic2DObservation;
                // The first position observation, or a NaN covariance or latitude, seeds the state
                // directly from the observation, so its innovation starts at zero.
                if (this.initializationStatus == InitializationStatus.UnInitialized || double.IsNaN(this.pMatrix[0, 0]) || double.IsNaN(this.states[0, 0]))
                {
                    if (double.IsNaN(this.pMatrix[0, 0]))
                    {
                        Initialize();
                    }
                    SetPosition(o.Latitude, o.Longitude);
                }

                double latRadians = o.Latitude.Radians;
                double lonRadians = o.Longitude.Radians;

                // Innovation in metres is the observed angle minus the current state, divided by
                // the radians-per-metre factor.
                double latMetres = Metres(latRadians - this.states[0, 0], radiansToRadLat);
                double lonMetres = Metres(lonRadians - this.states[2, 0], radiansToRadLon);


                #region InnovationFilter
                {
                    /* H */
                    Matrix H = new Matrix(2, 4);
                    // Each row measures a position plus deltaTime times its velocity, which
                    // matches the displacement held in predictedStates.
                    H[0, 0] = H[1, 2] = 1;
                    H[0, 1] = H[1, 3] = deltaTime.TotalSeconds;

                    /* R */
                    Matrix R = new Matrix(2, 2);
                    // Both axes fall back together: if either sigma is invalid or out of range,
                    // the default variance replaces both.
                    if (o.SigmaLatitude.IsInvalid || o.SigmaLongitude.IsInvalid ||
                        o.SigmaLatitude < SigmaGeographicFloor || o.SigmaLatitude > SigmaGeographicCeiling ||
                        o.SigmaLongitude < SigmaGeographicFloor || o.SigmaLongitude > SigmaGeographicCeiling)
                    {
                        R[0, 0] = Math.Pow(DefaultSigmaGeographic.Metres, 2);
                        R[1, 1] = Math.Pow(DefaultSigmaGeographic.Metres, 2);
                    }
                    else
                    {
                        R[0, 0] = Math.Pow(o.SigmaLatitude.Metres, 2);
                        R[1, 1] = Math.Pow(o.SigmaLongitude.Metres, 2);
                    }

                    /* InnovationMatrix */
                    Matrix innovationMatrix = new Matrix(2, 1);
                    innovationMatrix[0, 0] = latMetres;
                    innovationMatrix[1, 0] = lonMetres;

                    /* S */
                    Matrix S = H * this.pMatrix * H.Transpose() + R;

                    /* Residual */
                    Matrix residual = innovationMatrix - H * this.predictedStates;

                    /* Normalized Innovation = Residual / S */
                    double normInnovationLat = residual[0, 0] / Math.Sqrt(S[0, 0]);
                    // Each axis is normalized by its own diagonal of S, so the latitude–longitude
                    // cross terms are not used by the gate.
                    double normInnovationLon = residual[1, 0] / Math.Sqrt(S[1, 1]);

                    /* Innovation Filter: ignore a measurement if the normalized Innovation is greater than a threshold */
                    if (EnableInnovationFilter)
                    {
                        // For example, a 15 m latitude residual with S[0,0] = 25 gives 3.0, which
                        // is above 2.7, so the method throws before P or the states change, and
                        // the status is not set to Tracking.
                        if (Math.Abs(normInnovationLat) > this.PositionInnovationRejectionLevel)
                        {
                            throw new KalmanFilterRejectedDataException("Latitude Rejected");
                        }
                        if (Math.Abs(normInnovationLon) > this.PositionInnovationRejectionLevel)
                        {
                            throw new KalmanFilterRejectedDataException("Longitude Rejected");
                        }
                    }
                    /* Innovation Filter: end */


                    /* Kalman Gain */
                    Matrix K = this.pMatrix * H.Transpose() * S.Inverse;

                    /* Coviarance Matrix */
                    this.pMatrix = (this.identity - K * H) * this.pMatrix;

                    /* Adjust the residual with the Kalman gain */
                    residual = K * residual;

                    // The covariance has already been updated when this null return happens, while
                    // the position states are left unchanged.
                    if ((Math.Abs(Radians(residual[0, 0], radiansToRadLat)) > (Math.PI / 2)) ||
                        (Math.Abs(Radians(residual[2, 0], radiansToRadLon)) > (Math.PI)))
                    {
                        return null;
                    }

                    /* States */
                    this.states[0, 0] += Radians(residual[0, 0], radiansToRadLat);
                    // Only the position rows are corrected in this branch; the velocity states
                    // keep their values.
                    this.states[2, 0] += Radians(residual[2, 0], radiansToRadLon);
                }
                /*Innovation Filter: end*/
                #endregion

                Length latResidual = Length.FromMetres(Metres(latRadians - this.states[0, 0], radiansToRadLat));
                // Post-update residuals are the observation minus the corrected state, in metres.
                Length lonResidual = Length.FromMetres(Metres(lonRadians - this.states[2, 0], radiansToRadLon));

                initializationStatus = InitializationStatus.Tracking;

                // The result carries the observation's CRS code, whereas the velocity branch uses
                // the working geodesy's code.
                return ParseState(this.states, this.pMatrix, latResidual, lonResidual, this.systemTime, o.CrsCode);
            }
            else if (obs is VelocityHorizontalObservation)
            {
                // Without a tracked position there is nothing to correct, so velocity observations
                // are dropped with a null return.
                if (this.initializationStatus == InitializationStatus.UnInitialized)
                {
                    return null;
                }

                VelocityHorizontalObservation o = obs as VelocityHorizontalObservation;

                /* H */
                Matrix H = new Matrix(2, 4);
                // The position columns are scaled by 1/deltaTime; a zero deltaTime makes these
                // entries infinite in double arithmetic.
                H[0, 0] = H[1, 2] = 1 / deltaTime.TotalSeconds;
                H[0, 1] = H[1, 3] = 1;

                /* Innovation Matrix */
                Matrix innovationMatrix = new Matrix(2, 1);
                // Row 0 holds VelocityY as north and row 1 holds VelocityX as east, matching the
                // state order.
                innovationMatrix[0, 0] = o.VelocityY.MetresPerSecond;
                innovationMatrix[1, 0] = o.VelocityX.MetresPerSecond;

                /* R */
                Matrix R = new Matrix(2, 2);
                Speed speedEast = o.SigmaVelocityX;
                Speed speedNorth = o.SigmaVelocityY;
                // A missing sigma, or one below 0.001 m/s, becomes 0.1 m/s, giving an R variance
                // of 0.01.
                if (o.SigmaVelocityX.IsInvalid || (o.SigmaVelocityX.MetresPerSecond < 0.001))
                {
                    speedEast = Speed.FromMetersPerSecond(0.1);
                }
                if (o.SigmaVelocityY.IsInvalid || o.SigmaVelocityY.MetresPerSecond < 0.001)
                {
                    speedNorth = Speed.FromMetersPerSecond(0.1);
                }
                R[0, 0] = speedNorth.MetresPerSecond * speedNorth.MetresPerSecond;
                R[1, 1] = speedEast.MetresPerSecond * speedEast.MetresPerSecond;

                /* S */
                Matrix S = H * this.pMatrix * H.Transpose() + R;

                /* Residual */
                Matrix residual = innovationMatrix - H * this.predictedStates;


                #region InnovationFilter
                // The velocity gate uses the fixed 2.7 threshold and the same per-axis
                // normalization as the position branch.
                if (EnableInnovationFilter)
                {
                    double normInnovationVelLat = residual[0, 0] / Math.Sqrt(S[0, 0]);
                    double normInnovationVelLon = residual[1, 0] / Math.Sqrt(S[1, 1]);

                    /* Innovation Filter: ignore a measurement is the normalize Innovation is greater than a threshold */
                    if (Math.Abs(normInnovationVelLat) > velocityInnovationRejectionLevel)
                    {
                        throw new KalmanFilterRejectedDataException("VelocityY");
                    }
                    if (Math.Abs(normInnovationVelLon) > velocityInnovationRejectionLevel)
                    {
                        throw new KalmanFilterRejectedDataException("VelocityX");
                    }
                    /* Innovation Filter: end */
                }

                /* Kalman Gain */
                Matrix K = this.pMatrix * H.Transpose() * S.Inverse;

                /* Coviarance Matrix */
                this.pMatrix = (this.identity - K * H) * this.pMatrix;

                /* Adjust the residual with the Kalman gain */
                residual = this.predictedStates + K * residual;

                // As in the position branch, the covariance has already been updated before this
                // null return.
                if ((Math.Abs(residual[0, 0]) * radiansToRadLat > (Math.PI / 2)) ||
                    (Math.Abs(residual[2, 0]) * radiansToRadLon > Math.PI))
                {
                    return null;
                }

                /* States */
                double prevLatitude = this.states[0, 0];
                double prevLongitude = this.states[2, 0];
                // The positions move by the corrected rows scaled by the conversion factor, while
                // the velocities are set directly to the observed values rather than filtered
                // ones.
                this.states[0, 0] += residual[0, 0] * radiansToRadLat;
                this.states[1, 0] = o.VelocityY.MetresPerSecond;
                this.states[2, 0] += residual[2, 0] * radiansToRadLon;
                this.states[3, 0] = o.VelocityX.MetresPerSecond;

                // Residuals here are previous minus new position, the opposite sign to the
                // position branch, so they report how far the correction moved the state.
                Length latResidual = Length.FromMetres((prevLatitude - this.states[0, 0]) / radiansToRadLat);
                Length lonResidual = Length.FromMetres((prevLongitude - this.states[2, 0]) / radiansToRadLon);

                // SystemTime equals the clock time set at the start of this call.
                return ParseState(this.states, this.pMatrix, latResidual, lonResidual, SystemTime, crsId);
            }

            return null;

        }
        #endregion
    #endregion

    /// <summary>
    /// IsInitialized is true only for Tracking, which AddObservation sets after an accepted
    /// position observation.
    /// </summary>
    public enum InitializationStatus
    {
        UnInitialized = 0,
        Partially,
        Tracking
    }
}
}
