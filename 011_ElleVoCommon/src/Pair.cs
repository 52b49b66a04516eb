namespace ElleVo.Common
{
    /// <summary>
    /// A mutable pair of values, used for ranges (First = start, Second = end) among others.
    /// Both parts can be changed in place, which PairAlgorithms.MergeRanges relies on.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair()
        {
        }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }

        public override string ToString()
        {
            return $"({First}, {Second})";
        }
    }
}
