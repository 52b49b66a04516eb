// Stand-in for MFORMATSLib: the property tree behind IMFProps of every SDK object, kept in memory. Objects of this stand-in have no property options.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MFORMATSLib
{
    internal sealed class PropertyStore : IMFProps
    {
        private const string Separator = "::";
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly object _syncRoot = new object();

        public void PropsSet(string name, string value)
        {
            lock (_syncRoot)
            {
                _values[name ?? string.Empty] = value ?? string.Empty;
            }
        }

        public void PropsGet(string name, out string value)
        {
            lock (_syncRoot)
            {
                value = _values.TryGetValue(name ?? string.Empty, out string stored) ? stored : string.Empty;
            }
        }

        public void PropsGetCount(string node, out int count)
        {
            count = Children(node).Count;
        }

        public void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag)
        {
            List<string> children = Children(node);
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            name = children[index];
            string path = string.IsNullOrEmpty(node) ? name : node + Separator + name;
            PropsGet(path, out value);
            nodeFlag = Children(path).Count > 0 ? 1 : 0;
        }

        public void PropsOptionGetCount(string name, out int count)
        {
            count = 0;
        }

        public void PropsOptionGetByIndex(string name, int index, out string option, out string description)
        {
            throw new ArgumentOutOfRangeException(nameof(index), $"MFormats stand-in: property '{name}' has no options.");
        }

        public void PropsOptionSetByIndex(string name, int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), $"MFormats stand-in: property '{name}' has no options.");
        }

        public void PropsOptionGet(string name, out int index, out string option, out string description)
        {
            index = -1;
            option = string.Empty;
            description = string.Empty;
        }

        private List<string> Children(string node)
        {
            string prefix = string.IsNullOrEmpty(node) ? string.Empty : node + Separator;
            lock (_syncRoot)
            {
                return _values.Keys
                    .Where(k => k.Length > prefix.Length && k.StartsWith(prefix, StringComparison.Ordinal))
                    .Select(k => k.Substring(prefix.Length))
                    .Select(rest => rest.IndexOf(Separator, StringComparison.Ordinal) is int at && at >= 0 ? rest.Substring(0, at) : rest)
                    .Distinct()
                    .ToList();
            }
        }
    }
}
