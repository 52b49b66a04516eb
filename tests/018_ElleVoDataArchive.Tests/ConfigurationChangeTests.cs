/*
 * Exercises the configuration watcher's private compare and the diffgram reader behind it. The
 * helper builds a watcher without running its constructor and calls Compare by reflection on two
 * parsed documents, getting back one text line per change. The tests cover changed attribute and
 * element values, a removed element, whitespace-only differences, and a diffgram that must be
 * refused.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.DataArchive.Models;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class ConfigurationChangeTests
    {
        // The watcher's own compare: the two versions are diffed into an xmldiff diffgram, which
        // XmlDiffProcessor reads back against the earlier version into one line per change.
        private static string[] Compare(string previous, string current)
        {
            // The constructor is skipped, so this works only while Compare needs no field the
            // constructor would set.
            var watcher = FormatterServices.GetUninitializedObject(typeof(ConfigurationChangeWatcher));
            // Compare is private and found by name; renaming it makes the lookup return null and
            // the invoke fail.
            var compare = typeof(ConfigurationChangeWatcher).GetMethod("Compare", BindingFlags.NonPublic | BindingFlags.Instance);
            return (string[])compare.Invoke(watcher, new object[] { XDocument.Parse(previous), XDocument.Parse(current) });
        }

        [Fact]
        public void ChangedValueAttributeAndRemovedElementAreLoggedFromTheDiffgram()
        {
            var changes = Compare(
                "<Device Name=\"Gyro\"><Port>COM1</Port><Baud>9600</Baud><Parity>None</Parity></Device>",
                "<Device Name=\"Gyro 2\"><Port>COM3</Port><Baud>9600</Baud></Device>");

            // One line each for the Name attribute, the Port text and the removed Parity element;
            // the unchanged Baud gives none.
            Assert.Equal(3, changes.Length);
            Assert.Contains(changes, c => c.StartsWith("Change") && c.EndsWith("Name from Gyro to Gyro 2"));
            Assert.Contains(changes, c => c.StartsWith("Change") && c.EndsWith("from COM1 to COM3"));
            Assert.Contains(changes, c => c.StartsWith("Remove") && c.Contains("None"));
        }

        [Fact]
        public void UnchangedDocumentGivesNoChanges()
        {
            Assert.Empty(Compare("<Device><Port>COM1</Port></Device>", "<Device>\n  <Port>COM1</Port>\n</Device>"));
        }

        [Fact]
        public void DiffgramWithForeignElementIsRefused()
        {
            // The change element carries no prefix, so it lies outside the xmldiff namespace, and
            // Load must throw for it.
            var diffgram = XDocument.Parse("<xd:xmldiff xmlns:xd=\"http://schemas.microsoft.com/xmltools/2002/xmldiff\"><change match=\"1\" /></xd:xmldiff>");

            Assert.Throws<InvalidOperationException>(() => new XmlDiffProcessor().Load(XDocument.Parse("<a>1</a>"), diffgram));
        }
    }
}
