/*
 * Wraps one data item as an editable chart point: the abstract base holds display state and the
 * used flag, and the generic subclass reads the plotted number through a selector. The used flag
 * is synced both ways: UpdateUsed pulls it from the item, while setting IsUsed pushes it back
 * through a rejection callback and, when the item is IUseable, into the item's own flag.
 * UsedStatusChanged fires only through NotifyUsedChanged, never from the IsUsed setters.
 */
using System;
using System.Dynamic;
using System.Windows.Media;
using ElleVo.Common.Charts;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Charts.ViewModels
{
    public abstract class EditableChartObservation : INotifyUsedChanged
    {
        public event EventHandler<EventArgs<bool>> UsedStatusChanged;

        protected Color color;
        public int Index { get; set; }
        public DateTime? Time { get; set; }

        /// <summary>
        /// Each read builds a new brush from the color field and freezes it, so callers always get
        /// an unmodifiable brush.
        /// </summary>
        public Brush Color
        {
            get
            {
                var result = new SolidColorBrush(color);
                result.Freeze();

                return result;
            }
        }

        public string ToolTip { get; set; }
        public abstract double Value { get; }
        public abstract double XValue { get; }
        public abstract double Residual { get; }
        public virtual bool IsUsed { get; set; }
        public void NotifyUsedChanged(bool newStatus)
        {
            UsedStatusChanged?.Invoke(this, newStatus);
        }

        public abstract void UpdateUsed();
    }

    public sealed class EditableChartObservation<T> : EditableChartObservation
    {
        private readonly Func<T, double> doubleSelector;
        private readonly T value;
        private readonly Func<T, bool> isUsedSelector;
        private readonly Action<T, bool?> isRejectedSetter;
        private Func<double> getavg;
        
        public EditableChartObservation(Func<T, double> doubleSelector, T value, Func<T, bool> isUsedSelector,
            DateTime? time, Color color, string toolTip, Action<T,bool?> isRejectedSetter = null, Func<double> getavg = null)
        {
            this.doubleSelector = doubleSelector;
            this.isUsedSelector = isUsedSelector;
            // IsUsed is set before isRejectedSetter and value are stored, so the setter's
            // write-back cannot reach the callback during construction, and for a reference-type T
            // the IUseable check sees null and is skipped.
            IsUsed = isUsedSelector(value);
            this.getavg = getavg;
            this.isRejectedSetter = isRejectedSetter;
            this.color = color;
            ToolTip = toolTip;
            this.value = value;
            Time = time;
        }

        public override double Value
        {
            get
            {
                return doubleSelector(value);
            }
        }
        
        public override double XValue
        {
            get
            {
                return 0;
            }
        }

        public override double Residual
        {
            get
            {
                // The average is fetched on every read, so the residual follows a changing
                // average: with Value 12 and an average of 10 it returns 2, and it is NaN when no
                // average callback was given.
                if (getavg != null)
                {
                    return Value - getavg();
                }
                else
                {
                    return double.NaN;
                }
            }
        }

        public override bool IsUsed
        {
            get => base.IsUsed;
            set 
            {
                if (base.IsUsed != value)
                {
                    base.IsUsed = value;
                    isRejectedSetter?.Invoke(this.value, !value);
                    if(this.value is IUseable)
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
