/*
 * Drives a linear bar gauge: SetValue stores the value, asks the injected selector for a colour,
 * and fills the range from zero to the value. Each setter raises a change notification only when
 * the new value differs. The orientation, limit and interval properties are set only by callers;
 * SetValue leaves them alone.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{

    public class LinearGaugeViewModel : BindableObject
    {
        private IBrushSelector brushSelector;
        private Orientation orientation;
        private Brush rangeBrush;
        private double minimumValue;
        private double maximumValue;
        private double currentValue;
        private double rangeStart;
        private double rangeEnd;
        private double interval;
        private double tickInterval;

        /// <summary>
        /// SetValue calls the stored selector directly, so a null selector makes SetValue throw.
        /// </summary>
        public LinearGaugeViewModel(IBrushSelector brushSelector)
        {
            this.brushSelector = brushSelector;
        }

        public Orientation Orientation
        {
            get => this.orientation;
            set
            {
                if (value != this.orientation)
                {
                    this.orientation = value;
                    this.RaisePropertyChanged(nameof(this.Orientation));
                }
            }
        }

        public Brush RangeBrush
        {
            get => this.rangeBrush;
            set
            {
                // Brushes are compared by reference, so assigning a different brush object with
                // the same colour still notifies.
                if (value != this.rangeBrush)
                {
                    this.rangeBrush = value;
                    this.RaisePropertyChanged(nameof(this.RangeBrush));
                }
            }
        }

        public double MinimumValue
        {
            get => this.minimumValue;
            set
            {
                if (value != this.minimumValue)
                {
                    this.minimumValue = value;
                    this.RaisePropertyChanged(nameof(this.MinimumValue));
                }
            }
        }

        public double MaximumValue
        {
            get => this.maximumValue;
            set
            {
                if (value != this.maximumValue)
                {
                    this.maximumValue = value;
                    this.RaisePropertyChanged(nameof(this.MaximumValue));
                }
            }
        }

        public double CurrentValue
        {
            get => this.currentValue;
            set
            {
                // NaN never equals the stored value, so assigning NaN again raises the
                // notification every time.
                if (this.currentValue != value)
                {
                    this.currentValue = value;
                    this.RaisePropertyChanged("CurrentValue");
                }
            }
        }

        public double RangeStart
        {
            get => this.rangeStart;
            set
            {
                if (value != this.rangeStart)
                {
                    this.rangeStart = value;
                    this.RaisePropertyChanged("RangeStart");
                }
            }
        }

        public double RangeEnd
        {
            get => this.rangeEnd;
            set
            {
                if (value != this.rangeEnd)
                {
                    this.rangeEnd = value;
                    this.RaisePropertyChanged("RangeEnd");
                }
            }
        }

        public double Interval
        {
            get => this.interval;
            set
            {
                if (value != this.interval)
                {
                    this.interval = value;
                    this.RaisePropertyChanged("Interval");
                }
            }
        }


        public double TickInterval
        {
            get => this.tickInterval;
            set
            {
                if (value != this.tickInterval)
                {
                    this.tickInterval = value;
                    this.RaisePropertyChanged("TickInterval");
                }
            }
        }

        /// <summary>
        /// Fills from zero towards the value: 7 gives RangeStart 0 and RangeEnd 7; -3 gives
        /// RangeStart -3 and RangeEnd 0, so RangeStart never exceeds RangeEnd for real numbers.
        /// </summary>
        public void SetValue(double value)
        {
            this.CurrentValue = value;
            // The signed value is passed, not its absolute value, so the selector sees negative
            // values as they are.
            this.RangeBrush = brushSelector.GetBrush(value);

            // Zero and NaN take the else branch: zero gives an empty range from 0 to 0, and NaN
            // gives RangeStart NaN with RangeEnd 0.
            if (value > 0)
            {
                RangeStart = 0;
                RangeEnd = value;
            }
            else
            {
                RangeStart = value;
                RangeEnd = 0;
            }
        }
    }


}
