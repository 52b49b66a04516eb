using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Line3DConnection.ViewModels;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Line3DConnection
{
    /// <summary>
    ///     Accepts a list of coordinates and creates a 3D line from them.
    /// </summary>
    [Export(typeof(IAcceptCoordinates))]
    internal class AcceptCoordinates : IAcceptCoordinates, IDisposable
    {
        private readonly IConnectionService connectionService;

        /// <summary>
        /// AcceptCoordinates constructor.
        /// </summary>
        [ImportingConstructor]
        public AcceptCoordinates(IConnectionService connectionService)
        {
            this.connectionService = connectionService;
            // Process is only called on this node when Children is null, so it must never be set
            // to a list.
            Children = null; //must be null to call Process
        }

        /// <summary>
        ///     The display name of the accepted coordinates type.
        /// </summary>
        public string DisplayName => "3D Line";

        /// <summary>
        ///     Gets the child node types.
        /// </summary>
        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        /// <summary>
        ///     Indicates whether this type can process a single coordinate.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        /// <summary>
        ///     Process a single coordinate.
        /// </summary>
        public void Process(Projected2D coordinate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Indicates whether this type can process the coordinates.
        /// </summary>
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            // At least two coordinates are needed to form a line; null or one point is rejected.
            if (coordinates == null)
                return false;

            return coordinates.Count > 1;
        }


        /// <summary>
        ///     Process the coordinates.
        /// </summary>
        public void Process(IList<Projected2D> coordinates)
        {
            var dtmService = IoC.Get<IDtmService>();
            // Without a DTM provider no elevations can be obtained, so processing stops after the
            // message.
            if (dtmService == null || !dtmService.Dtms.Any())
            {
                MessageBox.Show("A DTM provider is required to obtain elevations.");
                return;
            }

            LocalLine3D viewModel = new LocalLine3D(Guid.NewGuid())
            {
                Name = DateTime.Now.ToDateTimeUserString()
            };

            try
            {
                var list = new List<Point3D>();
                var queryElevation = new DtmQueryElevationBestSource(dtmService);
                var rejectCount = 0;
                foreach (var coordinate in coordinates)
                {
                    var result = queryElevation.QueryElevation(coordinate);
                    // Points outside every DTM are dropped, not given a default elevation, so the
                    // line may have fewer points than were picked, e.g. 5 picked with 2 outside
                    // gives 3 points.
                    if (result.IsValid)
                        list.Add(new Point3D(coordinate.Easting.Projected2DValue, coordinate.Northing.Projected2DValue, result.ElevationValue));
                    else
                        rejectCount++;
                }

                if (rejectCount != 0)
                        MessageBox.Show($"Add 3D line with {list.Count} points, but {rejectCount} point(s) were not in the DTM");
 
                // The line's own current graphics settings are passed back so only the point list
                // changes.
                viewModel.UpdateConfig(list, viewModel.Graphics, viewModel.Graphics3D);
                connectionService.Add(viewModel);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, @"Error");
            }

            // Shown even after an error, in which case the line was not added to the connection
            // service.
            DialogHelper.ShowDialog(new ConfigureLine3DViewModel(viewModel, DialogButtons.All));
        }

        /// <summary>
        ///     Dispose of this instance.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
