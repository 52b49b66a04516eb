/*
 * Event arguments for changes to a calculation collection. The base class carries the affected
 * calculation. The two subclasses add no data of their own and tell an addition from a removal
 * only by their type.
 */
#region

using System;
using ElleVo.Calculations.Models;

#endregion

namespace ElleVo.Calculations.Events
{
    public class CalculationCollectionChangedEventArgs : EventArgs
    {
        public CalculationCollectionChangedEventArgs(ICalculation calculation)
        {
            Calculation = calculation;
        }
        /// <summary>
        /// The setter is protected, so only derived classes can replace the calculation after
        /// construction.
        /// </summary>
        public ICalculation Calculation { get; protected set; }
    }

    public class CalculationAddedEventArgs : CalculationCollectionChangedEventArgs
    {
        public CalculationAddedEventArgs(ICalculation calculation) :
            base(calculation)
        {
        }
    }

    public class CalculationRemovedEventArgs : CalculationCollectionChangedEventArgs
    {
        public CalculationRemovedEventArgs(ICalculation calculation) :
            base(calculation)
        {
        }
    }
}
