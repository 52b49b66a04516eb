/*
 * Exposes a collector's identity, name, description and data source, with running counts of
 * accepted, rejected and filtered values.
 */
using System;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public interface IObservationCollector
    {
        Guid Id { get; }

        string Name { get; }

        string Description { get; }

        DataSource DataSource { get; }

        int Accepted { get; }

        int Rejected { get; }

        int Filtered { get; }
    }
}
