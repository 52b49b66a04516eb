/*
 * Drives the document service against an in-memory store that stands in for its database, while
 * real files are copied under a temporary project folder. Each test makes its own source files and
 * a unique store folder, so tests sharing the static store location do not clash. Between them the
 * tests cover: adding a document with its object reference, change log and tag; reusing an object
 * reference; keeping an existing stored file; when tag rows are written; and refusing all work
 * when no database is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Documents.Models;
using Xunit;

namespace ElleVo.Documents.Tests
{
    public class DocumentServiceTests
    {
        private static readonly string ProjectRoot = Path.Combine(Path.GetTempPath(), "h23-documents-project");

        /// <summary>
        /// Runs once before any test, so DocumentStoreLocation already points under the temporary
        /// project root when files are copied.
        /// </summary>
        static DocumentServiceTests()
        {
            // The store lives under the project's shared data folder.
            Config.SetDefaultSharedProjectFolders(ProjectRoot);
        }

        /// <summary>
        /// A minimal object to attach documents to; its fixed Name is what the object reference is
        /// expected to record.
        /// </summary>
        private class Pump : IUniqueName
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "Pump 1";
            public string Description => "Booster pump";
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with an empty
        /// store and a fresh service.
        /// </summary>
        private readonly InMemoryDocumentsStore store = new InMemoryDocumentsStore();
        private readonly DocumentService service = new DocumentService();

        public DocumentServiceTests()
        {
            // The service needs its database before use; the last test shows what happens when it
            // is not set.
            service.DocumentsDatabaseService = store;
        }

        /// <summary>
        /// Every call writes into a new GUID-named folder, so two source files with the same name
        /// can exist side by side.
        /// </summary>
        private static string SourceFile(string name, string text)
        {
            var folder = Path.Combine(Path.GetTempPath(), "h23-documents-source", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public async Task AddedDocumentIsStoredAndListedForItsObject()
        {
            var pump = new Pump();
            var folder = "Pumps-" + Guid.NewGuid().ToString("N");
            var source = SourceFile("spec.pdf", "pump spec");
            var updates = 0;
            // Counts Updated events so the test can check that one add raises exactly one.
            service.Updated += (s, e) => updates++;

            // The arguments are the source path, store folder, object, operator, checker,
            // description, PDF page and tag ids; the assertions below read each one back.
            await service.CreateAndAddDocReferenceAsync(source, folder, pump, "alice", "bob", "Datasheet", 3, new[] { 7 });

            var document = Assert.Single(await service.GetDocReferencesAsync(pump.Id));
            Assert.Equal("spec.pdf", document.Name);
            Assert.Equal(Path.Combine(folder, "spec.pdf"), document.RelativePath);
            Assert.Equal(3, document.PdfPageNumber);
            // The file must be copied, with its contents unchanged, into the folder under the
            // document store location.
            Assert.Equal("pump spec", File.ReadAllText(Path.Combine(DocumentService.DocumentStoreLocation, folder, "spec.pdf")));
            Assert.True(document.IsPdf());

            var log = Assert.Single(await service.GetChangeLogsAsync(pump.Id));
            Assert.Equal(document.Id, log.DocReferenceId);
            Assert.Equal("alice", log.Operator);
            Assert.Equal("bob", log.CheckedBy);
            Assert.Equal("Datasheet", log.Description);
            // The given tag id 7 must appear as one ChangeTags row linked to the new change log.
            Assert.Equal(7, Assert.Single(store.ChangeTags.Where(t => t.ChangeLogId == log.Id)).TagId);
            Assert.Equal(1, updates);
        }

        [Fact]
        public async Task SecondDocumentOfAnObjectReusesItsReference()
        {
            var pump = new Pump();
            var folder = "Pumps-" + Guid.NewGuid().ToString("N");

            await service.CreateAndAddDocReferenceAsync(SourceFile("a.txt", "a"), folder, pump, "alice", "", "first");
            await service.CreateAndAddDocReferenceAsync(SourceFile("b.txt", "b"), folder, pump, "alice", "", "second");

            // Two documents for the same object leave a single object reference, created from the
            // object's Id and Name.
            var reference = Assert.Single(store.Objects);
            Assert.Equal(pump.Id, reference.ObjectGuid);
            Assert.Equal("Pump 1", reference.Name);
            Assert.Equal(new[] { "a.txt", "b.txt" }, (await service.GetDocReferencesAsync(pump.Id)).Select(d => d.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task StoredFileOfTheSameNameIsKept()
        {
            var folder = "Pumps-" + Guid.NewGuid().ToString("N");

            var first = await service.AddFileAsync(SourceFile("spec.pdf", "first"), folder);
            var second = await service.AddFileAsync(SourceFile("spec.pdf", "second"), folder);

            // Adding a file whose name already exists in the folder returns the existing path and
            // keeps the first file's contents.
            Assert.Equal(first, second);
            Assert.Equal("first", File.ReadAllText(second));
        }

        [Theory]
        [InlineData(null, 0)]
        [InlineData(new int[0], 0)]
        [InlineData(new[] { 4, 5 }, 1)]
        public async Task ChangeLogTagsAreWrittenOnlyWhenGiven(int[] tagIds, int tagWrites)
        {
            var id = await service.AddChangeLogAsync(new ChangeLog { Description = "Serviced" }, tagIds);

            Assert.Equal(tagWrites, store.ChangeTagCalls);
            Assert.Equal(tagIds?.Length ?? 0, store.ChangeTags.Count(t => t.ChangeLogId == id));
        }

        [Fact]
        public async Task WithoutTheDatabaseNothingIsStored()
        {
            // A service with no database set: reading throws DocumentServiceException, adding
            // throws InvalidOperationException, and no store folder is created.
            var idle = new DocumentService();
            var folder = "Pumps-" + Guid.NewGuid().ToString("N");

            await Assert.ThrowsAsync<DocumentServiceException>(() => idle.GetDocReferencesAsync(Guid.NewGuid()));
            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                idle.CreateAndAddDocReferenceAsync(SourceFile("spec.pdf", "x"), folder, new Pump(), "alice", "", ""));
            Assert.False(Directory.Exists(Path.Combine(DocumentService.DocumentStoreLocation, folder)));
        }
    }
}
