/*
 * Adjusts a network of stations and observations by iterated least squares, solving directly only
 * for primary-station unknowns while each roving station's own unknowns are folded out of the
 * normal equations one station at a time. Registering stations assigns each computed coordinate a
 * column index. Solve then repeats: rebuild S and cBar, add primary observations and then roving
 * blocks, invert S, shift the stations, recompute residuals and run a chi-square global test.
 * Fields shared between these steps carry S, its inverse, the design matrix and a running
 * observation row, so the call order matters.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.LeastSquares.Models;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.LeastSquares
{
    public class LSQCalculation
    {
        /// <summary>
        /// Next free row in the global residual vector, covariance, weight and design matrices;
        /// reset to 0 before each pass and advanced once per used observation.
        /// </summary>
        private int globalObservationIndex;

        /// <summary>
        /// Reduced normal matrix over primary unknowns only, with each roving station's
        /// contribution already reduced into it; rebuilt from zero every iteration.
        /// </summary>
        private Matrix<double> S;
        private Matrix<double> Sinv;
        /// <summary>
        /// Right-hand side paired with S; the primary shifts are Sinv * cBar.
        /// </summary>
        private Vector<double> cBar;
        /// <summary>
        /// One row per observation and one column per primary unknown; only primary observation
        /// rows receive values, so roving rows stay zero.
        /// </summary>
        private Matrix<double> B_designMatrix;
        private Matrix<double> CovarianceOfResiduals;
        private Vector<double> delta_primary;
        /// <summary>
        /// Diagonal of observation variances (sigma squared), indexed by global observation row;
        /// GlobalWeight holds the reciprocals at the same rows.
        /// </summary>
        private DiagonalMatrix GlobalCovariance;
        private DiagonalMatrix GlobalWeight;
        private Vector<double> GlobalResidualVector;
        private int numberRovingObservations;

        /// <summary>
        /// Starts with no stations, observations or unknowns, and CalcStatus null until a solve
        /// finishes.
        /// </summary>
        public LSQCalculation(double significanceLevel, double probabilityFalseDetection)
        {
            GlobalSignificanceLevel = significanceLevel;
            ProbabilityFalseDetection = probabilityFalseDetection;
            PrimaryStations = new List<CalcStation>();
            RovingStations = new List<RovingStation>();
            PrimaryObservations = new List<CalcObs>();
            PrimaryUnknownCount = 0;
            RovingUnknownCount = 0;
            NumberOfObservations = 0;
            CalcStatus = null;
            IterationResults = new ObservableCollection<IterationResult>();
        }

        #region public properties
        public int PrimaryUnknownCount { get; private set; }
        public int RovingUnknownCount { get; private set; }
        /// <summary>
        /// Total unknowns; for example 4 primary plus 6 roving gives 10.
        /// </summary>
        public int Unknowns { get { return PrimaryUnknownCount + RovingUnknownCount; } }
        public int NumberOfObservations { get; private set; }
        /// <summary>
        /// Observations minus unknowns, e.g. 20 - 10 = 10. It divides the quadratic form in Solve,
        /// so 0 yields infinity or NaN there.
        /// </summary>
        public int Redundancy { get { return NumberOfObservations - Unknowns; } }
        public IList<CalcStation> PrimaryStations { get; private set; }
        public IList<RovingStation> RovingStations { get; private set; }
        public List<CalcObs> PrimaryObservations { get; private set; }
        /// <summary>
        /// Yields every observation of every roving station, used or not, lazily on each
        /// enumeration.
        /// </summary>
        public IEnumerable<CalcObs> RovingObservations
        {
            get
            {
                foreach(RovingStation station in RovingStations)
                {
                    foreach(CalcObs obs in station.StationObservations)
                    {
                        yield return obs;
                    }
                    
                }
            }
        }
        /// <summary>
        /// Null before any solve, true once Solve has run through its loop without an exception.
        /// </summary>
        public bool? CalcStatus { get; private set; }
        public double APosterioriVariance { get; private set; }
        public double QuadraditFormResiduals { get; private set; }
        public double GlobalSignificanceLevel { get; set; }
        public double ProbabilityFalseDetection { get; set; }
        public double NonCentralityParameter { get; private set; }
        public ObservableCollection<IterationResult> IterationResults { get; private set; }
        public int TotalIterations { get; private set; }
        public bool GlobalTestStatus { get; private set; }

        #endregion
        #region public methods

        /// <summary>
        /// Solve the loaded setup using vector least squares method
        /// </summary>
        public async Task<bool?> Solve(IProgress<string> progress, CancellationToken cancellationToken, int maxIterations = 4, bool covarOfResiduals = true)
        {
            try
            {
                // Clears old shifts and re-evaluates every observation so the first normal
                // equations use residuals from the current coordinates.
                await ResetStationsAndObservations(progress, cancellationToken);

                progress.Report("\nStart Least Squares Adjustment");
                // Starting p above criticalValue makes the loop run at least once whenever
                // maxIterations is positive.
                double p = 9999;
                double criticalValue = 0.0001;
                int iteration = 0;

                NonCentralityParameter = CalculationMethods.NonCentralityParameter(GlobalSignificanceLevel, ProbabilityFalseDetection);

                // Stops on convergence (sum of absolute shifts at or below 0.0001) or after
                // maxIterations passes, whichever comes first.
                while (iteration < maxIterations && p > criticalValue)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    IterationResult iterationTracking = new IterationResult
                    {
                        Iteration = iteration + 1
                    };
                    Stopwatch timer = new Stopwatch();
                    progress.Report(string.Format("\nStart Iteration {0}", iteration));
                   
                    timer.Start();
                    // Fresh zero matrices are needed because both Process methods accumulate with
                    // +=; reusing them would add this iteration's terms on top of the last one's.
                    SetupNormalMatrices();
                    timer.Stop();
                    iterationTracking.TimeSetupNormalMatrices = timer.Elapsed;

                    timer.Restart();
                    // Primary observations must go first: their rows then start at 0 in B and in
                    // the covariance matrix, which UpdatePrimaryObservationStatistics relies on
                    // when it counts rows from 0.
                    await ProcessPrimaryObservations(progress, cancellationToken);
                    await ProcessRovingStationsAndObs(progress, cancellationToken);
                    timer.Stop();
                    iterationTracking.TimeProcessPrimaryObservations = timer.Elapsed;
                    progress.Report("Calculate inverse of primary station matrix");
                    Sinv = CalculateSInverse(S);

                    // A NaN in the first element of the inverse is taken as the sign that S could
                    // not be inverted.
                    if (double.IsNaN(Sinv[0, 0]))
                    {
                        throw new Exception("Cannot calculate shifts. This is likely due to one of the calculated stations not having any observations.");
                    }

                    timer.Restart();
                    progress.Report("Calculate Primary shifts");
                    delta_primary = CalculatePrimaryShifts(Sinv, cBar);

                    if (double.IsNaN(delta_primary[0]))
                    {
                        throw new Exception("delta invalid");
                    }
                    timer.Stop();
                    iterationTracking.TimeCalcualtePrimaryShifts = timer.Elapsed;

                    timer.Restart();
                    // Roving shifts are applied after the primary ones because each roving station
                    // receives delta_primary to derive its own correction.
                    await ApplyShiftsToPrimaryStations(PrimaryStations, delta_primary, Sinv, progress, cancellationToken);
                    await CalculateAndApplyRovingStationShifts(RovingStations, delta_primary, progress, cancellationToken);

                    globalObservationIndex = 0;
                    double quadraticFormOfResiduals = 0;
                    timer.Stop();
                    iterationTracking.TimeApplyShiftsToStations = timer.Elapsed;

                    globalObservationIndex = 0;

                    timer.Restart();
                    // Each update returns its share of r^T P r; the two parts together give the
                    // quadratic form for the global test.
                    quadraticFormOfResiduals += await UpdatePrimaryObservationResiduals(PrimaryObservations, progress, cancellationToken);                    
                    quadraticFormOfResiduals += await UpdateRovingObservationResiduals(RovingStations, progress, cancellationToken);
                    timer.Stop();
                    iterationTracking.TimeUpdateResiduals = timer.Elapsed;

                    GlobalTestStatus = GlobalVarianceFactorTestOnResiduals(quadraticFormOfResiduals, GlobalCovariance, Redundancy, GlobalSignificanceLevel, iterationTracking);
                    // APosterioriVariance is r^T P r divided by redundancy, e.g. 12.4 / 10 = 1.24.
                    iterationTracking.APosterioriVarianceFactor = APosterioriVariance = (quadraticFormOfResiduals / Redundancy);
                    iterationTracking.QuadraticFormResiduals = QuadraditFormResiduals = quadraticFormOfResiduals;
                    
                    // Convergence measure: absolute primary shifts plus each roving station's own
                    // sum, so roving stations count toward stopping too.
                    p = GetSumDeltasValue(delta_primary, RovingStations);
                    progress.Report(string.Format("\nIteration Complete, Sum of absolute value of deltas: {0}", p));
                    iteration++;
                    IterationResults.Add(iterationTracking);
                }

                // Residual covariance uses Sinv and B from the last iteration, after the
                // coordinates have converged or the cap was hit.
                if (covarOfResiduals)
                {
                    progress.Report("Calculate covariance of the residuals");
                    CovarianceOfResiduals = await CalculateCovarianceOfResiduals(GlobalCovariance, B_designMatrix, Sinv);
                    progress.Report("Update Primary observation statistics");
                    await UpdatePrimaryObservationStatistics(CovarianceOfResiduals, NonCentralityParameter, GlobalSignificanceLevel, progress, cancellationToken);
                }

                TotalIterations = iteration;
                CalcStatus = true;


                // On a failed global test the worst roving station may be dropped after the user
                // agrees, and the whole adjustment reruns. The inner call uses the default
                // maxIterations and covarOfResiduals, and its return value is not used.
                if (GlobalTestStatus == false && RemoveGreatestResidual())
                {
                    await Solve(progress, cancellationToken);
                }
                return CalcStatus;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Single pass with no shifts: builds S from the current coordinates and hands its inverse
        /// to each primary station as covariance, giving expected precision before any adjustment.
        /// </summary>
        public async Task<bool?> Preanalysis(IProgress<string> progress, CancellationToken cancellationToken, int maxIterations = 4, bool covarOfResiduals = true)
        {
            await ResetStationsAndObservations(progress, cancellationToken);
            SetupNormalMatrices();
            await ProcessPrimaryObservations(progress, cancellationToken);
            await ProcessRovingStationsAndObs(progress, cancellationToken);

            Sinv = CalculateSInverse(S);
            await ApplyCovarToPrimaryStations(PrimaryStations, Sinv, progress, cancellationToken);



            return true;
        }


        /// <summary>
        /// Dispatches on runtime type, so a RovingStation passed as CalcStation still gets roving
        /// indices.
        /// </summary>
        public void AddStation(CalcStation station)
        {
            if (station is RovingStation)
                AddRovingStation(station as RovingStation);
            else
                AddPrimaryStation(station);
        }

        #endregion
        #region private methods

        /// <summary>
        /// Primary indices run across all primary stations in order X, Y, Z, skipping fixed axes.
        /// Example: a first station solving X,Y,Z gets 0,1,2; a second solving only Y gets IY = 3,
        /// leaving PrimaryUnknownCount at 4.
        /// </summary>
        private void AddPrimaryStation(CalcStation station)
        {

            if (station.CalculateX)
            {
                station.IX = PrimaryUnknownCount++;
            }
            if (station.CalculateY)
            {
                station.IY = PrimaryUnknownCount++;
            }
            if (station.CalculateZ)
            {
                station.IZ = PrimaryUnknownCount++;
            }

            PrimaryStations.Add(station);
            // The station's observations join the primary list, so they fill rows of S and B
            // directly.
            NumberOfObservations += station.StationObservations.Count;
            PrimaryObservations.AddRange(station.StationObservations);
        }

        /// <summary>
        /// Adds a primary observation not tied to a station in this list; it still counts toward
        /// redundancy.
        /// </summary>
        public void AddObservation(CalcObs obs)
        {
            NumberOfObservations++;
            PrimaryObservations.Add(obs);
        }

        /// <summary>
        /// Roving stations get two indices: a running index across all roving stations (IX, IY, IZ)
        /// and a local index restarting at 0, which selects columns in that station's own block
        /// during reduction.
        /// </summary>
        private void AddRovingStation(RovingStation station)
        {
            int localIndex = 0;

            if (station.CalculateX)
            {
                station.IX = RovingUnknownCount++;
                station.ILocalX = localIndex++;
            }
            if (station.CalculateY)
            {
                station.IY = RovingUnknownCount++;
                station.ILocalY = localIndex++;
            }
            if (station.CalculateZ)
            {
                station.IZ = RovingUnknownCount++;
                station.ILocalZ = localIndex++;
            }

            RovingStations.Add(station);
            // Roving observations are counted here but kept on the station, not in
            // PrimaryObservations.
            NumberOfObservations += station.StationObservations.Count;
        }

        /// <summary>
        /// Returns every station to zero shift and refreshes all observations before a solve, so a
        /// rerun starts from the present coordinates.
        /// </summary>
        private async Task ResetStationsAndObservations(IProgress<string> progress, CancellationToken cancellationToken)
        {
            foreach (CalcStation station in PrimaryStations)
            {
                station.DeltaX = Length.Empty;
                station.DeltaY = Length.Empty;
                station.DeltaZ = Length.Empty;
            }
            foreach (RovingStation station in RovingStations)
            {
                station.DeltaX = Length.Empty;
                station.DeltaY = Length.Empty;
                station.DeltaZ = Length.Empty;
                await station.UpdateObservations(progress, cancellationToken);
            }
            foreach (CalcObs obs in PrimaryObservations)
            {
                await obs.Update(progress, cancellationToken);
            }
        }

        public static Matrix<double> CreateNormalMatrix(int numberOfPrimaryUnknowns)
        {
            return Matrix<double>.Build.Dense(numberOfPrimaryUnknowns, numberOfPrimaryUnknowns, 0);
        }

        public static Vector<double> CreateCBarVector(int numberOfPrimaryUnknowns)
        {
            return Vector<double>.Build.Dense(numberOfPrimaryUnknowns);
        }

        /// <summary>
        /// Sizes follow the current counts, so stations or observations added or removed between
        /// solves are picked up here.
        /// </summary>
        private void SetupNormalMatrices()
        {
            globalObservationIndex = 0;
            S = CreateNormalMatrix(PrimaryUnknownCount);
            cBar = CreateCBarVector(PrimaryUnknownCount);
            GlobalCovariance = new DiagonalMatrix(NumberOfObservations);
            GlobalWeight = new DiagonalMatrix(NumberOfObservations);
            GlobalResidualVector = new DenseVector(NumberOfObservations);
            B_designMatrix = Matrix<double>.Build.Dense(NumberOfObservations, PrimaryUnknownCount);
        }

        /// <summary>
        /// Runs off the calling thread. Unused observations are skipped and take no row, so the row
        /// index counts used observations only.
        /// </summary>
        private async Task ProcessPrimaryObservations(IProgress<string> progress, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                progress.Report("Processing primary observations");
                foreach (CalcObs obs in PrimaryObservations)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (!obs.Used)
                        continue;
                    // Results come back through ref arguments and the returned next row; the field
                    // is overwritten so the roving pass continues from the same row.
                    globalObservationIndex = AddPrimaryObsToNormal(obs, ref S, ref cBar, ref GlobalResidualVector, ref GlobalCovariance, ref GlobalWeight, ref B_designMatrix, PrimaryUnknownCount, globalObservationIndex);
                }
            });
        }

        private async Task ProcessRovingStationsAndObs(IProgress<string> progress, CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                progress.Report("Processing primary observations");
                foreach (RovingStation station in RovingStations)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (!station.Used)
                        continue;
                    progress.Report(string.Format("Processing roving observations from {0}", station.Name));
                    // Replaces S and cBar with new matrices that include this station's reduced
                    // block, and returns the row after its observations.
                    globalObservationIndex = AddRovingStationToNormal(station, ref S, ref cBar, ref GlobalResidualVector, ref GlobalCovariance, ref GlobalWeight, PrimaryUnknownCount, globalObservationIndex);
                }
            });
        }

        /// <summary>
        /// Adds one observation as a rank-one update. Example: sigma 0.002 gives variance 4e-6 and
        /// weight 250000; partials 1 and -1 at columns 0 and 3 add 250000 to S[0,0] and S[3,3],
        /// subtract it from S[0,3] and S[3,0], and add 250000 * residual to cBar[0].
        /// </summary>
        public static int AddPrimaryObsToNormal(CalcObs obs, ref Matrix<double> S, ref Vector<double> cBar, ref Vector<double> globalResidualVector, ref DiagonalMatrix globalCovariance, ref DiagonalMatrix globalWeight, ref Matrix<double> BglobalDesignMatrix, int primaryUnknownCount, int globalObservationIndex)
        {
            double VarianceInput = Math.Pow(obs.SigmaInputDouble, 2);

            List<int> Indices = new List<int>();
            List<double> Partials = new List<double>();
            foreach (StationEffect effect in obs.StationEffects)
            {
                // A null NormalIndex marks a coordinate that is not solved for, so that effect
                // adds nothing to S, cBar or B.
                if (effect.NormalIndex != null)
                {
                    Indices.Add((int)effect.NormalIndex);
                    Partials.Add(effect.DiffValue);
                    BglobalDesignMatrix[globalObservationIndex, (int)effect.NormalIndex] = effect.DiffValue;
                }
            }

            for (int i = 0; i < Indices.Count; i++)
            {
                for (int j = 0; j < Indices.Count; j++)
                {
                    S[Indices[i], Indices[j]] += (Partials[i] * Partials[j] / VarianceInput);
                }
                cBar[Indices[i]] += (Partials[i] * obs.ResidualDouble / VarianceInput);
            }

            globalCovariance[globalObservationIndex, globalObservationIndex] = VarianceInput;
            globalWeight[globalObservationIndex, globalObservationIndex] = (1 / VarianceInput);
            globalResidualVector[globalObservationIndex] = obs.ResidualDouble;

            // Exactly one row is used per call, even when no effect has an index.
            globalObservationIndex++;


            return globalObservationIndex;
        }

        /// <summary>
        /// Eliminates the station's own unknowns with a Schur complement: N11 = NᵗWN, N12 = NᵗWA,
        /// N22 = AᵗWA; S gains N11 - N12 N22⁻¹ N12ᵗ and cBar gains c1 - Qᵗc2. With no own unknowns
        /// the station adds only N11 and c1.
        /// </summary>
        public static int AddRovingStationToNormal(RovingStation station, ref Matrix<double> S, ref Vector<double> cBar,
                  ref Vector<double> GlobalResidualVector,
                  ref DiagonalMatrix globalCovariance, ref DiagonalMatrix globalWeight, int primaryUnknownCount, int globalObservationIndex)
        {
            int numberOfObsFromThisStation = station.StationObservations.Count;
            int numUnknownsFromThisStation = station.NumUnknownsFromThisStation;

            // Design rows of this station's observations against primary unknowns; A holds the
            // same rows against the station's own unknowns, by local index.
            Matrix<double> NormalfromObservations = Matrix<double>.Build.Dense(numberOfObsFromThisStation, primaryUnknownCount, 0);
            Matrix<double> Weight = Matrix<double>.Build.Diagonal(numberOfObsFromThisStation, numberOfObsFromThisStation);
            Vector<double> Residuals = Vector<double>.Build.Dense(numberOfObsFromThisStation);

            Matrix<double> A = numUnknownsFromThisStation > 0 ? Matrix<double>.Build.Dense(numberOfObsFromThisStation, numUnknownsFromThisStation) : null;


            int localObsIndex = 0;
            foreach (var i in station.StationObservations)
            {
                if (!i.Used)
                    continue;

                foreach (StationEffect effect in i.StationEffects)
                {
                    // Effects of this very station go into A by local index; all others go to
                    // primary columns when they have a NormalIndex.
                    if (ReferenceEquals(effect.CalcStation, station))
                    {
                        int Index = station.LocalIndexFromAffectedQuantity(effect.AffectedQuantity);
                        A[localObsIndex, Index] = effect.DiffValue;
                    }
                    else
                    {
                        if (!(effect.NormalIndex == null))
                        {
                            NormalfromObservations[localObsIndex, (int)effect.NormalIndex] = effect.DiffValue;
                        }
                    }
                }
                // Local row feeds this station's reduction while the global row feeds the shared
                // residual vector and covariance; both advance together per used observation.
                Residuals[localObsIndex] = i.ResidualDouble;
                GlobalResidualVector[globalObservationIndex] = i.ResidualDouble;
                double VarianceInput = Math.Pow(i.SigmaInputDouble, 2);
                Weight[localObsIndex, localObsIndex] = (1 / VarianceInput);
                globalCovariance[globalObservationIndex, globalObservationIndex] = VarianceInput;
                globalWeight[globalObservationIndex, globalObservationIndex] = (1 / VarianceInput);

                localObsIndex++;
                globalObservationIndex++;

                // Checked after the values are written, so a NaN stops the whole solve through the
                // exception.
                if (double.IsNaN(i.ResidualDouble))
                {
                    throw new ArithmeticException(string.Format("Stn: {0}, obs residual Invalid", station.Name));
                }
                if (double.IsNaN(VarianceInput))
                {
                    throw new ArithmeticException(string.Format("Stn: {0}, obs variance Invalid", station.Name));
                }
            }

            Matrix<double> At = NormalfromObservations.Transpose();

            Matrix<double> NdotdotPrimary = At * Weight * NormalfromObservations;
            Vector<double> cBarPrimary = At * Weight * Residuals;

            Matrix<double> AtWN;
            Vector<double> AtWc;

            if (numUnknownsFromThisStation > 0)
            {
                Matrix<double> AT = A.Transpose();

                Matrix<double> N12 = At * Weight * A;
                Matrix<double> AtWA = AT * Weight * A;
                Vector<double> c2 = AT * Weight * Residuals;
                // Thin QR of N22 solves the small per-station systems without forming an explicit
                // inverse.
                QR<double> qrSolver = AtWA.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin);

                // solve for the corrections to the stations
                // Q = N22Inv*N12^T
                // Ndotdotc = N22Inv * c2
                station.Q = qrSolver.Solve(N12.Transpose());
                Matrix<double> term1 = N12 * station.Q;
                station.Ndotdotc = qrSolver.Solve(c2);

                // AtWN = NdotdotPrimary - N12 * Q
                // AtWc = cBarPrimary - Q.Transpose * c2

                AtWN = NdotdotPrimary - term1;
                AtWc = (cBarPrimary - station.Q.Transpose() * c2);
            }
            else
            {
                AtWN = NdotdotPrimary;
                AtWc = cBarPrimary;
            }
            // Only first elements are checked for NaN before the block is added to S.
            if (double.IsNaN(AtWN[0, 0]))
            {
                throw new ArithmeticException(string.Format("Stn: {0}, obs normal update invalid", station.Name));

            }
            if (double.IsNaN(cBar[0]))
            {
                throw new ArithmeticException(string.Format("Stn: {0}, obs update Invalid", station.Name));
            }

            // New matrices replace the caller's through ref, which is why S and cBar are passed by
            // reference.
            S = S + AtWN;
            cBar = cBar + AtWc;

            return globalObservationIndex;
        }

        public static Matrix<double> CalculateSInverse(Matrix<double> S)
        {
            // Full inverse is needed, not just a solve, because Sinv also feeds station updates,
            // residual covariance and reliability.
            return S.Inverse();
        }

        public static Vector<double> CalculatePrimaryShifts(Matrix<double> Sinv, Vector<double> cBar)
        {
            return (Sinv * cBar);
        }

        /// <summary>
        /// C_r = C_l - B Sinv Bᵗ over all rows; roving rows of B are zero, so only primary rows are
        /// reduced. Computed on a worker thread.
        /// </summary>
        public static async Task<Matrix<double>> CalculateCovarianceOfResiduals(DiagonalMatrix GlobalCovariance, Matrix<double> B, Matrix<double> Sinv)
        {
            Matrix<double> ResultMatrix = Matrix<double>.Build.Dense(1, 1);
            await Task.Run(() =>
            {
                ResultMatrix = GlobalCovariance - B * Sinv * B.Transpose();
            });
            return ResultMatrix;
        }

        /// <summary>
        /// Stations update one after another; each receives the full shift vector and Sinv.
        /// </summary>
        public static async Task ApplyShiftsToPrimaryStations(IList<CalcStation> primaryStations, Vector<double> deltaPrimary, Matrix<double> Sinv, IProgress<string> progress, CancellationToken cancellationToken)
        {
            Console.WriteLine("\nApplying Shifts to Primary");
            foreach (CalcStation station in primaryStations)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress.Report(string.Format("Updating shifts on station {0}", station.Name));
                await station.ApplyShifts(deltaPrimary, Sinv);
            }
        }

        /// <summary>
        /// Used by Preanalysis: hands Sinv to each station without applying any shift.
        /// </summary>
        public static async Task ApplyCovarToPrimaryStations(IList<CalcStation> primaryStations,  Matrix<double> Sinv, IProgress<string> progress, CancellationToken cancellationToken)
        {
            Console.WriteLine("\nApplying Covar to Primary");
            foreach (CalcStation station in primaryStations)
            {
                await station.ApplyCovarianceAsync(Sinv);
            }
        }

        /// <summary>
        /// Sums the quadratic-form share each observation returns from Update, sequentially.
        /// </summary>
        public static async Task<double> UpdatePrimaryObservationResiduals(IList<CalcObs> primaryObservations, IProgress<string> progress, CancellationToken cancellationToken)
        {
            progress.Report("Applying Results to Primary Observations");
            double quadraticForm = 0.0;
            foreach(CalcObs obs in primaryObservations)
            {
                cancellationToken.ThrowIfCancellationRequested();
                quadraticForm += await obs.Update(progress, cancellationToken);
            }
            return quadraticForm;
        }

        /// <summary>
        /// Rows in C_r match used primary observations in list order because
        /// ProcessPrimaryObservations filled them first and skipped unused ones the same way. On
        /// cancellation returns 0; otherwise returns the number of observations updated.
        /// </summary>
        private async Task<int> UpdatePrimaryObservationStatistics(Matrix<double> covarianceOfResiduals, double nonCentrality, double significanceLevel, IProgress<string> progress, CancellationToken cancellationToken)
        {
            Console.WriteLine("\nUpdating statitics of Primary Observations");
            int residualIndex = 0;
            foreach (CalcObs obs in PrimaryObservations)
            {
                if(cancellationToken.IsCancellationRequested)
                {
                    return 0;
                }
                if (!obs.Used)
                    continue;
                // Reads the diagonal of C_r at a running index over the used primary observations.
                await obs.UpdateStats(significanceLevel, covarianceOfResiduals[residualIndex, residualIndex], nonCentrality);
                await obs.UpdateExternalReliability(Sinv, B_designMatrix, GlobalWeight, residualIndex);
                residualIndex++;
            }

            return residualIndex;
        }

        public static async Task<double> UpdateRovingObservationResiduals(IList<RovingStation> rovingStations, IProgress<string> progress, CancellationToken cancellationToken)
        {
            Console.WriteLine("\nApplying Results to Roving Observations");
            // Stations update concurrently; summing ResidualResult happens only after all have
            // finished.
            await Task.WhenAll(rovingStations.Select(s => s.UpdateObservations(progress, cancellationToken)));
            return rovingStations.Sum(s => s.ResidualResult);            
        }

        public static async Task CalculateAndApplyRovingStationShifts(IList<RovingStation> rovingStations, Vector<double> deltaPrimary, IProgress<string> progress, CancellationToken cancellationToken)
        {
            progress.Report("\nApplying Shifts to Roving stations");
            await Task.WhenAll(rovingStations.Select(async s => await s.CalculateAndApplyRovingShift(deltaPrimary, progress, cancellationToken)));
        }

        /// <summary>
        /// L1 norm of all shifts: e.g. primary shifts (0.003, -0.001) give 0.004, plus each roving
        /// station's sum.
        /// </summary>
        public static double GetSumDeltasValue(Vector<double> deltaPrimary, IList<RovingStation> rovingStations)
        {
            double sum = deltaPrimary.SumMagnitudes();

            foreach (RovingStation station in rovingStations)
            {
                sum += station.GetSumDeltas();
            }
            return sum;
        }

        /// <summary>
        /// Two-sided chi-square test of the variance factor. Example: redundancy 10, significance
        /// 0.05 gives bounds 3.247/10 = 0.325 and 20.483/10 = 2.048; a factor of 1.24 passes.
        /// </summary>
        public static bool GlobalVarianceFactorTestOnResiduals(double quadraticForm, Matrix<double> globalCovariance, int redundancy, double globalSignificanceLevel, IterationResult iterationTracking)
        {
            Console.WriteLine("\nGlobal Variance Factor test on residuals");
            Console.WriteLine(string.Format("Quadratic form of residuals is (rt*P*r): {0}", quadraticForm.ToString("0.00000")));
            Console.WriteLine(string.Format("Redundancy is: {0}", redundancy));
            double AposterVariance = quadraticForm / redundancy;
            Console.WriteLine(string.Format("A Posteriori Variance Factor (rt*P*r)/(redundancy): {0}", AposterVariance));

            Console.WriteLine("\nGlobal test null hypothesis is that the A posterior variance factor is equal to 1.0");
            Console.WriteLine("Ho: X2_v,alpha/2 <= a posteriori variance <= X2_v,1-alpha/2");
            // Upper tail probability uses 1 - alpha/2, the lower alpha/2.
            double level = 1 - (globalSignificanceLevel / 2);
            double lowBound = globalSignificanceLevel / 2;
            double Chi2LowBound = ChiSquared.InvCDF(redundancy, lowBound) / redundancy;
            double chi2UpBound = ChiSquared.InvCDF(redundancy, level) / redundancy;
            bool status = (Chi2LowBound <= AposterVariance && AposterVariance <= chi2UpBound);
            Console.WriteLine(string.Format("Ho: {0} <= {1} <= {2} : {3}", Chi2LowBound, AposterVariance, chi2UpBound, status == true ? "PASSED" : "FAILED"));
            iterationTracking.APosterioriVarianceFactor = AposterVariance;
            iterationTracking.QuadraticFormResiduals = quadraticForm;
            iterationTracking.GlobalTestPassed = status;
            return status;
        }
        
        /// <summary>
        /// Takes the used roving station with the largest GreatestW, compares the standard normal
        /// upper tail probability at that value against half the significance level, and asks the user before
        /// dropping the station. Returns true only when the user agrees.
        /// </summary>
        private bool RemoveGreatestResidual()
        {
            // Only used stations are ranked, so an already removed station is not offered again.
            // Example at significance 0.05: GreatestW 2.5 gives a tail of 0.0062 ≤ 0.025 and
            // prompts; 1.5 gives 0.067 and does not.
            var residualStation = RovingStations.Where(s => s.Used == true).OrderByDescending(s => s.GreatestW).FirstOrDefault();

            if (residualStation != null && 1 - Normal.CDF(0, 1, residualStation.GreatestW) <= GlobalSignificanceLevel / 2)
            {
                if (MessageBox.Show(string.Format("Station {0} has an observation residual with a standardized residual of {1}, do you wish to remove it, and run the adjustment again?", residualStation.Name, residualStation.GreatestW), "Remove outlier?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    SetRovingStationUnUsed(residualStation);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes the significance level to every primary observation and every roving station for
        /// reweighting.
        /// </summary>
        private void RunDanishMethod()
        {
            foreach (CalcObs o in PrimaryObservations)
            {
                o.DanishReweight(GlobalSignificanceLevel);
            }

            foreach (RovingStation s in RovingStations)
            {
                s.DanishReweight(GlobalSignificanceLevel);
            }
        }

        private void SetRovingStationUnUsed(RovingStation station)
        {
            // Keeps Redundancy consistent. The station's unknowns are no longer counted and its matrix
            // indices stay assigned.
            NumberOfObservations -= station.StationObservations.Count;
            RovingUnknownCount -= station.NumUnknownsFromThisStation;
            station.Used = false;

            // Marking every observation unused keeps them out of the normals even if the station
            // were used again.
            station.StationObservations.ForEach(s => s.Used = false);
        }

        #endregion
        #region listing functions
        public void ListPrimaryStations()
        {
            Console.WriteLine(String.Format("\nPrimary Stations, Count = {0}, Unknowns = {1}", PrimaryStations.Count, PrimaryUnknownCount));
            foreach (CalcStation i in PrimaryStations)
            {
                Console.WriteLine(i.ToString());
            }
        }

        /// <summary>
        /// Prints each unordered pair once; 4 stations give 6 lines.
        /// </summary>
        public void ListRangesBetweenPrimaryStations()
        {
            Console.WriteLine("\nRanges Between Primary Stations");
            for (int i = 0; i < PrimaryStations.Count; i++)
            {
                for (int j = i + 1; j < PrimaryStations.Count; j++)
                {
                    CalcStation Stn1 = PrimaryStations[i];
                    CalcStation Stn2 = PrimaryStations[j];
                    Length Range = CalculationMethods.Range(Stn1, Stn2);
                    Console.WriteLine(string.Format("{0} - {1}\t{2}", Stn1.Name, Stn2.Name, Range.ToDistanceString()));
                }
            }
        }

        public void ListPrimaryObservations()
        {
            Console.WriteLine(String.Format("\nPrimary Observations: Count={0}", PrimaryObservations.Count));
            foreach (CalcObs i in PrimaryObservations)
            {
                Console.WriteLine(i.ToString());
            }
        }

        public void ListRovingStations()
        {
            Console.WriteLine(String.Format("\nRoving Stations, Count = {0}, Unknowns = {1}", RovingStations.Count, RovingUnknownCount));
            foreach (var i in RovingStations)
            {
                Console.WriteLine(i.ToString());
            }
        }

        /// <summary>
        /// Also stores the counted total in numberRovingObservations.
        /// </summary>
        public void ListRovingObservations()
        {
            Console.WriteLine(String.Format("\n Roving Observations"));
            int numRoving = 0;
            foreach (var i in RovingStations)
            {
                foreach (CalcObs obs in i.StationObservations)
                {
                    ++numRoving;
                    Console.WriteLine(obs.ToString());
                }
            }
            Console.WriteLine(numRoving.ToString() + " roving observations");
            numberRovingObservations = numRoving;
        }

        public event EventHandler<EventArgs> Calculated;

        /// <summary>
        /// A local copy of the delegate keeps the null check and the call on the same set of
        /// handlers; a handler's exception is written to trace and does not reach the caller.
        /// </summary>
        public void NotifyCalculated()
        {
            var handler = Calculated;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }
        }
        #endregion
    }
}
