/*
 * Adds no members to ModuleBase and only gives derived modules a distinct base type.
 */
namespace ElleVo.Framework
{
    public abstract class SystemModuleBase : ModuleBase
    {
    }
}
