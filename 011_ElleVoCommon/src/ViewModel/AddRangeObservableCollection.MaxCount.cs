namespace ElleVo.Common.ViewModel
{
    public partial class AddRangeObservableCollection<T>
    {
        /// <summary>
        /// A collection that keeps at most maxCount items (a history): when a change would leave
        /// more, the items farthest from the newly added ones go, i.e. from the front after
        /// AddRange and Reset, from the end after AddRangeReverse and ReverseReset. 0 or less
        /// keeps everything.
        /// </summary>
        public AddRangeObservableCollection(int maxCount)
        {
            MaxCount = maxCount;
        }

        public int MaxCount { get; }

        private void TrimToMaxCount(bool addedAtFront)
        {
            if (MaxCount <= 0)
            {
                return;
            }

            while (Items.Count > MaxCount)
            {
                Items.RemoveAt(addedAtFront ? Items.Count - 1 : 0);
            }
        }
    }
}
