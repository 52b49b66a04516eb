namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using ElleVo.Common.Interfaces;

    /// <summary>
    /// An Array of beacons in an ACOMMS compatible LBL system
    /// </summary>
    public class LblArray : IUniqueName
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LblArray"/> class.
        /// </summary>
        public LblArray()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LblArray"/> class.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        public LblArray(Guid id)
        {
            this.Id = id;
            // The list is created empty so that callers can add beacons without checking for null.
            this.Beacons = new List<Beacon>();
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public Guid Id { get; protected set; }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the CIS.
        /// </summary>
        /// <value>The CIS.</value>
        public CIS Cis { get; set; }

        /// <summary>
        /// Gets or sets the beacons.
        /// </summary>
        /// <value>The beacons.</value>
        public virtual List<Beacon> Beacons { get; set; }
    }
}
