/*
 * Wraps a data item as a chart point with its own x and y, both read through caller-supplied
 * selectors each time they are asked for. It shares the base class's display state and used flag;
 * setting IsUsed mirrors the change into the item when it is IUseable, and UpdateUsed pulls the
 * flag back from isUsedSelector. Residual is always NaN here.
 */
using System;
using System.Dynamic;
using System.Windows.Media;
using ElleVo.Common.Charts;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Charts.ViewModels
{
    public class XYEditableChartObservation<T> : EditableChartObservation
    {
        private readonly Func<T, double> xSelector;
        private readonly Func<T, double> ySelector;
        private readonly T value;
        private readonly Func<T, bool> isUsedSelector;
        
        public XYEditableChartObservation(Func<T, double> xSelector, Func<T, double> ySelector,  
            T value, Func<T, bool> isUsedSelector, DateTime time, Color color, string toolTip,
            Func<T> getAvg = null)
        {
            this.xSelector = xSelector;
            this.ySelector = ySelector;           
            this.isUsedSelector = isUsedSelector;
            // IsUsed is set before value is stored, so for a reference-type T the IUseable
            // write-back sees null and is skipped during construction.
            IsUsed = isUsedSelector(value);
            this.color = color;
            ToolTip = toolTip;
            this.value = value;
            Time = time;
        }

        public override double Value
        {
            get
            {
                return ySelector(value);
            }
        }

        public override double XValue
        {
            get
            {
                return xSelector(value);
            }
        }

        public override double Residual
        {
            get
            {
                return double.NaN;
            }
        }
        public override bool IsUsed
        {
            get => base.IsUsed;
            set 
            {
                // Writes only on a real change, so repeated UpdateUsed calls leave the item
                // untouched.
                if(base.IsUsed != value)
                {
                    base.IsUsed = value;

                    if (this.value is IUseable)
                    {
                        (this.value as IUseable).IsUsed = value;
                    }
                }

            }
        }

        public override void UpdateUsed()
        {
            IsUsed = isUsedSelector(value);
        }
    }

}
