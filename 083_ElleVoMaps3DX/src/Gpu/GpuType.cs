/*
 * Classifies the graphics adapter once, in the static constructor, and exposes the result through
 * read-only static properties. Nvidia adapters are marked dedicated and ranked by dedicated video
 * memory, Intel adapters are ranked Low, and any other adapter keeps the defaults: not dedicated,
 * None, and a null Manufacturer.
 */
using HelixToolkit.Wpf.SharpDX;
using SharpDX.DXGI;

namespace ElleVo.Maps3DX.Gpu
{// there other ways to do this e.g. load shaders and run test - but this is messy/probably unstable/hard
 //https://stackoverflow.com/questions/140911/determine-gpu-model-programmatically-using-c-sharp-or-c/

    public static class GpuType
    {
        private const double LowGpuMemory = 2000000000.0;
        /// <summary>
        /// Byte thresholds, tested from highest to lowest so the first match wins; for example,
        /// 6000000000 bytes fails 16e9 and 8e9 but passes 4e9, giving Medium.
        /// </summary>
        private const double MediumGpuMemory = 4000000000.0;
        private const double HighGpuMemory = 8000000000.0;
        private const double VeryHighGpuMemory = 16000000000.0;

        private const string Nvidia = "nvidia";
        private const string Intel = "intel";

        public enum GpuPerformance
        {
            None = 0,
            Low,
            Medium,
            High,
            VeryHigh
        };

        public static bool IsDedicatedGpu { get; }
        public static GpuPerformance Performance { get; }
        public static string Manufacturer { get; }

        static GpuType()
        {
            // The effects manager is created only to read the index of the adapter it uses, which
            // then selects the same adapter from the DXGI factory.
            var effectsManager = new DefaultEffectsManager();
            // lets figure out graphics card/memory, etc
            var index = effectsManager.AdapterIndex;

            using (var factory = new Factory1())
            {
                var adapter = factory.Adapters[index];
                // Lower-casing the description makes the vendor substring match case-insensitive.
                if (adapter.Description.Description.ToLower().Contains(Nvidia))
                {
                    IsDedicatedGpu = true;
                    Manufacturer = Nvidia;

                    if ((long)adapter.Description.DedicatedVideoMemory >= VeryHighGpuMemory)
                    {
                        Performance = GpuPerformance.VeryHigh;
                        return;
                    }
                    if ((long)adapter.Description.DedicatedVideoMemory >= HighGpuMemory)
                    {
                        Performance = GpuPerformance.High;
                        return;
                    }
                    // An Nvidia adapter under this threshold matches no branch and leaves
                    // Performance at None.
                    if ((long)adapter.Description.DedicatedVideoMemory >= MediumGpuMemory)
                    {
                        Performance = GpuPerformance.Medium;
                        return;
                    }
                }
                else if (adapter.Description.Description.ToLower().Contains(Intel))
                {
                    Manufacturer = Intel;
                    Performance = GpuPerformance.Low;
                }
            }
        }
    }
}
