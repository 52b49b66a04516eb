/*
 * Identified, named publisher of one observation type that publishes for a given system time.
 */
using System;

namespace ElleVo.NavViewCore.Observations {
    public interface IPublisher {
        Guid Id { get; }
        DataSource DataSource { get; }

        string Name { get; }

        Type ObservationType { get; }
        void Publish(TimeSpan systemTime);
    }
}
