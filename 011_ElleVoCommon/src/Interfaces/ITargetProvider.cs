/*
 * A uniquely named provider of a sequence of targets.
 */
using System.Collections.Generic;

namespace ElleVo.Common.Interfaces
{
    public interface ITargetProvider : IUniqueName
    {
        IEnumerable<ITarget> Targets { get; }
    }
}
