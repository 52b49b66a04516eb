/*
 * Holds the base model for a 3D line connection: a list of points, its 2D and 3D graphics
 * settings, and a guidance object whose child line mirrors the points. FromXElement and
 * UpdateConfig replace the point list as a whole. Each then pushes the new points into the
 * guidance line, so the line and the points stay equal. ToXElement and FromXElement convert the
 * points to and from a newline-separated text block through Point3DHelpers. UpdateConfig also
 * raises ConfigChanged on the WPF dispatcher. Subclasses only supply the serialization type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Line3DConnection
{
    internal abstract class Line3D : IConnection
    {
        /// <summary>
        /// Never edited in place: FromXElement and UpdateConfig assign a new list. Points exposes
        /// it read-only.
        /// </summary>
        private List<Point3D> points = null;
        private IHorizontalCrs horizontalCrs = null;
        private IVerticalCrs verticalCrs = null;
        private IReprojector toWorkingProjected2D = null;
        private Guidance3DLine guidance3DLine;

        /// <summary>
        /// Each subclass returns the text that ToXElement writes as the Type attribute.
        /// </summary>
        internal abstract string GetSerializationTypeName();

        /// <summary>
        /// Name and the point list are set before DataSource, TextItem and GuidanceObject receive
        /// this, so those constructors see a usable object. The guidance child must exist before
        /// AddChild links it.
        /// </summary>
        protected Line3D(Guid id)
        {
            this.Id = id;
            this.Name = "3D Line";

            this.points = new List<Point3D>();
           
            this.Graphics = new Line3DGraphics();
            this.Graphics3D = new Line3DGraphics3D();
            this.DataSource = DataSourceFactory.Create(this);
            this.TextItem = new TextItem(this);
            this.GuidanceObject = new GuidanceObject(this);
            // The child's name is derived from the connection id, so each line gets its own
            // guidance name.
            this.guidance3DLine = new Guidance3DLine(ElleVo.Common.Helpers.UniqueName.CreateForNamespace(id, "Guidance3DLine", "3D Line"));
            this.GuidanceObject.AddChild(this.guidance3DLine);

            this.ConnectionViewModelFactory = new Line3DViewModelFactory(this);
        }

        public XElement ToXElement(XName name)
        {
            // Coordinates hold one point per line with three decimals, e.g. a point (1, 2, 3)
            // becomes "1.000,2.000,3.000". An empty point list writes an empty Coordinates
            // element.
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", this.GetSerializationTypeName()),
                new XAttribute("Id", this.Id),
                new XElement("Name", this.Name),
                new XElement("Description", this.Description),
                new XElement("Coordinates", this.points.ConvertToString()));

            // RowVersion is written only when set, so a line with no version reads back as empty
            // and IsUpdated reports true.
            if(!string.IsNullOrEmpty(RowVersion))
            {
                element.Add(new XAttribute("RowVersion", RowVersion));
            }

            element.Add(Graphics.ToXElement("Graphics"));
            element.Add(Graphics3D.ToXElement("Graphics3D"));
            return element;
        }

        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Name keeps the current name, a missing Description becomes "--", and a
            // missing RowVersion becomes empty.
            this.Name = (string)element.Element("Name") ?? this.Name;
            this.Description = (string)element.Element("Description") ?? "--";
            this.RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;

            string coordinates = ((string)element.Element("Coordinates"));
            // An absent or empty Coordinates element leaves the current points as they are and
            // does not clear them.
            if (!string.IsNullOrEmpty(coordinates))
            {
                this.points = Point3DHelpers.Parse(coordinates, '\n');
            }

            // This runs in both cases, so the guidance line always matches whatever points are
            // held after reading.
            guidance3DLine.Line.ReplaceNodes(points);

            Graphics.FromXElement(element.Element("Graphics"));
            Graphics3D.FromXElement(element.Element("Graphics3D"));
        }

        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// The element is read first, then the load hooks run in order, as they would for a freshly
        /// loaded connection.
        /// </summary>
        public void ApplyNetworkConfiguration(XElement element)
        {
            this.FromXElement(element);
            this.Load();
            this.OnLoaded();
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string RowVersion { get; set; }
        /// <summary>
        /// True whenever RowVersion is empty. The setter ignores the value given and always clears
        /// RowVersion, so setting false also makes it true.
        /// </summary>
        public bool IsUpdated { get { return string.IsNullOrEmpty(RowVersion); } set { RowVersion = string.Empty; } }
        public bool IsLocal { get; protected set; }
        public IReadOnlyCollection<Point3D> Points { get { return this.points; } }
        /// <summary>
        /// All returns true for an empty list, so a line with no points counts as valid.
        /// </summary>
        public bool IsValid => Points?.All(s => s.IsValid()) ?? false;

        public Line3DGraphics Graphics { get; private set; }
        public Line3DGraphics3D Graphics3D { get; private set; }
        public DataSource DataSource { get; private set; }
        public GuidanceObject GuidanceObject { get; private set; }
        public TextItem TextItem { get; private set; }
        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }
        public IDataLink CreateNetworkServiceClient(IWebServiceController networkService)
        {
            return null;
        }

        public void UpdateConfig(IEnumerable<Point3D> pts, Line3DGraphics graphics, Line3DGraphics3D graphic3D)
        {
            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection do not reach this line. The graphics objects are taken by reference.
            this.points = new List<Point3D>(pts);
            this.Graphics = graphics;
            this.Graphics3D = graphic3D;

            // The guidance line is updated and notified before ConfigChanged is raised, so
            // listeners see guidance that already matches the new points.
            guidance3DLine.Line.ReplaceNodes(points);
            guidance3DLine.NotifyUpdated();

            this.NotifyConfigChanged();
        }

        private void CreateTransformation()
        {

        }

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            // The event is queued on the UI dispatcher without waiting, so the call returns at
            // once and handlers run on the UI thread. Any exception from a handler is caught and
            // discarded.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                EventHandler<EventArgs> handler = this.ConfigChanged;
                if (handler != null)
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch { }
                }
            });
        }
        public void Load() {  }
        public void OnLoaded() { }
        public void Unload() {  }
        public void OnUnloaded() {  }
    }
}
