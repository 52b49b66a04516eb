/*
 * Walks an XML diffgram in the xmldiff namespace against a copy of a source document and turns
 * each operation into a readable line in ChangeDescriptions. Load wraps the source root in a Root
 * element and starts ApplyDiffgram. ApplyDiffgram resolves each entry's match path through
 * XmlDiffPath relative to the current source parent and dispatches by entry name to OnChange,
 * OnRemove, OnAddNode or OnAddFragment. Those handlers recurse into ApplyDiffgram for nested
 * entries and call the ListOperation overloads, which choose a message by operation and node kind.
 * Apart from renaming matched elements and rearranging the diffgram's children in OnChange,
 * nothing is added to or removed from either tree; adds and removes are only described.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.DataArchive.Models
{
    public class XmlDiffProcessor
    {
        private enum Operation
        {
            Add,
            Remove,
            Change
        }

        /// <summary>
        /// Length limit passed to Truncate and ListValues for the values shown in descriptions.
        /// </summary>
        private const int MaxValueStringLength = 128;

        /// <summary>
        /// Namespace of diffgram entries, used to pick out the add children of a change entry;
        /// ApplyDiffgram checks against the same URI as a literal string.
        /// </summary>
        private static XNamespace xd = "http://schemas.microsoft.com/xmltools/2002/xmldiff";

        /// <summary>
        /// Replaced with a new list on every Load, so descriptions from an earlier call are
        /// dropped; it stays null until Load is first called.
        /// </summary>
        public List<string> ChangeDescriptions { get; private set; }

        public const string DummyRoot = "Root";
        private XElement sourceRoot;

        public void Load(XDocument sourceDocument, XDocument diffGram)
        {
            if (sourceDocument == null)
                throw new ArgumentNullException("sourceDocument");
            if (diffGram == null)
                throw new ArgumentNullException("diffgram");
            ChangeDescriptions = new List<string>();
            // The root of sourceDocument already belongs to that document, so adding it makes LINQ
            // to XML copy it, and later renames touch only this copy. The wrapper also gives the
            // document element a parent, so top-level entries resolve their match paths with the
            // wrapper as sourceParent.
            sourceRoot = new XElement(DummyRoot, sourceDocument.Root);
            ApplyDiffgram(diffGram.Root, sourceRoot);
        }

        /// <summary>
        /// Processes each child entry of diffgramParent in document order against sourceParent.
        /// sourceRoot stays fixed for the whole Load, while sourceParent moves down with each
        /// nested node, change, remove or add entry.
        /// </summary>
        private void ApplyDiffgram(XElement diffgramParent, XElement sourceParent)
        {
            foreach (XElement diffgramElement in diffgramParent.Elements())
            {
                if (diffgramElement.NodeType == XmlNodeType.Comment)
                    continue;

                if (diffgramElement.NodeType != XmlNodeType.Element)
                {
                    Trace.WriteLine("Invalid node in diffgram.");
                    throw new InvalidOperationException("Invalid node in diffgram.");
                }

                // Every entry must be in the xmldiff namespace. Anything else stops processing
                // with an exception, and the descriptions recorded so far stay in the list.
                if (diffgramElement.Name.NamespaceName != @"http://schemas.microsoft.com/xmltools/2002/xmldiff")
                {
                    Trace.WriteLine("Invalid element in diffgram.");
                    throw new InvalidOperationException("Invalid element in diffgram.");
                }
                var matchAttr = diffgramElement.Attribute("match");
                IList<XObject> matchNodes = null;
                // matchNodes stays null for entries without a match attribute, which is the kind
                // of add entry handled below.
                if (matchAttr != null)
                    matchNodes = XmlDiffPath.SelectNodes(sourceRoot, sourceParent, matchAttr.Value);
                string diffgramAction = diffgramElement.Name.LocalName;
                switch (diffgramAction)
                {
                    // A node entry only navigates. It must match exactly one node, and its
                    // children are applied with that node as the new parent; a node entry with no
                    // children records nothing.
                    case "node":
                        if (matchNodes.Count != 1)
                            throw new InvalidOperationException(@"The 'match' attribute of 'node' element must select a single node.");
                        if (diffgramElement.HasElements)
                            ApplyDiffgram(diffgramElement, matchNodes.First() as XElement);
                        break;
                    // Only add entries without a match attribute are handled. One with a type
                    // attribute creates a single node, and one without it lists its inline content
                    // as a fragment. Any other entry name falls through the switch and is skipped.
                    case "add":
                        if (matchAttr == null)
                        {
                            var typeAttr = diffgramElement.Attribute("type");
                            if (typeAttr != null)
                                OnAddNode(diffgramElement, typeAttr.Value, sourceParent);
                            else
                                OnAddFragment(diffgramElement, sourceParent);
                        }
                        break;
                    case "remove":
                        OnRemove(diffgramElement, matchNodes, sourceParent);
                        break;
                    case "change":
                        OnChange(diffgramElement, matchNodes, sourceParent);
                        break;
                }
            }
        }

        /// <summary>
        /// Records a change for the first matched node. When that node is an element and the entry
        /// has children, the non-add children are first applied under the old name. Then all
        /// children are stripped, the add children are put back, the element is renamed to the
        /// entry's name attribute, and the adds are applied under the new name. This edits the
        /// diffgram entry itself, so Load changes the diffgram document it is given.
        /// </summary>
        private void OnChange(XElement diffgramElement, IList<XObject> matchNodes, XElement sourceParent)
        {
            var node = matchNodes.First();
            ListOperation(Operation.Change, sourceParent, diffgramElement, node);
            if (node.NodeType == XmlNodeType.Element && diffgramElement.HasElements)
            {
                // ToArray takes a snapshot before the next line detaches these elements; a lazy
                // query would already be empty by then.
                var addOrKeepElements = diffgramElement.Elements(xd + "add").ToArray();
                diffgramElement.Elements(xd + "add").Remove();
                if (diffgramElement.HasElements)
                    //The renamed node remains as the child of target node in the new source tree.
                    //So change the matched node actions into add actions and recursively process 
                    //the diffgramElement to add all the children of current node to it.    
                    ApplyDiffgram(diffgramElement, node as XElement);
                diffgramElement.Elements().Remove();
                if (addOrKeepElements.Any())
                {
                    //Add back the add or keep operations
                    diffgramElement.Add(addOrKeepElements);
                    // This step expects a name attribute on the change entry, because the adds are
                    // applied to the element under that name.
                    var renamedNodeInNewTree = node as XElement; 
                    renamedNodeInNewTree.Name = diffgramElement.Attribute("name").Value;
                    //Now process the renamed node, completely as part of the new tree
                    ApplyDiffgram(diffgramElement, renamedNodeInNewTree);
                }
            }
        }

        /// <summary>
        /// Entries with an opid attribute are skipped. With subtree="no" only the matched element
        /// itself is removed and its children are left to nested entries; otherwise every matched
        /// node is recorded as removed with its whole subtree.
        /// </summary>
        private void OnRemove(XElement diffgramElement, IList<XObject> matchNodes, XElement sourceParent)
        {
            if (diffgramElement.Attribute("opid") != null)
                return;

            var subTreeAttr = diffgramElement.Attribute("subtree");
            if (subTreeAttr != null && subTreeAttr.Value == "no")
            {
                if (matchNodes.Count != 1)
                    throw new Exception(@"The 'match' attribute of 'remove' element must select a single node when the 'subtree' attribute is specified.");
                var removedNode = matchNodes.First();
                ListOperation(Operation.Remove, sourceParent, diffgramElement, removedNode);
                //If the removed node has holdnodes, add them.
                if (removedNode.NodeType == XmlNodeType.Element)
                {
                    var remElement = removedNode as XElement;
                    if (remElement.HasElements)
                        ApplyDiffgram(diffgramElement, remElement);
                }
            }
            else
            {
                //Its children will be automatically removed.
                foreach (var matchNode in matchNodes)
                    ListOperation(Operation.Remove, sourceParent, diffgramElement, matchNode);
            }
        }

        private void OnAddNode(XElement diffgramElement, string nodeTypeAttr, XElement sourceParent)
        {
            // The type attribute is the numeric XmlNodeType, so 1 means an element and 2 an
            // attribute, and any other type is ignored. int.Parse throws on non-numeric text, and
            // the parse comes before the opid check, so even skipped entries need a numeric type.
            XmlNodeType nodeType = (XmlNodeType)int.Parse(nodeTypeAttr);
            var nameAttr = diffgramElement.Attribute("name");
            var prefixAttr = diffgramElement.Attribute("prefix");
            var nsAttr = diffgramElement.Attribute("ns");
            if (diffgramElement.Attribute("opid") != null)
                return;

            if (nodeType == XmlNodeType.Attribute)
            {
                // The attribute is built from the name attribute and the entry's text only so it
                // can be described; it is not attached to sourceParent.
                ListOperation(Operation.Add, sourceParent, diffgramElement,
                              new XAttribute(nameAttr.Value, diffgramElement.Value));
                return;
            }

            XElement newElem = null;
            if (nodeType == XmlNodeType.Element)
            {
                // The new element is also left detached. Nested entries are applied with it as
                // their parent, so their descriptions use it for the path.
                newElem = new XElement(nameAttr.Value);
                ListOperation(Operation.Add, sourceParent, diffgramElement, newElem);
                ApplyDiffgram(diffgramElement, newElem);
            }
        }

        /// <summary>
        /// Each child element of the add entry is copied and listed as added, and so is each text
        /// node, including CDATA since XCData derives from XText; comments and other nodes are
        /// skipped.
        /// </summary>
        private void OnAddFragment(XElement diffgramElement, XElement sourceParent)
        {
            foreach (var node in diffgramElement.Nodes())
            {
                if (node is XElement)
                    ListOperation(Operation.Add, sourceParent, new XElement(node as XElement));
                else if (node is XText)
                    ListOperation(Operation.Add, sourceParent, node as XText);
            }
        }

        /// <summary>
        /// Routes an untyped node to the overload for its kind by NodeType; nodes of other kinds,
        /// such as comments or CDATA, produce no description.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XElement diffgramElement, XObject node)
        {
            switch (node.NodeType)
            {
                case XmlNodeType.Attribute:
                    ListOperation(operation, sourceParent, diffgramElement, node as XAttribute);
                    break;
                case XmlNodeType.Element:
                    ListOperation(operation, sourceParent, diffgramElement, node as XElement);
                    break;
                case XmlNodeType.Text:
                    ListOperation(operation, sourceParent, diffgramElement, node as XText);
                    break;
            }
        }

        /// <summary>
        /// Reached only from OnAddFragment. The operation is not consulted, and the line always
        /// starts with Add, followed by the fragment's values from ListValues joined with commas.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XElement diffgramElement)
        {
            ChangeDescriptions.Add(
                String.Format("Add {0} {1}", sourceParent.GetDisplayPath(),
                              string.Join(", ", diffgramElement.ListValues(MaxValueStringLength))));
        }

        /// <summary>
        /// Also reached only from OnAddFragment, for text that sits directly inside the add entry.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XText diffgramText)
        {
            ChangeDescriptions.Add(
                String.Format("Add {0} = {1}", sourceParent.GetDisplayPath(),
                              diffgramText.Value.Truncate(MaxValueStringLength)));
        }

        /// <summary>
        /// Adds show the new element's display name, and removes list the values of a copy of the
        /// element. Changes report a rename when the entry has a name attribute, and otherwise a
        /// value change from the element's current text to the entry's text.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XElement diffgramElement, XElement sourceNode)
        {
            switch (operation)
            {
                case Operation.Add:
                    ChangeDescriptions.Add(
                        String.Format("Add {0} {1}", sourceParent.GetDisplayPath(), sourceNode.GetDisplayName()));
                    break;

                case Operation.Remove:
                    var tempElement = new XElement(sourceNode);
                    ChangeDescriptions.Add(
                        String.Format("Remove {0} {1}",
                                      sourceParent.GetDisplayPath(),
                                      string.Join(", ", tempElement.ListValues(MaxValueStringLength))));
                    break;

                case Operation.Change:
                    var nameAttr = diffgramElement.Attribute("name");
                    if (nameAttr != null)
                    {
                        ChangeDescriptions.Add(
                            String.Format("Change {0} {1} to {2}", sourceParent.GetDisplayPath(),
                                          sourceNode.Name.LocalName, nameAttr.Value.Truncate(MaxValueStringLength)));
                    }
                    else
                    {
                        // For example, an element Speed holding 1, changed by an entry whose text
                        // is 2, reads "Change <parent path> Speed from 1 to 2".
                        ChangeDescriptions.Add(
                            String.Format("Change {0} {1} from {2} to {3}", sourceParent.GetDisplayPath(),
                                          sourceNode.Name.LocalName, sourceNode.Value,
                                          diffgramElement.Value.Truncate(MaxValueStringLength)));
                    }
                    break;
            }
        }

        /// <summary>
        /// Attribute messages name the attribute and give its value. For a change, the old value
        /// comes from the matched attribute and the new one from the change entry's text.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XElement diffgramElement,
                                   XAttribute sourceNode)
        {
            switch (operation)
            {
                case Operation.Add:
                    ChangeDescriptions.Add(
                        String.Format("Add {0} {1} = {2}", sourceParent.GetDisplayPath(), sourceNode.Name.LocalName,
                                      sourceNode.Value.Truncate(MaxValueStringLength)));
                    break;

                case Operation.Remove:
                    ChangeDescriptions.Add(
                        String.Format("Remove {0} {1} = {2}", sourceParent.GetDisplayPath(), sourceNode.Name.LocalName,
                                      sourceNode.Value.Truncate(MaxValueStringLength)));
                    break;

                case Operation.Change:
                    ChangeDescriptions.Add(
                        String.Format("Change {0} {1} from {2} to {3}", sourceParent.GetDisplayPath(),
                                      sourceNode.Name.LocalName, sourceNode.Value.Truncate(MaxValueStringLength),
                                      diffgramElement.Value.Truncate(MaxValueStringLength)));

                    break;
            }
        }

        /// <summary>
        /// Text node messages carry only the parent path and the text, since text nodes have no
        /// name.
        /// </summary>
        private void ListOperation(Operation operation, XElement sourceParent, XElement diffgramElement,
                                   XText sourceNode)
        {
            switch (operation)
            {
                case Operation.Add:
                    ChangeDescriptions.Add(
                        String.Format("Add {0} to {1}", sourceParent.GetDisplayPath(),
                                      sourceNode.Value.Truncate(MaxValueStringLength)));
                    break;

                case Operation.Remove:
                    ChangeDescriptions.Add(
                        String.Format("Remove {0} {1}", sourceParent.GetDisplayPath(),
                                      sourceNode.Value.Truncate(MaxValueStringLength)));
                    break;

                case Operation.Change:
                    ChangeDescriptions.Add(
                        String.Format("Change {0} from {1} to {2}", sourceParent.GetDisplayPath(),
                                      sourceNode.Value.Truncate(MaxValueStringLength),
                                      diffgramElement.Value.Truncate(MaxValueStringLength)));

                    break;
            }
        }
    }
}
