/*
 * Checks that a TextTemplate survives a trip through XML. ToXElement writes it out and the
 * XElement constructor reads it back, keeping the id, name, description, item type and the item
 * templates in their order. Reading also filters the item entries: an entry with an unrecognised
 * Type and a property entry without a path are dropped, while a label entry without a Label is
 * kept. An element without an Id makes the constructor throw ArgumentNullException.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using Xunit;

namespace ElleVo.BigTextView.Tests
{
    public class TextTemplateTests
    {
        [Fact]
        public void TemplateSavedToXmlReadsBackWithItsItems()
        {
            var template = new TextTemplate
            {
                Name = "Vessel",
                Description = "Vessel position",
                TextItemType = typeof(PersistentTextLayout),
            };
            template.AddItem(new TextHeaderTemplate("Position"));
            template.AddItem(new TextLabelTemplate("Time"));
            template.AddItem(new TextPropertyTemplate("Depth", "Vessel/Depth"));

            var read = new TextTemplate(template.ToXElement("Template"));

            Assert.Equal(template.Id, read.Id);
            Assert.Equal("Vessel", read.Name);
            Assert.Equal("Vessel position", read.Description);
            Assert.Equal(typeof(PersistentTextLayout), read.TextItemType);
            // Assert.Collection checks both count and order, so the items must come back in the
            // order AddItem added them.
            Assert.Collection(
                read.ItemTemplates,
                i => Assert.Equal(("Position", typeof(TextHeaderTemplate)), (i.Label, i.GetType())),
                i => Assert.Equal(("Time", typeof(TextLabelTemplate)), (i.Label, i.GetType())),
                i =>
                {
                    var property = Assert.IsType<TextPropertyTemplate>(i);
                    Assert.Equal("Depth", property.Label);
                    Assert.Equal("Vessel/Depth", property.Path);
                });
        }

        [Fact]
        public void UnknownAndIncompleteItemEntriesAreSkipped()
        {
            // Three entries: an unrecognised type, a property template lacking its Path, and a
            // label lacking its Label; only the last one survives.
            var element = XElement.Parse(
                "<Template Id='0f8fad5b-d9cb-469f-a165-70867728950e' Name='T' Description=''>" +
                "  <ItemTemplates>" +
                "    <ItemTemplate Type='TextChartTemplate' Label='Chart' />" +
                "    <ItemTemplate Type='TextPropertyTemplate' Label='No path' />" +
                "    <ItemTemplate Type='TextLabelTemplate' />" +
                "  </ItemTemplates>" +
                "</Template>");

            var read = new TextTemplate(element);

            var only = Assert.Single(read.ItemTemplates);
            Assert.IsType<TextLabelTemplate>(only);
            // A missing Label attribute reads as "--" rather than dropping the label entry.
            Assert.Equal("--", only.Label);
        }

        [Fact]
        public void TemplateWithoutIdIsRejected()
        {
            var element = XElement.Parse("<Template Name='T' Description='' />");

            Assert.Throws<ArgumentNullException>(() => new TextTemplate(element));
        }
    }
}
