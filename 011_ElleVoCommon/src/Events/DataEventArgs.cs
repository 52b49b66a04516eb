using System;

namespace ElleVo.Common.Events
{
    /// <summary>
    /// <% DataEventArgs class %>
    /// <para>
    /// This class is from prism 5.x
    /// There were more useful then the <see cref="EventArgs{T}"/>
    /// as they have a DataReadOnly property. <see cref="Data"/>.
    /// </para>
    /// </summary>
    /// <typeparam name="T"> Event Generic Parameter. </typeparam>
    public sealed class DataEventArgs<T> : EventArgs
    {
        #region Private Member Variables

        // Generic event argument value.
        private readonly T m_data;

        #endregion //Private Member Variables

        #region Public Properties

        /// <summary>
        /// Generic event argument <see name="T"/>.
        /// </summary>
        public T Data
        {
            get
            {
                return m_data;
            }
        }
        #endregion //Public Properties

        #region Constructors

        /// <summary>
        /// Constructor sets the event argument value in <see cref="Data"/>.
        /// </summary>
        public DataEventArgs(T data)
        {
            // The value is fixed at construction: the field is readonly, Data has no setter, and
            // the class is sealed, so no subclass can add one.
            m_data = data;
        }

        #endregion //Constructors

    }
}
