/*
 * Supplies frame sources. [InheritedExport] makes every class that implements it a MEF export.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Common.VideoCommon
{
    [InheritedExport]
    public interface IFrameSourceProvider
    {
        IEnumerable<IFrameSource> FrameSources { get; }
    }
}
