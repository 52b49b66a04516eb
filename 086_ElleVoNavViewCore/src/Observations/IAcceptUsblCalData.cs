using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// Interface to process a collection of usbl cal data.
    /// </summary>
    public interface IAcceptUsblCalData {
        string Name { get; }
        string Description { get; }

        /// <summary>
        /// Processes the calibration set as a named calibration, reports text progress, and stops
        /// when cancelled.
        /// </summary>
        Task AcceptData(
            string calibrationName,
            IEnumerable<IUsblCalData> observationSet,
            CancellationToken cancellationToken,
            IProgress<string> progress);

    }
}
