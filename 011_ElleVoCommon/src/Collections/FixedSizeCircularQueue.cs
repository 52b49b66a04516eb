using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// A ring of at most Capacity items in the order they were added: adding to a full ring drops
    /// the oldest. All members lock, so one thread can add while others read.
    /// </summary>
    public class FixedSizeCircularQueue<T> : IEnumerable<T>
    {
        private readonly object padlock = new object();
        private readonly T[] items;
        private int head;
        private int count;

        public FixedSizeCircularQueue(int capacity)
        {
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(capacity), "The capacity must be positive.");
            }

            items = new T[capacity];
        }

        public int Capacity => items.Length;

        public int Count
        {
            get
            {
                lock (padlock)
                {
                    return count;
                }
            }
        }

        /// <summary>
        /// Adds the item as the newest, dropping the oldest if the ring is full.
        /// </summary>
        public void AddLast(T item)
        {
            AddLastWithReturn(item);
        }

        /// <summary>
        /// Adds the item as the newest and returns the item that it pushed out of a full ring, or
        /// default(T) if the ring was not full.
        /// </summary>
        public T AddLastWithReturn(T item)
        {
            lock (padlock)
            {
                var removed = default(T);
                if (count == items.Length)
                {
                    removed = items[head];
                    items[head] = item;
                    head = (head + 1) % items.Length;
                }
                else
                {
                    items[(head + count) % items.Length] = item;
                    count++;
                }

                return removed;
            }
        }

        /// <summary>
        /// The newest item, or default(T) when empty.
        /// </summary>
        public T PeekLast()
        {
            lock (padlock)
            {
                return count == 0 ? default(T) : items[(head + count - 1) % items.Length];
            }
        }

        /// <summary>
        /// The oldest item, or default(T) when empty.
        /// </summary>
        public T PeekFirst()
        {
            lock (padlock)
            {
                return count == 0 ? default(T) : items[head];
            }
        }

        public void Clear()
        {
            lock (padlock)
            {
                Array.Clear(items, 0, items.Length);
                head = 0;
                count = 0;
            }
        }

        /// <summary>
        /// Searches the ring, whose items must be in ascending order of the key, for
        /// <paramref name="key"/>. <paramref name="compare"/>(item, key) is positive when the key
        /// lies after the item, zero when it matches and negative when it lies before.
        /// Returns true on a match, given in <paramref name="first"/> (<paramref name="next"/> is
        /// default). Otherwise <paramref name="first"/> is the last item before the key and
        /// <paramref name="next"/> the first after it; either is default(T) where there is none.
        /// </summary>
        public bool BinarySearch<TKey>(TKey key, Func<T, TKey, int> compare, out T first, out T next)
        {
            if (compare == null)
            {
                throw new ArgumentNullException(nameof(compare));
            }

            lock (padlock)
            {
                first = default(T);
                next = default(T);

                var low = 0;
                var high = count - 1;
                while (low <= high)
                {
                    var middle = low + (high - low) / 2;
                    var item = this[middle];
                    var result = compare(item, key);
                    if (result == 0)
                    {
                        first = item;
                        return true;
                    }

                    if (result > 0)
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        high = middle - 1;
                    }
                }

                // low is now the index of the first item after the key, high of the last before it.
                if (high >= 0)
                {
                    first = this[high];
                }

                if (low < count)
                {
                    next = this[low];
                }

                return false;
            }
        }

        /// <summary>
        /// A copy of the items, oldest first.
        /// </summary>
        public T[] ToArray()
        {
            lock (padlock)
            {
                var result = new T[count];
                for (var i = 0; i < count; i++)
                {
                    result[i] = this[i];
                }

                return result;
            }
        }

        /// <summary>
        /// Enumerates a copy taken when enumeration starts, oldest first.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The item at position <paramref name="index"/> counted from the oldest; the caller holds the lock.
        /// </summary>
        private T this[int index] => items[(head + index) % items.Length];
    }
}
