/*
 * Holds the file-backed DTMs on top of DtmProviderBase and saves them to configuration XML as name
 * entries. Restoring takes two calls in order: FromXElement keeps the entries as stubs, and
 * LoadAsync later loads a package for each stub, adds it without raising ConfigChanged, and then
 * calls Load. AddDtm and RemoveDtm raise ConfigChanged, while CreateDtmAsync only builds a FileDtm
 * and leaves adding it to the caller. LoadExistingPackages lets the user pick package files,
 * copies them into the shared folder when needed, and adds them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.BusinessLogic;
using ElleVo.Surface.SqlSurface.CommandModel;
using Microsoft.Win32;

namespace ElleVo.Surface.SqlSurface.Models
{
    [Export(typeof(FileDtmService))]
    public class FileDtmService : DtmProviderBase<FileDtm>, IXSerializable, IConfigChanged
    {
        /// <summary>
        /// Set by FromXElement and cleared by LoadAsync, so a second LoadAsync does nothing until
        /// stubs are read again.
        /// </summary>
        private List<IUniqueName> dtmStubs;

        [ImportingConstructor]
        public FileDtmService(IDtmService dtmService, IContourService contourService)
            : base(dtmService, contourService)
        {
        }

        public XElement ToXElement(XName name)
        {
            var elem = new XElement(name);

            foreach(var dtm in Dtms)
            {
                elem.Add(UniqueName.ToXElement("FileDtm", dtm));
            }

            return elem;
        }

        public void FromXElement(XElement element)
        {
            dtmStubs = new List<IUniqueName>();
            foreach (var e in element.Elements("FileDtm"))
            {
                dtmStubs.Add(UniqueName.FromXElement(e));
            }
        }

        public async Task LoadAsync()
        {
            if (dtmStubs == null || !dtmStubs.Any())
            {
                return;
            }

            var creationService = new FileDtmCreationService();

            foreach (var stub in dtmStubs)
            {
                try
                {
                    var file = new FileDtm(await creationService.LoadDtm(stub));
                    // No ConfigChanged is raised here, since the list being restored came from
                    // configuration.
                    AddDtmNoNotify(file);
                }
                catch (Exception ex)
                {
                    // A package that fails to load is logged and skipped; the remaining stubs
                    // still load.
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }

            dtmStubs = null;
            // Runs once after the loop, whether or not any stub loaded.
            Load();
        }

        private void AddDtmNoNotify(FileDtm dtm)
        {
            base.AddDtm(dtm);
        }

        public override void AddDtm(FileDtm dtm)
        {
            base.AddDtm(dtm);
            NotifyConfigChanged();
        }

        public override void RemoveDtm(FileDtm dtm)
        {
            // The package is removed first. If that throws, the DTM stays registered and no
            // ConfigChanged is raised.
            var removeService = new FileDtmRemovalService();
            removeService.RemoveDtm(dtm);
            base.RemoveDtm(dtm);
            NotifyConfigChanged();
        }

        public override async Task<FileDtm> CreateDtmAsync(
            DtmCreationSpec spec,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            var service = new FileDtmCreationService();
            return new FileDtm(await service.CreateDtmAsync(spec, progress, cancellationToken));
        }

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged() => ConfigChanged?.Invoke(this, EventArgs.Empty);

        public async Task LoadExistingPackages()
        {
            var shared3DDirectory = Config.SharedVisuals3DSeafloorProjectFolder;
            var dialog = new OpenFileDialog
            {
                Filter =
                "4D Nav DTM Package Files (*.dtmpkg)|*.dtmpkg",
                Multiselect = true,
                InitialDirectory = shared3DDirectory
            };

            var creationService = new FileDtmCreationService();

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                foreach (var fileName in dialog.FileNames)
                {
                    try
                    {
                        var dir = Path.GetDirectoryName(fileName);

                        var nameOnly = Path.GetFileNameWithoutExtension(fileName);

                        // Compares the file name without its extension against the names of the
                        // DTMs already held.
                        if (Dtms.Any(s => s.Name == nameOnly))
                        {
                            MessageBox.Show($"DTM already loaded with name {nameOnly}.");
                            continue;
                        }

                        // if not loaded directory copy to shared 3d.
                        if (dir != shared3DDirectory)
                        {
                            // File.Copy does not overwrite, so an existing file with that name
                            // throws and its message is shown for that file.
                            string destName = Path.Combine(shared3DDirectory, Path.GetFileName(fileName));
                            File.Copy(fileName,destName);
                        }

                        var stub = new UniqueName(Guid.Empty, nameOnly, null);
                        var newDtm = new FileDtm(await creationService.LoadDtm(stub));
                        // This overload raises ConfigChanged, unlike the restore path.
                        AddDtm(newDtm);

                    }
                    catch(Exception ex)
                    {
                        // Each file fails on its own, and the loop moves on to the next one.
                        MessageBox.Show(ex.Message);
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
