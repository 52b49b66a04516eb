/*
 * Keeps the list of frame sources that web view models add once their browser is ready and remove
 * when they close. The class is exported under its own type so view models can resolve it.
 */
using ElleVo.Common.VideoCommon;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.WebView2.ViewModels
{
    [Export(typeof(WebView2FrameSourceProvider))]
    internal class WebView2FrameSourceProvider : IFrameSourceProvider
    {
        private readonly List<IFrameSource> frameSources = new List<IFrameSource>();
        public IEnumerable<IFrameSource> FrameSources => frameSources;

        public void RegisterFrameSource(IFrameSource source)
        {
            // Duplicates are not checked, so adding the same source twice lists it twice, and
            // Remove drops only one of those entries.
            frameSources.Add(source);
        }

        public void UnregisterFrameSource(IFrameSource source)
        {
            frameSources.Remove(source);
        }

    }
}
