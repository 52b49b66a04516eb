/*
 * Returns a sequence of services for a requested type.
 */
using System.Collections.Generic;

namespace ElleVo.Common.Interfaces
{
    public interface IMultiServiceLocator 
    {
        IEnumerable<T> GetServices<T>();
    }
}
