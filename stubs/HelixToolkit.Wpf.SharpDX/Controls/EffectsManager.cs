// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): the effects manager, which owns the Direct3D device; none is made here.
using System;

namespace HelixToolkit.Wpf.SharpDX
{
    public interface IEffectsManager : IDisposable
    {
    }

    public class EffectsManager : IEffectsManager
    {
        /// <summary>The graphics adapter the renderer would use: the first one.</summary>
        public int AdapterIndex { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class DefaultEffectsManager : EffectsManager
    {
    }
}
