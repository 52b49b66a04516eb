/*
 * Carries the simulated observation sources added to and removed from a collection, grouped into
 * one change notification.
 */
using ElleVo.Simulation.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.Simulation.Events
{
   internal class SimulationCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both sequences start as empty lists, so handlers can enumerate them unless a setter
        /// later assigns null.
        /// </summary>
        public SimulationCollectionChangedEventArgs()
        {
            ItemsAdded = new List<SimulatedObservationSource>();
            ItemsRemoved = new List<SimulatedObservationSource>();
        }

        public IEnumerable<SimulatedObservationSource> ItemsAdded { get; set; }

        public IEnumerable<SimulatedObservationSource> ItemsRemoved { get; set; }
    }
}
