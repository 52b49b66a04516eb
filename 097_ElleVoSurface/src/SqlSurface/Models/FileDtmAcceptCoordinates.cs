/*
 * Offers flat file DTM creation for a pair of map coordinates picked by the user. The pair is
 * turned into a north-west and a south-east corner and shown in a creation dialog; on
 * confirmation, the dialog's values become a DtmCreationSpec. Creation then runs on a background
 * task while a non-modal progress window shows progress and allows cancelling. When the task ends,
 * the result is added to the FileDtmService and the window and token source are disposed. Single
 * coordinates are refused.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ElleVo.Framework;
using System;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Surface.SqlSurface.BusinessLogic;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework.ViewModels;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.ViewModels;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using System.IO;
using Microsoft.Win32;
using System.Linq.Expressions;
using ElleVo.Common.Units;

namespace ElleVo.Surface.SqlSurface.Models
{

    [Export(typeof(IAcceptCoordinates))]
    class FileDtmAcceptCoordinates : IAcceptCoordinates, IDisposable
    {
        private readonly FileDtmService service;
        private IReadOnlyList<IAcceptCoordinates> children;
        private string displayName = "File DTM (Flat)";

        [ImportingConstructor]
        public FileDtmAcceptCoordinates(FileDtmService service)
        {
            this.service = service;
        }

        public void Dispose()
        {
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public IReadOnlyList<IAcceptCoordinates> Children
        {
            get { return children; }
        }

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            // Exactly two coordinates are taken as opposite corners of a box, in either order.
            return coordinates.Count == 2;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            try
            {
                var viewModel = new CreateFlatDtmViewModel();

                // Taking the min and max makes the corners independent of pick order. For example,
                // (30, 20) and (10, 50) as easting, northing give NW (10, 50) and SE (30, 20).
                var minEast = coordinates.Select(s => s.Easting).Min();
                var maxEast = coordinates.Select(s => s.Easting).Max();
                var minNorth = coordinates.Select(s => s.Northing).Min();
                var maxNorth = coordinates.Select(s => s.Northing).Max();

                var sePos = new Projected2D(maxEast, minNorth);
                var nwPos = new Projected2D(minEast, maxNorth);

                viewModel.NwCorner = nwPos.ToGeographic2D();
                viewModel.SeCorner = sePos.ToGeographic2D();

                var shown = DialogHelper.ShowDialog(viewModel, null,
                    new Dictionary<string, object>
                    {
                        { "WindowStyle", WindowStyle.SingleBorderWindow },
                        { "ShowInTaskbar", false },
                        { "ResizeMode", ResizeMode.CanResize },
                    });

                // Creation goes ahead only for a true dialog result and a view model that reports
                // it can load.
                if (shown == true && viewModel.CanLoad)
                {

                    var spec = new DtmCreationSpec(viewModel.Name, string.Empty, 
                        viewModel.SelectedHorizontalCrs.CrsCode,
                        viewModel.SelectedVerticalCrs.CrsCode,
                        true, viewModel.GridSpacing,true).WithPoints(viewModel.Points);

                    // The token source and progress view model are disposed once the creation task
                    // has finished.
                    var tokenSource = new CancellationTokenSource();
                    {
                        CancellationToken token = tokenSource.Token;
                        var cancelCommand = new CancelCommand(tokenSource);

                        var progressVM = new ProgressDialogViewModel(token, cancelCommand)
                        {
                            DisplayName = "Importing DTM",
                        };
                        {
                            // ShowWindow returns at once, so Process returns while the DTM is
                            // still being created.
                            IoC.Get<IWindowManager>().ShowWindow(progressVM, null,
                                new Dictionary<string, object>
                                {
                                    { "ShowInTaskbar", false },
                                    { "ResizeMode", ResizeMode.NoResize },
                                });
                            (Task.Run(
                                () =>
                                {
                                    // Task.Run unwraps the returned task, so the continuation sees
                                    // the created FileDtm. The continuation runs whatever the
                                    // outcome.
                                    return service.CreateDtmAsync(spec, progressVM.Progress, token);
                                }, token)
                            ).ContinueWith(t =>
                            {
                                try
                                {
                                    if (t.IsFaulted)
                                    {
                                        System.Diagnostics.Trace.WriteLine("Error creating FileDTM From map" + t.Exception);
                                    }
                                    // On a faulted or cancelled task, t.Result rethrows as an
                                    // AggregateException inside the continuation; the finally
                                    // block still disposes the window and the token source.
                                    service.AddDtm(t.Result);
                                }
                                finally
                                {
                                    progressVM.Dispose();
                                    tokenSource.Dispose();
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors raised before the background task starts reach this handler; later
                // ones stay within the continuation.
                System.Diagnostics.Trace.WriteLine("Error creating File DTM from Map " + ex.Message);
            }
        }
    }
}
