/*
 * Holds one trigger's settings (edge, pulse width, period, start, input mode, filtering, maximum
 * frequency, hold-off and go flag) as a bindable object that can be copied and compared.
 */
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class TriggerConfig : BindableObject, IEquatable<TriggerConfig>
    {
        public TriggerConfig()
        {
        }

        /// <summary>
        /// All ten properties are value types, so the copy holds no references into the source, and
        /// later edits to either object stay separate.
        /// </summary>
        public TriggerConfig(TriggerConfig other)
        {
            IsRisingEdge = other.IsRisingEdge;
            Width = other.Width;
            Period = other.Period;
            Start = other.Start;
            IsInput = other.IsInput;
            IsDifferential = other.IsDifferential;
            IsFiltered = other.IsFiltered;
            MaxFrequency = other.MaxFrequency;
            HoldOff = other.HoldOff;
            IsGo = other.IsGo;
        }

        public bool IsRisingEdge { get; set; }

        public TimeSpan Width { get; set; }

        public TimeSpan Period { get; set; }

        public TimeSpan Start { get; set; }

        public bool IsInput { get; set; }

        public bool IsDifferential { get; set; }

        public bool IsFiltered { get; set; }

        public double MaxFrequency { get; set; }

        public TimeSpan HoldOff { get; set; }

        public bool IsGo { get; set; }

        public bool Equals(TriggerConfig other)
        {
            if (other == null)
                return false;

            // if the references are equal then they are equal
            if (ReferenceEquals(this, other))
                return true;

            // Compares all ten properties. TimeSpans compare by exact ticks, and MaxFrequency uses
            // double.Equals, so two NaN values count as equal, unlike with ==.
            if (IsRisingEdge == other.IsRisingEdge
                && Width.Equals(other.Width)
                && Period.Equals(other.Period)
                && Start.Equals(other.Start)
                && IsInput == other.IsInput
                && IsDifferential == other.IsDifferential
                && IsFiltered == other.IsFiltered
                && MaxFrequency.Equals(other.MaxFrequency)
                && HoldOff.Equals(other.HoldOff)
                && IsGo == other.IsGo)
            {
                return true;
            }

            return false;
        }
    }
}
