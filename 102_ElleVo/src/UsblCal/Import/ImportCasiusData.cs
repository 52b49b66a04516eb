/*
 * Imports a zipped data file into a USBL calibration while a progress dialog is shown.
 * ImportCasiusDataFile opens the dialog through the Caliburn.Micro window manager and reads the
 * archive. It shows the names of the archive's entries in a message box and then returns the
 * calibration it was given, unchanged. If an exception occurs, its message is shown and the method
 * returns null; the dialog is closed in either case.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.UsblCal.LocalizedResources;
using ElleVo.Common.Units;
using System.Threading;
using System.Threading.Tasks;
using Angle = ElleVo.Common.Units.Angle;
using ElleVo.DataArchive.DataModels;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.Import
{
    public class ImportCasiusData
    {
        public static async Task<UsblCalibration> ImportCasiusDataFile(string fileName, UsblCalibration calibration)
        {
            using (CancellationTokenSource cancelToken = new CancellationTokenSource())
            {
                CancellationToken cancellationToken = cancelToken.Token;
                CancelCommand cancelCommand = new CancelCommand(cancelToken);
                var displayVm = new ProgressDialogViewModel(cancellationToken, cancelCommand)
                { DisplayName = Strings.ImportCasiusFile };

                var windowManager = IoC.Get<IWindowManager>();
                // Shows the dialog without blocking, keeps it out of the taskbar and prevents it
                // from being resized.
                windowManager.ShowWindow(displayVm, null
                    , new Dictionary<string, object>()
                        {
                            { "ShowInTaskbar", false },
                            { "ResizeMode", System.Windows.ResizeMode.NoResize},
                        });

                try
                {
                    // FileMode.Open throws if the file does not exist, and that exception is
                    // handled by the catch below.
                    using (var archiveFile = new ZipArchive(new System.IO.FileStream(fileName, System.IO.FileMode.Open)))
                    {
                        StringBuilder builder = new StringBuilder();

                        foreach (var file in archiveFile.Entries)
                        {
                            builder.AppendLine(file.Name);
                        }

                        MessageBox.Show(builder.ToString());
                    }

                    return calibration;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                }
                finally
                {
                    // Runs after both the return and the catch, so the dialog closes whether the
                    // import succeeds or fails.
                    displayVm.TryClose();
                }
            }
            return null;
        }
    }
}
