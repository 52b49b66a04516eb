namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Data Sentence comprised of another data sentence along with manipulations of that data.
    /// </summary>
    public abstract class CompoundSentence : DataSentence
    {
        bool allReceived;

        protected CompoundSentence()
        {
        }

        /// <summary>
        /// Add another data sentence to this one, that it will use in combination with other data
        /// to produce its output.
        /// </summary>
        /// <param name="dataSentence">to be added</param>
        public virtual void Add(DataSentence dataSentence)
        {
        }
        /// <summary>
        /// Returns null in this base class, so callers must handle a null list of sentence types.
        /// </summary>
        public virtual string[] DataSentenceTypes
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Reading AllReceived consumes the flag: it returns the stored value and resets it to
        /// false, so a second read returns false until it is set again.
        /// </summary>
        public bool AllReceived
        {
            get
            {
                var result = allReceived;
                allReceived = false;
                return result;
            }
            set { allReceived = value; }
        }
    }
}
