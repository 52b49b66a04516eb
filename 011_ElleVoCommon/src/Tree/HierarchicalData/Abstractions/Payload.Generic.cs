/*
 * Wraps one value of any type as a Payload, with conversions to and from T.
 */
namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    public class Payload<T> : Payload
    {
        public static implicit operator Payload<T>(T value)
        {
            return new Payload<T>(value);
        }

        public static explicit operator T(Payload<T> e)
        {
            // Reading Value on a null wrapper throws.
            return e.Value;
        }

        public Payload(T structure)
        {
            Value = structure;
        }

        public T Value { get; }
    }
}
