/*
 * Represents one tracked file of a project: its identity, hash, path relative to the project root,
 * row version and timestamp, which pass through XML via the XElement constructor and ToXElement.
 * Bytes are not held from the start but fetched through read stream managers made by the injected
 * provider, and Content caches the first read. Equality compares path, Id and RowVersion only, and
 * Remove raises Removing before Removed so guard handlers run ahead of removal listeners.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework.Framework;

namespace ElleVo.Files
{
    internal class File : IEquatable<File>, IFile, IGuardRemoval, IRemovable, IReadWrite, IConfigChanged
    {
        /// <summary>
        /// Cache filled by the first Content read; null until then.
        /// </summary>
        private byte[] content;

        #region Constructors

        public File(
            Guid id,
            string hash,
            IStreamManagerProvider streamManagerProvider)
        {
            Id = id;
            Hash = hash;
            FileNameRelativeToProjectRoot = string.Empty;
            StreamManagerProvider = streamManagerProvider;
            LastModifiedUtc = TimeController.UtcNow;
        }

        public File(
            Guid id,
            string hash,
            IStreamManagerProvider streamManagerProvider,
            XElement element)
            : this(id, hash, streamManagerProvider)
        {
            // A missing child element casts to null, so the timestamp falls back to now while
            // FileName and RowVersion become null, replacing the empty name set by the chained
            // constructor; Id and Hash come from the arguments, not the element.
            LastModifiedUtc = (DateTime?)element.Element("LastModifiedUtc") ?? TimeController.UtcNow;
            FileNameRelativeToProjectRoot = (string)element.Element("FileName");
            RowVersion = (string)element.Element("RowVersion");
        }

        /// <summary>
        /// Takes Id, Hash and provider from other, then UpdateFrom copies the remaining metadata;
        /// the content cache starts empty.
        /// </summary>
        public File(File other) : this(other.Id, other.Hash, other.StreamManagerProvider)
        {
            UpdateFrom(other);
        }
        #endregion

        private IStreamManagerProvider StreamManagerProvider { get; }

        #region converter
        /// <summary>
        /// Element names match those the XElement constructor reads, so LastModifiedUtc, FileName
        /// and RowVersion carry across; Id and Hash are written as well.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("Id", Id));
            element.Add(new XElement("LastModifiedUtc", LastModifiedUtc));
            element.Add(new XElement("FileName", FileNameRelativeToProjectRoot));
            element.Add(new XElement("Hash", Hash));
            element.Add(new XElement("RowVersion", RowVersion));
            return element;
        }
        #endregion

        #region Update

        /// <summary>
        /// Copies Id, RowVersion, path and timestamp only; Hash, the provider and any cached
        /// Content stay as they are.
        /// </summary>
        public void UpdateFrom(File other)
        {
            Id = other.Id;
            RowVersion = other.RowVersion;
            FileNameRelativeToProjectRoot = other.FileNameRelativeToProjectRoot;
            LastModifiedUtc = other.LastModifiedUtc;
        }

        #endregion

        #region IFile
        public Guid Id { get; set; }

        public string Hash { get; set; }

        public string FileNameRelativeToProjectRoot { get; set; }

        public string RowVersion { get; set; }

        public IReadStreamManager GetReadStreamManager()
        {
            return StreamManagerProvider.CreateReadStreamManager(this);
        }

        public IWriteStreamManager GetWriteStreamManager()
        {
            return StreamManagerProvider.CreateWriteStreamManager(this);
        }

        /// <summary>
        /// Reads the whole stream into memory on every call, with no caching, and disposes the
        /// stream and its manager before returning.
        /// </summary>
        public byte[] GetData()
        {
            using var readStreamManager = StreamManagerProvider.CreateReadStreamManager(this);
            using var stream = readStreamManager.GetReadStream();
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }

        /// <summary>
        /// Loads through GetData on first access and returns that same array afterwards without
        /// reading again.
        /// </summary>
        public byte[] Content
        {
            get
            {
                if (content == null)
                {
                    content = GetData();
                }
                return content;
            }
        }

        /// <summary>
        /// Joins the configured project root with the relative name, e.g. root C:\proj and name
        /// docs\a.txt give C:\proj\docs\a.txt; an empty name yields the root itself.
        /// </summary>
        public string GetFullPath()
        {
            return Path.Combine(Config.RootProjectFolder, FileNameRelativeToProjectRoot);
        }

        public DateTime LastModifiedUtc { get; set; }

        /// <summary>
        /// Creates and disposes a read stream manager on each access just to query FileExists.
        /// </summary>
        public bool Exists
        {
            get
            {
                using var readStreamManager = GetReadStreamManager();
                return readStreamManager.FileExists;
            }
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return FileNameRelativeToProjectRoot;
        }
        #endregion

        #region IEquatable<File> Members
        /// <summary>
        /// Hash and LastModifiedUtc are not compared, so two instances with the same path, Id and
        /// RowVersion count as equal.
        /// </summary>
        public bool Equals(File other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return
                FileNameRelativeToProjectRoot == other.FileNameRelativeToProjectRoot &&
                Id == other.Id &&
                RowVersion == other.RowVersion;
        }
        #endregion

        /// <summary>
        /// Hashes freshly read data rather than the cached Content.
        /// </summary>
        public string GetDigest()
        {
            return FileHelpers.GetSha1Hash(GetData());
        }

        /// <summary>
        /// Reads a file on disk by path, bypassing the stream manager provider; the async variant
        /// below copies without blocking the caller.
        /// </summary>
        public static byte[] GetContent(string fileName)
        {
            using var fs = System.IO.File.OpenRead(fileName);
            using var ms = new MemoryStream();
            fs.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }
        public static async Task<byte[]> GetContentAsync(string fileName)
        {
            using var fs = System.IO.File.OpenRead(fileName);
            using var ms = new MemoryStream();
            await fs.CopyToAsync(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }

        #region IGuardRemoval
        public event EventHandler<EventArgs> Removing;
        #endregion
        #region IRemovable
        /// <summary>
        /// An exception thrown by a Removing handler propagates out and stops Removed from being
        /// raised.
        /// </summary>
        public void Remove()
        {
            Removing?.Invoke(this, EventArgs.Empty);
            Removed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> Removed;

        #endregion

        #region IConfigChanged
        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// The file only relays the notice to ConfigChanged subscribers; callers decide when a
        /// change happened.
        /// </summary>
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
