/*
 * Creates and describes the objects that feed position aiding for one section. The factory picks
 * an implementation from the method type. Each method reads its live config from the owning aiding
 * object's switching config, choosing the GPS, XPOS or SUSBL entry by the section it was created
 * for.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.Models
{
    internal static class PositionAidingMethodFactory
    {
        public static PositionAidingMethod Create(PositionAidingMethodType method, LodestarAiding lodestarAiding, PositionAidingSection section)
        {
            // Only NavSystem produces a method; Direct and any other value throw
            // ArgumentOutOfRangeException.
            switch (method)
            {

                case PositionAidingMethodType.NavSystem:
                    return NavPositionAidingFactory.Create(lodestarAiding, section);
                case PositionAidingMethodType.Direct:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    internal abstract class PositionAidingMethod
    {
        private readonly PositionAidingSection section;

        protected PositionAidingMethod(LodestarAiding lodestarAiding, PositionAidingSection section)
        {
            this.section = section;
            LodestarAiding = lodestarAiding;
        }

        public LodestarAiding LodestarAiding { get; }

        public PositionAidingConfig Config
        {
            // The entry is looked up on every read, so a replaced entry in SwitchingConfig is
            // picked up without re-creating the method; any other section throws.
            get
            {
                switch (section)
                {
                    case PositionAidingSection.GPS:
                        return LodestarAiding.Config.SwitchingConfig.GpsAidingConfig;
                    case PositionAidingSection.XPOS:
                        return LodestarAiding.Config.SwitchingConfig.XposAidingConfig;
                    case PositionAidingSection.SUSBL:
                        return LodestarAiding.Config.SwitchingConfig.SUsblAidingConfig;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public abstract void Initialize();

        public abstract void Cleanup();

        public abstract Task InitializeAidingAsync();
    }
}
