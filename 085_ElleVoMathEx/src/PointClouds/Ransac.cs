/*
 * Runs a generic RANSAC search in which caller-supplied delegates fit a model of type T to random
 * index subsets, reject degenerate subsets and collect inliers within Threshold. Compute filters
 * the candidate indices by a mask, then repeatedly samples, fits and scores, keeping the model
 * with the most inliers. Each time the best model improves, it re-estimates how many trials are
 * still needed from the inlier ratio and Probability. It stops at that estimate or at
 * MaxEvalulations. FitFunction and GetInliers must be set before Compute runs.
 */
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.MathEx.PointClouds
{
    public class Ransac<T>
    {
        public Ransac(int minSamples)
        {
            MinimumNumberOfSamples = minSamples;
        }

        public Ransac(int minSamples, double threshold)
        {
            MinimumNumberOfSamples = minSamples;
            Threshold = threshold;
        }

        public Ransac(int minSamples, double threshold, double probability)
        {
            MinimumNumberOfSamples = minSamples;
            Threshold = threshold;
            Probability = probability;
        }

        /// <summary>
        /// Number of random draws one trial may make to find a non-degenerate sample before it
        /// gives up.
        /// </summary>
        public int MaxSamples { get; set; } = 100;
        /// <summary>
        /// Hard ceiling on trials, and the value TrialsNeeded falls back to when an inlier ratio of
        /// zero leaves the estimate undefined.
        /// </summary>
        public int MaxEvalulations { get; set; } = 1000;
        public Func<int[], T> FitFunction { get; set; }
        public Func<int[], bool> DegenerateSetDetetion { get; set; }
        public Func<T, double, int[], int[]> GetInliers { get; set; }
        /// <summary>
        /// Optional, and used only when ObservationPoint is also set; its result replaces the
        /// candidate pool for every later trial.
        /// </summary>
        public Func<T, Vector<double>, int[], int[]> GetNonOccludedPoints { get; set; }

        public Vector<double> ObservationPoint { get; set; }
        public double Threshold { get; set; }
        public double Probability { get; set; } = 0.99;
        public int MinimumNumberOfSamples { get; set; }
        /// <summary>
        /// Starts at the caller's numberOfTrials and is recomputed, up or down, whenever a better
        /// model is found.
        /// </summary>
        public int TrialsNeeded { get; private set; }
        public int TrialsPerformed { get; private set; }

        public T Compute(int sampleSize, int[] indices, bool[] useInComputation, int numberOfTrials, IProgress<string> progress, System.Threading.CancellationToken token)
        {
            // Discards the inlier list and passes sampleSize through as the data-set size.
            return Compute(sampleSize, indices, useInComputation, out int[] inliers, numberOfTrials, progress, token);
        }

        public T Compute(int pointsInDataSet, int[] indices, bool[] useInComputation, out int[] inliers,
            int numberOfTrials, IProgress<string> progress = null, System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            T fit = default(T);

            List<int> allowedIndices = new List<int>();

            // useInComputation is read in step with indices, so it needs at least as many entries;
            // only flagged entries become candidates.
            for (int i = 0; i < indices.Length; i++)
            {
                if (useInComputation[i])
                {
                    allowedIndices.Add(indices[i]);
                }
            }

            int[] possiblePoints = allowedIndices.ToArray();


            int[] innerInliers = null;

            int maxInliers = 0;

            // Caps the draw size at the data-set size, so a set smaller than
            // MinimumNumberOfSamples is sampled whole.
            int sampleSize = Math.Min(pointsInDataSet, MinimumNumberOfSamples);

            TrialsPerformed = 0;

            TrialsNeeded = numberOfTrials;

            while (TrialsPerformed < TrialsNeeded && TrialsPerformed < MaxEvalulations)
            {
                token.ThrowIfCancellationRequested();

                T model = default(T);

                int[] selectedIndices = null;

                // Draws distinct candidates at random, up to MaxSamples times, until one sample
                // passes the degeneracy check. If none passes, model keeps default(T), which for a
                // reference type reaches the exception below.
                for (int i = 0; i < MaxSamples; i++)
                {
                    selectedIndices = possiblePoints.SelectVariation(sampleSize).ToArray();
                    if (DegenerateSetDetetion == null || DegenerateSetDetetion(selectedIndices) == false)
                    {
                        model = FitFunction(selectedIndices);
                        break;
                    }
                }

                if (model == null)
                {
                    throw new Exception("Model did not converge");
                }

                if (GetNonOccludedPoints != null && ObservationPoint != null)
                {
                    possiblePoints = GetNonOccludedPoints(model, ObservationPoint, possiblePoints);
                }

                int[] inlierIndices = GetInliers(model, Threshold, possiblePoints);

                // The first trial is always accepted; after that, only a strictly larger inlier
                // count replaces the best, so ties keep the earlier model.
                if (innerInliers == null || inlierIndices.Length > maxInliers)
                {
                    maxInliers = inlierIndices.Length;

                    fit = model;

                    innerInliers = inlierIndices;

                    double prob = inlierIndices.Length / (double)pointsInDataSet;

                    double temp1 = 1.0 - Math.Pow(prob, MinimumNumberOfSamples);

                    double temp2 = Math.Log(1.0 - Probability);

                    double temp3 = Math.Log(temp1);

                    // Gives log(1-p)/log(1-w^s). Example: 50 of 100 inliers, s=3, p=0.99 gives
                    // w^3=0.125 and -4.605/-0.1335 ≈ 34.5, truncated to 34. With no inliers temp3
                    // is 0, so the count becomes MaxEvalulations. With every point an inlier,
                    // temp1 is 0, its log is negative infinity, and the count becomes 0.
                    TrialsNeeded = temp3 == 0 ? (temp2 == 0 ? 0 : MaxEvalulations) : (int)(temp2 / temp3);
                }

                if (progress != null) { progress.Report($"Trial: {TrialsPerformed} of {MaxEvalulations}. Inliers: {maxInliers}. Points in Set: {pointsInDataSet}"); }
                // Incremented after reporting, so progress shows a zero-based trial number.
                TrialsPerformed += 1;
            }

            // Stays null if no trial ran, for example when numberOfTrials is 0.
            inliers = innerInliers;

            return fit;
        }
    }
}
