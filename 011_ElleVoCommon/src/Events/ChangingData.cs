namespace ElleVo.Common.Events
{
    /// <summary>
    /// Used in the IEntityChanging interface as a container for update data.
    /// </summary>
    /// <typeparam name="T">Type to contain.</typeparam>
    public class ChangingData<T>
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="oldData">The current data before change.</param>
        /// <param name="newData">The new data to inserter.</param>
        public ChangingData(T oldData, T newData)
        {
            // Both values are fixed at construction. Handlers can read them but cannot replace
            // them.
            this.OldData = oldData;
            this.NewData = newData;
        }

        /// <summary>
        /// Current Entity
        /// </summary>
        public T OldData { get; private set; }

        /// <summary>
        /// New Entity, about to be inserted. May be null.
        /// </summary>
        public T NewData { get; private set; }

    }
}
