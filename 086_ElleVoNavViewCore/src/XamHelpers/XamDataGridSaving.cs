/*
 * Persists a XamDataGrid's layout customizations to a file and restores them. SaveConfig and
 * LoadConfig use the path given at construction unless one is passed. Both return quietly when
 * there is no grid, and both log errors instead of throwing.
 */
using Infragistics.Windows.DataPresenter;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace ElleVo.NavViewCore.XamHelpers
{
    public class XamDataGridSaving
    {
        private readonly string _filePath;

        private readonly XamDataGrid _xamDataGrid;

        private readonly ILogger _logger;

        public XamDataGridSaving(XamDataGrid xamDataGrid, string filePath, ILogger logger)
        {
            _logger = logger;
            _xamDataGrid = xamDataGrid;
            _filePath = filePath;
        }

        /// <summary>
        /// Customizations are serialized into memory first. The file is created or truncated only
        /// after that succeeds, so a serialization failure leaves an existing file intact.
        /// </summary>
        public void SaveConfig(string filePath = null)
        {
            if (_xamDataGrid == null)
            {
                return;
            }

            if (filePath == null)
            {
                filePath = _filePath;
            }

            try
            {
                // Save datagrid config
                using (var memoryStream = new MemoryStream())
                {
                    _xamDataGrid.SaveCustomizations(memoryStream, false);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    using (var file = File.Create(filePath))
                    {
                        file.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to save xamdatagrid settings");
            }
        }

        public void LoadConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = _filePath;
            }

            try
            {
                // Load datagrid config
                if (_xamDataGrid == null)
                {
                    return;
                }

                // A missing file is not an error; the grid keeps its current layout.
                if (File.Exists(filePath))
                {
                    using (var memStream = new MemoryStream())
                    {
                        using (var file = File.OpenRead(filePath))
                        {
                            // The file is read fully into memory and closed before the grid parses
                            // it, so it is not held open during loading.
                            file.CopyTo(memStream);
                        }

                        memStream.Seek(0, SeekOrigin.Begin);

                        // Only the structure customizations are applied.
                        _xamDataGrid.LoadCustomizations(memStream, CustomizationType.Structure);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load xamdatagrid settings");
            }
        }
    }
}
