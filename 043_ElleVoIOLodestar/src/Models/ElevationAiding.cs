/*
 * Keeps an elevation aiding config together with the pressure-depth aiding method built from it,
 * and keeps the two in step. UpdateConfig stores a copy of the new config and swaps in a matching
 * method, cleaning up the old one first and initializing the new one. InitializeAidingAsync and
 * Cleanup forward to whichever method is current. XML round-trips only the config, under a child
 * element named after the Config property.
 */
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar.Models
{
    internal class ElevationAiding
    {
        private readonly LodestarAiding lodestarAiding;

        public ElevationAiding(LodestarAiding lodestarAiding)
        {
            this.lodestarAiding = lodestarAiding;
            Config = new ElevationAidingConfig();
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, Config.ToXElement(nameof(Config)));
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            Config.FromXElement(element.Element(nameof(Config)));
        }

        public ElevationAidingConfig Config { get; private set; }

        public PressureDepthAidingMethod Method { get; private set; }

        public void Initialize()
        {
        }

        public void Cleanup()
        {
            Method?.Cleanup();
        }

        public void UpdateConfig(ElevationAidingConfig config)
        {
            if (config == null) return;
            Config = new ElevationAidingConfig(config);
            Method?.Cleanup();
            Method = PressureDepthAidingMethodFactory.Create(Config.AidingMethodType, lodestarAiding);
            Method?.Initialize();
        }

        public Task InitializeAidingAsync()
        {
            // Until the first UpdateConfig there is no Method, so this returns an already
            // completed task.
            return Method?.InitializeAidingAsync() ?? Task.CompletedTask;
        }
    }
}
