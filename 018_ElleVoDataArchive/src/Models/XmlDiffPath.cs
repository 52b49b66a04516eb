/*
 * The path is split into steps only when it starts with "/": every step but the last must select
 * exactly one element, and that element becomes the parent for the next step. The last step, or
 * the whole path when it is relative, goes to SelectChildren against the resolved parent.
 * SelectChildren reads each "|" part as an attribute name, a position or a range. Position checks
 * each 1-based number against the parent's node count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Models
{
    /// <summary>
    /// Resolves the "match" paths of an xmldiff diffgram against a LINQ to XML tree: "@name" is an
    /// attribute of the current parent, "3" its third child node, "2-4" a range, "1|3" a union of
    /// those, and a path starting with "/" is taken from the root, one position a step ("/1/2").
    /// </summary>
    internal static class XmlDiffPath
    {
        public static IList<XObject> SelectNodes(XElement rootNode, XElement currentParent, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Empty xmldiff path", nameof(path));

            // For "/1/2" the steps are "1" and "2": the loop moves to the root's first child node,
            // then the second child of that node is returned.
            if (path[0] == '/')
            {
                XElement parent = rootNode;
                var steps = path.Substring(1).Split('/');
                for (var i = 0; i < steps.Length - 1; i++)
                {
                    // SingleOrDefault throws when a step selects several nodes, for example "1-2".
                    // A text or comment node gives null from the "as" cast, which raises the
                    // ArgumentException.
                    parent = SelectChildren(parent, steps[i]).SingleOrDefault() as XElement
                             ?? throw new ArgumentException($"The xmldiff path '{path}' does not lead to an element", nameof(path));
                }
                return SelectChildren(parent, steps[steps.Length - 1]);
            }

            return SelectChildren(currentParent, path);
        }

        private static IList<XObject> SelectChildren(XElement parent, string step)
        {
            var result = new List<XObject>();
            // Parts are handled in order and their results are appended, so "1|1" returns the same
            // node twice.
            foreach (var part in step.Split('|'))
            {
                if (part.StartsWith("@", StringComparison.Ordinal))
                {
                    var attribute = parent.Attribute(part.Substring(1))
                                    ?? throw new ArgumentException($"No attribute '{part.Substring(1)}' on {parent.Name}", nameof(step));
                    result.Add(attribute);
                    continue;
                }

                // Nodes() counts text and comment nodes as well as elements, so positions index
                // all child nodes.
                var nodes = parent.Nodes().ToList();
                // "2-4" gives first 2 and last 4, adding nodes[1] to nodes[3]. "3" alone gives
                // first = last = 3. "2-" fails because Position gets an empty string.
                var range = part.Split('-');
                var first = Position(range[0], nodes.Count);
                var last = range.Length == 2 ? Position(range[1], nodes.Count) : first;
                if (range.Length > 2 || last < first)
                    throw new ArgumentException($"Invalid xmldiff position '{part}'", nameof(step));
                for (var i = first; i <= last; i++)
                    result.Add(nodes[i - 1]);
            }
            return result;
        }

        private static int Position(string text, int count)
        {
            // NumberStyles.None rejects signs and whitespace. Zero or a value above count throws,
            // so with no child nodes every position throws.
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var position) || position < 1 || position > count)
                throw new ArgumentException($"xmldiff position '{text}' is not one of the {count} child nodes");
            return position;
        }
    }
}
