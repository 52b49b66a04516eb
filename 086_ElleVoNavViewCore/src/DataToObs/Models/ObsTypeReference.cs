/*
 * Read-only pairing of a type with its display name, offered as a selectable observation type.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class ObsTypeReference : BindableObject
    {
        public ObsTypeReference(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }
}
