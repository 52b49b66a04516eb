using System;
using Caliburn.Micro;

namespace ElleVo.Framework.Results
{
    /// <summary>
    /// A result that opens something (a tool, window or screen): the caller can act on the instance
    /// once it is resolved, and again when it is closed.
    /// </summary>
    public interface IOpenResult<TTarget> : IResult
    {
        Action<TTarget> OnInstanceResolved { get; set; }

        Action<TTarget> OnShutDown { get; set; }
    }
}
