/*
 * Splits a sequence into consecutive arrays of a given size, with the last array holding the
 * remainder. Chunk checks its arguments eagerly, while ChunkIterator runs lazily and enumerates
 * the source only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.ConnectionService.ObservationDistributor.NetworkServices
{
    public static class LinqExtensions
    {
        public static IEnumerable<TSource[]> Chunk<TSource>(this IEnumerable<TSource> source, int size)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (size < 1)
            {
                throw new ArgumentException("source");
            }
            return ChunkIterator(source, size);
        }

        static IEnumerable<TSource[]> ChunkIterator<TSource>(IEnumerable<TSource> source, int size)
        {
            using IEnumerator<TSource> e = source.GetEnumerator();
            if (e.MoveNext())
            {
                // The first array starts at no more than four slots and doubles as items arrive,
                // up to size. For size 10 it grows 4, 8, 10. After that arraySize equals size, so
                // later chunks take the fixed-length branch.
                int arraySize = Math.Min(size, 4);
                int i;
                // Repeats only while the previous array reached size and another item exists; a
                // shorter array means the source ran out.
                do
                {
                    var array = new TSource[arraySize];
                    array[0] = e.Current;
                    i = 1;
                    if (size != array.Length)
                    {
                        for (; i < size && e.MoveNext(); i++)
                        {
                            if (i >= array.Length)
                            {
                                arraySize = (int)Math.Min((uint)size, 2 * (uint)array.Length);
                                Array.Resize(ref array, arraySize);
                            }
                            array[i] = e.Current;
                        }
                    }
                    else
                    {
                        TSource[] array2 = array;
                        while ((uint)i < (uint)array2.Length && e.MoveNext())
                        {
                            array2[i] = e.Current;
                            i++;
                        }
                    }
                    // Trims any array that wasn't filled. Seven items with size 3 give arrays of
                    // 3, 3 and 1, and five items with size 10 shrink a grown array of 8 to 5.
                    if (i != array.Length)
                    {
                        Array.Resize(ref array, i);
                    }
                    yield return array;
                }
                while (i >= size && e.MoveNext());
            }
        }
    }
}
