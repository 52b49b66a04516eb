/*
 * Non-generic base with a protected constructor, so payloads can be handled without knowing their
 * type.
 */
namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    public abstract class Payload
    {
        protected Payload()
        {
        }
    }
}
