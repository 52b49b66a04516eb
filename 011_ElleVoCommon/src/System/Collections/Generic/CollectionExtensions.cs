namespace System.Collections.Generic
{
    /// <summary>
    /// The dictionary look-up that newer frameworks hold in CollectionExtensions and .NET
    /// Framework 4.8 lacks.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The value under the key, or the default of TValue when the key is missing.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            return dictionary.TryGetValue(key, out var value) ? value : default;
        }
    }
}
