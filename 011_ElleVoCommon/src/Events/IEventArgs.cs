/*
 * An event payload that carries a single typed Value.
 */
namespace ElleVo.Common.Events
{
    public interface IEventArgs<T>
    {
        T Value { get; }
    }
}
