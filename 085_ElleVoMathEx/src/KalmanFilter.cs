using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;

namespace ElleVo.MathEx
{
    /// <summary>
    /// Linear Kalman filter. The caller fills TransitionMatrix, MeasurementMatrix and the noise
    /// matrices, then calls Predict before each Correct.
    /// </summary>
    public class KalmanFilter
    {
        #region Constructors

        /// <summary>
        /// Construct the kalman filter model..
        /// </summary>
        public KalmanFilter(int numStates, int numMeasuredStates, int numControlActions)
        {
            NumStates = numStates;
            NumMeasured = numMeasuredStates;
            NumControl = numControlActions;

            // States are column matrices of size numStates x 1; measurements given to Correct must
            // be numMeasured x 1.
            StatePre = DenseMatrix.Create(numStates, 1, 0);// x^k(-)                Apriori 3x1
            StatePost = DenseMatrix.Create(numStates, 1, 0);// x^k(+)               Aposteriori
            TransitionMatrix = DenseMatrix.CreateIdentity(numStates);// Φ^k            Transition 3x3
            ProcessNoiseCov = DenseMatrix.CreateIdentity(numStates); // Q^k            Process noise covariance 3x3
            MeasurementMatrix = DenseMatrix.Create(numMeasuredStates, numStates, 0); // H^k Jacobian measurement matrix 4x3
            MeasurementNoiseCov = DenseMatrix.CreateIdentity(numMeasuredStates); // R^k measurement covariance 4x4
            // Starting covariance of 100 on the diagonal expresses a weak prior, so the first
            // measurements dominate the estimate.
            ErrorCovPre = DenseMatrix.CreateIdentity(numStates) * 100; // P^k(-)      Covariance 3x3
            ErrorCovPost = DenseMatrix.CreateIdentity(numStates) * 100; // P^k(+)
            Gain = DenseMatrix.Create(numStates, numMeasuredStates, 0); // K^k          Kalman gain 3x4
            // Kept as a member so Correct does not rebuild the identity matrix on every call.
            I = DenseMatrix.CreateIdentity(NumStates); // Identity Matrix

            // initialize a control matrix only if control actions are greater than 0.
            if (numControlActions > 0)
            {
                // this is offered by the framework but not implemented in our domain.
                ControlMatrix = DenseMatrix.Create(numStates, numControlActions, 0);// B 
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The number of state values
        /// </summary>
        public int NumStates { get; }

        /// <summary>
        /// The number of values measured
        /// </summary>
        public int NumMeasured { get; }

        /// <summary>
        /// The number of action control values
        /// </summary>
        public int NumControl { get; }

        /// <summary>
        /// x^k(-)
        /// Predicted (a priori) state estimate vector { ϕ, λ, h }
        /// Where ϕ is the latitude, λ is the longitude and h is the height
        /// </summary>
        public Matrix<double> StatePre { get; private set; }

        /// <summary>
        /// x^k(+)
        /// Updated (a posteriori) state estimate vector { ϕ, λ, h }
        /// </summary>
        public Matrix<double> StatePost { get; private set; }

        /// <summary>
        /// Φ^k
        /// Transition (transform) matrix based on the states 3x3
        /// </summary>
        public Matrix<double> TransitionMatrix { get; }

        /// <summary>
        /// B  (Provided by framework but not used)
        /// Used to influence the states
        /// </summary>
        public Matrix<double> ControlMatrix { get; }

        /// <summary>
        /// H^k
        /// Transition (transform) matrix based on the measured values 4x3
        /// </summary>
        public Matrix<double> MeasurementMatrix { get; }

        /// <summary>
        /// E{w(k)w^T(k)} = Q(k)
        /// modeling errors
        /// </summary>
        public Matrix<double> ProcessNoiseCov { get; }

        /// <summary>
        /// E{v(k)v^T(k)} = R(k)
        /// measurement noise covariance
        /// Since there are 4 measurements, the 4x4 identity matrix
        /// has 1 in the upper left corner which correponds to the pseudorange residual at 
        /// the last epoch.
        /// </summary>
        public Matrix<double> MeasurementNoiseCov { get; }

        /// <summary>
        /// Apriori error estimate covariance (a.k.a.) Predicted Covariance
        /// E{[x^k(-) − x(k)][x^k(-) − x(k)]^T } = P^k(-) (3x3 matrix)
        /// </summary>
        public Matrix<double> ErrorCovPre { get; private set; }

        /// <summary>
        /// Blending Factor (a.k.a.) Kalman gain
        /// K(k) = E{[x^k(+) − x(k)][x^k(+) − x(k)]^T} = P^k(+) (3x4 matrix)
        /// </summary>
        public Matrix<double> Gain { get; private set; }

        /// <summary>
        /// Aposteriori error estimate covariance (a.k.a.) (a.k.a.) Updated Covariance
        /// E{[v^k(-) − v(k)][v^k(-) − v(k)]^T} = P^k(+) (3x3 matrix)
        /// </summary>
        public Matrix<double> ErrorCovPost { get; private set; }

        /// <summary>Identity matrix</summary>
        private Matrix<double> I { get; }
        #endregion

        #region Routines

        /// <summary>
        /// Uses the measured value to correct the post estimate.
        /// Blend in the ((weighted)) measurement to the predicted state ((x^-)).
        /// </summary>
        /// <remarks>
        /// The squared (pseudorange/residual) measurement.
        /// This is the same as the residual (e4) that was computed for the measurement covariance value since it is the 
        /// actual measurement that is used when correcting).
        /// 
        /// Note that the author of the class doesn't move the transform value out as an aprior.  The process prediction of the state
        /// manipulates the transform result of the state vector.
        /// 
        /// This method calculates the kalman gain [K] given the error covariance pre value [P^-] and the measurement value,
        /// and then update the estimated state.
        /// 
        /// The Kalman Gain and the Error Covariance are iteratively calculated in a recursion pattern.
        /// </remarks>
        public Matrix<double> Correct(Matrix<double> measurement)
        {
            // R + (H_current * P_prior * H_current^transpose)
            Matrix<double> temp = (MeasurementMatrix * ErrorCovPre * MeasurementMatrix.Transpose()) + MeasurementNoiseCov;

            // Gain = P_Prior*H_Current_transpose * {R + (H_Current*P_Prior*H_Current_transpose)}^-1
            Gain = ErrorCovPre * MeasurementMatrix.Transpose() * temp.Inverse(); // K^k

            // y - (h.x_prior)
            Matrix<double> residual = measurement - MeasurementMatrix * StatePre;

            // estimate = x_prior + (K_gain * (y - (h.x_prior))
            StatePost = StatePre + Gain * residual; // x^k = x^k(-) + K^k[y − (H^k)(x^k(-))]

            // measurement covariance
            // (I - (K_gain*h_matrix))
            Matrix<double> A = I - Gain * MeasurementMatrix;

            // (K_gain * R * K_gain_transpose)
            Matrix<double> B = Gain * MeasurementNoiseCov * Gain.Transpose(); //(R^k)(K^k)T

            // Prior_Error = {[(A*P_Prior*A^T)
            //                 +  (K_gain * R * K_gain_transpose)]}
            ErrorCovPost = (A * ErrorCovPre * A.Transpose()) + B; // (I- K^k*H^k)P^k(-)(I- K^k*H^k)T + (R^k)(K^k)T

            // Returns the same instance held in StatePost, so later Predict calls overwrite the
            // values the caller received.
            return StatePost;
        }

        /// <summary>
        /// Used to predict the new state of the state vector.
        /// </summary>
        /// <remarks>
        /// The Kalman prediction step x^- = (phi)x + (B)(u) + (L)(w) where:
        /// (phi) = transition matrix
        /// x = last or previous postprior
        /// (B) = control matrix
        /// (u) = control (input) vector = n/a
        /// (L) = Noise matrix
        /// (w) = noise vector = n/a
        /// 
        /// Simplified: x^-(t) = Φx^+(t-1) + Γw(t-1) + Bu(t-1)
        /// </remarks>
        public Matrix<double> Predict(Matrix<double> control = null)
        {
            // x^k(-) = (Φ^k) (x^k(+))
            // multiplies the Prior State Matrix with the transition matrix.
            StatePre = TransitionMatrix * StatePost;

            // ControlMatrix is null when numControlActions was 0, so passing a control then
            // throws.
            if (control != null)
            {
                // we are not implementing the control matrix [B] which may be used with airplanes to determine acceleration.
                StatePre = StatePre + (ControlMatrix * control);
            }

            // P^k(-) = (Φ^k) (P^k(+)) (Φ^k)^T + (Q^k)
            ErrorCovPre = TransitionMatrix * ErrorCovPost * TransitionMatrix.Transpose() + ProcessNoiseCov;

            // Copies the prediction into the posterior values; without this, a second Predict with
            // no Correct in between would start from the stale posterior instead of advancing the
            // prediction.
            StatePre.CopyTo(StatePost);
            ErrorCovPre.CopyTo(ErrorCovPost);

            // Returns the StatePre instance itself; the next Predict replaces it with a new
            // matrix.
            return StatePre;
        }
        #endregion
    }
}
