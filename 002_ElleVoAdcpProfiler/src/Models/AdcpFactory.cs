using System;
using System.Xml.Linq;
using ElleVo.Configuration.License;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// Builds a profile from its saved element: the "Type" child picks static or continuous
    /// (the default, for elements written without a type).
    /// </summary>
    internal static class AdcpFactory
    {
        public static IAdcpProfile Create(Guid id, XElement element, IAppConfiguration config)
        {
            IAdcpProfile profile;
            if ((string)element.Element("Type") == StaticProfile.TypeName)
                profile = new StaticProfile(id);
            else
                profile = new RealTimeContinuousProfile(id, config);

            profile.FromXElement(element);
            return profile;
        }
    }
}
