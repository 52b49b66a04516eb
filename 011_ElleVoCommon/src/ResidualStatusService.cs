/*
 * Classifies an adjustment residual by a W test, which is the absolute residual divided by its
 * sigma and compared with a 99% one-dimensional threshold, and by an optional cap on the
 * residual's size; it also gives each status a short display label.
 */
using System;

namespace ElleVo.Common
{
	public static class ResidualStatusService
	{
		public static string StatusString(this ResidualStatus status)
		{
			switch (status) {
				case ResidualStatus.Ok:
					return "Ok";
				case ResidualStatus.FailedWTest:
					return "Fail W";
				case ResidualStatus.OutsideMaxRange:
					return "Fail Rng";
				case ResidualStatus.NotCalculated:
					return "--";
				case ResidualStatus.FailedWAndRange:
					return "Fail";
				default:
					throw new ArgumentOutOfRangeException(nameof(status), status, null);
			}
		}

		/// <summary>
		/// Both arguments are checked before isUsed, so invalid sigma or max values throw even for
		/// residuals that are not in use.
		/// </summary>
		public static ResidualStatus GetResidualStatus(double residual, double sigmaResidual, bool isUsed, double maxResidual = double.MaxValue)
		{
			if (sigmaResidual < 0) {
				throw new ArgumentOutOfRangeException("Sigma Residual must be positive");
			}

			if (maxResidual <= 0) {
				throw new ArgumentOutOfRangeException("Max Residual must be greater than 0");
			}

			if (!isUsed) {
				return ResidualStatus.NotCalculated;
			}
			// Example: residual -0.5 with sigma 0.25 gives W = 2; a W failure and a range failure
			// together produce the combined status.
			if (WTest(residual, sigmaResidual) > ConfidenceLevels.K_1D_99) {
				return Math.Abs(residual) > maxResidual ? ResidualStatus.FailedWAndRange : ResidualStatus.FailedWTest;
			}
			// With the default maxResidual of double.MaxValue, the range check can only fail for
			// an infinite residual.
			return Math.Abs(residual) > maxResidual ? ResidualStatus.OutsideMaxRange : ResidualStatus.Ok;
		}

		public static double WTest(double residual, double sigmaResidual)
		{
			if (sigmaResidual < 0) {
				throw new ArgumentOutOfRangeException("Sigma Residual must be positive");
			}

			// A zero sigma with a nonzero residual gives infinity, which fails the W test; a zero
			// residual with zero sigma gives NaN, which passes it.
			return Math.Abs(residual / sigmaResidual);
		}
	}
}
