/*
 * Pairs one aiding section's configuration with the aiding method built from it. UpdateConfig
 * stores a copy of the config and rebuilds the method from it, and only an enabled config gets a
 * method. XML round trips write and read only the config, under a "Config" child element.
 */
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar.Models
{
    internal enum PositionAidingSection
    {
        NONE,
        GPS,
        SUSBL,
        XPOS
    }

    internal class PositionAiding
    {
        public PositionAidingConfig Config { get; private set; }
        public PositionAidingMethod Method { get; private set; }

        private readonly LodestarAiding lodestarAiding;

        public PositionAiding(LodestarAiding lodestarAiding, PositionAidingSection section)
        {
            this.lodestarAiding = lodestarAiding;
            this.Config = new PositionAidingConfig(section);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, Config.ToXElement((XName)"Config"));
        }

        /// <summary>
        /// Loading changes Config only; Method is not rebuilt until UpdateConfig is called.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A missing element leaves the current config unchanged.
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element.Element((XName)"Config"));
        }

        public void Initialize()
        {
        }

        public void Cleanup()
        {
            Method?.Cleanup();
        }

        public void UpdateConfig(PositionAidingConfig config)
        {
            if (config == null)
            {
                return;
            }

            this.Config = new PositionAidingConfig(config);
            // The old method is cleaned up before any replacement, so two methods never run
            // together; when disabled, Method is left null.
            Method?.Cleanup();
            Method = null;
            if (this.Config.IsEnabled)
            {
                // The ?. on the next line allows for the factory returning null, in which case
                // aiding stays off.
                Method = PositionAidingMethodFactory.Create(this.Config.AidingMethodType, lodestarAiding, this.Config.PositionAidingSection);
                Method?.Initialize();
            }
        }

        public Task InitializeAidingAsync()
        {
            // With no method, a completed task is returned, so awaiting is safe when aiding is
            // disabled.
            return Method?.InitializeAidingAsync() ?? Task.CompletedTask;
        }
    }
}
