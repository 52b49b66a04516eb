/*
 * Loads settings from XML into an existing hook chosen by its "HookId" attribute. It never creates
 * a hook and returns null when no Hook.Id matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Cranes.Models
{
    internal class RealtimeHookFactory
    {
        public static RealtimeHook? Create(IEnumerable<RealtimeHook> hooks, XElement element)
        {
            var hookId = (Guid)element.Attribute("HookId");
            var hook = hooks.FirstOrDefault(i => i.Hook.Id == hookId);
            hook?.FromXElement(element);
            return hook;
        }
    }
}
