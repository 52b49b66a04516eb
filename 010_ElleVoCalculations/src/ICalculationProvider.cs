/*
 * Exposes a list of calculations together with events for additions and removals, each carrying
 * CalculationCollectionChangedEventArgs.
 */
using System;
using System.Collections.Generic;
using ElleVo.Calculations.Events;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations
{
    public interface ICalculationProvider
    {
        IList<ICalculation> Calculations { get; }

        event EventHandler<CalculationCollectionChangedEventArgs> CalculationAdded;
        event EventHandler<CalculationCollectionChangedEventArgs> CalculationRemoved;
    }
}
