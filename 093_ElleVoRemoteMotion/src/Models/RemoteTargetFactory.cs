/*
 * Creates remote targets, either new static or dynamic ones with fresh Guids, or one restored from
 * XML and chosen by its Type attribute.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.RemoteMotion.Models
{
    internal static class RemoteTargetFactory
    {
        public static RemoteTarget CreateStaticTarget() => new StaticTarget(Guid.NewGuid());

        public static RemoteTarget CreateDynamicTarget() => new DynamicTarget(Guid.NewGuid());

        public static RemoteTarget Create(XElement element)
        {
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case nameof(DynamicTarget):
                    return new DynamicTarget(element);

                case nameof(StaticTarget):
                // Any other Type, including a missing attribute, yields a StaticTarget.
                default:
                    return new StaticTarget(element);
            }
        }
    }
}
