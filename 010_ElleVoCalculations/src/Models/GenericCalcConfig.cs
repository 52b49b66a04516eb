using System.Collections.Generic;
using System.Linq;

using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Mutable generic calculation configuration.
    /// </summary>
    internal class GenericCalcConfig : System.IEquatable<GenericCalcConfig>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCalcConfig"/> class.
        /// </summary>
        /// <param name="valueMonitorConfig">Value monitor configuration.</param>
        /// <param name="name">Name of the calculation.</param>
        /// <param name="equations">Equations to calculate.</param>
        /// <param name="publisherConfig">An observation publisher configuration.</param>
        public GenericCalcConfig(DataMonitorConfig valueMonitorConfig, string name, List<string> equations, DataPublisherConfig publisherConfig)
        {
            this.Name = name;
            // The equations are copied into a new list, so later changes to the caller's list do
            // not affect this configuration.
            this.Equations = new List<string>();
            this.Equations.AddRange(equations);

            this.DataMonitorConfig = valueMonitorConfig;
            // The publisher configuration goes through the DataPublisherConfig copy constructor,
            // while the monitor configuration is kept by reference.
            this.DataPublisherConfig = new DataPublisherConfig(publisherConfig);
        }

        /// <summary>
        /// Configuration for the data monitored by the calculation.
        /// </summary>
        public DataMonitorConfig DataMonitorConfig { get; set; }

        /// <summary>
        /// Configuration for publishing the results of the calculation.
        /// </summary>
        public DataPublisherConfig DataPublisherConfig { get; set; }

        /// <summary>
        /// Gets or sets the name of the calculation.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Equations for calculation.
        /// </summary>
        public List<string> Equations { get; set; }

        /// <summary>
        /// Indicates whether this instance is equal to another.
        /// </summary>
        /// <param name="other">Instance of <see cref="GenericCalcConfig"/> to compare.</param>
        /// <returns>True if equal, otherwise False.</returns>
        public bool Equals(GenericCalcConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.Name != other.Name)
            {
                return false;
            }

            // Equation order matters: the same equations in a different order compare unequal.
            if (!this.Equations.SequenceEqual(other.Equations))
            {
                return false;
            }

            // The static Object.Equals handles nulls on either side before deferring to the config
            // types' own equality.
            if (!Equals(this.DataMonitorConfig, other.DataMonitorConfig))
            {
                return false;
            }

            if (!Equals(this.DataPublisherConfig, other.DataPublisherConfig))
            {
                return false;
            }

            return true;
        }
    }
}
