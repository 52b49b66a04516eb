/*
 * Round-trips text layouts through TextLayoutService.SaveConfig and LoadConfig using files under a
 * unique temporary folder. SaveConfig is given paths whose folders do not exist yet and still
 * succeeds. The tests check that Id, name, description, the tabular flag and the layout XML come
 * back in order, that a second load replaces the first, and that a file the service cannot read
 * leaves IsLoaded false.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using Xunit;

namespace ElleVo.BigTextView.Tests
{
    public class TextLayoutServiceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BigTextViewTests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Not every test creates the folder, so its existence is checked before deleting.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LayoutsSavedToFileLoadBack()
        {
            var file = Path.Combine(folder, "TextLayouts.xml");
            var tabular = new PersistentTextLayout
            {
                Name = "Bridge",
                Description = "Bridge display",
                IsTabular = true,
                LayoutElement = new XElement("LayoutElement", new XElement("Row", "Depth")),
            };
            // It has no LayoutElement, so it must come back with a null one rather than an empty
            // element.
            var plain = new PersistentTextLayout { Name = "ROV", Description = "ROV display" };
            var saved = new TextLayoutService();
            saved.Add(tabular);
            saved.Add(plain);
            saved.SaveConfig(file);

            var loaded = new TextLayoutService();
            loaded.LoadConfig(file);

            Assert.True(loaded.IsLoaded);
            // Collection also checks the order, so layouts load in the order they were added.
            Assert.Collection(
                loaded.Layouts,
                l =>
                {
                    // The Id is compared to the original's, so it is written to the file rather
                    // than generated again on load.
                    Assert.Equal((tabular.Id, "Bridge", "Bridge display", true), (l.Id, l.Name, l.Description, l.IsTabular));
                    Assert.Equal("Depth", (string)l.LayoutElement.Element("Row"));
                },
                l =>
                {
                    Assert.Equal((plain.Id, "ROV", "ROV display", false), (l.Id, l.Name, l.Description, l.IsTabular));
                    Assert.Null(l.LayoutElement);
                });
        }

        [Fact]
        public void LoadingAnotherProjectsFileReplacesTheLayouts()
        {
            var first = Path.Combine(folder, "First", "TextLayouts.xml");
            var second = Path.Combine(folder, "Second", "TextLayouts.xml");
            var saved = new TextLayoutService();
            saved.Add(new PersistentTextLayout { Name = "Bridge" });
            saved.SaveConfig(first);
            // Cleared so that the second file holds only ROV.
            saved.Layouts.Clear();
            saved.Add(new PersistentTextLayout { Name = "ROV" });
            saved.SaveConfig(second);

            var service = new TextLayoutService();
            service.LoadConfig(first);
            // Loading the second file replaces the layouts read from the first rather than adding
            // to them.
            service.LoadConfig(second);

            Assert.Equal("ROV", Assert.Single(service.Layouts).Name);
        }

        [Theory]
        [InlineData("<Config><Layout Id='0f8fad5b-d9cb-469f-a165-70867728950e' Name='A' Description='A' /></Config>")]
        [InlineData("<Config><Layout")]
        public void UnreadableFileIsNotCountedAsLoaded(string content)
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "TextLayouts.xml");
            File.WriteAllText(file, content);

            var service = new TextLayoutService();
            service.LoadConfig(file);

            Assert.False(service.IsLoaded);
        }
    }
}
