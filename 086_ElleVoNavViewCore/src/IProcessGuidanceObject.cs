/*
 * Named processor that checks whether it can handle a guidance object, yields Caliburn.Micro
 * results for it, and lists child processors.
 */
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Guidance;
using System.Collections.Generic;

namespace ElleVo.NavViewCore {
    public interface IProcessGuidanceObject : IUniqueName {
        IEnumerable<IResult> Process(IGuidanceObject guidanceObject);
        bool CanProcess(IGuidanceObject guidanceObject);
        IEnumerable<IProcessGuidanceObject> Children { get; }
    }
}
