namespace ElleVo.Common.Collections
{
    /// <summary>
    /// An observable queue that holds only the latest item: enqueuing drops whatever it held
    /// before, so a chart bound to it shows one current point.
    /// </summary>
    public class SingleItemObservableQueue<T> : ObservableQueue<T>
    {
        public override void Enqueue(T item)
        {
            while (Count > 0)
            {
                Dequeue();
            }

            base.Enqueue(item);
        }
    }
}
