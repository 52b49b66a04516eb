namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using System;
    using System.Collections.Generic;

    /// <seealso cref="ElleVo.BigTextView.Models.TextItem" />
    public class TextItem<T> : TextItem
    {
        /// <summary>
        /// The default to string
        /// </summary>
        protected Func<T, string> defaultToString;

        /// <summary>
        /// The system time
        /// </summary>
        private TimeSpan systemTime = TimeSpan.MinValue;

        /// <summary>
        /// The has new data
        /// </summary>
        private bool hasNewData;

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public T Data { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextItem{T}" /> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public TextItem(IUniqueName item)
            : base(item)
        {
            // TimeSpan.MaxValue means the item never goes stale by age. The stale checks below are
            // skipped while StaleAge is still MaxValue.
            this.StaleAge = TimeSpan.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextItem{T}" /> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="toString">To string.</param>
        /// <param name="customFormats">The custom formats.</param>
        /// <exception cref="System.ArgumentNullException">toString</exception>
        public TextItem(IUniqueName item, Func<T, string> toString, IEnumerable<string> customFormats = null)
            : this(item)
        {
            if ( toString == null )
            {
                throw new ArgumentNullException("toString");
            }

            this.defaultToString = toString;
            this.CustomFormats = customFormats;
            this.IsSelectable = true;
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="data">The data.</param>
        public virtual void UpdateData(TimeSpan systemTime, T data)
        {
            // Only records the data. DisplayValue is rebuilt on the next UpdateDisplay call, so
            // frequent updates cost only one formatting per display refresh.
            this.systemTime = systemTime;
            this.Data = data;
            this.hasNewData = true;
        }

        /// <summary>
        /// Gets the default to string.
        /// </summary>
        /// <value>The default to string.</value>
        public Func<T, string> DefaultToString => this.defaultToString;

        /// <summary>
        /// Updates the display.
        /// </summary>
        /// <param name="systemNow">The system now.</param>
        /// <param name="customTimeout">The custom timeout.</param>
        public override void UpdateDisplay(TimeSpan systemNow, TimeSpan? customTimeout = null)
        {
            base.UpdateDisplay(systemNow);

            if ( this.hasNewData )
            {
                this.hasNewData = false;
                // For value types this check is always true. Only reference-type data can show the
                // "--" placeholder.
                if ( this.Data != null )
                {
                    this.DisplayValue = this.defaultToString(this.Data);
                }
                else
                {
                    this.DisplayValue = "--";
                }
            }

            // MinValue means no data has been received yet, and the item is stale whatever its
            // StaleAge.
            if ( this.systemTime > TimeSpan.MinValue )
            {
                if ( this.StaleAge < TimeSpan.MaxValue )
                {
                    // A custom timeout takes precedence over StaleAge. For example, data stamped
                    // at 10 s and displayed at 45 s with a 30 s timeout is 35 s old, so it is
                    // stale.
                    if ( customTimeout.HasValue )
                    {
                        // Timeout provided, stale if more than the time specified?
                        this.IsStale = (systemNow - this.systemTime) > customTimeout.Value;
                    }
                    else
                    {
                        // No timeout, stale if more than the stale age 
                        this.IsStale = (systemNow - this.systemTime) > this.StaleAge;
                    }
                }
            }
            else
            {
                this.IsStale = true;
            }
        }

        /// <summary>
        /// Updates the stale status.
        /// </summary>
        /// <param name="systemNow">The system now.</param>
        /// <param name="customTimeout">The custom timeout.</param>
        internal override void UpdateStaleStatus(TimeSpan systemNow, TimeSpan? customTimeout = null)
        {
            // The checks are in the reverse order from UpdateDisplay. Here an item whose StaleAge
            // is MaxValue is never marked stale, even when it has no data.
            if ( this.StaleAge < TimeSpan.MaxValue )
            {
                if ( this.systemTime > TimeSpan.MinValue )
                {
                    if ( customTimeout.HasValue )
                    {
                        // Timeout provided, stale if more than the time specified?
                        this.IsStale = (systemNow - this.systemTime) > customTimeout.Value;
                    }
                    else
                    {
                        // No timeout, stale if more than the stale age 
                        this.IsStale = (systemNow - this.systemTime) > this.StaleAge;
                    }
                }
                else
                {
                    this.IsStale = true;
                }
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns>DataTime&lt;T&gt;.</returns>
        internal DataTime<T> GetData()
        {
            // Null until data has been received.
            return this.systemTime > TimeSpan.MinValue ? new DataTime<T>(this.systemTime, this.Data) : null;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override Type Type => typeof(T);

        /// <summary>
        /// Gets a value indicating whether this <see cref="TextItem"/> has units.
        /// </summary>
        /// <value><c>true</c> if this instance has units; otherwise, <c>false</c>.</value>
        public override bool HasUnits => UnitConverter.HasUnits(this.Type);
    }

    /// <summary>
    /// An immutable snapshot pairing a value with the system time it was received at.
    /// </summary>
    internal class DataTime<T>
    {
        public DataTime(TimeSpan systemTime, T data)
        {
            this.SystemTime = systemTime;
            this.Data = data;
        }

        public TimeSpan SystemTime { get; }
        public T Data { get; }
    }
}
