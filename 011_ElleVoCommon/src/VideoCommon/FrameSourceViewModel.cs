using ElleVo.Common.ViewModel;
using System;
using System.Linq;

namespace ElleVo.Common.VideoCommon
{
    public class FrameSourceViewModel : BindableObject
    {
        private readonly IFrameSource frameSource;

        public FrameSourceViewModel(IFrameSource frameSource)
        {
            this.frameSource = frameSource;
        }

        public Guid Id => frameSource.Id;

        public string Name => frameSource.Name;

    }

    //Extension method. 
    public static class FrameSourceProviderExtensions
    {
        //Yields the "None" source first, then every source of every provider. 
        public static System.Collections.Generic.IEnumerable<FrameSourceViewModel> AllFrameSourceVms(this System.Collections.Generic.IEnumerable<IFrameSourceProvider> frameSourceProviders)
        {
            //Just an instance of FrameSourceNone
            yield return new FrameSourceViewModel(new FrameSourceNone());

            //Null condition assignment. IIF(providers != null) for the stuff below. 
            var result = frameSourceProviders?.SelectMany(i => i.FrameSources).Select(i => new FrameSourceViewModel(i));
            // A null provider sequence yields only the "None" entry.
            if (result != null)
            {
                foreach(var frameVm in result)
                {
                    yield return frameVm;
                }
            }
        }
    }
}
