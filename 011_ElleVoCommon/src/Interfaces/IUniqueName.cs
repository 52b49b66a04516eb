/*
 * The identity shared by several interfaces here: a Guid, a name and a description.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface IUniqueName
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
    }
}
