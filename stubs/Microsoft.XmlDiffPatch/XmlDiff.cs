// Stand-in for Microsoft.XmlDiffPatch: XmlDiff compares two XML documents under the ignore options and writes an xmldiff diffgram.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.XmlDiffPatch
{
    /// <summary>
    /// Compares two XML documents. Nodes that the options ignore are left out of the compare and
    /// of the child positions. The diffgram (namespace
    /// http://schemas.microsoft.com/xmltools/2002/xmldiff) addresses nodes of the source document
    /// by 1-based child position ("match" attribute, "@name" for attributes), relative to the
    /// enclosing xd:node; the top level is relative to the document.
    /// </summary>
    public class XmlDiff
    {
        private const string DiffgramNamespace = "http://schemas.microsoft.com/xmltools/2002/xmldiff";
        private static readonly XNamespace xd = DiffgramNamespace;

        public bool IgnoreChildOrder { get; set; }
        public bool IgnoreComments { get; set; }
        public bool IgnorePI { get; set; }
        public bool IgnoreWhitespace { get; set; }
        public bool IgnoreNamespaces { get; set; }
        /// <summary>
        /// Only namespace declaration attributes are affected. Prefixes never take part in the
        /// compare here, because an XName carries no prefix. In the library, different prefixes
        /// count as a difference unless this is set.
        /// </summary>
        public bool IgnorePrefixes { get; set; }
        /// <summary>
        /// This is never read. XDocument.Load keeps the XML declaration outside Nodes(), so it is
        /// never compared whether this is set or not. The library compares it unless this is set.
        /// </summary>
        public bool IgnoreXmlDecl { get; set; }
        public bool IgnoreDtd { get; set; }
        /// <summary>
        /// This is never read. The same matching runs whatever value is set, whereas the library
        /// chooses between its fast and precise algorithms.
        /// </summary>
        public XmlDiffAlgorithm Algorithm { get; set; }

        /// <summary>
        /// Returns true when the documents are equal under the options. When a writer is given,
        /// the diffgram is written to it and the writer is flushed (not closed).
        /// </summary>
        public bool Compare(XmlReader sourceReader, XmlReader changedReader, XmlWriter diffgramWriter)
        {
            if (sourceReader == null)
                throw new ArgumentNullException(nameof(sourceReader));
            if (changedReader == null)
                throw new ArgumentNullException(nameof(changedReader));

            XDocument source = XDocument.Load(sourceReader, LoadOptions.PreserveWhitespace);
            XDocument changed = XDocument.Load(changedReader, LoadOptions.PreserveWhitespace);

            List<XElement> operations = DiffChildren(source, changed);

            if (diffgramWriter != null)
            {
                // The root carries no srcDocHash attribute. The library writes one into its
                // diffgrams so that XmlPatch can check it is patching the right source document.
                var root = new XElement(xd + "xmldiff",
                    new XAttribute("version", "1.0"),
                    new XAttribute("options", OptionsString()),
                    new XAttribute("fragments", "no"),
                    new XAttribute(XNamespace.Xmlns + "xd", DiffgramNamespace),
                    operations);
                diffgramWriter.WriteStartDocument();
                root.WriteTo(diffgramWriter);
                diffgramWriter.WriteEndDocument();
                diffgramWriter.Flush();
            }

            return operations.Count == 0;
        }

        private string OptionsString()
        {
            var names = new List<string>();
            if (IgnoreChildOrder) names.Add("IgnoreChildOrder");
            if (IgnoreComments) names.Add("IgnoreComments");
            if (IgnorePI) names.Add("IgnorePI");
            if (IgnoreWhitespace) names.Add("IgnoreWhitespace");
            if (IgnoreNamespaces) names.Add("IgnoreNamespaces");
            if (IgnorePrefixes) names.Add("IgnorePrefixes");
            if (IgnoreXmlDecl) names.Add("IgnoreXmlDecl");
            if (IgnoreDtd) names.Add("IgnoreDtd");
            return names.Count == 0 ? "None" : string.Join(" ", names);
        }

        /// <summary>
        /// The child nodes taking part in the compare; their list positions are the match
        /// positions of the diffgram.
        /// </summary>
        private List<XNode> Children(XContainer container)
        {
            var result = new List<XNode>();
            foreach (XNode node in container.Nodes())
            {
                switch (node)
                {
                    case XComment _ when IgnoreComments:
                    case XProcessingInstruction _ when IgnorePI:
                    case XDocumentType _ when IgnoreDtd:
                        continue;
                    case XText text when !(text is XCData) && IgnoreWhitespace && string.IsNullOrWhiteSpace(text.Value):
                        continue;
                }
                result.Add(node);
            }
            return result;
        }

        private string NameKey(XName name) => IgnoreNamespaces ? name.LocalName : name.ToString();

        /// <summary>
        /// Nodes with the same key are paired up and compared further; others are removed/added.
        /// </summary>
        private string Key(XNode node)
        {
            switch (node)
            {
                case XElement element:
                    return "e:" + NameKey(element.Name);
                case XText _:
                    return "t:";
                case XComment comment:
                    return "c:" + comment.Value;
                case XProcessingInstruction pi:
                    return "p:" + pi.Target + " " + pi.Data;
                case XDocumentType dtd:
                    return "d:" + dtd.ToString();
                default:
                    return "?:" + node.ToString();
            }
        }

        private string TextValue(XText text)
        {
            if (!IgnoreWhitespace)
                return text.Value;
            var sb = new StringBuilder();
            bool pendingSpace = false;
            foreach (char c in text.Value.Trim())
            {
                if (char.IsWhiteSpace(c))
                {
                    pendingSpace = true;
                    continue;
                }
                if (pendingSpace)
                    sb.Append(' ');
                pendingSpace = false;
                sb.Append(c);
            }
            return sb.ToString();
        }

        private List<XElement> DiffElement(XElement source, XElement changed)
        {
            var operations = DiffAttributes(source, changed);
            operations.AddRange(DiffChildren(source, changed));
            return operations;
        }

        private IEnumerable<XAttribute> Attributes(XElement element)
        {
            return element.Attributes().Where(a => !(a.IsNamespaceDeclaration && (IgnoreNamespaces || IgnorePrefixes)));
        }

        private List<XElement> DiffAttributes(XElement source, XElement changed)
        {
            var operations = new List<XElement>();
            var changedAttributes = Attributes(changed).ToList();
            var matched = new HashSet<XAttribute>();
            foreach (XAttribute attribute in Attributes(source))
            {
                string key = NameKey(attribute.Name);
                XAttribute other = changedAttributes.FirstOrDefault(a => !matched.Contains(a) && NameKey(a.Name) == key);
                if (other == null)
                {
                    // Attribute matches use the local name only, even when the attribute has a
                    // namespace. So two attributes that differ only by namespace are addressed the
                    // same way.
                    operations.Add(new XElement(xd + "remove", new XAttribute("match", "@" + attribute.Name.LocalName)));
                    continue;
                }
                matched.Add(other);
                if (attribute.Value != other.Value)
                    operations.Add(new XElement(xd + "change", new XAttribute("match", "@" + attribute.Name.LocalName), other.Value));
            }
            foreach (XAttribute added in changedAttributes.Where(a => !matched.Contains(a)))
            {
                var add = new XElement(xd + "add",
                    new XAttribute("type", ((int)XmlNodeType.Attribute).ToString()),
                    new XAttribute("name", added.Name.LocalName),
                    added.Value);
                if (!IgnoreNamespaces && added.Name.NamespaceName.Length > 0)
                    add.Add(new XAttribute("ns", added.Name.NamespaceName));
                operations.Add(add);
            }
            return operations;
        }

        private List<XElement> DiffChildren(XContainer source, XContainer changed)
        {
            List<XNode> sourceChildren = Children(source);
            List<XNode> changedChildren = Children(changed);
            int[] pairOf = IgnoreChildOrder ? MatchUnordered(sourceChildren, changedChildren) : MatchOrdered(sourceChildren, changedChildren);

            var operations = new List<XElement>();
            var changedUsed = new bool[changedChildren.Count];
            int nextChanged = 0;
            for (int i = 0; i < sourceChildren.Count; i++)
            {
                int j = pairOf[i];
                if (j < 0)
                {
                    operations.Add(new XElement(xd + "remove", new XAttribute("match", (i + 1).ToString())));
                    continue;
                }
                if (!IgnoreChildOrder)
                {
                    // New nodes that come before this pair in the changed document.
                    AddFragment(operations, changedChildren, nextChanged, j, changedUsed);
                    nextChanged = j + 1;
                }
                changedUsed[j] = true;
                ComparePair(operations, sourceChildren[i], changedChildren[j], i + 1);
            }
            AddFragment(operations, changedChildren, 0, changedChildren.Count, changedUsed);
            return operations;
        }

        private void ComparePair(List<XElement> operations, XNode source, XNode changed, int position)
        {
            string match = position.ToString();
            if (source is XElement sourceElement && changed is XElement changedElement)
            {
                List<XElement> inner = DiffElement(sourceElement, changedElement);
                if (inner.Count > 0)
                    operations.Add(new XElement(xd + "node", new XAttribute("match", match), inner));
            }
            else if (source is XText sourceText && changed is XText changedText)
            {
                if (TextValue(sourceText) != TextValue(changedText))
                    operations.Add(new XElement(xd + "change", new XAttribute("match", match), changedText.Value));
            }
        }

        /// <summary>
        /// Writes the not yet used changed nodes in [from, to) as one xd:add fragment.
        /// </summary>
        private static void AddFragment(List<XElement> operations, List<XNode> changedChildren, int from, int to, bool[] used)
        {
            XElement add = null;
            for (int k = from; k < to; k++)
            {
                if (used[k])
                    continue;
                used[k] = true;
                if (add == null)
                {
                    add = new XElement(xd + "add");
                    operations.Add(add);
                }
                add.Add(Copy(changedChildren[k]));
            }
        }

        private static XNode Copy(XNode node)
        {
            switch (node)
            {
                case XElement element:
                    return new XElement(element);
                case XCData cdata:
                    return new XCData(cdata);
                case XText text:
                    return new XText(text);
                case XComment comment:
                    return new XComment(comment);
                case XProcessingInstruction pi:
                    return new XProcessingInstruction(pi);
                default:
                    // Node types not listed above, such as a document type, are added as a comment
                    // holding their markup, not as the node itself.
                    return new XComment(node.ToString());
            }
        }

        /// <summary>
        /// Longest common subsequence over the node keys: pairOf[i] is the changed index paired
        /// with source child i, or -1.
        /// </summary>
        private int[] MatchOrdered(List<XNode> source, List<XNode> changed)
        {
            int n = source.Count, m = changed.Count;
            string[] a = source.Select(Key).ToArray();
            string[] b = changed.Select(Key).ToArray();
            var lengths = new int[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = m - 1; j >= 0; j--)
                {
                    lengths[i, j] = a[i] == b[j]
                        ? lengths[i + 1, j + 1] + 1
                        : Math.Max(lengths[i + 1, j], lengths[i, j + 1]);
                }
            }

            var pairOf = Enumerable.Repeat(-1, n).ToArray();
            int x = 0, y = 0;
            while (x < n && y < m)
            {
                if (a[x] == b[y])
                {
                    pairOf[x] = y;
                    x++;
                    y++;
                }
                else if (lengths[x + 1, y] >= lengths[x, y + 1])
                {
                    x++;
                }
                else
                {
                    y++;
                }
            }
            return pairOf;
        }

        /// <summary>
        /// Order-free pairing: equal nodes are paired first, then nodes with the same key.
        /// </summary>
        private int[] MatchUnordered(List<XNode> source, List<XNode> changed)
        {
            var pairOf = Enumerable.Repeat(-1, source.Count).ToArray();
            var taken = new bool[changed.Count];
            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = 0; i < source.Count; i++)
                {
                    if (pairOf[i] >= 0)
                        continue;
                    string key = Key(source[i]);
                    for (int j = 0; j < changed.Count; j++)
                    {
                        if (taken[j] || Key(changed[j]) != key)
                            continue;
                        if (pass == 0 && !NodesEqual(source[i], changed[j]))
                            continue;
                        pairOf[i] = j;
                        taken[j] = true;
                        break;
                    }
                }
            }
            return pairOf;
        }

        private bool NodesEqual(XNode source, XNode changed)
        {
            if (source is XElement sourceElement && changed is XElement changedElement)
                return DiffElement(sourceElement, changedElement).Count == 0;
            if (source is XText sourceText && changed is XText changedText)
                return TextValue(sourceText) == TextValue(changedText);
            return Key(source) == Key(changed);
        }
    }
}
