using System.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.Tests
{
    /// <summary>
    /// Keeps the last observation published by the child data source of the given type and name.
    /// </summary>
    internal class Observed<T> where T : Observation
    {
        public Observed(DataSource parent, string name = null)
        {
            var source = parent.All.OfType<DataSource<T>>().Single(i => name == null || i.Name == name);
            source.NewObservation += (s, e) => Last = e.Observation;
        }

        public T Last { get; private set; }
    }
}
